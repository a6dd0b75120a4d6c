/*
 * Drives the gameplay camera: it switches between intro, game and outro Cinemachine virtual
 * cameras, places a pivot and picks zoom limits and a Bounds box for each level, and every frame
 * moves that pivot from pan input and resizes the orthographic lens from zoom input. SetLevelSize
 * must run before play, because Update reads the start position, zoom target, limits and bounds it
 * leaves behind. Drag sensitivity is a current/previous pair: Update lowers the current value as
 * the pivot leaves the box, and SetDefaultCameraDragSensitivity restores both per platform. The
 * rubber-band methods ease the pivot and zoom back inside the limits. ResetPivotPosition and
 * ReturnLastPosition start a curve-driven pan-and-zoom that Update plays last each frame, so it
 * overrides that frame's input.
 */
using LanreTec;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;
using Cinemachine;
using UnityEngine.Rendering.PostProcessing;

public class CameraManager : AModule
{
    /// <summary>
    /// Lerp rate for desktop zoom and for RubberBandZoom, multiplied by Time.deltaTime.
    /// </summary>
    private const float PC_ZOOM_SPEED = 25f;
    /// <summary>
    /// Turns a change in pinch distance in screen pixels into lens units: a 100 px spread shrinks
    /// the orthographic size by 0.5.
    /// </summary>
    private const float MOBILE_ZOOM_SPEED = 0.005f;

    [SerializeField]
    private AnimationCurve m_PCDragSensitivity = null;

    /// <summary>
    /// Gives the mobile rate only while playing on a platform whose IsEditorOrNotMobile is false.
    /// In edit mode, or on desktop, it gives the desktop lerp rate.
    /// </summary>
    private float m_ZoomSpeed
    {
        get
        {
            if (Application.isPlaying && !ASISingleton<AppManager>.Instance.Platform.IsEditorOrNotMobile)
                return MOBILE_ZOOM_SPEED;
            else
                return PC_ZOOM_SPEED;
        }
    }

    /// <summary>
    /// Replaced by SetMaxCameraSensitivity from the drag curve. It also caps the reduced
    /// sensitivity that Update computes outside the bounds.
    /// </summary>
    private float m_MaxDesktopCameraSensitivity = 0.02f;
    private float m_MaxMobileCameraSensitivity = 0.005f;

    public const float CAMERA_DEFAULT_ZOOM_OUT = 5f;
    public const float CAMERA_DEFAULT_ZOOM_IN = 2f;
    private const float OUTRO_CAMERA_ZOOM_EXTRA_VALUE = 0.2f;

    /// <summary>
    /// Serves as the divisor for the drag curve and for the out-of-bounds falloff, and as the
    /// zoom-out cap when no Game is present.
    /// </summary>
    private const float EDITOR_BOUNDARIES = 100f;

    /// <summary>
    /// A pinch resizes the lens only when both the previous and the current gap between the two
    /// touches exceed this many screen pixels.
    /// </summary>
    private const float ACCEPTABLE_DISTANCE = 300f;

    private const float GIZMO_BORDER_THICKNESS = 0.1f;

    [SerializeField]
    private Camera m_Camera;
    public Camera MainCamera => m_Camera;

    [SerializeField]
    private ShadowManager m_Shadows;
    public ShadowManager Shadows => m_Shadows;

    [SerializeField]
    private Transform m_ReduceMotionPivot;

    [SerializeField]
    private Transform m_Pivot;
    public Transform Pivot => m_Pivot;

    [SerializeField]
    private Transform m_RotatedPivot;

    [SerializeField]
    private Transform m_IntroPivotLeft;
    [SerializeField]
    private Transform m_IntroPivotRight;
    [SerializeField]
    private Transform m_IntroPivotBottom;
    [SerializeField]
    private Transform m_IntroPivotTop;

    [Space]
    [SerializeField]
    private CinemachineVirtualCamera m_IntroVCamera;

    [SerializeField]
    private CinemachineVirtualCamera m_GameVCamera;
    public CinemachineVirtualCamera GameVCamera => m_GameVCamera;

    [SerializeField]
    private CinemachineVirtualCamera m_OutroVCamera;

    [Space]
    [SerializeField]
    private PostProcessLayer m_PostProcessLayer = null;
    [SerializeField]
    private PostProcessVolume m_PostProcessVolume = null;

    private float m_StartOrthoSize;
    public float StartOrthoSize => m_StartOrthoSize;

    private Vector3 m_StartPos = Vector3.zero;

    [Space]
    [SerializeField]
    private FadeAnimation m_FadeAnimation = null;
    [SerializeField]
    private CloudAnimation m_CloudAnimation = null;

    /// <summary>
    /// Filled by SetBoundsValues and combined into m_Bounds.size. Left minus right gives the width,
    /// and up plus down gives the depth.
    /// </summary>
    private float m_HorizontalLeftBoundary;
    private float m_HorizontalRightBoundary;
    private float m_VerticalDownBoundary;
    private float m_VerticalUpBoundary;

