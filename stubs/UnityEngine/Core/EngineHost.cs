// Stands in for the Unity engine: the player loop, driven by the start (Player) or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The hooks through which a start or a test drives the engine stand-in: frames, input,
    /// settings, scenes, prefabs and application events. Also holds the engine's object lists.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// The fixed length of one frame in seconds (Time.deltaTime).
        /// </summary>
        public const float FrameTime = 1f / 30f;

        private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _enabled = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly List<KeyValuePair<Animator, string>> _animationEvents = new List<KeyValuePair<Animator, string>>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> _messageCache = new Dictionary<(Type, string, bool), MethodInfo>();
        private static bool _inFrame;
        private static bool _endOfFramePhase;

        /// <summary>
        /// Number of frames run so far (the current frame while Step runs).
        /// </summary>
        internal static int Frame { get; private set; }

        /// <summary>
        /// True once Application.Quit has been called; the start ends its loop then.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Runs one frame of FrameTime seconds: pending scene loads, Start of newly enabled
        /// behaviours, Update, coroutines (null, WaitForSeconds, custom waits...), animation
        /// events, LateUpdate, pending Destroy calls, then WaitForEndOfFrame coroutines.
        /// </summary>
        public static void Step()
        {
            Frame++;
            Time.Advance(FrameTime);
            Input.BeginFrame();
            _inFrame = true;
            try
            {
                LoadPendingScenes();
                foreach (MonoBehaviour behaviour in _enabled.ToArray())
                {
                    if (behaviour._onEnableCalled && !behaviour._started)
                    {
                        behaviour._started = true;
                        if (SendMessageTo(behaviour, "Start") is IEnumerator routine && behaviour._gameObject.IsLive)
                        {
                            StartCoroutine(behaviour, routine);
                        }
                    }
                }
                CallEnabled("Update");
                RunCoroutines(false);
                DeliverAnimationEvents();
                CallEnabled("LateUpdate");
                ProcessDestroys();
                _endOfFramePhase = true;
                RunCoroutines(true);
            }
            finally
            {
                _endOfFramePhase = false;
                _inFrame = false;
                Input.EndFrame();
            }
        }

        /// <summary>
        /// Makes Input.GetKeyDown(key) true during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>
        /// Sets Input.acceleration (in g) from the next frame on, until set again; each frame
        /// reports it as one AccelerationEvent.
        /// </summary>
        public static void SetAcceleration(Vector3 a)
        {
            Input.SetAcceleration(a);
        }

        /// <summary>
        /// Sets Application.persistentDataPath, where PlayerPrefs keep their file.
        /// </summary>
        public static void SetPersistentDataPath(string path)
        {
            Application.SetPersistentDataPath(path);
            PlayerPrefs.Unload();
        }

        /// <summary>
        /// Sets Application.isEditor.
        /// </summary>
        public static void SetEditor(bool isEditor)
        {
            Application.SetEditor(isEditor);
        }

        /// <summary>
        /// Gives SceneManager.LoadSceneAsync(name) the action that creates the scene's
        /// objects. Build objects inactive (or under an inactive root), fill their fields, then
        /// activate them, so Awake sees the fields set, as with a scene file.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        /// <summary>
        /// Creates a prefab: a GameObject outside every scene (with the given components; a
        /// RectTransform replaces the Transform). Its behaviours get no messages; children set
        /// under it belong to it. Instantiate makes live copies in the scene.
        /// </summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            bool rect = Array.Exists(components, typeof(RectTransform).IsAssignableFrom);
            var prefab = new GameObject(name, true, rect ? typeof(RectTransform) : typeof(Transform));
            prefab._isAsset = true;
            prefab._building = false;
            foreach (Type type in components)
            {
                prefab.AddComponent(type);
            }
            return prefab;
        }

        /// <summary>
        /// Sends OnApplicationQuit to every enabled behaviour, as before the app closes.
        /// </summary>
        public static void SendApplicationQuit()
        {
            SendToEnabled("OnApplicationQuit", null);
        }

        /// <summary>
        /// Destroys every object (with OnDisable/OnDestroy) and clears time, input, the
        /// PlayerPrefs cache, loaded assets, scene registrations, log handlers and QuitRequested:
        /// for tests.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && ReferenceEquals(go.transform._parent, null))
                {
                    DestroyNow(go);
                }
            }
            _objects.Clear();
            _enabled.Clear();
            _coroutines.Clear();
            _pendingDestroys.Clear();
            _scenes.Clear();
            _pendingLoads.Clear();
            _animationEvents.Clear();
            Frame = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            AssetLoader.Clear();
            Application.ResetLogHandlers();
            QuitRequested = false;
        }

        internal static void RegisterGameObject(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void QueueSceneLoad(string name, AsyncOperation operation)
        {
            _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
        }

        internal static void QueueAnimationEvent(Animator animator, string message)
        {
            _animationEvents.Add(new KeyValuePair<Animator, string>(animator, message));
        }

        private static void LoadPendingScenes()
        {
            while (_pendingLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = _pendingLoads[0];
                _pendingLoads.RemoveAt(0);
                if (_scenes.TryGetValue(load.Key, out Action build))
                {
                    foreach (GameObject go in _objects.ToArray())
                    {
                        if (!go._destroyed && !go._isAsset && !go._dontDestroyOnLoad && ReferenceEquals(go.transform._parent, null))
                        {
                            DestroyNow(go);
                        }
                    }
                    load.Value.progress = 0.9f;
                    try
                    {
                        build();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                {
                    Debug.LogError("Scene '" + load.Key + "' couldn't be loaded because it has not been added to the build settings.");
                }
                load.Value.progress = 1f;
                load.Value.isDone = true;
            }
        }

        private static void CallEnabled(string message)
        {
            foreach (MonoBehaviour behaviour in _enabled.ToArray())
            {
                if (behaviour._onEnableCalled && behaviour._started)
                {
                    SendMessageTo(behaviour, message);
                }
            }
        }

        private static void SendToEnabled(string message, object argument)
        {
            foreach (MonoBehaviour behaviour in _enabled.ToArray())
            {
                MethodInfo method = FindMessage(behaviour.GetType(), message, true);
                if (method != null && behaviour._onEnableCalled)
                {
                    Invoke(behaviour, method, method.GetParameters().Length == 0 ? null : new[] { argument });
                }
            }
        }

        private static void DeliverAnimationEvents()
        {
            KeyValuePair<Animator, string>[] events = _animationEvents.ToArray();
            _animationEvents.Clear();
            foreach (KeyValuePair<Animator, string> e in events)
            {
                if (!e.Key._destroyed && e.Key.enabled && e.Key.gameObject.IsLive)
                {
                    e.Key.gameObject.SendMessage(e.Value);
                }
            }
        }

        // ---- life cycle ----

        /// <summary>
        /// Brings the behaviours of go and its descendants in line with whether each object is
        /// live: Awake on first activation, OnEnable/OnDisable, coroutines stopped when not live.
        /// </summary>
        internal static void RefreshTree(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            foreach (Component component in go._components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    RefreshBehaviour(behaviour, go.IsLive);
                }
                else if (component is Animator animator)
                {
                    animator.Refresh(go.IsLive);
                }
            }
            if (!go.IsLive)
            {
                foreach (Coroutine coroutine in _coroutines.ToArray())
                {
                    if (coroutine._owner._gameObject == go)
                    {
                        StopCoroutine(coroutine);
                    }
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour behaviour, bool live)
        {
            if (behaviour._destroyed)
            {
                return;
            }
            if (live && !behaviour._awoken)
            {
                behaviour._awoken = true;
                SendMessageTo(behaviour, "Awake");
                if (behaviour._destroyed)
                {
                    return;
                }
                live = behaviour._gameObject.IsLive;
            }
            bool enable = live && behaviour._enabled;
            if (enable && !behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = true;
                _enabled.Add(behaviour);
                SendMessageTo(behaviour, "OnEnable");
            }
            else if (!enable && behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = false;
                _enabled.Remove(behaviour);
                SendMessageTo(behaviour, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        private static void ProcessDestroys()
        {
            float now = Time.time + 1e-5f;
            foreach (KeyValuePair<Object, float> pending in _pendingDestroys.ToArray())
            {
                if (pending.Value <= now)
                {
                    _pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        /// <summary>
        /// Destroys at once: a GameObject's hierarchy gets OnDisable, then OnDestroy (for
        /// behaviours that had awoken), its coroutines stop and it leaves its parent.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    EndBehaviour(behaviour, true);
                    EndBehaviour(behaviour, false);
                }
                component._gameObject._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    SendMessageTo(obj, "OnDisable");
                    SendMessageTo(obj, "OnDestroy");
                }
                obj._destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject g in all)
            {
                g._building = true;
            }
            foreach (bool disablePhase in new[] { true, false })
            {
                foreach (GameObject g in all)
                {
                    foreach (Component component in g._components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            EndBehaviour(behaviour, disablePhase);
                        }
                    }
                }
            }
            Transform parent = go.transform._parent;
            if (!ReferenceEquals(parent, null))
            {
                parent._children.Remove(go.transform);
                go.transform._parent = null;
            }
            foreach (GameObject g in all)
            {
                foreach (Component component in g._components)
                {
                    component._destroyed = true;
                }
                g._destroyed = true;
                _objects.Remove(g);
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform._children)
            {
                CollectHierarchy(child.gameObject, all);
            }
        }

        /// <summary>
        /// First phase: OnDisable and the coroutines stop; second phase: OnDestroy.
        /// </summary>
        private static void EndBehaviour(MonoBehaviour behaviour, bool disablePhase)
        {
            if (disablePhase)
            {
                StopCoroutines(behaviour);
                if (behaviour._onEnableCalled)
                {
                    behaviour._onEnableCalled = false;
                    _enabled.Remove(behaviour);
                    SendMessageTo(behaviour, "OnDisable");
                }
                StopCoroutines(behaviour);
            }
            else if (behaviour._awoken)
            {
                behaviour._awoken = false;
                SendMessageTo(behaviour, "OnDestroy");
            }
        }

        // ---- messages ----

        /// <summary>
        /// The method of that name declared on the class or its bases below MonoBehaviour /
        /// ScriptableObject, public or not, taking no parameter (or one, if allowed).
        /// </summary>
        internal static MethodInfo FindMessage(Type type, string name, bool allowOneParameter)
        {
            var key = (type, name, allowOneParameter);
            if (_messageCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(MethodFlags))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name == name && !method.IsGenericMethodDefinition && (count == 0 || (allowOneParameter && count == 1)))
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            _messageCache[key] = found;
            return found;
        }

        /// <summary>
        /// Calls the parameterless message of that name if the object's class has it; an
        /// exception it throws is logged, as Unity does. Returns what the method returned.
        /// </summary>
        internal static object SendMessageTo(Object target, string name)
        {
            MethodInfo method = FindMessage(target.GetType(), name, false);
            return method == null ? null : Invoke(target, method, null);
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutine._done = true;
            _coroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._owner == owner)
                {
                    StopCoroutine(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs the coroutine until it yields something to wait for or ends. A yielded
        /// IEnumerator runs nested, at once; a custom wait that is already over does not wait.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine._done)
            {
                IEnumerator top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(coroutine);
                    return;
                }
                if (coroutine._done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine._stack.Pop();
                    if (coroutine._stack.Count == 0)
                    {
                        StopCoroutine(coroutine);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                }
                else if (yielded is IEnumerator nested)
                {
                    coroutine._stack.Push(nested);
                    continue;
                }
                coroutine._waitFor = yielded;
                coroutine._resumeFrame = yielded is WaitForEndOfFrame && _inFrame && !_endOfFramePhase ? Frame : Frame + 1;
                if (yielded is WaitForSeconds wait)
                {
                    coroutine._resumeTime = Time.time + wait._seconds;
                }
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._done || (coroutine._waitFor is WaitForEndOfFrame) != endOfFrame || Frame < coroutine._resumeFrame)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = IsOver(coroutine);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(coroutine);
                    continue;
                }
                if (ready)
                {
                    coroutine._waitFor = null;
                    Advance(coroutine);
                }
            }
        }

        private static bool IsOver(Coroutine coroutine)
        {
            switch (coroutine._waitFor)
            {
                case WaitForSeconds _:
                    return Time.time + 1e-5f >= coroutine._resumeTime;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other._done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }
    }
}
