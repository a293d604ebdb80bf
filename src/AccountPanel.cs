/*
 * Sign-up screen. A player who already has a saved token and username goes straight to main;
 * everyone else picks an avatar, enters a name, accepts the terms and registers. The input
 * handlers write directly into LocalDB, and registration reads those values back, so the handlers
 * must run before CallRegister.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AccountPanel : MonoBehaviour {
	
	public InputField nickNameField;
	public Toggle[] AllAvatarsToggles;
	public Toggle terms;

	private void Start () 
	{
		if(!string.IsNullOrEmpty(LocalDB.Token) 
			&& !string.IsNullOrEmpty(LocalDB.Username))
		{
			ApplicationMethods.Instance.LoadThisLevel ("main");
		}
		else
		{
			// The saved avatar index must fall within the toggle array.
			AllAvatarsToggles [LocalDB.PlayerAvatar].isOn = true;
			try {
				SetAvatar ();
			} catch (Exception ex) {
				print (ex.Message);
			}
		}
	}

	private void SetAvatar()
	{
		print ("current avatar is :" + LocalDB.PlayerAvatar);
		for (int i = 0;  i <AllAvatarsToggles.Length ; i++) 
		{
			AllAvatarsToggles [i].isOn = false;
		}

		AllAvatarsToggles [LocalDB.PlayerAvatar].isOn = true;
	}

	/// <summary>
	/// Returns the first toggle that is on, or 0 when none is, so avatar 0 is the fallback.
	/// </summary>
	private int RetuActiveToggle()
	{
		for (int i = 0; i < AllAvatarsToggles.Length ; i++) 
		{
			if (AllAvatarsToggles[i].isOn) 
			{
				return i;
			}
		}
		return 0;	
	}
	public void CallRegister()
	{
		if (!terms.isOn) 
		{
			List<EnumCollection.GameText> arg = new List<EnumCollection.GameText> ();
			arg.Add (EnumCollection.GameText.accept_policy_error);
			MassagePanel.Instance.ShowTheseMassages (arg);
			return;
		}

		// An invalid name returns without any message, unlike the terms check.
		if (!RegularExp.ValidUsername (LocalDB.Username)) 
		{
			return;
		}

		LocalDB.PlayerAvatar = RetuActiveToggle ();
		StartCoroutine (EnterAccount ());	
	}

	private IEnumerator EnterAccount()
	{
		string result = string.Empty;
		yield return StartCoroutine (ServerCommunications.Instanse.CallRegister ((value) => 
		{
			result = value;
		},
		showLoading: true));
		
		// An empty reply leaves the player on this screen.
		if (!string.IsNullOrEmpty (result)) 
		{
			print (result);
			ApplicationMethods.Instance.LoadThisLevel ("main");
		}
	}

	public void SetUsername(InputField usernameField)
	{
		LocalDB.Username = usernameField.text;
	}

	public void SetShareToken(InputField shareTokenInput)
	{
		LocalDB.RecivedShareToken = shareTokenInput.text;
	}

	public void SetAvatarIndex(int index)
	{
		LocalDB.PlayerAvatar = index;
	}

}
