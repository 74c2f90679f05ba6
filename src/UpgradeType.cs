/// <summary>
/// Values are the slots of UpgradesData.PowerUpsList, in the order DataManager fills them.
/// </summary>
public enum UpgradeType
{
    Muffin = 0,
    Pie = 1,
    Bubble = 2,
    FreeCandy = 3,
    Moves = 4,
    Repick = 5,
    Lives = 6,
    WheelSpin = 7
}
