/*
 * Runs the music-sphere sequence puzzle. Spheres that flares knock into place fill slots 0 to 7 in
 * order. Each slot has its own position in locations. Removing a slot sends that sphere and every
 * later one home. Activation plays the placed spheres back one by one, 4 s apart, while a particle
 * effect glides to each in turn. Playback stops at the first sphere whose songIndex differs from
 * its slot. Only a full row of 8 correct spheres unlocks the door.
 */
using UnityEngine;
using System.Collections;

public class Puzzle001 : MonoBehaviour, IInteractive
{
    public GameObject playingParticles;
    public GameObject playingWrongParticles;
    public GameObject buttonObject;
    public Vector3[] locations;
    public GameObject door;
    public AudioClip wrong;

    private ButtonPush button;
    private GameObject[] spheres = new GameObject[8];
    private Vector3 targetPosition;
    /// <summary>
    /// The count of filled slots, which is also the next free slot.
    /// </summary>
    private int availableIndex = 0;
    private int playIndex = 0;
    private bool playingAnimation = false;

	// Use this for initialization
	void Start ()
    {
        button = buttonObject.GetComponent<ButtonPush>();
    }

    void FixedUpdate()
    {
        if (playingAnimation)
        {
            // The particles close a fixedDeltaTime share of the remaining gap on each step, so
            // they ease toward the sphere being played.
            playingParticles.transform.localPosition = Vector3.Lerp(playingParticles.transform.localPosition, targetPosition, Time.fixedDeltaTime);
        }
    }

    public int getCurrentIndex()
    {
        return availableIndex;
    }

    public Vector3 SetSphere(GameObject sphere)
    {
        spheres[availableIndex] = sphere;
        availableIndex++;
        // The slot has already been advanced, so the location for the slot just filled is at
        // availableIndex - 1.
        return locations[availableIndex - 1];
    }

    public void RemoveSphere(int index)
    {
        for (int i = index; i < availableIndex; ++i)
        {
            MusicSphere ms = spheres[i].GetComponent<MusicSphere>();
            ms.Relocate();
            spheres[i] = null;
        }

        // The row is cut back to the removed slot. For example, removing slot 2 of 5 relocates the
        // spheres in slots 2, 3 and 4 and leaves availableIndex at 2.
        availableIndex = index;
    }

    private IEnumerator waitForMusic()
    {
        GameObject sphere = spheres[playIndex];

        if (sphere != null)
        {
            MusicSphere music = sphere.GetComponent<MusicSphere>();

            // A sphere is correct only when its songIndex matches the slot it occupies.
            if (music.songIndex == playIndex)
            {
                music.PlaySound();
            }
            else
            {
                playingAnimation = false;
                playingParticles.SetActive(false);
                playingWrongParticles.transform.position = sphere.transform.position;
                playingWrongParticles.SetActive(true);
                button.SetAvailable(true);
                button.ShowDeactive();

                yield break;
            }
        }

        ++playIndex;
        yield return new WaitForSeconds(4);

        // Playback only continues to a next sphere while filled slots remain.
        if (playIndex < availableIndex)
        {            
            targetPosition = spheres[playIndex].transform.localPosition;
            StartCoroutine(waitForMusic());
        }
        else
        {
            button.SetAvailable(true);
            playingParticles.SetActive(false);
            playingAnimation = false;

            // A shorter row that was correct so far ends here without opening the door. For
            // example, 3 correct spheres stop at playIndex 3.
            if (playIndex == 8)
            {
                // A full row is no wrong answer: only the button's looks go back, without SetActive(false).
                button.ForceDeactivate();
                DoorAccess doorScript = door.GetComponent<DoorAccess>();
                doorScript.SetActive(true);
                button.Close();

                for (int i = 0; i < availableIndex; ++i)
                {
                    MusicSphere music = spheres[i].GetComponent<MusicSphere>();
                    music.Deactivate();
                }
            }
            else
                button.ShowDeactive();
        }
    }

    public void CallbackAction(int actionType = -1)
    { }

    public bool RemoveOnCall(int actionType = -1)
    {
        return true;
    }

    // PARA O BOTAO
    public void ButtonActivation(bool value, ButtonPush caller)
    { }

    public void SetActive(bool value)
    {        
        if (value && availableIndex > 0)
        {
            button.SetAvailable(false);
            playingWrongParticles.SetActive(false);
            // The effect restarts from a fixed local point each time, then glides to the first
            // sphere.
            playingParticles.transform.localPosition = new Vector3(0.12f, 0f, 7.78f);
            targetPosition = spheres[0].transform.localPosition;
            playingParticles.SetActive(true);
            playingAnimation = true;
            playIndex = 0;

            StartCoroutine(waitForMusic());
        }
        else if (button != null)
        {
            // Turning the puzzle off, or turning it on with no spheres placed, plays the wrong
            // sound, then resets the button after 0.5 s.
            StartCoroutine(wrongAndDeactivate());
        }
    }

    private IEnumerator wrongAndDeactivate()
    {
        AudioSource.PlayClipAtPoint(wrong, transform.position, 1.0f);
        yield return new WaitForSeconds(0.5f);
        button.SetAvailable(true);
        button.ForceDeactivate();
    }
}
