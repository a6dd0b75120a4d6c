using UnityEngine;

namespace LanreTec
{
	public static class ABCameraExt
	{
		// Anchored position, in the canvas's units, of a UI element anchored at the canvas centre
		// that sits over the given world point. A pointer (uIPointer) is kept inside the canvas.
		public static Vector2 WorldToUI(this Camera cam, Vector3 worldPos, RectTransform canvasRT, bool uIPointer = false)
		{
			Vector2 uiPos = cam.ScreenToUI(cam.WorldToScreenPoint(worldPos), canvasRT);

			if (uIPointer)
			{
				Vector2 half = canvasRT.sizeDelta * 0.5f;
				uiPos.x = Mathf.Clamp(uiPos.x, -half.x, half.x);
				uiPos.y = Mathf.Clamp(uiPos.y, -half.y, half.y);
			}

			return uiPos;
		}

		// Anchored position, in the canvas's units, of a UI element anchored at the canvas centre
		// that sits over the given screen point (pixels from the bottom-left corner).
		public static Vector2 ScreenToUI(this Camera cam, Vector3 screenPos, RectTransform canvasRT)
		{
			Vector2 size = canvasRT.sizeDelta;
			float x = screenPos.x / Screen.width - 0.5f;
			float y = screenPos.y / Screen.height - 0.5f;

			return new Vector2(x * size.x, y * size.y);
		}
	}
}