    [Space]
    [SerializeField]
    private float m_CameraScaleSensitivity = 0.2f;

    [SerializeField]
    private float m_CameraDragSensitivity = 0.02f;

    /// <summary>
    /// Update applies this factor to pan deltas. It holds the last non-zero sensitivity while
    /// m_CameraDragSensitivity may fall to zero outside the bounds.
    /// </summary>
    [SerializeField]
    private float m_PreviousCameraDragSensitivity = 0.02f;

    [SerializeField]
    private float m_MinCameraSizeValue = 2f;
    public float MinCameraSizeValue => m_MinCameraSizeValue;

    [SerializeField]
    private float m_MaxCameraSizeValue = 7f;
    public float MaxCameraSizeValue => m_MaxCameraSizeValue;

    /// <summary>
    /// The orthographic size that desktop zoom lerps toward. SetBoundsValues also reads it, so
    /// SetDefaultZoom must set it before the boundaries are computed.
    /// </summary>
    [SerializeField]
    private float m_ZoomTarget = 0f;

    /// <summary>
    /// A flat box (y size 0) centred on the pivot at level setup. Pan positions are built with y 0
    /// so they can fall inside it, and RubberBandCamera pulls the pivot back to it.
    /// </summary>
    private Bounds m_Bounds;
    public Bounds Bounds => m_Bounds;

    private bool m_CanCameraDrag = true;

    private InputManager m_InputMgr;
    /// <summary>
    /// Binds input, sets the first desktop drag cap from the game camera's current size, and
    /// applies the quality preset. The input manager must be fetched before the release event is
    /// bound.
    /// </summary>
    protected override void HandleInitialization()
    {
        // The intro camera starts following the left pivot, and BindCameraPivots may change that
        // later.
        m_CloudAnimation.Initialize(initializeVisible: true);

        m_IntroVCamera.Follow = m_IntroPivotLeft;

        m_InputMgr = ASISingleton<AppManager>.Instance.Input;

        m_Binder.Bind(m_InputMgr.OnRightStickRelease, HandleRightStickRelease);

        SetMaxCameraSensitivity();

        if (ASISingleton<AppManager>.Instance.Platform.IsMobile && !Application.isEditor)
        {
            // On a real mobile device, damping is zeroed so the framing transposer tracks the
            // pivot without lag behind touch drags.
            CinemachineFramingTransposer fTrans = m_GameVCamera.GetCinemachineComponent<CinemachineFramingTransposer>();

            fTrans.m_XDamping = 0f;
            fTrans.m_YDamping = 0f;
            fTrans.m_ZDamping = 0f;
        }

        InitializeQuality();
    }

    #region Quality
    /// <summary>
    /// Low turns the shadow-map shader flag off, disables the post-process volume and destroys the
    /// layer. Medium uses FXAA and High uses SMAA. Any other value changes nothing.
    /// </summary>
    private void InitializeQuality()
    {
        EQuality quality = ASISingleton<AppManager>.Instance.Settings.Quality;
        switch (quality)
        {
            case EQuality.Low:
                Shader.SetGlobalFloat("_UseShadowmap", 0);
                m_PostProcessVolume.enabled = false;
                Destroy(m_PostProcessLayer);
                break;
            case EQuality.Medium:
                Shader.SetGlobalFloat("_UseShadowmap", 1);
                m_PostProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                break;
            case EQuality.High:
                Shader.SetGlobalFloat("_UseShadowmap", 1);
                m_PostProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                break;
            default:
                break;
        }
    }
    #endregion

    #region Drag
    public void EnableCameraDrag(bool enable = true)
    {
        m_CanCameraDrag = enable;
    }
    #endregion

    #region Initialization
    private void SetMaxCameraSensitivity()
    {
        // The curve is sampled at the current orthographic size and divided by 100. For example, a
        // curve value of 2 at size 5 gives a cap of 0.02.
        m_MaxDesktopCameraSensitivity = m_PCDragSensitivity.Evaluate(m_GameVCamera.m_Lens.OrthographicSize) / EDITOR_BOUNDARIES;
    }

    /// <summary>
    /// Records the current pivot and lens size as the start values, then builds the bounds. Without
    /// a Game instance, SetBoundaries falls back to the wide editor box.
    /// </summary>
    public void Editor_Initialize()
    {
        m_StartPos = m_Pivot.position;
        m_StartOrthoSize = m_GameVCamera.m_Lens.OrthographicSize;
        SetBoundaries();
        SetDefaultCameraDragSensitivity();
        if (m_Camera.transform.position == m_IntroVCamera.transform.position)
            SetGameVCamera();
    }
    protected override void HandleUninitialization()
    {

    }

