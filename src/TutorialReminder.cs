/*
 * Holds one callback and fires it when a collider enters this object's trigger, then clears it, so
 * each registration fires at most once.
 */
using UnityEngine;

public class TutorialReminder : MonoBehaviour {
	
	public delegate void Callback ();
	
	private Callback colliderCallBack;
	
	void OnTriggerEnter () {
		if (colliderCallBack != null) {
            colliderCallBack();
            colliderCallBack = null;
        }
	}
	
	public void RegisterCallBack(Callback func) {
        // Registering replaces any pending callback.
        colliderCallBack = func;
    }
}
