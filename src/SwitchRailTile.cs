/*
 * A triple rail tile whose visible switch lever rotates between a left and a right Euler pose to
 * match TripleLeftTurn. Each car pass plays sound and vibration and queues a toggle animation from
 * the current pose to the opposite one. SetTripleLeftTurn stores the new value through the base,
 * then either queues that animation or snaps the lever directly. Its plate and lever colors come
 * from the palette's switch rail color.
 */
using LanreTec;


using UnityEngine;

public class SwitchRailTile : ARailTile {
  [SerializeField]
  private Transform m_Switch;

  [SerializeField]
  private Vector3 m_LeftRotation = new Vector3(-160, -90, 90);

  [SerializeField]
  private Vector3 m_RightRotation = new Vector3(-20, -90, 90);

  [SerializeField]
  private AnimationCurve m_SwitchAnimationCurve;

  [SerializeField]
  private MeshRenderer m_SwitchRenderer;

  [SerializeField]
  private MeshRenderer m_PressurePlateRenderer;

  protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null) {
    base.HandleInitialization(palette, tileList);

    SetInitialState();
    SetSwitchRotation(TripleLeftTurn);
  }

  public override void HandleSpecialActions() {
    base.HandleSpecialActions();

    AppManager.Instance.Audio.PlaySwitchRailPassSFX();

    // Animates from the current pose to the opposite one; the last argument is true here and false
    // in SetTripleLeftTurn.
    if (TripleLeftTurn) {
      ActionManager.QueueTileAction(new SwitchRailToggleAction(this, m_Switch, m_LeftRotation, m_RightRotation, m_SwitchAnimationCurve, true));
    } else {
      ActionManager.QueueTileAction(new SwitchRailToggleAction(this, m_Switch, m_RightRotation, m_LeftRotation, m_SwitchAnimationCurve, true));
    }

    AppManager.Instance.Vibrations.SwitchRailVibration();
  }

  public override void UpdatePairings(WorldPalette palette) {    
    // Reading .material gives each renderer its own material instance, so recoloring affects only
    // this tile.
    Material matPressurePlate = m_PressurePlateRenderer.material;
    Material matSwitch = m_SwitchRenderer.material;

    matPressurePlate.SetColor("_Color", palette.SwitchRailColor);
    matSwitch.SetColor("_RChannel", palette.SwitchRailColor);

    m_PressurePlateRenderer.material = matPressurePlate;
    m_SwitchRenderer.material = matSwitch;
  }

  public override void SetInitialState() {
    base.SetInitialState();
  }

  public override void SetTripleLeftTurn(bool set, bool setInitialValue, bool animate) {
    // Always passes false for the initial-value and animate flags, so the base never animates and
    // this override does it instead. After the base call, TripleLeftTurn already holds the new
    // value, so a left turn animates from the right pose to the left pose.
    base.SetTripleLeftTurn(set, false, false);

    if (animate) {
      if (TripleLeftTurn) {
        ActionManager.QueueTileAction(new SwitchRailToggleAction(this, m_Switch, m_RightRotation, m_LeftRotation, m_SwitchAnimationCurve, false));
      } else {
        ActionManager.QueueTileAction(new SwitchRailToggleAction(this, m_Switch, m_LeftRotation, m_RightRotation, m_SwitchAnimationCurve, false));
      }
    } else {
      SetSwitchRotation(TripleLeftTurn);
    }
  }

  private void SetSwitchRotation(bool tripleLeftTurn) {
    if (tripleLeftTurn) {
      m_Switch.localEulerAngles = m_LeftRotation;
    } else {
      m_Switch.localEulerAngles = m_RightRotation;
    }
  }
}
