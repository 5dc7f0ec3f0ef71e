// Stand-in for the Unity engine's player loop (Unity engine): object lifetime, messages by name, coroutines, scenes,
// Instantiate. The start calls the few public members here (run a frame, register scenes and prefabs, set the data
// folder, deliver a click, a press or a release, pause and quit); everything else is reached through the Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<AsyncOperation, Func<bool>>> operations = new List<KeyValuePair<AsyncOperation, Func<bool>>>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static int suspendDepth;
        static int assetDepth;
        static int buildingScene;

        // ---- the host's calls ----

        public static void RegisterScene(string sceneName, Action build)
        {
            SceneManager.Register(sceneName, build);
        }

        public static void RegisterPrefab(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        // Builds a prefab: an object that lives outside every scene and gets no messages until it is instantiated.
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            assetDepth++;
            try
            {
                var prefab = new GameObject(name);
                build(prefab);
                return prefab;
            }
            finally
            {
                assetDepth--;
            }
        }

        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
        }

        public static bool quitRequested
        {
            get { return Application.quitRequested; }
        }

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }
            foreach (var go in live.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (!(c is MonoBehaviour) && !c.isDestroyed && (b == null || b.enabled))
                    {
                        c.OnEngineUpdate();
                    }
                }
            }
            StepCoroutines(false);
            ProcessOperations();
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "LateUpdate");
                }
            }
            StepCoroutines(true);
            ProcessDestroyQueue();
        }

        // A tap on the object: pointer down, up and click, each to the nearest handler in the object or its parents.
        public static bool Click(GameObject target)
        {
            return Pointer(target, true, true);
        }

        // A finger put down on the object and held: its pointer-down handlers only.
        public static bool Press(GameObject target)
        {
            return Pointer(target, true, false);
        }

        // The finger lifted from the object: its pointer-up handlers only.
        public static bool Release(GameObject target)
        {
            return Pointer(target, false, true);
        }

        static bool Pointer(GameObject target, bool down, bool up)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            // The event data comes from the target itself, with no raycast. Position is always
            // Vector2.zero and pointerPress is the tapped object. Unity fills in the screen
            // position and sets pointerPress to the object whose handler took the press.
            var data = new PointerEventData(EventSystem.current);
            data.position = Vector2.zero;
            data.pointerPressRaycast = new RaycastResult { gameObject = target, worldPosition = target.transform.position };
            data.pointerCurrentRaycast = data.pointerPressRaycast;
            data.pointerPress = target;
            bool handled = false;
            handled |= down && Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            handled |= up && Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            handled |= down && up && Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            return handled;
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in ActiveBehaviours())
            {
                Send(mb, "OnApplicationPause", paused);
            }
        }

        public static void SendApplicationQuit()
        {
            foreach (var mb in ActiveBehaviours())
            {
                Send(mb, "OnApplicationQuit");
            }
        }

        // ---- engine internals ----

        static bool Execute<T>(GameObject target, Action<T> call) where T : class
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
                if (handlers.Length > 0)
                {
                    foreach (var h in handlers)
                    {
                        try
                        {
                            call(h);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return live.Where(g => !g.isDestroyed).ToArray();
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var result = new List<MonoBehaviour>();
            foreach (var go in live.ToArray())
            {
                if (!go.isDestroyed && go.activeInHierarchy)
                {
                    result.AddRange(go.components.OfType<MonoBehaviour>());
                }
            }
            return result;
        }

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo method;
            if (messages.TryGetValue(key, out method))
            {
                return method;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
                if (method != null)
                {
                    break;
                }
            }
            messages[key] = method;
            return method;
        }

        static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            if (mb.isDestroyed)
            {
                return;
            }
            var method = FindMessage(mb.GetType(), name, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                var result = method.Invoke(mb, args);
                var routine = result as IEnumerator;
                // This stub runs an IEnumerator returned by Awake as a coroutine, the same as one
                // returned by Start. Unity runs only Start this way.
                if (routine != null && (name == "Start" || name == "Awake"))
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void OnGameObjectCreated(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            go.isLive = true;
            go.sceneHandle = buildingScene != 0 ? buildingScene : SceneManager.activeSceneHandle;
            live.Add(go);
        }

        internal static void BuildScene(int handle, Action build)
        {
            var outer = buildingScene;
            buildingScene = handle;
            suspendDepth++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                suspendDepth--;
                buildingScene = outer;
            }
            foreach (var root in new Scene(handle).GetRootGameObjects())
            {
                Refresh(root);
            }
        }

        internal static void SetScene(GameObject go, int handle)
        {
            foreach (var g in go.SelfAndDescendants(true))
            {
                g.sceneHandle = handle;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null && go.isLive)
            {
                // A child object is handled by moving its whole root into the persistent scene,
                // and no warning is logged. Unity warns when DontDestroyOnLoad gets an object that
                // is not a root.
                SetScene(go.transform.root.gameObject, SceneManager.dontDestroyOnLoadHandle);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.required)
                {
                    if (required == typeof(RectTransform) || typeof(Transform).IsAssignableFrom(required))
                    {
                        UseRectTransform(go);
                    }
                    else if (go.GetComponent(required) == null && !required.IsAbstract)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                {
                    UseRectTransform(go);
                }
                return go.transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = go;
            go.components.Add(component);
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                RefreshBehaviour(mb, go.activeInHierarchy);
            }
            return component;
        }

        static void UseRectTransform(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform)
            {
                return;
            }
            var rect = new RectTransform { owner = go };
            rect.CopyLayoutFrom(old);
            rect.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                var siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (var child in old.children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            old.isDestroyed = true;
            go.components[0] = rect;
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb != null && mb.owner != null)
            {
                RefreshBehaviour(mb, mb.owner.activeInHierarchy);
            }
        }

        internal static void OnParentChanged(Transform transform, bool wasActive)
        {
            var go = transform.gameObject;
            if (transform.parent != null && go.isLive)
            {
                SetScene(go, transform.parent.gameObject.sceneHandle);
            }
            if (wasActive != go.activeInHierarchy)
            {
                Refresh(go);
            }
        }

        // Brings every behaviour under the object in line with its activity: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants(true).ToArray())
            {
                bool active = go.activeInHierarchy;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    RefreshBehaviour(mb, active);
                }
            }
        }

        static void RefreshBehaviour(MonoBehaviour mb, bool active)
        {
            var go = mb.owner;
            if (mb.isDestroyed || go == null || !go.isLive || suspendDepth > 0)
            {
                return;
            }
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool shouldBeEnabled = active && mb.enabled && !mb.isDestroyed;
            if (shouldBeEnabled && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!shouldBeEnabled && mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
            if (!active)
            {
                StopAllCoroutines(mb);
            }
        }

        internal static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                var parts = name.Substring(1).Split(new[] { '/' }, 2);
                foreach (var go in LiveObjects())
                {
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var found = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (var go in LiveObjects())
            {
                if (go.activeInHierarchy && PathEndsWith(go.transform, name))
                {
                    return go;
                }
            }
            return null;
        }

        static bool PathEndsWith(Transform t, string path)
        {
            var parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null)
            {
                return;
            }
            if (!immediate && (obj is GameObject || obj is Component))
            {
                if (!destroyQueue.Contains(obj))
                {
                    destroyQueue.Add(obj);
                }
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component);
                return;
            }
            obj.isDestroyed = true;
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var pending = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var obj in pending)
                {
                    Destroy(obj, true);
                }
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = root.SelfAndDescendants(true).ToArray();
            foreach (var go in all)
            {
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.awoken && !mb.isDestroyed)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var c in go.components)
                {
                    c.isDestroyed = true;
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopAllCoroutines(mb);
                    }
                }
                go.isDestroyed = true;
                live.Remove(go);
            }
            var parent = root.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(root.transform);
            }
        }

        static void DestroyComponent(Component component)
        {
            // Destroying a Transform is ignored silently in this stub. Unity logs an error telling
            // the caller to destroy the game object instead.
            if (component.isDestroyed || component is Transform)
            {
                return;
            }
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                StopAllCoroutines(mb);
            }
            component.isDestroyed = true;
            if (component.owner != null)
            {
                component.owner.components.Remove(component);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && c.routine == routine).ToArray())
            {
                Finish(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray())
            {
                Finish(c);
            }
        }

        static void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        static void Step(Coroutine c)
        {
            object current;
            try
            {
                if (!c.routine.MoveNext())
                {
                    Finish(c);
                    return;
                }
                current = c.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            if (c.done)
            {
                return;
            }
            c.waitingFor = null;
            c.atEndOfFrame = current is WaitForEndOfFrame;
            c.readyFrame = Time.frameCount + 1;
            var wait = current as WaitForSeconds;
            if (wait != null)
            {
                c.resumeTime = Time.time + wait.seconds;
                c.waitingFor = wait;
            }
            else if (current is CustomYieldInstruction || current is AsyncOperation || current is Coroutine)
            {
                c.waitingFor = current;
            }
            else if (current is IEnumerator)
            {
                c.waitingFor = StartCoroutine(c.owner, (IEnumerator)current);
            }
        }

        static bool IsReady(Coroutine c, bool endOfFrame)
        {
            if (c.atEndOfFrame || endOfFrame)
            {
                return c.atEndOfFrame && endOfFrame;
            }
            if (c.waitingFor is WaitForSeconds)
            {
                return Time.time >= c.resumeTime;
            }
            var custom = c.waitingFor as CustomYieldInstruction;
            if (custom != null)
            {
                return !custom.keepWaiting;
            }
            var operation = c.waitingFor as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            var inner = c.waitingFor as Coroutine;
            if (inner != null)
            {
                return inner.done;
            }
            return Time.frameCount >= c.readyFrame;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.isDestroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                bool ready;
                try
                {
                    ready = IsReady(c, endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready)
                {
                    Step(c);
                }
            }
        }

        // ---- asynchronous loads ----

        internal static void QueueOperation(AsyncOperation operation, Func<bool> step)
        {
            operations.Add(new KeyValuePair<AsyncOperation, Func<bool>>(operation, step));
        }

        static void ProcessOperations()
        {
            foreach (var pair in operations.ToArray())
            {
                bool finished;
                try
                {
                    finished = pair.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    finished = true;
                    pair.Key.MarkDone();
                }
                if (finished)
                {
                    operations.Remove(pair);
                }
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            suspendDepth++;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                suspendDepth--;
            }
            Refresh(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.activeFlag = source.activeFlag;
            if (source.transform is RectTransform)
            {
                UseRectTransform(clone);
            }
            clone.transform.CopyLayoutFrom(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components.Skip(1))
            {
                if (component.isDestroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.owner = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool builtIn = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (!builtIn && !field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    bool ok;
                    var value = Convert(field.GetValue(from), map, depth, out ok);
                    if (ok)
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        static object Convert(object value, Dictionary<object, object> map, int depth, out bool ok)
        {
            ok = true;
            if (value == null)
            {
                // A null field stays null in the clone. For a field without SerializeReference,
                // Unity's serializer instead turns a null array, list or serializable class into a
                // new empty instance.
                return null;
            }
            var asObject = value as Object;
            if (asObject != null)
            {
                object mapped;
                return map.TryGetValue(asObject, out mapped) ? mapped : asObject;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is UnityEventBase)
            {
                // Each UnityEvent field gets a fresh, empty event in the clone. Unity copies the
                // persistent listeners and drops only those added at runtime.
                return Activator.CreateInstance(type, true);
            }
            if (type.IsValueType)
            {
                if (type.Assembly != typeof(Object).Assembly && type.IsDefined(typeof(SerializableAttribute), false) && depth < 7)
                {
                    CopyFields(value, value, type, map, depth + 1);
                }
                return value;
            }
            if (depth >= 7)
            {
                ok = false;
                return null;
            }
            if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    bool elementOk;
                    var element = Convert(source.GetValue(i), map, depth + 1, out elementOk);
                    if (elementOk)
                    {
                        array.SetValue(element, i);
                    }
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    bool elementOk;
                    var element = Convert(item, map, depth + 1, out elementOk);
                    list.Add(elementOk ? element : null);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Object).Assembly)
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            ok = false;
            return null;
        }
    }
}
