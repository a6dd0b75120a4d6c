/*
 * Transform helpers that set one axis of local position, Euler rotation or scale, copy another
 * transform's placement, or return a transform to its parent's origin. The single-axis setters
 * rebuild the full vector from the current values, because the properties return struct copies
 * that cannot be edited in place.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABTransformExt
	{
		public static void SetLocalPosX(this Transform t, float x)
		{
			t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z);
		}
		public static void SetLocalPosY(this Transform t, float y)
		{
			t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
		}
		public static void SetLocalPosZ(this Transform t, float z)
		{
			t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, z);
		}
		
		public static void SetLocalEulerX(this Transform t, float x)
		{
			t.localEulerAngles = new Vector3(x, t.localEulerAngles.y, t.localEulerAngles.z);
		}
		public static void SetLocalEulerY(this Transform t, float y)
		{
			t.localEulerAngles = new Vector3(t.localEulerAngles.x, y, t.localEulerAngles.z);
		}
		public static void SetLocalEulerZ(this Transform t, float z)
		{
			t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, z);
		}
		
		public static void SetLocalScaleX(this Transform t, float x)
		{
			t.localScale = new Vector3(x, t.localScale.y, t.localScale.z);
		}
		public static void SetLocalScaleY(this Transform t, float y)
		{
			t.localScale = new Vector3(t.localScale.x, y, t.localScale.z);
		}
		public static void SetLocalScaleZ(this Transform t, float z)
		{
			t.localScale = new Vector3(t.localScale.x, t.localScale.y, z);
		}
		
		
		public static void SetSelf(this Transform t1, Transform t2)
		{
			// Position and rotation are copied in world space but scale as a local value, so under
			// different parents the sizes can differ.
			t1.position		= t2.position;
			t1.rotation		= t2.rotation;
			t1.localScale	= t2.localScale;
		}
		public static void Reset(this Transform t)
		{
			// Zero offset, no rotation and unit scale relative to the parent.
			t.localPosition	= Vector3.zero;
			t.localRotation	= Quaternion.identity;
			t.localScale	= Vector3.one;
		}
	}
}
