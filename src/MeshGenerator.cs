using UnityEngine;

/// <summary>
/// Builds the walkable ground of a generated map: one object over the map's extent, with the
/// land material, which the map's walls are marked on.
/// </summary>
public class MeshGenerator
{
	private GameObject mapGO;

	public void GenerateMesh(int[,] map, float squareSize)
	{
		Destroy();
		int width = map.GetLength(0);
		int height = map.GetLength(1);
		mapGO = new GameObject("GeneratedMap");
		mapGO.layer = LayerMask.NameToLayer("Ground");
		BoxCollider ground = mapGO.AddComponent<BoxCollider>();
		ground.size = new Vector3(width * squareSize, 0.1f, height * squareSize);
		ground.center = new Vector3(0, -0.05f, 0);
		mapGO.AddComponent<Renderer>().sharedMaterial = DebugEngine.Instance.mapGeneratorLand;

		GameObject walls = new GameObject("Walls");
		walls.transform.SetParent(mapGO.transform, false);
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if (map[x, y] == MapGenerator.WALL)
				{
					GameObject wall = new GameObject("Wall");
					wall.transform.SetParent(walls.transform, false);
					wall.transform.position = new Vector3((x - width / 2f + 0.5f) * squareSize, 0, (y - height / 2f + 0.5f) * squareSize);
				}
			}
		}
	}

	public void Destroy()
	{
		if (mapGO != null)
		{
			Object.DestroyImmediate(mapGO);
			mapGO = null;
		}
	}
}
