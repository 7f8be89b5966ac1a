// Stand-in-only driver of the engine stand-in (the engine is not rebuilt here): the frame loop, messages by
// name, Invoke, coroutines, deferred Destroy, scenes and prefabs, as a host or a test drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FrameTime = 1f / 90f;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static string currentScene = "Base";
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static event Action Resetting;

        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<string> pendingLoads = new List<string>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static double fixedTime;

        static partial void PhysicsStep(float dt);
        static partial void InputStep();
        static partial void AnimatorStep(float dt);
        static partial void RenderStep();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public int epoch;
            public string method;
            public double due;
            public float rate;
            public bool cancelled;
        }

        public static void Frame()
        {
            Time.BeginFrame();
            LoadPendingScenes();
            RunStarts();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                Guard(() => PhysicsStep(Time.fixedDeltaTime));
                Time.inFixed = false;
            }
            Guard(() => InputStep());
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            Guard(() => AnimatorStep(Time.deltaTime));
            Guard(() => RenderStep());
            // Deferred destroys are carried out here after RenderStep, at the very end of the
            // frame, whereas Unity carries them out after the Update loop and before rendering.
            FlushDestroys();
            Time.frameCount++;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.asset = true;
            return go;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // OnApplicationQuit on all scripts, then every object is destroyed with OnDisable/OnDestroy.
        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.awake && !b.destroyed && b.Active)
                {
                    Call(b, "OnApplicationQuit");
                }
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.IsLive && go.transform.parentField == null)
                {
                    DestroyNow(go);
                }
            }
            FlushDestroys();
        }

        // For tests: drops every object without messages and clears all engine state.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    c.live = false;
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            pendingLoads.Clear();
            invocations.Clear();
            coroutines.Clear();
            scenes.Clear();
            Exceptions.Clear();
            currentScene = "Base";
            fixedTime = 0;
            Time.Reset();
            Resetting?.Invoke();
        }

        internal static IEnumerable<T> FindAll<T>() where T : class
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!go.IsLive)
                {
                    continue;
                }
                List<Component> list = go.components;
                for (int j = 0; j < list.Count; j++)
                {
                    if (!list[j].destroyed && list[j] is T t)
                    {
                        yield return t;
                    }
                }
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                c.Refresh();
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        static void Guard(Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Console.WriteLine(ex);
        }

        // The method of that name on the most-derived class that declares it (private too), 0 or 1 parameter.
        static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                methods[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(name, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                        && (found == null || m.GetParameters().Length > found.GetParameters().Length))
                    {
                        found = m;
                    }
                }
            }
            byName[name] = found;
            return found;
        }

        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message whose method returns an IEnumerator becomes a coroutine here, Awake,
                // Update, LateUpdate and FixedUpdate included, whereas Unity accepts this for
                // Start and event messages and reports an error for Awake and the per-frame
                // messages.
                if (result is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Call(b, message);
                }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0, started = 1; started > 0 && pass < 8; pass++)
            {
                started = 0;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.live && !b.started)
                    {
                        b.started = true;
                        started++;
                        Call(b, "Start");
                    }
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invocations.Add(new Invocation { owner = owner, epoch = owner.epoch, method = method, due = Time.now + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (Invocation i in invocations)
            {
                if (ReferenceEquals(i.owner, owner))
                {
                    i.cancelled = true;
                }
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.cancelled || i.owner.destroyed || i.owner.epoch != i.epoch || !i.owner.Active)
                {
                    i.cancelled = true;
                }
                else if (i.due <= Time.now + 1e-6)
                {
                    if (i.rate > 0f)
                    {
                        i.due += i.rate;
                    }
                    else
                    {
                        i.cancelled = true;
                    }
                    if (Find(i.owner.GetType(), i.method) == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    }
                    Call(i.owner, i.method);
                }
            }
            invocations.RemoveAll(i => i.cancelled);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.Active)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, epoch = owner.epoch };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.wait = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Report(ex);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = top.Current;
                if (c.wait is WaitForSeconds w)
                {
                    c.resumeAt = Time.now + w.seconds;
                }
                return;
            }
            c.done = true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || c.owner.epoch != c.epoch)
                {
                    c.done = true;
                    continue;
                }
                if (c.lastFrame == Time.frameCount)
                {
                    continue;
                }
                // Any other yielded value is treated like null and resumes at this pass on the
                // next frame, so a yielded WaitForFixedUpdate or WaitForEndOfFrame would resume
                // here after Update, not after the physics step or at the end of the frame as in
                // Unity.
                bool ready = c.wait is WaitForSeconds ? Time.now >= c.resumeAt - 1e-6
                    : c.wait is AsyncOperation op ? op.isDone
                    : c.wait is Coroutine other ? other.done
                    : true;
                if (ready)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Assets (prefabs and what is under them) are not destroyed, as the engine refuses to.
        static bool IsAsset(Object obj)
        {
            GameObject go = obj is Component c ? c.owner : obj as GameObject;
            if (go != null && go.asset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return true;
            }
            return false;
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj != null && !obj.queued && !IsAsset(obj))
            {
                obj.queued = true;
                pendingDestroy.Add(obj);
            }
        }

        static void FlushDestroys()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                DestroyNow(pendingDestroy[i]);
            }
            pendingDestroy.Clear();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.dying || IsAsset(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyObject(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently skipped here; Unity also refuses it but logs
                // an error saying to destroy the game object instead.
                if (!(c is Transform))
                {
                    DestroyComponent(c);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyObject(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject go in all)
            {
                go.dying = true;
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Disable(c);
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.awake)
                    {
                        Call(b, "OnDestroy");
                    }
                }
            }
            if (root.transform.parentField != null)
            {
                root.transform.parentField.children.Remove(root.transform);
                root.transform.parentField = null;
            }
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, all);
            }
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.epoch++;
                if (b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable");
                }
            }
            else
            {
                c.Refresh();
            }
        }

        static void DestroyComponent(Component c)
        {
            c.dying = true;
            Disable(c);
            if (c is MonoBehaviour b && b.awake)
            {
                Call(b, "OnDestroy");
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static void LoadScene(string name)
        {
            pendingLoads.Add(name);
        }

        static void LoadPendingScenes()
        {
            while (pendingLoads.Count > 0)
            {
                string name = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                Action build;
                if (!scenes.TryGetValue(name, out build))
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                    continue;
                }
                string previous = currentScene;
                currentScene = name;
                Guard(build);
                currentScene = previous;
            }
        }

        internal static void UnloadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.IsLive && go.transform.parentField == null && go.sceneName == name)
                {
                    Object.Destroy(go);
                }
            }
        }
    }
}
