/*
 * Extension helpers and preset light tints for Unity colors: flipping channels and choosing black
 * or white to stand out against a background.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABColorExt
	{
		public static Color C_LIGHT_RED		= new Color( 1f,	0.7f,	0.7f	);
		public static Color C_LIGHT_GREEN	= new Color( 0.7f,	1f,		0.7f	);
		public static Color C_LIGHT_BLUE	= new Color( 0.7f,	0.7f,	1f		);
		
		
		public static Color Invert(this Color col, bool normalizeAlpha = false)
		{
			return new Color(1F-col.r, 1F-col.g, 1F-col.b, normalizeAlpha ? 1 : 1-col.a);
		}
		public static Color GetContrastColor(this Color bgCol)
		{
			// Weighted brightness above 0.5 picks black; pure red scores 0.299, so it gets white.
			return 0.299f*bgCol.r + 0.587f*bgCol.g + 0.114f*bgCol.b > 0.5f ? Color.black : Color.white;
		}
	}
}
