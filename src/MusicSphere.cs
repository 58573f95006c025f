/*
 * Moves a sphere between its resting spot and a slot in the sequence puzzle when a flare hits it,
 * and plays its sound while the player stands in its trigger. A hit sets movingAnimation. The next
 * FixedUpdate then either claims a slot from Puzzle001 or gives its slot back, and starts an
 * animation chain stored in function: MoveUp, then MoveToTarget, then MoveDown. The chain ends by
 * flipping atDefault and enabling hits again, so active stays false for the whole trip. Puzzle001
 * can also send the sphere home through Relocate.
 */
using UnityEngine;

public class MusicSphere : MonoBehaviour
{
    public int songIndex;
    
    private bool atDefault = true;
    private bool active = true;
    private AudioSource sound;
    private Vector3 defaultLocation;
    private Vector3 target;
    private bool movingAnimation;
    /// <summary>
    /// Slot this sphere took in Puzzle001. It is read when the sphere leaves the puzzle.
    /// </summary>
    private int myIndex;

    private delegate void AnimationFunction();
    /// <summary>
    /// The current animation step, run once per fixed step. Null means the sphere is idle.
    /// </summary>
    private AnimationFunction function = null;

	// Use this for initialization
	void Start ()
    {
        sound = GetComponent<AudioSource>();
        defaultLocation = transform.position;
	}
	
	void FixedUpdate ()
    {
	    // atDefault is only flipped when MoveDown finishes, so it tells whether the coming trip
	    // goes into the puzzle or back home.
	    if (atDefault && movingAnimation)
        {
            movingAnimation = false;
            MoveToPuzzle();
        }
        else if (movingAnimation)
        {
            movingAnimation = false;
            MoveToDefault();
        }

        if (function != null)
        {
            function();
        }
	}

    private void MoveToDefault()
    {
        target = defaultLocation;
        GameObject controller = GameObject.FindWithTag("PuzzleController");
        Puzzle001 control = controller.GetComponent<Puzzle001>();
        // Puzzle001 calls Relocate on every sphere from myIndex onward, this one included, so
        // later spheres in the row fly home too.
        control.RemoveSphere(myIndex);
        function = new AnimationFunction(MoveUp);
    }

    private void MoveToPuzzle()
    {
        GameObject controller = GameObject.FindWithTag("PuzzleController");
        Puzzle001 control = controller.GetComponent<Puzzle001>();
        // The index has to be read before SetSphere, which advances it past the slot it hands out.
        myIndex = control.getCurrentIndex();
        target = control.SetSphere(gameObject);
        function = new AnimationFunction(MoveUp);
    }

    private void MoveUp()
    {
        Vector3 position = transform.position;
        // Lerp never quite reaches 1.0, so the switch happens at 0.95. With a 0.02 s step, each
        // call closes 4% of the remaining height.
        position.y = Mathf.Lerp(position.y, 1.0f, Time.fixedDeltaTime * 2.0f);
        transform.position = position;

        if (position.y > 0.95f)
        {
            function = new AnimationFunction(MoveToTarget);
        }
    }

    private void MoveDown()
    {
        Vector3 position = transform.position;
        position.y = Mathf.Lerp(position.y, -1.18f, Time.fixedDeltaTime * 2.0f);
        transform.position = position;

        // The threshold sits just above the -1.18 goal, because the lerp only approaches it.
        if (position.y < -1.17f)
        {
            function = null;
            atDefault = !atDefault;
            active = true;
        }
    }

    private void MoveToTarget()
    {
        transform.position = Vector3.Lerp(transform.position, target, Time.fixedDeltaTime * 4.0f);

        if (Vector3.Distance(transform.position, target) < 0.01)
        {
            function = new AnimationFunction(MoveDown);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            sound.Play();
        }
        else if (other.gameObject.tag == "Flare" && active)
        {
            FlareThrow flare = other.gameObject.GetComponent<FlareThrow>();

            if (flare.GetOnAir())
            {
                active = false;
                movingAnimation = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            sound.Stop();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Flare" && active)
        {
            active = false;
            movingAnimation = true;
        }
    }

    public void PlaySound()
    {
        sound.Play();
    }

    /// <summary>
    /// Unlike MoveToDefault, this does not notify Puzzle001, because Puzzle001 is the caller and
    /// clears the slot itself.
    /// </summary>
    public void Relocate()
    {
        active = false;
        target = defaultLocation;
        function = new AnimationFunction(MoveUp);
    }

    public void Deactivate()
    {
        active = false;
    }
}
