using UnityEngine;

/// <summary>
/// A wall tile. It has a Tile's shape (sprite, then children minimap, fog, roof; its tiles are
/// wall sprites) and takes the node's tile slot, so fog and visits reach it as they reach a Tile.
/// </summary>
public class Wall : Tile {
	public void Init(Vector3 pos, int x, int y, bool visited) {
		Init(0, pos, x, y, GameController.instance.grid.NodeFromCoordinates(x, y).tileType, visited);
	}
}
