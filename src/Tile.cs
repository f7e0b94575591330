/*
 * Draws one floor tile and its fog, minimap and roof layers. Init picks the tile's sprite and
 * links the tile to its grid node. Discovered is then called whenever visibility changes, to
 * switch between the lit, remembered and unexplored looks.
 */
using UnityEngine;

using DG.Tweening;

public class Tile : MonoBehaviour {
	SpriteRenderer sprite;
	SpriteRenderer minimap;
	SpriteRenderer fog;
	SpriteRenderer roof;
	[SerializeField] Sprite[] tiles;
	bool hasRoof;
	bool visited;
	Node node;

	void Awake () {
		sprite = GetComponent<SpriteRenderer>();
		// The child order is fixed: child 0 is the minimap, 1 is the fog and 2 is the roof.
		minimap = transform.GetChild(0).GetComponent<SpriteRenderer>();
		fog = transform.GetChild(1).GetComponent<SpriteRenderer>();
		roof = transform.GetChild(2).GetComponent<SpriteRenderer>();
	}

	public void Init(int map, Vector3 pos, int x, int y, TileType tiletype, bool visited = false) {
		node = GameController.instance.grid.NodeFromCoordinates (x, y);
		this.visited = visited;		
		transform.position = pos;
		if (GameController.instance.scoreController.Levels == 0) {
			// Town			
			if (node.HasRoof || node.IsDoor) {
				// Random.Range with ints excludes its maximum, so the last sprite in tiles is
				// never chosen at random.
				sprite.sprite = tiles [Random.Range (0, tiles.Length - 1)];
			} else {
				sprite.sprite = tiles [4];
			}
		} else if(tiletype == TileType.ShopFloor) {
			sprite.sprite = tiles [3];
		} else {
			sprite.sprite = tiles [Random.Range (0, tiles.Length - 1)];
		}
		node.tile = this;
		hasRoof = node.HasRoof;
		Discovered (false);
		if (visited) {
			ShowMiniMap ();
		}
	}	

	public void ShowMiniMap () {
		minimap.enabled = true;
	}

	/// <summary>
	/// A visible tile fades its fog out over half a second and shows a roof only on roofed walls. A
	/// hidden tile that has been visited fades to 0.85 fog, while an unvisited one snaps to opaque
	/// fog.
	/// </summary>
	public void Discovered (bool discovered = true) {
		if (discovered) {
			visited = true;
			fog.enabled = true;
			sprite.enabled = true;
			minimap.enabled = true;
			fog.DOFade (0f, 0.5f);
			roof.enabled = node.IsWall && node.HasRoof;	
		} else {
			roof.enabled = hasRoof;
			fog.enabled = true;
			minimap.enabled = visited;
			if (visited) {
				fog.DOFade (visited ? 0.85f : 1f, 0.5f);
			} else {				
				fog.color = new Color (1, 1, 1, visited ? 0.85f : 1f);
			}
		}
	}

}
