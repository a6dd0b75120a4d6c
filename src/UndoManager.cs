/*
 * Undo for the build phase. A press or drag opens a modification list (CreateNewModList), the
 * build states record each tile's data before they change it (PushTileData), and the release
 * closes the list (UpdateStack) as one undo step. Undoing a step puts its tiles back as recorded;
 * UndoToStartState (the Clear button) puts the whole level back as it started.
 */
using System.Collections.Generic;
using LanreTec;

public class UndoManager
{
    private readonly LevelManager m_LevelMgr;
    private readonly List<List<TileData>> m_Stack = new List<List<TileData>>();
    private List<TileData> m_CurrentModList;
    private bool m_CanClearLevel;

    public readonly AEvent OnUndoPerformed = new AEvent();
    public readonly AEvent OnClearPerformed = new AEvent();
    public readonly AEvent<bool> OnClearSetActive = new AEvent<bool>();
    public readonly AEvent<int> OnStackCountChanged = new AEvent<int>();

    public bool CanUndo { get { return m_Stack.Count > 0; } }
    public bool CanClearLevel { get { return m_CanClearLevel; } }

    public UndoManager(LevelManager levelMgr)
    {
        m_LevelMgr = levelMgr;
    }

    // ------------------------------------------------------------------------
    // Recording
    // ------------------------------------------------------------------------

    public void CreateNewModList()
    {
        CloseCurrentModList();
        m_CurrentModList = new List<TileData>();
    }

    /// <summary>
    /// Records the tile as it is now, including a rail's current triple turn.
    /// </summary>
    public void PushTileData(ATile tile, bool keepFirst)
    {
        if (tile == null)
        {
            return;
        }

        TileData data = new TileData(tile.Data);
        ARailTile rail = tile as ARailTile;
        if (rail != null)
        {
            data.TripleLeftTurn = rail.TripleLeftTurn;
        }
        PushTileData(data, keepFirst);
    }

    /// <summary>
    /// Records a copy of data in the open list. With keepFirst, a position already recorded in
    /// the list keeps its first (oldest) record.
    /// </summary>
    public void PushTileData(TileData data, bool keepFirst)
    {
        if (data == null)
        {
            return;
        }

        if (m_CurrentModList == null)
        {
            m_CurrentModList = new List<TileData>();
        }

        if (keepFirst && m_CurrentModList.Exists(d => d.Position == data.Position))
        {
            return;
        }
        m_CurrentModList.Add(new TileData(data));
    }

    /// <summary>
    /// Closes the open list: it becomes an undo step when any of its tiles changed.
    /// </summary>
    public void UpdateStack()
    {
        CloseCurrentModList();
        OnStackCountChanged.Invoke(m_Stack.Count);
    }

    private void CloseCurrentModList()
    {
        List<TileData> modList = m_CurrentModList;
        m_CurrentModList = null;

        Level level = m_LevelMgr.CurrentLevel;
        if (modList == null || level == null)
        {
            return;
        }

        modList.RemoveAll(data => IsInState(level.GetTile(data.Position), data));
        if (modList.Count > 0)
        {
            m_Stack.Add(modList);
            SetClearActive();
        }
    }

    // ------------------------------------------------------------------------
    // Undoing
    // ------------------------------------------------------------------------

    public void UndoLastModification()
    {
        CloseCurrentModList();
        if (m_Stack.Count == 0)
        {
            return;
        }

        List<TileData> modList = m_Stack[m_Stack.Count - 1];
        m_Stack.RemoveAt(m_Stack.Count - 1);

        Level level = m_LevelMgr.CurrentLevel;
        for (int i = modList.Count - 1; i >= 0; i--)
        {
            RestoreTile(level, modList[i]);
        }
        m_LevelMgr.UpdateDirtyNeighbourLists(false);

        OnStackCountChanged.Invoke(m_Stack.Count);
        OnUndoPerformed.Invoke();
    }

    public void UndoToStartState()
    {
        Level level = m_LevelMgr.CurrentLevel;
        if (level != null)
        {
            for (int y = 0; y < level.YSize; y++)
            {
                for (int x = 0; x < level.XSize; x++)
                {
                    TileData initial = level.GetInitialTileData(x, y);
                    if (initial != null)
                    {
                        RestoreTile(level, initial);
                    }
                }
            }
            level.SetRailCount(level.Data.RailCount);
            level.SetSemaphoreCount(level.Data.SemaphoreCount);
            m_LevelMgr.UpdateDirtyNeighbourLists(false);
        }

        ResetUndoStack();
        OnClearPerformed.Invoke();
    }

    public void ResetUndoStack()
    {
        m_Stack.Clear();
        m_CurrentModList = null;
        m_CanClearLevel = false;

        OnClearSetActive.Invoke(false);
        OnStackCountChanged.Invoke(0);
    }

    public void SetClearActive()
    {
        m_CanClearLevel = true;
        OnClearSetActive.Invoke(true);
    }

    private void RestoreTile(Level level, TileData data)
    {
        ATile tile = level.GetTile(data.Position);
        if (tile == null || IsInState(tile, data))
        {
            return;
        }

        ETileType prevType = tile.Type;
        ATile newTile = m_LevelMgr.levelBuilder.TrySwapTile(data, level, m_LevelMgr.TileList, m_LevelMgr.CurrentWorldPalette, true);
        if (newTile != null)
        {
            level.UpdateBuildCount(prevType, data.Type);
        }
    }

    private static bool IsInState(ATile tile, TileData data)
    {
        if (tile == null || !tile.Data.Equals(data))
        {
            return false;
        }

        ARailTile rail = tile as ARailTile;
        return rail == null || rail.RailVariant != ERailVariant.Triple || rail.TripleLeftTurn == data.TripleLeftTurn;
    }
}
