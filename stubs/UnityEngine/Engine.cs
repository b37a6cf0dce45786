// Stand-in for the Unity engine's player loop, driven by the host: frames (Step/Run), fixed steps,
// the Start/Update/FixedUpdate messages, coroutines, end-of-frame destroys, scene
// loads, input and taps. Not an engine type; the host and tests call it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static AsyncOperation pendingLoad;
        internal static int pendingLoadIndex;
        static float fixedAccumulator;

        /// <summary>Raised once per frame right after all Update calls (tweens advance here).</summary>
        public static event Action Updated;

        /// <summary>
        /// Set by the host to build a loaded scene's objects (given its build index); scenes are not
        /// written, so without it a loaded scene adds nothing.
        /// </summary>
        public static Action<int> SceneBuilder;

        /// <summary>Build index of the last scene loaded by SceneManager; -1 before any load.</summary>
        public static int LoadedScene { get; private set; } = -1;

        /// <summary>The last URL given to Application.OpenURL.</summary>
        public static string LastOpenedUrl { get; internal set; }

        /// <summary>Set once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by scripts during engine calls (logged, and the game went on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame of dt unscaled seconds.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.frameDeltaTime = dt * Time.timeScale;
            Time.time += Time.frameDeltaTime;
            Time.realtimeSinceStartup += dt;
            Input.BeginFrame();

            if (pendingLoad != null)
            {
                LoadScene();
            }
            CallStart();
            fixedAccumulator += Time.frameDeltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate", null, true);
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update", null, true);
            Guard(() => Updated?.Invoke());
            RunCoroutines(false);
            RunCoroutines(true);
            DestroyPending();
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt until that much unscaled time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-6f; t += dt)
            {
                Step(dt);
            }
        }

        /// <summary>Removes every object and resets time, input, scenes and settings.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        foreach (Coroutine co in mb.coroutines)
                        {
                            co.done = true;
                        }
                        mb.coroutines.Clear();
                    }
                }
            }
            objects.Clear();
            pendingDestroy.Clear();
            pendingLoad = null;
            fixedAccumulator = 0;
            LoadedScene = -1;
            SceneBuilder = null;
            LastOpenedUrl = null;
            QuitRequested = false;
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Physics2D.Reset();
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>A tap on the target: OnPointerClick on each of its click handlers.</summary>
        public static void Click(GameObject target, Vector2 screenPosition)
        {
            var data = new PointerEventData { position = screenPosition };
            foreach (Component c in target.components.ToArray())
            {
                if (c is IPointerClickHandler handler && target.Live && (!(c is Behaviour b) || b.enabled))
                {
                    Guard(() => handler.OnPointerClick(data));
                }
            }
        }

        /// <summary>The app going to or coming from the background: OnApplicationPause(paused).</summary>
        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused, false);
        }

        /// <summary>A prefab asset: an object outside the scene, for Instantiate to copy.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        // ---- Internals ----

        internal static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null, false);
        }

        /// <summary>Runs a script call; an exception is logged and kept, and the game goes on.</summary>
        internal static object Guard(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Exceptions.Add(e);
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Guard(Action call)
        {
            Guard(() =>
            {
                call();
                return null;
            });
        }

        static IEnumerable<Behaviour> RunningBehaviours()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.Live)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.Running)
                    {
                        yield return b;
                    }
                }
            }
        }

        static void CallStart()
        {
            foreach (Behaviour b in RunningBehaviours())
            {
                if (!b.started && b.Running)
                {
                    b.started = true;
                    b.SendMessageNow("Start");
                }
            }
        }

        static void Broadcast(string message, object arg, bool startedOnly)
        {
            foreach (Behaviour b in RunningBehaviours())
            {
                if (b.Running && (b.started || !startedOnly) && b.HasMessage(message))
                {
                    b.SendMessageNow(message, arg);
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.coroutines.Count > 0)
                    {
                        foreach (Coroutine co in mb.coroutines.ToArray())
                        {
                            if (!co.done && co.Ready(endOfFrame))
                            {
                                co.Advance();
                            }
                        }
                    }
                }
            }
        }

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    Object.DestroyImmediate(o);
                }
            }
        }

        /// <summary>Loads a scene: every root not kept by DontDestroyOnLoad goes.</summary>
        static void LoadScene()
        {
            AsyncOperation op = pendingLoad;
            pendingLoad = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.prefab)
                {
                    go.DestroyNow();
                }
            }
            LoadedScene = pendingLoadIndex;
            if (SceneBuilder != null)
            {
                Guard(() => SceneBuilder(LoadedScene));
            }
            op.isDone = true;
        }
    }
}
