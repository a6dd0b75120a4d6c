/*
 * Moves a cloud image between a chosen pair of anchor points in a one-second coroutine shaped by
 * an animation curve, and tints it through a per-instance material copy. SetInAndOutPoint picks
 * which two of the four anchors are used, and the play methods read them, so the direction must be
 * set before playing. Only one movement coroutine is tracked: starting intro or outro stops the
 * one in progress. Each frame the cloud is lerped between an end anchor and the midpoint of the
 * two anchors, with the curve giving the fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LanreTec;

public class CloudAnimation : AUIBehaviour
{
    #region Fields

    /// <summary>
    /// The default outro curve rises from 0 to 1, so the outro starts at the out point and ends at
    /// the midpoint.
    /// </summary>
    [SerializeField] private AnimationCurve m_OutroCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    /// <summary>
    /// The default intro curve falls from 1 to 0, so the intro starts at the midpoint and ends at
    /// the in point.
    /// </summary>
    [SerializeField] private AnimationCurve m_IntroCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
    [SerializeField] private RectTransform m_CloudRT;
    [SerializeField] private Image m_CloudImage;
    [SerializeField] private RectTransform m_RightPoint;
    [SerializeField] private RectTransform m_LeftPoint;
    [SerializeField] private RectTransform m_BottomPoint;
    [SerializeField] private RectTransform m_TopPoint;

    /// <summary>
    /// Set in HandleInitialization and SetInAndOutPoint. Read by GetMidPoint, and every frame by
    /// the coroutines.
    /// </summary>
    private RectTransform m_InPoint;
    private RectTransform m_OutPoint;
    private const float ANIM_DURATION = 1f;
    private Coroutine m_AnimCoroutine;

    #endregion

    #region Implementation

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        m_InPoint = m_LeftPoint;
        m_OutPoint = m_RightPoint;

        // Copies the material so that SetPalette's colour change tints only this image, not every
        // image that shares the original material.
        m_CloudImage.material = new Material(m_CloudImage.material);

    }

    public void SetInAndOutPoint(ECloudAnimationInOut inNOut)
    {
        switch (inNOut)
        {
            case ECloudAnimationInOut.LeftToRight:
                m_InPoint = m_LeftPoint;
                m_OutPoint = m_RightPoint;
                break;
            case ECloudAnimationInOut.TopToBottom:
                m_InPoint = m_TopPoint;
                m_OutPoint = m_BottomPoint;
                break;
            case ECloudAnimationInOut.BottomToTop:
                m_InPoint = m_BottomPoint;
                m_OutPoint = m_TopPoint;
                break;
            case ECloudAnimationInOut.RightToLeft:
                m_InPoint = m_RightPoint;
                m_OutPoint = m_LeftPoint;
                break;
            // Unknown values fall back to left-to-right, the same pair that initialization sets.
            default:
                m_InPoint = m_LeftPoint;
                m_OutPoint = m_RightPoint;
                break;
        }
    }

    public void PlayOutroAnimation()
    {
        if (m_AnimCoroutine != null)
        {
            StopCoroutine(m_AnimCoroutine);
        }
        m_AnimCoroutine = StartCoroutine(Cor_OutroAnimation());
    }

    /// <summary>
    /// The waiting coroutine is not stored in m_AnimCoroutine, so a later PlayIntroAnimation does
    /// not cancel it. When the delay ends, it stops whatever is running and starts the outro.
    /// </summary>
    public void PlayOutroAnimationDelay(float delay)
    {
        StartCoroutine(PlayOutroCoroutine(delay));
    }

    private IEnumerator PlayOutroCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayOutroAnimation();
    }

    public void PlayIntroAnimation()
    {
        if (m_AnimCoroutine != null)
        {
            StopCoroutine(m_AnimCoroutine);
        }
        m_AnimCoroutine = StartCoroutine(Cor_IntroAnimation());
    }

    private IEnumerator Cor_OutroAnimation()
    {
        float timer = 0f;
        // The midpoint is fixed when the coroutine starts, while the end anchor's position is read
        // again on each frame.
        Vector3 midPoint = GetMidPoint();
        while (timer < ANIM_DURATION)
        {
            float currentPercentage = m_OutroCurve.Evaluate(timer / ANIM_DURATION);
            m_CloudRT.anchoredPosition = Vector3.Lerp(m_OutPoint.anchoredPosition, midPoint, currentPercentage);
            timer += Time.deltaTime;
            yield return null;
        }
        // Cleared so that the next Play call has nothing to stop.
        m_AnimCoroutine = null;
    }

    private IEnumerator Cor_IntroAnimation()
    {
        float timer = 0f;
        Vector3 midPoint = GetMidPoint();
        while (timer < ANIM_DURATION)
        {
            float currentPercentage = m_IntroCurve.Evaluate(timer / ANIM_DURATION);
            m_CloudRT.anchoredPosition = Vector3.Lerp(m_InPoint.anchoredPosition, midPoint, currentPercentage);
            timer += Time.deltaTime;
            yield return null;
        }
        m_AnimCoroutine = null;
    }

    private Vector2 GetMidPoint()
    {
        // Returns the point halfway between the anchors. With in at (-800, 0) and out at (800, 0),
        // the difference is (1600, 0), and (800, 0) minus (800, 0) gives (0, 0).
        Vector2 difference = m_OutPoint.anchoredPosition - m_InPoint.anchoredPosition;
        return m_OutPoint.anchoredPosition - difference / 2;
    }

    public void SetPalette(WorldPalette palette)
    {
        // Sets the copied material's "_RChannel" colour to the palette's cloud colour.
        m_CloudImage.material.SetColor("_RChannel", palette.CloudColor);
    }

    #endregion
}
