/*
 * Loads a puzzle level and unloads it, and handles tile edits on it. LoadLevel looks up the world
 * and palette, builds the tile grid through LevelBuilder, picks the first selection, sizes the
 * floor and replays saved player input. It then raises OnLevelLoaded and builds the decoration
 * scene. UnloadLevel raises its events around clearing the cars and tiles. Tile changes go through
 * TileSwap, which checks CanPlaceTile against the level's remaining rail and semaphore counts.
 * LateUpdate then rebuilds the connection lists of changed rail tiles once per frame.
 * CurrentLevel, the current palette and the clear flag are the state these calls share.
 */
using LanreTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

public class LevelManager : AModule
{
    [SerializeField]
    private HintSystem m_HintSystem;

    [SerializeField]
    private LevelSelectData m_LevelSelectData;

    [SerializeField]
    private TileList m_TileList;

    public Light FallbackLight;

    [SerializeField]
    private Transform m_CurrentLevelDir;

    [Space]
    [SerializeField]
    private Transform m_FloorBaseTransform;
    [SerializeField]
    private MeshRenderer m_FloorBaseRenderer;
    [SerializeField]
    private GridMeshUtil m_FloorBaseGridMeshUtil;

    [SerializeField]
    private SelectionMarker m_SelectionMarker;

    [Space]
    [SerializeField]
    private ParticleSystem m_VFXRailPlacement;

    [SerializeField]
    private CloudsOverlay m_CloudsOverlay;

    // Data Members
    private LevelBuilder m_LevelBuilder;
    private UndoManager m_UndoMgr;
    /// <summary>
    /// Only one decoration instance exists at a time. LoadDecoration and UnloadLevel destroy the
    /// previous one before it is replaced or dropped.
    /// </summary>
    private DecorationScene m_CurrentDecoration;
    private WorldData m_CurrentWorld;
    /// <summary>
    /// GenerateLevel clears this flag and LoadUserInput sets it when restored input changes the
    /// rail or semaphore budget. SetUndoClearActive reads it.
    /// </summary>
    private bool m_ShouldClearBeActive;

    /// <summary>
    /// Resolved in LoadLevel and used for floor colours and every tile swap until the next load.
    /// </summary>
    private WorldPalette m_CurrentWorldPalette;

    // Expose properties
    #region Exposed Properties

    public HintSystem HintSystem { get { return m_HintSystem; } }
    public LevelSelectData LevelSelectData { get { return m_LevelSelectData; } }
    public TileList TileList { get { return m_TileList; } }
    
    public ATile LastValidSelectedTile { get; private set; }
    public ATile CurrentSelectedTile { get; private set; }

    public SemaphoreTile SemaphoreGizmo { get; private set; }

    public Transform CurrentLevelDir { get { return m_CurrentLevelDir; } }

    public SelectionMarker SelectionMarker { get { return m_SelectionMarker; } }

    public CloudsOverlay CloudsOverlay { get { return m_CloudsOverlay;  } }

    public Level CurrentLevel { get; private set; }

    public readonly AEvent<Level> OnLevelLoaded = new AEvent<Level>();
    public readonly AEvent<Level> OnLevelAboutToUnload = new AEvent<Level>();
    public readonly AEvent OnLevelUnloaded = new AEvent();
    public readonly AEvent OnPlayerInteractionFinished = new AEvent();

    #endregion
    
    // Expose Fields
    public LevelBuilder levelBuilder { get { return m_LevelBuilder; } }
    public UndoManager UndoMgr { get { return m_UndoMgr; } }
    
    public WorldData CurrentWorld { get { return m_CurrentWorld; } }

    public bool ShouldBeClearActive { get { return m_ShouldClearBeActive; } }

    public WorldPalette CurrentWorldPalette { get { return m_CurrentWorldPalette; } }
    protected override void HandleInitialization()
    {
        // HintSystem is initialized last and receives the tile list assigned in the inspector.
        m_LevelBuilder = new LevelBuilder();
        m_UndoMgr = new UndoManager(this);
        m_SelectionMarker.Initialize();
        m_LevelSelectData.SetLevelsNumber();
        m_LevelSelectData.SetStoryCardsNumbers();
        m_HintSystem.Initialize(this.TileList);
    }

