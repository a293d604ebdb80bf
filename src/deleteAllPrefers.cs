/*
 * Erases every saved PlayerPrefs key as soon as this object starts.
 */
using UnityEngine;

public class deleteAllPrefers : MonoBehaviour {

	// Use this for initialization
	void Start () {
		PlayerPrefs.DeleteAll ();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
