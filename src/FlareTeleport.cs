/*
 * Pairs flares into teleport links and moves whatever steps on a linked entrance over to its exit.
 * An exit flare that lands cleanly stores itself in the static LastFlareExit. The next entrance
 * flare to land claims that exit, links both ends through SetJoinFlare, draws a ground line
 * between them and clears the slot. While active, FixedUpdate moves each collider in detectLayers
 * found at the entrance to the exit. A landing near other flares instead destroys their partners
 * and picks which flare type the player gets next. Start must have run before landing, since
 * OnCollisionEnter uses fthrow, player and controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlareTeleport : MonoBehaviour, ISpecialFlare {
	public GameObject joinFlare;
	public bool isEntrance;
	public LayerMask detectLayers;

	public bool active;
	public GameObject effectObject;

	private Camera cam;
	private Rigidbody body;
	private PlayerController player;
	private FlareThrow fthrow;
	private ParticleSystem effect;
	private GameController controller;
	private LineRenderer lineRenderer;

	public static GameObject LastFlareExit;
	// Use this for initialization
	void Start () {
		if(isEntrance){
			lineRenderer = GetComponent<LineRenderer>();
		}
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		controller = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		cam = Camera.main;
		fthrow = GetComponent<FlareThrow>();
		if(fthrow != null){
			fthrow.RegisterCallback(this);
		}
		if(effectObject != null){
			effect = effectObject.GetComponent<ParticleSystem>();
		}
	}
	
	void FixedUpdate () {
		if(active && joinFlare != null){
			Vector3 floorPos = transform.position;
			// The 0.7 sphere is centred 0.31 below the flare, so it catches what stands on the
			// floor under it rather than what passes above.
			floorPos.y -= 0.31f;
			Collider[] collisions = Physics.OverlapSphere(floorPos, 0.7f, detectLayers);
			Vector3 jpos = joinFlare.transform.position;
			FlareTeleport joinFlareTeleport = joinFlare.GetComponent<FlareTeleport>();

			// The target is raised 0.5 above the exit flare so the moved object does not end up
			// sunk into the floor.
			jpos.y += 0.5f;
			foreach(Collider c in collisions){
				if(c.gameObject.tag == Tags.Player){
					// For the player the camera is moved here, and the player's own transform is
					// then moved with every other collider further down.
					cam.transform.position = jpos;
				}else if(c.gameObject.tag == Tags.Enemy){
					Enemy en = c.gameObject.GetComponent<Enemy>();
					en.DisableNavAgentFor(0.3f);
					if(en.killFlareOnContact){
						// The coroutine waits 0.2 s, then destroys the partner flare and this one.
						StartCoroutine(DestroyFlareByEnemy());
					}
				}
				c.transform.position = jpos;
				PlayEffect();
				joinFlareTeleport.PlayEffect();
			}
		}
	}

	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.layer == LayerMask.NameToLayer("Ground")){
			Collider[] colliders = Physics.OverlapSphere(transform.position, fthrow.collisionRadius, fthrow.flareLayers);

			if(colliders.Length == 0){
				transform.rotation = Quaternion.identity;
				//Checks if its an entrance or exit flare
				if(isEntrance){
					//Check if there is a previously created free exit flare
					joinFlare = LastFlareExit;
					// With no free exit waiting, the player is handed an exit flare again and this
					// unlinked entrance removes itself after 1 second.
					if(joinFlare == null){
						player.SetSpecialFlare(controller.flareTeleportExit);
						Destroy(gameObject, 1f);
					}else{
						FlareTeleport ft = joinFlare.GetComponent<FlareTeleport>();
						ft.SetJoinFlare(gameObject);
						active = true;
						LastFlareExit = null;

						Vector3 start = transform.position;
						Vector3 end = joinFlare.transform.position;

						start.y = 0.1f;
						end.y = 0.1f;


						lineRenderer.SetPosition(0, start);
						lineRenderer.SetPosition(1, end);
						// The line runs green at the entrance end and reddish at the exit end.
						lineRenderer.SetColors(Color.green, new Color(1, 0.19f, 0.19f));
						player.SetSpecialFlare(controller.flareTeleportExit);
					}
				}else{
					//Links new exit flare as possible future link
					LastFlareExit = gameObject;
					player.SetSpecialFlare(controller.flareTeleportEntrance);
				}
			}else{
				// Landing near other flares: by default the next flare is an exit when none is
				// waiting and an entrance otherwise.
				if(LastFlareExit == null){
					player.SetSpecialFlare(controller.flareTeleportExit);
				}else{
					player.SetSpecialFlare(controller.flareTeleportEntrance);
				}
				foreach(Collider c in colliders){
					if(LastFlareExit != null){
						// If the waiting exit is among the flares being cleared, the player is
						// switched back to throwing an exit.
						if(c.gameObject == LastFlareExit){
							player.SetSpecialFlare(controller.flareTeleportExit);
						}
					}

					FlareTeleport fl = c.gameObject.GetComponent<FlareTeleport>();
					// DestroyFlare removes the partner of the overlapped flare; FlareThrow's own
					// landing code destroys the overlapped flares themselves after 0.1 s.
					fl.DestroyFlare();
				}
			}
		}
	}

	public void SetJoinFlare(GameObject join){
		joinFlare = join;
	}

	public void PlayEffect(){
		Vector3 pos = transform.position;
		pos.y -= 0.3f;
		effectObject.transform.position = pos;
		effect.Play();
	}

	public void DestroyFlare(){
		if(joinFlare != null){
			Destroy(joinFlare);
		}
	}

	/// <summary>
	/// FlareThrow calls this when the flare lands with enemies in range, and the player then gets
	/// an exit flare.
	/// </summary>
	public void CallbackEnemyDestroy(){
		player.SetSpecialFlare(controller.flareTeleportExit);
	}

	public void Activate(){

	}

	public void Deactivate(){

	}
	public void CallbackThrow(){

	}

	public void CallbackDestroy(){
	}

	IEnumerator DestroyFlareByEnemy(){
		yield return new WaitForSeconds(0.2f);
		DestroyFlare();
		Destroy(gameObject);
	}
}
