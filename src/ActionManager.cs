/*
 * Drives a level's simulation: every fixed frame it advances car and tile actions, and once enough
 * fixed frames have passed it runs a tick. A tick advances each car's action, then the tile
 * actions, merges the tile actions queued during the tick, and checks whether the level has ended,
 * raising OnLevelFinished with whether it was solved. Car ticks also resolve crashes: each car's
 * next tile is worked out, blocked cars crash alone, and pairs of cars whose tiles or targets meet
 * are tested for collision. Tile actions live in static lists, so any code can queue one through
 * QueueTileAction without holding the manager.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class ActionManager : AModule
{
    /// <summary>
    /// Raised when CheckLevelFinish detects the end; the argument is true only when every
    /// connectable car is docked, every station is empty and no car crashed.
    /// </summary>
    public readonly AEvent<bool> OnLevelFinished = new AEvent<bool>();

    /// <summary>
    /// Number of checks to wait, once every connectable car is docked, while a non-connectable car
    /// can still move, before the level is declared finished.
    /// </summary>
    public const int WAIT_TICK_COUNT = 8;
    private int m_WaitTickCounter = WAIT_TICK_COUNT;

    private LevelManager m_LevelMgr;
    /// <summary>
    /// Fixed frames since the last tick; compared with TimeManager.CurrentFramesPerTick in
    /// HandleFixedUpdate.
    /// </summary>
    private int m_Counter;
    /// <summary>
    /// Static, so the queue and the active list are shared by every instance; actions queued during
    /// a tick wait here until AddTileActionsFromQueue merges them into m_TileActions.
    /// </summary>
    private static List<AAction> m_TileActionsQueue = new List<AAction>();
    private static List<AAction> m_TileActions = new List<AAction>();
    /// <summary>
    /// Ticks since the last reset or level finish; CheckLevelFinish sets it to 0 and HandleTick
    /// then increments it, so it reads 1 right after a finish.
    /// </summary>
    public int TickCount;
    /// <summary>
    /// Result of the latest CheckLevelFinish; while true, HandleCarTicks stops handing cars new
    /// actions unless finishAnimation is set.
    /// </summary>
    private bool m_LevelFinished;
    public void ResetActionManager()
    {
        // Replaces the shared active list rather than clearing it, so every active tile action is
        // dropped.
        m_TileActions = new List<AAction>();
        TickCount = 0;
        m_Counter = 0;
        m_WaitTickCounter = WAIT_TICK_COUNT;
        m_LevelFinished = false;
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleInitialization()
    {
        GameManager manager = AppManager.Instance.Game;
        m_LevelMgr = manager.LevelMgr;
        m_WaitTickCounter = WAIT_TICK_COUNT;
    }

    protected override void HandleUninitialization()
    {
    }

    /// <summary>
    /// A queued action does not run until the end of the current tick, when AddTileActionsFromQueue
    /// merges it.
    /// </summary>
    public static void QueueTileAction(AAction tileAction)
    {
        m_TileActionsQueue.Add(tileAction);
    }
    
    public static void AddTileActionsFromQueue()
    {
        // Counts how many times each action was queued. The inner scan runs only at an action's
        // first occurrence and starts at that index, so it counts every occurrence once; later
        // occurrences are already keys and are skipped. Example: the queue [A, B, A] gives A=2,
        // B=1.
        Dictionary<AAction, int> dict = new Dictionary<AAction, int>();
        for (int i = 0; i < m_TileActionsQueue.Count; i++)
        {
            if (dict.ContainsKey(m_TileActionsQueue[i]) == false)
            {
                for (int j = i; j < m_TileActionsQueue.Count; j++)
                {
                    if (dict.ContainsKey(m_TileActionsQueue[j]))
                    {
                        dict[m_TileActionsQueue[j]]++;
                    }
                    else
                    {
                        dict.Add(m_TileActionsQueue[j], 1);
                    }
                }
            }
        }
        foreach (KeyValuePair<AAction, int> keyValuePair in dict)
        {
            // An even count cancels out and the action itself is never added; for a barrier toggle
            // the barrier tile may supply a replacement through HandleDoubleAction, and a null
            // result adds nothing. With [A, B, A], A is dropped or replaced and B is added once.
            if (keyValuePair.Value > 0 && keyValuePair.Value % 2 == 0)
            {
                if (keyValuePair.Key is BarrierToggleAnimationAction)
                {
                    var toggleAction = keyValuePair.Key as BarrierToggleAnimationAction;
                    var newAction = toggleAction.BarrierTile.HandleDoubleAction();
                    if (newAction != null)
                    {
                        m_TileActions.Add(newAction);
                    }
                }
            }
            else if (keyValuePair.Value > 0 && keyValuePair.Value % 2 == 1)
            {
                // An odd count behaves like a single queueing, so the action is added exactly
                // once.
                m_TileActions.Add(keyValuePair.Key);
            }
        }
        
        // Cleared after the merge so each queued action is counted in one tick only.
        m_TileActionsQueue.Clear();
    }

    public void HandleFixedUpdate(bool finishAnimation = false, bool skipCarActions = false)
    {
        // Car and tile fixed updates run on every call, but the tick fires only when the counter
        // reaches CurrentFramesPerTick. With 4 frames per tick, calls 1 to 3 only animate and call
        // 4 also ticks and resets the counter.
        m_Counter++;
        if (!skipCarActions)
        {
            FixedUpdateCarActions();
        }
        FixedUpdateTileActions();
        if (m_Counter >= TimeManager.CurrentFramesPerTick)
        {
            HandleTick(finishAnimation, skipCarActions);
            m_Counter = 0;
        }
    }

    /// <summary>
    /// Runs per render frame and advances car and tile animations without touching tick counts.
    /// </summary>
    public void HandleUpdate(bool skipCarActions = false)
    {
        if (!skipCarActions)
        {
            UpdateCarActions();
        }
        UpdateTileActions();
    }
    
    public void HandleTick(bool finishAnimation, bool skipCarActions)
    {
        if (!skipCarActions)
        {
            HandleCarTicks(finishAnimation);
        }
        HandleTileTicks();
        // Tile actions queued by car or tile ticks are merged only now, after HandleTileTicks, so
        // they first tick on the next tick.
        AddTileActionsFromQueue();
        
        // Checked after every action has advanced, so the finish check sees this tick's final
        // state.
        m_LevelFinished = CheckLevelFinish();
        TickCount++;
    }

    private void HandleCarTicks(bool finishAnimation)
    {
        // Every car's action ticks before any tries to finish, so all cars advance their counters
        // in the same tick whatever their order in the list.
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            Car car = m_LevelMgr.CurrentLevel.Cars[i];
            if (car.CurrentAction != null)
            {
                car.CurrentAction.HandleTick();
            }
        }
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            Car car = m_LevelMgr.CurrentLevel.Cars[i];
            if (car.CurrentAction != null)
            {
                car.CurrentAction.TryFinish();
            }
        }
        // Special actions run after finishing, once each car's action for this tick is settled.
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            m_LevelMgr.CurrentLevel.Cars[i].HandleSpecialActions();
        }
        // Crash detection is skipped while finishAnimation is set.
        if (!finishAnimation)
        {
            CheckCrashConditions();
        }
            
        // Equivalent to !m_LevelFinished || finishAnimation: new actions are fetched unless the
        // level finished on an earlier tick, and always when finishing the animation.
        if ((!m_LevelFinished && !finishAnimation) | finishAnimation)
        {
            GetNewActions(finishAnimation);
        }
        
        // In finish mode no crash pass assigns target tiles, so each car that has a next tile gets
        // it as its target here.
        if (finishAnimation)
        {
            for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
            {
                Car car = m_LevelMgr.CurrentLevel.Cars[i];
                ARailTile tile = car.GetNextTile();
                if (tile != null)
                {
                    car.TargetTile = tile;
                }
            }
        }
    }

    private void HandleTileTicks()
    {
        // All tile actions tick before any finishes.
        for (int i = 0; i < m_TileActions.Count; i++)
        {
            if (m_TileActions[i] != null)
            {
                m_TileActions[i].HandleTick();
            }
        }
        // Walks backwards so RemoveAt does not shift the entries still to be visited.
        for (int i = m_TileActions.Count - 1; i >= 0; i--)
        {
            if (m_TileActions[i] != null)
            {
                m_TileActions[i].TryFinish();
                if (m_TileActions[i].IsFinished)
                {
                    m_TileActions.RemoveAt(i);
                }
            }
        }
    }
    
    private void FixedUpdateCarActions()
    {
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            m_LevelMgr.CurrentLevel.Cars[i].HandleFixedUpdate();
        }
    }
    
    private void UpdateCarActions()
    {
        if (m_LevelMgr.CurrentLevel != null)
        {
            for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
            {
                m_LevelMgr.CurrentLevel.Cars[i].HandleUpdate();
            }
        }
    }
    
    private void FixedUpdateTileActions()
    {
        for (int i = 0; i < m_TileActions.Count; i++)
        {
            m_TileActions[i].FixedUpdate();
        }
    }
    
    private void UpdateTileActions()
    {
        for (int i = 0; i < m_TileActions.Count; i++)
        {
            m_TileActions[i].Update();
        }
    }

    private void CheckCrashConditions()
    {
        // Records each moving car's position for the distance test below; permanently stopped cars
        // keep their last recorded position.
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            if (m_LevelMgr.CurrentLevel.Cars[i].IsPermanentlyStopped == false)
            {
                m_LevelMgr.CurrentLevel.Cars[i].UpdateLastActionPosition();
            }
        }

        // The docking pass is repeated once per car, so with n cars CheckDocking can run up to n×n
        // times; cars that became docked are skipped on later passes.
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            for (int j = 0; j < m_LevelMgr.CurrentLevel.Cars.Count; j++)
            {
                Car c = m_LevelMgr.CurrentLevel.Cars[j];
                if (c.IsDocked == false)
                {
                    c.CheckDocking();
                }
            }
        }

        // Maps each car that can move on to the tile it will enter next.
        Dictionary<Car, ARailTile> logicDict = new Dictionary<Car, ARailTile>();

        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            Car car = m_LevelMgr.CurrentLevel.Cars[i];

            if (car.IsDocked == false && car != null && car.IsPermanentlyStopped == false)
            {
                ARailTile nextTile = car.GetNextTile();
                
                // A car with no next tile, or whose next tile is the one it is on, crashes alone
                // unless it is leaving the level; only cars with a real next tile enter the map.
                if (nextTile != null && nextTile != car.CurrentTile)
                {
                    logicDict.Add(car, nextTile);
                }
                else
                {
                    if (!car.IsLeavingLevel)
                    {
                        car.HandleCrash();
                    }
                }
            }
        }

        // Targets are assigned only after every next tile was computed, so no GetNextTile call
        // above sees a target set in this pass.
        foreach (var key in logicDict.Keys)
        {
            if (key != null && key.IsPermanentlyStopped == false && logicDict.ContainsKey(key) == true)
            {
                var tile = logicDict[key];
                if (tile != null)
                {
                    key.TargetTile = tile;
                }
            }
        }

        // Each unordered pair (j, k) with j < k is tested, and the whole pair scan is repeated
        // once per car.
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            for (int j = 0; j < m_LevelMgr.CurrentLevel.Cars.Count; j++)
            {
                var car1 = m_LevelMgr.CurrentLevel.Cars[j];
                var tunnel1 = car1.TargetTile as TunnelTile;

                for (int k = j + 1; k < m_LevelMgr.CurrentLevel.Cars.Count; k++)
                {
                    var car2 = m_LevelMgr.CurrentLevel.Cars[k];
                    var tunnel2 = car2.TargetTile as TunnelTile;
                    
                    if (car1 != null && car2 != null && car1.CurrentTile != null && car2.CurrentTile != null)
                    {
                        // A pair is a candidate when their current tiles connect, they target the
                        // same tile, or car1 targets a tunnel paired with car2's target tunnel.
                        if (car1.CurrentTile.HasConnection(car2.CurrentTile) || 
                            (car1.TargetTile != null && car2.TargetTile != null && car1.TargetTile == car2.TargetTile) ||
                            (tunnel1 && tunnel1.Pair == tunnel2))
                        {
                            // Pairs on unconnected tiles always go on; pairs on connected tiles go
                            // on only if one car targets the other's current tile. Each grouped
                            // term reduces to: that car has a target and it equals the other car's
                            // current tile.
                            if (!car1.CurrentTile.HasConnection(car2.CurrentTile) ||
                                ((!car1.TargetTile || car1.TargetTile == car2.CurrentTile) && (car1.TargetTile)) ||
                                ((!car2.TargetTile || car2.TargetTile == car1.CurrentTile) && (car2.TargetTile)))
                            {
                                float dotProd = 0f;
                                float distance = 0f;

                                // Cars entering the two ends of a tunnel pair without targeting
                                // each other's tile get dot -1 at distance 2, which passes neither
                                // distance test below, so such a pair does not crash in this step.
                                if (tunnel1 && tunnel1.Pair == tunnel2 && car1.TargetTile != car2.CurrentTile &&
                                    car2.TargetTile != car1.CurrentTile)
                                {
                                    dotProd = -1f;
                                    distance = 2f;
                                } 
                                else
                                {
                                    // Directions (1,0) and (-1,0) give -1 (head-on); a
                                    // perpendicular pair (0) counts as head-on when both target
                                    // the same tile and as same-direction otherwise.
                                    dotProd = Vector2.Dot(
                                        new Vector2(car1.LogicDirection.x, car1.LogicDirection.y),
                                        new Vector2(car2.LogicDirection.x, car2.LogicDirection.y));
                                    if (car1.TargetTile == car2.TargetTile && dotProd == 0f)
                                    {
                                        dotProd = -1f;
                                    }
                                    else if (dotProd == 0)
                                    {
                                        dotProd = 1f;
                                    }

                                    Vector2 car1Position = car1.LastActionPosition;
                                    Vector2 car2Position = car2.LastActionPosition;
                                    // Manhattan distance between the positions recorded at the
                                    // start of this pass; cars at (0,0) and (1,0) are 1 apart.
                                    distance = Mathf.Abs(car1Position.x - car2Position.x)
                                               + Mathf.Abs(car1Position.y - car2Position.y);
                                }

                                // Closer than 1 always crashes both cars; exactly 1 apart crashes
                                // them only when head-on, neither docked and not both stationed.
                                // Example: cars at (0,0) and (1,0) facing each other, neither
                                // docked, crash.
                                if (distance < 1f ||
                                    (distance <= 1f && dotProd == -1f && !car1.IsDocked && !car2.IsDocked 
                                    && (!car1.IsStationed || !car2.IsStationed)))
                                {
                                    //make crash action
                                    car1.HandleCrash(true, car2);
                                    car2.HandleCrash(true, car1);
                                }

                                // Same-direction cars within 1 crash only when one already
                                // crashed, one waits off a station, or exactly one is docked, and
                                // not when a waiting car sits next to a stationed one.
                                if (distance <= 1f && dotProd == 1f)
                                {
                                    if (car1.IsCrashed || car2.IsCrashed
                                                       || (car1.IsWaiting && !car1.IsStationed)
                                                       || (car2.IsWaiting && !car2.IsStationed)
                                                       || (car1.IsDocked && !car2.IsDocked)
                                                       || (!car1.IsDocked && car2.IsDocked))
                                    {
                                        if (!IsNeighbourStationed(car1,car2)) 
                                        {
                                            //make crash action
                                            car1.HandleCrash(true, car2);
                                            car2.HandleCrash(true, car1);                                            
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when one car waits while the other is stationed or about to be, which spares a
    /// same-direction pair from crashing.
    /// </summary>
    private bool IsNeighbourStationed(Car carA, Car carB)
    {
        return (carA.IsWaiting && (carB.IsStationed || carB.WillBeStationed())) ||
               (carB.IsWaiting && (carA.IsStationed || carA.WillBeStationed()));
    }

    public void GetNewActions(bool finishAnimation)
    {
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            m_LevelMgr.CurrentLevel.Cars[i].UpdateCurrentAction(finishAnimation);
        }
    }
    
    private bool CheckLevelFinish()
    {
        bool allDocked = true;
        bool hasCrashed = false;
        bool noConnectableCars = false;
        Level level = m_LevelMgr.CurrentLevel;

        for (int i = 0; i < level.Cars.Count; i++ )
        {
            Car car = level.Cars[i];
            // A connectable car that can still move, is stationed, runs a non-waiting action or is
            // about to ride keeps play going, so the method returns false before any state
            // changes.
            if (car != null && car.IsConnectable) 
            {
                if (car.CanMove || car.IsStationed || (car.CurrentAction != null && !car.IsWaiting) || (car.WillRide())) 
                {
                    return false;
                }
                
                if (car.IsDocked == false)
                {
                    allDocked = false;
                }

                if (car.IsCrashed)
                {
                    hasCrashed = true;
                }
            } 
            else if (car != null && car.Data.CarID < 0 && car.IsDocked && car.IsCrashed)
            {
                noConnectableCars = true;
                hasCrashed = true;
                break;
            }
        }

        // A non-connectable car that can still move delays the finish: indefinitely while a
        // connectable car is undocked, otherwise the counter drops by one per call and the level
        // ends on the call that brings it to 0. With WAIT_TICK_COUNT 8, checks 1 to 7 return false
        // and check 8 finishes.
        if (!noConnectableCars)
        {
            for (int i = 0; i < level.Cars.Count; i++)
            {
                Car car = level.Cars[i];
                if (!car.IsConnectable && car.CanMove)
                {
                    if (!allDocked)
                    {
                        return false;
                    }
                    
                    m_WaitTickCounter--;
                    if (m_WaitTickCounter > 0)
                    {
                        return false;
                    }
                }
            }
        }

        // Any station that is not empty makes the result unsolved, and its canvas is refreshed
        // with stop set to false.
        bool allStationsClear = true;
        // Rows are y and columns x, so GetTile is called as (x, y).
        for (int i = 0; i < level.YSize; i++)
        {
            for (int j = 0; j < level.XSize; j++)
            {
                StationTile station = level.GetTile(j, i) as StationTile;
                if (station != null && station.IsEmpty() == false)
                {
                    allStationsClear = false;
                    if (station.StationCanvas != null)
                    {
                        station.StationCanvas.UpdateCanvasStatus(status: false);
                    }
                }
            }
        }

        // The wait counter is rewound and TickCount cleared only on a finish, ready for the next
        // level.
        m_WaitTickCounter = WAIT_TICK_COUNT;
        OnLevelFinished.Invoke(allDocked && allStationsClear && !hasCrashed);
        TickCount = 0;
        return true;
    }

    public void ResetTileActions()
    {
        m_TileActions.Clear();
    }
}
