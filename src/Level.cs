/*
 * A loaded level: its tiles on the grid (indexed [x, y], null where the grid has no tile), its
 * cars, the starting tile data and the rails and semaphores the player still has to place.
 */
using System.Collections.Generic;
using System.Text;
using LanreTec;
using UnityEngine;

public class Level
{
    private readonly TileData[,] m_InitialTiles;

    public LevelData Data { get; private set; }
    public ATile[,] Tiles { get; private set; }
    public List<Car> Cars { get; private set; }

    public int XSize { get { return Tiles.GetLength(0); } }
    public int YSize { get { return Tiles.GetLength(1); } }

    public int RailCount { get; private set; }
    public int SemaphoreCount { get; private set; }

    public readonly AEvent<int> OnRailCountUpdated = new AEvent<int>();
    public readonly AEvent<int> OnSemaphoreCountUpdated = new AEvent<int>();

    public Level(LevelData data, TileData[,] initialTiles)
    {
        Data = data;
        m_InitialTiles = initialTiles;
        Tiles = new ATile[initialTiles.GetLength(0), initialTiles.GetLength(1)];
        Cars = new List<Car>();
    }

    // ------------------------------------------------------------------------
    // Tiles
    // ------------------------------------------------------------------------

    public ATile GetTile(int x, int y)
    {
        if (x < 0 || y < 0 || x >= XSize || y >= YSize)
        {
            return null;
        }
        return Tiles[x, y];
    }

    public ATile GetTile(Vector2Int position)
    {
        return GetTile(position.x, position.y);
    }

    public List<T> GetTilesOfType<T>() where T : ATile
    {
        List<T> result = new List<T>();
        for (int y = 0; y < YSize; y++)
        {
            for (int x = 0; x < XSize; x++)
            {
                T tile = Tiles[x, y] as T;
                if (tile != null)
                {
                    result.Add(tile);
                }
            }
        }
        return result;
    }

    public List<IButtonAttachable> GetButtonAttachables()
    {
        List<IButtonAttachable> result = new List<IButtonAttachable>();
        for (int y = 0; y < YSize; y++)
        {
            for (int x = 0; x < XSize; x++)
            {
                IButtonAttachable attachable = Tiles[x, y] as IButtonAttachable;
                if (attachable != null)
                {
                    result.Add(attachable);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The neighbouring tiles from one tile to another, both included, so a drag that skipped
    /// tiles still covers every tile in between. Only the destination when there is no start.
    /// </summary>
    public List<ATile> GetTilePath(ATile from, ATile to)
    {
        List<ATile> path = new List<ATile>();
        if (to == null)
        {
            return path;
        }
        if (from == null)
        {
            path.Add(GetTile(to.Position));
            return path;
        }

        Vector2Int current = from.Position;
        AddToPath(path, current);
        while (current != to.Position)
        {
            current += DirHelper.GetUnitStep(to.Position - current);
            AddToPath(path, current);
        }
        return path;
    }

    private void AddToPath(List<ATile> path, Vector2Int position)
    {
        ATile tile = GetTile(position);
        if (tile != null)
        {
            path.Add(tile);
        }
    }

    /// <summary>
    /// A copy of the cell's data at the start of the level; null off the grid or where there is no tile.
    /// </summary>
    public TileData GetInitialTileData(int x, int y)
    {
        if (x < 0 || y < 0 || x >= XSize || y >= YSize || m_InitialTiles[x, y] == null)
        {
            return null;
        }
        return new TileData(m_InitialTiles[x, y]);
    }

    // ------------------------------------------------------------------------
    // Build counts
    // ------------------------------------------------------------------------

    public void SetRailCount(int count)
    {
        RailCount = count;
        OnRailCountUpdated.Invoke(RailCount);
    }

    public void SetSemaphoreCount(int count)
    {
        SemaphoreCount = count;
        OnSemaphoreCountUpdated.Invoke(SemaphoreCount);
    }

    /// <summary>
    /// Takes or gives back the pieces a swap uses: a rail on an empty tile costs a rail, a
    /// semaphore costs a semaphore (and a rail when it goes on an empty tile); the reverse swaps
    /// return them.
    /// </summary>
    public void UpdateBuildCount(ETileType from, ETileType to)
    {
        int rails = GetRailsUsed(to) - GetRailsUsed(from);
        int semaphores = GetSemaphoresUsed(to) - GetSemaphoresUsed(from);

        if (rails != 0)
        {
            SetRailCount(RailCount - rails);
        }
        if (semaphores != 0)
        {
            SetSemaphoreCount(SemaphoreCount - semaphores);
        }
    }

    private static int GetRailsUsed(ETileType type)
    {
        return (type == ETileType.Rail || type == ETileType.Semaphore) ? 1 : 0;
    }

    private static int GetSemaphoresUsed(ETileType type)
    {
        return type == ETileType.Semaphore ? 1 : 0;
    }

    // ------------------------------------------------------------------------
    // Saving
    // ------------------------------------------------------------------------

    /// <summary>
    /// The current grid in the level string format. Fixed tiles still of their starting type are
    /// written as Default cells, which LevelManager.LoadSolution leaves alone; every other tile
    /// (removable ones, and semaphores placed on fixed rails) is written in full.
    /// </summary>
    public string SaveUserInput()
    {
        StringBuilder stringBuilder = new StringBuilder();
        string defaultCell = LevelBuilder.GetCharFromType(ETileType.Default) + ";";

        for (int y = 0; y < YSize; y++)
        {
            if (y > 0)
            {
                stringBuilder.Append(LevelBuilder.ROW_SEPARATOR);
            }
            for (int x = 0; x < XSize; x++)
            {
                ATile tile = Tiles[x, y];
                TileData initial = m_InitialTiles[x, y];
                if (tile == null || (initial != null && !initial.IsRemovable && tile.Type == initial.Type))
                {
                    stringBuilder.Append(defaultCell);
                }
                else
                {
                    stringBuilder.Append(tile.Data.SerializeTileData());
                }
            }
        }
        return stringBuilder.ToString();
    }
}
