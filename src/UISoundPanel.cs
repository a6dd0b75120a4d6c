/*
 * Sound settings panel with shuffles for music and effects volume. Each shuffle shows its stored
 * volume as text, gets its state from that volume together with SettingsManager.MAX_VOLUME and 0,
 * and is bound to a handler that adds the clicked offset to the volume.
 */
using LanreTec;
using UnityEngine;

public class UISoundPanel : AUISettingsPanel
{
    [SerializeField] private UISettingsShuffle m_MusicShuffle;
    [SerializeField] private UISettingsShuffle m_SFXShuffle;

    protected override void HandleContentInitialization()
    {
        m_MusicShuffle.Initialize(m_Settings.MusicVolume.ToString());
        SetShuffleState(m_MusicShuffle, m_Settings.MusicVolume, SettingsManager.MAX_VOLUME, 0);
        m_Binder.Bind<int>(m_MusicShuffle.OnShuffleButtonClicked, HandleMusicVolumeChanged);

        m_SFXShuffle.Initialize(m_Settings.SFXVolume.ToString());
        SetShuffleState(m_SFXShuffle, m_Settings.SFXVolume, SettingsManager.MAX_VOLUME, 0);
        m_Binder.Bind<int>(m_SFXShuffle.OnShuffleButtonClicked, HandleSFXVolumeChanged);
    }

    protected override void FillPanelButtonsCollection()
    {
        m_PanelButtons.Add(m_MusicShuffle);
        m_PanelButtons.Add(m_SFXShuffle);
    }

    private void HandleMusicVolumeChanged(int offset)
    {
        m_Settings.MusicVolume += offset;
        SetShuffleState(m_MusicShuffle, m_Settings.MusicVolume, SettingsManager.MAX_VOLUME, 0);
        m_MusicShuffle.SetValueText(m_Settings.MusicVolume.ToString());
    }

    private void HandleSFXVolumeChanged(int offset)
    {
        m_Settings.SFXVolume += offset;
        SetShuffleState(m_SFXShuffle, m_Settings.SFXVolume, SettingsManager.MAX_VOLUME, 0);
        m_SFXShuffle.SetValueText(m_Settings.SFXVolume.ToString());
    }
}
