/*
 * Turns any nonzero float into 1 or -1 by its sign, leaving zero as zero.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABFloatExt
	{
		public static float Normalize(this float f)
		{
			if(Mathf.Abs(f) > 0)
				f = 1 * Mathf.Sign(f);
			
			return f;
		}
	}
}
