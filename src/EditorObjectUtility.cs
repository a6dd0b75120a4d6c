/*
 * Bundles either a tile record or a car record for the level editor. IsCar is taken as given and
 * is not derived from which record is non-null. GetPosition prefers the tile's position, then the
 * car's initial position, and falls back to zero.
 */
using UnityEngine;

/// <summary>
/// The data structure containing either car or tile data, and a bool to tell one from the other.
/// </summary>
public class EditorObjectUtility
{
    public EditorObjectUtility(TileData tileData, CarData carData, bool isCar)
    {
        TileData = tileData;
        CarData = carData;
        IsCar = isCar;
    }

    public TileData TileData
    {
        get;
        private set;
    }

    public CarData CarData
    {
        get;
        private set;
    }

    public bool IsCar
    {
        get;
        private set;
    }

    public Vector2Int GetPosition()
    {
        if (TileData != null)
        {
            return TileData.Position;
        }
        
        if (CarData != null)
        {
            return CarData.InitialPosition;
        }

        return Vector2Int.zero;
    }
}
