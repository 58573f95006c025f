/*
 * Turns this maze piece 90 degrees about y each time an object tagged Flare hits it. While it
 * turns, the kill switch is on and shared particles and audio, found by tag in Start, play at the
 * piece. Update keeps calling Rotate until the piece reaches its target angles.
 */
using UnityEngine;

public class RotateMazePiece : MonoBehaviour
{
	private bool rotating;
	private float speed = 1.5f;
	private Vector3 targetRotation;
	private AudioSource audio;
    private KillPlayerSwitchable killSwitch;
	private GameObject killingParticles;
	private ParticleSystem particles;

	void Start () {
		GameObject sphere = GameObject.FindWithTag("SpecialFlare");
		audio = sphere.GetComponent<AudioSource>();
		killSwitch = GetComponent<KillPlayerSwitchable>();
		killingParticles = GameObject.FindWithTag("EffectSpecialFlare");
		particles = killingParticles.GetComponent<ParticleSystem>();
	}
    private void Update() {
        if(rotating){
			Rotate();
		}
    }
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "Flare"){
			// A hit while turning first sets the piece on its pending target, so it stays on the grid.
			if(rotating) transform.rotation = Quaternion.Euler(targetRotation);
			Vector3 rotation = transform.rotation.eulerAngles;
			rotation.y += 90;
			targetRotation = rotation;
            killSwitch.active = true;

			Vector3 position = transform.position;
			// The particles are placed at the piece's x and z at a fixed height of 3.17.
			position.y = 3.17f;
			killingParticles.transform.position = position;
			particles.Play();
			rotating = true;
			audio.Play();
		}
	}

	private void Rotate(){
		Quaternion rotation = transform.rotation;
		// The factor is deltaTime times 1.5, so each frame covers a share of the remaining angle,
		// and the turn slows as it nears the target.
		rotation.eulerAngles = Vector3.Lerp(transform.rotation.eulerAngles,
			targetRotation, Time.deltaTime * speed);

		// Once the angles are within 1 degree of the target, the piece snaps exactly onto it and
		// the kill switch, particles and audio stop.
		if(Vector3.Distance(rotation.eulerAngles, targetRotation) < 1){
			rotation.eulerAngles = targetRotation;
			rotating = false;
			killSwitch.active = false;
			particles.Stop();
			audio.Stop();
		}
		transform.rotation = rotation;
	}
	
}