    /// <summary>
    /// The zoom for both cameras comes from the current level in LevelMgr. SetZoomOutAndIn runs
    /// after SetBoundaries, so these bounds use the zoom limits that were set before this call.
    /// </summary>
    public void SetLevelSize(int x, int y)
    {
        // Centres the pivot on the grid, with rows laid along negative z. For example, x=10 and
        // y=6 give (5, 0, -2.5).
        Vector3 pivotPos = new Vector3(x / 2f, 0f, (-y / 2f) + 0.5f);
        m_StartPos = pivotPos;
        m_Pivot.position = pivotPos;
        SetDefaultZoom(m_GameVCamera);
        SetDefaultZoom(m_IntroVCamera);
        m_StartOrthoSize = m_GameVCamera.m_Lens.OrthographicSize;
        SetBoundaries();
        SetZoomOutAndIn();
        SetPivot();
    }

    /// <summary>
    /// Zoom comes before bounds because SetBoundsValues reads m_ZoomTarget set by SetDefaultZoom.
    /// SetPivot is not called here, so the level's camera offset is not applied to the pivot.
    /// </summary>
    public void SetLevelSize(Level level)
    {
        Vector3 pivotPos = new Vector3(level.XSize / 2f, 0f, (-level.YSize / 2f) + 0.5f);

        m_StartPos = pivotPos;
        m_Pivot.position = pivotPos;
        SetDefaultZoom(m_GameVCamera, level);
        SetDefaultZoom(m_IntroVCamera, level);
        SetBoundaries(level);
        m_StartOrthoSize = m_GameVCamera.m_Lens.OrthographicSize;
        SetBoundsValues(level);
        SetZoomOutAndIn(level);

        // A zero bound means the level left it unset. The cap then becomes the larger of 5 and the
        // game camera's size, so a size of 6.6 gives a cap of 6.6.
        if (level.Data.CameraData.CameraZoomOutBound != 0f)
            return;
        m_MaxCameraSizeValue = CAMERA_DEFAULT_ZOOM_OUT;
        if (m_GameVCamera.m_Lens.OrthographicSize > CAMERA_DEFAULT_ZOOM_OUT)
        {
            m_MaxCameraSizeValue = m_GameVCamera.m_Lens.OrthographicSize;
        }
    }

    /// <summary>
    /// Desktop and editor get the curve-derived cap, and devices get the fixed mobile value. Both
    /// halves of the pair are set equal. Nothing changes if AppManager or Platform is missing.
    /// </summary>
    private void SetDefaultCameraDragSensitivity()
    {
        if (ASISingleton<AppManager>.Instance)
        {
            if (ASISingleton<AppManager>.Instance.Platform)
            {
                if (!ASISingleton<AppManager>.Instance.Platform.IsMobile || Application.isEditor)
                    m_CameraDragSensitivity = m_MaxDesktopCameraSensitivity;
                else
                    m_CameraDragSensitivity = m_MaxMobileCameraSensitivity;

                m_PreviousCameraDragSensitivity = m_CameraDragSensitivity;
            }
        }
    }
    #endregion

    #region Save & Set Pivot
    /// <summary>
    /// Returns the pivot's offset from the level's start position, in the same form as
    /// CameraOffset.
    /// </summary>
    public Vector3 SavePivot()
    {
        return m_Pivot.position - m_StartPos;
    }

    /// <summary>
    /// Adds the current level's CameraOffset to wherever the pivot is now. It gives the right
    /// result only once after the pivot has been reset to the start, because each further call adds
    /// the offset again.
    /// </summary>
    public void SetPivot()
    {
        CameraData camData = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.Data.CameraData;

        if (camData.CameraOffset != Vector3.zero)
        {
            m_Pivot.position += camData.CameraOffset;
        }
    }
    #endregion

    #region Save & Set Zoom
    /// <summary>
    /// Returns the game camera's current orthographic size itself, not a difference from the start
    /// size.
    /// </summary>
    public float SaveZoomOffset()
    {
        return m_GameVCamera.m_Lens.OrthographicSize;
    }

    private void SetDefaultZoom(CinemachineVirtualCamera camera)
    {
        Level lvl = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel;
        SetDefaultZoom(camera, lvl);
    }

    private void SetZoomOutAndIn()
    {
        Level lvl = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel;
        SetZoomOutAndIn(lvl);
    }

    private void SetZoomOutAndIn(Level level)
    {
        CameraData camData = level.Data.CameraData;

        // The larger of the default 5 and the current size: 3.3 gives 5, and 6.6 gives 6.6.
        float zoomOutDefault = CAMERA_DEFAULT_ZOOM_OUT < m_GameVCamera.m_Lens.OrthographicSize ? m_GameVCamera.m_Lens.OrthographicSize : CAMERA_DEFAULT_ZOOM_OUT;

        // Level values of zero fall back to the defaults: 2 for zoom-in and zoomOutDefault for
        // zoom-out.
        m_MinCameraSizeValue = (camData.CameraZoomInBound != 0f) ? camData.CameraZoomInBound : CAMERA_DEFAULT_ZOOM_IN;
        m_MaxCameraSizeValue = (camData.CameraZoomOutBound != 0f) ? camData.CameraZoomOutBound : zoomOutDefault;
    }

