/// <summary>
/// Names Dynamixel motor values, such as ID, torque, speed and position, by fixed integers.
/// </summary>
public enum Address_Dynamixel
{
    ID = 3,
    TorqueEnable = 24,
    GoalPosition = 30,
    MovingSpeed = 32,
    PresentPosition = 37,
}
