/// <summary>
/// Whether a test expects a run without a crash or with one.
/// </summary>
public enum ETestType
{
    NoCrash,
    Crash
}
