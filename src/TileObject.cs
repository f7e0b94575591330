/*
 * Base component for objects placed on the board. It handles placement, draw order by row, hiding
 * and revealing with its minimap icon, and hit points. Init places the object and hides it.
 * Discovered toggles the sprite, the minimap and the click collider, and TakeDamage removes the
 * object once its hit points run out.
 */
using UnityEngine;
using DG.Tweening;

public class TileObject : MonoBehaviour {
	public int uniquePoolId;
	public bool canBeAttacked;
	public bool canOccupy;
	public Vector3 actualPosition;
	[SerializeField] protected int hp;
	protected int _hp;
	protected bool _canBeAttacked;

	protected SpriteRenderer sprite;
	protected SpriteRenderer minimap;

	protected int currentX;
	protected int currentY;

	public bool visited;
	protected virtual void Awake () {
		sprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
		minimap = transform.GetChild(1).GetComponent<SpriteRenderer>();
	}

	protected virtual void Start () {
	}

	public virtual void Init(Vector3 pos, int x, int y) {		
		visited = false;
		transform.position = pos;
		actualPosition = pos;
		// Rows further down the board draw later. For example, y=3 gives an order of
		// 3×kSortingGap.
		sprite.sortingOrder = y * Definitions.kSortingGap;
		currentX = x;
		currentY = y;
		Discovered (false);
	}	

	public void SetSpriteSortLayer (int layer) {
		sprite.sortingOrder = layer;
	}

	/// <summary>
	/// Deactivates the object and frees the node under its current world position.
	/// </summary>
	protected virtual void Remove (bool freeNode = true) {		
		gameObject.SetActive (false);
		GameController.instance.gridHelper.FreeNodeAtWorldSpace (transform.position, false);
	}

	public virtual void Discovered (bool discovered = true) {		
		if (discovered) {
			visited = true;
			sprite.enabled = true;
			minimap.enabled = true;
			// The collider is on only while the object is hidden, and off while it is in view.
			GetComponent<BoxCollider2D> ().enabled = false;
		} else {
			sprite.enabled = false;
			// Once visited, the minimap icon stays on even after the object leaves view.
			minimap.enabled = visited;
			GetComponent<BoxCollider2D> ().enabled = true;
		}
	}

	public virtual string CName {
		get {
			// Wraps the name in a Unity rich-text colour tag for log output.
			return "<color=yellow>" + name + "</color>";
		}
	}

	public virtual void TakeDamage (int dmg, Unit unit) {
		// Damage is ignored unless canBeAttacked is set. Hit points at or below zero play the
		// death sound and remove the object.
		if (canBeAttacked) {
			_hp -= dmg;
			if (_hp <= 0) {
				GameController.instance.soundController.PlaySfx (SFX.die);
				Remove ();
			} else {
				GameController.instance.soundController.PlaySfx (SFX.hit);
			}
		}
	}

	public virtual void ShowMiniMap () {
		minimap.enabled = true;
	}

}
