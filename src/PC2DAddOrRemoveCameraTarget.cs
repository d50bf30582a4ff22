/// <summary>
/// What a PC2DAddOrRemoveCameraTargetClip does to ProCamera2D when playback crosses its start.
/// </summary>
public enum PC2DAddOrRemoveCameraTarget
{
    AddCameraTarget,
    RemoveCameraTarget
}
