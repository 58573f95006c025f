/*
 * Runs a ray puzzle. Pressing the linked button fires an arc ray from arcRay toward target and
 * locks the button. If ArcReactorReflection is called within about 25 s, the puzzle plays its
 * sound, closes the button and enables the door. Otherwise the timer frees the button for another
 * try.
 */
using UnityEngine;

public class Puzzle003 : MonoBehaviour, IInteractive
{
    public GameObject arcRay;
    public Transform target;
    public GameObject door;

    private ButtonPush button;
    private ArcReactor_Launcher launcher;
    private float elapsedRay = 0.0f;
    private bool activated = false;

	// Use this for initialization
	void Start ()
    {
        launcher = arcRay.GetComponent<ArcReactor_Launcher>();
	}

    void FixedUpdate()
    {
        if (activated)
        {
            // The ray gets 25 s of fixed-step time before the button is freed again.
            if (elapsedRay > 25)
            {
                elapsedRay = 0.0f;
                activated = false;
                button.SetAvailable(true);
                button.ShowDeactive();
            }
            else
            {
                elapsedRay += Time.fixedDeltaTime;
            }
        }
    }

    private void Solved()
    {
        activated = false;
        button.Close();
        DoorAccess doorAccess = door.GetComponent<DoorAccess>();
        doorAccess.SetActive(true);
    }

    public void CallbackAction(int actionType = -1)
    { }

    public bool RemoveOnCall(int actionType = -1)
    {
        return true;
    }

    public void ButtonActivation(bool value, ButtonPush caller)
    {
        if (value)
        {
            // The button is only known after its first press, and Solved relies on that reference.
            button = caller;
            button.SetAvailable(false);
            elapsedRay = 0.0f;
            launcher.globalSpaceTransform = target.transform;
            arcRay.transform.LookAt(target.transform.position);
            launcher.LaunchRay();
            activated = true;
        }
        else
        {
            activated = false;
        }
    }

    public void SetActive(bool value)
    { }

    /// <summary>
    /// Any call counts as solved. The sound is started only if it is not already playing.
    /// </summary>
    public void ArcReactorReflection(ArcReactorHitInfo hit)
    {
        AudioSource sound = GetComponent<AudioSource>();

        if (!sound.isPlaying)
        {
            sound.Play();
        }

        Solved();
    }
}
