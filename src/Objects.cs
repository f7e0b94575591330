/*
 * A placeable tile object that copies its hit points and attackability into runtime fields and
 * occupies its grid node.
 */
using UnityEngine;

public class Objects : TileObject {
	public override void Init (Vector3 pos, int x, int y)
	{	
		base.Init (pos, x, y);
		_hp = hp;
		_canBeAttacked = canBeAttacked;
		GameController.instance.gridHelper.OccupyNodeAtWorldSpace (transform.position, this, null, canOccupy, canBeAttacked);
	}
}
