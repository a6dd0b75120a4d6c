/*
 * Averages a list of position and rotation pairs. Positions use the arithmetic mean. Rotations are
 * built by blending each new rotation into the running result with weight 1/(i+1), which gives
 * each entry roughly equal weight.
 */
using System.Collections.Generic;
using UnityEngine;

public struct CarRotationData
{
    public Vector3 Position;
    public Quaternion Rotation;

    public CarRotationData(Vector3 position, Quaternion rotation)
    {
        Position = position;
        Rotation = rotation;
    }

    public static CarRotationData GetMeanRotationData(List<CarRotationData> carRotationDatas)
    {
        // An empty list returns the origin with identity rotation rather than dividing by a zero
        // count.
        if (carRotationDatas.Count <= 0)
        {
            return new CarRotationData(Vector3.zero, Quaternion.identity);
        }

        Vector3 meanPosition = Vector3.zero;
        Quaternion meanRotation = carRotationDatas[0].Rotation;
        for (int i = 0; i < carRotationDatas.Count; i++)
        {
            meanPosition += carRotationDatas[i].Position;
            if (i > 0)
            {
                // With three rotations, the second is blended in at 0.5 and the third at 1/3, so
                // each ends up near a third of the result.
                meanRotation = Quaternion.Lerp(meanRotation, carRotationDatas[i].Rotation, 1f / (i + 1));
            }
        }

        meanPosition /= carRotationDatas.Count;
        return new CarRotationData(meanPosition, meanRotation);
    }
}
