// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: access to the owning
// object, the enabled flag, the engine messages called by name (OnEnable and OnDisable as the
// object becomes active or inactive), and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (this is Transform)
            {
                return;   // a Transform goes only with its object
            }
            if (this is Behaviour b)
            {
                b.Refresh(false);
            }
            gameObject.components.Remove(this);
            destroyed = true;
        }

        // ---- Messages called by name ----

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMessage(Type type, string message)
        {
            if (!messageCache.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == message && candidate.GetParameters().Length <= 1)
                        {
                            m = candidate;
                            break;
                        }
                    }
                }
                messageCache[(type, message)] = m;
            }
            return m;
        }

        internal bool HasMessage(string message) => FindMessage(GetType(), message) != null;

        /// <summary>
        /// Calls the named method if the script has one (private ones too). An exception is logged
        /// and the game goes on, as in the engine. A returned IEnumerator runs as a coroutine.
        /// </summary>
        internal void SendMessageNow(string message, object arg = null)
        {
            MethodInfo m = FindMessage(GetType(), message);
            if (m == null)
            {
                return;
            }
            object result = Engine.Guard(() => m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null));
            if (result is IEnumerator routine && this is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;
        bool live;

        public bool enabled { get; set; } = true;

        /// <summary>Whether this behaviour gets Start and updates now.</summary>
        internal bool Running => !destroyed && enabled && awoken && gameObject.Live;

        /// <summary>
        /// Awake once the object is first live, then OnEnable each time it becomes live and OnDisable
        /// each time it stops; coroutines end when it stops being live.
        /// </summary>
        internal void Refresh(bool objectLive)
        {
            if (objectLive && !awoken)
            {
                awoken = true;
                SendMessageNow("Awake");
            }
            if (objectLive != live)
            {
                live = objectLive;
                SendMessageNow(live ? "OnEnable" : "OnDisable");
            }
            if (!objectLive && this is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, then on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        internal void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Stop();
            }
        }
    }
}
