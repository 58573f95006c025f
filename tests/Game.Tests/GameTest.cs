using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene with the game's static state as a fresh start leaves it.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.Reset();
        Enemy.ACTIVES = 0;
        FlareRotate.CurrentGravity = (int)MazeGravity.Down;
        FlareTeleport.LastFlareExit = null;
        LevelCinematics.DeadRestart = false;
        GameController.LevelStarted = false;
    }

    /// <summary>Presses a key for one frame and lets it go.</summary>
    protected static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }
}
