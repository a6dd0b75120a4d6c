/*
 * Comparisons a tutorial panel applies between a count and its check value, numbered from zero.
 */
public enum EComparison : int
{
	Equal,
	NotEqual,
	Less,
	LessOrEqual,
	Greater,
	GreaterOrEqual
}