    /// <summary>
    /// Called only from the reduced-motion outro path, which has no cloud transition.
    /// </summary>
    private void SetOutroZoom()
    {
        //Give some more airtime to kinda hide the border of the tile
        m_OutroVCamera.m_Lens.OrthographicSize = m_GameVCamera.m_Lens.OrthographicSize + OUTRO_CAMERA_ZOOM_EXTRA_VALUE;
    }
    #endregion

    private void SetBoundsValues()
    {
        Level level = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel;
        SetBoundsValues(level);
    }

    /// <summary>
    /// With a Game present, the box is built from the level and centred on the pivot. Otherwise a
    /// 200 by 200 editor box spanning x -50 to 150 and z -150 to 50 is used, with size 5 and a
    /// zoom-out cap of 100.
    /// </summary>
    private void SetBoundaries()
    {
        if (ASISingleton<AppManager>.Instance.Game)
        {
            UpdateBoundaries();
            m_Bounds.center = m_Pivot.position;
        }
        else //Editor is default
        {
            m_Bounds = new Bounds(new Vector3(50f, 0f, -50f), new Vector3(200f, 0f, 200f));
            m_GameVCamera.m_Lens.OrthographicSize = 5f;
            m_ZoomTarget = 5f;
            m_MaxCameraSizeValue = EDITOR_BOUNDARIES;
        }
    }

    /// <summary>
    /// Also refreshes the desktop drag cap from the current lens size. Update calls this every
    /// frame while desktop zoom is active, so sensitivity follows the zoom.
    /// </summary>
    private void UpdateBoundaries()
    {
        if (ASISingleton<AppManager>.Instance.Game)
        {
            SetBoundsValues();

            // Horizontal example: XSize 10, min 2 and zoom 5 give left clamp(-0.4, 0, 5) = 0 and
            // right clamp(4.4, 5, 9) = 5, so the width is 5.
            m_Bounds.size = new Vector3(
                (m_HorizontalRightBoundary - m_HorizontalLeftBoundary),
                0f,
                -((m_VerticalUpBoundary) + m_VerticalDownBoundary));

            SetMaxCameraSensitivity();
        }
    }

    /// <summary>
    /// A non-zero level default wins. Otherwise the size is 0.55 of the longer side, or two thirds
    /// of the side for a square: 10x6 gives 5.5 and 6x6 gives 4. The result is copied to
    /// m_ZoomTarget so desktop zoom does not lerp away from it.
    /// </summary>
    private void SetDefaultZoom(CinemachineVirtualCamera camera, Level level)
    {
        if (level != null && level.Data.CameraData.CameraDefaultZoom != 0f)
        {
            camera.m_Lens.OrthographicSize = level.Data.CameraData.CameraDefaultZoom;
        }
        else
        {
            if (level.XSize > level.YSize)
            {
                camera.m_Lens.OrthographicSize = level.XSize * 0.55f;
            }
            else if (level.YSize > level.XSize)
            {
                camera.m_Lens.OrthographicSize = level.YSize * 0.55f;
            }
            else
            {
                camera.m_Lens.OrthographicSize = ((2f / 3f) * level.XSize);
            }
        }
        m_ZoomTarget = camera.m_Lens.OrthographicSize;
    }

    /// <summary>
    /// The ratio min size over clamped zoom falls as the camera zooms out and scales each edge. A
    /// null level returns early and leaves the previous values.
    /// </summary>
    private void SetBoundsValues(Level level)
    {
        if (level == null)
            return;
        int edgeGap = 1;

        //number indicates that the formula is taken into account for how much the tile should be compressed
        float clampedOrtho = Mathf.Clamp(m_ZoomTarget, m_MinCameraSizeValue, m_MaxCameraSizeValue);

        m_HorizontalLeftBoundary = Mathf.Clamp((-1) * (m_MinCameraSizeValue / clampedOrtho), 0,
            level.XSize / 2);
        m_HorizontalRightBoundary = Mathf.Clamp((level.XSize + 1) * (m_MinCameraSizeValue / clampedOrtho), level.XSize / 2,
            level.XSize - 1);

        m_VerticalDownBoundary = Mathf.Clamp((edgeGap) * (m_MinCameraSizeValue / clampedOrtho), 0,
        -level.YSize / 2);
        m_VerticalUpBoundary = Mathf.Clamp((-(level.YSize + edgeGap) * (m_MinCameraSizeValue / clampedOrtho)), -level.YSize,
        -level.YSize / 2);
    }

    /// <summary>
    /// Skips the Game check that the no-argument version does, so it works with any level passed
    /// in.
    /// </summary>
    private void SetBoundaries(Level level)
    {
        UpdateBoundaries(level);
        m_Bounds.center = m_Pivot.position;
    }

    private void UpdateBoundaries(Level level)
    {
        SetBoundsValues(level);

        m_Bounds.size = new Vector3(
            (m_HorizontalRightBoundary - m_HorizontalLeftBoundary),
            0f,
            -((m_VerticalUpBoundary) + m_VerticalDownBoundary));
    }

