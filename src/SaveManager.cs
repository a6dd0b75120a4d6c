/*
 * Keeps game progress, settings, a queue of newly completed levels and per-level user input in
 * four Easy Save 3 files, opened by the constructor into static handles. Every write goes into the
 * cached ES3File and straight to the file on disk. Every read first checks that the key exists in
 * the file and otherwise returns a default. A level's completion is stored under its level key as
 * a two-flag array. Completing a level also unlocks its world, adds its key to the queue and
 * updates the last unlocked level. Level select data comes from whichever of the menu, game or
 * story scene AppManager has set, and Uninitialize syncs the cached files.
 */
using System;
using UnityEngine;

public class SaveManager
{
    // -------------------------------
    // Members
    // -------------------------------
    private static ES3File m_SaveFile = null;
    /// <summary>
    /// The handles are static, so every SaveManager shares them and each constructor call reopens
    /// all four.
    /// </summary>
    private static ES3File m_SettingsFile = null;
    private static ES3File m_LevelsCompleteQueueFile = null;
    private static ES3File m_UserInputFile = null;

    private const string USER_INPUT_PREFIX = "user_input_";

    /// <summary>
    /// GetLevelKey keeps level names that already start with LEVEL_PREFIX and passes other names
    /// through LEVEL_FORMAT.
    /// </summary>
    private const string LEVEL_PREFIX = "LVL";
    private const string LEVEL_FORMAT = "LVL_{0}";

    private const string LAST_WORLD = "sav_lastworld";

    private const string LAST_UNLOCKED_LEVEL = "last_unlocked";
    private const string SAVENAME_EXTENSION = ".ES3";
    private const string GAME_PROGRESS_SAVE_FILE = "GameProgress.ES3";
    private const string SETTINGS_SAVE_FILE = "Settings.ES3";
    private const string USER_INPUT_DATA = "UserInput.ES3";
    private const string LEVELS_COMPLETE_QUEUE = "LevelsCompleteQueue.ES3";

    private const string LAST_PLAYED_LEVEL = "last_played";

    public const bool SETTINGS = true;

    // -------------------------------
    // Fields
    // -------------------------------
    public ES3File SaveFile { get { return m_SaveFile; } }

    public ES3File UserInputFile { get { return m_UserInputFile; } }

    /// <summary>
    /// These three properties use the progress file, not the settings file, and read back an empty
    /// string when nothing was saved.
    /// </summary>
    public string LastWorld
    {
        get { return Load(LAST_WORLD, string.Empty); }
        set { Save(LAST_WORLD, value); }
    }

    public string LastPlayed
    {
        get { return Load(LAST_PLAYED_LEVEL, string.Empty); }
        set { Save(LAST_PLAYED_LEVEL, value); }
    }

    public string LastUnlocked
    {
        get { return Load(LAST_UNLOCKED_LEVEL, string.Empty); }
        set { Save(LAST_UNLOCKED_LEVEL, value); }
    }

    // -------------------------------
    // Public Methods
    // -------------------------------
    public SaveManager()
    {
        LoadLocalSaveData();
    }

    private void LoadLocalSaveData()
    {
        m_SaveFile = TryLoadSaveFile(GAME_PROGRESS_SAVE_FILE);
        m_SettingsFile = TryLoadSaveFile(SETTINGS_SAVE_FILE);
        m_LevelsCompleteQueueFile = TryLoadSaveFile(LEVELS_COMPLETE_QUEUE);
        m_UserInputFile = TryLoadSaveFile(USER_INPUT_DATA);
    }

    private ES3File TryLoadSaveFile(string path)
    {
        ES3File file = null;
        try
        {
            file = new ES3File(path);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            // Get file name
            string newName = DateTime.Now.ToFileTime().ToString();
            ES3.CopyFile(path, newName + "-" + path);
            ES3.DeleteFile(path);
            file = new ES3File(path);
        }
        return file;
    }

