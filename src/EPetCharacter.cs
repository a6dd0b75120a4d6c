/*
 * Animals a story postcard lets the player pet, numbered from zero.
 */
public enum EPetCharacter : int
{
	BigDog,
	SmallDog,
	CatPostworker
}
