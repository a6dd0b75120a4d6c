/*
 * Links car swap tiles that share a group ID and hands each car that enters or leaves one to a
 * swap action. After load, and again after forced rail data, UpdateConnection rebuilds the group
 * from the matching tiles in the level and records the link on both tiles. CanSwap and HasSwapped
 * are flags that other code sets and reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarSwapTile : ARailTile
{
    [SerializeField]
    private MeshRenderer m_CarSwapRenderer;

    private List<CarSwapTile> m_GroupList = new List<CarSwapTile>();

    public List<CarSwapTile> GroupList { get { return m_GroupList; } }
    public bool CanSwap { get; private set; }
    public bool HasSwapped { get; set; }

    protected override void HandleInitializeAfterLoad()
    {
        base.HandleInitializeAfterLoad();
        UpdateConnection();
    }
    protected override void HandleUninitialization(bool playerTile = false)
    {
        base.HandleUninitialization(playerTile);
    }

    public override AAction HandleCarAction(Car car, bool exiting)
    {
        if (exiting)
        {
            return new SwapExitAction(car, this);
        }

        return new SwapEnterAction(car, this);
    }

    public void AddToGroupList(CarSwapTile t)
    {
        if (!GroupList.Contains(t))
            GroupList.Add(t);
    }
    protected override void HandleUpdatePairings(Palette_ColorChannels c)
    {
        base.HandleUpdatePairings(c);

        // Reading material gives this renderer its own instance, so the palette data colors only
        // this tile before the material is assigned back.
        Material mat = m_CarSwapRenderer.material;
        c.SetMaterialData(mat);
        m_CarSwapRenderer.material = mat;
    }


    protected override void HandleRailDataForced()
    {
        base.HandleRailDataForced();
        UpdateConnection();
    }

    private void UpdateConnection()
    {
        // Only this tile's list is cleared here. The matching tiles receive this tile through
        // AddToGroupList, which skips entries already present, so rebuilding more than once adds
        // no duplicates.
        GroupList.Clear();
        List<CarSwapTile> swapTiles = Level.GetTilesOfType<CarSwapTile>();
        for (int i = 0; i < swapTiles.Count; i++)
        {
            CarSwapTile other = swapTiles[i];
            if(other != null && other!=this)
            {
                if(Data.GroupID == other.Data.GroupID)
                {
                    AddToGroupList(other);
                    other.AddToGroupList(this);
                }
            }
        }

    }

    public void SetCanSwap(bool set)
    {
        CanSwap = set;
    }

}
