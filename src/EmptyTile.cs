/// <summary>
/// Tile with no behaviour of its own beyond what ATile provides.
/// </summary>
public class EmptyTile : ATile
{
}