    protected override void HandleUninitialization()
    {
        m_SelectionMarker.Uninitialize();
        // forceUnload is false, so tiles and cars are removed with deferred Destroy.
        UnloadLevel(false);
    }

    private void LateUpdate()
    {
        // Runs after every Update, so tiles marked dirty during the frame get their connection
        // lists rebuilt once per frame. Clean tiles are skipped because force is false.
        UpdateDirtyNeighbourLists(false);
    }

    public void CreateHint()
    {
        m_HintSystem.CreateHint();
    }

    public void LoadLevel(LevelData data, bool isReloading, bool isTesting = false)
    {
        // World and palette are looked up even when data is null.
        m_CurrentWorld = LevelSelectData.GetWorld(data);
        m_CurrentWorldPalette = LevelSelectData.GetPaletteForLevel(data);
         
        // Without data no grid is built, so CurrentLevel keeps its previous value, which is null
        // after UnloadLevel.
        if (data != null)
        {
            GenerateLevel(data, m_CurrentWorldPalette);
            m_SelectionMarker.GetColorsFromPalette(m_CurrentWorldPalette);
            AppManager.Instance.Game.UIMgr.GameCursor.GetColorsFromPalette(m_CurrentWorldPalette);
        }

        // Listeners run after the grid and saved input are in place but before the decoration
        // scene exists.
        OnLevelLoaded.Invoke(CurrentLevel);

        if (data != null && !AppManager.Instance.Game.RunningTest)
        {
            // LoadDecoration has to run before LoadLevelDecorationData, because the latter writes
            // into the scene that LoadDecoration stores in m_CurrentDecoration.
            DecorationScene deco = Instantiate(LevelSelectData.FallbackDecorationScene);
            LoadDecoration(data, deco);
            LoadLevelDecorationData(data.LevelDecorationData, GetPalette(data), AppManager.Instance.Settings.FocusMode);
        }

    }

    private void LoadLevelDecorationData(LevelDecorationData ldd, WorldPalette palette, bool focusMode)
    {
        // With no decoration data, neither the floor position nor the shadow bounds are touched.
        if(ldd == null)
        {
            return;
        }

        m_CurrentDecoration.DecorationFloor.position = ldd.FloorPosition;

        // Focus mode skips props and river, but the floor position above and the shadow bounds
        // below are still applied.
        if (!focusMode)
        {
            for (int i = 0; i < ldd.DecorationObjects.Count; i++)
            {
                DecorationPrefab decorationPrefab = Instantiate(ldd.DecorationObjects[i].DecorationPrefab,
                                                                ldd.DecorationObjects[i].Position,
                                                                ldd.DecorationObjects[i].DecorationPrefab.transform.rotation,
                                                                m_CurrentDecoration.transform);

                // The prefab root gets the saved position and the prefab's own rotation. The saved
                // rotation and scale go only to the first child of ToScale.
                Transform toScale = decorationPrefab.ToScale;
                if (toScale != null && toScale.childCount > 0)
                {
                    toScale.GetChild(0).rotation = ldd.DecorationObjects[i].Rotation;
                    toScale.GetChild(0).localScale = ldd.DecorationObjects[i].Scale;
                }

                if (decorationPrefab.isCluster)
                {
                    for (int j = 0; j < decorationPrefab.m_Model.childCount; j++)
                    {
                        // ClusterValue is a bit mask with one bit per model child. For example, a
                        // value of 5 (binary 101) shows children 0 and 2 and hides child 1.
                        bool active = ((ldd.DecorationObjects[i].ClusterValue & (1 << j)) != 0);
                        decorationPrefab.m_Model.GetChild(j).gameObject.SetActive(active);
                    }
                }
            }
            if (ldd.RiverPoints.Length != 0)
            {
                // The line renderer takes the points in stored order. SetRiver must come before
                // InitializeRiver so the palette is applied to this renderer.
                LineRenderer newRenderer = Instantiate(m_CurrentDecoration.RiverPrefab, m_CurrentDecoration.transform).GetComponent<LineRenderer>();
                newRenderer.positionCount = ldd.RiverPoints.Length;
                newRenderer.SetPositions(ldd.RiverPoints);
                m_CurrentDecoration.SetRiver(newRenderer);
                m_CurrentDecoration.InitializeRiver(palette);
            }
        }

        var shadowMgr = AppManager.Instance.Game.CameraMgr.Shadows;
        shadowMgr.SetShadowBounds(ldd.ShadowOOB);
    }

