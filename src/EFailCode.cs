/// <summary>
/// Kinds of failure, numbered from zero, with Unknown as the default value.
/// </summary>
public enum EFailCode
{
    Unknown,
    NoSolution,
    SizeInconsistency,
    TileInconsistency,
    TileCountError,
    NormalFail
}
