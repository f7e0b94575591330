/*
 * Describes what sits on one map cell and how it is classified. TileType names the cell's kind,
 * and NodeTile holds its live contents (unit, object, trap, exit), its visibility flags and its
 * load* data used to populate the cell. Reset wipes a tile back to empty. The properties group
 * tile types into door, floor, wall and roof checks.
 */
using UnityEngine;

public enum TileType{
	Wall,
	RoomWall,
	Floor,
	ShopFloor,
	Door,
	RoomWallWithRoof,
	GoldFloor,
	GoldWall
}

public class NodeTile{
	public bool occupied;
	public bool attackable = false;
	public Exit exit;
	public bool walkable;
	public bool doorway = false;
	public TileObject tileObject;
	public Unit unitObject;
	public Trap trap;
	public Tile tile;
	public bool player = false;
	public bool visible;
	public bool visited;
	public bool shopTile = false;

	public bool roomWall = false;
	public Direction wallDirection;
	public TileType tileType;

	/// <summary>
	/// After Reset these ids read -1 for "nothing to load". A tile that was never reset still holds
	/// the int default of 0.
	/// </summary>
	public int loadEnemyId;
	public int loadNpcId;
	public int[] loadItem;
	public int loadTrap;
	public bool loadExit;
	public bool loadEggHatcher;

	public int[] npcAdditionals;
	public Vector3 shopDoor;
	public Vector3 shopStand;

	public NodeTile(){
		
	}

	/// <summary>
	/// Cells without content: loadEnemyId, loadNpcId and loadTrap become -1, and references become
	/// null. tileType is left unchanged here, while Node.Reset overrides it.
	/// </summary>
	public virtual void Reset(){
		occupied = false;
		attackable = false;
		exit = null;

		unitObject = null;
		tileObject = null;
		trap = null;
		tile = null;

		walkable = false;
		doorway = false;
		player = false;

		visible = false;
		visited = false;
		shopTile = false;
		roomWall = false;
		wallDirection = Direction.East;

		loadNpcId = -1;
		loadEnemyId = -1;
		loadItem = null;
		loadTrap = -1;
		loadExit = false;
		loadEggHatcher = false;

		npcAdditionals = null;
		shopDoor = Vector3.zero;
		shopStand = Vector3.zero;
	}

	public bool IsDoor {
		get {
			return tileType == TileType.Door;
		}
	}

	public bool StoneWall {
		get {
			return tileType == TileType.RoomWall;
		}
	}

	public bool ShopFloor {
		get {
			return tileType == TileType.ShopFloor;
		}
	}

	/// <summary>
	/// Only Floor and ShopFloor count as floor. GoldFloor and Door do not.
	/// </summary>
	public bool IsFloor {
		get {
			return tileType == TileType.Floor || tileType == TileType.ShopFloor;
		}
	}

	/// <summary>
	/// ShopFloor counts as roofed, along with RoomWallWithRoof.
	/// </summary>
	public bool HasRoof {
		get {
			return tileType == TileType.RoomWallWithRoof || tileType == TileType.ShopFloor;
		}
	}

	/// <summary>
	/// GoldWall is not included in this check.
	/// </summary>
	public bool IsWall {
		get {
			return tileType == TileType.Wall || tileType == TileType.RoomWall || tileType == TileType.RoomWallWithRoof;
		}
	}
}
