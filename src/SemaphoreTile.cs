/*
 * A barrier tile that lights a lamp toward arriving cars and opens itself when a car sits on a
 * neighbouring triple rail that is not heading into it. Whenever connections change, it rebuilds
 * its list of triple neighbours and subscribes HandleNeighbourVisited to every connected tile's
 * OnCarFullyEntered through one event binder. That binder is unbound before rebinding and on
 * uninitialization. The lamp state comes from scanning the current level's cars for any car about
 * to step onto this tile. Opening plays sound and vibration, and may grant an achievement when
 * fewer than two cars are waiting.
 */
using LanreTec;

using System.Collections.Generic;

using UnityEngine;

public class SemaphoreTile : ABarrierTile {
  public SemaphoreLamp SemaphoreLamp;
  /// <summary>
  /// Connected tiles whose rail variant is Triple; FindTripleConnections refills it after it is
  /// cleared on connection updates, and it is cleared again on uninitialization.
  /// </summary>
  private List<ARailTile> m_TripleConnections = new List<ARailTile>();

  /// <summary>
  /// Owns the OnCarFullyEntered subscriptions, so one Unbind drops them all before new ones are
  /// added.
  /// </summary>
  private readonly AEventBinder m_Binder = new AEventBinder();

  protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null) {
    base.HandleInitialization(palette, tileList);
    SemaphoreLamp.Initialize();
    SetInitialLampState();
  }

  protected override void HandleUninitialization(bool playerTile = false) {
    m_Binder.Unbind();
    m_TripleConnections.Clear();
    base.HandleUninitialization();
  }

  public override void SetInitialState() {
    base.SetInitialState();
    SetOpen(false);
    UpdateBarrierParent();
    SetInitialLampState();
  }

  /// <summary>
  /// The lamp is deactivated first, so without a level it stays off. A car counts as arriving when
  /// its position plus WorldDirection lies under 0.2 units from this tile, e.g. a car one unit away
  /// facing the tile lands on it. Each such car lights the lamp toward itself, and if none
  /// qualifies the lights turn gray.
  /// </summary>
  private void SetInitialLampState(Level level = null) {
    SemaphoreLamp.DeactivateLamp();

    if (level == null && AppManager.Instance.Game != null) {
      level = AppManager.Instance.Game.LevelMgr.CurrentLevel;
    }

    if (level != null) {
      List<Car> carList = level.Cars;
      bool lampLit = false;

      for (int i = 0; i < carList.Count; i++) {
        if (Vector3.Distance(carList[i].Transform.position + carList[i].WorldDirection, Transform.position) < .2f) {
          SemaphoreLamp.TurnLight(carList[i].Transform.position - Transform.position, false);
          lampLit = true;
        }
      }

      if (!lampLit) {
        SemaphoreLamp.TurnLightsGray();
      }
    }
  }

  public void SetLampState(Level level) {
    SetInitialLampState(level);
  }

  /// <summary>
  /// Called when any connected tile reports a car fully entered, and does nothing while open. A car
  /// on a triple neighbour whose next tile is not this one opens the barrier with zero tick delay
  /// and lights the lamp along the negated offset, pointing away from that car. Only when no such
  /// car exists do cars on connected tiles heading into this tile get a light toward them.
  /// </summary>
  private void HandleNeighbourVisited() {
    bool closedNeighbourFound = false;
    if(!IsOpen) {
      for (int i = 0; i < m_TripleConnections.Count; i++) {
        if (m_TripleConnections[i].CurrentCar 
          && m_TripleConnections[i].CurrentCar.GetNextTile() != this) {
          ChangeBarrierState(0);
          SemaphoreLamp.TurnLight(-(m_TripleConnections[i].CurrentCar.Transform.position - Transform.position), 
            true);
          closedNeighbourFound = true;
        }
      }

      if(closedNeighbourFound == false) {
        for (int i = 0; i < m_Connections.Count; i++) {
          if (m_Connections[i] != null && m_Connections[i].CurrentCar 
            && m_Connections[i].CurrentCar.GetNextTile() == this) {
            SemaphoreLamp.TurnLight(m_Connections[i].CurrentCar.Transform.position - Transform.position, false);
          }
        }
      }
    }
  }

  public override void ChangeBarrierState(int tickDelay) {
    AppManager.Instance.Audio.PlaySemaphoreOpen();
    AppManager.Instance.Vibrations.SemaphoreOpenVibration();

    // Checked before the base call because IsNoCarWaiting only counts cars while the barrier is
    // still closed.
    if (IsNoCarWaiting()) {
      AppManager.Instance.Platform.AchievementManager.SetSemaphoreEarlyAchievement();
    }
    base.ChangeBarrierState(tickDelay);
  }

  /// <summary>
  /// Collects cars on non-null connections only while closed; two or more means cars are waiting.
  /// When open, the list stays empty and the result is true.
  /// </summary>
  private bool IsNoCarWaiting() {
    List<Car> cars = new List<Car>();
    if (!IsOpen) {
      for (int i = 0; i < m_Connections.Count; i++) {
        if (m_Connections[i] != null && m_Connections[i].CurrentCar) {
          cars.Add(m_Connections[i].CurrentCar);
        }
      }
    }

    if(cars.Count >= 2) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// The order matters: old subscriptions go first, then the triple list and bindings are rebuilt,
  /// and only then are parenting and the lamp refreshed.
  /// </summary>
  protected override void HandleConnectionsUpdated() {
    m_Binder.Unbind();

    m_TripleConnections.Clear();
    FindTripleConnections();

    UpdateBarrierParent();
    SetInitialLampState();
  }

  private void FindTripleConnections() {
    for (int i = 0; i < m_Connections.Count; i++) {
      ARailTile tile = m_Connections[i];
      if (tile != null && tile.Data.RailVariant == ERailVariant.Triple) {
        m_TripleConnections.Add(tile);
      }
      // Every non-null connection is bound, not just triple ones, so the lamp also reacts to cars
      // entering plain neighbours.
      if (tile != null) {
        m_Binder.Bind(tile.OnCarFullyEntered, HandleNeighbourVisited);
      }
    }
  }

  public bool HasTripleNeighbour() {
    for (int i = 0; i < m_Connections.Count; i++) {
      ARailTile tile = m_Connections[i];
      if (tile != null && tile.Data.RailVariant == ERailVariant.Triple) {
        return true;
      } 
    }

    return false;
  }

  /// <summary>
  /// Both pairing overrides are empty, so this tile takes no palette colors through pairing.
  /// </summary>
  public override void UpdatePairings(WorldPalette palette) {}

  protected override void HandleUpdatePairings(Palette_ColorChannels c) {}
}
