/*
 * Kinds of line the level-select map draws: between levels, between worlds and to a bonus level.
 */
public enum ELineType : int
{
	Level,
	World,
	Bonus
}
