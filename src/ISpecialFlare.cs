/// <summary>
/// Activation and throw/destroy callbacks for a special flare.
/// </summary>
public interface ISpecialFlare{

	void Activate();
	void Deactivate();
	void CallbackThrow();
	void CallbackDestroy();
	void CallbackEnemyDestroy();
}
