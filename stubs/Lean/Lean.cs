// Small working replacements for Lean Pool, Lean Touch and Lean Localization, not those libraries: real
// pooling, fingers that the host presses and lifts, translations that a scene gives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lean
{
    public static class LeanPool
    {
        /// <summary>The despawned copies of each prefab, and the prefab of each copy.</summary>
        internal static readonly Dictionary<GameObject, Stack<GameObject>> Despawned = new Dictionary<GameObject, Stack<GameObject>>();
        static readonly Dictionary<GameObject, GameObject> Prefabs = new Dictionary<GameObject, GameObject>();

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (Despawned.TryGetValue(prefab, out var pool))
                while (pool.Count > 0)
                {
                    var clone = pool.Pop();
                    if (clone.destroyed) continue;
                    clone.transform.SetParent(parent);
                    clone.transform.position = position;
                    clone.SetActive(true);
                    return clone;
                }
            var copy = Object.Instantiate(prefab, position, rotation, parent);
            Prefabs[copy] = prefab;
            return copy;
        }

        /// <summary>
        /// Deactivates a spawned copy and keeps it for reuse; an object that no pool spawned is destroyed.
        /// The stand-in takes no delay.
        /// </summary>
        public static void Despawn(GameObject clone, float delay = 0)
        {
            if (!Prefabs.ContainsKey(clone))
            {
                Object.Destroy(clone);
                return;
            }
            clone.SetActive(false);
            if (!Despawned.TryGetValue(Prefabs[clone], out var pool))
                Despawned[Prefabs[clone]] = pool = new Stack<GameObject>();
            pool.Push(clone);
        }
    }
}

namespace Lean.Touch
{
    public class LeanFinger
    {
        public bool IsOverGui;
    }

    public static class LeanTouch
    {
        public static readonly List<LeanFinger> Fingers = new List<LeanFinger>();
        public static Action<LeanFinger> OnFingerDown;

        /// <summary>The host puts a finger down, over UI or not.</summary>
        public static void Press(bool overGui)
        {
            var finger = new LeanFinger { IsOverGui = overGui };
            Fingers.Add(finger);
            OnFingerDown?.Invoke(finger);
        }

        public static void Release() => Fingers.Clear();
    }
}

namespace Lean.Localization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LeanPhraseNameAttribute : Attribute { }

    /// <summary>Holds a scene's translations while it is enabled.</summary>
    public class LeanLocalization : MonoBehaviour
    {
        static readonly List<LeanLocalization> Instances = new List<LeanLocalization>();
        public Dictionary<string, string> Translations = new Dictionary<string, string>();

        void OnEnable() => Instances.Add(this);
        void OnDisable() => Instances.Remove(this);

        public static string GetTranslationText(string phraseName)
        {
            return Instances.Select(i => phraseName != null && i.Translations.TryGetValue(phraseName, out var t) ? t : null)
                .FirstOrDefault(t => t != null);
        }
    }
}
