using UnityEngine;

/// <summary>
/// A button: MenuSelector presses it (OnPress) when the trigger is pulled while it is the closest
/// object on the Menu layer.
/// </summary>
public class Pressable : MonoBehaviour
{
	public delegate void PressEventHandler();

	public PressEventHandler OnPress;
}
