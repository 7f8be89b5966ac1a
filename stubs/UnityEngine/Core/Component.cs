// Stand-in for the engine's UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not rebuilt here):
// components on a GameObject, enabled state, script life cycle, Invoke and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool live;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        internal bool Active
        {
            get { return !destroyed && !dying && owner != null && !owner.dying && !owner.asset && owner.activeInHierarchy; }
        }

        // Keeps `live` (active, enabled, in a scene) up to date; engine components may override LiveChanged.
        internal virtual void Refresh()
        {
            bool on = Active && (!(this is Behaviour b) || b.enabledField);
            if (on != live)
            {
                live = on;
                LiveChanged();
            }
        }

        internal virtual void LiveChanged()
        {
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    if (owner != null)
                    {
                        Refresh();
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && Active; }
        }
    }

    /// <summary>
    /// Only Invoke, InvokeRepeating, the parameterless CancelInvoke and StartCoroutine with an
    /// IEnumerator are given here; Unity's MonoBehaviour also has StopCoroutine, StopAllCoroutines,
    /// IsInvoking and CancelInvoke by method name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awake;
        internal bool started;
        internal int epoch;

        // Awake on first activation, then OnEnable/OnDisable as the script goes live or not.
        internal override void Refresh()
        {
            if (!Active)
            {
                epoch++;
            }
            else if (!awake)
            {
                awake = true;
                Engine.Call(this, "Awake");
            }
            bool on = Active && enabledField;
            if (on != live)
            {
                live = on;
                Engine.Call(this, on ? "OnEnable" : "OnDisable");
            }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal int epoch;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}
