/*
 * Shows a fence, a rock or nothing on an obstacle tile, chosen by its first data value, and joins
 * neighbouring fences with bar pieces. Initialization hides both bars and picks the model.
 * LookForNeighbourFence then reads the neighbours' ObstacleType, so bars appear only toward
 * neighbours that have already run SetObstacleModel.
 */
using UnityEngine;

public enum EObstacleType
{
    None,
    ObstacleFence,
    ObstacleRock
}
public class ObstacleTile : ATile
{
    [SerializeField]
    private GameObject m_Fence; 
    [SerializeField]
    private GameObject m_Rock;

    [SerializeField]
    private GameObject m_RightFenceBar;
    [SerializeField]
    private GameObject m_DownFenceBar;

    private EObstacleType m_ObstacleType;

    public EObstacleType ObstacleType {
        get { return m_ObstacleType; }
    }

    protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null)
    {
        base.HandleInitialization(palette,tileList);

        m_RightFenceBar.SetActive(false);
        m_DownFenceBar.SetActive(false);

        SetObstacleModel(level);
    }

    protected override void HandleValuesSet()
    {
        base.HandleValuesSet();
        SetObstacleModel();
    }

    public void SetObstacleModel(Level level=null)
    {
        // A first value of 2 hides both models and 3 shows the rock. Any other value, or no values
        // at all, shows the fence.
        if (Data.Values != null && Data.Values.Length>0 && Data.Values[0] == 2)
        {
            m_Fence.SetActive(false);
            m_Rock.SetActive(false);
            m_ObstacleType = EObstacleType.None;
        }
        else if (Data.Values != null && Data.Values.Length > 0 && Data.Values[0] == 3)
        {
            m_Fence.SetActive(false);
            m_Rock.SetActive(true);
            m_ObstacleType = EObstacleType.ObstacleRock;

            // The seed comes from the tile name plus the level name, so the same pair of names
            // gives the same turn. InitState also resets Unity's shared random sequence.
            int hashCode = this.name.GetHashCode();
            if (level != null)
            {
                hashCode += level.Data.name.GetHashCode();
            }
            Random.InitState(hashCode);
            float r = Random.Range(0f, 359f);
            m_Rock.transform.Rotate(new Vector3(0, r, 0));
        }
        else
        {
            // Fences always use rotation 0.
            Data.Rotation = 0;
            m_Fence.SetActive(true);
            m_Rock.SetActive(false);
            m_ObstacleType = EObstacleType.ObstacleFence;

        }

    }

    public void LookForNeighbourFence(Level level)
    {
        ObstacleTile down = null;
        ObstacleTile right = null;
        // Only the right (X+1) and lower (Y+1) neighbours are checked, so each pair of adjacent
        // fences gets a single bar, drawn by the left or upper tile.
        ATile t = level.GetTile(Data.X + 1, Data.Y);
        if (t != null)
        {

            if (t.Type == ETileType.Obstacle)
            {
                right = level.GetTile(Data.X + 1, Data.Y) as ObstacleTile;
            }
        }
        t = level.GetTile(Data.X , Data.Y+1);
        if (t != null)
        {

            if (t.Type == ETileType.Obstacle)
            {
                down = level.GetTile(Data.X , Data.Y+1) as ObstacleTile;
            }
        }
        // Bars are only switched on here; switching them off is left to initialization.
        if (right != null)
        {
            if (right.ObstacleType == EObstacleType.ObstacleFence)
            {
                m_RightFenceBar.SetActive(true);
            }
        }
        if (down != null)
        {
            if (down.ObstacleType == EObstacleType.ObstacleFence)
            {
                m_DownFenceBar.SetActive(true);

            }
        }
    }

}
