/*
 * Deactivates any collider leaving this trigger and moves it back to the Note object's position.
 */
using UnityEngine;

public class NoteTarget : MonoBehaviour {
	private GameObject note;
	
	void  Awake () {
		note = GameObject.Find ("Note");
	}
	
	void  OnTriggerExit (Collider other) {
		other.gameObject.SetActive (false);
		other.transform.position = note.transform.position;
	}
}
