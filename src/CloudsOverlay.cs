/*
 * Places a cloud frame around the current level. The overlay is centred on the level and pulled
 * back against the camera's view direction. Four cloud pieces are pushed out left, right, up and
 * down by distances derived from the camera's starting orthographic size. All cloud renderers then
 * share one tinted copy of the material.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudsOverlay : MonoBehaviour
{
	#region 

	[SerializeField] private List<Renderer> m_CloudRenderers = new List<Renderer>();

	#endregion

	#region

	/// <summary>
	/// A base distance of 16 is added to the camera-based offsets, and the 1.6 width-over-height
	/// ratio scales the horizontal distances.
	/// </summary>
	private float m_CentreValue = 16.0f;
	[Range(0, 10.0f)]
	public float AdditionalOffset = 2.0f;
	/// <summary>
	/// Aspect = width / height
	/// </summary>
	private float m_AspectRatio = 1.6f;
	[Range(0.0f, 25.0f)]
	public float HorizontalOffset;
	[Range(0.0f, 25.0f)]
	public float VerticalOffset;
	public Transform CloudLeft;
	public Transform CloudRight;
	public Transform CloudTop;
	public Transform CloudBottom;
	[SerializeField] private Material m_Material;
	private Material m_CopyMaterial;

	#endregion

	#region Implementation
	private void CalculateTexturesPosition()
	{
		// Example with ortho size 5 and AdditionalOffset 2: VerticalOffset is 21, giving 23.
		// HorizontalOffset is 24, plus 3.2 gives 27.2. Left and right sit at ±27.2 and top and
		// bottom at ±23, with the other axes unchanged.
		float offsetY = VerticalOffset + AdditionalOffset;
		float offsetX = HorizontalOffset + m_AspectRatio * AdditionalOffset;

		CloudLeft.localPosition = new Vector3(-offsetX, CloudLeft.localPosition.y, CloudLeft.localPosition.z);
		CloudRight.localPosition = new Vector3(offsetX, CloudRight.localPosition.y, CloudRight.localPosition.z);
		CloudTop.localPosition = new Vector3(CloudTop.localPosition.x, offsetY, CloudTop.localPosition.z);
		CloudBottom.localPosition = new Vector3(CloudBottom.localPosition.x, -offsetY, CloudBottom.localPosition.z);
	}

	public void Initialize(Color color)
	{
		Initialize(LanreTec.ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.XSize,
			LanreTec.ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.YSize,
			LanreTec.ASISingleton<AppManager>.Instance.Game.CameraMgr,
			color);
	}

	public void Initialize(float x, float y, CameraManager cameraManager, Color color)
	{
		// Centres on the level grid (half the width, minus half the depth plus 0.5), then moves 20
		// units back against the camera's forward direction.
		transform.position = new Vector3(x / 2f, 0f, -y / 2f + 0.5f)
			- cameraManager.MainCamera.transform.forward * 20f;

		float cameraOrthoSize = cameraManager.StartOrthoSize;
		// Overwrites the inspector values of both offsets on every call.
		VerticalOffset = m_CentreValue + cameraOrthoSize;
		HorizontalOffset = m_CentreValue + m_AspectRatio * cameraOrthoSize;
		CalculateTexturesPosition();
		// Destroys the previous copy on re-initialization, so only one copy is alive after each
		// call.
		if (m_CopyMaterial != null)
			Destroy(m_CopyMaterial);
		m_CopyMaterial = new Material(m_Material);

		m_CopyMaterial.SetColor("_Color", color);
		for (int i = 0; i < m_CloudRenderers.Count; i++)
		{
			m_CloudRenderers[i].material = m_CopyMaterial;
		}
	}

	#endregion

}
