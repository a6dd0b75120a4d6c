/*
 * Rect transform helpers for uniform scaling, pinning both anchors to one value on an axis, and
 * finding the world-space center.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABRectTransformExt
	{
		public static void SetScale(this RectTransform rt, float s)
		{
			rt.localScale = new Vector3(s, s, s);
		}
		public static void SetAnchorX(this RectTransform rt, float x)
		{
			// The anchor vectors are structs, so each is copied, edited and assigned back; giving
			// min and max the same x collapses the horizontal anchor to a point.
			Vector2 anchor = rt.anchorMin;
			anchor.x = x;
			rt.anchorMin = anchor;
			anchor = rt.anchorMax;
			anchor.x = x;
			rt.anchorMax = anchor;
		}
		public static void SetAnchorY(this RectTransform rt, float y)
		{
			Vector2 anchor = rt.anchorMin;
			anchor.y = y;
			rt.anchorMin = anchor;
			anchor = rt.anchorMax;
			anchor.y = y;
			rt.anchorMax = anchor;
		}
		public static Vector3 GetWorldCenter(this RectTransform rt)
		{
			Vector3[] corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			// Opposite corners share a midpoint, so this holds under rotation too.
			return (corners[0]+corners[2]) * 0.5f;	// corners ( 0=bl, 1=tl, 2=tr, 3=br )
		}
	}
}
