/// <summary>
/// A tile of a generated map.
/// </summary>
public struct Coord
{
	public int tileX;
	public int tileY;

	public Coord(int tileX, int tileY)
	{
		this.tileX = tileX;
		this.tileY = tileY;
	}
}
