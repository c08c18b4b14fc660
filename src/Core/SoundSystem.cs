using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// Plays the clips of two lists by index: looping background music, one track at a time with
    /// fades, and sound effects, each of which may play several times at once on its own
    /// AudioSources. Switched-off sounds keep playing muted.
    /// </summary>
    public class SoundSystem : Singleton<SoundSystem>
    {
        /// <summary>
        /// A background music source and where its volume is heading.
        /// </summary>
        private class BgmTrack
        {
            public AudioSource Source;

            /// <summary>
            /// Volume change per second: positive fades in to 1, negative fades out and stops.
            /// </summary>
            public float Speed;
        }

        /// <summary>
        /// Background music clips, indexed by Bgm.
        /// </summary>
        [SerializeField]
        private List<AudioClip> _BgmClips = new List<AudioClip>();

        /// <summary>
        /// Sound effect clips, indexed by the effect's number.
        /// </summary>
        [SerializeField]
        private List<AudioClip> _SeClips = new List<AudioClip>();

        private readonly Dictionary<int, BgmTrack> _BgmTracks = new Dictionary<int, BgmTrack>();

        /// <summary>
        /// Sources of each sound effect; a source's position in its list is the index PlaySe
        /// returns for it.
        /// </summary>
        private readonly Dictionary<int, List<AudioSource>> _SeSources = new Dictionary<int, List<AudioSource>>();

        private bool _IsSe = true;

        private bool _IsBgm = true;

        private void Update()
        {
            UpdateBgm();
            UpdateSe();
        }

        /// <summary>
        /// Moves the music fades on by a frame of real time, stops tracks that faded out and
        /// applies the music switch.
        /// </summary>
        protected virtual void UpdateBgm()
        {
            foreach (var track in _BgmTracks.Values)
            {
                if (track.Speed != 0f)
                {
                    track.Source.volume = Mathf.Clamp01(track.Source.volume + track.Speed * Time.unscaledDeltaTime);
                    if (track.Speed < 0f && track.Source.volume <= 0f)
                    {
                        track.Source.Stop();
                        track.Speed = 0f;
                    }
                    else if (track.Speed > 0f && track.Source.volume >= 1f)
                    {
                        track.Speed = 0f;
                    }
                }
                track.Source.mute = !_IsBgm;
            }
        }

        /// <summary>
        /// Applies the sound effect switch to every effect source.
        /// </summary>
        protected virtual void UpdateSe()
        {
            foreach (var sources in _SeSources.Values)
            {
                sources.ForEach(x => x.mute = !_IsSe);
            }
        }

        /// <summary>
        /// Plays a track in a loop, fading it in and any other playing track out.
        /// </summary>
        /// <param name="id">Index of the clip.</param>
        /// <param name="time">Fade time in seconds; 0 switches at once.</param>
        public void PlayBgm(int id, float time)
        {
            foreach (var pair in _BgmTracks)
            {
                if (pair.Key != id && pair.Value.Source.isPlaying)
                {
                    StopBgm(pair.Key, time);
                }
            }

            BgmTrack track;
            if (!_BgmTracks.TryGetValue(id, out track))
            {
                track = new BgmTrack { Source = gameObject.AddComponent<AudioSource>() };
                track.Source.clip = _BgmClips[id];
                track.Source.loop = true;
                _BgmTracks.Add(id, track);
            }

            if (!track.Source.isPlaying)
            {
                track.Source.volume = time > 0f ? 0f : 1f;
                track.Source.mute = !_IsBgm;
                track.Source.Play();
            }
            FadeBgm(track, 1f, time);
        }

        /// <summary>
        /// Fades a track out and stops it.
        /// </summary>
        /// <param name="id">Index of the clip.</param>
        /// <param name="time">Fade time in seconds; 0 stops at once.</param>
        public void StopBgm(int id, float time)
        {
            BgmTrack track;
            if (!_BgmTracks.TryGetValue(id, out track))
            {
                return;
            }

            if (time > 0f)
            {
                FadeBgm(track, 0f, time);
            }
            else
            {
                track.Source.Stop();
                track.Source.volume = 0f;
                track.Speed = 0f;
            }
        }

        /// <summary>
        /// Sets the speed that takes the track from its volume to the target in the given time.
        /// </summary>
        private void FadeBgm(BgmTrack track, float target, float time)
        {
            if (time > 0f)
            {
                track.Speed = (target - track.Source.volume) / time;
            }
            else
            {
                track.Source.volume = target;
                track.Speed = 0f;
            }
        }

        /// <summary>
        /// Plays a sound effect on a source of its own that is not playing, adding one when all
        /// are busy.
        /// </summary>
        /// <param name="id">Index of the clip.</param>
        /// <returns>Index of the playing instance, for StopSe and IsPlayingSe.</returns>
        public int PlaySe(int id)
        {
            List<AudioSource> sources;
            if (!_SeSources.TryGetValue(id, out sources))
            {
                sources = new List<AudioSource>();
                _SeSources.Add(id, sources);
            }

            var index = sources.FindIndex(x => !x.isPlaying);
            if (index < 0)
            {
                var source = gameObject.AddComponent<AudioSource>();
                source.clip = _SeClips[id];
                sources.Add(source);
                index = sources.Count - 1;
            }

            sources[index].mute = !_IsSe;
            sources[index].Play();
            return index;
        }

        /// <summary>
        /// Stops one playing instance of a sound effect; nothing happens if it never played.
        /// </summary>
        /// <param name="id">Index of the clip.</param>
        /// <param name="index">Value PlaySe returned.</param>
        public void StopSe(int id, int index)
        {
            List<AudioSource> sources;
            if (_SeSources.TryGetValue(id, out sources) && index >= 0 && index < sources.Count)
            {
                sources[index].Stop();
            }
        }

        /// <summary>
        /// Whether an instance of a sound effect is still playing.
        /// </summary>
        /// <param name="id">Index of the clip.</param>
        /// <param name="index">Value PlaySe returned.</param>
        public bool IsPlayingSe(int id, int index)
        {
            List<AudioSource> sources;
            return _SeSources.TryGetValue(id, out sources) && index >= 0 && index < sources.Count && sources[index].isPlaying;
        }

        /// <summary>
        /// Switches sound effects and music on or off. Sounds started afterwards follow it at once;
        /// the ones already playing are muted or unmuted on the next frame.
        /// </summary>
        /// <param name="isSe">Sound effects on.</param>
        /// <param name="isBgm">Music on.</param>
        public void SetSoundSetting(bool isSe, bool isBgm)
        {
            _IsSe = isSe;
            _IsBgm = isBgm;
        }
    }
}
