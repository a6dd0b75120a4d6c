using LanreTec;
using UnityEngine;

/// <summary>
/// Tile that can be controlled by other tiles if it shares the same Group ID.
/// As of now this tile can only be controlled by the pressure plate tile.
/// </summary>
public class PlateBarrierTile : ABarrierTile, IButtonAttachable
{
    [SerializeField]
    private MeshRenderer m_BarrierRenderer;
    [SerializeField]
    private MeshRenderer m_BarrierBaseRenderer;

    protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null)
    {
        base.HandleInitialization(palette,tileList); 
    }
    protected override void HandleUpdatePairings(Palette_ColorChannels c)
    {
        base.HandleUpdatePairings(c);
        Material mat = m_BarrierRenderer.material;
        c.SetMaterialData(mat);
        m_BarrierRenderer.material = mat;
        m_BarrierBaseRenderer.material = mat;
    }

    public void HandleToggle()
    {
        ToggleBarrier();
    }


    public override void ChangeBarrierState(int tickDelay)
    {
        ASISingleton<AppManager>.Instance.Audio.PlayBarrierSFX(IsOpen);

        base.ChangeBarrierState(tickDelay);
    }

    public bool CanBeAttached(int groupID)
    {
        return groupID ==  Data.GroupID;
    }
}
