// Stand-in for UnityGameFramework's sound component, written for this project: no audio, only a record of what is playing (one-shots end after their frame).
using System.Collections.Generic;
using GameFramework;
using GameFramework.Sound;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class SoundComponent : GameFrameworkComponent
    {
        internal sealed class PlayingSound
        {
            internal int SerialId;
            internal string AssetName;
            internal string GroupName;
            internal bool Loop;
            internal int Frame;
        }

        /// <summary>Sound group names from the launcher asset.</summary>
        public string[] SoundGroups;

        private readonly List<PlayingSound> m_Playing = new List<PlayingSound>();
        private int m_Serial;

        /// <summary>Sounds playing now, oldest first.</summary>
        internal IReadOnlyList<PlayingSound> Playing
        {
            get
            {
                return m_Playing;
            }
        }

        /// <summary>
        /// Plays no audio, so a non-looping sound is dropped on the next frame whatever its length;
        /// a missing group only logs a warning, while Game Framework reports it as a play-sound
        /// failure.
        /// </summary>
        public int PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams)
        {
            int serialId = ++m_Serial;
            if (SoundGroups == null || System.Array.IndexOf(SoundGroups, soundGroupName) < 0)
            {
                Engine.Log(LogType.Warning, string.Format("Sound group '{0}' does not exist; '{1}' is not played.", soundGroupName, soundAssetName));
                return serialId;
            }
            m_Playing.Add(new PlayingSound
            {
                SerialId = serialId,
                AssetName = soundAssetName,
                GroupName = soundGroupName,
                Loop = playSoundParams != null && playSoundParams.Loop,
                Frame = Time.frameCount
            });
            return serialId;
        }

        public bool StopSound(int serialId)
        {
            return m_Playing.RemoveAll(s => s.SerialId == serialId) > 0;
        }

        private void Update()
        {
            m_Playing.RemoveAll(s => !s.Loop && s.Frame < Time.frameCount);
        }
    }
}
