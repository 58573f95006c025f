using UnityEngine;

/// <summary>
/// Key bindings of the player's actions.
/// </summary>
public class GameInputManager
{
    public static KeyCode FLARE = KeyCode.F;
    public static KeyCode JUMP = KeyCode.Space;
    public static KeyCode RUN = KeyCode.LeftShift;
    public static KeyCode DODGE = KeyCode.LeftControl;
    public static KeyCode CAMERA = KeyCode.C;
}
