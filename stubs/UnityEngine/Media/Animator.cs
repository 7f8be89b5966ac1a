// Stand-in for the engine's UnityEngine.Animator (the engine is not rebuilt here): parameters, and a placeholder
// controller given by the host or a test (states with clip lengths, clip events, transitions) that runs each frame.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Drives each Animator from a placeholder controller, entering states, taking transitions and
    /// sending clip events as time passes. Unlike Unity's AnimatorStateInfo, this one carries only
    /// the short name hash and the normalized time, and this Animator has no float parameters.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; }
        public float normalizedTime { get; }
    }

    /// <summary>
    /// Empty here, while Unity's AvatarMask has body-part and transform settings.
    /// </summary>
    public class AvatarMask : Object
    {
    }

    public class Animator : Behaviour
    {
        // Stand-in-only: the placeholder controller that holds the states, events and transitions.
        public AnimatorController controller;
        public float speed = 1f;
        public bool keepAnimatorControllerStateOnDisable;

        private AnimatorRuntime runtime;

        // The run-time state belongs to this component: a clone (fields copied by Instantiate) starts afresh, as does
        // an animator that was disabled without keepAnimatorControllerStateOnDisable.
        internal AnimatorRuntime Runtime
        {
            get
            {
                if (runtime == null || runtime.Owner != this || runtime.Controller != controller)
                {
                    runtime = new AnimatorRuntime(this, controller);
                }
                return runtime;
            }
        }

        public static int StringToHash(string name)
        {
            return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name));
        }

        public int layerCount { get { return controller == null ? 0 : controller.LayerCount; } }

        public bool GetBool(string name)
        {
            return Runtime.Values.TryGetValue(name, out object value) && value is bool b && b;
        }

        public int GetInteger(string name)
        {
            return Runtime.Values.TryGetValue(name, out object value) && value is int i ? i : 0;
        }

        public void SetBool(string name, bool value)
        {
            // Any name is stored and read back here, while Unity only sets parameters that the
            // controller declares and warns about any other name.
            Runtime.Values[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            Runtime.Values[name] = value;
        }

        public void SetTrigger(string name)
        {
            Runtime.Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            Runtime.Triggers.Remove(name);
        }

        public float GetLayerWeight(int layer)
        {
            float[] weights = Runtime.Weights;
            return layer >= 0 && layer < weights.Length ? weights[layer] : 0f;
        }

        public void SetLayerWeight(int layer, float weight)
        {
            float[] weights = Runtime.Weights;
            if (layer >= 0 && layer < weights.Length)
            {
                weights[layer] = weight;
            }
        }

        // Layer -1 plays the state on the first layer that has it; the time is normalized (0 start, 1 end).
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (controller == null)
            {
                return;
            }
            // Both arguments after the name are required here, while Unity gives them defaults.
            // Unity applies Play at its next update, but here the state is entered at once, so
            // GetCurrentAnimatorStateInfo reports it straight away.
            AnimatorState state = controller.Find(stateName, layer);
            if (state != null)
            {
                Runtime.Enter(state, normalizedTime * state.Length);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            AnimatorRuntime rt = Runtime;
            if (layer < 0 || layer >= rt.Layers.Length || rt.Layers[layer].State == null)
            {
                return default;
            }
            AnimatorLayer l = rt.Layers[layer];
            return new AnimatorStateInfo(l.State.Hash, l.State.Length > 0f ? l.Time / l.State.Length : 1f);
        }

        // Transitions are immediate here, so no layer is ever part-way into a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer)
        {
            return default;
        }

        internal override void LiveChanged()
        {
            if (!live && !keepAnimatorControllerStateOnDisable)
            {
                runtime = null;
            }
        }

        internal void Step(float dt)
        {
            if (!isActiveAndEnabled || controller == null)
            {
                return;
            }
            AnimatorRuntime rt = Runtime;
            foreach (AnimatorLayer layer in rt.Layers)
            {
                if (layer.State == null)
                {
                    continue;
                }
                AnimatorStateTransition taken = controller.Transitions.OrderBy(t => t.From == null ? 0 : 1).FirstOrDefault(t => t.Applies(layer, rt));
                if (taken != null)
                {
                    foreach (KeyValuePair<string, object> condition in taken.Conditions.Where(c => c.Value == null))
                    {
                        rt.Triggers.Remove(condition.Key);
                    }
                    rt.Enter(taken.To, 0f);
                }
                float from = layer.Time;
                layer.Time += dt * speed;
                if (!RaiseEvents(layer, from, layer.Time))
                {
                    return;
                }
            }
        }

        // Sends the clip events whose time was passed; stops when a handler changes the state or the object.
        private bool RaiseEvents(AnimatorLayer layer, float from, float to)
        {
            AnimatorState state = layer.State;
            bool inclusive = layer.Fresh;
            layer.Fresh = false;
            int version = layer.Version;
            int lastLoop = state.Loop && state.Length > 0f ? (int)System.MathF.Floor(to / state.Length) : 0;
            int firstLoop = state.Loop && state.Length > 0f ? (int)System.MathF.Floor(from / state.Length) : 0;
            for (int loop = firstLoop; loop <= lastLoop; loop++)
            {
                foreach (AnimatorEvent e in state.Events)
                {
                    float time = e.Time + loop * state.Length;
                    if ((time > from || (inclusive && time == from)) && time <= to)
                    {
                        gameObject.Send(e.Method, e.Argument);
                        if (this == null || !isActiveAndEnabled || runtime != layer.Runtime)
                        {
                            return false;
                        }
                        if (layer.Version != version)
                        {
                            return true;
                        }
                    }
                }
            }
            return true;
        }
    }

    internal class AnimatorLayer
    {
        internal AnimatorRuntime Runtime;
        internal int Index;
        internal AnimatorState State;
        internal float Time;
        internal bool Fresh = true;
        internal int Version;
    }

    internal class AnimatorRuntime
    {
        internal readonly Animator Owner;
        internal readonly AnimatorController Controller;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly HashSet<string> Triggers = new HashSet<string>();
        internal readonly AnimatorLayer[] Layers;
        internal readonly float[] Weights;

        internal AnimatorRuntime(Animator owner, AnimatorController controller)
        {
            Owner = owner;
            Controller = controller;
            int count = controller == null ? 0 : controller.LayerCount;
            Layers = new AnimatorLayer[count];
            Weights = new float[count];
            for (int i = 0; i < count; i++)
            {
                Layers[i] = new AnimatorLayer { Runtime = this, Index = i, State = controller.States.FirstOrDefault(s => s.Layer == i) };
                // Layers above the first start at weight 0 here rather than at a weight set in the
                // controller, as in Unity. Step never reads Weights, so a weight changes nothing
                // about playback or events.
                Weights[i] = i == 0 ? 1f : 0f;
            }
        }

        internal void Enter(AnimatorState state, float time)
        {
            AnimatorLayer layer = Layers[state.Layer];
            layer.State = state;
            layer.Time = time;
            layer.Fresh = true;
            layer.Version++;
        }

        internal bool Holds(string parameter, object value)
        {
            if (value == null)
            {
                return Triggers.Contains(parameter);
            }
            object current = Values.TryGetValue(parameter, out object v) ? v : value is bool ? false : (object)0;
            return Equals(current, value);
        }
    }

    // Stand-in-only: the placeholder for an engine animator controller, since the game's art is missing. Times are
    // in seconds of the clip; the first state of a layer is its default state.
    public class AnimatorController
    {
        internal readonly List<AnimatorState> States = new List<AnimatorState>();
        internal readonly List<AnimatorStateTransition> Transitions = new List<AnimatorStateTransition>();

        internal int LayerCount { get { return States.Count == 0 ? 0 : States.Max(s => s.Layer) + 1; } }

        public AnimatorController State(string name, float length, bool loop = false, int layer = 0)
        {
            States.Add(new AnimatorState { Name = name, Hash = Animator.StringToHash(name), Length = length, Loop = loop, Layer = layer });
            return this;
        }

        public AnimatorController Event(string state, float time, string method, object arg = null)
        {
            List<AnimatorEvent> events = Find(state, -1).Events;
            events.Add(new AnimatorEvent { Time = time, Method = method, Argument = arg });
            events.Sort((a, b) => a.Time.CompareTo(b.Time));
            return this;
        }

        // from "Any" = from every state of the target's layer. parameter null = when the clip ends;
        // value null = a trigger (consumed when taken); a bool or int value = the parameter equals it.
        public AnimatorController Transition(string from, string to, string parameter, object value = null)
        {
            AnimatorState target = Find(to, -1);
            AnimatorStateTransition transition = new AnimatorStateTransition
            {
                From = from == "Any" ? null : Find(from, target.Layer),
                To = target
            };
            if (parameter != null)
            {
                transition.Conditions.Add(new KeyValuePair<string, object>(parameter, value));
            }
            Transitions.Add(transition);
            return this;
        }

        // Adds a further condition to the transition added last.
        public AnimatorController When(string parameter, object value = null)
        {
            Transitions[Transitions.Count - 1].Conditions.Add(new KeyValuePair<string, object>(parameter, value));
            return this;
        }

        internal AnimatorState Find(string name, int layer)
        {
            return States.FirstOrDefault(s => s.Name == name && (layer < 0 || s.Layer == layer));
        }
    }

    internal class AnimatorState
    {
        internal string Name;
        internal int Hash;
        internal float Length;
        internal bool Loop;
        internal int Layer;
        internal readonly List<AnimatorEvent> Events = new List<AnimatorEvent>();
    }

    internal class AnimatorEvent
    {
        internal float Time;
        internal string Method;
        internal object Argument;
    }

    internal class AnimatorStateTransition
    {
        internal AnimatorState From;
        internal AnimatorState To;
        internal readonly List<KeyValuePair<string, object>> Conditions = new List<KeyValuePair<string, object>>();

        // "Any" transitions (checked before a state's own, as in the engine) go to their own state only on a trigger.
        internal bool Applies(AnimatorLayer layer, AnimatorRuntime rt)
        {
            if (To.Layer != layer.Index || (From != null && layer.State != From))
            {
                return false;
            }
            if (From == null && layer.State == To && !Conditions.Any(c => c.Value == null))
            {
                return false;
            }
            if (Conditions.Count == 0)
            {
                return layer.State.Length <= 0f || layer.Time >= layer.State.Length;
            }
            return Conditions.All(c => rt.Holds(c.Key, c.Value));
        }
    }

    public static partial class Engine
    {
        static partial void AnimatorStep(float dt)
        {
            foreach (Animator animator in FindAll<Animator>().ToList())
            {
                if (animator != null)
                {
                    animator.Step(dt);
                }
            }
        }
    }
}
