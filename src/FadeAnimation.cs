/*
 * Fades a sprite between a faded colour and a full colour over one second, advancing in
 * FixedUpdate. Fade-out goes from faded to full and starts after a coroutine delay. Fade-in goes
 * from full to faded, cancels any pending delayed start, and hides the sprite when it ends. Both
 * starts read their colours from the current level's world palette when the app has a game with a
 * level manager, and use the serialized defaults otherwise. The two flags and the shared timer
 * choose which fade FixedUpdate advances.
 */
using System.Collections;
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class FadeAnimation : AUIBehaviour
{
    [SerializeField]
    private SpriteRenderer m_Sprite = null;
    [SerializeField]
    private Color m_DefaultFullColor;
    [SerializeField]
    private Color m_DefaultFadedColor;
    private Color m_FadedColor;
    private Color m_FullColor;
    [SerializeField]
    private AnimationCurve m_FadeOutCurve = null;
    [SerializeField]
    private AnimationCurve m_FadeInCurve = null;

    /// <summary>
    /// Handle of the pending delayed fade-out, kept so that StartFadeInAnimation can stop it.
    /// </summary>
    private Coroutine m_WaitingCoroutine;

    const float ANIM_DURATION = 1f;
    private float m_Timer = 0f;
    private bool m_IsFadingOut = false;
    private bool m_IsFadingIn = false;

    public void StartFadeOutAnimation(float delay)
    {
        // A second call overwrites the handle, so only the latest delayed start can be cancelled.
        m_WaitingCoroutine = StartCoroutine(StartFadeOutCoroutine(delay));
    }

    private IEnumerator StartFadeOutCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartFadeOut();
    }

    private void StartFadeOut()
    {
        m_FadedColor = m_DefaultFadedColor;
        m_FullColor = m_DefaultFullColor;
        LevelManager levelMgr = null;
        if (ASISingleton<AppManager>.Instance.Game)
            levelMgr = ASISingleton<AppManager>.Instance.Game.LevelMgr;

        if (levelMgr != null)
        {
            WorldData worldData = levelMgr.LevelSelectData.GetWorld(levelMgr.CurrentLevel.Data);

            if (worldData != null && worldData.WorldPalette != null)
            {
                // The last level of a world counts as the story level. It fades in the palette's
                // story background colour, starting from a fully transparent copy of that colour.
                if (worldData.LastLevel == levelMgr.CurrentLevel.Data) // Is story world
                {
                    m_FullColor = worldData.WorldPalette.StoryBGColor;
                    m_FadedColor = new Color(m_FullColor.r, m_FullColor.g, m_FullColor.b, 0);
                }
                else // Is regular world
                {
                    m_FadedColor = worldData.WorldPalette.ReduceMotionChannels.FadedColor;
                    m_FullColor = worldData.WorldPalette.ReduceMotionChannels.FullColor;
                }
            }
        }

        // The sprite starts at the faded colour and is shown. FixedUpdate then lerps it towards
        // the full colour.
        m_Sprite.color = m_FadedColor;
        m_IsFadingIn = false;
        m_IsFadingOut = true;
        m_Timer = 0f;
        m_Sprite.gameObject.SetActive(true);
    }

    public void StartFadeInAnimation()
    {
        // Stops a fade-out that is still waiting on its delay, so it cannot start on top of this
        // fade-in.
        if (m_WaitingCoroutine != null)
            StopCoroutine(m_WaitingCoroutine);

        m_FadedColor = m_DefaultFadedColor;
        m_FullColor = m_DefaultFullColor;
        LevelManager levelMgr = null;
        if (ASISingleton<AppManager>.Instance.Game)
            levelMgr = ASISingleton<AppManager>.Instance.Game.LevelMgr;
        if (levelMgr != null)
        {
            WorldData worldData = levelMgr.LevelSelectData.GetWorld(levelMgr.CurrentLevel.Data);
            // Fade-in uses the reduce-motion colours for every world and has no story-level case.
            if (worldData != null)
            {
                if (worldData.WorldPalette != null)
                {
                    m_FullColor = worldData.WorldPalette.ReduceMotionChannels.FullColor;
                    m_FadedColor = worldData.WorldPalette.ReduceMotionChannels.FadedColor;
                }
            }
        }

        m_Sprite.color = m_FullColor;
        m_IsFadingOut = false;
        m_IsFadingIn = true;
        m_Timer = 0f;
        if (!m_Sprite.gameObject.activeSelf)
            m_Sprite.gameObject.SetActive(true);
    }

    private void FixedUpdate()
    {
        if (m_IsFadingIn && !m_IsFadingOut)
        {
            // The timer is checked before it advances, so the step that crosses one second
            // evaluates the curve at a ratio a little above 1. The next step ends the fade.
            if (m_Timer >= ANIM_DURATION)
            {
                m_IsFadingIn = false;
                m_Sprite.color = m_FadedColor;
                m_Sprite.gameObject.SetActive(false);
            }
            // Time.deltaTime inside FixedUpdate returns the fixed timestep. With 0.02 s, a fade
            // takes about 50 steps.
            m_Timer += Time.deltaTime;
            m_Sprite.color = Color.Lerp(m_FullColor, m_FadedColor, m_FadeInCurve.Evaluate(m_Timer / ANIM_DURATION));
        }

        if (m_IsFadingOut)
        {
            // Unlike fade-in, fade-out leaves the sprite active and showing the full colour.
            if (m_Timer >= ANIM_DURATION)
            {
                m_IsFadingOut = false;
                m_Sprite.color = m_FullColor;
            }
            m_Timer += Time.deltaTime;
            m_Sprite.color = Color.Lerp(m_FadedColor, m_FullColor, m_FadeOutCurve.Evaluate(m_Timer / ANIM_DURATION));
        }
    }
}
