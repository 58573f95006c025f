/*
 * Lets a thrown flare rotate the maze's gravity when it lands. Start chooses the FlareThrow
 * ballistic function and offset for the current gravity and places the direction indicator
 * according to the player's facing. A ground hit with no other flare nearby turns gravity a
 * quarter turn and re-orients and shifts the player to match. CurrentGravity is static, so every
 * flare instance reads and advances the same value.
 */
using UnityEngine;

public class FlareRotate : MonoBehaviour
{
    public LayerMask mazeColliders;
    public Transform indicator;

    /// <summary>
    /// Starts at Down, and each RotateWorld advances it from Down to Right to Up to Left and back
    /// to Down.
    /// </summary>
    public static int CurrentGravity = (int)MazeGravity.Down;
    private PlayerController player;
    private PlayerController controller;
    private Rigidbody body;

    private FlareThrow fthrow;

    public float jumpForce = 700;

    private Vector3 direction = new Vector3(0f, 0f, 1f);
    private float angle = 90f;
    /// <summary>
    /// Both vectors have magnitude 20; RotateWorld negates them for the Left and Down cases, so in
    /// all four cases gravity lies along one axis with that strength.
    /// </summary>
    private Vector3 gravityUp = new Vector3(0f, 20f, 0f);
    private Vector3 gravityRight = new Vector3(20f, 0f, 0f);
    private Vector3 indicatorPosition0 = new Vector3(0.79f, -0.6f, 0.26f);
    private Vector3 indicatorPosition1 = new Vector3(0.28f, -0.6f, 1.11f);
    private Vector3 indicatorPosition2 = new Vector3(-1.36f, -0.6f, 0.26f);
    private Vector3 indicatorPosition3 = new Vector3(-0.17f, -0.6f, -0.5f);

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        body = player.GetComponent<Rigidbody>();
        // This is looked up on the same object as player, so both fields hold that object's
        // PlayerController.
        controller = player.GetComponent<PlayerController>();
        fthrow = GetComponent<FlareThrow>();

        transform.rotation = player.gameObject.transform.rotation;
        
        switch (CurrentGravity)
        {
            case (int)MazeGravity.Right:
                fthrow.ballistic = fthrow.BallisticVelocityRight;
                fthrow.SetOffset(-0.6f, false);
                break;
            case (int)MazeGravity.Up:
                fthrow.ballistic = fthrow.BallisticVelocityUp;
                fthrow.SetOffset(-0.6f, true);
                break;
            case (int)MazeGravity.Left:
                fthrow.ballistic = fthrow.BallisticVelocityLeft;
                fthrow.SetOffset(0.6f, false);
                break;
            case (int)MazeGravity.Down:
                fthrow.ballistic = fthrow.BallisticVelocity;
                fthrow.SetOffset(0.6f, true);
                break;
        }

        // Set indicator Position
        Quaternion orientation = player.transform.rotation;
        Vector3 orientationVec = orientation.eulerAngles;
        // The yaw is snapped to the nearest quarter turn. For example, 350 degrees gives 3.89,
        // which rounds to 4 and wraps to 0, the same as 0 degrees.
        int dir = (int) Mathf.Round(orientationVec.y / 90);
        if (dir == 4) dir = 0;
        switch (dir)
        {
            case 0:
                indicator.localPosition = indicatorPosition0;
                break;
            case 1:
                indicator.localPosition = indicatorPosition1;
                break;
            case 2:
                indicator.localPosition = indicatorPosition2;
                break;
            case 3:
                indicator.localPosition = indicatorPosition3;
                break;
        }
    }

    void RotateWorld()
    {
        Quaternion orientation = player.transform.rotation;
        Vector3 orientationVec = orientation.eulerAngles;
        Vector3 position = player.transform.position;

        Vector3 gravityVec = Physics.gravity;
        int direction = 1;
        // Only a yaw near 180 (dir 2) sets the pitch to 180; otherwise it is 0. For example, yaw 0
        // under Down gravity with roll 0 yields the rotation (0, 0, 90).
        int dir = (int) Mathf.Round(orientationVec.y / 90);
        if (dir == 4) dir = 0;
        if (dir == 2) direction *= -1;
        // Under Right or Left gravity, a roll of exactly 0 is replaced by 90 or 270 before the
        // quarter turn is added.
        if (CurrentGravity == (int)MazeGravity.Right && orientationVec.z == 0) orientationVec.z = 90;
        if (CurrentGravity == (int)MazeGravity.Left && orientationVec.z == 0) orientationVec.z = 270;
        if (direction == 1) orientationVec.x = 0;
        else orientationVec.x = 180;

        orientationVec.y = 0;
        orientationVec.z += 90;

        Collider[] collides = Physics.OverlapSphere(transform.position, fthrow.collisionRadius, mazeColliders);
        
        switch (CurrentGravity)
        {
            case (int)MazeGravity.Right:
                // Each case shifts the player 1.2 units along an axis and then advances gravity.
                // For example, Down becomes Right with gravity (20, 0, 0), and the player is
                // raised by 1.2.
                position.x -= 1.2f;
                CurrentGravity = (int)MazeGravity.Up;
                gravityVec = gravityUp;
                break;
            case (int)MazeGravity.Up:
                position.y -= 1.2f;
                CurrentGravity = (int)MazeGravity.Left;
                gravityVec = gravityRight * -1;
                break;
            case (int)MazeGravity.Left:
                position.x += 1.2f;
                CurrentGravity = (int)MazeGravity.Down;
                gravityVec = gravityUp * -1;
                break;
            case (int)MazeGravity.Down:
                position.y += 1.2f;
                CurrentGravity = (int)MazeGravity.Right;
                gravityVec = gravityRight;
                break;
        }

        Physics.gravity = gravityVec;
        // The jump force points against the new gravity: gravity (20, 0, 0) with jumpForce 700
        // gives (-700, 0, 0).
        controller.jumpForce = gravityVec.normalized * -1 * jumpForce;
        player.transform.position = position;
        orientation.eulerAngles = orientationVec;
        player.transform.rotation = orientation;
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            Collider[] collides = Physics.OverlapSphere(transform.position, fthrow.collisionRadius, fthrow.flareLayers);
            // The rotation happens only when no collider on flareLayers lies within
            // collisionRadius of the landing point.
            if (collides.Length == 0)
            {
                GameObject game = GameObject.FindWithTag("GameController");
                GameController controller = game.GetComponent<GameController>();
                
                controller.RotateRestore();
                // The local controller shadows the field, so this.controller is needed to reach
                // the player's PlayerController.
                this.controller.ExecuteDodge();
                Destroy(indicator.gameObject);

                RotateWorld();
            }
        }
    }
}