    private void LoadDecoration(LevelData data, DecorationScene deco)
    {
        // Unity's overloaded bool check treats an already destroyed scene as false, so it is not
        // destroyed twice.
        if (m_CurrentDecoration && m_CurrentDecoration.gameObject)
        {
            Destroy(m_CurrentDecoration.gameObject);
        }

        m_CurrentDecoration = deco;

        if (m_CurrentDecoration != null)
        {
            // The null-conditional passes null floor texture data when the level has no decoration
            // data. The callers in this file have already checked data for null.
            m_CurrentDecoration.Initialize(GetPalette(data), data.LevelDecorationData?.FloorTextureData);
            var shadowMgr = AppManager.Instance.Game.CameraMgr.Shadows;
            shadowMgr.Initialize(m_CurrentDecoration.ShadowCapture, false);
            shadowMgr.RequestShadowCapture();
        }

        if (!AppManager.Instance.Game.Flow.DebugLoadLevel)
        {
            AppManager.Instance.Game.CameraMgr.SetIntroVCamera(AppManager.Instance.Settings.IsReduceMotionOn);
        }

        // The loading canvas is hidden at the end even when deco is null.
        AppManager.Instance.Game.UIMgr.LoadingCanvas.SetActive(false);
    }

    public void UnloadLevel(bool isReloading, bool forceUnload = false)
    {
        // Listeners see the level before its objects are removed. OnLevelUnloaded fires once
        // CurrentLevel is already null.
        OnLevelAboutToUnload.Invoke(CurrentLevel);
        ClearLevel(forceUnload);
        OnLevelUnloaded.Invoke();

        if (m_CurrentDecoration && m_CurrentDecoration.gameObject)
        {
            Destroy(m_CurrentDecoration.gameObject);
        }
    }

    private void GenerateLevel(LevelData levelData, WorldPalette palette)
    {
        // Cleared before LoadUserInput, which may set it again for the new level.
        m_ShouldClearBeActive = false;
        // The following steps read CurrentLevel, so this assignment comes first. LoadUserInput
        // runs last because it swaps tiles on the freshly built grid.
        CurrentLevel = m_LevelBuilder.GenerateLevel(levelData, TileList, m_CurrentLevelDir, palette);
        SetInitialSelection();
        UpdateFloorBase();
        Shader.SetGlobalColor("_CustomShadowsColor", palette.ShadowColor);
        LoadUserInput();
    }

    private void SetInitialSelection()
    {
        // An empty grid gets no selection. Otherwise the tile under the first car's start position
        // is chosen, or tile 0,0 when there are no cars. force makes the marker move even if that
        // tile was already selected.
        if(CurrentLevel.XSize > 0 && CurrentLevel.YSize > 0)
        {
            if (CurrentLevel.Data.Cars.Count > 0)
            {
                Vector2Int pos = CurrentLevel.Data.Cars[0].InitialPosition;
                ATile tile = CurrentLevel.GetTile(pos);
                SetSelectedTile(tile, true);
            }
            else
            {
                SetSelectedTile(CurrentLevel.Tiles[0, 0], true);
            }
        }
    }

