/*
 * Moves an object straight to a target at constant speed and hides it one second after it arrives;
 * SetInfo places it, shows it and starts the movement.
 */
using UnityEngine;
using System.Collections;

public class ReachTarget : MonoBehaviour {

	private Transform thisTransform;
	private Vector3 target;
	private float speed;

	public void SetInfo(Vector3 pos, Vector3 target_, float speed_)
	{
		if(thisTransform == null)
		{
			thisTransform = transform;
		}
		target = target_;
		// The speed is doubled here, so a speed_ of 3 moves 6 units per second.
		speed = speed_ * 2f;
		thisTransform.position = pos;

		gameObject.SetActive (true);

		StartCoroutine(Move());
	}

	private IEnumerator Move()
	{
		while (Vector3.Distance (thisTransform.position, target) > 0.01f) 
		{
			thisTransform.position = Vector3.MoveTowards (thisTransform.position, target, speed * Time.deltaTime);
			yield return null;
		}

		yield return new WaitForSeconds (1);
		gameObject.SetActive (false);
	}
}
