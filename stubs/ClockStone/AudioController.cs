// Stands in for ClockStone Audio Toolkit (AudioController, AudioObject, SingletonMonoBehaviour):
// plays nothing but keeps what would be playing: one AudioObject per Play (a child of the
// controller), the current music, category volumes; each Play logs "[audio] play <id>", each
// category volume set "[audio] volume <category> <volume>".
using System.Collections.Generic;
using UnityEngine;

namespace ClockStone
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        /// <summary>The instance; one is created on a new GameObject when none exists.</summary>
        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    s_Instance = go.AddComponent<T>();
                }
                return s_Instance;
            }
        }

        public static bool DoesInstanceExist()
        {
            return s_Instance != null;
        }

        protected virtual void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        internal static void ClearInstance()
        {
            s_Instance = null;
        }
    }

    public class AudioController : SingletonMonoBehaviour<AudioController>
    {
        /// <summary>Seconds a sound played with Play lasts (there are no clips to take a length from).</summary>
        public const float DefaultClipLength = 1f;

        /// <summary>Keeps the controller (and what it plays) across scene loads.</summary>
        public bool Persistent = true;

        /// <summary>Audio ids that loop until stopped when played with Play (music always loops).</summary>
        public List<string> LoopingAudioIDs = new List<string>();

        private readonly Dictionary<string, float> m_CategoryVolumes = new Dictionary<string, float>();
        private readonly List<AudioObject> m_Playing = new List<AudioObject>();
        private AudioObject m_CurrentMusic;

        protected override void Awake()
        {
            base.Awake();
            if (Persistent && Instance == this)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        // ------------------------------------------------------------------
        public static AudioObject Play(string audioID)
        {
            return Instance.PlayInternal(audioID, false);
        }

        /// <summary>
        /// In this stub, volume, delay and startTime are ignored: the music starts at once, from
        /// its beginning, at full volume. ClockStone applies all three to the music it starts.
        /// </summary>
        public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
        {
            AudioController controller = Instance;
            controller.StopMusicInternal();
            controller.m_CurrentMusic = controller.PlayInternal(audioID, true);
            return controller.m_CurrentMusic;
        }

        public static AudioObject GetCurrentMusic()
        {
            return Instance.m_CurrentMusic;
        }

        public static bool Stop(string audioID)
        {
            return Stop(audioID, 0f);
        }

        /// <summary>
        /// fadeOutLength is ignored in this stub: each matching sound stops and its GameObject is
        /// destroyed at once. ClockStone fades the sound out over that many seconds instead.
        /// </summary>
        public static bool Stop(string audioID, float fadeOutLength)
        {
            bool stopped = false;
            foreach (AudioObject audio in Instance.m_Playing.ToArray())
            {
                if (audio != null && audio.audioID == audioID)
                {
                    audio.Stop();
                    stopped = true;
                }
            }
            return stopped;
        }

        public static bool IsPlaying(string audioID)
        {
            foreach (AudioObject audio in Instance.m_Playing)
            {
                if (audio != null && audio.audioID == audioID && audio.IsPlaying())
                {
                    return true;
                }
            }
            return false;
        }

        public static void SetCategoryVolume(string name, float volume)
        {
            Instance.m_CategoryVolumes[name] = volume;
            Debug.Log("[audio] volume " + name + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static float GetCategoryVolume(string name)
        {
            float volume;
            return Instance.m_CategoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
        }

        // ------------------------------------------------------------------
        private AudioObject PlayInternal(string audioID, bool loop)
        {
            Debug.Log("[audio] play " + audioID);
            GameObject go = new GameObject("AudioObject:" + audioID);
            go.transform.SetParent(transform, false);
            AudioObject audio = go.AddComponent<AudioObject>();
            audio.Setup(this, audioID, loop || LoopingAudioIDs.Contains(audioID));
            m_Playing.RemoveAll(a => a == null);
            m_Playing.Add(audio);
            return audio;
        }

        private void StopMusicInternal()
        {
            if (m_CurrentMusic != null)
            {
                m_CurrentMusic.Stop();
            }
            m_CurrentMusic = null;
        }

        internal void Remove(AudioObject audio)
        {
            m_Playing.Remove(audio);
            if (m_CurrentMusic == audio)
            {
                m_CurrentMusic = null;
            }
        }

        internal static void ResetStatics()
        {
            ClearInstance();
        }
    }

    public class AudioObject : MonoBehaviour
    {
        private AudioController m_Controller;
        private string m_AudioID;
        private bool m_Loop;
        private bool m_Playing;
        private float m_TimeLeft;

        public string audioID => m_AudioID;
        public float pitch { get; set; } = 1f;

        /// <summary>ClockStone's perceptual volume curve is not reproduced: volumes pass through unchanged.</summary>
        public static float InverseTransformVolume(float volume)
        {
            return volume;
        }

        internal void Setup(AudioController controller, string id, bool loop)
        {
            m_Controller = controller;
            m_AudioID = id;
            m_Loop = loop;
            m_Playing = true;
            m_TimeLeft = AudioController.DefaultClipLength;
        }

        public bool IsPlaying()
        {
            return m_Playing;
        }

        public void Stop()
        {
            if (!m_Playing)
            {
                return;
            }
            m_Playing = false;
            if (m_Controller != null)
            {
                m_Controller.Remove(this);
            }
            Destroy(gameObject);
        }

        private void Update()
        {
            if (m_Loop || !m_Playing)
            {
                return;
            }
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0f)
            {
                Stop();
            }
        }
    }
}
