// Stand-in for Unity's Timeline (UnityEngine.Timeline): a track keeps its clips; CreateTrackMixer
// builds the track's mixer playable. The host builds the rest of the graph (see Playables.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public enum ClipCaps
    {
        None = 0
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [Serializable]
    public class TimelineClip
    {
        /// <summary>Seconds, in timeline time.</summary>
        public double start;
        public double duration;
        public string displayName;
        public Object asset;

        public double end { get { return start + duration; } }
    }

    public abstract class TrackAsset : ScriptableObject
    {
        [SerializeField] private List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips()
        {
            return m_Clips;
        }

        /// <summary>Adds a clip holding a new T, starting where the last clip ends.</summary>
        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var asset = ScriptableObject.CreateInstance<T>();
            double start = 0;
            foreach (var c in m_Clips) start = Math.Max(start, c.end);
            var clip = new TimelineClip { start = start, duration = double.IsInfinity(asset.duration) ? 5 : asset.duration, displayName = typeof(T).Name, asset = asset };
            m_Clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Create(graph, inputCount);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
        }
    }
}
