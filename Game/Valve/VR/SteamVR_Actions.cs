/*
 * Registers one action set and sixteen actions under fixed path strings, then groups the actions
 * into typed static arrays on SteamVR_Input. PreInitialize drives the whole sequence: it creates
 * the set, creates each action into a private static field, and then fills the arrays through the
 * public getters. Each getter returns the result of GetCopy on its stored field, so every array
 * entry and every outside caller goes through that call rather than reading the field directly.
 * The private fields stay null until PreInitialize has run, so the getters and the arrays depend
 * on that call happening first.
 */
namespace Valve.VR
{
	using UnityEngine;
	
	
	/// <summary>
	/// Static holder for the default set and its actions; it has no instance state, and all of its
	/// members are static.
	/// </summary>
	public class SteamVR_Actions
	{
		
		/// <summary>
		/// Assigned only in StartPreInitActionSets and null until then.
		/// </summary>
		private static SteamVR_Input_ActionSet_default p__default;
		
		/// <summary>
		/// Reads p__default through GetCopy, so it gives a usable set only after
		/// StartPreInitActionSets has run.
		/// </summary>
		public static SteamVR_Input_ActionSet_default _default
		{
			get
			{
				return p__default.GetCopy<SteamVR_Input_ActionSet_default>();
			}
		}
		
		/// <summary>
		/// Creates the set for "/actions/default" and publishes it as the only element of
		/// SteamVR_Input.actionSets.
		/// </summary>
		private static void StartPreInitActionSets()
		{
			p__default = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_default>("/actions/default");
			
			
			// Uses the public getter rather than the field, so the published entry is whatever
			// GetCopy returns for the set just created; this must follow the assignment above or
			// the getter would read null.
			SteamVR_Input.actionSets = new SteamVR_ActionSet[] {
					_default};
		}
		
		/// <summary>
		/// Each p_ field from here on is filled by PreInitActions and read elsewhere only through
		/// its matching getter.
		/// </summary>
		private static SteamVR_Action_Vector2 p_default_Locomotion;
		
		public static SteamVR_Action_Vector2 default_Locomotion
		{
			get
			{
				return p_default_Locomotion.GetCopy<SteamVR_Action_Vector2>();
			}
		}
		
		private static SteamVR_Action_Pose p_default_Pose;
		
