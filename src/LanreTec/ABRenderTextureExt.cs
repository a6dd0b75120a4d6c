/*
 * Resizes a render texture by releasing it, setting new dimensions and creating it again.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABRenderTextureExt
	{
		public static void ResizeAndRecreate(this RenderTexture rt, Vector2Int size)
		{
			ResizeAndRecreate(rt, size.x, size.y);
		}
		public static void ResizeAndRecreate(this RenderTexture rt, int width, int height)
		{
			// A created texture cannot change size, so it is released before the new width and
			// height are set.
			if(rt.IsCreated())
				rt.Release();
			rt.width = width;
			rt.height = height;
			rt.Create();
		}
	}
}
