/*
 * Unity asset, created from the asset menu, that holds three animation curves: a Y curve and an XZ
 * curve for the station cat, and one curve for the car.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "sad_", menuName = "TrainConnector/Station Animation Data", order = 11)]
public class StationAnimationData : ScriptableObject
{
    [Header("Cat Animation Y")] public AnimationCurve CatAnimationCurve;
    [Header("Cat Animation XZ")] public AnimationCurve CatAnimationCurveXZ;
    [Header("Car Animation")] public AnimationCurve CarAnimationCurve;
}
