using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// A terrain piece; its x is its left edge.
    /// </summary>
    public class Terrain : MonoBehaviour
    {
        [SerializeField] private float _width;

        public float GetLeft()
        {
            return transform.position.x;
        }

        public float GetRight()
        {
            return GetLeft() + _width;
        }
    }
}
