using System.Collections.Generic;

/// <summary>
/// A connected open area of a generated map.
/// </summary>
public class MapRoom
{
	public List<Coord> tiles;

	public MapRoom(List<Coord> tiles)
	{
		this.tiles = tiles;
	}
}
