using UnityEngine;
using System.Collections;

/// <summary>
/// One per level, tagged GameController: special flare prefabs, collectables on the HUD, camera
/// switching, the arc flare's gravity effect and loading the next level.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set by LevelCinematics when the intro hands over control; false again when a level wakes.
    /// </summary>
    public static bool LevelStarted = false;

    public GameObject flareTeleportExit;
    public GameObject flareTeleportEntrance;
    public GameObject flareRotate;
    public GameObject[] collectables;
    /// <summary>
    /// The first camera is the one that follows the player.
    /// </summary>
    public Camera[] cameras;
    public string nextLevel;
    public float endingTime = 6.0f;
    public float gravityTime = 3.0f;
    public float liftSpeed = 2.0f;

    private int currentCamera = 0;

    void Awake()
    {
        LevelStarted = false;
    }

    void Update()
    {
        if (LevelStarted && Input.GetKeyDown(GameInputManager.CAMERA))
        {
            EnableCamera((currentCamera + 1) % cameras.Length);
        }
    }

    public void ForceMainCamera()
    {
        EnableCamera(0);
    }

    private void EnableCamera(int index)
    {
        currentCamera = index;

        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].enabled = (i == index);
        }
    }

    public void ShowCollectable(int index)
    {
        collectables[index].SetActive(true);
    }

    public void RotateRestore()
    {
        PlayerController player = GameObject.FindWithTag(Tags.Player).GetComponent<PlayerController>();
        player.SetSpecialFlare(flareRotate);
    }

    public void LoadNextLevel()
    {
        StartCoroutine(waitForEnding());
    }

    private IEnumerator waitForEnding()
    {
        // The ending cinematic moves the camera for 3 s and then fades to black.
        yield return new WaitForSeconds(endingTime);
        LevelCinematics.DeadRestart = false;
        Application.LoadLevel(nextLevel);
    }

    /// <summary>
    /// Lifts each body against gravity for gravityTime seconds, then lets it fall; null slots are
    /// skipped.
    /// </summary>
    public void GravityEffect(Rigidbody[] bodies)
    {
        foreach (Rigidbody body in bodies)
        {
            if (body != null)
            {
                body.useGravity = false;
                body.velocity = Physics.gravity.normalized * -liftSpeed;
            }
        }

        StartCoroutine(waitForFall(bodies));
    }

    private IEnumerator waitForFall(Rigidbody[] bodies)
    {
        yield return new WaitForSeconds(gravityTime);

        foreach (Rigidbody body in bodies)
        {
            if (body != null)
            {
                body.useGravity = true;
            }
        }
    }
}
