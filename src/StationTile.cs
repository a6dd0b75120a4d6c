/*
 * A rail tile that serves as a station for one car ID and one locomotive ID, both read from
 * Data.Values: index 0 is the ID, 1 the passenger count and 2 the locomotive ID. SetInitialState
 * parses those values and picks the passenger set, platform model and sign label for the
 * locomotive, then resets counters and visuals. Initialization afterwards shows passengers and
 * assigns material copies from TileList. HandleCarAction turns a matching car's arrival into a
 * stop, its exit into a wait while passengers remain and into a start once they are gone; all
 * other cars get plain move actions.
 */
using LanreTec;

using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;

public class StationTile : ARailTile {
  public int ID { get; private set; }
  private int m_LocomotiveID;
  /// <summary>
  /// Set when a matching car enters with passengers left, cleared on departure or reset, so the
  /// arrival sound plays once per visit.
  /// </summary>
  private bool m_IsVisited;

  private int m_InitialPassengerCount;
  private int m_PassengerCount;

  [SerializeField] private List<Transform> m_PostPassengersList = new List<Transform>();
  [SerializeField] private List<Transform> m_DefaultPassengersList = new List<Transform>();
  /// <summary>
  /// Points at one of the two serialized lists, chosen by locomotive ID in UpdateIDs.
  /// </summary>
  [SerializeField] private List<Transform> m_CurrentPassengersList = new List<Transform>();

  [SerializeField] private GameObject m_PlatformModelVersion_LOC_ID0;
  [SerializeField] private GameObject m_PlatformModelVersion_LOC_ID1;
  [SerializeField] private List<MeshRenderer> m_StationMeshRenderers;
  [SerializeField] private List<Renderer> m_PassengerMeshRenderers;
  [SerializeField] private Vector3 m_PassengerEulerAngles;

  public StationCanvas StationCanvas;
  public StationAnimationData AnimationData;

  [Space]
  [SerializeField] private Transform m_SignContents;
  [SerializeField] private Transform[] m_SignParents = new Transform[4];
  [SerializeField] private TMP_Text m_SignIDLabel_L0;
  [SerializeField] private TMP_Text m_SignIDLabel_L1;
  [SerializeField] private Animator m_FailVFX;

  /// <summary>
  /// Animator bool set by PlayFailVFX and cleared in SetInitialState.
  /// </summary>
  private const string FAIL_VFX_PARAM = "IsStopped";

  public int LocomotiveID {
    get {
      return m_LocomotiveID;
    }
  }

  public int InitialPassengerCount {
    get {
      return m_InitialPassengerCount;
    }
  }

  public int PassengerCount {
    get {
      return m_PassengerCount;
    }
  }

  public List<Transform> PassengersList {
    get {
      return m_CurrentPassengersList;
    }
  }

  protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null) {
    base.HandleInitialization(palette, tileList);

    // SetInitialState must run before the two calls below, since they read the passenger count,
    // passenger list and locomotive ID it sets.
    SetInitialState();
    EnablePassengers();
    SetMaterialsData(tileList);
  }

  /// <summary>
  /// Locomotive 0 gets MatPlatformCopy and any other ID gets MatPlatform2Copy, while passengers get
  /// MatPassengerCopy. A null list leaves materials untouched. The copies exist only after
  /// TileList.CopyMaterials has run.
  /// </summary>
  private void SetMaterialsData(TileList tileList) {
    if (tileList != null) {
      for(int i = 0; i < m_StationMeshRenderers.Count; i++) {
        if(m_LocomotiveID == 0) {
          m_StationMeshRenderers[i].material = tileList.MatPlatformCopy;
        } else {
          m_StationMeshRenderers[i].material = tileList.MatPlatform2Copy;
        }
      }

      for(int i = 0; i < m_PassengerMeshRenderers.Count; i++) {
        m_PassengerMeshRenderers[i].material = tileList.MatPassengerCopy;
      }
    }
  }

  protected override void HandleUninitialization(bool playerTile = false) {
    base.HandleUninitialization();
  }

  /// <summary>
  /// Traces: an exiting matching car with passengers left gets a wait with vibration. An exiting
  /// matching car with none left on a visited station clears the flag and starts with a departure
  /// sound. Any other exit is a plain exit move. An entering matching car with passengers stops,
  /// with the arrival sound only on the first entry; other entries fall through to a plain enter
  /// move.
  /// </summary>
  public override AAction HandleCarAction(Car car, bool exiting) {
    if (exiting) {
      if (IsWaiting(car)) {
        AppManager.Instance.Vibrations.StationVibration();
        return new StationWaitAction(car, this);
      } else {
        if (car.Data.CarID == ID && car.Data.LocomotiveID == LocomotiveID && m_IsVisited) {
          m_IsVisited = false;
          AppManager.Instance.Audio.PlayStationDeparture();
          return new StationStartAction(car, this);

        } else {
          return new CarMoveExitAction(car, this);
        }
      }
    } else {
      if (car.Data.CarID == ID && car.Data.LocomotiveID == LocomotiveID && m_PassengerCount > 0) {
        if (!m_IsVisited) {
          AppManager.Instance.Audio.PlayStationArrival();
        }
        m_IsVisited = true;
        return new StationStopAction(car, this);
      }
    }

    return new CarMoveEnterAction(car, this);
  }

  public override void HandleSpecialActions() {
    base.HandleSpecialActions();
  }

  /// <summary>
  /// Fewer than three values reset the locomotive ID to 0. Locomotive IDs other than 0 or 1 keep
  /// the previous passenger list, and UpdatePlatformModel leaves the models as they were.
  /// </summary>
  public void UpdateIDs() {
    if (Data.Values.Length > 0) {
      ID = Data.Values[0];
    }

    if (Data.Values.Length > 2) {
      m_LocomotiveID = Data.Values[2];
    } else if (Data.Values.Length <= 2) {
      m_LocomotiveID = 0;
    }

    if (m_LocomotiveID == 0) {
      m_CurrentPassengersList = m_DefaultPassengersList;
    }else if (m_LocomotiveID == 1) {
      m_CurrentPassengersList = m_PostPassengersList;
    }

    UpdatePlatformModel(m_LocomotiveID);
  }

  /// <summary>
  /// Only IDs 0 and 1 switch models; any other value changes neither.
  /// </summary>
  public void UpdatePlatformModel(int id) {
    if (id == 0) {
      m_PlatformModelVersion_LOC_ID0.SetActive(true);
      m_PlatformModelVersion_LOC_ID1.SetActive(false);
      return;
    } else if (id == 1) {
      m_PlatformModelVersion_LOC_ID0.SetActive(false);
      m_PlatformModelVersion_LOC_ID1.SetActive(true);
      return;
    }
  }

  /// <summary>
  /// A zero count becomes 1, so every station has at least one passenger, e.g. Values [2,0,1] gives
  /// 1.
  /// </summary>
  public void UpdatePassengerCount() {
    if (Data.Values.Length > 1) {
      m_InitialPassengerCount = Data.Values[1];
    }

    if (m_InitialPassengerCount == 0) {
      m_InitialPassengerCount = 1;
    }
    m_PassengerCount = m_InitialPassengerCount;
  }

  public void UpdateStationIDLabel() {
    if (LocomotiveID == 0)
    {
      m_SignIDLabel_L0.text = (ID + 1).ToString();
    }
    else if (ID == 0) {
      m_SignIDLabel_L1.text = "I";
    } else if (ID == 1) {
      m_SignIDLabel_L1.text = "II";
    } else if (ID == 2) {
      m_SignIDLabel_L1.text = "III";
    }
  }

  public override void SetInitialState() {
    m_IsVisited = false;

    if (Data.Values != null) {
      if (Data.Values.Length != 0) {
        UpdateIDs();
        UpdateStationIDLabel();
        if (Data.Values.Length > 1) {
          UpdatePassengerCount();
        }
      }
    }
    
    // Repeats the zero-to-one rule for stations whose Values hold no passenger entry.
    if(m_InitialPassengerCount == 0) {
      m_InitialPassengerCount = 1;
    }
    m_PassengerCount = m_InitialPassengerCount;

    // Unity object truthiness skips this when the canvas is unassigned or destroyed.
    if (this.StationCanvas) {
      this.StationCanvas.UpdateCanvasStatus(true);
      this.StationCanvas.LoadingIndicator.fillAmount = 1f;
      this.StationCanvas.StartingIndicator.fillAmount = 1f;
      this.StationCanvas.StoppingIndicator.fillAmount = 1f;
    }

    if (m_CurrentPassengersList != null) {
      for (int i = 0; i < m_CurrentPassengersList.Count; i++) {
        m_CurrentPassengersList[i].localScale = Vector3.one;
        m_CurrentPassengersList[i].rotation = Quaternion.Euler(m_PassengerEulerAngles);
      }
    }

    Transform parent = transform;
    // Rotations 0 to 3 pick a sign parent; out-of-range values keep the sign under the tile
    // itself.
    if (Data.Rotation < m_SignParents.Length && Data.Rotation >= 0) {
      parent = m_SignParents[Data.Rotation];
    }
    m_SignContents.parent = parent;
    m_SignContents.Reset();
  
    m_FailVFX.SetBool(FAIL_VFX_PARAM, false);
  }

  public bool IsWaiting(Car car) {
    return car.Data.CarID == ID && car.Data.LocomotiveID == LocomotiveID && m_PassengerCount > 0;
  }

  public void DecrementPassengerCount() {
    // Stops at zero, so extra calls never make the count negative.
    if (m_PassengerCount > 0) {
      m_PassengerCount--;
    }
  }

  public bool IsEmpty() {
    return m_PassengerCount <= 0;
  }

  /// <summary>
  /// Hides all passengers, then shows the first min(count, slots), e.g. a count of 5 with 3 slots
  /// shows 3.
  /// </summary>
  public void EnablePassengers() {
    for (int i = 0; i < m_CurrentPassengersList.Count; i++) {
      m_CurrentPassengersList[i].gameObject.SetActive(false);
    }

    for(int i = 0; i < Mathf.Min(m_PassengerCount, m_CurrentPassengersList.Count); i++) {
      m_CurrentPassengersList[i].gameObject.SetActive(true);
      m_CurrentPassengersList[i].localScale = Vector3.one;
    }
  }

  /// <summary>
  /// Turns the effect to face along the main camera's forward axis before starting it.
  /// </summary>
  public void PlayFailVFX() {
    Vector3 direction =
      AppManager.Instance.Game.CameraMgr.MainCamera.transform.forward;
    m_FailVFX.transform.forward = direction;
    m_FailVFX.SetBool(FAIL_VFX_PARAM, true);
  }

  public void ResetPassengerScale() {
    StartCoroutine(ResetPassengerScaleCoroutine());
  }

  /// <summary>
  /// Animates only the first passenger. If its scale is near zero, it waits one frame first. A
  /// scale x of 0.5 or less targets 0, otherwise 1, and the duration is 0.64 times the distance,
  /// e.g. x = 0.75 targets 1 over 0.16 seconds. Each fixed step advances by fixedDeltaTime, and the
  /// final scale is set exactly after the loop.
  /// </summary>
  private IEnumerator ResetPassengerScaleCoroutine() {
    Transform passenger = PassengersList[0];

    if (passenger.localScale.x < Mathf.Epsilon) {
      yield return null;
    }

    float targetScaleMagnitude = passenger.localScale.x - 0.5f <= 0 ? 0 : 1f;
    float timer = 0f;
    float time = 0.64f * Mathf.Abs(targetScaleMagnitude - passenger.localScale.x);

    Vector3 startScale = passenger.localScale;
    Vector3 finalScale = new Vector3(targetScaleMagnitude, targetScaleMagnitude, targetScaleMagnitude);

    while (timer < time) {
      var normalizedValue = timer / time;
      passenger.localScale = Vector3.Lerp(startScale, finalScale, normalizedValue);

      timer += Time.fixedDeltaTime;
      yield return new WaitForFixedUpdate();
    }

    passenger.localScale = finalScale;
  }

}
