/*
 * Conversions between tile rotations, open sides (ETileDir), grid steps and world vectors.
 * A grid step (x, y) is a world vector (x, 0, -y). Rotation r turns a tile by -90 * r degrees
 * about the world y axis, so rotations 0/1/2/3 face grid (1,0)/(0,-1)/(-1,0)/(0,1): screen right,
 * up, left and down. In ETileDir names (see ETileDir) those sides are Right, Up, Left and Down.
 */
using UnityEngine;

public static class DirHelper
{
    // ------------------------------------------------------------------------
    // Rotations
    // ------------------------------------------------------------------------

    public static ETileDir GetDirFromRotation(int rotation)
    {
        switch (((rotation % 4) + 4) % 4)
        {
            case 0: return ETileDir.Right;
            case 1: return ETileDir.Up;
            case 2: return ETileDir.Left;
            default: return ETileDir.Down;
        }
    }

    public static int GetRotationFromDir(ETileDir dir)
    {
        switch (dir)
        {
            case ETileDir.Up: return 1;
            case ETileDir.Left: return 2;
            case ETileDir.Down: return 3;
            default: return 0;
        }
    }

    public static Vector2Int GetLogicDirectionFromRotation(int rotation)
    {
        return GetLogicDirectionFromDir(GetDirFromRotation(rotation));
    }

    public static int GetRotationFromLogicDirection(Vector2Int direction)
    {
        return GetRotationFromDir(GetDirFromLogicDirection(direction));
    }

    public static Vector3 GetWorldDirectionFromRotation(int rotation)
    {
        return LogicToWorld(GetLogicDirectionFromRotation(rotation));
    }

    // ------------------------------------------------------------------------
    // Sides
    // ------------------------------------------------------------------------

    public static ETileDir GetClockwiseDir(ETileDir dir)
    {
        switch (dir)
        {
            case ETileDir.Up: return ETileDir.Right;
            case ETileDir.Right: return ETileDir.Down;
            case ETileDir.Down: return ETileDir.Left;
            case ETileDir.Left: return ETileDir.Up;
            default: return dir;
        }
    }

    public static ETileDir GetCounterClockwiseDir(ETileDir dir)
    {
        switch (dir)
        {
            case ETileDir.Up: return ETileDir.Left;
            case ETileDir.Left: return ETileDir.Down;
            case ETileDir.Down: return ETileDir.Right;
            case ETileDir.Right: return ETileDir.Up;
            default: return dir;
        }
    }

    public static ETileDir GetInverseDir(ETileDir dir)
    {
        switch (dir)
        {
            case ETileDir.Up: return ETileDir.Down;
            case ETileDir.Down: return ETileDir.Up;
            case ETileDir.Left: return ETileDir.Right;
            case ETileDir.Right: return ETileDir.Left;
            default: return dir;
        }
    }

    /// <summary>
    /// The side of from that faces to: None when the tiles are not neighbours, Invalid when one is missing.
    /// </summary>
    public static ETileDir GetDirToTarget(ATile from, ATile to)
    {
        if (from == null || to == null)
        {
            return ETileDir.Invalid;
        }

        return GetDirFromLogicDirection(to.Position - from.Position);
    }

    // ------------------------------------------------------------------------
    // Grid steps
    // ------------------------------------------------------------------------

    /// <summary>
    /// The side a tile is entered through by a car moving along forward.
    /// </summary>
    public static ETileDir GetIncomingDirFromLogicDirection(Vector2Int forward)
    {
        return GetInverseDir(GetDirFromLogicDirection(forward));
    }

    public static ETileDir GetDirFromLogicDirection(Vector2Int direction)
    {
        if (direction == new Vector2Int(1, 0))
        {
            return ETileDir.Right;
        }
        if (direction == new Vector2Int(-1, 0))
        {
            return ETileDir.Left;
        }
        if (direction == new Vector2Int(0, 1))
        {
            return ETileDir.Down;
        }
        if (direction == new Vector2Int(0, -1))
        {
            return ETileDir.Up;
        }
        return ETileDir.None;
    }

    public static Vector2Int GetLogicDirectionFromDir(ETileDir dir)
    {
        Vector2Int result = Vector2Int.zero;
        if ((dir & ETileDir.Right) != 0)
        {
            result += new Vector2Int(1, 0);
        }
        if ((dir & ETileDir.Left) != 0)
        {
            result += new Vector2Int(-1, 0);
        }
        if ((dir & ETileDir.Down) != 0)
        {
            result += new Vector2Int(0, 1);
        }
        if ((dir & ETileDir.Up) != 0)
        {
            result += new Vector2Int(0, -1);
        }
        return result;
    }

    /// <summary>
    /// The unit step from one tile towards another, along the axis with the larger distance.
    /// </summary>
    public static Vector2Int GetNormalizedLogicDirection(ATile from, ATile to)
    {
        if (from == null || to == null)
        {
            return Vector2Int.zero;
        }

        return GetUnitStep(to.Position - from.Position);
    }

    public static Vector2Int GetUnitStep(Vector2Int delta)
    {
        if (delta == Vector2Int.zero)
        {
            return Vector2Int.zero;
        }
        if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
        {
            return new Vector2Int(delta.x > 0 ? 1 : -1, 0);
        }
        return new Vector2Int(0, delta.y > 0 ? 1 : -1);
    }

    // ------------------------------------------------------------------------
    // World
    // ------------------------------------------------------------------------

    /// <summary>
    /// The world vector of one side, or the sum of several (a corner gives the diagonal between its two sides).
    /// </summary>
    public static Vector3 GetWorldDirectionFromDir(ETileDir dir)
    {
        return LogicToWorld(GetLogicDirectionFromDir(dir));
    }

    public static Vector3 LogicToWorld(Vector2Int v)
    {
        return new Vector3(v.x, 0f, -v.y);
    }
}
