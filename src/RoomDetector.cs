/*
 * When the player enters the trigger, it tells each listed guard's IRoom that the room was entered
 * or left, according to isEnter, and switches each listed interactive on.
 */
using UnityEngine;

public class RoomDetector : MonoBehaviour 
{
	public GameObject[] guards;
	public GameObject[] interactives;
	public bool isEnter;

	void OnTriggerEnter(Collider other) 
	{
		if(other.gameObject.tag != "Player")
			return;
	
		foreach (GameObject g in guards)
		{
			IRoom iRoom = g.GetComponent<IRoom>();
			if (isEnter)
				iRoom.Enter();
			else
				iRoom.Leave();
		}
		
		foreach (GameObject g in interactives)
		{
			IInteractive iObject = g.GetComponent<IInteractive>();
			iObject.SetActive(true);
		}
	}
}
