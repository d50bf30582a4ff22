/*
 * Timeline track for the camera target clips. Before building its mixer, it gives each clip asset
 * its TimelineClip, which the clip passes on to its behaviour for the start time and display name.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(1.0f, 0.0f, 0.3403339f)]
[TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        foreach (var clip in GetClips())
        {
            var clipAsset = clip.asset as PC2DAddOrRemoveCameraTargetClip;
            if (clipAsset != null)
                clipAsset.ClipReference = clip;
        }
        
        return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create(graph, inputCount);
    }
}
