/*
 * Base class for editor objects. Its rotation and destroy hooks are empty virtuals, and
 * GetEditorObjectUtility returns null here, so only subclasses that override it supply data.
 */
using UnityEngine;

/// <summary>
/// This represents an object that can be manipulated in the level editor, like a tile or car.
/// These objects are created as instances of the child classes TileLevelEditorObject and CarLevelEditorObject.
/// </summary>
public class LevelEditorObject : MonoBehaviour
{
    public Canvas Canvas;

    public virtual void Rotate()
    {

    }

    public virtual void RotateWithValue(int value)
    {

    }

    public virtual EditorObjectUtility GetEditorObjectUtility()
    {
        return null;
    }

    public virtual void OnLevelEditorObjectDestroy()
    {
        
    }
}
