/*
 * Per-clip Timeline data for adding or removing a ProCamera2D camera target. The mixer reads the
 * target, the action and the clip's start time, and at graph start the clip is labelled by its
 * action.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour
{
    public Transform cameraTarget;
    public PC2DAddOrRemoveCameraTarget action;

    public TimelineClip ClipReference { get; set; }

    public float ClipStartTime { get { return (float)ClipReference.start; } }

    public override void OnGraphStart(Playable playable)
    {
        ClipReference.displayName = action == PC2DAddOrRemoveCameraTarget.AddCameraTarget ? "Add Camera Target" : "Remove Camera Target";
        base.OnGraphStart(playable);
    }
}