    /// <summary>
    /// Null handles are skipped, and since the Clear methods swap in new handles, the sync always
    /// targets the current ones.
    /// </summary>
    public void Uninitialize()
    {
        if (m_SaveFile != null)
        {
            // Write changes (copy cached file to the actual save destination if cache is enabled)
            m_SaveFile.Sync();
        }
        if (m_SettingsFile != null)
        {
            // Write changes (copy cached file to the actual save destination if cache is enabled)
            m_SettingsFile.Sync();
        }
        if (m_LevelsCompleteQueueFile != null)
        {
            // Write changes (copy cached file to the actual save destination if cache is enabled)
            m_LevelsCompleteQueueFile.Sync();
        }
        if (m_UserInputFile != null)
        {
            // Write changes (copy cached file to the actual save destination if cache is enabled)
            m_UserInputFile.Sync();
        }
    }

    /// <summary>
    /// With settings true, a settings file holding any key returns false. In every other case the
    /// progress file decides, so an empty settings file still gives false when progress keys exist.
    /// </summary>
    public bool IsSaveEmpty(bool settings = false)
    {
        if (settings && m_SettingsFile != null && m_SettingsFile.GetKeys().Length > 0)
        {
            return false;
        }
        else if (m_SaveFile != null && m_SaveFile.GetKeys().Length > 0)
        {
            return false;
        }
        return true;
    }