    /// <summary>
    /// Each frame runs in this order: camera switch, pan, middle-button snap, desktop zoom, zoom
    /// rubber band, then the scripted animation. Because the animation runs last, it overrides the
    /// input for that frame.
    /// </summary>
    private void Update()
    {
        PlatformManager platform = ASISingleton<AppManager>.Instance.Platform;
        // With reduced motion, the switch to the game camera happens as soon as the intro camera
        // is active. Otherwise it waits until the rendered camera sits exactly at the intro
        // virtual camera's position.
        if (ASISingleton<AppManager>.Instance.Settings.IsReduceMotionOn)
        {
            if (m_IntroVCamera.gameObject.activeSelf)
            {
                SetGameVCamera();
            }
        }
        else
        {
            if (m_Camera.transform.position == m_IntroVCamera.transform.position)
                SetGameVCamera();
        }

        Vector2 delta = Vector2.zero;

        // A missing platform leaves the delta at zero, so the pivot does not pan.
        if (platform != null)
        {
            if (platform.IsEditorOrNotMobile)
                delta = m_InputMgr.GetCameraPanVectorNonTouch();
            else
                delta = UpdateMobileDelta();
        }
        
        TransformLocalMatrixToVector(ref delta);

        Vector3 newPivotPos = new Vector3(m_Pivot.transform.position.x, 0f, m_Pivot.transform.position.z);

        // The applied factor is the previous value, which keeps the last non-zero sensitivity even
        // after the current one dropped to zero.
        newPivotPos.x += delta.x * m_PreviousCameraDragSensitivity;
        newPivotPos.z += delta.y * m_PreviousCameraDragSensitivity;

        if (delta != Vector2.zero)
        {
            if (!m_Bounds.Contains(newPivotPos))
            {
                // Squared distance from the box. The falloff e^-d / 100 is clamped between e^-7
                // and the desktop cap. For example, d=0.5 gives about 0.0061, and d=2 gives about
                // 0.00135, which is below 0.0015 and becomes 0.
                float soft = m_Bounds.SqrDistance(newPivotPos);

                float outOfBoundsSensitivity = Mathf.Clamp(Mathf.Exp(-soft) / EDITOR_BOUNDARIES, Mathf.Exp(-7f), m_MaxDesktopCameraSensitivity);

                if (outOfBoundsSensitivity < 0.0015f)
                    outOfBoundsSensitivity = 0f;

                // Saves the last non-zero sensitivity before the current one is overwritten with
                // the falloff value.
                m_PreviousCameraDragSensitivity = (m_CameraDragSensitivity != 0f) ? m_CameraDragSensitivity : m_PreviousCameraDragSensitivity;
                m_CameraDragSensitivity = outOfBoundsSensitivity;

                // If the falloff is larger than the saved value, both are reset to the platform
                // default instead.
                if (m_CameraDragSensitivity > m_PreviousCameraDragSensitivity)
                    SetDefaultCameraDragSensitivity();
            }
            else
            {
                SetDefaultCameraDragSensitivity();
            }

            // Pivot moves need drag enabled and a non-zero current sensitivity. Once the falloff
            // reaches zero, any pan that stays outside the box is ignored.
            if (m_CanCameraDrag && m_CameraDragSensitivity != 0f)
                m_Pivot.transform.position = new Vector3(newPivotPos.x, 0f, newPivotPos.z);
        }

        // Releasing the middle mouse button pulls the pivot back into the bounds.
        if (Input.GetMouseButtonUp(2))
        {
            RubberBandCamera();
        }

        if (platform != null && platform.IsEditorOrNotMobile)
        {
            // Positive input shrinks the target, which zooms in: a target of 5 with input 1
            // becomes 4.8. The target may overshoot the cap by 0.5, and RubberBandZoom then eases
            // the size back.
            float input4Zoom = ASISingleton<AppManager>.Instance.Input.GetZoomDelta();

            if (input4Zoom != 0f)
            {
                m_ZoomTarget -= input4Zoom * m_CameraScaleSensitivity;
                if (m_ZoomTarget < 1.2f)
                {
                    m_ZoomTarget = 1.2f;
                }
                else if (m_ZoomTarget > (m_MaxCameraSizeValue + 0.5f))
                {
                    m_ZoomTarget = m_MaxCameraSizeValue + 0.5f;
                }
                RubberBandCamera();
            }

            if (m_CanCameraDrag)
            {
                // At 60 fps, t ≈ 0.42, so a 0.2 step moves the lens about 0.083 this frame.
                m_GameVCamera.m_Lens.OrthographicSize = Mathf.Lerp(m_GameVCamera.m_Lens.OrthographicSize, m_ZoomTarget, Time.deltaTime * m_ZoomSpeed);
                UpdateBoundaries();
            }

            // Copies the lens size back into the target, so the part of a step that was not
            // applied is dropped. With drag disabled, the input is discarded entirely.
            m_ZoomTarget = m_GameVCamera.m_Lens.OrthographicSize;
        }

        RubberBandZoom();

        // Each frame, the position and size are interpolated by the curve value at the elapsed
        // time. Once the time reaches the last key, the final values are written and the animation
        // stops.
        if (m_SetCameraAnimation)
        {
            float size = Mathf.Lerp(m_CurrSize, m_FinalSize, m_ZoomAnimationCurve.Evaluate(m_ZoomAnimTime));
            float x = Mathf.Lerp(m_CurrPos.x, m_FinalPos.x, m_ZoomAnimationCurve.Evaluate(m_ZoomAnimTime));
            float z = Mathf.Lerp(m_CurrPos.z, m_FinalPos.z, m_ZoomAnimationCurve.Evaluate(m_ZoomAnimTime));

            m_Pivot.position = new Vector3(x, 0f, z);

            m_GameVCamera.m_Lens.OrthographicSize = size;
            if (m_ZoomAnimTime >= m_ZoomAnimTimeStamp)
            {
                m_GameVCamera.m_Lens.OrthographicSize = m_FinalSize;
                m_Pivot.position = m_FinalPos;
                m_SetCameraAnimation = false;
            }
            else
            {
                m_ZoomAnimTime += Time.deltaTime;
            }
        }
    }    

