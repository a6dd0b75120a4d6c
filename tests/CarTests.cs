// Car rules run through the game's own ActionManager on small levels built by the real
// LevelBuilder (LevelManager.LoadLevel): crashes, docking order, the X car, waiting at
// a closed semaphore and stopping at a station.
using System;
using System.Collections.Generic;
using LanreTec;
using UnityEngine;
using Xunit;
using static TestApp;

[Collection("Host")]
public class CarTests
{
    /// <summary>
    /// Caps the loop in Run at this many passes, so a level that never reports its end fails the
    /// "the level never finished" assertion instead of hanging the test.
    /// </summary>
    const int MaxFixedUpdates = 20000;

    // ----------------------------------------------------------------------
    static Level LoadLevel(string structure, params CarData[] cars)
    {
        // Boots on a fresh save without running frames, then runs up to 1200 frames until the game
        // and its first level exist; the level built here replaces that one, so it must be present
        // before it is unloaded below.
        Boot(NewSaveDir(), frames: 0);
        RunUntil(() => ASISingleton<AppManager>.Instance.Game && ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel != null, 1200);

        GameManager game = ASISingleton<AppManager>.Instance.Game;
        game.RunningTest = true;

        LevelData data = ScriptableObject.CreateInstance<LevelData>();
        // A new GUID in the name keeps each test's LevelData name distinct.
        data.name = "CarTest_" + Guid.NewGuid().ToString("N");
        data.LevelStructure = structure;
        data.Cars = new List<CarData>(cars);

        // The current level is unloaded before the test level is loaded, and the returned Level is
        // whatever LevelManager holds as current afterwards.
        game.LevelMgr.UnloadLevel(false);
        game.LevelMgr.LoadLevel(data, false);
        return game.LevelMgr.CurrentLevel;
    }

    /// <summary>
    /// The locomotive defaults to 0; the head-on test gives rotation 2 to the car at x 3 that meets
    /// the car at x 0 with rotation 0.
    /// </summary>
    static CarData NewCar(int id, int x, int y, int rotation, int locomotive = 0)
    {
        return new CarData { CarID = id, LocomotiveID = locomotive, InitialPosition = new Vector2Int(x, y), InitialRotation = rotation };
    }

    /// <summary>
    /// Drives the ActionManager as the execute state does until it reports the level's end.
    /// </summary>
    static bool Run(Action<int> eachFixedUpdate = null)
    {
        ActionManager am = ASISingleton<AppManager>.Instance.Game.ActionManager;
        // Null until OnLevelFinished fires, then holds its won flag; the loop stops as soon as it
        // has a value.
        bool? result = null;
        AEventBinder binder = new AEventBinder();
        binder.Bind<bool>(am.OnLevelFinished, won => result = won);
        // The handler is bound before the reset, so no finish event is missed.
        am.ResetActionManager();

        // Each pass makes one fixed update and then one update, both with false arguments; the
        // callback then sees the cars' state after both and gets the pass index, 0 for the first.
        for (int i = 0; i < MaxFixedUpdates && result == null; i++)
        {
            am.HandleFixedUpdate(false, false);
            am.HandleUpdate(false);
            eachFixedUpdate?.Invoke(i);
        }

        // Unbinding keeps this level's handler from writing into a result that is no longer read
        // once later tests run.
        binder.Unbind();
        Assert.True(result.HasValue, "the level never finished");
        Assert.Equal(0, Host.ExceptionCount);
        return result.Value;
    }

    // ----------------------------------------------------------------------
    [Fact]
    public void CarWithNoTrackAheadCrashesAtTheStart()
    {
        Level level = LoadLevel("R$,,;E!$,,;L$,,,0;", NewCar(0, 0, 0, 0));
        Car car = level.Cars[0];
        List<Type> actions = new List<Type>();

        // Records each distinct action type the car runs, in the order first seen; the crash at
        // the start is expected to be the only one.
        Assert.False(Run(i => { if (car.CurrentAction != null && !actions.Contains(car.CurrentAction.GetType())) actions.Add(car.CurrentAction.GetType()); }));
        Assert.True(car.IsCrashed);
        Assert.Equal(new List<Type> { typeof(CarStartCrashAction) }, actions);
    }

    [Fact]
    public void TwoCarsMeetingHeadOnBothCrash()
    {
        Level level = LoadLevel("R$,,;R$,,;R$,,;R$,,;", NewCar(0, 0, 0, 0), NewCar(1, 3, 0, 2));
        Car a = level.Cars[0];
        Car b = level.Cars[1];
        bool frontal = false;

        // With |= the flag stays true once both cars are in a bump crash on the same pass, even
        // after their actions change.
        Assert.False(Run(i => frontal |= a.CurrentAction is CarBumpCrashAction && b.CurrentAction is CarBumpCrashAction));
        Assert.True(a.IsCrashed && b.IsCrashed);
        Assert.True(frontal);
        // The cars start at x 0 and x 3 and end their last actions exactly one unit apart.
        Assert.Equal(1f, (a.LastActionPosition - b.LastActionPosition).magnitude);
    }

    [Fact]
    public void CarsDockInNumberOrderAndTheLevelIsWon()
    {
        // Car 0 leads, car 1 follows one tile behind: both connect in the same tick.
        Level level = LoadLevel("R$,,;R$,,;R$,,;L$,,,0;", NewCar(1, 0, 0, 0), NewCar(0, 1, 0, 0));

        Assert.True(Run());
        Assert.True(level.Cars[0].IsDocked && level.Cars[1].IsDocked);
        Assert.False(level.Cars[0].WrongOrder || level.Cars[1].WrongOrder);
        LocomotiveTile locomotive = (LocomotiveTile)level.GetTile(3, 0);
        // Car 1 starts at x 0 and car 0 at x 1, yet the locomotive's CarList holds id 0 and then
        // id 1.
        Assert.Equal(new[] { 0, 1 }, locomotive.CarList.ConvertAll(c => c.Data.CarID).ToArray());
    }

