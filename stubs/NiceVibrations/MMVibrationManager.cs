// Stands in for Nice Vibrations (MoreMountains.NiceVibrations): there is no device to buzz, so
// each haptic is recorded and logged as "[haptic] <type>".
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        LightImpact,
        MediumImpact,
        HeavyImpact,
        RigidImpact,
        SoftImpact,
        None
    }

    public static class MMVibrationManager
    {
        private static readonly List<string> s_Played = new List<string>();

        /// <summary>Every haptic played, in order ("Success", "Continuous", "StopContinuous"...).</summary>
        public static IReadOnlyList<string> Played => s_Played;

        public static bool ContinuousActive { get; private set; }

        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false, bool alsoRumble = false, MonoBehaviour coroutineSupport = null, int controllerID = -1)
        {
            if (type == HapticTypes.None)
            {
                return;
            }
            Record(type.ToString());
        }

        /// <summary>
        /// In this stub, intensity, sharpness and duration are ignored, and ContinuousActive stays
        /// true until StopContinuousHaptic, even after duration has passed. Nice Vibrations plays
        /// the haptic for duration seconds.
        /// </summary>
        public static void ContinuousHaptic(float intensity, float sharpness, float duration, HapticTypes fallbackOldiOS = HapticTypes.None, MonoBehaviour mono = null, bool alsoRumble = false, int controllerID = -1, bool threaded = false)
        {
            ContinuousActive = true;
            Record("Continuous");
        }

        public static void StopContinuousHaptic(bool alsoRumble = false)
        {
            if (!ContinuousActive)
            {
                return;
            }
            ContinuousActive = false;
            Record("StopContinuous");
        }

        internal static void Reset()
        {
            s_Played.Clear();
            ContinuousActive = false;
        }

        private static void Record(string what)
        {
            s_Played.Add(what);
            Debug.Log("[haptic] " + what);
        }
    }
}
