// Stand-in for the Unity engine's GameObject: name, tag, active state, components, lookup by name,
// and the waking (Awake) of its behaviours once it is active in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;   // kept through scene loads (set on the root)
        internal bool prefab;       // a prefab asset: not in the scene (set on the root)
        internal bool building;     // being copied by Instantiate: nothing wakes yet
        Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            activeSelf = true;
            tr = new Transform();
            Attach(tr);
            Engine.objects.Add(this);
        }

        public string tag { get; set; }
        public bool activeSelf { get; internal set; }
        public Transform transform => tr;
        public GameObject gameObject => this;

        internal bool activeInHierarchy => activeSelf && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

        /// <summary>In the scene and active: what gets updates, messages and lookups.</summary>
        internal bool Live => !destroyed && !building && activeInHierarchy && !tr.root.gameObject.prefab;

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                Refresh();
            }
        }

        /// <summary>The first active object in the scene with this name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.Live && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component c = AttachNew(type);
            Refresh();
            return c;
        }

        internal Component AttachNew(Type type)
        {
            if (type == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(type))
            {
                // UI graphics live on a RectTransform, added with them as in the engine.
                Transform rect = tr is RectTransform ? tr : ReplaceTransform(new RectTransform());
                if (type == typeof(RectTransform))
                {
                    return rect;
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>A UI object's Transform is a RectTransform, keeping place and children.</summary>
        internal Transform ReplaceTransform(Transform t)
        {
            t.gameObject = this;
            t.CopyPlaceFrom(tr);
            components[components.IndexOf(tr)] = t;
            tr.destroyed = true;
            tr = t;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in tr)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        // ---- Life cycle ----

        /// <summary>
        /// Brings every behaviour in this hierarchy in line with its active state: Awake once when
        /// first active, coroutines stopped when the object goes inactive.
        /// </summary>
        internal void Refresh()
        {
            if (destroyed || building)
            {
                return;
            }
            bool live = Live;
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    b.Refresh(live);
                }
            }
            foreach (Transform child in tr.Children())
            {
                child.gameObject.Refresh();
            }
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            activeSelf = false;
            Refresh();
            foreach (Transform child in tr.Children())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            tr.DetachFromParent();
            destroyed = true;
            Engine.objects.Remove(this);
        }
    }
}
