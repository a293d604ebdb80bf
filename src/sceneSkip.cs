/*
 * Jumps straight to the scene with build index 1 when skip is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class sceneSkip : MonoBehaviour {

	public void skip(){
		SceneManager.LoadScene(1);
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
