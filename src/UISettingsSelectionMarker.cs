/*
 * Pulses a marker sprite by scaling it along an animation curve on a repeating loop of about one
 * second. It hides its normal glyph when the selected control is a shuffle.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsSelectionMarker : AUIBehaviour
{
    private float m_TempSize = 1.0f;

    [SerializeField] private GameObject m_NormalGlyph;
    [Space]
    [SerializeField] private AnimationCurve m_AnimationCurve;
    [SerializeField] private RectTransform m_Sprite;

    private float m_TimeStamp = 0.0f;

    public void SetGlyph(ESettingsButtonType type)
    {
        if (type == ESettingsButtonType.Shuffle)
        {
            m_NormalGlyph.SetActive(false);
        }
        else
        {
            m_NormalGlyph.SetActive(true);
        }
    }

    protected override void Update()
    {
        base.Update();
        
        if (gameObject.activeSelf)
        {
            m_TempSize = m_AnimationCurve.Evaluate(m_TimeStamp);
            // The two-argument Vector3 sets the z scale to 0.
            m_Sprite.localScale = new Vector3(m_TempSize, m_TempSize);

            // Time wraps to 0 once it reaches 1. For example, at 0.98 with a 0.03 frame step the
            // next sample is 1.01 and the one after is 0.
            m_TimeStamp = m_TimeStamp >= 1.0f ? 0.0f : m_TimeStamp + Time.deltaTime;
        }
    }
}
