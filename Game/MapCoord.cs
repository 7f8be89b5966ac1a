/// <summary>
/// Plain pair of integer grid coordinates on the x and z axes.
/// </summary>
public class MapCoord
{
	public int x;

	public int z;

	public MapCoord()
	{
	}

	public MapCoord(int tempX, int tempZ)
	{
		x = tempX;
		z = tempZ;
	}
}
