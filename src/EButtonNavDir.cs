/// <summary>
/// Navigation directions numbered 1 to 4 clockwise from Right, leaving 0 unused.
/// </summary>
public enum EButtonNavDir : int
{
	Right = 1,
	Down = 2,
	Left = 3,
	Up = 4
}
