/*
 * Builds and refreshes the achievement list. The first enable clones one row per achievement under
 * the content parent. Later enables, and every OnAchivmentChanged event, call SetInfo on each row
 * again. The list is rebuilt whenever Initialized is false, which happens after OnDestroy or after
 * an event arrives while the object is inactive.
 */
using UnityEngine;

public class AchivmentPanel : MonoBehaviour {
	
	public Transform conterntParent;
	public GameObject achivmentButton;
	private AchivementButton[] allAchivmentButtons = new AchivementButton[0];
	public EnumCollection.achiments[] AllAchivmentsEnums;
	private bool Initialized;
		
	private void OnEnable () 
	{
		GameEventBroadCaster.OnAchivmentChanged += OnAchivChanged;

		if (!Initialized) 
		{
			// Rows are indexed both by this array and by ReturnAchivmentLength, so that count must
			// not exceed AllAchivmentsEnums.Length.
			allAchivmentButtons = new AchivementButton[AllAchivmentsEnums.Length];
			InitializeAchivmentist ();
		}
		else
		{
			UpdateAllAchivments ();
		}
	}

	private void OnDisable()
	{
		GameEventBroadCaster.OnAchivmentChanged -= OnAchivChanged;

	}

	private void OnDestroy()
	{
		GameEventBroadCaster.OnAchivmentChanged -= OnAchivChanged;
		Initialized = false;
	}

	private void OnAchivChanged (EnumCollection.achiments achivType)
	{
		if (!gameObject.activeSelf) {
			GameEventBroadCaster.OnAchivmentChanged -= OnAchivChanged;
			Initialized = false;
			return;
		}

		UpdateAllAchivments ();
	}

	private void InitializeAchivmentist ()
	{
		LocalDB.SetCurrentCoinPerSecound ();

		Initialized = true;
		
		for (int j = 0; j < conterntParent.childCount; j++) 
		{
			// Destroy takes effect at the end of the frame, so the old rows are removed after the
			// new ones are added.
			Destroy (conterntParent.GetChild(j).gameObject);
		}
		
		int achivmentLength = LocalDB.ReturnAchivmentLength ();
		
		for (int i = 0 ; i < achivmentLength ; i++) 
		{
			GameObject achiv = Instantiate (achivmentButton);
			achiv.name = "Achivement " + i.ToString ();
			Transform achv_GB_transform = achiv.transform;
			achv_GB_transform.SetParent (conterntParent);
			achv_GB_transform.position = conterntParent.position;
			// The scale is reset because SetParent keeps the world transform by default, which can
			// change the local scale.
			achv_GB_transform.transform.localScale = Vector3.one;
			AchivementButton ac_Bytton = achv_GB_transform.GetComponent <AchivementButton> ();
			allAchivmentButtons [i] = ac_Bytton;
			allAchivmentButtons[i].SetInfo (AllAchivmentsEnums [i]);
		}

		UpdateAllAchivments ();
	}
	
	private void UpdateAllAchivments ()
	{
		LocalDB.SetCurrentCoinPerSecound ();

		int achivsLength = LocalDB.ReturnAchivmentLength();
		for (int i = 0; i < achivsLength ; i++) 
		{
			allAchivmentButtons [i].SetInfo (AllAchivmentsEnums [i]);
		}
	}
}
