// Stands in for the platform achievement service (Steam, Game Center, Google Play), none of which
// can be had here: unlocks are recorded once each and logged as "[achievement] <id>".
using System.Collections.Generic;
using UnityEngine;

public static class AchievementService
{
    private static readonly List<string> s_Unlocked = new List<string>();

    public static IReadOnlyList<string> Unlocked => s_Unlocked;

    public static void Unlock(string id)
    {
        if (s_Unlocked.Contains(id))
        {
            return;
        }
        s_Unlocked.Add(id);
        Debug.Log("[achievement] " + id);
    }

    public static bool IsUnlocked(string id)
    {
        return s_Unlocked.Contains(id);
    }

    public static void Show()
    {
        Debug.Log("[achievement] show");
    }

    internal static void Reset()
    {
        s_Unlocked.Clear();
    }
}
