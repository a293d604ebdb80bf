/*
 * One row of the achievement list. SetInfo reads the achievement's current level, target, reward
 * and claimed state from LocalDB. It then shows a maxed row, a claim button or a locked button,
 * along with a progress bar and one toggle per completed level. ClameAward pays the stored reward
 * and marks that level claimed, but it does not redraw the row itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AchivementButton : ParentMono {	
	public Image MedalImage;
	public LocalText achivementNickName;
	public LocalText achivmentTarget;
	public LocalText sliderProcessText;
	public LocalText awardText;
	public LocalText awardInLockText;
	public Slider slider;
	public GameObject awardButton;
	public GameObject lockButton;
	public Sprite[] Medals = new Sprite[3];
	public Toggle[] Toggles = new Toggle[3];
	public EnumCollection.achiments achivmentType;
	private int achivmentCurrentLevel;
	private int currentValue;
	private int target;
	private bool awardClamed;
	private int achimentMaxLevel;
	private double achivmentAward;

	public void SetInfo(EnumCollection.achiments achivment)
	{
		achivmentType = achivment;
		LocalDB.IsAllStateClamedForThisAchive (achivmentType);
		achivmentCurrentLevel =  LocalDB.ReturnAchivmentLevel (achivment);
		target =  LocalDB.ReturnAchivmentTargetInConfig(achivmentType , achivmentCurrentLevel);
		awardClamed = LocalDB.RetuenAchivClamedState (achivmentType, achivmentCurrentLevel);
		achimentMaxLevel = LocalDB.ReturnThisAchivmentLength (achivment);
		achivmentAward = LocalDB.ReturnAchivmentAward (achivmentType , achivmentCurrentLevel);
		// The current level indexes Medals, so it must stay below Medals.Length.
		MedalImage.sprite = Medals [achivmentCurrentLevel];
		currentValue = LocalDB.GetCurrentValue (achivmentType);
		// Progress past an unclaimed target is shown capped: 150 against a target of 100 reads
		// 100/100.
		if (!awardClamed && currentValue >= target) 
		{
			currentValue = target;
		}	

		achivementNickName.SetText_Achivments (achivmentType);
		achivmentTarget.SetDirectText (EnumCollection.GameText.None, target.ToString());

		if (LocalDB.IsAllStateClamedForThisAchive (achivmentType)) 
		{
			slider.value = 1f;
			sliderProcessText.SetText (EnumCollection.GameText.Maximum);
			awardButton.SetActive (false);
			lockButton.SetActive (false);
			SetAllTogglesState (true);
		}
		else
		{
			if (currentValue >= target) 
			{
				awardText.SetDirectText (EnumCollection.GameText.None, DoubleToSimple (achivmentAward));
				awardButton.SetActive (true);
				lockButton.SetActive (false);
			} 
			else 
			{
				awardButton.SetActive (false);
				lockButton.SetActive (true);
			}

			// The bar shows the filled fraction, so 40 of 100 gives 0.4.
			slider.value = (float)currentValue / (float)target;
			sliderProcessText.SetDirectText (EnumCollection.GameText.None, currentValue+"/"+target);

			// Levels below the current one are ticked; the current and later levels stay unticked,
			// whether claimed or not.
			for (int i = 0;  i < Toggles.Length ; i++) {
				if (i < achivmentCurrentLevel) {
					Toggles [i].isOn = true;
				} else if (i == achivmentCurrentLevel && !awardClamed) {
					Toggles [i].isOn = false;
				} else {
					Toggles [i].isOn = false;
				}
			}
		}
	}

	private void SetAllTogglesState (bool enable)
	{
		for (int i = 0; i < Toggles.Length; i++) {
			Toggles [i].isOn = enable;
		}
	}

	public void ClameAward()
	{
		try {
			LocalDB.AddToPlayerTotalCoin(achivmentAward);
			// The flag 1 records that the current level's reward was taken; any error is only
			// printed.
			LocalDB.SetAchivClamedState(achivmentType, achivmentCurrentLevel, 1);
		} catch (Exception ex) {
			print (ex.Message);
		}
	}
}
