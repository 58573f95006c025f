/// <summary>
/// Enter and leave notifications for a room.
/// </summary>
public interface IRoom{

	void Enter();
	void Leave();
}
