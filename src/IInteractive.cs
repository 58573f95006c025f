/// <summary>
/// Action callbacks and activation hooks that buttons and puzzles implement.
/// </summary>
public interface IInteractive{

	void CallbackAction(int actionType = -1);
	void SetActive(bool value);
	void ButtonActivation(bool value, ButtonPush caller);
	bool RemoveOnCall(int actionType = -1);
}
