/*
 * Holds the ordered list of worlds plus a separate credits bonus world, and answers lookups and
 * navigation over their levels. The credits bonus world sits outside the list but is addressed as
 * index Worlds.Count by the index lookups and the story numbering. Navigation searches the world
 * owning a level, or every world when none owns it. It moves through main levels and their
 * per-level bonus levels, wrapping between the first and last worlds. Numbering methods write
 * display IDs and story indexes into the level and story assets.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="LevelSelect", menuName ="TrainConnector/Level Select", order = 0)]
public class LevelSelectData : ScriptableObject
{
    public List<WorldData> Worlds = new List<WorldData>();

    public WorldPalette FallbackPalette;
    public DecorationScene FallbackDecorationScene;
    public Vector2 LevelSelectMapOffset = new Vector2(0f, 0f);
    public Vector2 StorySelectMapOffset = new Vector2(0f, 0f);

    [Header("Credits Bonus")]
    [SerializeField]
    private WorldData m_CreditsBonusWorld;
    public WorldData CreditsBonusWorld => m_CreditsBonusWorld;

    /// <summary>
    /// Scans in list order, skipping null entries, so a level held by two worlds resolves to the
    /// earlier one; the credits bonus world is checked last.
    /// </summary>
    public WorldData GetWorld(LevelData levelData)
    {
        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                if (world.Contains(levelData))
                {
                    return world;
                }
            }
        }

        if (m_CreditsBonusWorld != null && m_CreditsBonusWorld.Contains(levelData))
        {
            return m_CreditsBonusWorld;
        }

        return null;
    }

    public WorldData GetWorld(StoryData storyData)
    {
        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                if (world.StoryData == storyData)
                {
                    return world;
                }
            }
        }

        if (m_CreditsBonusWorld != null && m_CreditsBonusWorld.StoryData == storyData)
        {
            return m_CreditsBonusWorld;
        }

        return null;
    }

    /// <summary>
    /// With three worlds, indexes 0 to 2 return list entries, 3 returns the credits bonus world and
    /// anything else returns null.
    /// </summary>
    public WorldData GetWorld(int index)
    {
        if (index >= 0 && index < Worlds.Count)
        {
            return Worlds[index];
        }
        else if (index == Worlds.Count)
        {
            return CreditsBonusWorld;
        }

        return null;
    }

    /// <summary>
    /// Uses the same numbering as GetWorld(int): Worlds.Count for the credits bonus world and -1
    /// when no world holds the level.
    /// </summary>
    public int GetWorldIndex(LevelData levelData)
    {

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                if (world.Contains(levelData))
                {
                    return i;
                }
            }
        }

        if (m_CreditsBonusWorld != null && CreditsBonusWorld.Contains(levelData))
        {
            return Worlds.Count;
        }

        return -1;
    }

    public int GetWorldIndex(WorldData world)
    {
        for (int i = 0; i < Worlds.Count; i++)
        {
            if(world == Worlds[i])
            {
                return i;
            }
        }

        if(world == CreditsBonusWorld)
        {
            return Worlds.Count;
        }

        return -1;
    }

    /// <summary>
    /// Returns the first non-null FirstLevel in list order; the credits bonus world is not
    /// considered.
    /// </summary>
    public LevelData VeryFirstLevel
    {
        get
        {
            foreach(WorldData world in Worlds)
            {
                if(world != null)
                {
                    var level = world.FirstLevel;

                    if(level != null)
                    {
                        return level;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Both index the list directly, so an empty list throws ArgumentOutOfRangeException.
    /// </summary>
    public WorldData FirstWorld => Worlds[0];
    public WorldData LastWorld => Worlds[Worlds.Count - 1];

    /// <summary>
    /// Steps back over main levels only. A level in the credits bonus world matches no list entry,
    /// so null is returned.
    /// </summary>
    public LevelData GetPrevLevel(LevelData levelData)
    {
        WorldData worldOfLevel = GetWorld(levelData);

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                // When the level belongs to no world, worldOfLevel is null and every world is
                // searched.
                if (worldOfLevel == null || worldOfLevel == world)
                {
                    if (world.Levels.Count > 0 && world.GetLevelAt(0) == levelData)
                    {
                        // Last Level of Previous or last World if first from current World  
                        WorldData prevWorld;
                        // From the first world this wraps to the last world in the list.
                        if (i > 0)
                        {
                            prevWorld = Worlds[i - 1];
                        }
                        else
                        {
                            prevWorld = Worlds[Worlds.Count - 1];
                        }
                        return prevWorld.GetLevelAt(prevWorld.Levels.Count - 1);
                    }

                    for (int j = 0; j < world.Levels.Count; j++)
                    {
                        LevelData toCmpLevel = world.GetLevelAt(j);

                        if (levelData == toCmpLevel)
                        {
                            // Previous Level of same world
                            if (j > 0)
                            {
                                return world.GetLevelAt(j - 1);
                            }
                        }

                        // A bonus level steps back to the main level it hangs off, e.g. bonus 2-3B
                        // returns 2-3.
                        if (world.CountBonusLevels(j) > 0)
                        {
                            int bonusCount = world.CountBonusLevels(j);
                            for (int k = 0; k < bonusCount; k++)
                            {
                                if(levelData == world.GetBonus(j, k))
                                {
                                    return toCmpLevel;
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Steps back through main and bonus levels in display order, where each main level's bonuses
    /// come right after it.
    /// </summary>
    public LevelData GetPrevLevelBonus(LevelData levelData)
    {
        WorldData worldOfLevel = GetWorld(levelData);

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                if (worldOfLevel == null || worldOfLevel == world)
                {
                    for (int j = 0; j < world.Levels.Count; j++)
                    {
                        if (world.GetLevelAt(j) == levelData)
                        {
                            return GetBonusFromLevel(world, i, j);
                        }

                        if (world.CountBonusLevels(j) > 0)
                        {
                            int bonusCount = world.CountBonusLevels(j);
                            for (int k = 0; k < bonusCount; k++)
                            {
                                if (levelData == world.GetBonus(j, k))
                                {
                                    return GetBonusFromBonus(world, j, k); 
                                }
                            }
                        }              
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Bonus k returns bonus k-1, and the first bonus returns its main level, e.g. 2-3B gives 2-3A
    /// and 2-3A gives 2-3.
    /// </summary>
    private LevelData GetBonusFromBonus(WorldData world, int levelIndex, int bonusIndex)
    {
        if(bonusIndex > 0)
        {
            return world.GetBonus(levelIndex, bonusIndex - 1);
        }

        return world.GetLevelAt(levelIndex);
    }

    /// <summary>
    /// A main level returns the previous main level's last bonus, or that main level when it has
    /// none, e.g. 2-3 gives 2-2B when 2-2 has bonuses A and B. A world's first level does the same
    /// with the previous world's last level, wrapping to the last world.
    /// </summary>
    private LevelData GetBonusFromLevel(WorldData world, int worldIndex, int levelIndex)
    {
        if(levelIndex > 0)
        {
            int bonusCount = world.CountBonusLevels(levelIndex - 1);

            if(bonusCount > 0)
            {
                return world.GetBonus(levelIndex - 1, bonusCount - 1);
            }

            return world.GetLevelAt(levelIndex - 1);
        }

        WorldData prevWorld;

        if (worldIndex > 0)
        {
            prevWorld = Worlds[worldIndex - 1];
        }
        else
        {
            prevWorld = Worlds[Worlds.Count - 1];
        }

        // This is the level count, so lastIndex - 1 is the last main level.
        int lastIndex = prevWorld.Levels.Count;

        int lastLevelBonusCount = prevWorld.CountBonusLevels(lastIndex - 1);

        if (lastLevelBonusCount > 0)
        {
            return prevWorld.GetBonus(lastIndex - 1, lastLevelBonusCount - 1);
        }

        return prevWorld.GetLevelAt(lastIndex - 1);
    }

    /// <summary>
    /// Moves from a main level to the next main level, and from a bonus to the next bonus of the
    /// same main level. After a level's last bonus the result is null unless forceNext is set, in
    /// which case the next main level follows.
    /// </summary>
    public LevelData GetNextLevel(LevelData levelData, bool forceNext = false)
    {
        WorldData worldOfLevel = GetWorld(levelData);

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null)
            {
                if (worldOfLevel == null || worldOfLevel == world)
                {
                    for (int j = 0; j < world.Levels.Count; j++)
                    {
                        LevelData toCmpLevel = world.GetLevelAt(j);

                        if (levelData == toCmpLevel)
                        {
                            return GetNextLevel(world, j, i, forceNext);
                        }

                        int bonusCount = world.CountBonusLevels(j);
                        if (bonusCount > 0)
                        {
                            for (int k = 0; k < bonusCount; k++)
                            {
                                toCmpLevel = world.GetBonus(j, k);

                                if(levelData == toCmpLevel)
                                {
                                    if(k < bonusCount - 1)
                                    {
                                        return world.GetBonus(j, k + 1);
                                    }

                                    if (!forceNext)
                                    {
                                        return null;
                                    }

                                    return GetNextLevel(world, j, i, forceNext);
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }



    /// <summary>
    /// Past a world's last main level, the next world's first level is returned only when the debug
    /// bonus toggle is on or forceNext is set.
    /// </summary>
    private LevelData GetNextLevel(WorldData world, int levelIndex, int worldIndex, bool forceNext = false)
    {
        if (levelIndex < world.Levels.Count - 1)
        {
            return world.GetLevelAt(levelIndex + 1);
        }

        if(!AppManager.Instance.Game.UIMgr.DebugPanel.IsBonusToggleOn && !forceNext)
        {
            return null;
        }

        WorldData nextWorld;
        int index = worldIndex;
        // The last world wraps to world 0; e.g. with three worlds, worldIndex 2 gives index 0 and
        // theme 1.
        if (worldIndex == Worlds.Count - 1)
        {
            nextWorld = Worlds[0];
            index = 0;
        }
        else
        {
            nextWorld = Worlds[worldIndex + 1];
            index++;
        }

        if (nextWorld.Levels.Count > 0)
        {
            // The theme number is the destination world index plus one, and no theme is played on
            // forced navigation.
            if (!forceNext)
            {
                AppManager.Instance.Audio.PlayTheme(index + 1);

            }
            return nextWorld.GetLevelAt(0);
        }

        return null;
    }

    /// <summary>
    /// Returns the first bonus of a main level, or null for a level without bonuses or for a bonus
    /// level. Only the first world passing the ownership check is scanned, because the loop returns
    /// null after it; with no owning world that is the first non-null entry.
    /// </summary>
    public LevelData GetNextLevelBonus(LevelData levelData)
    {
        WorldData worldOfLevel = GetWorld(levelData);

        foreach (WorldData world in Worlds)
        {
            if (world != null)
            {
                if (worldOfLevel == null || worldOfLevel == world)
                {
                    for (int j = 0; j < world.Levels.Count; j++)
                    {
                        LevelData toCmpLevel = world.GetLevelAt(j);

                        if (levelData == toCmpLevel && world.CountBonusLevels(j) > 0)
                        {
                            return world.GetBonus(j, 0);
                        }
                    }

                    return null;
                }
            }
        }

        return null;
    }


    public WorldPalette GetPaletteForLevel(LevelData data)
    {
        WorldData world =  GetWorld(data);
        if (world != null && world.WorldPalette != null)
        {
            return world.WorldPalette;
        }

        // Reached only when GetWorld found no world; a found world with a null palette goes to
        // FallbackPalette instead.
        if(world == null && CreditsBonusWorld != null && CreditsBonusWorld.FirstLevel == data)
        {
            return CreditsBonusWorld.WorldPalette;
        }

        return FallbackPalette;
    }

    /// <summary>
    /// Bonus suffixes by bonus position within a main level; a sixth bonus would index past the
    /// array and throw.
    /// </summary>
    readonly char[] LETTERS = new char[5] { 'A', 'B', 'C', 'D', 'E' };

    public void SetLevelsNumber()
    {
        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];

            for (int j = 0; j < world.Levels.Count; j++)
            {
                // IDs are the one-based world number, or the world's OverrideID when not empty,
                // then the one-based level number: world index 1, level index 2 gives 2-3 and its
                // bonuses 2-3A, 2-3B.
                var regularId = (i + 1).ToString();
                if(world.OverrideID != string.Empty)
                {
                    regularId = world.OverrideID;
                }

                var levelId = regularId + "-" + (j + 1).ToString();
                world.GetLevelAt(j).SetLevelNumber(levelId);

                for (int k = 0; k < world.CountBonusLevels(j); k++)
                {
                    var bonusId = levelId;
                    bonusId += LETTERS[k];
                    world.GetBonus(j, k).SetLevelNumber(bonusId);
                }
            }


        }

        // The credits bonus world's first level gets a fixed ID instead of a numbered one.
        if (CreditsBonusWorld != null)
            CreditsBonusWorld.GetLevelAt(0).SetLevelNumber("<3");
    }

    public void SetStoryCardsNumbers()
    {
        int index = 0;

        for (int i = 0; i < Worlds.Count; i++)
        {
            WorldData world = Worlds[i];
            if (world != null && world.HasValidStoryData())
            {
                world.StoryData.SetIndex(i);
            }

            // index counts every list entry, including null ones or those without valid story
            // data, so it ends at Worlds.Count, the index GetWorld(int) maps to the credits bonus
            // world.
            index++;
        }

        if (CreditsBonusWorld != null && CreditsBonusWorld.HasValidStoryData())
        {
            CreditsBonusWorld.StoryData.SetIndex(index);
        }
    }

}
