/*
 * Rewired map categories a scene's flow enables: Game, Menu, Story and Credits, numbered from zero.
 */
public enum EInputMap : int
{
	Game,
	Menu,
	Story,
	Credits
}