    [Fact]
    public void CarsInTheWrongOrderDoNotDockAndCrash()
    {
        // Here car 1 starts at x 1, ahead of car 0, so it reaches the locomotive first and is the
        // one marked WrongOrder.
        Level level = LoadLevel("R$,,;R$,,;R$,,;L$,,,0;", NewCar(0, 0, 0, 0), NewCar(1, 1, 0, 0));
        Car first = level.Cars[1];

        Assert.False(Run());
        Assert.True(first.WrongOrder);
        Assert.False(first.IsDocked);
        Assert.True(first.IsCrashed && level.Cars[0].IsCrashed);
    }

    [Fact]
    public void CarAtTheWrongLocomotiveCrashes()
    {
        Level level = LoadLevel("R$,,;R$,,;L$,,,0;", NewCar(0, 0, 0, 0, locomotive: 1));
        Car car = level.Cars[0];

        Assert.False(Run());
        Assert.True(car.IsCrashed);
        Assert.False(car.IsDocked);
        Assert.Empty(((LocomotiveTile)level.GetTile(2, 0)).CarList);
    }

    [Fact]
    public void XCarConnectingBehindTheTrainFailsTheLevel()
    {
        // CarID -1 makes the car not connectable, which is checked before the run.
        Level level = LoadLevel("R$,,;R$,,;R$,,;L$,,,0;", NewCar(-1, 0, 0, 0), NewCar(0, 1, 0, 0));
        Car car = level.Cars[0];
        Assert.False(car.IsConnectable);

        Assert.False(Run());
        Assert.True(level.Cars[1].IsDocked && !level.Cars[1].IsCrashed);
        Assert.True(car.IsDocked && car.IsCrashed);
    }

    [Fact]
    public void CarWaitsAtAClosedBarrier()
    {
        Level level = LoadLevel("R$,,;R$,,;B$,,;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));
        Car car = level.Cars[0];

        Assert.False(Run());
        Assert.True(car.IsWaiting);
        Assert.False(car.IsCrashed || car.IsDocked);
        // The car stays waiting at (1, 0), neither crashed nor docked, and the level ends lost.
        Assert.Equal(new Vector2(1, 0), car.LastActionPosition);
    }

    [Fact]
    public void PressurePlateOpensTheBarrierAhead()
    {
        // The plate (group 0) opens the closed barrier of the same group as the car passes it.
        Level level = LoadLevel("R$,,;P$,0,;R$,,;B$,0,;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));

        Assert.True(Run());
        Assert.True(level.Cars[0].IsDocked);
        Assert.True(((ABarrierTile)level.GetTile(3, 0)).IsOpen);
    }

    [Fact]
    public void CarWaitsAtAClosedSemaphore()
    {
        Level level = LoadLevel("R$,,;R$,,;S$,,;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));
        Car car = level.Cars[0];
        bool stopped = false;

        // Set if a stop move action is seen on any pass, because the car may have moved on to
        // waiting by the end.
        Assert.False(Run(i => stopped |= car.CurrentAction is CarStopMoveAction));
        Assert.True(stopped);
        Assert.True(car.IsWaiting);
        Assert.False(car.IsCrashed || car.IsDocked);
        Assert.Same(level.GetTile(1, 0), car.CurrentTile);
        Assert.Equal(new Vector2(1, 0), car.LastActionPosition);
    }

    [Fact]
    public void CarPassesThroughATunnelPair()
    {
        // The first tunnel opens to the left, its pair (same group) to the right, past a rock.
        Level level = LoadLevel("R$,,;T$,2,0;O,,,3;T$,0,0;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));
        Car car = level.Cars[0];

        Assert.True(Run());
        Assert.True(car.IsDocked);
        Assert.Same(level.GetTile(5, 0), car.CurrentTile);
    }

    [Fact]
    public void CarStopsAtItsStationThenDocks()
    {
        // Station for car 0 of locomotive 0 with two passengers.
        Level level = LoadLevel("R$,,;N$,,,0,2,0;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));
        Car car = level.Cars[0];
        StationTile station = (StationTile)level.GetTile(1, 0);
        int boardings = 0;
        AAction last = null;

        Assert.True(Run(i =>
        {
            // Comparing with the previous pass's action counts each StationWaitAction instance
            // once, however many passes it lasts; two are expected for two passengers.
            if (car.CurrentAction is StationWaitAction && car.CurrentAction != last)
            {
                boardings++;
            }
            last = car.CurrentAction;
        }));
        Assert.Equal(2, boardings);
        Assert.True(station.IsEmpty());
        Assert.True(car.IsDocked);
    }

    [Fact]
    public void StationLeftWithPassengersFailsTheLevel()
    {
        // The station waits for car 1, which never comes.
        Level level = LoadLevel("R$,,;N$,,,1,1,0;R$,,;L$,,,0;", NewCar(0, 0, 0, 0));

        // The car docks, but the station still holds passengers, and that alone loses the level.
        Assert.False(Run());
        Assert.True(level.Cars[0].IsDocked);
        Assert.False(((StationTile)level.GetTile(1, 0)).IsEmpty());
    }
}
