/*
 * Holds one world's ordered main levels as a ScriptableObject, each entry with its bonus levels
 * and map offsets. It also holds the palette, map start position, story data and story button
 * offset. Lookups that take a LevelData scan m_Levels in order, checking the main level and then
 * its bonus levels, and pass the found indices to the index-based overloads. Only GetLevelAt
 * checks bounds, and a lookup that finds nothing returns null, -1, 0 or Vector2Int.zero.
 * Context-menu helpers pass data between StoryData and an assigned UIStoryPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "NewWorld", menuName = "TrainConnector/New World", order = 1)]
public class WorldData : ScriptableObject
{
    public string Name;

    [SerializeField] private string   m_OverrideID;
    public string OverrideID => m_OverrideID;

    [SerializeField] private EContentID m_ContentID;
    public EContentID ContentID => m_ContentID;

    public bool DeactivateHints = false;
    public WorldPalette WorldPalette;
    /// <summary>
    /// Skips entries whose Level is null. The result is null when the list is empty or every entry
    /// is null.
    /// </summary>
    public LevelData FirstLevel
    {
        get
        {
            for (var i = 0; i < Levels.Count; i++)
            {
                var level = GetLevelAt(i);
                if (level != null)
                {
                    return level;
                }
            }

            return null;
        }

    }
    public LevelData LastLevel
    {
        get
        {
            // Same as FirstLevel, but scans from the end.
            for (var i = Levels.Count - 1; i >= 0; i--)
            {
                var level = GetLevelAt(i);
                if (level != null)
                {
                    return level;
                }
            }

            return null;
        }
    }
    public bool IncludeInTesting = true;
    public bool IncludeInDecoration = true;
    
    [FormerlySerializedAs("m_Levels")]
    [SerializeField] private List<LevelCollectionData> m_Levels = new List<LevelCollectionData>();
    /// <summary>
    /// Each entry pairs a main level with its bonus levels and their offsets, and index i of this
    /// list is a main level's index.
    /// </summary>
    public List<LevelCollectionData> Levels => m_Levels;
    
    /// <summary>
    /// Mutable at runtime, and ResetOffset restores it from m_ConstMapOffset.
    /// </summary>
    public Vector2 WorldMapStartPos = Vector2.zero;
    [SerializeField] 
    private Vector2 m_ConstMapOffset = Vector2.zero;

    [Space]
    [SerializeField] 
    private StoryData m_StoryData;
    public StoryData StoryData => m_StoryData;
    [SerializeField] 
    private Vector2Int m_StoryButtonOffset;
    public Vector2Int StoryButtonOffset => m_StoryButtonOffset;
    
    [SerializeField]
    private UIStoryPanel m_StoryPanel;

    public void ResetOffset()
    {
        WorldMapStartPos = m_ConstMapOffset;
    }

    /// <summary>
    /// Works only for main levels. A bonus level passes Contains, but GetLevelIndex returns -1 for
    /// it, so the result is null. The first level (index 0) also gives null. For example, the level
    /// at index 3 returns whatever is at index 2, which may be null.
    /// </summary>
    public LevelData GetPreviousLevel(LevelData data)
    {
        if (!Contains(data))
        {
            return null;
        }

        var levelIndex = GetLevelIndex(data);
        if (levelIndex <= 0)
        {
            return null;
        }

        return GetLevelAt(levelIndex - 1);
    }

    #region Add/Remove Levels
    /// <summary>
    /// Flattens the list with each main level followed by its bonus levels. For example, [A with A1
    /// and A2, then B] gives A, A1, A2, B. Null main levels are included.
    /// </summary>
    public List<LevelData> GetAllLevels()
    {
        var levels = new List<LevelData>();
        for (var i = 0; i < m_Levels.Count; i++)
        {
            levels.Add(m_Levels[i].Level);
            levels.AddRange(m_Levels[i].BonusLevels);
        }

        return levels;
    }

    /// <summary>
    /// No bounds check, so an out-of-range index throws from the List indexer.
    /// </summary>
    public int CountBonusLevels(int index) {
        return m_Levels[index].BonusLevels.Count;
    }

    /// <summary>
    /// Matches main levels only, so a bonus level or an absent level returns 0.
    /// </summary>
    public int CountBonusLevels(LevelData level) {
        for (var i = 0; i < m_Levels.Count; i++) {
            if (m_Levels[i].Level == level) {
                return CountBonusLevels(i);
            }
        }

        return 0;
    }

    public LevelData GetBonus(int levelIndex, int bonusIndex) {
        return m_Levels[levelIndex].BonusLevels[bonusIndex];
    }

    /// <summary>
    /// Returns null when level is not a main level. A bonus index out of range throws.
    /// </summary>
    public LevelData GetBonus(LevelData level, int index)
    {
        for (var i = 0; i < m_Levels.Count; i++)
        {
            if (m_Levels[i].Level == level)
            {
                return GetBonus(i, index);
            }
        }

        return null;
    }

    public void Add(LevelData level, List<LevelData> bonusLevels = null)
    {
        var levelCollection = new LevelCollectionData(level, bonusLevels);
        m_Levels.Add(levelCollection);
    }

    public void Clear()
    {
        m_Levels.Clear();
    }
    #endregion

    #region Position Methods
    /// <summary>
    /// Out-of-range indices return null, and an in-range entry can still hold a null Level.
    /// </summary>
    public LevelData GetLevelAt(int index)
    {
        if (index < 0 || index > m_Levels.Count - 1)
        {
            return null;
        }
        return m_Levels[index].Level;
    }

    public Vector2Int GetLevelOffset(int index) {
        return m_Levels[index].LevelOffset;
    }

    /// <summary>
    /// A main level returns its own offset and a bonus level returns its bonus offset. An absent
    /// level returns zero, which looks the same as a real zero offset.
    /// </summary>
    public Vector2Int GetLevelOffset(LevelData level) {
        for (var i = 0; i < m_Levels.Count; i++) {
            var data = m_Levels[i];
            if (data.Level == level) {
                return GetLevelOffset(i);
            }

            if (data.BonusLevels.Count > 0) {
                for (var k = 0; k < data.BonusLevels.Count; k++) {
                    if (data.BonusLevels[k] == level) {
                        return GetBonusOffset(i, k);
                    }
                }
            }
        }
        return Vector2Int.zero;
    }

    public void SetLevelOffset(int index, Vector2Int value) {
        m_Levels[index].LevelOffset = value;
    }
    
    /// <summary>
    /// Converts a pixel distance between buttons into grid steps. Each component is cast to int and
    /// then integer-divided, which truncates toward zero. For example, rawPos (250, -130) with map
    /// offset (100, 100) gives (2, -1). A map offset component below 1 becomes 0 after the cast and
    /// throws DivideByZeroException.
    /// </summary>
    public void SetStoryOffset(LevelSelectData selectData, Vector2 prevButtonPos, Vector2 storyButtonPos)
    {
        var rawPos = storyButtonPos - prevButtonPos;
        var calculatedPos = new Vector2Int((int)rawPos.x / (int)selectData.LevelSelectMapOffset.x, (int)rawPos.y / (int)selectData.LevelSelectMapOffset.y);
        m_StoryButtonOffset = calculatedPos;
    }

    public void SetStoryOffset(Vector2Int offset)
    {
        m_StoryButtonOffset = offset;
    }

    /// <summary>
    /// Writes to the first match and does nothing silently when the level is not found.
    /// </summary>
    public void SetLevelOffset(LevelData level, Vector2Int value)
    {
        for (var i = 0; i < m_Levels.Count; i++)
        {
            var data = m_Levels[i];
            if (data.Level == level)
            {
                SetLevelOffset(i, value);
                return;
            }

            if (data.BonusLevels.Count > 0)
            {
                for (var k = 0; k < data.BonusLevels.Count; k++)
                {
                    if (data.BonusLevels[k] == level)
                    {
                        SetBonusOffset(i, k, value);
                        return;
                    }
                }
            }
        }
    }
    #endregion

    #region Position Methods For Bonuses

    public Vector2Int GetBonusOffset(int levelIndex, int bonusIndex)
    {
        return m_Levels[levelIndex].GetBonusOffset(bonusIndex);
    }

    /// <summary>
    /// Searches bonus levels only, so a main level returns zero.
    /// </summary>
    public Vector2Int GetBonusOffset(LevelData bonus)
    {
        for (var i = 0; i < m_Levels.Count; i++)
        {
            var bonusLength = CountBonusLevels(i);
            if (bonusLength > 0)
            {
                for (var k = 0; k < bonusLength; k++)
                {
                    if (m_Levels[i].BonusLevels[k] == bonus)
                    {
                        return GetBonusOffset(i, k);
                    }
                }
            }
        }
        return Vector2Int.zero;
    }

    public void SetBonusOffset(int levelIndex, int bonusIndex, Vector2Int value)
    {
        m_Levels[levelIndex].SetBonusOffset(bonusIndex, value);
    }

    /// <summary>
    /// Bonus-only counterpart of SetLevelOffset(LevelData, …), and it also does nothing when not
    /// found.
    /// </summary>
    public void SetBonusOffset(LevelData bonus, Vector2Int value)
    {
        for (var i = 0; i < m_Levels.Count; i++)
        {
            var bonusLength = CountBonusLevels(i);
            if (bonusLength > 0)
            {
                for (var k = 0; k < bonusLength; k++)
                {
                    if (m_Levels[i].BonusLevels[k] == bonus)
                    {
                        SetBonusOffset(i, k, value);
                        return;
                    }
                }
            }
        }
    }
    #endregion
    
    // Is the level in list of levels and bonus list.
    public bool Contains(LevelData level)
    {
        // Passing null returns true if any entry has a null main level.
        foreach (var data in m_Levels)
        {
            if (data.Level == level)
            {
                return true;
            }

            if (data.BonusLevels.Count > 0)
            {
                foreach (var bonusLevel in data.BonusLevels)
                {
                    if (bonusLevel == level)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True only for a main level with at least one bonus. A bonus level passes Contains but gets
    /// index -1, so it returns false.
    /// </summary>
    public bool HasBonusLevels(LevelData level)
    {
        if (Contains(level))
        {
            var result = GetLevelIndex(level);
            return result != -1 && m_Levels[result].BonusLevels.Count > 0;
        }

        return false;
    }

    // Get index of specific level.
    public int GetLevelIndex(LevelData level)
    {
        for (var i = 0; i < m_Levels.Count; i++)
        {
            if (m_Levels[i].Level == level)
            {
                return i;
            }
        }

        return -1;
    }

    // Count number of levels with a specific status.
    public int GetLevelsWithTestStatus(ETestStatus status)
    {
        // Counts main and bonus levels alike. An entry with a null main level aborts with -1 and
        // discards the count so far.
        var count = 0;
        foreach (var data in m_Levels)
        {
            if (data.Level == null)
            {
                return -1;
            }

            if (data.Level.Test.Status == status)
            {
                count++;
            }

            if (data.BonusLevels.Count > 0)
            {
                foreach (var bonusLevel in data.BonusLevels)
                {
                    if (bonusLevel.Test.Status == status)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }
    
    /// <summary>
    /// Keeps list order, and null main levels are included.
    /// </summary>
    public List<LevelData> GetAllMainLevels()
    {
        var levels = new List<LevelData>();
        foreach (var data in m_Levels)
        {
            levels.Add(data.Level);
        }
        
        return levels;
    }

    public bool HasValidStoryData()
    {
        // Requires both the story data and its postcard sprite.
        return StoryData != null 
               && StoryData.PostcardSprite != null;
    }

    /// <summary>
    /// Inspector context-menu actions. Each one does nothing unless m_StoryPanel is assigned.
    /// </summary>
    [ContextMenu("Assign Story Pet Positions")]
    void AssignPetPositions()
    {
        if (m_StoryPanel != null)
        {
            StoryData.SetPetPosition(m_StoryPanel);
        }
    }
    
    [ContextMenu("Assign Story Positions To UIStoryPanel")]
    void AssignPetPositionsToPanel()
    {
        if (m_StoryPanel != null)
        {
            m_StoryPanel.SetPetPosition(StoryData);
        }
    }
    
    [ContextMenu("Reset Cat Postworker Positions to zero")]
    void ResetCatPostworker()
    {
        // Checks the panel even though only StoryData is used here.
        if (m_StoryPanel != null)
        {
            StoryData.ResetCatPostworkerPosition();
        }
    }
}
