/*
 * Exposes the default set's actions as named virtual properties on a SteamVR_ActionSet subclass.
 * Each property forwards to the matching static getter on SteamVR_Actions, so it reads the same
 * shared fields and returns the same GetCopy result, and none holds state of its own. The
 * properties therefore yield usable actions only after SteamVR_Actions.PreInitialize has filled
 * those fields.
 */
namespace Valve.VR
{
	using UnityEngine;
	
	
	/// <summary>
	/// SteamVR_Actions creates its instance with SteamVR_ActionSet.Create for the
	/// "/actions/default" path.
	/// </summary>
	public class SteamVR_Input_ActionSet_default : SteamVR_ActionSet
	{
		
		public virtual SteamVR_Action_Vector2 Locomotion
		{
			get
			{
				return SteamVR_Actions.default_Locomotion;
			}
		}
		
		public virtual SteamVR_Action_Pose Pose
		{
			get
			{
				return SteamVR_Actions.default_Pose;
			}
		}
		
		public virtual SteamVR_Action_Boolean Grab
		{
			get
			{
				return SteamVR_Actions.default_Grab;
			}
		}
		
		public virtual SteamVR_Action_Boolean Fire
		{
			get
			{
				return SteamVR_Actions.default_Fire;
			}
		}
		
		public virtual SteamVR_Action_Boolean WeaponAction
		{
			get
			{
				return SteamVR_Actions.default_WeaponAction;
			}
		}
		
		public virtual SteamVR_Action_Boolean SpawnAmmo
		{
			get
			{
				return SteamVR_Actions.default_SpawnAmmo;
			}
		}
		
		public virtual SteamVR_Action_Boolean Teleport
		{
			get
			{
				return SteamVR_Actions.default_Teleport;
			}
		}
		
		public virtual SteamVR_Action_Boolean StoreWeapon
		{
			get
			{
				return SteamVR_Actions.default_StoreWeapon;
			}
		}
		
		public virtual SteamVR_Action_Boolean EnableLocomotion
		{
			get
			{
				return SteamVR_Actions.default_EnableLocomotion;
			}
		}
		
		public virtual SteamVR_Action_Boolean ReleaseWeapon
		{
			get
			{
				return SteamVR_Actions.default_ReleaseWeapon;
			}
		}
		
		public virtual SteamVR_Action_Boolean EnableLocoEmpty
		{
			get
			{
				return SteamVR_Actions.default_EnableLocoEmpty;
			}
		}
		
		public virtual SteamVR_Action_Boolean TurnLeft
		{
			get
			{
				return SteamVR_Actions.default_TurnLeft;
			}
		}
		
		public virtual SteamVR_Action_Boolean TurnRight
		{
			get
			{
				return SteamVR_Actions.default_TurnRight;
			}
		}
		
		public virtual SteamVR_Action_Skeleton SkeletonRight
		{
			get
			{
				return SteamVR_Actions.default_SkeletonRight;
			}
		}
		
		public virtual SteamVR_Action_Skeleton SkeletonLeft
		{
			get
			{
				return SteamVR_Actions.default_SkeletonLeft;
			}
		}
		
		/// <summary>
		/// Haptic is the only output action exposed here; every other property returns an input
		/// action.
		/// </summary>
		public virtual SteamVR_Action_Vibration Haptic
		{
			get
			{
				return SteamVR_Actions.default_Haptic;
			}
		}
	}
}
