using UnityEngine;

/// <summary>
/// On a ready-made generated level: the values its map was generated from.
/// </summary>
public class MeshInfo : MonoBehaviour
{
	public int width;
	public int height;
	public int seed;
	public int randomFillPercent;
	public int squareSize;
}
