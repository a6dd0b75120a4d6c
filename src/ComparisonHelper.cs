/*
 * Applies an EComparison to a value and a reference: Compare(Less, 2, 3) is 2 < 3.
 */
public static class ComparisonHelper
{
    /// <summary>
    /// Value is always the left operand and reference the right one, so Compare(Greater, 5, 3) is
    /// true while Compare(Greater, 3, 5) is false.
    /// </summary>
    public static bool Compare(EComparison comparison, int value, int reference)
    {
        switch (comparison)
        {
            case EComparison.Equal: return value == reference;
            case EComparison.NotEqual: return value != reference;
            case EComparison.Less: return value < reference;
            case EComparison.LessOrEqual: return value <= reference;
            case EComparison.Greater: return value > reference;
            case EComparison.GreaterOrEqual: return value >= reference;
            // An EComparison value not named above gives false instead of throwing.
            default: return false;
        }
    }
}