    private bool LoadSolution(string solution, out EFailCode failCode, out int railCount, out int semaphoreCount)
    {
        // Counts start from the level's build budget and are adjusted for each cell the solution
        // changes. Every check runs before any swap, so a rejected solution leaves the grid
        // untouched.
        railCount = CurrentLevel.Data.RailCount;
        semaphoreCount = CurrentLevel.Data.SemaphoreCount;
        List<TileData> tilesToSwap = new List<TileData>();
        failCode = EFailCode.Unknown;
        TileData[,] structure = LevelBuilder.DeserializeTileData(solution);
        // The array's first dimension is X and its second is Y. Both must match the built level.
        if (structure.GetLength(1) != CurrentLevel.YSize || structure.GetLength(0) != CurrentLevel.XSize)
        {
            failCode = EFailCode.SizeInconsistency;
            Debug.LogWarning("LevelSolution has wrong size compared to LevelData " + CurrentLevel.Data.name);
            return false;
        }
        for (int y = 0; y < structure.GetLength(1); y++)
        {
            for (int x = 0; x < structure.GetLength(0); x++)
            {
                // Null cells in the deserialized grid are left as they are.
                if (structure[x, y] != null)
                {
                    TileData levelTile = CurrentLevel.GetTile(x, y).Data;
                    // Fixed tiles and obstacles must keep their type, except that a semaphore may
                    // replace them.
                    if (!levelTile.IsRemovable || levelTile.Type == ETileType.Obstacle) // checks if not removable tiles have been removed
                    {
                        if (levelTile.Type != structure[x, y].Type && structure[x, y].Type != ETileType.Semaphore)
                        {
                            failCode = EFailCode.TileInconsistency;
                            Debug.LogWarning("Not Removable tile has been removed by solution " + CurrentLevel.Data.name);
                            return false;
                        }
                    }
                    if (!levelTile.IsRemovable && levelTile.Type == structure[x, y].Type) // checks if not removable tiles have been modified
                    {
                        // A fixed tile of unchanged type must keep its rotation and variant. The
                        // triple-left-turn flag is checked only when the tile is not a switch
                        // rail.
                        if (levelTile.Rotation != structure[x, y].Rotation || levelTile.RailVariant != structure[x, y].RailVariant || (levelTile.TripleLeftTurn != structure[x, y].TripleLeftTurn && levelTile.Type != ETileType.SwitchRail))
                        {
                            failCode = EFailCode.TileInconsistency;
                            Debug.LogWarning("Rotation Locked tile has been modified " + CurrentLevel.Data.name);
                            return false;
                        }
                    }
                    if (!levelTile.IsRemovable && structure[x, y].Type == ETileType.Semaphore) // checks if not removable tiles have been modified
                    {
                        if (levelTile.Rotation != structure[x, y].Rotation
                            || levelTile.RailVariant != structure[x, y].RailVariant
                            || levelTile.TripleLeftTurn != structure[x, y].TripleLeftTurn)
                        {
                            failCode = EFailCode.TileInconsistency;
                            Debug.LogWarning("Unremovable tile has been modified: X = " + x + " Y = " + y);
                            return false;
                        }
                    }
                    // Every non-null cell is queued, including cells equal to the current tile.
                    tilesToSwap.Add(structure[x, y]);
                    // Example with budget 3 rails and 1 semaphore: a rail on an empty cell leaves
                    // 2 rails. A semaphore on another empty cell then uses a semaphore and a rail,
                    // leaving 1 rail and 0 semaphores. A semaphore on an existing rail uses only a
                    // semaphore.
                    if (structure[x, y].Type == ETileType.Rail && levelTile.Type == ETileType.Empty)
                    {
                        railCount--;
                    }
                    else if (structure[x, y].Type == ETileType.Semaphore && levelTile.Type == ETileType.Empty)
                    {
                        semaphoreCount--;
                        railCount--;
                    }
                    else if (structure[x, y].Type == ETileType.Semaphore && levelTile.Type == ETileType.Rail)
                    {
                        semaphoreCount--;
                    }

                    // These cases reverse the ones above: clearing a rail returns a rail, and
                    // clearing a semaphore returns a semaphore and a rail.
                    if (structure[x, y].Type == ETileType.Empty && levelTile.Type == ETileType.Rail)
                    {
                        railCount++;
                    }

                    if (structure[x, y].Type == ETileType.Empty && levelTile.Type == ETileType.Semaphore)
                    {
                        semaphoreCount++;
                        railCount++;
                    }
                    if (structure[x, y].Type == ETileType.Rail && levelTile.Type == ETileType.Semaphore)
                    {
                        semaphoreCount++;
                    }
                }
            }
        }
        // A negative count means the solution uses more pieces than the budget allows, so it is
        // rejected before any swap.
        if (railCount < 0 || semaphoreCount < 0)
        {
            Debug.LogWarning("Tile count inconsistency " + CurrentLevel.Data.name);
            failCode = EFailCode.TileCountError;
            return false;
        }
        for(int i = 0; i < tilesToSwap.Count; i++)
        {
            m_LevelBuilder.TrySwapTile(tilesToSwap[i], CurrentLevel, TileList, m_CurrentWorldPalette, false);
        }
        // The level's counts are overwritten with the values left after the solution is applied.
        CurrentLevel.SetRailCount(railCount);
        CurrentLevel.SetSemaphoreCount(semaphoreCount);
        return true;
    }