    public bool IsLevelsQueueEmpty()
    {
        if (m_LevelsCompleteQueueFile != null && m_LevelsCompleteQueueFile.GetKeys().Length > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does a linear scan of the queue file's keys for the level's key; a null level or an empty
    /// queue gives false.
    /// </summary>
    public bool IsLevelOnQueue(LevelData level)
    {
        if (level == null)
        {
            return false;
        }
        if (!IsLevelsQueueEmpty())
        {
            string[] keys = m_LevelsCompleteQueueFile.GetKeys();
            string levelKey = GetLevelKey(level);
            for (int i = 0; i < keys.Length; ++i)
            {
                if (levelKey == keys[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the value in the cache and writes it straight to the queue file, so it does not wait
    /// for Uninitialize.
    /// </summary>
    private void SaveLevelsQueue<T>(string key, T value)
    {
        m_LevelsCompleteQueueFile.Save(key, value);
        ES3.Save<T>(key, value, m_LevelsCompleteQueueFile.settings);
    }

    /// <summary>
    /// Deletes the queue file and opens a new handle under the same name for later queue writes.
    /// </summary>
    public void ClearLevelsQueue()
    {
        ES3.DeleteFile(m_LevelsCompleteQueueFile.settings);
        m_LevelsCompleteQueueFile = new ES3File(LEVELS_COMPLETE_QUEUE);
    }

    /// <summary>
    /// Targets the settings file when settings is true and the progress file otherwise, writing to
    /// its cache and directly to disk with its settings.
    /// </summary>
    public void Save<T>(string key, T value, bool settings = false)
    {
        if (settings)
        {
            m_SettingsFile.Save(key, value);
            ES3.Save<T>(key, value, m_SettingsFile.settings);
        }
        else
        {
            m_SaveFile.Save(key, value);
            ES3.Save<T>(key, value, m_SaveFile.settings);
        }
    }

    /// <summary>
    /// Chooses the file the same way as Save and gives defaultValue for a key that was never saved.
    /// </summary>
    public T Load<T>(string key, T defaultValue, bool settings = false)
    {
        if (settings)
        {
            return Load(m_SettingsFile.settings, key, defaultValue);
        }
        return Load(m_SaveFile.settings, key, defaultValue);
    }

    /// <summary>
    /// ES3.KeyExists checks the file named by the settings, and the value is then read through a
    /// new ES3File built from those settings rather than the shared handle.
    /// </summary>
    private T Load<T>(ES3Settings fileSettings, string key, T defaultValue)
    {
        ES3File es3File = new ES3File(fileSettings);
        if (!ES3.KeyExists(key, fileSettings))
        {
            return defaultValue;
        }
        return es3File.Load<T>(key);
    }

    /// <summary>
    /// Completion is the second element of the array under the level key. A missing key yields the
    /// default {true, false}, so an unsaved level reads as not completed. A completed level also
    /// marks its world unlocked, so this query can write to the progress file.
    /// </summary>
    public bool IsLevelCompleted(LevelData data)
    {
        if (data == null)
        {
            return false;
        }
        string levelKey = GetLevelKey(data);
        bool[] levelCompleted = { true, false };
        levelCompleted = Load<bool[]>(levelKey, levelCompleted);
        if (levelCompleted[1])
        {
            SetWorldUnlocked(data);
        }
        return levelCompleted[1];
    }

    /// <summary>
    /// Returns false at the first level that is not completed, and true when all are, including
    /// when there are no worlds.
    /// </summary>
    public bool AreAllLevelsCompleted(LevelSelectData selectData)
    {
        for (int i = 0; i < selectData.Worlds.Count; ++i)
        {
            WorldData worldData = selectData.Worlds[i];
            for (int j = 0; j < worldData.Levels.Count; ++j)
            {
                if (!IsLevelCompleted(worldData.GetLevelAt(j)))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Saves true under the world asset's name, the key IsWorldUnlocked reads. Nothing is written
    /// without level select data or a matching world, or when the flag is already set.
    /// </summary>
    private void SetWorldUnlocked(LevelData level)
    {
        // Set locally scoped worlds unlocked
        LevelSelectData levelSelectData = GetLevelSelectData();
        if (levelSelectData != null)
        {
            WorldData worldData = levelSelectData.GetWorld(level);
            if (worldData != null)
            {
                if (!Load(worldData.name, false))
                {
                    Save(worldData.name, true);
                }
            }
        }
    }

    /// <summary>
    /// Indices 0 to Count-1 select a regular world and index Count the credits bonus world. With
    /// three worlds, index 3 checks the bonus world, while 4 or -1 give false.
    /// </summary>
    public bool AreLevelsInWorldCompleted(int index, LevelSelectData levelSelectData)
    {
        if (index >= 0 && index < levelSelectData.Worlds.Count)
        {
            return AreLevelsInWorldCompleted(levelSelectData.Worlds[index]);
        }
        else if (index == levelSelectData.Worlds.Count)
        {
            return AreLevelsInWorldCompleted(levelSelectData.CreditsBonusWorld);
        }
        return false;
    }

    /// <summary>
    /// A world counts as completed once its last level is, whatever the state of its other levels.
    /// </summary>
    public bool AreLevelsInWorldCompleted(WorldData world)
    {
        return IsLevelCompleted(world.LastLevel);
    }

    /// <summary>
    /// The first world is always unlocked. A later world is unlocked when the previous world's last
    /// level is completed or, unless baseOnPrevious is true, when its own saved flag is set. For
    /// example, world 2 with baseOnPrevious false is unlocked by its saved flag even if world 1's
    /// last level reads as incomplete.
    /// </summary>
    public bool IsWorldUnlocked(WorldData data, bool baseOnPrevious = false)
    {
        // For testing
        if (LanreTec.ASISingleton<AppManager>.Instance.Settings.DEBUG_UnlockAll)
        {
            return true;
        }

        if (data == null)
        {
            return false;
        }
        LevelSelectData levelSelectData = GetLevelSelectData();
        if (levelSelectData == null)
        {
            return false;
        }
        int index = levelSelectData.GetWorldIndex(data);
        if (index == 0)
        {
            return true;
        }
        int prevWorldIndex = index - 1;
        WorldData prevWorld = levelSelectData.GetWorld(prevWorldIndex);
        if (prevWorld == null)
        {
            return false;
        }
        if (baseOnPrevious)
        {
            return IsLevelCompleted(prevWorld.LastLevel);
        }
        return Load(data.name, false) || IsLevelCompleted(prevWorld.LastLevel);
    }

    /// <summary>
    /// Looks at the menu first, then the game's level manager, then the story, and returns null
    /// when none of them is set.
    /// </summary>
    private LevelSelectData GetLevelSelectData()
    {
        AppManager appManager = LanreTec.ASISingleton<AppManager>.Instance;
        LevelSelectData levelSelectData = null;
        if (appManager.Menu != null)
        {
            levelSelectData = appManager.Menu.LevelSelectData;
        }
        else if (appManager.Game != null)
        {
            levelSelectData = appManager.Game.LevelMgr.LevelSelectData;
        }
        else if (appManager.Story != null)
        {
            levelSelectData = appManager.Story.LevelSelectData;
        }
        return levelSelectData;
    }

    /// <summary>
    /// Reads only the game's level manager, so AppManager.Game must be set. Stores the world's
    /// Name, not the asset name used as the unlock key.
    /// </summary>
    public void SetLastWorld(LevelData data)
    {
        LevelSelectData levelSelectData = LanreTec.ASISingleton<AppManager>.Instance.Game.LevelMgr.LevelSelectData;
        if (levelSelectData != null)
        {
            WorldData worldData = levelSelectData.GetWorld(data);
            if (worldData != null)
            {
                LastWorld = worldData.Name;
            }
        }
    }

    /// <summary>
    /// A level not yet completed gets its {true, true} flags, its world unlocked and its key
    /// queued; repeat calls skip this. LastUnlocked then becomes the next level's key when that
    /// level is incomplete, and empty otherwise. With no next level, IsLevelCompleted(null) is
    /// false and GetLevelKey(null) is empty, so LastUnlocked becomes empty too. Level select data
    /// must be available here.
    /// </summary>
    public void SetLevelCompleted(LevelData data)
    {
        if (data != null)
        {
            if (!IsLevelCompleted(data))
            {
                string levelKey = GetLevelKey(data);
                SetLevelCompleted(levelKey);

                SetWorldUnlocked(data);
                SaveLevelsQueue(levelKey, true);
            }

            // Check next level and update last unlocked
            LevelSelectData levelSelectData = GetLevelSelectData();
            LevelData next = levelSelectData.GetNextLevel(data, true);
            if (!IsLevelCompleted(next))
            {
                LastUnlocked = GetLevelKey(next);
            }
            else
            {
                LastUnlocked = string.Empty;
            }
        }
    }
    /// <summary>
    /// Both elements are true, and IsLevelCompleted reads only the second; an empty key writes
    /// nothing.
    /// </summary>
    private void SetLevelCompleted(string levelKey)
    {
        if (!string.IsNullOrEmpty(levelKey))
        {
            bool[] levelCompleted = new bool[] { true, true };
            Save(levelKey, levelCompleted);
        }
    }

    /// <summary>
    /// Deletes the progress, queue and user input files and opens new handles for them, leaving the
    /// settings file as it is.
    /// </summary>
    public void ClearSaveData()
    {
        ES3.DeleteFile(m_SaveFile.settings);
        m_SaveFile = new ES3File(GAME_PROGRESS_SAVE_FILE);

        ES3.DeleteFile(m_LevelsCompleteQueueFile.settings);
        m_LevelsCompleteQueueFile = new ES3File(LEVELS_COMPLETE_QUEUE);

        ES3.DeleteFile(m_UserInputFile.settings);
        m_UserInputFile = new ES3File(USER_INPUT_DATA);
    }

    /// <summary>
    /// A null level gives an empty string. An asset named Intro maps to LVL_Intro, while LVL_3
    /// already has the prefix and is kept as is.
    /// </summary>
    private string GetLevelKey(LevelData data)
    {
        if (data == null)
        {
            return string.Empty;
        }
        string key = data.name;
        if (!key.StartsWith(LEVEL_PREFIX))
        {
            key = string.Format(LEVEL_FORMAT, key);
        }
        return key;
    }

    // USER INPUT
    public void SaveUserInput(LevelData level, string solution)
    {
        // Input has its own file, keyed by USER_INPUT_PREFIX plus the level key and written to
        // cache and disk together.
        string userInputKey = USER_INPUT_PREFIX + GetLevelKey(level);
        m_UserInputFile.Save(userInputKey, solution);
        ES3.Save(userInputKey, solution, m_UserInputFile.settings);
    }

    public string LoadUserInput(LevelData level)
    {
        // Gives an empty string when no input was saved for the level.
        string userInputKey = USER_INPUT_PREFIX + GetLevelKey(level);
        return Load(m_UserInputFile.settings,  userInputKey, string.Empty);
    }

    /// <summary>
    /// Three slots in the progress file hold the keys of up to three levels solved faster, filled
    /// in the order 0, 1, 2.
    /// </summary>
    private const string FASTER_SOLUTION_LEVEL_0 = "ach_fs_level_0";
    private const string FASTER_SOLUTION_LEVEL_1 = "ach_fs_level_1";
    private const string FASTER_SOLUTION_LEVEL_2 = "ach_fs_level_2";

    /// <summary>
    /// The number of filled slots picks the next free slot. Once all three are filled, nothing more
    /// is saved, and a level already in a slot is saved again into the next free one.
    /// </summary>
    public void SaveLevelForFasterSolution(LevelData level)
    {
        var levelToSave = GetLevelKey(level);

        var count = GetCountOfSolvedFasterLevels();
        switch (count)
        {
            case 0:
                Save(FASTER_SOLUTION_LEVEL_0, levelToSave);
                break;
            case 1:
                Save(FASTER_SOLUTION_LEVEL_1, levelToSave);
                break;
            case 2:
                Save(FASTER_SOLUTION_LEVEL_2, levelToSave);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Counts slots holding a non-empty key, giving a value from 0 to 3.
    /// </summary>
    public int GetCountOfSolvedFasterLevels()
    {
        var count = 0;

        var world_0 = Load(FASTER_SOLUTION_LEVEL_0, string.Empty);
        if (world_0 != string.Empty)
        {
            count++;
        }

        var world_1 = Load(FASTER_SOLUTION_LEVEL_1, string.Empty);
        if (world_1 != string.Empty)
        {
            count++;
        }

        var world_2 = Load(FASTER_SOLUTION_LEVEL_2, string.Empty);
        if (world_2 != string.Empty)
        {
            count++;
        }

        return count;
    }

    /// <summary>
    /// Compares only the first count slots; with two filled, slots 0 and 1 are checked against the
    /// level's key.
    /// </summary>
    public bool HasLevelBeenSolvedFaster(LevelData level)
    {
        if (GetCountOfSolvedFasterLevels() == 0)
        {
            return false;
        }
        switch (GetCountOfSolvedFasterLevels())
        {
            case 1:
                return HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_0, level);
            case 2:
                return HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_0, level) ||
                       HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_1, level);
            case 3:
                return HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_0, level) ||
                       HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_1, level) ||
                       HasLevelBeenSolvedFaster(FASTER_SOLUTION_LEVEL_2, level);
            default:
                return false;
        }

    }

    /// <summary>
    /// A match needs a non-empty stored key equal to the level's key; an empty slot logs a warning
    /// and gives false.
    /// </summary>
    private bool HasLevelBeenSolvedFaster(string key, LevelData level)
    {
        string levelToCheck = GetLevelKey(level);

        string previouslySavedLevel = Load(key, string.Empty);
        if (previouslySavedLevel != string.Empty && previouslySavedLevel == levelToCheck)
        {
            return true;
        }
        else if (previouslySavedLevel == string.Empty)
        {
            Debug.LogWarning("Prev Achievement doesn't have saved world! It shouldn't happened");
        }
        return false;
    }

}
