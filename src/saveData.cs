/// <summary>
/// Holds persisted progress: level name, music set position, hub and completion flags, DLC parts.
/// </summary>
public class saveData
{
    public string level;
    public int musicSet;
    public int musicSetPart;
    public bool hubPart1Done;
    public bool hubPart2Done;
    public bool gameCompleted;
    public bool DLC_gameCompleted;

    public bool DLC;
    public bool[] DLCParts;
}
