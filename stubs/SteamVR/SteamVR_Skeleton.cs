// Stand-in for the SteamVR Unity plugin's hand components (Valve.VR, Valve.VR.InteractionSystem; no
// hand model is animated here): skeleton blends and pose blending influences are kept as values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Behaviour_Skeleton : MonoBehaviour
    {
        public SteamVR_Skeleton_Poser fallbackPoser;

        // Stand-in-only: the poser blended to (null while the tracked skeleton drives the hand)
        // and the length of the last blend.
        public SteamVR_Skeleton_Poser blendPoser;
        public float blendTime;

        public void BlendToPoser(SteamVR_Skeleton_Poser poser, float overTime = 0.1f)
        {
            blendPoser = poser;
            blendTime = overTime;
        }

        public void BlendToSkeleton(float overTime = 0.1f)
        {
            blendPoser = null;
            blendTime = overTime;
        }
    }

    public class SteamVR_Skeleton_Poser : MonoBehaviour
    {
        [Serializable]
        public class PoseBlendingBehaviour
        {
            public string name;
            public float influence;
        }

        public List<PoseBlendingBehaviour> blendingBehaviours = new List<PoseBlendingBehaviour>();

        // A behaviour that the poser lacks is made on demand with no influence.
        public PoseBlendingBehaviour GetBlendingBehaviour(string behaviourName)
        {
            PoseBlendingBehaviour behaviour = blendingBehaviours.Find(b => b.name == behaviourName);
            if (behaviour == null)
            {
                behaviour = new PoseBlendingBehaviour { name = behaviourName };
                blendingBehaviours.Add(behaviour);
            }
            return behaviour;
        }
    }
}

namespace Valve.VR.InteractionSystem
{
    public class Hand : MonoBehaviour
    {
        public SteamVR_Input_Sources handType;
        public Hand otherHand;

        // The plugin starts its input when its first behaviour wakes.
        void Awake()
        {
            SteamVR_Input.Initialize();
        }
    }
}
