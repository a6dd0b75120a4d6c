/// <summary>
/// A test's outcome, numbered from zero; a new value reads NotRan.
/// </summary>
public enum ETestStatus
{
    NotRan,
    Success,
    Failed
}