    private void LoadUserInput()
    {
        SaveManager saveMgr = AppManager.Instance.Save;

        if (CurrentLevel == null || CurrentLevel.Data == null)
        {
            return;
        }

        EFailCode failCode;
        int railCount, semaphoreCount;
        // With no level or no saved string the grid stays as generated. If LoadSolution rejects
        // the string, the fail code is discarded and the grid is also unchanged.
        string str = saveMgr.LoadUserInput(CurrentLevel.Data);
        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        if (LoadSolution(str, out failCode, out railCount, out semaphoreCount))
        {
            // Counts that differ from the budget show that the player had placed or removed
            // pieces, which makes the clear action available.
            if (CurrentLevel.Data.RailCount != railCount || CurrentLevel.Data.SemaphoreCount != semaphoreCount)
            {
                m_ShouldClearBeActive = true;
            }
        }
    }

    public void SetUndoClearActive()
    {
        // The undo history is emptied on every call. Clear is offered only when the restored save
        // changed the build counts.
        m_UndoMgr.ResetUndoStack();
        if (m_ShouldClearBeActive)
        {
            m_UndoMgr.SetClearActive();
        }
    }

    public bool LoadLevelSolution(out EFailCode failCode)
    {
        // The grid is returned to its start state first, because LoadSolution compares cells and
        // budget against the initial layout.
        m_UndoMgr.UndoToStartState();
        failCode = EFailCode.Unknown;

        if(CurrentLevel == null || CurrentLevel.Data == null || CurrentLevel.Data.LevelSolution == string.Empty)
        {
            // NoSolution is reported only when a level exists with an empty solution. A missing
            // level or data leaves the code as Unknown.
            if (CurrentLevel != null && CurrentLevel.Data != null && CurrentLevel.Data.LevelSolution == string.Empty)
            {
                failCode = EFailCode.NoSolution;
            }
            return false;
        }
        int railCount, semaphoreCount;
        if(LoadSolution(CurrentLevel.Data.LevelSolution, out failCode, out railCount, out semaphoreCount))
        {

            // A full rebuild is forced because LoadSolution swaps many tiles at once.
            UpdateDirtyNeighbourLists(true);
            m_UndoMgr.SetClearActive();
            return true;
        }
        return false;
    }

    public void SaveLevelSolution()
    {
        // Stores the player's current grid as the level's solution. A level must be loaded when
        // this is called.
        CurrentLevel.Data.LevelSolution = CurrentLevel.SaveUserInput();
    }
    
    public bool CanPlaceTile(ETileType from, ETileType to)
    {
        // Empty to Rail needs a rail left, and Empty to Semaphore needs a semaphore left. Any rail
        // or semaphore may become Empty, and Rail to Semaphore needs a semaphore left.
        if (from == ETileType.Empty)
        {
            return (to == ETileType.Rail && CurrentLevel.RailCount > 0) || (to == ETileType.Semaphore && CurrentLevel.SemaphoreCount > 0);
        }
        else if (to == ETileType.Empty)
        {
            return from == ETileType.Rail || from == ETileType.Semaphore;
        }
        else if(from == ETileType.Rail)
        {
            return to == ETileType.Semaphore && CurrentLevel.SemaphoreCount > 0;
        }
        else
        {
            // Semaphore to Rail is always allowed. Every other pair is refused, such as Obstacle
            // to anything or Rail to Rail.
            return from == ETileType.Semaphore && to == ETileType.Rail;
        }
    }

