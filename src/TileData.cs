/*
 * Serializable record of one grid tile: position, type, removability, rotation 0 to 3, rail
 * variant, triple turn direction, group ID and per-type integer values. The full constructor
 * applies type rules: tunnels, locomotives, barriers, switch rails and stations are never
 * removable, switch rails become Triple, tunnels become Straight, and some types default to group
 * 0. SerializeTileData writes a compact text token. Equals and HintEquals compare tiles while
 * allowing for rotation symmetry.
 */
using System;
using System.Linq;
using System.Text;

using UnityEngine;

[Serializable]
public class TileData {
  public Vector2Int Position;
  public ETileType Type;
  public bool IsRemovable;
  public bool TripleLeftTurn;
  public int Rotation;
  public ERailVariant RailVariant;

  public int X {
    get {
      return Position.x;
    }
  }

  public int Y {
    get {
      return Position.y;
    }
  }

  /// <summary>
  /// -1 means no group and is written as an empty field when serialized.
  /// </summary>
  public int GroupID = -1;

  /// <summary>
  /// The parameterless constructor keeps a one-element array, while the other constructors start
  /// with an empty one.
  /// </summary>
  public int[] Values = new int[1];

  public TileData() { }

  public TileData(int x, int y, ETileType type, bool isRemovable) {
    Position = new Vector2Int(x, y);
    Type = type;
    IsRemovable = isRemovable;
    Values = new int[0];
  }

  public TileData(int x, int y, ETileType type, bool isRotationLocked, bool isRemovable, bool tripleLeftTurn, int rotation, 
    int groupID, int[] values = null, ERailVariant railVariant = ERailVariant.Straight, bool isForcedMesh = false) {
    Position = new Vector2Int(x, y);
    Type = type;
    // A rotation-locked tile is never removable, whatever isRemovable says.
    IsRemovable = isRemovable && !isRotationLocked;
    Rotation = rotation;
    GroupID = groupID;
    Values = values != null ? values : new int[0];
    TripleLeftTurn = tripleLeftTurn;
    RailVariant = railVariant;

    if (type == ETileType.Tunnel || type == ETileType.Locomotive || type == ETileType.Barrier || type == ETileType.SwitchRail) {
      IsRemovable = false;
    } else if (type == ETileType.Station) {
      IsRemovable = false;
    }

    if (type == ETileType.SwitchRail) {
      RailVariant = ERailVariant.Triple;
    }

    if (type == ETileType.Tunnel) {
      RailVariant = ERailVariant.Straight;
    }

    UpdateGroupID();
  }

  private void UpdateGroupID() {
    if (GroupID == -1) {
      if (Type == ETileType.Tunnel
        || Type == ETileType.Barrier
        || Type == ETileType.PressurePlateRail
        || Type == ETileType.CarSwap) {
        GroupID = 0;
      }
    }
  }

  public TileData(TileData data) {
    Position = data.Position;
    Type = data.Type;
    IsRemovable = data.IsRemovable;
    Rotation = data.Rotation;
    GroupID = data.GroupID;
    // Arrays are references, so the copy shares the same Values array and element changes show in
    // both.
    Values = data.Values;
    TripleLeftTurn = data.TripleLeftTurn;
    RailVariant = data.RailVariant;
  }

  /// <summary>
  /// Returns whether the rotation was applied; non-removable tiles refuse unless forced, and no
  /// range check is made.
  /// </summary>
  public bool SetRotation(int rotationIndex, bool force = false) {
    if(!IsRemovable && !force) {
      return false;
    }
    Rotation = rotationIndex;

    return true;
  }

  public void IncrementRotation() {
    // Wraps around, e.g. 3 becomes 0.
    Rotation = (Rotation + 1) % 4;
  }

