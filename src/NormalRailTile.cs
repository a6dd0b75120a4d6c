/*
 * Rail tile whose triple switch takes its group's color and is flipped by a pressure plate. It
 * attaches only as a Triple rail with a non-negative group ID equal to the plate's.
 */
using LanreTec;

public class NormalRailTile : ARailTile, IButtonAttachable
{


    protected override void HandleUpdatePairings(Palette_ColorChannels c)
    {
        base.HandleUpdatePairings(c);

        if (Data.GroupID >= 0)
        {
            m_Base.UpdateTripleMaterial(c);
        }

    }

    public void HandleToggle()
    {
        m_Base.SpawnRotateParticles();
        SetTripleLeftTurn(!TripleLeftTurn, false);

        ASISingleton<AppManager>.Instance.Audio.PlayColoredRailDirChange();
    }

    public bool CanBeAttached(int ID)
    {
        return RailVariant == ERailVariant.Triple && Data.GroupID >= 0 && ID == Data.GroupID;
    }
}