    public bool ResetTileToInitialState(ATile tile)
    {
        if (tile == null)
            return false;

        return ResetTileToInitialState(tile.X, tile.Y);
    }

    public bool ResetTileToInitialState(int x, int y)
    {
        if (CurrentLevel == null)
        {
            return false;
        }
        ATile levelTile = CurrentLevel.GetTile(x, y);
        if (levelTile == null || levelTile is ObstacleTile)
        {
            return false;
        }
        ARailTile railTile = levelTile as ARailTile;
        TileData tileData = CurrentLevel.GetInitialTileData(x, y);
        // Returns true only when the tile differs from its initial data and no car stands on it.
        // Obstacles and unchanged tiles return false.
        if (levelTile.Type != tileData.Type ||
            levelTile.Rotation != tileData.Rotation ||
            levelTile.Data.RailVariant != tileData.RailVariant ||
            levelTile.Data.TripleLeftTurn != tileData.TripleLeftTurn)
        {
            if (railTile == null || railTile.CurrentCar == null)
            {
                if (levelTile.Data.IsRemovable || levelTile.Type == ETileType.Semaphore)
                {

                    // The build counts change only for a change of type on a removable tile or a
                    // semaphore.
                    if (levelTile.Type != tileData.Type)
                    {
                        CurrentLevel.UpdateBuildCount(levelTile.Type, tileData.Type);
                    }
                }
                // After the swap, the initial rail data is forced onto the new tile and its
                // connections are rebuilt. True is returned even when the result is not a rail
                // tile.
                ARailTile newTile = m_LevelBuilder.TrySwapTile(x, y, tileData.Type, CurrentLevel, TileList, m_CurrentWorldPalette, false, false) as ARailTile;
                if (newTile != null)
                {
                    newTile.ForceRailData(tileData);
                    newTile.UpdateConnectionList();
                }
                return true;
            }
        }
        return false;
    }

    public void ResetPlayExecution()
    {
        // Cars are reset first, then every rail tile in the grid returns to its initial state.
        ResetCars();
        Level level = AppManager.Instance.Game.LevelMgr.CurrentLevel;
        for (int i = 0; i < level.XSize; i++)
        {
            for (int j = 0; j < level.YSize; j++)
            {
                ARailTile railTile = level.GetTile(i, j) as ARailTile;
                if (railTile != null)
                {
                    railTile.SetInitialState();
                }
            }
        }
    }

    public void ResetCars()
    {
        // CurrentLevel must be non-null. Null entries in the car list are skipped.
        for (int i = 0; i < CurrentLevel.Cars.Count; i++)
        {
            Car car = CurrentLevel.Cars[i];
            if (car != null)
            {
                car.ResetCar(false);
            }
        }
    }

    private void ClearLevel(bool forceUnload = false)
    {
        if (CurrentLevel != null)
        {
            // Cars are uninitialized before their objects are destroyed. Tiles follow the same
            // order.
            for (int i = 0; i < CurrentLevel.Cars.Count; i++)
            {
                Car car = CurrentLevel.Cars[i];
                if (car != null)
                {
                    car.Uninitialize();
                    Destroy(car.gameObject);
                }
            }
            for (int i = 0; i < CurrentLevel.YSize; i++)
            {
                for (int j = 0; j < CurrentLevel.XSize; j++)
                {
                    ATile tile = CurrentLevel.Tiles[j, i];
                    if (tile != null)
                    {
                        tile.Uninitialize(false, false);
                        // With forceUnload, DestroyImmediate removes the object within this call
                        // instead of at the end of the frame.
                        if (!forceUnload)
                        {
                            Destroy(tile.gameObject);
                        }
                        else
                        {
                            DestroyImmediate(tile.gameObject);
                        }
                    }
                }
            }
        }
        // CurrentLevel becomes null even if it already was.
        CurrentLevel = null;
    }

