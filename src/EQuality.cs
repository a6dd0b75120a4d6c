/*
 * Graphics quality levels Low, Medium and High, numbered from zero and used as indices.
 */
public enum EQuality : int
{
	Low,
	Medium,
	High
}
