using UnityEngine.SceneManagement;
using UnityEngine;

namespace Misc
{
    public class ForcePreload : MonoBehaviour
    {
        private void Awake()
        {
            // If no Preload instance found : Force Preload scene load
            if (FindObjectOfType<Preload>() == null)
            {
                // Scene 0 is loaded on top of this scene, so starting any scene in the editor
                // still gets the Preload objects.
                SceneManager.LoadScene(0, LoadSceneMode.Additive);
            }
        }
    }
}
