/// <summary>
/// A navigator's three states: Frozen, Moving, or free of physics (PhysicsFree).
/// </summary>
public enum NavigationMode
{
	Frozen,
	Moving,
	PhysicsFree
}
