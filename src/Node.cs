/*
 * A grid cell for A* search, adding its world position, grid coordinates, path costs, parent link
 * and heap slot on top of the tile data from NodeTile.
 */
using UnityEngine;

public class Node : NodeTile, IHeapItem<Node> {
	public Vector3 worldPosition;
	public int gridX;
	public int gridY;
	public int gCost;
	public int hCost;
	public Node parent;
	int heapIndex;

	public Node(bool _walkable, Vector3 _worldPos, int _gridX, int _gridY, TileType _tileType = TileType.Floor) {
		walkable = _walkable;
		worldPosition = _worldPos;
		gridX = _gridX;
		gridY = _gridY;
		tileType = _tileType;
	}

	/// <summary>
	/// Besides clearing the search state, this turns the node back into an unwalkable Wall tile.
	/// The base Reset clears walkable.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();
		gCost = 0;
		hCost = 0;
		heapIndex = 0;
		parent = null;
		tileType = TileType.Wall;
	}

	public int fCost {
		get {
			return gCost + hCost;
		}
	}

	public int HeapIndex {
		get {
			return heapIndex;
		}
		set {
			heapIndex = value;
		}
	}

	/// <summary>
	/// The result is negated, so a node with a lower fCost compares as greater. When fCost ties,
	/// the lower hCost wins.
	/// </summary>
	public int CompareTo(Node nodeToCompare) {
		int compare = fCost.CompareTo(nodeToCompare.fCost);
		if (compare == 0) {
			compare = hCost.CompareTo(nodeToCompare.hCost);
		}
		return -compare;
	}
}
