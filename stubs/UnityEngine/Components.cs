// Stand-in for Unity's engine, not Unity: cameras, renderers, the 2D body and the UI the scripts call.
// Nothing is drawn; a body only moves by its velocity.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
        /// <summary>The drawn size, from which the bounds come.</summary>
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class TrailRenderer : Component
    {
        public float startWidth;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        readonly ContactPoint2D _contact;
        public readonly Vector2 relativeVelocity;

        public Collision2D(Vector2 relativeVelocity, Vector2 normal)
        {
            this.relativeVelocity = relativeVelocity;
            _contact.normal = normal;
        }

        public ContactPoint2D GetContact(int index) => _contact;
    }

    public class Animator : Behaviour
    {
        /// <summary>The last trigger set, kept so that the host can show it.</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class RectOffset
    {
        public int left, right;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float value;
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
        public RectOffset padding = new RectOffset();
    }

    /// <summary>Moves its content by its velocity each frame and slows it down, as Unity's inertia does.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
        public RectTransform content;

        void LateUpdate()
        {
            content.localPosition += (Vector3) (velocity * Time.deltaTime);
            velocity = velocity * (float) Math.Pow(0.135, Time.deltaTime);
            if (velocity.magnitude < 1) velocity = Vector2.zero;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays nothing out: there is no renderer here.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
