/*
 * Stores a main level and a list of bonus levels, each paired with an integer grid offset, in a
 * form Unity can serialize. LevelCollectionData keeps one pair for the main level and a list of
 * pairs for the bonuses, and exposes levels and offsets separately. Setting BonusLevels rebuilds
 * the pairs with zero offsets, so bonus offsets have to be set afterwards through SetBonusOffset.
 */
using LanreTec;
using System.Collections.Generic;
using UnityEngine;

using System;

[System.Serializable]
public class LevelAndOffsetData
{
    public LevelData Level;
    public Vector2Int Offset;

    public LevelAndOffsetData(LevelData level)
    {
        Level = level;
        Offset = Vector2Int.zero;
    }
    
    public LevelAndOffsetData(LevelData level, Vector2Int offset)
    {
        Level = level;
        Offset = offset;
    }

    public LevelAndOffsetData()
    {
        Level = null;
        Offset = Vector2Int.zero;
    }
}

[System.Serializable]
public class LevelCollectionData
{
    [SerializeField]
    private LevelAndOffsetData m_LevelAndOffset = new LevelAndOffsetData();

    [SerializeField]
    private List<LevelAndOffsetData> m_BonusLevelsAndOffsetsList = new List<LevelAndOffsetData>();

    public LevelData Level
    {
        get
        {
            return m_LevelAndOffset.Level;
        }
        set
        {
            m_LevelAndOffset.Level = value;
        }
    }

    /// <summary>
    /// The offset of the level in the grid of the world.
    /// </summary>
    public Vector2Int LevelOffset
    {
        get
        {
            return m_LevelAndOffset.Offset;
        }
        set
        {
            m_LevelAndOffset.Offset = value;
        }
    }

    public List<LevelData> BonusLevels
    {
        get
        {
            // Builds a new list on each read, so adding to or removing from the result leaves the
            // stored bonuses unchanged.
            List<LevelData> levels = new List<LevelData>();
            foreach(LevelAndOffsetData d in m_BonusLevelsAndOffsetsList)
            {
                levels.Add(d.Level);
            }
            return levels;
        }
        set
        {
            // Offsets already stored are discarded, and each level gets a fresh pair with offset
            // zero.
            m_BonusLevelsAndOffsetsList.Clear();
            for (int i = 0; i < value.Count; i++)
            {
                LevelAndOffsetData data = new LevelAndOffsetData(value[i]);
                m_BonusLevelsAndOffsetsList.Add(data);
            }
        }
    }

    public Vector2Int GetBonusOffset(int index)
    {
        // Returns the offset of the first pair whose level equals the one at index, so a level
        // listed twice reads the first pair's offset at both indices. With no bonuses the loop
        // never runs and zero is returned.
        foreach (LevelAndOffsetData d in m_BonusLevelsAndOffsetsList)
        {
            if(d.Level == BonusLevels[index])
            {
                return d.Offset;
            }
        }
        return Vector2Int.zero;
    }
    public void SetBonusOffset(int index, Vector2Int value)
    {
        // Uses the same lookup as GetBonusOffset. If no pair matches, nothing is written.
        foreach (LevelAndOffsetData d in m_BonusLevelsAndOffsetsList)
        {
            if (d.Level == BonusLevels[index])
            {
                 d.Offset = value;
                 return;
            }
        }
    }

    public LevelCollectionData(LevelData level, List<LevelData> bonusLevels)
    {
        m_LevelAndOffset.Level = level;
        if (bonusLevels != null)
        {
            foreach (LevelData l in bonusLevels)
            {
                m_BonusLevelsAndOffsetsList.Add(new LevelAndOffsetData(l));
            }
        }
    }

    public LevelCollectionData(LevelData level, Vector2Int offset, List<LevelData> bonusLevels, List<Vector2Int> bonusOffsets)
    {
        m_LevelAndOffset.Level = level;
        m_LevelAndOffset.Offset = offset;
        // Bonus pairs are added only when both lists exist and have equal counts. Otherwise the
        // main level and offset are still set and the bonus list stays empty.
        if (bonusLevels != null && bonusOffsets != null && bonusLevels.Count == bonusOffsets.Count)
        {
            for (int i = 0; i < bonusLevels.Count; i++)
            {
                LevelData l = bonusLevels[i];
                Vector2Int b = bonusOffsets[i];
                m_BonusLevelsAndOffsetsList.Add(new LevelAndOffsetData(l, b));
            }
        }
    }
}
