// Stand-in for the Unity engine: the engine's own part (frame loop, messages, coroutines,
// Instantiate, Destroy, scenes) and the host-control class UnityEngine.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050 // Unity serialization rules are read from the [Serializable] / [NonSerialized] marks

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits the given time in scaled game time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal double resumeAt;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This stub exposes only isDone; Unity's AsyncOperation also has progress,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; private set; }

        internal void Complete() => isDone = true;
    }

    // Host control: plays Unity's part for the game's scripts.
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };
        private static double gameTime;
        private static double realTime;

        // What Application.persistentDataPath returns; PlayerPrefs.json lives there.
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-data");

        // Names of the scenes loaded since the last Reset, in load order.
        public static readonly List<string> LoadedScenes = new List<string>();

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (ReferenceEquals(go.transform.parent, null))
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            pendingLoads.Clear();
            LoadedScenes.Clear();
            gameTime = 0;
            realTime = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            PlayerPrefs.DropCache();
            Physics2D.gravity = Physics2D.DefaultGravity;
            Application.OpenedURLs.Clear();
            Analytics.Analytics.SentEvents.Clear();
        }

        // One frame: scene loads asked for earlier, Start, Update, coroutines, then the destroy queue.
        public static void Step(float deltaTime = 0.02f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // This stub does not cap the value; Unity limits deltaTime to Time.maximumDeltaTime,
            // so a long step here moves game time by its full length.
            Time.deltaTime = deltaTime * Time.timeScale;
            realTime += deltaTime;
            gameTime += Time.deltaTime;
            Time.unscaledTime = (float)realTime;
            Time.time = (float)gameTime;

            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var load in loads)
            {
                BuildScene(load.name, load.mode, load.operation);
            }
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    IEnumerator routine = Call(behaviour, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(behaviour, routine, null);
                    }
                }
            }
            // This stub runs only Start, Update and coroutines; Unity also calls FixedUpdate and
            // LateUpdate each frame, and this loop never does.
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Time.frameCount > co.waitFrame && IsReady(co))
                {
                    Advance(co);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        // LoadSceneAsync(name) runs onLoad on a later frame and then completes its AsyncOperation.
        public static void RegisterScene(string name, Action onLoad) => scenes[name] = onLoad;

        // A GameObject outside the scene: no messages, not found by Find, kept across scene loads.
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
        public static void SendApplicationFocus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void SendApplicationQuit() => Broadcast("OnApplicationQuit", null);

        private static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                Call(behaviour, message, value, value != null);
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static GameObject[] AllObjects() => objects.ToArray();

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component component in go.components)
                    {
                        if (component is MonoBehaviour && !component.destroyed)
                        {
                            live.Add((MonoBehaviour)component);
                        }
                    }
                }
            }
            return live;
        }

        // The first object of that type on an active object in the scene.
        internal static Object FindFirst(Type type)
        {
            foreach (GameObject go in objects)
            {
                Object found = go.activeInHierarchy ? (type.IsInstanceOfType(go) ? go : go.GetComponent(type)) : null;
                if (!ReferenceEquals(found, null))
                {
                    return found;
                }
            }
            return null;
        }

        // ---- messages ----

        // The most-derived method of that name (any visibility) taking one argument or none.
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            MethodInfo found;
            if (methodCache.TryGetValue((type, name, withArgument), out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == (withArgument ? 1 : 0))
                    {
                        found = method;
                        break;
                    }
                }
            }
            methodCache[(type, name, withArgument)] = found;
            return found;
        }

        internal static object Call(MonoBehaviour target, string message)
        {
            object result;
            Call(target, message, null, false, out result);
            return result;
        }

        internal static bool Call(MonoBehaviour target, string message, object value, bool withArgument) => Call(target, message, value, withArgument, out _);

        // Calls a message method; an exception is logged as Unity does and does not escape.
        private static bool Call(MonoBehaviour target, string message, object value, bool withArgument, out object result)
        {
            result = null;
            MethodInfo method = withArgument ? FindMethod(target.GetType(), message, true) : null;
            method = method ?? FindMethod(target.GetType(), message, false);
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's state.
        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (ReferenceEquals(behaviour, null) || behaviour.destroyed || ReferenceEquals(behaviour.gameObject, null))
            {
                return;
            }
            bool active = behaviour.gameObject.activeInHierarchy;
            if (active && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                if (behaviour.destroyed)
                {
                    return;
                }
                active = behaviour.gameObject.activeInHierarchy;
            }
            bool on = active && behaviour.enabled;
            if (on != behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = on;
                Call(behaviour, on ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                StopCoroutines(behaviour, co => true);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                Refresh(component as MonoBehaviour);
            }
            foreach (Transform child in go.transform)
            {
                RefreshTree(child.gameObject);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine : routine is null");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co))
                {
                    Finish(co);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            coroutines.Remove(co);
        }

        private static bool IsReady(Coroutine co)
        {
            return co.waitFor is WaitForSeconds ? gameTime + 1e-5 >= co.resumeAt
                : co.waitFor is AsyncOperation ? ((AsyncOperation)co.waitFor).isDone
                : !(co.waitFor is Coroutine) || ((Coroutine)co.waitFor).done;
        }

        // Runs the coroutine up to its next yield; a yielded IEnumerator runs to its end first.
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                co.waitFor = yielded;
                co.waitFrame = Time.frameCount;
                if (yielded is WaitForSeconds)
                {
                    co.resumeAt = gameTime + ((WaitForSeconds)yielded).seconds;
                }
                return;
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            GameObject go = obj as GameObject;
            if (ReferenceEquals(go, null))
            {
                DestroyComponent((Component)obj, true);
                DestroyComponent((Component)obj, false);
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                DestroyComponent(component, true);
            }
            foreach (Component component in go.components.ToArray())
            {
                DestroyComponent(component, false);
            }
            foreach (Transform child in go.transform)
            {
                DestroyNow(child.gameObject);
            }
            if (!ReferenceEquals(go.transform.parent, null))
            {
                go.transform.SetParent(null, false);
            }
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // First pass: OnDisable and coroutines stopped; second pass: OnDestroy and removal.
        private static void DestroyComponent(Component component, bool disablePass)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (disablePass)
            {
                if (!ReferenceEquals(behaviour, null))
                {
                    if (behaviour.onEnableCalled)
                    {
                        behaviour.onEnableCalled = false;
                        Call(behaviour, "OnDisable");
                    }
                    StopCoroutines(behaviour, co => true);
                }
                return;
            }
            if (component is Transform || component.destroyed)
            {
                return;
            }
            if (!ReferenceEquals(behaviour, null) && behaviour.awoken)
            {
                Call(behaviour, "OnDestroy");
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        // ---- instantiate ----

        // Clones the original's object with its children and every component's field values.
        internal static Object Clone(Object original)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            foreach (Object copy in map.Values)
            {
                if (copy is GameObject)
                {
                    ((GameObject)copy).building = false;
                }
            }
            RefreshTree(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.building = true;
            go.SetActive(source.activeSelf);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform) && !component.destroyed)
                {
                    Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    copy.owner = go;
                    go.components.Add(copy);
                    map[component] = copy;
                }
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (coreTypes.Contains(t))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // This stub copies every field not marked NonSerialized, including private
                    // fields without SerializeField, and shares objects such as dictionaries by
                    // reference. Unity's Instantiate copies only serialized fields, so in a Unity
                    // clone such fields keep their initial values.
                    if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(target, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        // References into the cloned hierarchy point to the clone; arrays and lists are copied.
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Object mapped;
            if (!ReferenceEquals(obj, null))
            {
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            return value;
        }

        // As Unity's serializer does: null serialized strings, arrays, lists and [Serializable] classes get empty values.
        internal static void FillSerializedFields(object target, Type type, int depth)
        {
            for (Type t = type; depth < 7 && t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), false);
                    Type ft = field.FieldType;
                    if (!serialized || field.IsInitOnly || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    object value = null;
                    if (ft == typeof(string))
                    {
                        value = string.Empty;
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(ft);
                    }
                    else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && (ft.Attributes & TypeAttributes.Serializable) != 0
                        && ft.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(ft);
                        FillSerializedFields(value, ft, depth + 1);
                    }
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        // ---- scenes ----

        internal static AsyncOperation LoadScene(string name, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                operation.Complete();
                return operation;
            }
            pendingLoads.Add((name, mode, operation));
            return operation;
        }

        private static void BuildScene(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad && go.InScene)
                    {
                        DestroyNow(go);
                    }
                }
            }
            try
            {
                scenes[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            LoadedScenes.Add(name);
            operation.Complete();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode);
    }
}