    /// <summary>
    /// With two or more touches, the change in pinch gap resizes the lens, and the movement of the
    /// touch midpoint is returned reversed so the view follows the fingers. Fewer touches return
    /// zero.
    /// </summary>
    private Vector2 UpdateMobileDelta()
    {
        if (Input.touchCount >= 2)
        {
            Touch _firstTouch = Input.GetTouch(0);
            Touch _secondTouch = Input.GetTouch(1);

            Vector2 _firstPrevTouch = _firstTouch.position - _firstTouch.deltaPosition;
            Vector2 _secondPrevTouch = _secondTouch.position - _secondTouch.deltaPosition;

            float _prevTouchDeltaMag = (_firstPrevTouch - _secondPrevTouch).magnitude;
            float _touchDeltaMag = (_firstTouch.position - _secondTouch.position).magnitude;

            float _deltaDistance = _touchDeltaMag - _prevTouchDeltaMag;

            if (_prevTouchDeltaMag > ACCEPTABLE_DISTANCE && _touchDeltaMag > ACCEPTABLE_DISTANCE)
            {
                _deltaDistance *= m_ZoomSpeed;

                // The limits allow 1 unit past the zoom-in bound and 2 past the zoom-out bound,
                // and RubberBandZoom eases the size back afterwards. For example, a gap growing
                // from 400 to 500 px shrinks the size by 0.5.
                float _newOrthoSize = Mathf.Clamp(m_GameVCamera.m_Lens.OrthographicSize - _deltaDistance, m_MinCameraSizeValue - 1f,
                    m_MaxCameraSizeValue + 2f);

                if (m_CanCameraDrag)
                {
                    m_GameVCamera.m_Lens.OrthographicSize = _newOrthoSize;
                    UpdateBoundaries();
                }
            }

            Vector2 _firstZoomCenter = Vector2.Lerp(_firstTouch.position, _secondTouch.position, 0.5f);
            Vector2 _secondZoomCenter = Vector2.Lerp(_firstPrevTouch, _secondPrevTouch, 0.5f);

            return _secondZoomCenter - _firstZoomCenter;
        }

        return Vector2.zero;
    }

    #region Cameras swap
    /// <summary>
    /// Reduced motion fades in, and otherwise the cloud intro plays. Only the intro virtual camera
    /// is left active.
    /// </summary>
    public void SetIntroVCamera(bool reduceMotion = false)
    {
        if (reduceMotion)
        {
            m_FadeAnimation.StartFadeInAnimation();
        }
        else
        {
            m_CloudAnimation.PlayIntroAnimation();
        }
        m_IntroVCamera.gameObject.SetActive(true);
        m_GameVCamera.gameObject.SetActive(false);
        m_OutroVCamera.gameObject.SetActive(false);
    }

