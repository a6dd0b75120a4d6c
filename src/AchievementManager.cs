/*
 * Works out which achievement a game event earns and reports it to the platform's achievement
 * service. World achievements are named after the world asset; the faster-solution achievement
 * is earned once the save holds the three levels it needs.
 */
using LanreTec;

public class AchievementManager
{
    private const string WORLD_BASE_FORMAT = "ACH_WORLD_{0}";
    private const string WORLD_BONUS_FORMAT = "ACH_WORLD_{0}_BONUS";
    private const string CREDITS_LEVEL = "ACH_CREDITS_LEVEL";
    private const string FASTER_SOLUTION = "ACH_FASTER_SOLUTION";
    private const string SEMAPHORE_EARLY = "ACH_SEMAPHORE_EARLY";
    private const string TUNNEL_CRASH = "ACH_TUNNEL_CRASH";
    private const string CONNECT_WRONG_ORDER = "ACH_CONNECT_WRONG_ORDER";
    private const string CONNECT_X_CAR = "ACH_CONNECT_X_CAR";

    /// <summary>
    /// SaveManager keeps at most three faster-solution levels; the achievement needs all three.
    /// </summary>
    private const int FASTER_SOLUTION_LEVEL_COUNT = 3;

    // ----------------------------------------------------------------------
    public void SetWorldBaseAchievement(WorldData world)
    {
        if (world != null)
        {
            Unlock(string.Format(WORLD_BASE_FORMAT, world.name));
        }
    }

    public void SetWorldBonusAchievement(WorldData world)
    {
        if (world != null)
        {
            Unlock(string.Format(WORLD_BONUS_FORMAT, world.name));
        }
    }

    public void SetCreditsLevelAchievement() => Unlock(CREDITS_LEVEL);

    public void SetFasterSolutionAchievement()
    {
        SaveManager save = ASISingleton<AppManager>.Instance.Save;

        if (save != null && save.GetCountOfSolvedFasterLevels() >= FASTER_SOLUTION_LEVEL_COUNT)
        {
            Unlock(FASTER_SOLUTION);
        }
    }

    public void SetSemaphoreEarlyAchievement() => Unlock(SEMAPHORE_EARLY);

    public void SetTunnelCrashAchievement() => Unlock(TUNNEL_CRASH);

    public void SetConnectWrongOrderAchievement() => Unlock(CONNECT_WRONG_ORDER);

    public void SetConnectXCarAchievement() => Unlock(CONNECT_X_CAR);

    public void ShowAchievementUI()
    {
        AchievementService.Show();
    }

    // ----------------------------------------------------------------------
    private void Unlock(string id)
    {
        AchievementService.Unlock(id);
    }
}
