/// <summary>
/// Shapes a rail can take, numbered from zero, with Straight as default.
/// </summary>
public enum ERailVariant
{
    Straight,
    Corner,
    Triple
}
