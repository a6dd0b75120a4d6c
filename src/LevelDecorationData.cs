/*
 * A ScriptableObject asset holding a level's scenery data: floor position, decoration objects,
 * river points, shadow bounds and floor texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelDecorationData : ScriptableObject
{
    public Vector3 FloorPosition;
    public List<DecorationObjectData> DecorationObjects = new List<DecorationObjectData>();
    public Vector3[] RiverPoints = new Vector3[0];
    public Bounds ShadowOOB;
    public FloorTextureData FloorTextureData = new FloorTextureData();
}
