/*
 * Mixes a track's add/remove camera target clips. Each frame it reads the timeline's time and, in
 * play mode only, runs a clip's action when playback crosses that clip's start.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;

public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
{
    private float _previousTime;

    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame (Playable playable, FrameData info, object playerData)
    {
        var inputCount = playable.GetInputCount ();

        var rootPlayable = playable.GetGraph ().GetRootPlayable (0);
        var currentTime = (float)rootPlayable.GetTime ();

        for (int i = 0; i < inputCount; i++)
        {
            var inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput (i);
            var input = inputPlayable.GetBehaviour ();

            // Fires only on a forward crossing. For a clip starting at 2.0, a previous time of
            // 1.98 and a current time of 2.01 trigger it; a later frame at 2.05 does not, and
            // seeking backward never does.
            if (Application.isPlaying && _previousTime <= input.ClipStartTime && currentTime > input.ClipStartTime)
            {
                if (input.action == PC2DAddOrRemoveCameraTarget.AddCameraTarget)
                    ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                else
                {
                    ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
                }
            }
        }

        // Stored after the loop, so every clip in this frame is compared against the same previous
        // time.
        _previousTime = currentTime;
    }
}
