/*
 * A trigger volume that switches flare effects on for tagged objects entering it and off again
 * when they leave. It only gets events once FlareTimeFreeze enables its collider on landing.
 */
using UnityEngine;

public class TimeFreezeSphere : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == Tags.EffectSpecialFlare || other.gameObject.tag == Tags.Pushable){
            IFlareEffect flareEffect = other.gameObject.GetComponent<IFlareEffect>();
            if(flareEffect != null){
                flareEffect.ActivateEffect();
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == Tags.EffectSpecialFlare || other.gameObject.tag == Tags.Pushable){
            IFlareEffect flareEffect = other.gameObject.GetComponent<IFlareEffect>();
            if(flareEffect != null){
                flareEffect.DeactivateEffect();
            }
        }
    }
}
