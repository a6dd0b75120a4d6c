/*
 * Floats an object down the river line, from its last point toward point 0, shifted sideways by
 * offset. Start finds the river object and aims at the second-to-last point. FixedUpdate moves
 * toward the current target, and when it passes the target it snaps there and aims at the next
 * lower index. After point 0 it destroys itself. Animate adds a noisy vertical bob and a slow yaw
 * to the mesh child.
 */
using LanreTec;
using UnityEngine;

[SelectionBase]
public class RiverFollower : CachedMonoBehaviour
{
	public LineRenderer riverLineRenderer;

	private Vector3 m_StartPoint;
	private Vector3 m_DestinationPoint;
	private Vector3 m_CurrentDirection;

	[SerializeField] private float m_Speed;

	private int m_reverseIndex;

	public float offset;
	public float heightScale;
	public float rotationSpeed;
	public Transform mesh;

	private float m_perlinRandomValue;

	[ContextMenu("Start")]
	void Start()
	{
		GameObject river = GameObject.Find("River(Clone)");
		riverLineRenderer = river != null ? river.GetComponent<LineRenderer>() : null;
		if (riverLineRenderer == null)
		{
			return;
		}
		// Direction runs from the last point toward the one before it, so the offset side follows
		// the flow.
		Vector3 direction = (riverLineRenderer.GetPosition(riverLineRenderer.positionCount - 2) - riverLineRenderer.GetPosition(riverLineRenderer.positionCount - 1)).normalized;
		// Crossing world up with the flow gives a horizontal vector at right angles to it, scaled
		// to the offset distance.
		Vector3 perpendicular = Vector3.Cross(Vector3.up, direction).normalized * offset;

		m_StartPoint = riverLineRenderer.GetPosition(riverLineRenderer.positionCount - 1) + perpendicular;
		m_DestinationPoint = riverLineRenderer.GetPosition(riverLineRenderer.positionCount - 2) + perpendicular;
		m_CurrentDirection = (m_DestinationPoint - m_StartPoint).normalized;

		// The target index is always positionCount minus m_reverseIndex, so 2 means the
		// second-to-last point.
		m_reverseIndex = 2;
		Transform.position = m_StartPoint;

		// A random row in [-5,5) of Perlin noise gives each follower its own bob and turn pattern.
		m_perlinRandomValue = Random.value * 10.0f - 5.0f;
	}

	void FixedUpdate()
	{
		if (riverLineRenderer == null)
		{
			return;
		}
		Transform.Translate(m_CurrentDirection * m_Speed * Time.fixedDeltaTime);

		// A negative dot product means the remaining vector now points against the travel
		// direction, so the target has been passed.
		if (Vector3.Dot(m_CurrentDirection, m_DestinationPoint - Transform.position) < 0)
		{
			m_reverseIndex++;

			int pointCount = riverLineRenderer.positionCount;

			m_StartPoint = m_DestinationPoint;
			Transform.position = m_StartPoint;


			// For example, with 5 points the targets are 3, 2, 1 and 0; after point 0 the index
			// would be -1, so the object is destroyed.
			if (pointCount - m_reverseIndex >= 0)
			{
				Vector3 direction = (riverLineRenderer.GetPosition(pointCount - m_reverseIndex) - riverLineRenderer.GetPosition(pointCount - m_reverseIndex + 1)).normalized;
				Vector3 perpendicular = Vector3.Cross(Vector3.up, direction).normalized * offset;

				m_DestinationPoint = riverLineRenderer.GetPosition(pointCount - m_reverseIndex) + perpendicular;
				m_CurrentDirection = (m_DestinationPoint - m_StartPoint).normalized;
			}
			else
			{
				Destroy(gameObject);
			}
		}

		Animate();
	}

	public void Animate()
	{
		// The sine sets a fast bob and the Perlin factor, from 0 to 1, varies its height over
		// time, capped by heightScale.
		float heightValue = Mathf.Sin(Time.time * 5) * Mathf.PerlinNoise(Time.time, m_perlinRandomValue) * heightScale;
		mesh.localPosition = new Vector3(mesh.localPosition.x, heightValue, mesh.localPosition.z);

		// The noise is remapped to -1 to 1, so the mesh turns either way around world up at up to
		// rotationSpeed degrees per step.
		mesh.Rotate(Vector3.up * (Mathf.PerlinNoise(Time.time * 0.1f, m_perlinRandomValue) * 2 - 1) * rotationSpeed, Space.World);
	}
}
