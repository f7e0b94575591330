/*
 * Grid A* search on Node objects, driven by PathFindingManager. FindPath searches from the start
 * cell to the target cell using a heap ordered by Node.CompareTo. Diagonal steps cost 14 and
 * straight steps 10. It retraces the parent links into a list of steps and reports the list and a
 * success flag back through requestManager.FinishProcessingPath. When no route is found and
 * occupancy is checked, a single random free neighbouring step is returned instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinding : MonoBehaviour {

	Grid grid;
	PathFindingManager requestManager;

	public bool turnbased = true;

	void Awake() {
		grid = GetComponent<Grid>();
		requestManager = GetComponent<PathFindingManager>();
	}

	public void StartFindPath(Vector3 start, Vector3 end, bool canFly = false, bool checkOccupied = true) {
		FindPath (start, end, canFly, checkOccupied);
	}

	void FindPath(Vector3 startPos, Vector3 targetPos, bool canFly, bool checkOccupied) {

		List<Node> finalPath = new List<Node>();
		bool pathSuccess = false;

		Node startNode = grid.NodeFromWorldPoint(startPos);
		Node targetNode = grid.NodeFromWorldPoint(targetPos);
		// Flying units search even from or to unwalkable cells. Otherwise both ends must be
		// walkable, or no search runs.
		if (canFly || (startNode.walkable && targetNode.walkable)) {
			Heap<Node> unvisitedNodes = new Heap<Node> (grid.MaxSize);
			HashSet<Node> visitedNodes = new HashSet<Node>();

			unvisitedNodes.Add(startNode);

			while (unvisitedNodes.Count > 0) {
				Node currentNode = unvisitedNodes.RemoveFirst ();
				visitedNodes.Add (currentNode);

				if (currentNode == targetNode) {
					pathSuccess = true;
					break;
				}

				foreach (Node neighbour in grid.GetNeighbours(currentNode)) {
					// Doorway cells are always skipped. An occupied cell is skipped only when
					// occupancy is checked, and the target itself is allowed so a route can end at
					// an occupied target.
					if ((!canFly && !neighbour.walkable) || neighbour.doorway|| visitedNodes.Contains(neighbour) || (checkOccupied && neighbour.occupied && neighbour != targetNode)) {
						continue;
					}

					int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
					// Nodes outside the open heap always get their costs overwritten, so values
					// left from earlier searches don't block them.
					if (newCostToNeighbour < neighbour.gCost || !unvisitedNodes.Contains(neighbour)) {
						neighbour.gCost = newCostToNeighbour;
						neighbour.hCost = GetDistance(neighbour, targetNode);
						neighbour.parent = currentNode;

						if (!unvisitedNodes.Contains(neighbour)) {
							unvisitedNodes.Add(neighbour);
						} else{
							unvisitedNodes.UpdateItem(neighbour);
						}
							
					}
				}
			}
		}

		if (pathSuccess) {
			finalPath = RetracePath (startNode, targetNode);
		} else if(checkOccupied){
			finalPath = FindRandomMove (startNode);
			if (finalPath.Count > 0) {
				pathSuccess = true;
			}
		}
		requestManager.FinishProcessingPath (finalPath, pathSuccess);
	}

	List<Node> FindRandomMove(Node currentNode){
		List<Node> path = new List<Node>();
		List<Node> neighbours = new List<Node>();
		foreach (Node neighbour in grid.GetNeighbours(currentNode)) {
			if (!neighbour.walkable || neighbour.occupied || neighbour.doorway) {
				continue;
			}
			neighbours.Add (neighbour);
		}
		if (neighbours.Count > 0) {
			int r = UnityEngine.Random.Range (0, neighbours.Count);
			path.Add(neighbours [r]);
		}
		return path;
	}

	/// <summary>
	/// Neither end cell is in the result. The start stops the loop, and SimplifyPath skips the end
	/// node at index 0. One cell away gives [target] and then an empty list. Two cells away gives
	/// [target, mid] and then [mid].
	/// </summary>
	List<Node> RetracePath(Node startNode, Node endNode) {
		List<Node> path = new List<Node>();
		Node currentNode = endNode;

		while (currentNode != startNode) {
			path.Add(currentNode);
			currentNode = currentNode.parent;
		}
		List<Node> waypoints = SimplifyPath (path);
		waypoints.Reverse ();
		return waypoints;
	}

	List<Node> SimplifyPath(List<Node> path) {
		List<Node> waypoints = new List<Node>();
		Vector2 directionOld = Vector2.zero;
		for (int i = 1; i < path.Count; i++ ) {
			Vector2 directionNew = new Vector2 (path [i-1].gridX - path [i].gridX, path [i-1].gridY - path [i].gridY);
			// With turnbased true every cell is kept. Otherwise only cells where the step
			// direction changes are kept.
			if (directionNew != directionOld || turnbased) {
				waypoints.Add (path [i]);
			}
			directionOld = directionNew;
		}
		return waypoints;
	}

	/// <summary>
	/// Octile distance with diagonals costing 14 and straight steps 10. For dx=3, dy=1: 14*1 +
	/// 10*(3-1) = 34.
	/// </summary>
	int GetDistance(Node nodeA, Node nodeB) {
		int distX = nodeA.gridX - nodeB.gridX;
		int distY = nodeA.gridY - nodeB.gridY;
		distX = distX < 0 ? -distX : distX;
		distY = distY < 0 ? -distY : distY;

		if (distX > distY)
			return 14 * distY + 10 * (distX - distY);
		return 14 * distX + 10 * (distY - distX);
	}
}
