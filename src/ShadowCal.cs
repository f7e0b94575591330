/*
 * Computes which board cells are visible from a given cell within a view distance, then pushes the
 * changes out to the board's nodes. CheckCell builds a per-distance table of column limits that
 * makes the view round. It then runs scanSector over eight octants, which fill the shared fov
 * grid. It compares fov with the previous visibility grid, tells every changed or visible node's
 * tile, object, unit, exit and trap whether it is now in view, and stores fov as the new
 * visibility grid.
 */
using UnityEngine;

public class ShadowCal : MonoBehaviour {
	static bool[] losBlocking;
	static int distance;
	static int MAX_DISTANCE = 8;
	static int[] limits;
	static int[][] rounding;
	bool[,] fov;
	/// <summary>
	/// Holds blocked slope intervals [a1, a2] for the octant being scanned. The arrays are static,
	/// so they hold 81/2 = 40 entries in integer division and are reused by every scan.
	/// </summary>
	class Obstacles {
		static int SIZE = (MAX_DISTANCE+1)*(MAX_DISTANCE+1)/2;
		static float[] a1 = new float[SIZE];
		static float[] a2 = new float[SIZE];
		int length;
		int limit;
		public void reset() {
			length = 0;
			limit = 0;
		}
		public void add( float o1, float o2) {
			// An interval added in the current row is merged into the previous one when it
			// overlaps it. Intervals from earlier rows, below limit, are never extended.
			if(length > limit && o1 <= a2[length-1]) {
				a2[length-1] = o2;
			} else {
				a1[length] = o1;
				a2[length++] = o2;
			}
		}
		public bool isBlocked(float a) {
			// Only intervals from rows before the current one are checked, so a wall never hides
			// cells in its own row.
			for( int i = 0; i < limit; i++) {
				if( a >= a1[i] && a <= a2[i]) {
					return true;
				}
			}
			return false;
		}
		public void nextRow() {
			limit = length;
		}
	}

	static Obstacles obs = new Obstacles();
	public void CheckCell( int _x, int _y, int viewDistance) {
		distance = viewDistance;
		rounding = new int[MAX_DISTANCE+1][];
		for( int d = 1; d <= MAX_DISTANCE; d++) {
			rounding[d] = new int[d+1];
			for( int i = 1; i <= d; i++) {
				// The limit is the column where a circle of radius d+0.5 crosses row i, capped at
				// i. For example, with d=4 and i=4, asin(4/4.5)≈1.095, cos≈0.458, 4×0.458≈1.83,
				// which rounds to 2.
				rounding[d][i] = (int) Mathf.Min( i, Mathf.Round( d*Mathf.Cos(Mathf.Asin(i/(d+0.5f)))));
			}
		}
		// Only distances 1 to MAX_DISTANCE have a table. Row r of a scan uses limits[r] as its
		// last column.
		limits = rounding[viewDistance];
		fov = new bool[GameController.instance.board.columns, GameController.instance.board.rows];
		fov[_x, _y] = true;
		scanSector( _x, _y, 1, 1, 0, 0);
		scanSector( _x, _y, -1, 1, 0, 0);
		scanSector( _x, _y, 1, -1, 0, 0);
		scanSector( _x, _y, -1, -1, 0, 0);
		scanSector( _x, _y, 0, 0, 1, 1);
		scanSector( _x, _y, 0, 0, -1, 1);
		scanSector( _x, _y, 0, 0, 1, -1);
		scanSector( _x, _y, 0, 0, -1, -1);

		// On the first call there is no previous grid, so fov stands in for it and only visible
		// cells get updated.
		bool[,] prevgrid = GameController.instance.grid.visibility != null ? GameController.instance.grid.visibility : fov;
		for (int x = 0; x < GameController.instance.board.columns; x++) {
			for (int y = 0; y < GameController.instance.board.rows; y++) {
				if (prevgrid [x, y] != fov [x, y] || fov [x, y]) {					
					Node node = GameController.instance.gridHelper.NodeAtCoordinates (x, y);
					if (fov [x, y]) {						
						node.visited = true;
					}
					if (node.tileObject != null) {
						node.tileObject.Discovered (fov [x, y]);
					}
					if (node.tile != null) {
						node.tile.Discovered (fov [x, y]);
					}
					if (node.unitObject != null) {
						node.unitObject.Discovered (fov [x, y]);
					}
					if (node.exit) {
						node.exit.Discovered (fov [x, y]);
					}
					if (node.trap != null) {
						node.trap.Discovered (fov [x, y]);
					}
				}
			}	
		}
		GameController.instance.grid.visibility = fov;
	}
	/// <summary>
	/// m1 to m4 map (col, row) onto the board. The first four calls step rows along y and the last
	/// four step rows along x.
	/// </summary>
	void scanSector( int cx, int cy, int m1, int m2, int m3, int m4) {
		obs.reset();
		for( int row = 1; row <= distance; row++) {
			float spread = (0.5f/row);
			int limit = limits[row];
			for( int col = 0; col <= limit;col++) {
				int ax = cx + col*m1 + row*m3;
				int ay = cy + row*m2 + col*m4;
				if( (ay < 0 || ay >= GameController.instance.board.rows) || (ax < 0 || ax >= GameController.instance.board.columns)) {
					continue;
				}
				// The cell spans slopes z±0.5/row. For example, row 2, col 1 gives z=0.5 and a
				// span of 0.25 to 0.75.
				float z = (float)col/row;
				float z1 = z - spread;
				float z2 = z + spread;
				Node node = GameController.instance.gridHelper.NodeAtCoordinates (ax, ay);
				// A cell stays hidden only when its centre and both edges are covered.
				if( obs.isBlocked( z) && obs.isBlocked( z1) && obs.isBlocked( z2)) {
				} else {					
					fov[ax, ay] = true;
				}
				// Walls and doors cast shadows even on the cells where they are themselves
				// visible.
				if( !node.walkable || node.IsDoor) {
					obs.add(z1, z2);
				}
			}
			obs.nextRow();
		}
	}
}
