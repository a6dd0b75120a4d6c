/*
 * Loops a SpriteRenderer's alpha along a curve over a fixed period, starting when the component
 * wakes and keeping the sprite's original colour channels.
 */
using UnityEngine;

namespace LanreTec
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteFadeAnim : CachedMonoBehaviour
	{
		[SerializeField, Range(.5f, 7f)] protected float m_AnimationDuration = 2f;
		[SerializeField] AnimationCurve m_AlphaCurve = AnimationCurve.Linear(0, 1, 1, 1);
		[Space]
		[SerializeField] protected SpriteRenderer m_SpriteRenderer = null;

		protected float m_AnimationStartTime = 0f;
		protected Color m_SpriteColor = Color.white;

		private void Awake()
		{
			m_AnimationStartTime = Time.time;

			FindReferences();

			if (m_SpriteRenderer != null)
				m_SpriteColor = m_SpriteRenderer.color;
		}

		private void Update()
		{
			UpdateAnimation();
		}

		private void UpdateAnimation()
		{
			if (m_SpriteRenderer != null)
			{
				// Example: with a 2 s duration, 5 s after start gives 5 % 2 = 1, so t = 0.5; t
				// runs from 0 to just under 1 each period.
				var t = (Time.time - m_AnimationStartTime) % m_AnimationDuration / m_AnimationDuration;
				var c = m_SpriteColor;

				c.a = m_AlphaCurve.Evaluate(t);
				m_SpriteRenderer.color = c;
			}
		}

		private void OnValidate()
		{
			FindReferences();
		}

		private void FindReferences()
		{
			if (m_SpriteRenderer == null)
				m_SpriteRenderer = GetComponent<SpriteRenderer>();
		}
	}
}
