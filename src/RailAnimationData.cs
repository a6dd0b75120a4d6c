/*
 * Asset holding the timing for rail animations: each curve is evaluated over normalized time 0 to
 * 1 and multiplies a scale or offset, and each length gives seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "rad_", menuName = "TrainConnector/Rail Animation Data", order = 11)]
public class RailAnimationData : ScriptableObject
{
    [Header("Spawn Animation")]
    public AnimationCurve SpawnAnimScaleCurve;
    public AnimationCurve SpawnAnimTranslateCurve;
    public float SpawnAnimLength;

    [Header("Destroy Animation")]
    public AnimationCurve DestroyAnimScaleCurve;
    public float DestroyAnimLength;

    [Header("Type Change Animation")]
    public AnimationCurve TypeChangeAnimScaleCurve;
    public float TypeChangeAnimLength;
}
