/*
 * Builds a wall and open tile grid from a seed, smooths it, optionally hands it to MeshGenerator,
 * and returns its open areas as rooms. GenerateContents places buildings in those rooms and keeps
 * them in contents, so Destroy, also run at the start of each GenerateMap, can deactivate them.
 * GetTilePos uses the width, height and squareSize of the last generation.
 */
using System.Collections.Generic;
using Shared;
using UnityEngine;

/// <summary>
/// Generates a cave-like map from a seed: random walls smoothed by a cellular automaton, and the
/// open areas between them as rooms, which are then filled with resources or enemy towers.
/// </summary>
public class MapGenerator
{
	public const int WALL = 1;
	private const int SMOOTH_PASSES = 5;
	private const int MIN_ROOM_TILES = 10;
	private const string TREE_ID = "buildingTree";
	private const string GOLD_MINE_ID = "buildingGoldMine";
	private const string ENEMY_TOWER_ID = "buildingEnemyTower";

	private int[,] map;
	private float squareSize = 1;
	private readonly List<Entity> contents = new List<Entity>();

	public int width;
	public int height;

	public List<MapRoom> GenerateMap(MeshGenerator meshGen, int width, int height, int seed, int randomFillPercent, int squareSize, bool generateMesh)
	{
		Destroy();
		this.width = width;
		this.height = height;
		this.squareSize = squareSize;
		map = new int[width, height];

		// The same seed gives the same draws, so the same seed and sizes give the same map.
		System.Random random = new System.Random(seed);
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				bool isBorder = x == 0 || y == 0 || x == width - 1 || y == height - 1;
				// Next(0, 100) gives 0 to 99, so a randomFillPercent of 45 walls about 45 percent
				// of inner tiles; border tiles are walls whatever the draw.
				map[x, y] = isBorder || random.Next(0, 100) < randomFillPercent ? WALL : 0;
			}
		}

		for (int i = 0; i < SMOOTH_PASSES; i++)
		{
			Smooth();
		}

		if (generateMesh)
		{
			meshGen.GenerateMesh(map, squareSize);
		}
		return FindRooms();
	}

	private void Smooth()
	{
		// A fresh grid means each pass judges every tile on the previous pass only, not on tiles
		// already changed in this one.
		int[,] next = new int[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				int walls = CountWallNeighbours(x, y);
				// More than four wall neighbours makes a wall, fewer than four opens the tile,
				// exactly four keeps it.
				next[x, y] = walls > 4 ? WALL : (walls < 4 ? 0 : map[x, y]);
			}
		}
		map = next;
	}

	private int CountWallNeighbours(int tileX, int tileY)
	{
		int count = 0;
		for (int x = tileX - 1; x <= tileX + 1; x++)
		{
			for (int y = tileY - 1; y <= tileY + 1; y++)
			{
				if (x == tileX && y == tileY)
				{
					continue;
				}
				// Outside tiles count as walls, so edge tiles see at least three wall neighbours
				// and corners at least five.
				bool outside = x < 0 || y < 0 || x >= width || y >= height;
				count += outside || map[x, y] == WALL ? 1 : 0;
			}
		}
		return count;
	}

	/// <summary>
	/// The open areas, largest first; very small ones are left out.
	/// </summary>
	private List<MapRoom> FindRooms()
	{
		List<MapRoom> rooms = new List<MapRoom>();
		bool[,] seen = new bool[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if (seen[x, y] || map[x, y] == WALL)
				{
					continue;
				}
				// Breadth-first flood fill over the four side neighbours; diagonal touches don't
				// join areas.
				List<Coord> tiles = new List<Coord>();
				Queue<Coord> open = new Queue<Coord>();
				open.Enqueue(new Coord(x, y));
				seen[x, y] = true;
				while (open.Count > 0)
				{
					Coord tile = open.Dequeue();
					tiles.Add(tile);
					foreach (Coord next in new[] { new Coord(tile.tileX + 1, tile.tileY), new Coord(tile.tileX - 1, tile.tileY), new Coord(tile.tileX, tile.tileY + 1), new Coord(tile.tileX, tile.tileY - 1) })
					{
						if (next.tileX >= 0 && next.tileY >= 0 && next.tileX < width && next.tileY < height && !seen[next.tileX, next.tileY] && map[next.tileX, next.tileY] != WALL)
						{
							seen[next.tileX, next.tileY] = true;
							open.Enqueue(next);
						}
					}
				}
				// Smaller areas stay marked seen, so they are not scanned again.
				if (tiles.Count >= MIN_ROOM_TILES)
				{
					rooms.Add(new MapRoom(tiles));
				}
			}
		}
		rooms.Sort((a, b) => b.tiles.Count.CompareTo(a.tiles.Count));
		return rooms;
	}

	/// <summary>
	/// Tower rush puts the enemy's towers in the rooms, up to the set number; other modes put a
	/// tree or a gold mine in each room.
	/// </summary>
	public void GenerateContents(List<MapRoom> rooms)
	{
		bool isTowerRush = Context.Me.GameplayManager.GameModeObject.Mode == GameMode.TowerRush;
		int towers = 0;
		for (int i = 0; i < rooms.Count; i++)
		{
			// The middle entry in flood-fill order, not the room's geometric centre.
			Coord tile = rooms[i].tiles[rooms[i].tiles.Count / 2];
			Vector3 pos = GetTilePos(tile.tileX, tile.tileY);
			Entity entity;
			if (isTowerRush)
			{
				// Rooms come largest first, so towers take the largest rooms.
				if (towers >= DebugEngine.Instance.maxNumEnemyTowersTowerRushMode)
				{
					break;
				}
				entity = Context.Me.SpawnManager.SpawnBuilding(ENEMY_TOWER_ID, pos, TeamID.Enemy);
				towers++;
			}
			else
			{
				// Even room indices get a tree, odd ones a gold mine.
				entity = Context.Me.SpawnManager.SpawnBuilding(i % 2 == 0 ? TREE_ID : GOLD_MINE_ID, pos, Context.Me.PlayerContextManager.LocalPlayerTeamId);
			}
			if (entity != null)
			{
				contents.Add(entity);
			}
		}
	}

	public Vector3 GetTilePos(int tileX, int tileY)
	{
		// Centres the grid on the origin: with width 10 and squareSize 2, tile 0 gives x = (0 - 5
		// + 0.5) * 2 = -9 and tile 9 gives 9.
		return new Vector3((tileX - width / 2f + 0.5f) * squareSize, 0, (tileY - height / 2f + 0.5f) * squareSize);
	}

	public void Destroy()
	{
		foreach (Entity entity in contents)
		{
			if (EntityUtils.IsValid(entity))
			{
				entity.Deactivate(true);
			}
		}
		contents.Clear();
		map = null;
	}
}
