/*
 * Lays out cells on a grid centered on the local origin, with row 0 at the top and y falling as
 * rows go down. GetLocalPosition returns a cell's center for a grid whose total size is passed in,
 * usually the value from GetGridSize. GetGridSize adds a gap before the first cell, between cells
 * and after the last one. The overloads only widen single floats to square Vector2 values and
 * default the gap to zero.
 */
using UnityEngine;

namespace LanreTec
{
	public static class GridTools
	{
		public static Vector3 GetLocalPosition( int x, int y, Vector2 size, float cellSize )
		{
			return GetLocalPosition( x, y, size, new Vector2(cellSize, cellSize), Vector2.zero );
		}
		public static Vector3 GetLocalPosition( int x, int y, Vector2 size, float cellSize, float cellOffset )
		{
			return GetLocalPosition( x, y, size, new Vector2(cellSize, cellSize), new Vector2(cellOffset, cellOffset) );
		}
		public static Vector3 GetLocalPosition( int x, int y, Vector2 size, Vector2 cellSize )
		{
			return GetLocalPosition( x, y, size, cellSize, Vector2.zero );
		}
		public static Vector3 GetLocalPosition( int x, int y, Vector2 size, Vector2 cellSize, Vector2 cellOffset )
		{
			// Start at the center of the top-left cell when there are no gaps: size 30 with cell
			// 10 gives sx = -10 and sy = 10.
			float sx =	-(size.x - cellSize.x) / 2;
			float sy =	 (size.y - cellSize.y) / 2;
			// Each cell adds its width plus one gap, counting the gap before the first cell. With
			// 3 cells of 10 and gap 2, the size is 38 and sx is -14, so x = 0, 1, 2 land at -12, 0
			// and 12.
			float posx =	sx + (x * cellSize.x + (x + 1) * cellOffset.x);
			float posy =	sy - (y * cellSize.y + (y + 1) * cellOffset.y);
			return new Vector3( posx, posy, 0 );
		}
		
		public static Vector2 GetGridSize( int xCount, int yCount, float cellSize, float cellOffset )
		{
			return GetGridSize( xCount, yCount, new Vector2(cellSize, cellSize), new Vector2(cellOffset, cellOffset) );
		}
		public static Vector2 GetGridSize( int xCount, int yCount, Vector2 cellSize, Vector2 cellOffset )
		{
			// One more gap than cells on each axis: 3 cells of 10 with gap 2 give 3*10 + 4*2 = 38.
			return new Vector2(){
				x = xCount * cellSize.x + (xCount + 1) * cellOffset.x,
				y = yCount * cellSize.y + (yCount + 1) * cellOffset.y
			};
		}
	}
}
