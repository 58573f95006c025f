/*
 * Slows game time while its flare is in flight and switches on flare effects around the spot where
 * it lands. Start registers with FlareThrow, whose CallbackThrow sets timeScale to 0.2 and whose
 * CallbackDestroy, fired when no landing comes within 3 s, restores 1.
 */
using UnityEngine;

public class FlareTimeFreeze : MonoBehaviour, ISpecialFlare {
	public LayerMask layers;
	public GameObject sphere;
	public float radius = 13;

	// Use this for initialization
	void Start () {
		FlareThrow ft = GetComponent<FlareThrow>();
		ft.RegisterCallback(this);
	}
	
	void OnCollisionEnter (Collision collision) {
		// Any collision restores normal time and enables the sphere's collider, so
		// TimeFreezeSphere starts getting trigger events.
		Time.timeScale = 1;
		
		SphereCollider sc = sphere.GetComponent<SphereCollider>();
		sc.enabled = true;

		if(collision.gameObject.layer == LayerMask.NameToLayer("Ground")){
			// On ground, effects already inside radius 13 are activated here.
			Collider[] triggers = Physics.OverlapSphere(transform.position, radius, layers);
			foreach(Collider t in triggers){
				if(t.gameObject.tag == Tags.EffectSpecialFlare || t.gameObject.tag == Tags.Pushable){
					IFlareEffect flareEffect = t.gameObject.GetComponent<IFlareEffect>();
					if(flareEffect != null){
						flareEffect.ActivateEffect();
					}
				}
			}	
		}
		
	}

	public void Activate(){

	}

	public void Deactivate(){
		// Deactivate undoes this for the same radius, layers and tags.
		Collider[] triggers = Physics.OverlapSphere(transform.position, radius, layers);
		foreach(Collider t in triggers){
			if(t.gameObject.tag == Tags.EffectSpecialFlare || t.gameObject.tag == Tags.Pushable){
				IFlareEffect flareEffect = t.gameObject.GetComponent<IFlareEffect>();
				if(flareEffect != null){
					flareEffect.DeactivateEffect();
				}
			}
		}
	}

	public void CallbackThrow(){
		Time.timeScale = 0.2f;
	}

	public void CallbackDestroy(){
		Time.timeScale = 1;
	}

	public void CallbackEnemyDestroy(){

	}
}
