/*
 * The open sides of a tile, one flag per side. The names follow the rail code (ARailTile's corner
 * and triple rotations): Right is the +x grid side, Left the -x side, Up the -y grid side and
 * Down the +y side. Grid y grows downward on screen (world z = -y), so Up is the side drawn at the
 * top of the screen; GetClockwiseDir (Up -> Right -> Down -> Left) turns clockwise on screen.
 * None means no side (not adjacent); Invalid marks a bad input such as a missing tile.
 */
using System;

[Flags]
public enum ETileDir
{
    None = 0,
    Up = 1,
    Right = 2,
    Down = 4,
    Left = 8,
    Invalid = 16
}
