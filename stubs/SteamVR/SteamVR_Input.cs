// Stand-in for the SteamVR Unity plugin's input actions (Valve.VR; the VR runtime is not here):
// actions keep a state per hand that the host or a test sets, latched once a frame before Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources
    {
        LeftHand,
        RightHand
    }

    public interface ISteamVR_Action_In
    {
    }

    public interface ISteamVR_Action_Out
    {
    }

    public abstract class SteamVR_Action
    {
        internal string fullPath;

        // Stand-in-only setter: false makes the action count as unbound.
        public bool active { get; set; } = true;

        public static CreateType Create<CreateType>(string newActionPath) where CreateType : SteamVR_Action, new()
        {
            CreateType action = new CreateType { fullPath = newActionPath };
            SteamVR_Input.created.Add(action);
            return action;
        }

        // The plugin hands out copies that share the source's state; here the copy is the action itself.
        public CreateType GetCopy<CreateType>() where CreateType : SteamVR_Action
        {
            return (CreateType)this;
        }

        internal virtual void Step()
        {
        }

        internal virtual void Clear()
        {
        }
    }

    public class SteamVR_Action_Boolean : SteamVR_Action, ISteamVR_Action_In
    {
        readonly Queue<bool>[] pending = { new Queue<bool>(), new Queue<bool>() };
        readonly bool[] target = new bool[2];
        readonly bool[] state = new bool[2];
        readonly bool[] last = new bool[2];

        public bool GetState(SteamVR_Input_Sources inputSource)
        {
            return state[(int)inputSource];
        }

        public bool GetStateDown(SteamVR_Input_Sources inputSource)
        {
            return state[(int)inputSource] && !last[(int)inputSource];
        }

        public bool GetStateUp(SteamVR_Input_Sources inputSource)
        {
            return !state[(int)inputSource] && last[(int)inputSource];
        }

        // Stand-in-only (device): each change is seen for one frame of its own, so a press and a
        // release set before the same frame give a down frame, then an up frame.
        public void SetState(SteamVR_Input_Sources hand, bool pressed)
        {
            if (target[(int)hand] != pressed)
            {
                target[(int)hand] = pressed;
                pending[(int)hand].Enqueue(pressed);
            }
        }

        internal override void Step()
        {
            for (int i = 0; i < 2; i++)
            {
                last[i] = state[i];
                if (pending[i].Count > 0)
                {
                    state[i] = pending[i].Dequeue();
                }
            }
        }

        internal override void Clear()
        {
            for (int i = 0; i < 2; i++)
            {
                pending[i].Clear();
                target[i] = state[i] = last[i] = false;
            }
        }
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action, ISteamVR_Action_In
    {
        readonly Vector2[] device = new Vector2[2];
        readonly Vector2[] axis = new Vector2[2];

        public Vector2 GetAxis(SteamVR_Input_Sources inputSource)
        {
            return axis[(int)inputSource];
        }

        // Stand-in-only (device): the value is read from the next frame on.
        public void SetAxis(SteamVR_Input_Sources hand, Vector2 value)
        {
            device[(int)hand] = value;
        }

        internal override void Step()
        {
            device.CopyTo(axis, 0);
        }

        internal override void Clear()
        {
            Array.Clear(device);
            Array.Clear(axis);
        }
    }

    public class SteamVR_Action_Single : SteamVR_Action, ISteamVR_Action_In
    {
    }

    public class SteamVR_Action_Vector3 : SteamVR_Action, ISteamVR_Action_In
    {
    }

    public class SteamVR_Action_Pose : SteamVR_Action, ISteamVR_Action_In
    {
    }

    public class SteamVR_Action_Skeleton : SteamVR_Action, ISteamVR_Action_In
    {
    }

    public class SteamVR_Action_Vibration : SteamVR_Action, ISteamVR_Action_Out
    {
        // Stand-in-only: one haptic pulse as the game asked for it.
        public struct Pulse
        {
            public float secondsFromNow;
            public float duration;
            public float frequency;
            public float amplitude;
        }

        readonly List<Pulse>[] pulses = { new List<Pulse>(), new List<Pulse>() };

        public void Execute(float secondsFromNow, float durationSeconds, float frequency, float amplitude, SteamVR_Input_Sources inputSource)
        {
            pulses[(int)inputSource].Add(new Pulse
            {
                secondsFromNow = secondsFromNow,
                duration = durationSeconds,
                frequency = frequency,
                amplitude = amplitude
            });
        }

        // Stand-in-only: the pulses sent to a hand so far.
        public List<Pulse> Pulses(SteamVR_Input_Sources hand)
        {
            return pulses[(int)hand];
        }

        internal override void Clear()
        {
            pulses[0].Clear();
            pulses[1].Clear();
        }
    }

    public class SteamVR_ActionSet
    {
        internal string fullPath;

        public static CreateType Create<CreateType>(string newSetPath) where CreateType : SteamVR_ActionSet, new()
        {
            return new CreateType { fullPath = newSetPath };
        }

        public CreateType GetCopy<CreateType>() where CreateType : SteamVR_ActionSet
        {
            return (CreateType)this;
        }
    }

    public static class SteamVR_Input
    {
        public static SteamVR_Action[] actions;
        public static SteamVR_ActionSet[] actionSets;
        public static ISteamVR_Action_In[] actionsIn;
        public static ISteamVR_Action_Out[] actionsOut;
        public static ISteamVR_Action_In[] actionsNonPoseNonSkeletonIn;
        public static SteamVR_Action_Boolean[] actionsBoolean;
        public static SteamVR_Action_Single[] actionsSingle;
        public static SteamVR_Action_Vector2[] actionsVector2;
        public static SteamVR_Action_Vector3[] actionsVector3;
        public static SteamVR_Action_Pose[] actionsPose;
        public static SteamVR_Action_Skeleton[] actionsSkeleton;
        public static SteamVR_Action_Vibration[] actionsVibration;

        internal static readonly List<SteamVR_Action> created = new List<SteamVR_Action>();
        static bool initialized;

        static SteamVR_Input()
        {
            Engine.Resetting += () => created.ForEach(action => action.Clear());
        }

        // The plugin looks actions and sets up by path in tables built here; nothing here does, so
        // these three steps of the generated PreInitialize have nothing to build.
        public static void PreinitializeActionSetDictionaries()
        {
        }

        public static void PreinitializeActionDictionaries()
        {
        }

        public static void PreinitializeFinishActionSets()
        {
        }

        // Stand-in-only name for the plugin's start of input: runs the game's generated
        // SteamVR_Actions.PreInitialize, found by name as the plugin finds it. Runs once.
        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }
            const string name = "Valve.VR.SteamVR_Actions";
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? Type.GetType(name + ", Game");
            if (type != null)
            {
                initialized = true;
                type.GetMethod("PreInitialize", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            }
        }

        internal static void Step()
        {
            Initialize();
            foreach (SteamVR_Action action in created)
            {
                action.Step();
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void InputStep()
        {
            Valve.VR.SteamVR_Input.Step();
        }
    }
}
