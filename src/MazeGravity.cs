/// <summary>
/// Gravity directions of the rotating maze, in the order a rotate flare steps through them.
/// </summary>
public enum MazeGravity
{
    Down,
    Right,
    Up,
    Left
}