    /// <summary>
    /// Try to swap the target tile with a tile of type newType
    /// </summary>
    /// <param name="forceSwap">Forces swap by ignoring type orders and count restrictions</param>
    public ATile TileSwap(ATile target, ETileType newType,
                          bool forceSwap = false, bool playerTile = false)
    {
        // forceSwap bypasses the placement rules but still adjusts the build counts. A refused or
        // failed swap returns null and leaves the counts unchanged.
        ATile newTile = null;
        ETileType prevType = target.Data.Type;
        if (forceSwap || CanPlaceTile(prevType, newType))
        {
            newTile = m_LevelBuilder.TrySwapTile(target.X, target.Y, newType,
                CurrentLevel, TileList, m_CurrentWorldPalette, false, playerTile);
            if (newTile != null)
            {
                CurrentLevel.UpdateBuildCount(prevType, newType);
            }
        }
        return newTile;
    }
    /// <summary>
    /// Used when the player swap the tile, its differs from TileSwap simply because some VFX are instantiated.
    /// </summary>
    public ATile PlayerTileSwap(ATile target, ETileType newType)
    {
        // The effect is spawned only when the swap produced a tile, placed at the replaced tile's
        // position, and destroyed after one second.
        ATile newTile = TileSwap(target, newType, playerTile: true);
        if(newTile != null && m_VFXRailPlacement != null)
        {
            GameObject vfx = Instantiate(m_VFXRailPlacement).gameObject;
            vfx.transform.position = target.transform.position;
            Destroy(vfx, 1f);
        }
        return newTile;
    }

    private void UpdateFloorBase()
    {
        // The floor covers the grid plus a one-tile border on each side. For a 5 by 3 level, the
        // scale is 7 by 5 and the position is (2, 0, -1). This centres it on tile columns 0 to 4
        // and on rows placed along negative Z from 0 to -2.
        m_FloorBaseTransform.localScale = new Vector3(CurrentLevel.XSize + 2, m_FloorBaseTransform.localScale.y, CurrentLevel.YSize + 2);
        Vector3 pos = new Vector3((CurrentLevel.XSize / 2f) - 0.5f, 0, (-CurrentLevel.YSize / 2f) + 0.5f);
        m_FloorBaseTransform.localPosition = pos;

        // Texture tiling matches the floor size, giving one texture repeat per cell. Reading
        // material gives this renderer its own material instance.
        m_FloorBaseRenderer.material.mainTextureScale = new Vector2(CurrentLevel.XSize + 2, CurrentLevel.YSize + 2);

        WorldPalette palette = m_CurrentWorldPalette;
        m_FloorBaseRenderer.material.SetColor("_GridColor", palette.GridColor);

        m_FloorBaseGridMeshUtil.Refresh();
    }

    public WorldPalette GetPalette(LevelData data)
    {
        return LevelSelectData.GetPaletteForLevel(data);
    }

    public void UpdateDirtyNeighbourLists(bool force)
    {
        if(CurrentLevel != null)
        {
            for (int y = 0; y < CurrentLevel.YSize; y++)
            {
                for (int x = 0; x < CurrentLevel.XSize; x++)
                {
                    ARailTile tile = CurrentLevel.Tiles[x, y] as ARailTile;
                    // force rebuilds every rail tile. Non-rail tiles are skipped.
                    if (tile != null && tile.IsConnectionListDirty | force)
                    {
                        tile.UpdateConnectionList();
                    }
                }
            }
        }
    }
    public void SetSelectedTile(ATile tile, bool force, bool selectionMode = false)
    {
        // With force, the marker is repositioned even when the tile has not changed.
        if (CurrentSelectedTile != tile | force)
        {
            CurrentSelectedTile = tile;
            if (CurrentSelectedTile != null)
            {
                // A null selection clears CurrentSelectedTile but keeps the last non-null tile
                // here. The marker is still moved with the null tile.
                LastValidSelectedTile = CurrentSelectedTile;
            }

            this.SelectionMarker.SetPosition(CurrentSelectedTile);
        }
    }

    public void MarkPlayerInteractionFinished()
    {
        OnPlayerInteractionFinished.Invoke();
    }

    public void SetSemaphoreGizmo(SemaphoreTile gizmo)
    {
        // Only holds the reference. DeleteSemaphoreGizmo clears it without destroying the object.
        SemaphoreGizmo = gizmo;
    }

    public void DeleteSemaphoreGizmo()
    {
        SemaphoreGizmo = null;
    }

}
