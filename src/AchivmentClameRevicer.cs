/*
 * Shows a pulsing sign while any listed achievement is claimable, rechecking on start and on every
 * achievement-change event. One self-restarting coroutine shrinks the object to 0.85 scale and
 * grows it back, while Scalling stops duplicate starts.
 */
using UnityEngine;
using System.Collections;

public class AchivmentClameRevicer : MonoBehaviour {

	public EnumCollection.achiments[] AllAchivmentsEnums;

	public GameObject WonderSignImage;
	private Transform thisTransform;
	private bool Scalling;
	// Use this for initialization
	void Awake () {
		thisTransform = transform;
	}
	void Start () {
		GameEventBroadCaster.OnAchivmentChanged += OnAchivChanged;
		CheckForExplationMark();
	}
	
	void OnDestroy () {
		// Unsubscribing keeps the static event from calling this destroyed object.
		GameEventBroadCaster.OnAchivmentChanged -= OnAchivChanged;
	}

	void OnAchivChanged(EnumCollection.achiments achivmentType)
	{
		CheckForExplationMark();
	}

	void CheckForExplationMark()
	{
		// restricting this to level 6
		if (int.Parse(LocalDB.playerLevel) < 6)
			return;

		bool doRun = LocalDB.AnyAchivmentReachTargetAndNotClamed(AllAchivmentsEnums);
		if (doRun)
		{
			// Only the first detection starts the pulse and sound.
			if (!Scalling)
			{
				Scalling = true;
				WonderSignImage.SetActive(true);
				StartCoroutine(ScaleMe());
				AudioPlayer.Instance.PlayThisSoundEffect(4,1);
			}
		}
		else
		{
			//stop effect, set scale to 1
			thisTransform.localScale =Vector3.one;
			Scalling = false;
			StopAllCoroutines();
			WonderSignImage.SetActive(false);

		}

	}
	IEnumerator ScaleMe()
	{
		thisTransform.localScale = Vector3.one;


		while (thisTransform.localScale.x > 0.85f)
		{
			Vector3 scale = thisTransform.localScale;
			// Shrinks about 30% per second, so from 1 it reaches 0.85 in roughly 0.54 seconds.
			scale -= scale * Time.deltaTime * 0.3f;
			thisTransform.localScale = scale;
			yield return null;
		}

		while (thisTransform.localScale.x < 1)
		{
			Vector3 scale = thisTransform.localScale;
			scale += scale * Time.deltaTime * 0.3f;
			thisTransform.localScale = scale;
			yield return null;
		}

		thisTransform.localScale = Vector3.one;
		// Loops while Scalling is true.
		if (Scalling)
			StartCoroutine(ScaleMe());
    }
}
