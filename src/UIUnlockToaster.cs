/*
 * The "bonus level unlocked" toast of the top-right panel. Toast slides the container in from its
 * hidden position, holds it for m_ShowDuration seconds and slides it back, when the level just won
 * is won for the first time, which is what unlocks its bonus level.
 */
using System.Collections;
using LanreTec;
using TMPro;
using UnityEngine;

public class UIUnlockToaster : MonoBehaviour
{
    private const string UNLOCK_TEXT_KEY = "toast_bonus_unlocked";

    [SerializeField] private RectTransform m_AnimContainer = null;
    [SerializeField] private TMP_Text m_Label = null;
    [SerializeField] private AnimationCurve m_AnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 0.5f, 1f);
    [SerializeField] private float m_ShowDuration = 2.5f;

    private Vector2 m_ShowVector;
    private Vector2 m_HideVector;
    private bool m_HasHideVector;
    private Coroutine m_CurrentCoroutine;

    // ----------------------------------------------------------------------
    /// <summary>
    /// Takes the container's current place as the shown one and puts it above it, out of view.
    /// </summary>
    public void SetHideVector()
    {
        m_ShowVector = m_AnimContainer.anchoredPosition;
        m_HideVector = m_ShowVector + new Vector2(0f, m_AnimContainer.sizeDelta.y + 100f);
        m_AnimContainer.anchoredPosition = m_HideVector;
        m_HasHideVector = true;
    }

    public void Toast(LevelData level, LevelData prevLevel)
    {
        if (level == null || ASISingleton<AppManager>.Instance.Save.IsLevelCompleted(prevLevel))
        {
            return;
        }

        if (!m_HasHideVector)
        {
            SetHideVector();
        }

        m_Label.text = string.Format(LocalizationManager.GetText(UNLOCK_TEXT_KEY), level.LevelNum);

        if (m_CurrentCoroutine != null)
        {
            StopCoroutine(m_CurrentCoroutine);
        }
        m_CurrentCoroutine = StartCoroutine(ToastCoroutine());
    }

    // ----------------------------------------------------------------------
    private IEnumerator ToastCoroutine()
    {
        yield return Slide(m_HideVector, m_ShowVector);
        yield return new WaitForSeconds(m_ShowDuration);
        yield return Slide(m_ShowVector, m_HideVector);
        m_CurrentCoroutine = null;
    }

    private IEnumerator Slide(Vector2 from, Vector2 to)
    {
        float t_duration = m_AnimationCurve.keys[m_AnimationCurve.length - 1].time;
        float t_timer = 0f;

        while (t_timer < t_duration)
        {
            m_AnimContainer.anchoredPosition = Vector2.Lerp(from, to, m_AnimationCurve.Evaluate(t_timer));
            t_timer += Time.deltaTime;
            yield return null;
        }

        m_AnimContainer.anchoredPosition = to;
    }
}
