/*
 * Resets the player's game through the server and pauses time while the requests run. Once the
 * server confirms the reset, the local game data is reset and uploaded. If that upload also
 * succeeds, the tutorial keys are cleared and main is reloaded; if it fails, the earlier local
 * data is restored.
 */
using UnityEngine;
using System.Collections;

public class ResetGamePanel : MonoBehaviour {
	
	public void ResetGame()
	{
		StartCoroutine ( CallResetGame ());
	}

	public IEnumerator CallResetGame()
	{
		Time.timeScale = 0.0f;

		bool resetGameResult = false;
		yield return StartCoroutine (ServerCommunications.Instanse.ResetGame ((value) => 
		{
			resetGameResult = value;
		},
		showLoading: true));


		if (resetGameResult) 
		{
			// The current state is saved here so it can be put back if the upload below fails.
			string preGameInfo = LocalDB.PlayerGameInfo;

			GameInit.Instance.PlayerResetItsGame ();


			bool setplayerGameInfoResult = false;
			yield return StartCoroutine (ServerCommunications.Instanse.SetPlayerGameInfo ((value) => 
			{
				setplayerGameInfoResult = value;
			},
			showLoading: true));
			
			// Time resumes once both requests have answered (or below, when the reset fails).
			Time.timeScale = 1.0f;
			if (setplayerGameInfoResult)
			{
				print ("game reset successfull and set score i done after that");

				// Removes HelpStep-1 through HelpStep10 and skipTutorial before loading main.
				PlayerPrefs.DeleteKey ("HelpStep-1");
				PlayerPrefs.DeleteKey ("HelpStep0");
				PlayerPrefs.DeleteKey ("HelpStep1");
				PlayerPrefs.DeleteKey ("HelpStep2");
				PlayerPrefs.DeleteKey ("HelpStep3");
				PlayerPrefs.DeleteKey ("HelpStep4");
				PlayerPrefs.DeleteKey ("HelpStep5");
				PlayerPrefs.DeleteKey ("HelpStep6");
				PlayerPrefs.DeleteKey ("HelpStep7");
				PlayerPrefs.DeleteKey ("HelpStep8");
				PlayerPrefs.DeleteKey ("HelpStep9");
				PlayerPrefs.DeleteKey ("HelpStep10");
				PlayerPrefs.DeleteKey ("skipTutorial");

				ApplicationMethods.Instance.LoadThisLevel ("main");
			}
			else
			{
				print ("failed reset game info");

				LocalDB.PlayerGameInfo = preGameInfo;
				LocalDB.CatchPlayerGameInfo (LocalDB.PlayerGameInfo);
			}
		} 
		else 
		{
			Time.timeScale = 1.0f;
			print ("failed reset game info");
		}
	}
}
