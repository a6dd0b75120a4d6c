/*
 * Draws an image whose fill amount and alpha follow a progress value, then plays a short
 * fade-and-scale burst once it is full. Callers place it with SetPosition, feed progress through
 * SetProgress, then call StartPostFillAnimation. The stored coroutine handle is the shared state
 * that tells the stop and reset methods whether the burst is still running.
 */
using LanreTec;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI marker showing a fill progress, followed by a fade/scale animation once filled.
/// </summary>
public class UITouchDestroyMarker : AUIBehaviour
{
    #region REFERENCES

    [SerializeField]
    private Image           m_Image;
    [SerializeField]
    private CanvasGroup     m_ImageGroup;

    #endregion //REFERENCES

    #region FILL-IN-ANIMATION

    /// <summary>
    /// With these keys, alpha stays 0 up to 20% progress and reaches full at 40%, so a barely
    /// started fill stays invisible.
    /// </summary>
    [SerializeField]
    private AnimationCurve  m_FillInFadeCurve       = new AnimationCurve(
        new Keyframe(0f, 0f),
        new Keyframe(0.2f, 0f),
        new Keyframe(0.4f, 1f),
        new Keyframe(1f, 1f));

    #endregion //FILL-IN-ANIMATION

    #region POST-FILL-ANIMATION

    [Space]
    [SerializeField]
    [Range(0.01f, 1f)]
    private float           m_PostFillAnimDuration  = 0.2f;
    [SerializeField]
    private AnimationCurve  m_PostFillFadeCurve     = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
    [SerializeField]
    private AnimationCurve  m_PostFillScaleCurve    = new AnimationCurve(
        new Keyframe(0f, 1f),
        new Keyframe(0.3f, 1.5f),
        new Keyframe(1f, 0f));


    private Coroutine       m_PostFillAnimCoroutine;
    #endregion //POST-FILL-ANIMATION

    #region BEHAVIOUR

    /// <summary>
    /// pos is a screen-space point, converted through the main camera into the canvas's anchored
    /// space.
    /// </summary>
    public          void    SetPosition(Vector3 pos)
    {
        GameManager game = AppManager.Instance.Game;
        Camera cam = game.CameraMgr.MainCamera;
        RectTransform.anchoredPosition = cam.ScreenToUI(pos, game.UIMgr.CanvasRT);
    }

    public          void    SetProgress(float progress)
    {
        // Resets any scale left over from an earlier burst before the fill is shown again.
        m_Image.transform.localScale = Vector3.one;

        m_Image.fillAmount = progress;

        float alpha             = m_FillInFadeCurve.Evaluate(progress);
        m_ImageGroup.alpha      = alpha;
    }

    public          void    StartPostFillAnimation()
    {
        // Stopping first makes a repeated call restart the burst rather than run two coroutines on
        // the same image.
        TryStopPostFillAnimation();
        m_PostFillAnimCoroutine = StartCoroutine(Cor_PostFillAnimation());
    }

    public          void    TryStopPostFillAnimation()
    {
        if (m_PostFillAnimCoroutine != null)
        {
            // Whether it is cut short or ends normally, the burst leaves the marker invisible at
            // normal scale.
            m_ImageGroup.alpha = 0f;
            m_Image.transform.localScale = Vector3.one;
            StopCoroutine(m_PostFillAnimCoroutine);
            m_PostFillAnimCoroutine = null;
        }
    }

    public          void    ResetProgressIfNotInPostFillAnimation()
    {
        // Progress is cleared only when no burst is running, so a reset request cannot cut the
        // burst short.
        if (m_PostFillAnimCoroutine == null)
        {
            SetProgress(0f);
        }
    }

    private         IEnumerator Cor_PostFillAnimation()
    {
        SetProgress(1f);

        float timer = 0f;
        // With the default 0.2 s duration, the scale goes from 1 up to 1.5 at 30% and down to 0,
        // while alpha fades from 1 to 0; the last frame sampled can fall short of 1 because the
        // timer is checked before it is advanced.
        while (timer < m_PostFillAnimDuration)
        {
            float normalizedProgress = timer / m_PostFillAnimDuration;

            m_ImageGroup.alpha = m_PostFillFadeCurve.Evaluate(normalizedProgress);

            float scale = m_PostFillScaleCurve.Evaluate(normalizedProgress);
            m_Image.transform.localScale = new Vector3(scale, scale, scale);

            timer += Time.deltaTime;
            yield return null;
        }

        // Clears the handle so that ResetProgressIfNotInPostFillAnimation works again.
        TryStopPostFillAnimation();
    }

    #endregion //BEHAVIOUR
}
