/// <summary>
/// Content packs Base, DLC1, DLC2 and Free, numbered from zero.
/// </summary>
public enum EContentID : int
{
	Base,
	DLC1,
	DLC2,
	Free
}