		public static SteamVR_Action_Pose default_Pose
		{
			get
			{
				return p_default_Pose.GetCopy<SteamVR_Action_Pose>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_Grab;
		
		public static SteamVR_Action_Boolean default_Grab
		{
			get
			{
				return p_default_Grab.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_Fire;
		
		public static SteamVR_Action_Boolean default_Fire
		{
			get
			{
				return p_default_Fire.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_WeaponAction;
		
		public static SteamVR_Action_Boolean default_WeaponAction
		{
			get
			{
				return p_default_WeaponAction.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_SpawnAmmo;
		
		public static SteamVR_Action_Boolean default_SpawnAmmo
		{
			get
			{
				return p_default_SpawnAmmo.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_Teleport;
		
		public static SteamVR_Action_Boolean default_Teleport
		{
			get
			{
				return p_default_Teleport.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_StoreWeapon;
		
		public static SteamVR_Action_Boolean default_StoreWeapon
		{
			get
			{
				return p_default_StoreWeapon.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_EnableLocomotion;
		
		public static SteamVR_Action_Boolean default_EnableLocomotion
		{
			get
			{
				return p_default_EnableLocomotion.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_ReleaseWeapon;
		
		public static SteamVR_Action_Boolean default_ReleaseWeapon
		{
			get
			{
				return p_default_ReleaseWeapon.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_EnableLocoEmpty;
		
		public static SteamVR_Action_Boolean default_EnableLocoEmpty
		{
			get
			{
				return p_default_EnableLocoEmpty.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_TurnLeft;
		
		public static SteamVR_Action_Boolean default_TurnLeft
		{
			get
			{
				return p_default_TurnLeft.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		private static SteamVR_Action_Boolean p_default_TurnRight;
		
		public static SteamVR_Action_Boolean default_TurnRight
		{
			get
			{
				return p_default_TurnRight.GetCopy<SteamVR_Action_Boolean>();
			}
		}
		
		/// <summary>
		/// The two hands are separate skeleton actions, each with its own path, and both are kept
		/// out of actionsNonPoseNonSkeletonIn.
		/// </summary>
		private static SteamVR_Action_Skeleton p_default_SkeletonRight;
		
		public static SteamVR_Action_Skeleton default_SkeletonRight
		{
			get
			{
				return p_default_SkeletonRight.GetCopy<SteamVR_Action_Skeleton>();
			}
		}
		
		private static SteamVR_Action_Skeleton p_default_SkeletonLeft;
		
		public static SteamVR_Action_Skeleton default_SkeletonLeft
		{
			get
			{
				return p_default_SkeletonLeft.GetCopy<SteamVR_Action_Skeleton>();
			}
		}
		
		/// <summary>
		/// The only output action; it appears in actions, actionsOut and actionsVibration but in no
		/// input array.
		/// </summary>
		private static SteamVR_Action_Vibration p_default_Haptic;
		
		public static SteamVR_Action_Vibration default_Haptic
		{
			get
			{
				return p_default_Haptic.GetCopy<SteamVR_Action_Vibration>();
			}
		}
		
		/// <summary>
		/// Fills every typed action array on SteamVR_Input from the public getters, so it must run
		/// after PreInitActions has assigned the fields.
		/// </summary>
		private static void InitializeActionArrays()
		{
			// All sixteen actions, inputs and the output together.
			SteamVR_Input.actions = new SteamVR_Action[] {
					default_Locomotion,
					default_Pose,
					default_Grab,
					default_Fire,
					default_WeaponAction,
					default_SpawnAmmo,
					default_Teleport,
					default_StoreWeapon,
					default_EnableLocomotion,
					default_ReleaseWeapon,
					default_EnableLocoEmpty,
					default_TurnLeft,
					default_TurnRight,
					default_SkeletonRight,
					default_SkeletonLeft,
					default_Haptic};
			// The fifteen input actions, that is every action except Haptic.
			SteamVR_Input.actionsIn = new ISteamVR_Action_In[] {
					default_Locomotion,
					default_Pose,
					default_Grab,
					default_Fire,
					default_WeaponAction,
					default_SpawnAmmo,
					default_Teleport,
					default_StoreWeapon,
					default_EnableLocomotion,
					default_ReleaseWeapon,
					default_EnableLocoEmpty,
					default_TurnLeft,
					default_TurnRight,
					default_SkeletonRight,
					default_SkeletonLeft};
			// Haptic is both the single output and the single vibration action.
			SteamVR_Input.actionsOut = new ISteamVR_Action_Out[] {
					default_Haptic};
			SteamVR_Input.actionsVibration = new SteamVR_Action_Vibration[] {
					default_Haptic};
			SteamVR_Input.actionsPose = new SteamVR_Action_Pose[] {
					default_Pose};
			// The eleven boolean actions, in the same order as they appear in actions.
			SteamVR_Input.actionsBoolean = new SteamVR_Action_Boolean[] {
					default_Grab,
					default_Fire,
					default_WeaponAction,
					default_SpawnAmmo,
					default_Teleport,
					default_StoreWeapon,
					default_EnableLocomotion,
					default_ReleaseWeapon,
					default_EnableLocoEmpty,
					default_TurnLeft,
					default_TurnRight};
			// No float or three-component actions exist here, so these get empty arrays rather
			// than being left null, and loops over them run zero times.
			SteamVR_Input.actionsSingle = new SteamVR_Action_Single[] {
			};
			SteamVR_Input.actionsVector2 = new SteamVR_Action_Vector2[] {
					default_Locomotion};
			SteamVR_Input.actionsVector3 = new SteamVR_Action_Vector3[] {
			};
			SteamVR_Input.actionsSkeleton = new SteamVR_Action_Skeleton[] {
					default_SkeletonRight,
					default_SkeletonLeft};
			// The input list minus Pose and both skeletons: Locomotion plus the eleven booleans,
			// twelve in all.
			SteamVR_Input.actionsNonPoseNonSkeletonIn = new ISteamVR_Action_In[] {
					default_Locomotion,
					default_Grab,
					default_Fire,
					default_WeaponAction,
					default_SpawnAmmo,
					default_Teleport,
					default_StoreWeapon,
					default_EnableLocomotion,
					default_ReleaseWeapon,
					default_EnableLocoEmpty,
					default_TurnLeft,
					default_TurnRight};
		}
		
		/// <summary>
		/// Creates each action from its path; inputs use "/actions/default/in/&lt;Name&gt;" and the
		/// one output uses "/actions/default/out/Haptic", all under the set's "/actions/default"
		/// prefix.
		/// </summary>
		private static void PreInitActions()
		{
			p_default_Locomotion = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/default/in/Locomotion");
			p_default_Pose = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/default/in/Pose");
			p_default_Grab = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Grab");
			p_default_Fire = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Fire");
			p_default_WeaponAction = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/WeaponAction");
			p_default_SpawnAmmo = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/SpawnAmmo");
			p_default_Teleport = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Teleport");
			p_default_StoreWeapon = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/StoreWeapon");
			p_default_EnableLocomotion = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/EnableLocomotion");
			p_default_ReleaseWeapon = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/ReleaseWeapon");
			p_default_EnableLocoEmpty = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/EnableLocoEmpty");
			p_default_TurnLeft = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/TurnLeft");
			p_default_TurnRight = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/TurnRight");
			p_default_SkeletonRight = SteamVR_Action.Create<SteamVR_Action_Skeleton>("/actions/default/in/SkeletonRight");
			p_default_SkeletonLeft = SteamVR_Action.Create<SteamVR_Action_Skeleton>("/actions/default/in/SkeletonLeft");
			p_default_Haptic = SteamVR_Action.Create<SteamVR_Action_Vibration>("/actions/default/out/Haptic");
		}
		
		/// <summary>
		/// Runs setup in a fixed order: the set before its set dictionaries, the actions before the
		/// arrays that read them, and the arrays before the action dictionaries and the final set
		/// step.
		/// </summary>
		public static void PreInitialize()
		{
			StartPreInitActionSets();
			// Placed after the set is in actionSets and before any action is created.
			SteamVR_Input.PreinitializeActionSetDictionaries();
			PreInitActions();
			InitializeActionArrays();
			// Called only once the actions and every typed array have been assigned.
			SteamVR_Input.PreinitializeActionDictionaries();
			SteamVR_Input.PreinitializeFinishActionSets();
		}
	}
}
