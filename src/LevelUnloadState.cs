/*
 * On entry it clears the hint system and unloads the level and tutorial panels without forcing or
 * reloading, then raises OnFinished at once, so the listener's next transition runs inside this
 * entry call.
 */
using UnityEngine;
using LanreTec;

public class LevelUnloadState : AGameState
{
    public readonly AEvent OnFinished = new AEvent();
    public LevelUnloadState() : base(EStateID.LevelUnload)
    {
        
    }

    protected override void HandleEnter(AState prevState)
    {
        GameManager gameMgr = AppManager.Instance.Game;
        gameMgr.LevelMgr.HintSystem.ClearHintSystem(force: false);
        gameMgr.LevelMgr.UnloadLevel(isReloading: false, forceUnload: false);
        gameMgr.UIMgr.UnloadTutorialPanels();

        OnFinished.Invoke();
    }

    protected override void HandleLeave(AState nextState)
    {
        
    }
    
}
