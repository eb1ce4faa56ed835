/// <summary>
/// The seed and size of a map generated at run time.
/// </summary>
public class LevelInfo
{
	public int seed;
	public int width;
	public int height;
	public int randomFillPercent;
	public int squareSize;
}
