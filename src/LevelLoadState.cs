/*
 * Applies a target level when entered: the level manager loads it, and the camera, palette,
 * tutorial panels, undo state and cloud overlay are set from it. OnFinished is held back for one
 * update after entry, so setup made during HandleEnter settles before the play state takes over.
 */
using LanreTec;
using UnityEngine;

public class LevelLoadState : AGameState
{
    private LevelData              m_TargetLevel;
    /// <summary>
    /// Cleared in HandleEnter and set on the next update. OnFinished invokes on the update after
    /// that, and on every later update until the state is left.
    /// </summary>
    private bool                   m_SingleFrameWaited = true;
    public readonly AEvent         OnFinished = new AEvent();


    public LevelLoadState() : base(EStateID.LevelLoad) { }

    public void SetTargetLevel(LevelData content)
    {
        m_TargetLevel = content;
    }

    protected override void HandleEnter(AState prevState)
    {
        ASISingleton<AppManager>.Instance.Audio.PlayLevelFlowSFX(ELevelFlowSFX.LevelEnter);

        GameManager     gameMgr = ASISingleton<AppManager>.Instance.Game;
        GameFlow        gameFlow = ASISingleton<AppManager>.Instance.Game.Flow;
        LevelManager    levelMgr = gameMgr.LevelMgr;
        // Loading reads IsTesting before ResetIsTesting clears it below, so the testing flag
        // covers this load only.
        levelMgr.LoadLevel(m_TargetLevel, false, gameFlow.IsTesting);

        ASISingleton<AppManager>.Instance.Save.SetLastWorld(m_TargetLevel);
        SettingsManager    settingsMgr = ASISingleton<AppManager>.Instance.Settings;

        gameFlow.ResetIsTesting();

        CameraManager   cameraMgr = gameMgr.CameraMgr;
        cameraMgr.SetLevelSize(levelMgr.CurrentLevel.XSize, levelMgr.CurrentLevel.YSize);

        // Debug level stepping skips the intro camera; the outro pivot and palette are still set.
        if(!gameFlow.DebugLoadLevel)
        {
            cameraMgr.SetIntroVCamera(settingsMgr.IsReduceMotionOn);
        }

        cameraMgr.BindOutroPivot(levelMgr, settingsMgr.IsReduceMotionOn);
        WorldPalette    palette = levelMgr.LevelSelectData.GetPaletteForLevel(m_TargetLevel);
        cameraMgr.SetPalette(palette);

        GameUIManager   uiMgr = gameMgr.UIMgr;
        // The level name and tutorial panels are set only when the target exists and has a panel
        // list. An empty list still sets the name.
        if (m_TargetLevel && m_TargetLevel.TutorialPanels != null)
        {
            uiMgr.TopRightPanel.SetLevelName(m_TargetLevel);
            for (int index = 0; index < m_TargetLevel.TutorialPanels.Count; ++index)
            {
                uiMgr.LoadTutorialPanel(m_TargetLevel.TutorialPanels[index]);
            }
        }

        levelMgr.SetUndoClearActive();
        m_SingleFrameWaited = false;
        levelMgr.CloudsOverlay.Initialize(palette.CloudsOverlayColor);
    }

    protected override void HandleUpdate()
    {
        // The check comes before the flag is set, so the first update after entry never invokes
        // OnFinished.
        base.HandleUpdate();

        if (m_SingleFrameWaited)
        {
            OnFinished.Invoke();
        }

        if (!m_SingleFrameWaited)
        {
            m_SingleFrameWaited = true;
        }
    }

    protected override void HandleLeave(AState nextState)
    {
    }
}
