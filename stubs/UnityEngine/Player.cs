// Stand-in for the game engine's player loop (UnityEngine): scenes, messages sent by name,
// coroutines, destruction at the end of the frame, fixed-step frames and the input that tests and
// the example give it. Not part of the engine's API; the example and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> MessageCache = new Dictionary<string, MethodInfo>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static int _deferring;
        private static string _pendingScene;

        /// <summary>Seconds that one frame lasts; tests make it longer for slow frames.</summary>
        public static float FrameTime = 1f / 60;

        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static List<string> OpenedUrls { get; private set; }

        /// <summary>Exceptions that messages and coroutines threw; the engine logs them and goes on.</summary>
        public static List<Exception> Errors { get; private set; }

        static Player()
        {
            OpenedUrls = new List<string>();
            Errors = new List<Exception>();
        }

        /// <summary>Forgets every object, scene and input, as a fresh start of the player.</summary>
        public static void Reset()
        {
            Scenes.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            Roots.Clear();
            _deferring = 0;
            _pendingScene = null;
            CurrentScene = null;
            QuitRequested = false;
            OpenedUrls.Clear();
            Errors.Clear();
            FrameTime = 1f / 60;
            Time.Reset();
            Input.Reset();
            Screen.width = 1280;
            Screen.height = 800;
            AudioSource.All.Clear();
            QualitySettings.SetQualityLevel(3);
            SystemInfo.graphicsPixelFillrate = -1;
            SystemInfo.graphicsShaderLevel = 30;
            SystemInfo.graphicsMemorySize = 1024;
            SystemInfo.processorCount = 4;
            Application.targetFrameRate = -1;
            Application.systemLanguage = SystemLanguage.English;
        }

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        /// <summary>Builds the scene now, in place of every object not kept on load.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in Roots.Where(go => !go.KeptOnLoad).ToList())
            {
                DestroyNow(root);
            }
            CurrentScene = name;
            Build(Scenes[name]);
        }

        internal static void RequestScene(string name)
        {
            _pendingScene = name;
        }

        /// <summary>Runs the code with Awake and OnEnable held back until all of it has run.</summary>
        public static void Build(Action build)
        {
            _deferring++;
            try
            {
                build();
            }
            finally
            {
                _deferring--;
            }
            if (_deferring == 0)
            {
                foreach (var root in Roots.ToList())
                {
                    WakeUp(root.transform, true);
                }
            }
        }

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                StepOne();
            }
        }

        /// <summary>
        /// Steps frames until the time has passed on the frame clock, each frame taking its
        /// FrameTime of real time, as the engine's frames do.
        /// </summary>
        public static void Wait(float seconds)
        {
            var end = Time.time + seconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frames = 1; Time.time < end - 1e-4f; frames++)
            {
                StepOne();
                var ahead = frames * FrameTime - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }

        /// <summary>Steps frames until the condition holds or the real seconds run out; true when it held.</summary>
        public static bool StepUntil(Func<bool> condition, float realSeconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(realSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                StepOne();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        #region input

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void PressKey(KeyCode key)
        {
            Input.KeysDown.Add(key);
        }

        public static void MouseDown(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            Input.MouseHeld = true;
            Input.MouseDownThisFrame = true;
        }

        public static void MouseMove(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
        }

        public static void MouseUp(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            Input.MouseHeld = false;
            Input.MouseUpThisFrame = true;
        }

        public static void Scroll(float delta)
        {
            Input.ScrollDelta = delta;
        }

        /// <summary>Sets the touches of the next frame; the change of each from its last place is its delta.</summary>
        public static void Touch(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        /// <summary>Clicks a button as the player would: only when it is shown and can be used.</summary>
        public static bool Click(UI.Button button)
        {
            if (!button.isActiveAndEnabled || !button.IsInteractable())
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        #endregion

        #region frames

        private static void StepOne()
        {
            Time.Advance(FrameTime);
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours.Where(b => !b.Started))
            {
                if (!b.IsDestroyed && b.isActiveAndEnabled)
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            }
            // Each frame sends only Update, LateUpdate and OnGUI here. The engine also sends
            // FixedUpdate on its fixed time step, which no behaviour ever gets in this stub.
            SendToActive(behaviours, "Update");
            RunCoroutines();
            SendToActive(behaviours, "LateUpdate");
            SendToActive(behaviours, "OnGUI");
            foreach (var source in AudioSource.All.ToList())
            {
                source.Advance(Time.deltaTime);
            }
            foreach (var obj in DestroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            DestroyQueue.Clear();
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
            Input.EndFrame();
        }

        private static void SendToActive(IEnumerable<MonoBehaviour> behaviours, string message)
        {
            foreach (var b in behaviours.Where(b => !b.IsDestroyed && b.isActiveAndEnabled))
            {
                Send(b, message);
            }
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return Roots.ToList().SelectMany(r => r.transform.SelfAndDescendants())
                .Select(t => t.gameObject).Where(go => go.activeInHierarchy);
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return ActiveObjects().SelectMany(go => go.Components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.Awoken).ToList();
        }

        #endregion

        #region messages

        /// <summary>Calls the most derived method of that name without parameters, public or not.</summary>
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var method = FindMessage(behaviour.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            var key = type.FullName + ":" + message;
            MethodInfo method;
            if (!MessageCache.TryGetValue(key, out method))
            {
                for (var t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == 0);
                }
                MessageCache[key] = method;
            }
            return method;
        }

        internal static void ComponentAdded(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && _deferring == 0 && behaviour.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.Enabled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.Enabled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour behaviour)
        {
            if (behaviour.Enabled)
            {
                behaviour.Enabled = false;
                Send(behaviour, "OnDisable");
            }
            // Coroutines stop here even when only the behaviour is disabled. In the engine,
            // disabling a MonoBehaviour leaves its coroutines running, and only deactivating or
            // destroying its GameObject stops them.
            StopCoroutines(behaviour);
        }

        private static void WakeUp(Transform transform, bool active)
        {
            if (!active || !transform.gameObject.activeSelf || transform.IsDestroyed)
            {
                return;
            }
            foreach (var b in transform.gameObject.Components.OfType<MonoBehaviour>().ToList())
            {
                Wake(b);
            }
            foreach (Transform child in transform)
            {
                WakeUp(child, true);
            }
        }

        internal static void ActivationChanged(GameObject gameObject, bool active)
        {
            if (_deferring > 0)
            {
                return;
            }
            if (active)
            {
                WakeUp(gameObject.transform, true);
                return;
            }
            foreach (var t in gameObject.transform.SelfAndDescendants().ToList())
            {
                foreach (var b in t.gameObject.Components.OfType<MonoBehaviour>().ToList())
                {
                    Sleep(b);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mono = behaviour as MonoBehaviour;
            if (mono == null || _deferring > 0 || !mono.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mono.enabled)
            {
                Wake(mono);
            }
            else
            {
                Sleep(mono);
            }
        }

        #endregion

        #region destruction

        internal static void AddRoot(GameObject gameObject)
        {
            if (!Roots.Contains(gameObject))
            {
                Roots.Add(gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !DestroyQueue.Contains(obj))
            {
                DestroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.IsDestroyed)
            {
                return;
            }
            var gameObject = obj as GameObject;
            if (gameObject == null)
            {
                // Any component is destroyed here, a Transform included. The engine does not
                // permit destroying a Transform on its own and logs an error instead.
                var component = obj as Component;
                if (component != null)
                {
                    DestroyComponent(component);
                    component.gameObject.Components.Remove(component);
                }
                obj.IsDestroyed = true;
                return;
            }
            var transforms = gameObject.transform.SelfAndDescendants().ToList();
            foreach (var t in transforms)
            {
                foreach (var component in t.gameObject.Components.ToList())
                {
                    DestroyComponent(component);
                }
            }
            gameObject.transform.parent = null;
            Roots.Remove(gameObject);
            foreach (var t in transforms)
            {
                t.gameObject.IsDestroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Sleep(behaviour);
                if (behaviour.Awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            var source = component as AudioSource;
            if (source != null)
            {
                AudioSource.All.Remove(source);
            }
            component.IsDestroyed = true;
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == (Object)owner).ToList())
            {
                c.Done = true;
                Coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.LastFrame = Time.frameCount;
            bool more;
            try
            {
                more = coroutine.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (coroutine.Done)
            {
                return;
            }
            if (!more)
            {
                coroutine.Done = true;
                Coroutines.Remove(coroutine);
                foreach (var waiting in Coroutines.Where(c => c.Waiting == coroutine).ToList())
                {
                    Advance(waiting);
                }
                return;
            }
            var current = coroutine.Routine.Current;
            var nested = current as IEnumerator;
            if (nested != null && !(current is CustomYieldInstruction))
            {
                current = StartCoroutine(coroutine.Owner, nested);
            }
            coroutine.Waiting = current;
            var wait = current as WaitForSeconds;
            if (wait != null)
            {
                coroutine.ResumeAt = Time.time + wait.Seconds;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var coroutine in Coroutines.ToList())
            {
                if (!coroutine.Done && coroutine.LastFrame != Time.frameCount && IsReady(coroutine.Waiting, coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool IsReady(object waiting, Coroutine coroutine)
        {
            var other = waiting as Coroutine;
            if (other != null)
            {
                return other.Done;
            }
            if (waiting is WaitForSeconds)
            {
                return Time.time >= coroutine.ResumeAt - 1e-5f;
            }
            var custom = waiting as CustomYieldInstruction;
            return custom == null || !custom.keepWaiting;
        }

        #endregion
    }

    /// <summary>
    /// Copies a hierarchy: the objects, their components and the components' serialized fields
    /// (public or [SerializeField]); references into the copied hierarchy point at the copies, and
    /// events keep their persistent listeners only.
    /// </summary>
    internal static class Cloning
    {
        public static Dictionary<Object, Object> CloneHierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            Player.Build(() =>
            {
                CopyObjects(original, null, map, pairs);
                foreach (var pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            });
            return map;
        }

        private static void CopyObjects(GameObject original, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            if (!original.activeSelf)
            {
                copy.SetActive(false);
            }
            map[original] = copy;
            foreach (var component in original.Components)
            {
                var clone = component is Transform && !(component is RectTransform) ? copy.transform : copy.AddComponent(component.GetType());
                map[component] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(component, clone));
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (Transform child in original.transform)
            {
                CopyObjects(child.gameObject, copy.transform, map, pairs);
            }
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var serialized = (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly) || field.IsDefined(typeof(SerializeField), true);
                    if (serialized)
                    {
                        field.SetValue(target, Map(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            var obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            var unityEvent = value as UnityEventBase;
            if (unityEvent != null)
            {
                return unityEvent.CopyPersistent(o => (Object)Map(o, map));
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string)
            {
                return value;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map), i);
                }
                return copy;
            }
            var list = value as IList;
            if (list != null && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, type, map);
                return copy;
            }
            // A field whose class lacks [Serializable] keeps the very same object in the copy
            // here. The engine does not serialize such a field, so its copy never shares that
            // instance.
            return value;
        }
    }
}
