/*
 * Builds a Level from its LevelData and swaps single tiles during play. Also reads the grid
 * strings (level structure, solution, saved user input); the format is described in LevelData.cs.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Has no fields, so an instance holds no state and one can serve any number of levels.
/// </summary>
public class LevelBuilder
{
    /// <summary>
    /// Joins the rows of a grid string. The cell format itself never uses it.
    /// </summary>
    public const char ROW_SEPARATOR = '|';

    // ------------------------------------------------------------------------
    // Grid strings
    // ------------------------------------------------------------------------

    public static char GetCharFromType(ETileType type)
    {
        // Must stay the exact inverse of GetTypeFromChar so grids read back as written; a type
        // with no case here throws ArgumentOutOfRangeException.
        switch (type)
        {
            case ETileType.Default: return 'D';
            case ETileType.Empty: return 'E';
            case ETileType.Rail: return 'R';
            case ETileType.Semaphore: return 'S';
            case ETileType.SemaphoreGizmo: return 'G';
            case ETileType.SwitchRail: return 'W';
            case ETileType.Tunnel: return 'T';
            case ETileType.Locomotive: return 'L';
            case ETileType.Barrier: return 'B';
            case ETileType.PressurePlateRail: return 'P';
            case ETileType.CarSwap: return 'C';
            case ETileType.Station: return 'N';
            case ETileType.Obstacle: return 'O';
            default: throw new System.ArgumentOutOfRangeException("type", type, "No grid char for this tile type");
        }
    }

    /// <summary>
    /// Case-sensitive; any other char throws FormatException, which propagates out of
    /// DeserializeTileData.
    /// </summary>
    private static ETileType GetTypeFromChar(char c)
    {
        switch (c)
        {
            case 'D': return ETileType.Default;
            case 'E': return ETileType.Empty;
            case 'R': return ETileType.Rail;
            case 'S': return ETileType.Semaphore;
            case 'G': return ETileType.SemaphoreGizmo;
            case 'W': return ETileType.SwitchRail;
            case 'T': return ETileType.Tunnel;
            case 'L': return ETileType.Locomotive;
            case 'B': return ETileType.Barrier;
            case 'P': return ETileType.PressurePlateRail;
            case 'C': return ETileType.CarSwap;
            case 'N': return ETileType.Station;
            case 'O': return ETileType.Obstacle;
            default: throw new System.FormatException("Unknown tile char '" + c + "'");
        }
    }

    /// <summary>
    /// Reads a grid string into an array indexed [x, y]. Default cells are null.
    /// </summary>
    public static TileData[,] DeserializeTileData(string s)
    {
        // Null or empty input gives a 0 by 0 array. Empty pieces are dropped, so a trailing '|'
        // adds no row, and an empty row between two separators is skipped, which moves every later
        // row up one y.
        string[] rows = string.IsNullOrEmpty(s) ? new string[0] : s.Split(new char[] { ROW_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string[]> cells = new List<string[]>();
        int xSize = 0;

        for (int y = 0; y < rows.Length; y++)
        {
            // Each cell ends in ';', so the split's empty last piece is dropped; every kept cell
            // therefore has at least one char, which ParseCell's cell[0] needs.
            string[] rowCells = rows[y].Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            cells.Add(rowCells);
            // Width is the longest row; cells past a shorter row's end stay null, the same as
            // Default cells.
            xSize = Mathf.Max(xSize, rowCells.Length);
        }

        // For the example grid in LevelData.cs this is [3, 2], with the 'O' cell at [1, 1].
        TileData[,] result = new TileData[xSize, rows.Length];
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < cells[y].Length; x++)
            {
                result[x, y] = ParseCell(cells[y][x], x, y);
            }
        }
        return result;
    }

    private static TileData ParseCell(string cell, int x, int y)
    {
        ETileType type = GetTypeFromChar(cell[0]);
        if (type == ETileType.Default)
        {
            return null;
        }

        TileData data = new TileData();
        data.Position = new Vector2Int(x, y);
        data.Type = type;

        int i = 1;
        // Marks run from index 1 to the first ',' or the end of the cell, in any order; a later
        // variant mark overwrites an earlier one.
        for (; i < cell.Length && cell[i] != ','; i++)
        {
            switch (cell[i])
            {
                case '!': data.IsRemovable = true; break;
                case '\\': data.TripleLeftTurn = true; break;
                case '$': data.RailVariant = ERailVariant.Straight; break;
                case '?': data.RailVariant = ERailVariant.Corner; break;
                case '&': data.RailVariant = ERailVariant.Triple; break;
                default: throw new System.FormatException("Unknown tile mark '" + cell[i] + "' in " + cell);
            }
        }

        // i is at the first ',' if there is one. For 'O,,,3' i is 1, and the rest ',,3' splits
        // into '', '' and '3': rotation 0, group -1, Values {3}. With no ',' there are no fields
        // and every default below applies.
        string[] fields = i < cell.Length ? cell.Substring(i + 1).Split(',') : new string[0];
        data.Rotation = fields.Length > 0 && fields[0].Length > 0 ? ParseInt(fields[0]) : 0;
        data.GroupID = fields.Length > 1 && fields[1].Length > 0 ? ParseInt(fields[1]) : -1;
        // Max keeps the length at zero when fewer than three fields exist.
        data.Values = new int[Mathf.Max(0, fields.Length - 2)];
        for (int v = 0; v < data.Values.Length; v++)
        {
            // An empty value field has no default; int.Parse throws FormatException on it.
            data.Values[v] = ParseInt(fields[v + 2]);
        }
        return data;
    }

    private static int ParseInt(string s)
    {
        // Invariant culture keeps parsing independent of the device locale.
        return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    // ------------------------------------------------------------------------
    // Level generation
    // ------------------------------------------------------------------------

    public Level GenerateLevel(LevelData data, TileList tileList, Transform parent, WorldPalette palette)
    {
        // Each pass below runs over every tile before the next one starts, so a later pass sees
        // the earlier one's results across the whole grid.
        Level level = new Level(data, DeserializeTileData(data.LevelStructure));
        tileList.CopyMaterials(palette);

        // Cells with no TileData get no tile object.
        for (int y = 0; y < level.YSize; y++)
        {
            for (int x = 0; x < level.XSize; x++)
            {
                TileData initial = level.GetInitialTileData(x, y);
                if (initial != null)
                {
                    CreateTile(initial, level, tileList, parent, palette, false, false);
                }
            }
        }

        List<ATile> tiles = level.GetTilesOfType<ATile>();
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].InitializeAfterLoad();
        }

        List<ObstacleTile> obstacles = level.GetTilesOfType<ObstacleTile>();
        for (int i = 0; i < obstacles.Count; i++)
        {
            obstacles[i].LookForNeighbourFence(level);
        }

        List<ARailTile> rails = level.GetTilesOfType<ARailTile>();
        for (int i = 0; i < rails.Count; i++)
        {
            rails[i].UpdateConnectionList();
        }

        // Cars are created after every rail has updated its connections; each car is in level.Cars
        // before its Initialize runs.
        for (int i = 0; i < data.Cars.Count; i++)
        {
            Car car = Object.Instantiate(tileList.CarPrefab, parent);
            level.Cars.Add(car);
            car.Initialize(data.Cars[i], level, palette);
        }

        // Lamp states are set once all cars are placed.
        List<SemaphoreTile> semaphores = level.GetTilesOfType<SemaphoreTile>();
        for (int i = 0; i < semaphores.Count; i++)
        {
            semaphores[i].SetLampState(level);
        }

        level.SetRailCount(data.RailCount);
        level.SetSemaphoreCount(data.SemaphoreCount);
        return level;
    }

    /// <summary>
    /// Puts the tile in level.Tiles at its data's position before Initialize runs, overwriting what
    /// the slot held; data.Type selects the prefab.
    /// </summary>
    private ATile CreateTile(TileData data, Level level, TileList tileList, Transform parent, WorldPalette palette, bool avoidUndo, bool playerTile)
    {
        ATile tile = Object.Instantiate(tileList.TileDictionary[data.Type], parent);
        level.Tiles[data.X, data.Y] = tile;
        tile.Initialize(data, level, tileList, palette, avoidUndo, playerTile);
        return tile;
    }

    // ------------------------------------------------------------------------
    // Tile swapping
    // ------------------------------------------------------------------------

    /// <summary>
    /// Replaces the tile at (x, y) with a tile of newType that keeps its removability, group,
    /// values and (unless it becomes Empty) its rotation and rail variant. Returns null when there
    /// is no tile there or a car stands on it. Build counts are left to the caller.
    /// </summary>
    public ATile TrySwapTile(int x, int y, ETileType newType, Level level, TileList tileList, WorldPalette palette, bool avoidUndo, bool playerTile)
    {
        // A null tile from GetTile, or a rail with a car on it, returns null with nothing changed.
        ATile oldTile = level.GetTile(x, y);
        if (!CanSwap(oldTile))
        {
            return null;
        }

        // A new TileData built from the old tile's data carries group, removability and values
        // over without editing the old tile's own data object.
        TileData data = new TileData(oldTile.Data);
        data.Type = newType;
        // An Empty tile keeps no orientation: rotation 0, straight variant, no triple left turn.
        if (newType == ETileType.Empty)
        {
            data.Rotation = 0;
            data.RailVariant = ERailVariant.Straight;
            data.TripleLeftTurn = false;
        }
        return SwapTile(oldTile, data, level, tileList, palette, avoidUndo, playerTile);
    }

    /// <summary>
    /// Replaces the tile at data's position with a tile built from a copy of data.
    /// </summary>
    public ATile TrySwapTile(TileData data, Level level, TileList tileList, WorldPalette palette, bool avoidUndo)
    {
        ATile oldTile = level.GetTile(data.X, data.Y);
        if (!CanSwap(oldTile))
        {
            return null;
        }
        // The tile gets a new TileData built from data rather than the caller's object; playerTile
        // is always false here.
        return SwapTile(oldTile, new TileData(data), level, tileList, palette, avoidUndo, false);
    }

    private bool CanSwap(ATile oldTile)
    {
        ARailTile oldRail = oldTile as ARailTile;
        // Non-rail tiles can always be swapped, a rail only when its CurrentCar is null.
        return oldTile != null && (oldRail == null || oldRail.CurrentCar == null);
    }

    private ATile SwapTile(ATile oldTile, TileData data, Level level, TileList tileList, WorldPalette palette, bool avoidUndo, bool playerTile)
    {
        // The parent is read before teardown so the new tile goes under the same transform;
        // Uninitialize gets the same flags the new tile will.
        Transform parent = oldTile.Transform.parent;
        oldTile.Uninitialize(avoidUndo, playerTile);
        // Object.Destroy takes effect at the end of the frame, so the old object still exists
        // alongside the new one until then.
        Object.Destroy(oldTile.gameObject);

        ATile newTile = CreateTile(data, level, tileList, parent, palette, avoidUndo, playerTile);
        // Only the new tile gets InitializeAfterLoad, the single-tile form of the pass
        // GenerateLevel runs over the whole grid.
        newTile.InitializeAfterLoad();

        // Right, up, left, down: y grows downward, so y - 1 is the row above. Only rails among
        // these neighbours are flagged to rebuild their connection lists.
        MarkRailDirty(level.GetTile(data.X + 1, data.Y));
        MarkRailDirty(level.GetTile(data.X, data.Y - 1));
        MarkRailDirty(level.GetTile(data.X - 1, data.Y));
        MarkRailDirty(level.GetTile(data.X, data.Y + 1));
        return newTile;
    }

    private void MarkRailDirty(ATile tile)
    {
        // as gives null for a null tile or a non-rail one, so both are skipped.
        ARailTile rail = tile as ARailTile;
        if (rail != null)
        {
            rail.SetOwnConnectionListDirty();
        }
    }
}
