/// <summary>
/// The ways the player can move; only DirectionalPress is defined.
/// </summary>
public enum LocomotionMode
{
	DirectionalPress
}
