/*
 * Names the two picker sources, SCENE_FIELD and PATTERN_CONTROLLER.
 */
namespace PatternSpawner.Picker
{
    public enum PICKER_TYPE { SCENE_FIELD, PATTERN_CONTROLLER }
}
