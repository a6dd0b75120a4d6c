using UnityEngine;
using Xunit;

// The Unity rules the game's jobs rest on: rotations, curves, approximate ==, mouse picking.
[Collection("Host")]
public class UnityMathTests
{
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void EulerRotatesZThenXThenY()
    {
        Quaternion q = Quaternion.Euler(90f, 90f, 0f);
        Near(new Vector3(0f, -1f, 0f), q * Vector3.forward);
        Near(new Vector3(0f, 0f, -1f), q * Vector3.right);
        // Tile rotation index r: Euler(0, -90 r, 0); r 1 faces +Z for a +X model.
        Near(new Vector3(0f, 0f, 1f), Quaternion.Euler(0f, -90f, 0f) * Vector3.right);
        Near(new Vector3(10f, 270f, 30f), Quaternion.Euler(10f, -90f, 30f).eulerAngles);
    }

    [Fact]
    public void LookAndFromToRotations()
    {
        Quaternion look = Quaternion.LookRotation(Vector3.right);
        Near(Vector3.right, look * Vector3.forward);
        Near(Vector3.up, look * Vector3.up);
        // transform.right = -X turns about Y as Unity does (the car stays upright).
        Quaternion back = Quaternion.FromToRotation(Vector3.right, Vector3.left);
        Near(Vector3.up, back * Vector3.up);
        Near(Vector3.left, back * Vector3.right);
        Near(Vector3.forward, Quaternion.FromToRotation(Vector3.right, Vector3.forward) * Vector3.right);
    }

    [Fact]
    public void CurvesUseHermiteAndClampAtTheEnds()
    {
        AnimationCurve ease = AnimationCurve.EaseInOut(0f, 0f, 2f, 10f);
        Assert.Equal(5f, ease.Evaluate(1f), 4);
        Assert.Equal(1.5625f, ease.Evaluate(0.5f), 4);
        Assert.Equal(0f, ease.Evaluate(-1f));
        Assert.Equal(10f, ease.Evaluate(3f));
        Assert.Equal(2.5f, AnimationCurve.Linear(0f, 0f, 1f, 10f).Evaluate(0.25f), 4);
        var curve = new AnimationCurve(new Keyframe(1f, 1f), new Keyframe(0f, 0f), new Keyframe(2f, 0f));
        Assert.Equal(2f, curve.keys[curve.length - 1].time);
        Assert.Equal(1f, curve.Evaluate(1f), 4);
        Assert.Equal(0.5f, curve.Evaluate(0.5f), 4);
    }

    [Fact]
    public void EqualityIsApproximateForVectorsAndExactForInts()
    {
        Assert.True(new Vector3(1f, 2f, 3f) == new Vector3(1f, 2f, 3.000001f));
        Assert.False(new Vector3(1f, 2f, 3f) == new Vector3(1f, 2f, 3.0001f));
        Assert.True(new Vector2(0.5f, 0f) != Vector2.zero);
        Assert.Equal(new Vector2Int(2, 0), Vector2Int.RoundToInt(new Vector2(2.5f, 0.4f)));
        Assert.True(Mathf.Approximately(1f, 1.0000001f));
        Assert.True(0f < Mathf.Epsilon);
        Assert.Equal(1f, Mathf.Sign(0f));
    }

    [Fact]
    public void MouseOverATileRaycastsOntoIt()
    {
        Host.Reset();
        var cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cameraObject.transform.position = new Vector3(2f, 10f, -2f);
        cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        var tile = new GameObject("Tile");
        tile.AddComponent<BoxCollider>();
        tile.transform.position = new Vector3(3f, 0f, -2f);
        tile.transform.localScale = new Vector3(1f, 0.2f, 1f);

        Assert.Same(camera, Camera.main);
        Vector3 screen = camera.WorldToScreenPoint(new Vector3(3.2f, 0f, -1.8f));
        Near(new Vector3(3.2f, 0f, -1.8f), camera.ScreenToWorldPoint(screen));
        Assert.True(Physics.Raycast(camera.ScreenPointToRay(screen), out RaycastHit hit, 100f));
        Assert.Same(tile.transform, hit.transform);
        Near(new Vector3(3.2f, 0.1f, -1.8f), hit.point);
        Assert.False(Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(new Vector3(5f, 0f, -2f))), out hit, 100f));
        tile.GetComponent<Collider>().enabled = false;
        Assert.False(Physics.Raycast(camera.ScreenPointToRay(screen), out hit, 100f));
        Host.Reset();
    }
}
