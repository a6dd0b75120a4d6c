using System;
using UnityEngine;

[Serializable]
public class CarData
{
    /// <summary>
    /// The car's place behind its locomotive (0, 1, 2 ...); a negative id is a car that cannot be connected.
    /// </summary>
    public int CarID;
    public int LocomotiveID;
    public Vector2Int InitialPosition;
    /// <summary>
    /// The direction the car faces at the start, as a tile rotation (0 right, 1 up, 2 left, 3 down on screen; see DirHelper).
    /// </summary>
    public int InitialRotation;
}
