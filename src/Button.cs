/*
 * When this object is clicked, spawns effectToPlay at the fixed world position effectPos after a
 * 0.4 second delay.
 */
using UnityEngine;
using System.Collections;

public class Button : MonoBehaviour {
	public Transform effectToPlay;
	public Vector3 effectPos;

	void OnMouseDown()
	{
		StartCoroutine(PlayEffect());
	}

	IEnumerator PlayEffect()
	{

		yield return new WaitForSeconds(0.4f);
		Transform effect = Instantiate(effectToPlay, effectPos, Quaternion.identity) as Transform;

	}


}
