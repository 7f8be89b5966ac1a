/// <summary>
/// A tile's direction, or the axis of a room connector (NorthSouth, EastWest).
/// </summary>
public enum Facing
{
	North,
	South,
	East,
	West,
	NorthSouth,
	EastWest
}
