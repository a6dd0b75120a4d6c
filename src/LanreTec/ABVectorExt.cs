/*
 * Vector helpers for sign clamping, swapping int components, random points in a box and projecting
 * onto a line.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABVectorExt
	{
		public static Vector2 NormalizeValues(this Vector2 v)
		{
			if(Mathf.Abs(v.x) > 0f)
				v.x = 1f * Mathf.Sign(v.x);
			if(Mathf.Abs(v.y) > 0f)
				v.y = 1f * Mathf.Sign(v.y);
			
			return v;
		}
		public static Vector2Int NormalizeValues(this Vector2Int v)
		{
			// Each nonzero component becomes 1 or -1; (-3, 0) gives (-1, 0).
			if(Mathf.Abs(v.x) > 0)
				v.x = (int)( 1f * Mathf.Sign(v.x) );
			if(Mathf.Abs(v.y) > 0)
				v.y = (int)( 1f * Mathf.Sign(v.y) );
			
			return v;
		}
		public static Vector2Int SwapValues(this Vector2Int v)
		{
			int tmp = v.x;
			v.x = v.y;
			v.y = tmp;
			return v;
		}
		public static Vector3 RandomRange(Vector3 a, Vector3 b)
		{
			// Each axis is drawn on its own, so the point falls inside the box spanned by a and b.
			return new Vector3( Random.Range(a.x, b.x), Random.Range(a.y, b.y), Random.Range(a.z, b.z) );
		}
		public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
		{
			Vector3 diff = b - a;
			// Projects value onto the line a→b as a fraction: a=(0,0,0), b=(2,0,0), value=(1,5,0)
			// gives 2/4 = 0.5; the result is not clamped, and a equal to b gives 0/0, which is
			// NaN.
			return Vector3.Dot(value - a, diff) / Vector3.Dot(diff, diff);
		}
	}
}
