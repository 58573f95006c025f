using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Handles a thrown flare: the ballistic launch, how it lands, its light, and how it pulls enemies
/// toward the player.
/// </summary>
public class FlareThrow : MonoBehaviour {
	public delegate Vector3 CalculateBallistic(float angle);

	public GameObject aura;
	public GameObject fire;
	public LayerMask flareLayers;
	public AudioClip explode;
	public bool isSpecial;

	public float normalRange = 10f;
	public float specialRange = 10f;
	public float collisionRadius = 3.5f;
	public float enemiesRadius = 5f;
	public LayerMask enemiesLayers;
	public CalculateBallistic ballistic;

	private Rigidbody body;
	private bool throwing;
	private Vector3 direction;
	private bool hasCollided;
	private bool onAir;
	private float currentEnemyRadius;
	private float flareOffset = 0.6f;
	private bool offsetOnY = true;
	private ISpecialFlare callback;

	void Awake () {
		// Ballistic is a delegate so other code can swap in one of the directional variants below.
		ballistic = BallisticVelocity;
	}
	
	void Start () {
		body = GetComponent<Rigidbody>();
		currentEnemyRadius = enemiesRadius;
	}

	void Update () {
		if(throwing && body){
			if(body.isKinematic){
				body.isKinematic = false;
			}

			// A fixed 30 degree launch angle is used. The velocity is applied once, on the first
			// Update after ThrowFlare is called.
			body.velocity = ballistic(30);
			throwing = false;
		}else if(!throwing){
			// Once the throw has been launched, enemies inside currentEnemyRadius are sent to the
			// player every frame. ThrowFlare sets that radius to 0, so a flare that has been
			// thrown pulls nothing from this check.
			Collider[] colliders = Physics.OverlapSphere(transform.position, currentEnemyRadius, enemiesLayers);

			if(colliders.Length > 0){
				foreach(Collider c in colliders){
					Enemy en = c.gameObject.GetComponent<Enemy>();
					GameObject goal = GameObject.FindWithTag(Tags.Player);
					en.SetGoalNoDelay(goal);
				}
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// This ignores ground contact unless the flare was thrown, since onAir is only set by
		// ThrowFlare.
		if(collision.gameObject.layer == LayerMask.NameToLayer("Ground") && onAir){
			hasCollided = true;
			Collider[] colliders = Physics.OverlapSphere(transform.position, collisionRadius, flareLayers);

			foreach(Collider c in colliders){
				if(c.gameObject == gameObject){
					// If the overlap finds this flare itself, the whole list is cleared, so the
					// landing is treated as if no other flares were hit.
					colliders = new Collider[0];
				}
			}

			fire.SetActive(true);

			AudioSource.PlayClipAtPoint(explode, transform.position, 0.3f);

			SphereCollider sc = GetComponent<SphereCollider>();
			sc.isTrigger = true;
			Light flareLight = GetComponent<Light>();

			Collider[] cEnemies = Physics.OverlapSphere(transform.position, enemiesRadius, enemiesLayers);
			if(cEnemies.Length > 0){
				GameObject goal = GameObject.FindWithTag(Tags.Player);
				foreach(Collider c in cEnemies){
					Enemy en = c.gameObject.GetComponent<Enemy>();
					en.SetGoal(goal);
				}
				if(callback!=null){
					callback.CallbackEnemyDestroy();
				}
				// A flare that lured enemies removes itself after 8 seconds.
				Destroy(gameObject, 8);
			}
			
			// When the flare lands near other flares, it turns dark and explodes, and each flare
			// it hit is destroyed after 0.1 seconds.
			if(colliders.Length > 0){
				flareLight.range = 0;
				aura.SetActive(false);
				Destroy(body);

				StartCoroutine(waitForExplosion());
				foreach(Collider c in colliders){
					
					if(c.gameObject == gameObject){
						Time.timeScale = 0;
					}
					Destroy(c.gameObject, 0.1f);
				}
				
				
			}else{
				if(isSpecial){
					flareLight.range = specialRange;
					gameObject.layer = LayerMask.NameToLayer("SpecialFlare");
				}else{
					flareLight.range = normalRange;
					gameObject.layer = LayerMask.NameToLayer("Flare");
				}
			
				Destroy(body);
				Vector3 pos = transform.position;

				// The offset moves the flare along whichever axis was chosen in SetOffset. For
				// example, with the default 0.6 on Y, a landing at y 0 moves the flare to y 0.6.
				if(offsetOnY){
					pos.y = transform.position.y + flareOffset;
				}else{
					pos.x = transform.position.x + flareOffset;
				}
				transform.position = pos;
				
				GetComponent<Light>().enabled = true;

				Destroy(aura);
				// The fire is removed after one second, and then this component is removed too,
				// while the lit flare object stays in the scene.
				StartCoroutine(waitForCleanup());
			}
			
		}else if(collision.gameObject.layer == LayerMask.NameToLayer("Puzzle") && onAir){
			fire.SetActive(true);

			AudioSource.PlayClipAtPoint(explode, transform.position, 0.3f);

			Light flareLight = GetComponent<Light>();
			flareLight.range = 0;
			aura.SetActive(false);
			Destroy(body);

			StartCoroutine(waitForExplosion());
		}
	}

	IEnumerator waitForExplosion(){
		yield return new WaitForSeconds(1);
		Destroy(gameObject);
	}

	IEnumerator waitForCleanup(){
		yield return new WaitForSeconds(1);
		Destroy(fire);
		Destroy(this);
	}

	/// <summary>
	/// A flare that has not hit ground within 3 seconds of the throw is destroyed, and the callback
	/// is told.
	/// </summary>
	IEnumerator waitForCollision(){
		yield return new WaitForSeconds(3);
		if(!hasCollided){
			if(callback!=null){
				callback.CallbackDestroy();
			}
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Returns the launch velocity needed to reach the target at the given elevation angle. Range
	/// formula: v = sqrt(d*g / sin 2a). For example, with d = 10, g = 9.81 and a = 30 degrees, v =
	/// sqrt(98.1/0.866), which is about 10.6.
	/// </summary>
	public Vector3 BallisticVelocity(float angle){
		Vector3 dir = direction - transform.position; // get target direction
		float height = dir.y; // get height difference
		dir.y = 0; // retain only the horizontal direction
		float dist = dir.magnitude ; // get horizontal distance
		float a = angle * Mathf.Deg2Rad; // Convert angle to radians
		
		dir.y = dist * Mathf.Tan(a); // set dir to the elevation angle
		// Height is dir.y, the target's height minus the start height, so a higher target adds
		// height/tan a to the distance.
		dist += height / Mathf.Tan(a); // correct for small height differences
		// Calculate the velocity magnitude
		float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
		return vel * dir.normalized;
	}

	/// <summary>
	/// The same formula with X used as the vertical axis, and the elevation pointing toward
	/// negative X.
	/// </summary>
	public Vector3 BallisticVelocityRight(float angle){
		Vector3 dir = direction - transform.position; // get target direction
		float height = -dir.x; // get height difference
		dir.x = 0; // retain only the horizontal direction
		float dist = dir.magnitude ; // get horizontal distance
		float a = angle * Mathf.Deg2Rad; // Convert angle to radians
		
		dir.x = -1 * (dist * Mathf.Tan(a)); // set dir to the elevation angle
		dist += height / Mathf.Tan(a); // correct for small height differences
		// Calculate the velocity magnitude
		float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
		return vel * dir.normalized;
	}
	public Vector3 BallisticVelocityLeft(float angle){
		Vector3 dir = direction - transform.position; // get target direction
		float height = dir.x; // get height difference
		dir.x = 0; // retain only the horizontal direction
		float dist = dir.magnitude ; // get horizontal distance
		float a = angle * Mathf.Deg2Rad; // Convert angle to radians
		
		dir.x = dist * Mathf.Tan(a); // set dir to the elevation angle
		dist += height / Mathf.Tan(a); // correct for small height differences
		// Calculate the velocity magnitude
		float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
		return vel * dir.normalized;
	}
	public Vector3 BallisticVelocityUp(float angle){
		Vector3 dir = direction - transform.position; // get target direction
		float height = -dir.y; // get height difference
		dir.y = 0; // retain only the horizontal direction
		float dist = dir.magnitude ; // get horizontal distance
		float a = angle * Mathf.Deg2Rad; // Convert angle to radians
		
		dir.y = -1 * (dist * Mathf.Tan(a)); // set dir to the elevation angle
		dist += height / Mathf.Tan(a); // correct for small height differences
		// Calculate the velocity magnitude
		float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
		return vel * dir.normalized;
	}
	/// <summary>
	/// Starts the throw. The actual launch velocity is applied on the next Update.
	/// </summary>
	public void ThrowFlare(Vector3 position){
		currentEnemyRadius = 0;
		direction = position;
		throwing = true;
		onAir = true;

		if(callback!=null){
			callback.CallbackThrow();
		}
		StartCoroutine(waitForCollision());
	}

	public bool GetOnAir(){
		return onAir;
	}

	public void SetOffset(float offset, bool onY = true){
		flareOffset = offset;
		offsetOnY = onY;
	}

	public void RegisterCallback(ISpecialFlare obj){
		callback = obj;
	}
}
