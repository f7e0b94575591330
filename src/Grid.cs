/*
 * Holds the level's node array, where each world position maps to the cell at its truncated x and
 * y, and answers bounds, walkability, occupancy and neighbour queries. NewGrid and the sized Reset
 * rebuild all nodes as unwalkable walls when the size changes; otherwise the nodes are reset in
 * place. FindNeighbourNodeWithoutTileObject runs a recursive search that shares its result through
 * a field, and OnDrawGizmos colours each node in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour 
{	
	public bool is2d = true;
	
	public bool displayGizmos;

	public LayerMask unwalkableMask;
	public Vector2 gridWorldSize;
	public float nodeRadius;
	
	public bool allowDiagional = false;
	
	/// <summary>
	/// Indexed as [x, y], with node (x, y) sitting at world position (x, y, 0).
	/// </summary>
	Node[,] grid;
	
	public bool[,] visibility;

	/// <summary>
	/// With a diameter of 1, the cell counts equal the world size.
	/// </summary>
	float nodeDiameter = 1;
	int gridSizeX, gridSizeY;
	
	Node nodeWithNoObject;
	
	public void NewGrid(int width, int height)
	{
		gridSizeX = width;
		gridSizeY = height;
		gridWorldSize.x = width;
		gridWorldSize.y = height;
		
		CreateGrid(true);
	}
	
	public void Reset(bool newGrid, int sizeX, int sizeY)
	{
		// A size change forces a full rebuild, because resetting nodes in place would keep the old
		// dimensions.
		if(sizeX != gridWorldSize.x || sizeY != gridWorldSize.y){
			
			gridWorldSize.x = sizeX;
			gridWorldSize.y = sizeY;
				
			gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
			gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
			
			newGrid = true;		
		}
		
		CreateGrid(newGrid);
	}
	
	public void Reset()
	{
		CreateGrid(false);
	}
	
	public Node[,] Tiles{
		get{
			return grid;	
		}
		set{
			grid = value;	
		}
	}
	
	public Point CoordinatesFromWorldPosition(Vector3 worldPosition) 
	{
		Point point = new Point();
		// The casts truncate toward zero, so (3.7, 2.2) maps to (3, 2); no bounds check is done.
		point.x = (int) worldPosition.x;
		point.y = (int) worldPosition.y;
		return point;
	}

	public int GetUpperY(int y)
	{
		// Clamps to the top row: with gridSizeY at 10, y 9 stays 9 and y 4 gives 5.
		return y >= gridSizeY - 1 ? y : y + 1;
	}

	public Node NodeFromCoordinates(int x, int y)
	{
		return grid[x, y];
	}

	public Node NodeFromWorldPoint(Vector3 worldPosition) {
		return grid[(int) worldPosition.x, (int) worldPosition.y];
	}
	
	public Vector3 WorldPointFromNode(int x, int y){
		return grid[x, y].worldPosition;
	}

	public bool IsGridPosOccupied(int x, int y)
	{
		return grid[x, y].occupied;
	}
	
	public int MaxSize{
		get{
			// The total node count; a 40 by 30 grid gives 1200.
			return gridSizeX * gridSizeY;
		}	
	}

	public Node[,] Nodes
	{
		get
		{
			return grid;
		}
	}
	
	public bool PosInBound (int x, int y)
	{
		return x >= 0 && x < gridSizeX && y >= 0 && y < gridSizeY;	
	}
	
	public bool PosWalkable (int x, int y)
	{
		return grid[x,y].walkable;
	}

	void CreateGrid(bool newGrid) {
		
		if(newGrid){
			
			grid = new Node[gridSizeX,gridSizeY];
			for (int x = 0; x < gridSizeX; x ++) 
			{
				for (int y = 0; y < gridSizeY; y++) 
				{
					Vector3 worldPoint = new Vector3(x, y, 0);
					// New nodes start unwalkable, with TileType.Wall.
					grid[x,y] = new Node(false, worldPoint, x, y, TileType.Wall);
				}
			}
			
		}
		else{
			foreach (Node n in grid) {
				n.Reset();
			}
		}		
	}

	public List<Node> GetNeighbours(Node node) {
		List<Node> neighbours = new List<Node>();

		for (int x = -1; x <= 1; x++) {
			for (int y = -1; y <= 1; y++) {
				if (x == 0 && y == 0)
					continue;
				
				// Without diagonals only the four orthogonal cells are considered, and cells
				// outside the grid are dropped, so a corner node gets two neighbours.
				if(!allowDiagional && ((x == -1 && y == -1 || (x == 1 && y == -1) || (x == -1 && y == 1) || (x == 1 && y == 1)))){
					continue;
				}

				int checkX = node.gridX + x;
				int checkY = node.gridY + y;

				if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY) {
					neighbours.Add(grid[checkX,checkY]);
				}
			}
		}
		
		return neighbours;
	}
	
	public Node FindNeighbourNodeWithoutTileObject(Node node)
	{
		// Cleared before each search, because FindNodeWithoutObject stops as soon as this field is
		// set.
		nodeWithNoObject = null;
		FindNodeWithoutObject(node.gridX, node.gridY, new bool[gridSizeX,gridSizeY]);
		
		// Null when every reachable cell holds a tile object.
		return nodeWithNoObject;
	}
	
	void FindNodeWithoutObject(int x, int y, bool[,] visited)
	{
		// Stops on cells out of range or already visited, or once a result exists.
		if(!PosInBound(x, y) || visited[x,y] || nodeWithNoObject != null){
			return;	
		}
		
		visited[x,y] = true;
		// Checks right, left, up, down and then the diagonals, taking the first neighbour with no
		// tile object; only if none is free does it recurse into those neighbours.
		if(PosInBound(x + 1, y) && grid[x+1, y].tileObject == null){
			nodeWithNoObject = grid[x + 1, y];
			return;
		}
		else if(PosInBound(x - 1, y) && grid[x-1, y].tileObject == null){
			nodeWithNoObject = grid[x - 1, y];
			return;
		}
		else if(PosInBound(x, y + 1) && grid[x, y+1].tileObject == null){
			nodeWithNoObject = grid[x, y+1];
			return;
		}
		else if(PosInBound(x, y - 1) && grid[x, y-1].tileObject == null){
			nodeWithNoObject = grid[x, y-1];
			return;
		}
		else if(PosInBound(x+1, y+1) && grid[x+1, y+1].tileObject == null){
			nodeWithNoObject = grid[x+1, y+1];
			return;
		}
		else if(PosInBound(x+1, y-1) && grid[x+1, y-1].tileObject == null){
			nodeWithNoObject = grid[x+1, y-1];
			return;
		}
		else if(PosInBound(x-1, y+1) && grid[x-1, y+1].tileObject == null){
			nodeWithNoObject = grid[x-1, y+1];
			return;
		}
		else if(PosInBound(x-1, y-1) && grid[x-1, y-1].tileObject == null){
			nodeWithNoObject = grid[x-1, y-1];
			return;
		}
		else{
			FindNodeWithoutObject(x + 1, y, visited);
			FindNodeWithoutObject(x - 1, y, visited);
			FindNodeWithoutObject(x, y + 1, visited);
			FindNodeWithoutObject(x, y - 1, visited);
			FindNodeWithoutObject(x + 1, y - 1, visited);
			FindNodeWithoutObject(x + 1, y + 1, visited);
			FindNodeWithoutObject(x - 1, y - 1, visited);
			FindNodeWithoutObject(x - 1, y + 1, visited);
		}
	}
	
	public bool IsPlayerAdjacent(int _x, int _y)
	{		
		for(int x=-1; x<=1; x++){
			for(int y=-1; y<=1; y++){
				if (x == 0 && y == 0)
				{
					continue;	
				}
				
				int checkX = _x + x;
				int checkY = _y + y;
				bool x_in_bounds = checkX >=0 && checkX < gridSizeX;
				bool y_in_bounds = checkY >=0 && checkY < gridSizeY;
				// Checks all eight surrounding cells, diagonals included, whatever allowDiagional
				// is set to.
				if ( x_in_bounds && y_in_bounds && grid[checkX, checkY].player)
				{
					return true;	
				}
			}
		}
		return false;
	}

	void OnDrawGizmos() {
		if(displayGizmos){
			Color cubeColor;
			
			if(is2d)
				Gizmos.DrawWireCube(transform.position,new Vector3(gridWorldSize.x, gridWorldSize.y, 1));
			else
				Gizmos.DrawWireCube(transform.position,new Vector3(gridWorldSize.x, 1, gridWorldSize.y));
			
			if (grid != null) {
				foreach (Node n in grid) {
					// Later assignments win, so a shop tile shows yellow even if it holds a trap
					// or an exit.
					cubeColor = (n.walkable) ? Color.white : Color.red;
					cubeColor = (n.occupied) ? Color.blue : cubeColor;
					cubeColor = n.doorway ? Color.yellow : cubeColor;
					cubeColor = n.unitObject != null ? Color.blue : cubeColor;
					cubeColor = n.tileObject != null && n.tileObject.GetComponent<Item>() != null ? Color.green : cubeColor;
					cubeColor = (n.tileType == TileType.Floor ? Color.yellow : cubeColor);
					cubeColor = (n.tileType == TileType.Door ? Color.yellow : cubeColor);
					cubeColor = (n.exit != null ? Color.black : cubeColor);
					cubeColor = (n.trap != null ? Color.cyan : cubeColor);
					cubeColor = (n.shopTile ? Color.yellow : cubeColor);
					Gizmos.color = cubeColor;
					
					Gizmos.DrawCube(n.worldPosition, Vector3.one * 0.9f);
				}
			}
		}
	}
}
