public enum LocomotionMode
{
	DirectionalPress
}