    public void SetGameVCamera()
    {
        m_IntroVCamera.gameObject.SetActive(false);
        m_GameVCamera.gameObject.SetActive(true);
        m_OutroVCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the reduced-motion path resizes the outro lens. Both paths pass a 2-second delay to
    /// their animation before only the outro camera is left active.
    /// </summary>
    public void SetOutroVCamera(bool reduceMotion = false)
    {
        if (reduceMotion)
        {
            m_FadeAnimation.StartFadeOutAnimation(2f);
            SetOutroZoom();
        }
        else
        {
            m_CloudAnimation.PlayOutroAnimationDelay(2f);
        }
        m_IntroVCamera.gameObject.SetActive(false);
        m_GameVCamera.gameObject.SetActive(false);
        m_OutroVCamera.gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Reduced motion follows a fixed pivot at the start position plus the level offset. Otherwise
    /// it follows the chosen locomotive's pivot, and if there is no locomotive, Follow keeps its
    /// old target.
    /// </summary>
    public void BindOutroPivot(LevelManager lvlMgr, bool reduceMotion = false)
    {
        LocomotiveTile lctv = GetOriginalLocomotiveToFollow(lvlMgr);
        if (reduceMotion)
        {
            CameraData camData = lvlMgr.CurrentLevel.Data.CameraData;
            m_ReduceMotionPivot.position = m_StartPos + camData.CameraOffset;
            m_OutroVCamera.Follow = m_ReduceMotionPivot;
        }
        else
        {
            if (lctv != null)
            {
                m_OutroVCamera.Follow = lctv.LocomotiveCameraPivot;
            }
        }
    }

    /// <summary>
    /// Prefers the first locomotive whose first data value is 0, otherwise the first in the list.
    /// An empty list returns null.
    /// </summary>
    private LocomotiveTile GetOriginalLocomotiveToFollow(LevelManager lvlMgr)
    {
        List<LocomotiveTile> lctvs = lvlMgr.CurrentLevel.GetTilesOfType<LocomotiveTile>();
        if (lctvs.Count > 0)
        {
            LocomotiveTile lctv = lctvs[0];
            for (int i = 0; i < lctvs.Count; i++)
            {
                if (lctvs[i].Data.Values.Length > 0 && lctvs[i].Data.Values[0] == 0)
                {
                    lctv = lctvs[i];
                    break;
                }
            }
            return lctv;
        }
        return null;
    }

    /// <summary>
    /// Rotations 0 to 3 pick the left, bottom, right or top intro pivot and a matching cloud
    /// direction, and any other value falls back to left. Reduced motion replaces only the pivot,
    /// not the cloud direction. Nothing happens without a Game, a LevelMgr or a locomotive.
    /// </summary>
    public void BindCameraPivots(bool reduceMotion)
    {
        if (ASISingleton<AppManager>.Instance.Game)
        {
            LevelManager lvlMgr = ASISingleton<AppManager>.Instance.Game.LevelMgr;
            if (lvlMgr)
            {
                LocomotiveTile lctv = GetOriginalLocomotiveToFollow(lvlMgr);
                if (lctv != null)
                {                    
                    Transform usablePivot = m_IntroPivotLeft;
                    switch (lctv.Data.Rotation)
                    {
                        case 0:
                            usablePivot = m_IntroPivotLeft;
                            m_CloudAnimation.SetInAndOutPoint(ECloudAnimationInOut.LeftToRight);
                            break;
                        case 1:
                            usablePivot = m_IntroPivotBottom;
                            m_CloudAnimation.SetInAndOutPoint(ECloudAnimationInOut.BottomToTop);
                            break;
                        case 2:
                            usablePivot = m_IntroPivotRight;
                            m_CloudAnimation.SetInAndOutPoint(ECloudAnimationInOut.RightToLeft);
                            break;
                        case 3:
                            usablePivot = m_IntroPivotTop;
                            m_CloudAnimation.SetInAndOutPoint(ECloudAnimationInOut.TopToBottom);
                            break;
                        default:
                            usablePivot = m_IntroPivotLeft;
                            m_CloudAnimation.SetInAndOutPoint(ECloudAnimationInOut.LeftToRight);
                            break;
                    }
                    if (reduceMotion)
                    {
                        CameraData camData = lvlMgr.CurrentLevel.Data.CameraData;
                        m_ReduceMotionPivot.position = m_StartPos + camData.CameraOffset;
                        usablePivot = m_ReduceMotionPivot;
                    }
                    m_IntroVCamera.Follow = usablePivot;
                }
            }
        }
    }

    /// <summary>
    /// Starts an animation from the current pivot and size back to the start position plus the
    /// level offset and the start size. The starting values are kept so ReturnLastPosition can go
    /// back.
    /// </summary>
    [ContextMenu("ResetPosition")]
    #region Scripts
    public void ResetPivotPosition()
    {
        m_CurrPos = m_Pivot.position;
        CameraData camData = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.Data.CameraData;
        m_FinalPos = m_StartPos + camData.CameraOffset;
        m_ZoomAnimTime = 0f;
        // The duration is the time of the curve's last key, so the curve needs at least one key.
        m_ZoomAnimTimeStamp = m_ZoomAnimationCurve.keys[m_ZoomAnimationCurve.length - 1].time;
        m_CurrSize = m_GameVCamera.m_Lens.OrthographicSize;
        m_FinalSize = m_StartOrthoSize;
        m_SetCameraAnimation = true;
    }

    /// <summary>
    /// Swaps the ends of the last animation: it eases from where the camera is now back to the
    /// position and size saved when that animation began. Calling it twice in a row toggles back
    /// and forth.
    /// </summary>
    public void ReturnLastPosition()
    {
        m_FinalPos = m_CurrPos;
        m_CurrPos = m_Pivot.position;
        m_FinalSize = m_CurrSize;
        m_CurrSize = m_GameVCamera.m_Lens.OrthographicSize;
        m_ZoomAnimTime = 0f;
        m_ZoomAnimTimeStamp = m_ZoomAnimationCurve.keys[m_ZoomAnimationCurve.length - 1].time;
        m_SetCameraAnimation = true;
    }
    #endregion

    #region Gizmos
    private void OnDrawGizmos()
    {
        Gizmos_DrawBoundaries();
        Gizmos_DrawPivot();
    }

    /// <summary>
    /// Draws the bounds as a red wire box and the pivot as a small blue cube in the Scene view.
    /// </summary>
    private void Gizmos_DrawBoundaries()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
    }

    private void Gizmos_DrawPivot()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(m_Pivot.position, new Vector3(GIZMO_BORDER_THICKNESS, GIZMO_BORDER_THICKNESS, GIZMO_BORDER_THICKNESS));
    }
    #endregion

