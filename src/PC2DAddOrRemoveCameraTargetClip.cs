/*
 * Timeline clip asset that builds each clip's behaviour from the template, then fills in the scene
 * Transform and the clip reference.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> cameraTarget;

    public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour ();

    public TimelineClip ClipReference { get; set; }

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
       // Create clones the template, so the assignments below go to this playable's own copy and
       // not to the shared template.
       var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create (graph, template);
       var clone = playable.GetBehaviour ();
       clone.ClipReference = ClipReference;
       // The exposed reference is resolved to a scene object through the graph's resolver, since
       // an asset cannot hold a scene reference directly.
       clone.cameraTarget = cameraTarget.Resolve (graph.GetResolver ());

        return playable;
    }
}
