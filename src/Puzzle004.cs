/*
 * Lets a door be active only while all four buttons are active. Start caches each ButtonPush and
 * the DoorAccess. SetActive(true) checks all four buttons and passes the result to the door, and
 * SetActive(false) deactivates the door.
 */
using UnityEngine;

public class Puzzle004 : MonoBehaviour, IInteractive{

	public GameObject door;
	public GameObject button1;
	public GameObject button2;
	public GameObject button3;
	public GameObject button4;

	private ButtonPush but1;
	private ButtonPush but2;
	private ButtonPush but3;
	private ButtonPush but4;
	
	private DoorAccess doorScript;

	// Use this for initialization
	void Start () {

		but1 = button1.GetComponent<ButtonPush>();
		but2 = button2.GetComponent<ButtonPush>();
		but3 = button3.GetComponent<ButtonPush>();
		but4 = button4.GetComponent<ButtonPush>();

		doorScript = door.GetComponent<DoorAccess>();
	}

	public void CallbackAction(int actionType = -1){}
	/// <summary>
	/// Always true, whatever actionType is passed.
	/// </summary>
	public bool RemoveOnCall(int actionType = -1){return(true);}

	
	public void ButtonActivation(bool value, ButtonPush caller){
	}

	public void SetActive(bool value){
		// Until Start has cached the door script, calls are ignored.
		if(doorScript == null)return;

		if(value){
			// If any single button is inactive, the door receives false.
			bool activateDoor = but1.IsActive() && but2.IsActive() && but3.IsActive() && but4.IsActive();
			doorScript.SetActive(activateDoor);
		}else{
			doorScript.SetActive(false);
		}
	}
}
