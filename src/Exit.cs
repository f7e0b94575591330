/*
 * Places an exit tile with a random vertical flip and a random 90-degree rotation, and registers
 * it on its grid node so exit checks can find it.
 */
using System;
using UnityEngine;

public class Exit : TileObject
{
	public Exit()
	{
		
	}
	
	public bool isMission = false;
	
	public override void Init (Vector3 pos, int x, int y)
	{
		base.Init (pos, x, y);
		sprite.flipY = UnityEngine.Random.Range(0, 2) == 0;
		if(UnityEngine.Random.Range(0, 2) == 0){
			sprite.transform.Rotate(new Vector3(0,0,90));
		}
		GameController.instance.grid.NodeFromCoordinates(x, y).exit = this;
	}
}
