/*
 * A tutorial pointer that swings over one tile of the current level while its conditions hold.
 */
using UnityEngine;

public class UITutorialTilePointPanel : AUITutorialPointPanel
{
    [SerializeField] private Vector2Int m_TilePosition;

    protected override Vector3 GetPosition()
    {
        ATile t_tile = m_LevelMgr.CurrentLevel.GetTile(m_TilePosition);
        return t_tile != null ? t_tile.Transform.position : DirHelper.LogicToWorld(m_TilePosition);
    }
}
