/*
 * Shows a clue while the player stands in the trigger. A coroutine steps through eight colours,
 * each paired by index with a sound, one every 4 s, and then settles on white. Leaving the trigger
 * turns the light off and pushes the index past the end, so the pending step ends the chain.
 */
using UnityEngine;
using System.Collections;

public class PuzzleClue : MonoBehaviour
{
    public GameObject lightObject;
    public AudioClip[] sounds = new AudioClip[8];

    private Light light;
    private Color[] lightColors = new Color[8];
    private int colorIndex = 0;

	// Use this for initialization
	void Start ()
    {
        light = lightObject.GetComponent<Light>();
        light.enabled = false;

        // Each colour index is paired with the sound at the same index.
        lightColors[0] = new Color(255f / 255f, 111f / 255f, 0f / 255f, 1.0f);
        lightColors[1] = new Color(62f / 255f, 255f / 255f, 0f / 255f, 1.0f);
        lightColors[2] = new Color(0f / 255f, 234f / 255f, 255f / 255f, 1.0f);
        lightColors[3] = new Color(251f / 255f, 255f / 255f, 0f / 255f, 1.0f);
        lightColors[4] = new Color(255f / 255f, 0f / 255f, 0f / 255f, 1.0f);
        lightColors[5] = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1.0f);
        lightColors[6] = new Color(0f / 255f, 55f / 255f, 255f / 255f, 1.0f);
        lightColors[7] = new Color(251f / 255f, 0f / 255f, 255f / 255f, 1.0f);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Entering again stops any older chain and starts over from the first colour.
            StopAllCoroutines();
            colorIndex = 0;
            light.enabled = true;
            StartCoroutine(waitForLights());
        }
    }

    private IEnumerator waitForLights()
    {
        // Past index 7, which happens after the last colour or after leaving the trigger, the
        // chain sets white and stops.
        if (colorIndex > 7)
        {
            light.color = Color.white;
            yield break;
        }

        light.color = lightColors[colorIndex];
        AudioSource.PlayClipAtPoint(sounds[colorIndex], transform.position, 1.0f);
        ++colorIndex;
        yield return new WaitForSeconds(4);

        // Each step starts the next one as a new coroutine instead of looping.
        StartCoroutine(waitForLights());
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            colorIndex = 8;
            light.enabled = false;
        }
    }
}
