// Stand-in for the Unity engine's VideoPlayer (UnityEngine.Video): decodes nothing; keeps its settings,
// url, frame and target texture; Prepare makes it prepared at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url
    }

    public enum VideoAspectRatio
    {
        FitVertically
    }

    public enum VideoAudioOutputMode
    {
        Direct
    }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public string url;
        public bool isLooping;
        public bool playOnAwake = true;
        public VideoAspectRatio aspectRatio;
        public VideoAudioOutputMode audioOutputMode;
        public RenderTexture targetTexture;
        [NonSerialized] public long frame;

        [field: NonSerialized] public bool isPrepared { get; private set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }

        private readonly HashSet<ushort> _mutedTracks = new HashSet<ushort>();

        public void SetDirectAudioMute(ushort trackIndex, bool mute)
        {
            if (mute) _mutedTracks.Add(trackIndex);
            else _mutedTracks.Remove(trackIndex);
        }

        public bool GetDirectAudioMute(ushort trackIndex)
        {
            return _mutedTracks.Contains(trackIndex);
        }

        public void Prepare()
        {
            isPrepared = true;
        }

        /// <summary>Starts playing; an unprepared player stays unprepared (the stand-in prepares only in Prepare).</summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }
}
