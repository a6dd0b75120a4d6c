/*
 * Integer IDs for input actions and their categories, kept as named constants so callers pass a
 * name instead of a bare number. Action holds one const per action. Each const carries a Rewired
 * ActionIdFieldInfo attribute that stores a category name and a friendly name next to the number.
 * Category holds integer IDs for the four category names used in those attributes. Every member is
 * a const, so its value is compiled into any assembly that uses it, and changing a number here
 * reaches callers only after they are rebuilt.
 */
namespace RewiredConsts
{
    /// <summary>
    /// Action IDs are unique across all categories and fall between 0 and 48. They are neither
    /// contiguous nor in declaration order, so no code should derive an ID from a member's position
    /// or treat the set as a dense range.
    /// </summary>
    public static class Action
    {
        /// <summary>
        /// The attribute stores the category as the text "Default", matching the member name
        /// Category.DEFAULT = 0, not as that Category number.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Horizontal")]
        public const int MOVEHORIZONTAL = 0;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Vertical")]
        public const int MOVEVERTICAL = 1;

        /// <summary>
        /// The camera IDs 10 and 11 are declared before the game buttons but come after them
        /// numerically, since those buttons use 2 to 9.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Camera Horizontal")]
        public const int CAMERAHORIZONTAL = 10;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Camera Vertical")]
        public const int CAMERAVERTICAL = 11;

        /// <summary>
        /// The friendly name "Game Interaction" is separate text from the constant name
        /// GAME_B_INTERACT, so renaming either one leaves the ID 2 unchanged.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Interaction")]
        public const int GAME_B_INTERACT = 2;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Tile Remove")]
        public const int GAME_B_REMOVE = 9;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Fast Forward")]
        public const int GAME_B_FASTFORWARD = 8;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Undo")]
        public const int GAME_B_UNDO = 3;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Execute")]
        public const int GAME_B_EXECUTE = 4;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Clear")]
        public const int GAME_B_CLEAR = 5;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Semaphore")]
        public const int GAME_B_SEMAPHORE = 6;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Menu")]
        public const int GAME_B_MENU = 7;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Zoom Out")]
        public const int GAME_B_ZOOMOUT = 12;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Game Zoom In")]
        public const int GAME_B_ZOOMIN = 13;

        /// <summary>
        /// The hint, slow-motion and semaphore-off IDs (38, 42, 48) are numbered above the Menu and
        /// Story IDs, so a numeric range does not tell you an action's category.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Creates hint on level")]
        public const int GAME_B_HINT = 38;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Slow Down game")]
        public const int GAME_B_SLOWMOTION = 42;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Turns off semaphore mode without placement")]
        public const int GAME_B_SEMAPHORE_OFF = 48;

        /// <summary>
        /// Menu IDs start at 14, directly after 12 and 13, the last Default zoom IDs.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Move Horizontal")]
        public const int MENU_MOVEHORIZONTAL = 14;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Move Vertical")]
        public const int MENU_MOVEVERTICAL = 15;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Move Cam")]
        public const int MENU_MOVECAM = 16;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Level Select")]
        public const int MENU_B_SELECT = 17;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Exit")]
        public const int MENU_B_EXIT = 18;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Options Open")]
        public const int MENU_B_OPTIONS = 19;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Confirm Choice")]
        public const int MENU_B_CONFIRM = 20;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Cancel Choice")]
        public const int MENU_B_CANCEL = 21;

        /// <summary>
        /// The world-jump pair is numbered right = 22 and left = 23, but the shuffle pair declared
        /// between them is numbered right = 24 and left = 25.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Jump to next world")]
        public const int MENU_B_WORLD_MOVE_RIGHT = 22;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Shuffle Options to the right")]
        public const int MENU_B_OPTIONS_SHUFFLE_RIGHT = 24;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Jump to previous world")]
        public const int MENU_B_WORLD_MOVE_LEFT = 23;

        [Rewired.Dev.ActionIdFieldInfo (categoryName = "Menu", friendlyName = "Shuffle Options to the left")]
        public const int MENU_B_OPTIONS_SHUFFLE_LEFT = 25;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Open Credits Panel")]
        public const int MENU_B_CREDITS_OPEN = 27;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Previous Tab in options")]
        public const int MENU_B_OPTIONS_TAB_PREV = 28;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Next Tab in Options")]
        public const int MENU_B_OPTIONS_TAB_NEXT = 29;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Move up in otions menu")]
        public const int MENU_B_OPTIONS_MOVE_UP = 30;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Move down in otions menu")]
        public const int MENU_B_OPTIONS_MOVE_DOWN = 31;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Move left in options menu")]
        public const int MENU_B_OPTIONS_MOVE_LEFT = 32;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Move right in options menu")]
        public const int MENU_B_OPTIONS_MOVE_RIGHT = 33;

        /// <summary>
        /// Story IDs 34 to 37 continue from the end of the Menu block, and later Story entries use
        /// 43 to 45 further down.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Change story card")]
        public const int STORY_CARD_CHANGE = 34;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Exit from story scene")]
        public const int STORY_EXIT_TO_MENU = 35;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Change card to left")]
        public const int STORY_CARD_CHANGE_LEFT = 36;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Change card to right")]
        public const int STORY_CARD_CHANGE_RIGHT = 37;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Credits", friendlyName = "Scroll credits")]
        public const int CREDITS_SCROLLVERTICAL = 39;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Credits", friendlyName = "Exit credits")]
        public const int CREDITS_EXIT_TO_MENU = 40;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Credits", friendlyName = "Enter bonus in credits")]
        public const int CREDITS_ENTER_BONUS = 41;

        /// <summary>
        /// Several entries from here down share the friendly name "Action0", so only the numeric ID
        /// tells these actions apart.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Credits", friendlyName = "Action0")]
        public const int CREDITS_CHANGE_SELECTION_RIGHT = 46;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Credits", friendlyName = "Action0")]
        public const int CREDITS_CHANGE_SELECTION_LEFT = 47;

        /// <summary>
        /// These IDs, 43 and 44, are declared after the Credits block, but their attribute still
        /// names the Story category.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Action0")]
        public const int STORY_MOVE_CURSOR_HORIZONTAL = 43;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Action0")]
        public const int STORY_MOVE_CURSOR_VERTICAL = 44;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Story", friendlyName = "Action Button")]
        public const int STORY_ACTION = 45;
    }

    /// <summary>
    /// The numbers 0 to 3 follow the order Default, Menu, Story, Credits, matching the category
    /// names written in the Action attributes.
    /// </summary>
    public static class Category
    {
        public const int DEFAULT = 0;
        public const int MENU = 1;
        public const int STORY = 2;
        public const int CREDITS = 3;
    }
}