    void HandleRightStickRelease()
    {
        RubberBandCamera();
    }

    #region RubberBand

    /// <summary>
    /// Desktop and editor snap the pivot to the closest point in the box. Devices move it only 10%
    /// of the way per call, so being 2 units outside leaves 1.8 after one call. Both paths reset
    /// drag sensitivity.
    /// </summary>
    private void RubberBandCamera()
    {
        if (m_Pivot != null)
        {
            if (ASISingleton<AppManager>.Instance)
            {
                if (ASISingleton<AppManager>.Instance.Platform)
                {
                    if (!ASISingleton<AppManager>.Instance.Platform.IsMobile || Application.isEditor)
                    {
                        m_Pivot.position = m_Bounds.ClosestPoint(m_Pivot.position);
                        SetDefaultCameraDragSensitivity();
                    }
                    else
                    {
                        Vector3 targetPos = m_Bounds.ClosestPoint(m_Pivot.position);
                        float lerpPosX = Mathf.Lerp(m_Pivot.position.x, targetPos.x, 0.1f);
                        float lerpPosZ = Mathf.Lerp(m_Pivot.position.z, targetPos.z, 0.1f);
                        m_Pivot.position = new Vector3(lerpPosX, 0f, lerpPosZ);
                        SetDefaultCameraDragSensitivity();
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Eases the size toward the broken limit at a rate of deltaTime × 2.5, about 0.042 of the gap
    /// per frame at 60 fps.
    /// </summary>
    private void RubberBandZoom()
    {
        if (m_GameVCamera.m_Lens.OrthographicSize < m_MinCameraSizeValue)
        {
            m_GameVCamera.m_Lens.OrthographicSize = Mathf.Lerp(m_GameVCamera.m_Lens.OrthographicSize, m_MinCameraSizeValue, Time.deltaTime * PC_ZOOM_SPEED * 0.1f);
        }
        else if (m_GameVCamera.m_Lens.OrthographicSize > m_MaxCameraSizeValue)
        {
            m_GameVCamera.m_Lens.OrthographicSize = Mathf.Lerp(m_GameVCamera.m_Lens.OrthographicSize, m_MaxCameraSizeValue, Time.deltaTime * PC_ZOOM_SPEED * 0.1f);
        }
    }

    /// <summary>
    /// Clamps each axis to ±30, then turns the delta through m_RotatedPivot's local-to-world
    /// matrix, mapping input y to world z. A zero delta skips the matrix.
    /// </summary>
    private void TransformLocalMatrixToVector(ref Vector2 delta)
    {
        Vector3 newDelta = new Vector3(Mathf.Clamp(delta.x, -30f, 30f), 0f, Mathf.Clamp(delta.y, -30f, 30f));
        if (delta != Vector2.zero)
            newDelta = m_RotatedPivot.transform.localToWorldMatrix.MultiplyVector(newDelta);
        delta = new Vector2(newDelta.x, newDelta.z);
    }

    /// <summary>
    /// Pulls the pivot back into bounds when the app is paused.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            RubberBandCamera();
        }
    }

    /// <summary>
    /// Swaps the post-process profile and passes the palette on to the cloud animation.
    /// </summary>
    public void SetPalette(WorldPalette palette)
    {
        this.m_PostProcessVolume.profile = palette.PostProcessProfile;
        this.m_CloudAnimation.SetPalette(palette);
    }

    /// <summary>
    /// After the delay, the outro camera is switched on with reduceMotion left false, so the cloud
    /// outro plays.
    /// </summary>
    public void CameraOutroDelay(float delayTime)
    {
        StartCoroutine(CameraOutroDelayCoroutine(delayTime));
    }
    private IEnumerator CameraOutroDelayCoroutine(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        SetOutroVCamera();
    }

    #region Camera Zoom Animation  
    [Space]
    [SerializeField]
    private AnimationCurve m_ZoomAnimationCurve = null;

    private float m_ZoomAnimTime = 0f;

    private float m_ZoomAnimTimeStamp = 0f;


    /// <summary>
    /// True while Update is playing the scripted animation.
    /// </summary>
    private bool m_SetCameraAnimation = false;

    private float m_CurrSize;
    private float m_FinalSize;
    private Vector3 m_FinalPos;
    private Vector3 m_CurrPos;
    #endregion   
}
