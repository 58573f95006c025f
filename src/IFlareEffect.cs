/// <summary>
/// Lets callers switch an effect on and off.
/// </summary>
public interface IFlareEffect {

	void ActivateEffect();
	void DeactivateEffect();
}
