/*
 * Base for grid tiles that binds a TileData record to a scene object. Initialize stores the data,
 * places the object at (X, 0, -Y), turns it to the stored rotation, remembers the level, and then
 * calls the subclass hook. Rotation changes go through Data.SetRotation, and the transform is
 * turned and HandleRotationSet called only when that call reports a change.
 */
using UnityEngine;

[SelectionBase]
public abstract class ATile : LanreTec.CachedMonoBehaviour
{
    public TileData Data { get; private set; }

    protected bool m_AvoidUndo;

    public Vector2Int Position { get { return Data.Position; } }
    public int X { get { return Data.X; } }
    public int Y { get { return Data.Y; } }
    public int Rotation { get { return Data.Rotation; } }
    public ETileType Type { get { return Data.Type; } }
    public Level Level { get; private set; }


    // INITIALIZATION ///////////////////////////////////////////////////////////////

    #region Initialization

    public void EditorInitialize(TileData data)
    {
        Setup(data);
    }

    public void Initialize(TileData data, Level level, TileList tileList, WorldPalette palette, bool avoidUndo = false, bool playerTile = false, bool isPlaymode = true)
    {
        Setup(data);

        // Grid Y maps to negative world Z: a tile at (3,2) sits at (3, 0, -2).
        Transform.localPosition = GetWorldPosition();
        this.Level = level;
        SetAvoidUndoFlag(avoidUndo);

        HandleInitialization(palette, tileList, playerTile, level);
    }

    /// <summary>
    /// Null data is allowed here; the object is then neither rotated nor renamed.
    /// </summary>
    void Setup(TileData data)
    {
        Data = data;

        if (Data != null)
        {
            Rotate(Rotation);
            gameObject.name = Data.ToString();
        }
    }

    protected virtual void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null){ }

    public void InitializeAfterLoad()
    {
        HandleInitializeAfterLoad();
    }

    protected virtual void HandleInitializeAfterLoad() { }

    public void Uninitialize(bool avoidUndo = false, bool playerTile = false)
    {
        SetAvoidUndoFlag(avoidUndo);
        HandleUninitialization(playerTile);
    }

    protected virtual void HandleUninitialization(bool playerTile = false) { }

    #endregion

    // WORLD DATA ///////////////////////////////////////////////////////////////////

    #region WorldData

    public Vector3 GetWorldPosition() { return new Vector3 (X, 0f, -Y); }

    public void SetRotation(ETileDir dir, bool force = false)
    {
        int rotInd = DirHelper.GetRotationFromDir(dir);
        SetRotation(rotInd, force);
    }

    public void SetRotation(int index, bool force = false)
    {

        // When Data rejects the rotation or leaves it unchanged, the transform and hook are left
        // alone.
        if (Data.SetRotation(index, force))
        {
            Rotate(Rotation);
            HandleRotationSet();
        }
    }

    /// <summary>
    /// Stores the given array itself, not a copy, then notifies subclasses.
    /// </summary>
    public void SetValues(int[] v){
        Data.Values = v;
        HandleValuesSet();
    }

    protected virtual void HandleValuesSet(){
    }

    protected virtual void HandleRotationSet() { }

    protected void Rotate(int rotationIndex)
    {
        // Each rotation step is -90 degrees about world up; index 2 gives -180.
        Transform.rotation = Quaternion.Euler(Vector3.up * -90f * rotationIndex);
    }

    public Vector2Int GetLogicDirection(){ return DirHelper.GetLogicDirectionFromRotation(Rotation); }
    public Vector3 GetWorldDirection() { return DirHelper.GetWorldDirectionFromRotation(Rotation); }

    public void SetAvoidUndoFlag(bool avoid){ m_AvoidUndo = avoid; }

    #endregion
}
