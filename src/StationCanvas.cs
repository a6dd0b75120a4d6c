/*
 * Places a station's world-space canvas at whichever of its two anchors faces most nearly the same
 * way as the main camera, once at Start. It also switches between the indicator group and the fail
 * group.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class StationCanvas : CachedMonoBehaviour {
    private Canvas Canvas;

    public GameObject IndicatorsParent;

    public GameObject FailParent;

    public Image StoppingIndicator;

    public Image LoadingIndicator;

    public Image StartingIndicator;

    public Transform CanvasAnchor1;

    public Transform CanvasAnchor2;

    private void Start() {
        // The Canvas is cached before UpdateTransform runs, because UpdateTransform assigns the
        // canvas's worldCamera.
        Canvas = GetComponent<Canvas>();
        UpdateTransform();
    }

    public void UpdateCanvasStatus(bool status) {
        if (IndicatorsParent)
            IndicatorsParent.SetActive(status);
        if (FailParent)
            FailParent.SetActive(!status);
    }

    private void UpdateTransform() {
        // If the app manager, game, camera manager or camera is missing, the canvas keeps its
        // prefab placement and camera.
        if (ASISingleton<AppManager>.Instance && ASISingleton<AppManager>.Instance.Game &&
            ASISingleton<AppManager>.Instance.Game.CameraMgr &&
            ASISingleton<AppManager>.Instance.Game.CameraMgr.MainCamera) {
            Camera t_camera = ASISingleton<AppManager>.Instance.Game.CameraMgr.MainCamera;
            Canvas.worldCamera = t_camera;
            float t_dot1 = Vector3.Dot(CanvasAnchor1.forward, t_camera.transform.forward);
            float t_dot2 = Vector3.Dot(CanvasAnchor2.forward, t_camera.transform.forward);
            // A larger dot product means the anchor's forward is closer to the camera's forward.
            // For example, 0.9 against -0.9 picks anchor 1. A tie picks anchor 2.
            if (t_dot1 > t_dot2) {
                Transform.position = CanvasAnchor1.position;
                Transform.rotation = CanvasAnchor1.rotation;
            }
            else {
                Transform.position = CanvasAnchor2.position;
                Transform.rotation = CanvasAnchor2.rotation;
            }
        }
    }
}
