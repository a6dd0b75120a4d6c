// Level model rules: grid strings, build counts, tile paths.
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class LevelModelTests
{
    /// <summary>
    /// Two rows split by "|", three cells per row ended by ";", used by both the build count and
    /// tile path tests.
    /// </summary>
    const string Grid = "L$,,,0;E!$,,;E!$,,;|R$,1,;E!$,,;O,,,3;";
    /// <summary>
    /// Reaches private instance fields, which NewManager sets through reflection.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void CellFormatRoundTrips()
    {
        string grid = "R!\\&,3,2,5,-1;D;N$,,,1,4,0;|O,1,;T$,2,0;S!?,,;";
        TileData[,] cells = LevelBuilder.DeserializeTileData(grid);
        // The first dimension is x and the second y: 3 columns, 2 rows.
        Assert.Equal((3, 2), (cells.GetLength(0), cells.GetLength(1)));
        // A "D;" cell becomes null, and the rebuild below writes a null cell back as "D;".
        Assert.Null(cells[1, 0]);
        TileData t = cells[0, 0];
        Assert.True(t.Type == ETileType.Rail && t.IsRemovable && t.TripleLeftTurn && t.RailVariant == ERailVariant.Triple);
        Assert.Equal((3, 2, 5, -1), (t.Rotation, t.GroupID, t.Values[0], t.Values[1]));
        Assert.Equal((new Vector2Int(2, 1), -1), (cells[2, 1].Position, cells[0, 1].GroupID));

        string back = "";
        // Rows are rebuilt in y order with "|" before every row but the first, so the result must
        // equal the input exactly.
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 3; x++)
                back += (x == 0 && y > 0 ? "|" : "") + (cells[x, y] == null ? "D;" : cells[x, y].SerializeTileData());
        Assert.Equal(grid, back);
    }

    [Fact]
    public void BuildCountsFollowSwaps()
    {
        // A Level built with null data, from the cells alone.
        var level = new Level(null, LevelBuilder.DeserializeTileData(Grid));
        level.SetRailCount(3); level.SetSemaphoreCount(1);
        // Starting from 3 rails and 1 semaphore, Empty to Semaphore gives (2, 0), Semaphore to
        // Rail gives back only the semaphore, (2, 1), Empty to Rail gives (1, 1), and each Rail to
        // Empty returns a rail, ending at (3, 1).
        level.UpdateBuildCount(ETileType.Empty, ETileType.Semaphore);
        Assert.Equal((2, 0), (level.RailCount, level.SemaphoreCount));
        level.UpdateBuildCount(ETileType.Semaphore, ETileType.Rail);
        level.UpdateBuildCount(ETileType.Empty, ETileType.Rail);
        Assert.Equal((1, 1), (level.RailCount, level.SemaphoreCount));
        level.UpdateBuildCount(ETileType.Rail, ETileType.Empty);
        level.UpdateBuildCount(ETileType.Rail, ETileType.Empty);
        Assert.Equal((3, 1), (level.RailCount, level.SemaphoreCount));
    }

    static Level NewLevel(LevelData data)
    {
        var level = new Level(data, LevelBuilder.DeserializeTileData(data.LevelStructure));
        for (int y = 0; y < level.YSize; y++)
            for (int x = 0; x < level.XSize; x++)
                (level.Tiles[x, y] = new GameObject("t").AddComponent<EmptyTile>()).EditorInitialize(level.GetInitialTileData(x, y));
        level.SetRailCount(data.RailCount);
        level.SetSemaphoreCount(data.SemaphoreCount);
        return level;
    }

    static LevelManager NewManager(out LevelData data)
    {
        Host.Reset();
        data = ScriptableObject.CreateInstance<LevelData>();
        (data.LevelStructure, data.RailCount, data.SemaphoreCount) = (Grid, 3, 1);
        var tileList = ScriptableObject.CreateInstance<TileList>();
        var dict = new TileTypeDictionary();
        var tpl = new GameObject("tpl").AddComponent<EmptyTile>();
        // All three types share one template object.
        dict[ETileType.Empty] = dict[ETileType.Rail] = dict[ETileType.Semaphore] = tpl;
        // Private fields are filled by reflection, and the UndoManager is given this manager.
        typeof(TileList).GetField("m_TileDictionary", Any).SetValue(tileList, dict);
        var mgr = new GameObject("lm").AddComponent<LevelManager>(); var t = typeof(LevelManager);
        t.GetField("m_TileList", Any).SetValue(mgr, tileList);
        t.GetField("m_LevelBuilder", Any).SetValue(mgr, new LevelBuilder());
        t.GetField("m_UndoMgr", Any).SetValue(mgr, new UndoManager(mgr));
        typeof(LevelManager).GetProperty("CurrentLevel").SetValue(mgr, NewLevel(data));
        return mgr;
    }

    [Fact]
    public void TilePathCoversSkippedTiles()
    {
        Level level = NewManager(out _).CurrentLevel;
        // From (0, 0) to (2, 1) the path fills in the skipped cells: 4 tiles, each one unit from
        // the last, ending at the target.
        var path = level.GetTilePath(level.GetTile(0, 0), level.GetTile(2, 1));
        Assert.Equal(4, path.Count);
        Assert.Same(level.GetTile(2, 1), path[3]);
        for (int i = 1; i < 4; i++)
            Assert.Equal(1f, (path[i].Position - path[i - 1].Position).magnitude);
        // With no start tile the path holds a single tile.
        Assert.Single(level.GetTilePath(null, level.GetTile(1, 1)));
    }
}
