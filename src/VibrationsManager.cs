/*
 * Plays the game's haptics through NiceVibrations, each event its own haptic type, on a mobile
 * platform only. Petting keeps a continuous soft buzz going from StartPetVibration until
 * StopPetVibration.
 */
using LanreTec;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class VibrationsManager : AModule
{
    private const float PET_INTENSITY = 0.3f;
    private const float PET_SHARPNESS = 0.2f;
    /// <summary>
    /// Long enough to outlast any petting; StopPetVibration ends it.
    /// </summary>
    private const float PET_MAX_DURATION = 60f;

    // ----------------------------------------------------------------------
    public void ButtonClickVibration() => Play(HapticTypes.Selection);
    public void ToggleBuildDeleteVibration() => Play(HapticTypes.Selection);
    public void RailPlaceDeleteVibration() => Play(HapticTypes.LightImpact);
    public void SemaphorePlaceDeleteVibration() => Play(HapticTypes.MediumImpact);
    public void TripleRailDirChangeVibration() => Play(HapticTypes.RigidImpact);
    public void LevelClearVibration() => Play(HapticTypes.Warning);
    public void LevelSuccessVibration() => Play(HapticTypes.Success);
    public void SemaphoreOpenVibration() => Play(HapticTypes.SoftImpact);
    public void SwitchRailVibration() => Play(HapticTypes.SoftImpact);
    public void StationVibration() => Play(HapticTypes.MediumImpact);
    public void PressurePlateVibration() => Play(HapticTypes.HeavyImpact);

    public void StartPetVibration()
    {
        if (IsMobile())
        {
            MMVibrationManager.ContinuousHaptic(PET_INTENSITY, PET_SHARPNESS, PET_MAX_DURATION, HapticTypes.SoftImpact, this);
        }
    }

    public void StopPetVibration()
    {
        if (IsMobile())
        {
            MMVibrationManager.StopContinuousHaptic();
        }
    }

    // ----------------------------------------------------------------------
    private void Play(HapticTypes type)
    {
        if (IsMobile())
        {
            MMVibrationManager.Haptic(type);
        }
    }

    private bool IsMobile()
    {
        // The app is null while quitting.
        AppManager t_app = ASISingleton<AppManager>.Instance;
        return t_app != null && t_app.Platform != null && t_app.Platform.IsMobile;
    }

    protected override void HandleUninitialization()
    {
        StopPetVibration();
    }
}
