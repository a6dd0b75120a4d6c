/*
 * Execution speed of a level's run. The simulation counts in fixed frames: at normal speed (level
 * 2, scale 1) a tick takes FRAMES_PER_TICK fixed frames, and AAction adds FixedTimeScale frame
 * units per fixed frame against 4 units per tick. A faster level shortens the frames per tick by
 * the same factor, so a run takes the same ticks, and ends the same, in fewer frames.
 */
using LanreTec;
using UnityEngine;

public class TimeManager : AModule
{
    /// <summary>
    /// Speed multipliers, slowest first; index 2 is normal speed.
    /// </summary>
    public static readonly float[] FIXED_TIMESCALE_LEVELS = { 0.25f, 0.5f, 1f, 2f, 4f };

    /// <summary>
    /// Fixed frames per tick at scale 1; AAction's progress assumes the same 4.
    /// </summary>
    private const int FRAMES_PER_TICK = 4;
    private const int NORMAL_LEVEL = 2;

    public static int CurrentFixedTimescaleLevel { get; private set; } = NORMAL_LEVEL;

    public static float FixedTimeScale => FIXED_TIMESCALE_LEVELS[CurrentFixedTimescaleLevel];

    /// <summary>
    /// 16, 8, 4, 2 and 1 fixed frames per tick from the slowest level to the fastest.
    /// </summary>
    public static int CurrentFramesPerTick => Mathf.Max(1, Mathf.RoundToInt(FRAMES_PER_TICK / FixedTimeScale));

    /// <summary>
    /// Seconds of one tick at scale 1, the unit of AAction.ActionLength.
    /// </summary>
    public static float TickLength => FRAMES_PER_TICK * Time.fixedDeltaTime;

    // ----------------------------------------------------------------------
    /// <summary>
    /// Clamps the level to the range. With scaleUnityTime the engine's Time.timeScale follows too;
    /// the run itself only reads FixedTimeScale.
    /// </summary>
    public static void SetFixedTimeScale(int level, bool scaleUnityTime)
    {
        CurrentFixedTimescaleLevel = Mathf.Clamp(level, 0, FIXED_TIMESCALE_LEVELS.Length - 1);

        if (scaleUnityTime)
        {
            Time.timeScale = FixedTimeScale;
        }
    }

    // ----------------------------------------------------------------------
    protected override void HandleInitialization()
    {
        SetFixedTimeScale(NORMAL_LEVEL, false);
    }
}
