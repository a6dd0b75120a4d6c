/*
 * Stores animation curves and angles for car ride, stop, crash and tilt motion as an asset created
 * from the editor menu. It holds data only, with no logic.
 */
using UnityEngine;

/// <summary>
/// New assets made from this menu entry get the "cad_" name prefix.
/// </summary>
[CreateAssetMenu(fileName = "cad_", menuName = "TrainConnector/Car Animation Data", order = 10)]
public class CarAnimationData : ScriptableObject
{
    public AnimationCurve StartRideCurve;
    public AnimationCurve StopRideCurve;
    public AnimationCurve ObstacleCrashCurve;
    public AnimationCurve FrontalCrashCurve;
    public AnimationCurve LongStartRideCurve;
    public AnimationCurve StartTiltCurve;
    public AnimationCurve StopTiltCurve;
    public AnimationCurve SideCrashTiltCurve;
    public AnimationCurve SideCrashTiltCurve2;
    public AnimationCurve FrontCrashTiltCurve;
    public AnimationCurve SmallBumpCrash;
    public AnimationCurve StartRideCrash;
    public float SideCrashTiltAngle;
    public float SideCrashTiltAngle2;
    public float FrontCrashTiltAngle;
}
