// Level model rules: directions, grid strings, build counts, tile paths, undo/clear, saved input.
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class LevelModelTests
{
    const string Grid = "L$,,,0;E!$,,;E!$,,;|R$,1,;E!$,,;O,,,3;";
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void DirectionConversionsAgree()
    {
        // Rotation 1 faces screen up: grid (0,-1), world +z.
        Assert.Equal(new Vector2Int(0, -1), DirHelper.GetLogicDirectionFromRotation(1));
        Assert.Equal(new Vector3(0, 0, 1), DirHelper.GetWorldDirectionFromRotation(1));
        for (int r = 0; r < 4; r++)
        {
            ETileDir d = DirHelper.GetDirFromRotation(r);
            Assert.Equal(r, DirHelper.GetRotationFromLogicDirection(DirHelper.GetLogicDirectionFromDir(d)));
            Assert.Equal(d, DirHelper.GetCounterClockwiseDir(DirHelper.GetClockwiseDir(d)));
            Assert.Equal(DirHelper.GetInverseDir(d), DirHelper.GetClockwiseDir(DirHelper.GetClockwiseDir(d)));
        }
        Assert.Equal(ETileDir.Left, DirHelper.GetIncomingDirFromLogicDirection(new Vector2Int(1, 0)));
        Assert.Equal(new Vector3(1, 0, -1), DirHelper.GetWorldDirectionFromDir(ETileDir.Right | ETileDir.Up));
    }

    [Fact]
    public void CornerRotationsOpenTowardsTheirNeighbours()
    {
        // As ARailTile.SetRotationCorner picks them (x: right/left, y: below/above).
        var cases = new[] { (1, 1, ETileDir.Right), (-1, 1, ETileDir.Up), (-1, -1, ETileDir.Left), (1, -1, ETileDir.Down) };
        foreach (var (x, y, d) in cases)
            Assert.Equal(DirHelper.GetDirFromLogicDirection(new Vector2Int(x, 0)) | DirHelper.GetDirFromLogicDirection(new Vector2Int(0, y)),
                d | DirHelper.GetClockwiseDir(d));
    }

    [Fact]
    public void CellFormatRoundTrips()
    {
        string grid = "R!\\&,3,2,5,-1;D;N$,,,1,4,0;|O,1,;T$,2,0;S!?,,;";
        TileData[,] cells = LevelBuilder.DeserializeTileData(grid);
        Assert.Equal((3, 2), (cells.GetLength(0), cells.GetLength(1)));
        Assert.Null(cells[1, 0]);
        TileData t = cells[0, 0];
        Assert.True(t.Type == ETileType.Rail && t.IsRemovable && t.TripleLeftTurn && t.RailVariant == ERailVariant.Triple);
        Assert.Equal((3, 2, 5, -1), (t.Rotation, t.GroupID, t.Values[0], t.Values[1]));
        Assert.Equal((new Vector2Int(2, 1), -1), (cells[2, 1].Position, cells[0, 1].GroupID));

        string back = "";
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 3; x++)
                back += (x == 0 && y > 0 ? "|" : "") + (cells[x, y] == null ? "D;" : cells[x, y].SerializeTileData());
        Assert.Equal(grid, back);
    }

    [Fact]
    public void BuildCountsFollowSwaps()
    {
        var level = new Level(null, LevelBuilder.DeserializeTileData(Grid));
        level.SetRailCount(3); level.SetSemaphoreCount(1);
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
        dict[ETileType.Empty] = dict[ETileType.Rail] = dict[ETileType.Semaphore] = tpl;
        typeof(TileList).GetField("m_TileDictionary", Any).SetValue(tileList, dict);
        var mgr = new GameObject("lm").AddComponent<LevelManager>(); var t = typeof(LevelManager);
        t.GetField("m_TileList", Any).SetValue(mgr, tileList);
        t.GetField("m_LevelBuilder", Any).SetValue(mgr, new LevelBuilder());
        t.GetField("m_UndoMgr", Any).SetValue(mgr, new UndoManager(mgr));
        SetLevel(mgr, NewLevel(data));
        return mgr;
    }

    static void SetLevel(LevelManager m, Level l) => typeof(LevelManager).GetProperty("CurrentLevel").SetValue(m, l);

    static string Types(Level l)
    {
        string s = "";
        for (int y = 0; y < l.YSize; y++)
            for (int x = 0; x < l.XSize; x++)
                s += l.Tiles[x, y].Type + "/" + l.Tiles[x, y].Rotation + " ";
        return s;
    }

    [Fact]
    public void TilePathCoversSkippedTiles()
    {
        Level level = NewManager(out _).CurrentLevel;
        var path = level.GetTilePath(level.GetTile(0, 0), level.GetTile(2, 1));
        Assert.Equal(4, path.Count);
        Assert.Same(level.GetTile(2, 1), path[3]);
        for (int i = 1; i < 4; i++)
            Assert.Equal(1f, (path[i].Position - path[i - 1].Position).magnitude);
        Assert.Single(level.GetTilePath(null, level.GetTile(1, 1)));
    }

    [Fact]
    public void SavedInputLoadsBackIntoLevel()
    {
        LevelManager mgr = NewManager(out LevelData data);
        Level level = mgr.CurrentLevel;
        mgr.TileSwap(level.GetTile(1, 0), ETileType.Rail);
        mgr.TileSwap(level.GetTile(0, 1), ETileType.Semaphore); // on the fixed rail
        string saved = level.SaveUserInput();
        Assert.Equal("D;R!$,,;E!$,,;|S$,1,;E!$,,;D;", saved);

        Level fresh = NewLevel(data);
        SetLevel(mgr, fresh);
        object[] args = { saved, null, null, null };
        Assert.True((bool)typeof(LevelManager).GetMethod("LoadSolution", Any).Invoke(mgr, args));
        Assert.Equal((2, 0, Types(level)), (fresh.RailCount, fresh.SemaphoreCount, Types(fresh)));
        Assert.False(fresh.GetTile(0, 1).Data.IsRemovable);
    }

    [Fact]
    public void UndoStepsAndClear()
    {
        LevelManager mgr = NewManager(out _);
        Level level = mgr.CurrentLevel;
        UndoManager undo = mgr.UndoMgr;
        string start = Types(level);

        undo.CreateNewModList(); // one drag over two tiles
        foreach (int x in new[] { 1, 2 })
        {
            undo.PushTileData(level.GetTile(x, 0), true);
            mgr.TileSwap(level.GetTile(x, 0), ETileType.Rail);
        }
        undo.UpdateStack();
        undo.CreateNewModList(); // a press that changes nothing is no step
        undo.PushTileData(level.GetTile(1, 1), true);
        undo.CreateNewModList();
        undo.PushTileData(level.GetTile(0, 1), true);
        mgr.TileSwap(level.GetTile(0, 1), ETileType.Semaphore);
        undo.UpdateStack();
        Assert.True(undo.CanUndo && undo.CanClearLevel);

        undo.UndoLastModification();
        Assert.Equal((1, 1), (level.RailCount, level.SemaphoreCount));
        Assert.Equal(ETileType.Rail, level.GetTile(0, 1).Type);
        undo.UndoLastModification();
        Assert.Equal((start, 3), (Types(level), level.RailCount));
        Assert.False(undo.CanUndo);

        mgr.TileSwap(level.GetTile(1, 1), ETileType.Rail);
        undo.SetClearActive();
        undo.UndoToStartState();
        Assert.Equal((start, 3, 1), (Types(level), level.RailCount, level.SemaphoreCount));
        Assert.False(undo.CanUndo || undo.CanClearLevel);
    }
}
