// Rules of the app's modules: settings kept and applied across a restart, language switching
// the shown text, and execution speeds keeping a run's ticks.
using ClockStone;
using TMPro;
using UnityEngine;
using Xunit;
using static TestApp;

[Collection("Host")]
public class AppModuleTests
{
    static AppManager StartApp(string saveDir)
    {
        Host.Reset();
        Host.PersistentDataPath = saveDir;
        AppManager app = AppManager.Instance;
        app.RegisterMenu(null); // initializes the app's modules and settings
        return app;
    }

    [Fact]
    public void Settings_AreKeptAndAppliedAfterRestart()
    {
        string dir = NewSaveDir();
        SettingsManager settings = StartApp(dir).Settings;
        settings.Language = LocalizationCodes.POLISH;
        settings.IsHintsOn = false;
        settings.IsReduceMotionOn = true;
        settings.Quality = EQuality.Low;
        settings.GameUIScale = 120;
        settings.HasGameBeenReviewed = true;

        settings = StartApp(dir).Settings;
        Assert.Equal(LocalizationCodes.POLISH, settings.Language);
        Assert.False(settings.IsHintsOn);
        Assert.True(settings.IsReduceMotionOn);
        Assert.Equal(EQuality.Low, settings.Quality);
        Assert.Equal(120, settings.GameUIScale);
        Assert.True(settings.HasGameBeenReviewed);
        LocalizationManager.Language = LocalizationCodes.ENGLISH;
    }

    [Fact]
    public void Volumes_ReachTheAudioController_AndComeBackAfterRestart()
    {
        string dir = NewSaveDir();
        SettingsManager settings = StartApp(dir).Settings;
        settings.MusicVolume = 3;
        settings.SFXVolume = 7;
        Assert.Equal(AudioObject.InverseTransformVolume(0.3f), AudioController.GetCategoryVolume("Themes"), 4);

        settings = StartApp(dir).Settings;
        Assert.Equal(AudioObject.InverseTransformVolume(0.3f), AudioController.GetCategoryVolume("Themes"), 4);
        Assert.Equal(AudioObject.InverseTransformVolume(0.7f), AudioController.GetCategoryVolume("SFX"), 4);
    }

    [Fact]
    public void LanguageChange_ChangesTheTextShown()
    {
        SettingsManager settings = StartApp(NewSaveDir()).Settings;
        settings.Language = LocalizationCodes.ENGLISH;
        GameObject go = new GameObject("Label");
        TMP_Text text = go.AddComponent<TextMeshProUGUI>();
        go.AddComponent<LocalizedTMP_Text>().SetKey("settings_sound");
        Assert.Equal("Sound", text.text);

        settings.Language = LocalizationCodes.POLISH;
        Assert.Equal("Dźwięk", text.text);
        Assert.Equal("Polski", LocalizationManager.GetTextForLanguage(LocalizationCodes.POLISH, "language_name"));
        settings.Language = LocalizationCodes.ENGLISH;
        Assert.Equal("Sound", text.text);
    }

    class ThreeTickAction : AAction
    {
        public override int TicksNumber => 3;
        public float Progress => m_Progress;
    }

    // Drives an action as ActionManager.HandleFixedUpdate does: a fixed update every frame, a tick
    // every CurrentFramesPerTick frames. Returns the frames until its last tick.
    static int RunAction(int level, out int ticks)
    {
        TimeManager.SetFixedTimeScale(level, false);
        var action = new ThreeTickAction();
        int frames = 0, counter = 0, lastTickFrame = 0;
        ticks = 0;
        while (frames < 1000)
        {
            action.FixedUpdate();
            if (action.IsFinished)
                break;
            frames++;
            if (++counter >= TimeManager.CurrentFramesPerTick)
            {
                action.HandleTick();
                ticks++;
                lastTickFrame = frames;
                counter = 0;
            }
        }
        Assert.True(action.IsFinished);
        Assert.Equal(1f, action.Progress);
        return lastTickFrame;
    }

    [Fact]
    public void SpeedLevels_KeepTicks_AndChangeOnlyTheFrameCount()
    {
        Host.Reset();
        Assert.Equal(5, TimeManager.FIXED_TIMESCALE_LEVELS.Length);

        int normalFrames = RunAction(2, out int normalTicks);
        int prevFrames = int.MaxValue;
        for (int level = 0; level < TimeManager.FIXED_TIMESCALE_LEVELS.Length; level++)
        {
            int frames = RunAction(level, out int ticks);
            Assert.Equal(normalTicks, ticks);
            Assert.True(frames < prevFrames);
            // A tick is always 4 frame units of AAction's progress.
            Assert.Equal(4f, TimeManager.CurrentFramesPerTick * TimeManager.FixedTimeScale);
            prevFrames = frames;
        }
        Assert.Equal(normalFrames, 4 * RunAction(4, out _));

        TimeManager.SetFixedTimeScale(99, false);
        Assert.Equal(4, TimeManager.CurrentFixedTimescaleLevel);
        TimeManager.SetFixedTimeScale(2, false);
    }
}
