/// <summary>
/// Names controller settings, such as mode and motion playback, by fixed integer values.
/// </summary>
public enum Address_Controller
{
    ControllerMode = 21,
    MotionPlayPage = 66,
    MotionPlayStatus = 68,
    MotionOffset = 100,
}
