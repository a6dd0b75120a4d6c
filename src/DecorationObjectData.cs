/*
 * Serializable record of one decoration placement: a transform (position, rotation, scale), a byte
 * cluster value and a prefab that is assigned after construction through the setters.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorationObjectData
{
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;

    /// <summary>
    /// Stays 0 until SetClusterValue is called, because the constructor never sets it.
    /// </summary>
    public byte ClusterValue;

    public DecorationPrefab DecorationPrefab;

    public DecorationObjectData(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
        DecorationPrefab = null;
    }

    public void SetDecorationPrefab(DecorationPrefab decorationPrefab)
    {
        DecorationPrefab = decorationPrefab;
    }

    public void SetClusterValue(byte value)
    {
        ClusterValue = value;
    }
}
