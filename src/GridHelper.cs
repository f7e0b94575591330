/*
 * Wraps the Grid on the same GameObject, fetched in Start, with game-level queries and updates. It
 * offers bounds-checked walkability and move tests, lookups of units, items and exits by cell, and
 * occupying or freeing the node under a world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridHelper : MonoBehaviour 
{		
	Grid grid;
	
	void Start () 
	{
		grid = GetComponent<Grid>();
	}
	
	public void Reset (bool newGrid, int sizeX, int sizeY)
	{
		grid.Reset(newGrid, sizeX, sizeY);
	}
	
	public Vector2 GetGridPosForWorldPosition (Vector3 pos)
	{
		Node node = grid.NodeFromWorldPoint(pos);
		return new Vector2(node.gridX, node.gridY);
	}
	
	public Vector3 GetWorldPositionForGridPos (int x, int y)
	{
		return grid.WorldPointFromNode(x,y);
	}
	
	public bool IsExit(int x, int y){
		return grid.NodeFromCoordinates(x, y).exit != null;
	}
	
	public bool PlayerCanMoveTo(int x, int y)
	{		
		// Bounds are checked before indexing, since the Grid lookups themselves do not check them.
		if(!grid.PosInBound(x, y))
			return false;	
		
		if(!grid.PosWalkable(x, y))
			return false;
		
		return !grid.IsGridPosOccupied(x, y);
	}
	
	public bool NodeWalkableAtCoordinates(int x, int y)
	{
		if(!grid.PosInBound(x, y))
			return false;
		
		return grid.NodeFromCoordinates(x, y).walkable;
	}
	
	public void SetNodeUnwalkableByEnemyAtCoordinates(int x, int y)
	{
		// Only sets the node's doorway flag.
		grid.NodeFromCoordinates(x, y).doorway = true;
	}
	
	public int GetUpperY(int y)
	{
		return grid.GetUpperY(y);
	}
	
	public Node NodeAtCoordinates(int x, int y)
	{
		return grid.NodeFromCoordinates(x, y);
	}

	public Unit UnitAtCoordinates(int x, int y)
	{
		return grid.NodeFromCoordinates(x, y).unitObject;
	}

	public TileObject ItemAtCoordinates(int x, int y)
	{
		if(!grid.PosInBound(x, y))
			return null;
		return grid.NodeFromCoordinates(x, y).tileObject;
	}

	public Node FindUnoccupiedNodeAround(int x, int y)
	{
		List<Node> neighbours = grid.GetNeighbours(grid.Tiles[x,y]);
		Node n = null;
		
		foreach(Node node in neighbours)
		{
			// Returns the first match in GetNeighbours order, or null when every neighbour is
			// blocked.
			if(node.walkable && node.unitObject == null && !node.player){
				n = node;
				break;	
			}
		}
		
		return n;
	}
	
	public bool NodeAtWorldSpaceOccupied (Vector3 pos)
	{
		Node node = grid.NodeFromWorldPoint(pos);
		
		if(node.occupied){
			return true;
		}
		
		return false;
	}
	
	public bool IsPlayerAdjacent(int x, int y)
	{
		return grid.IsPlayerAdjacent(x, y);
	}
	
	public void OccupyNodeAtWorldSpace (Vector3 pos, TileObject item, Unit unit, bool occupy = true, bool attackable = true)
	{
		Node node = grid.NodeFromWorldPoint(pos);
		
		// attackable is always written; the tile object and unit are written only when non-null,
		// and the occupy flag applies only together with a unit.
		node.attackable = attackable;
		
		if(item != null){
			node.tileObject = item;			
		}
	
		if(unit != null){
			node.unitObject = unit;
			node.occupied = occupy;
		}		
	}
	
	public void FreeNodeAtWorldSpace (Vector3 pos, bool unit)
	{
		Node node = grid.NodeFromWorldPoint(pos);
		
		node.occupied = false;
		// Freeing clears either the unit or the tile object, never both.
		node.attackable = Definitions.kCanNotAttack;
		
		if(unit){
			node.unitObject = null;
		}
		else{
			node.tileObject = null;
		}
	}
}
