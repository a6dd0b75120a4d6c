/*
 * Handles a failed run. On entry it plays the fail sound, shows the flashing cancel button,
 * applies cancel effects to cars and stations, and inspects locomotive trains and paired tunnels
 * to grant achievements. While the state is active, FixedUpdate ticks the ActionManager with
 * finishAnimation and skipCarActions both true. A cancel button click, or an execute, clear or
 * menu press, raises OnCancelRequested. Leaving hides the cancel button and its flash.
 */
using LanreTec;

public class LevelPlayForceCancelState : AGameState
{
    private InputManager m_InputMgr;
    
    private UIBottomRightPanel m_BRPanel;
    
    private bool m_IgnoreFirstInput;

    private ActionManager m_ActionManager;

    public readonly AEvent OnCancelRequested = new AEvent();

    public LevelPlayForceCancelState() : base(EStateID.LevelPlayForceCancel)
    {
    }

    protected override void HandleEnter(AState prevState)
    {
        AppManager app = AppManager.Instance;
        m_InputMgr = app.Input;
        
        app.Audio.PlayLevelFlowSFX(ELevelFlowSFX.LevelFail);
        
        GameManager game = app.Game;
        
        m_BRPanel = game.UIMgr.BottomRightPanel;
        
        m_BRPanel.CancelButton.SetVisibility(true, false, true);
        m_BRPanel.CancelButtonFlash.Show(false, true);
        m_Binder.Bind(m_BRPanel.CancelButton.OnClicked, HandleCancelRequested);

        LevelManager lvlMgr = game.LevelMgr;

        m_ActionManager = AppManager.Instance.Game.ActionManager;
        
        for (int i = 0; i < game.LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            lvlMgr.CurrentLevel.Cars[i].CarEffectOnCancelState();
        }

        // Stations still holding passengers play the fail effect, and every station has its
        // passenger scale reset.
        StationCancelStateUpdate(lvlMgr);

        var locomotives = lvlMgr.CurrentLevel.GetTilesOfType<LocomotiveTile>();
        if (locomotives.Count > 0)
        {
            var tunnelTiles = lvlMgr.CurrentLevel.GetTilesOfType<TunnelTile>();
            // This flag becomes true if any car attached to any locomotive has a negative CarID.
            bool connectedCarX = false;
            for (int i = 0; i < locomotives.Count; i++)
            {
                var carList = locomotives[i].CarList;
                for (int j = 0; j < carList.Count; j++)
                {
                    if (carList[j].Data.CarID < 0)
                    {
                        connectedCarX = true;
                    }
                }
            }

            bool isTunnelCrash = false;
            for (int i = 0; i < tunnelTiles.Count; i++)
            {
                // A tunnel crash needs a paired tunnel where both ends hold a crashed car with a
                // non-negative CarID. The first such pair ends the search.
                if (tunnelTiles[i].Pair != null && tunnelTiles[i].CurrentCar != null && tunnelTiles[i].CurrentCar.Data.CarID >= 0 && tunnelTiles[i].CurrentCar.IsCrashed &&
                    tunnelTiles[i].Pair.CurrentCar != null && tunnelTiles[i].Pair.CurrentCar.Data.CarID >= 0 && tunnelTiles[i].Pair.CurrentCar.IsCrashed)
                {
                    isTunnelCrash = true;
                    break;
                }
            }

            for (int i = 0; i < locomotives.Count; i++)
            {
                // Each locomotive is checked on its own, so the achievement call can happen once
                // for every locomotive whose train matches.
                if (CheckWrongOrder(locomotives[i].CarList, connectedCarX))
                {
                    AppManager.Instance.Platform.AchievementManager.SetConnectWrongOrderAchievement();
                }
            }
            
            if (connectedCarX)
            {
                AppManager.Instance.Platform.AchievementManager.SetConnectXCarAchievement();
            }

            if (isTunnelCrash)
            {
                AppManager.Instance.Platform.AchievementManager.SetTunnelCrashAchievement();
            }
        }
    }

    private void StationCancelStateUpdate(LevelManager lm)
    {
        var stationTiles = lm.CurrentLevel.GetTilesOfType<StationTile>();

        for (int i = 0; i < stationTiles.Count; i++)
        {
            if (stationTiles[i].PassengerCount > 0)
            {
                stationTiles[i].PlayFailVFX();
            }
            
            stationTiles[i].ResetPassengerScale();
        }
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        UpdateInput();
    }

    protected override void HandleLeave(AState nextState)
    {
        if (m_BRPanel != null)
        {
            m_BRPanel.CancelButton.SetVisibility(false, false, true); 
            m_BRPanel.CancelButtonFlash.Hide(false, true);
        }
    }
    
    private void UpdateInput()
    {
        if (m_IgnoreFirstInput)
        {
            m_IgnoreFirstInput = false;
            return;
        }
        
        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_EXECUTE) ||
            m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_CLEAR) ||
            m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_MENU))
            HandleCancelRequested();
    }
    
    private void HandleCancelRequested()
    {
        OnCancelRequested.Invoke();
        AppManager.Instance.Vibrations.ButtonClickVibration();
    }
    
    protected override void HandleFixedUpdate()
    {
        base.HandleFixedUpdate();
        
        if (m_ActionManager)
        {
            m_ActionManager.HandleFixedUpdate(true, true);
        }
    }
    
    /// <summary>
    /// Returns false when any negative-ID car is connected or when the train has fewer than 3 cars.
    /// Otherwise the order is wrong if two adjacent non-negative IDs do not rise by exactly 1, or
    /// if the first ID is not 0. For example, 0,1,2 gives false; 0,2,1 gives true because 0−2 is
    /// −2; 1,2,3 gives true because the train starts at 1.
    /// </summary>
    private bool CheckWrongOrder(System.Collections.Generic.List<Car> carList, bool connectedCarX)
    {
        if (connectedCarX || carList.Count < 3)
        {
            return false;
        }
        
        bool nonSkipped = true;
        if (carList.Count > 0)
        {
            for (int i = 1; i < carList.Count; i++)
            {
                int previousID = carList[i - 1].Data.CarID;
                if (carList[i].Data.CarID >= 0 && previousID >= 0 && previousID - carList[i].Data.CarID != -1)
                {
                    nonSkipped = false;
                    break;
                }
            }
        }

        return !nonSkipped || carList[0].Data.CarID != 0;
    }
}