  /// <summary>
  /// Layout: type char, '!' if removable, '\' for a left turn, a variant mark for rails, then ','
  /// rotation (empty for 0), ',' group (empty for -1), ',' each value and ';'. E.g. a removable
  /// Straight rail at rotation 1 with no group and values [2] gives the type char followed by
  /// "!$,1,,2;". Default tiles are just the char and ';'.
  /// </summary>
  public string SerializeTileData() {
    StringBuilder stringBuilder = new StringBuilder();

    stringBuilder.Append(LevelBuilder.GetCharFromType(Type));

    if (Type == ETileType.Default) {
      stringBuilder.Append(';');
      return stringBuilder.ToString();
    }

    if (IsRemovable) {
      stringBuilder.Append('!');
    }

    if (TripleLeftTurn) {
      stringBuilder.Append('\\');
    }

    if (IsRail()) {
      if (RailVariant == ERailVariant.Straight) {
        stringBuilder.Append('$');
      } else if (RailVariant == ERailVariant.Corner) {
        stringBuilder.Append('?');
      } else if (RailVariant == ERailVariant.Triple) {
        stringBuilder.Append('&');
      }
    }

    stringBuilder.Append(',');
    if (Rotation != 0) {
      stringBuilder.Append(Rotation.ToString());
    }

    stringBuilder.Append(',');
    if (GroupID != -1) {
      stringBuilder.Append(GroupID.ToString());
    }

    for (int i = 0; Values != null && i < Values.Length; i++) {
      stringBuilder.Append(',');
      stringBuilder.Append(Values[i].ToString());
    }

    stringBuilder.Append(';');
    return stringBuilder.ToString();
  }

  public override string ToString() {
    return $"{Enum.GetName(typeof(ETileType), Type)}:{X},{Y}";
  }
    
    public bool IsRail() {
      // Default and Obstacle tiles are the only non-rail types.
      return Type != ETileType.Default && Type != ETileType.Obstacle;
    }

    /// <summary>
    /// Overloads rather than overrides object.Equals. The turn direction counts only when this tile
    /// is Triple. SequenceEqual needs non-null Values on both tiles.
    /// </summary>
    public bool Equals(TileData t) {
      if (t == null) {
        return false;
      }

      if (ReferenceEquals(this, t)) {
        return true;
      }

      if (GetType() != t.GetType()) {
        return false;
      }

      bool isTriple = RailVariant == ERailVariant.Triple;

      if (Position == t.Position) {
        if (Type == t.Type) {
          if (IsRemovable == t.IsRemovable) {
            if ((isTriple && TripleLeftTurn == t.TripleLeftTurn) || !isTriple) {
              if (RotationEquals(this, t)) {
                if (GroupID == t.GroupID) {
                  if (Values.SequenceEqual(t.Values)) {
                    return RailVariant == t.RailVariant;
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Position, type, removability and group must match. Then either the variants match with equal
    /// rotation and turn direction (when Triple), or this tile is a Corner and t is a Triple, with
    /// equal rotation for a right turn or one step behind for a left turn. E.g. a corner at 3
    /// matches a left-turn triple at 0, since (3 + 1) % 4 = 0.
    /// </summary>
    public bool HintEquals(TileData t) {
      if (t == null) {
        return false;
      }

      if (ReferenceEquals(this, t)) {
        return true;
      }

      if (GetType() != t.GetType()) {
        return false;
      }

      bool isTriple = RailVariant == ERailVariant.Triple;

      bool isTripleNotRot = 
        RailVariant == t.RailVariant && ((isTriple && TripleLeftTurn == t.TripleLeftTurn) || !isTriple);

      bool isCornerTriple =
        RailVariant == ERailVariant.Corner && t.RailVariant == ERailVariant.Triple 
        && ( (Rotation == t.Rotation && !t.TripleLeftTurn) || ((Rotation + 1) % 4 == t.Rotation && t.TripleLeftTurn));

      if (Position == t.Position) {
        if (Type == t.Type) {
          if (IsRemovable == t.IsRemovable) {
            if (GroupID == t.GroupID) {
              return ((isTripleNotRot && RotationEquals(this, t)) || isCornerTriple);
            }
          }
        }
      }
      return false;
    }

    private bool RotationEquals(TileData data1, TileData data2) {
      // Straight rails match on equal parity, e.g. 0 and 2; everything else needs the exact
      // rotation.
      if ((data1.RailVariant == ERailVariant.Straight && data1.RailVariant == data2.RailVariant && data1.Rotation % 2 == data2.Rotation % 2) || (data1.Rotation == data2.Rotation)) {
        return true;
      }

      return false;
    }
}
