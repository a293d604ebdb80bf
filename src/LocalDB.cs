/*
 * Keeps the game's persistent state in PlayerPrefs and exposes it through static properties and
 * helpers, with every stored value passed through AES.Encrypt on write and AES.Decrypt on read.
 * Two JSON documents carry most of the data: the server config, which CachGameConfig splits into
 * configJson and the shop, achievement and per-level arrays, and the player's game info, which is
 * held parsed in playergameInfoJson. Methods edit playergameInfoJson in place and then assign its
 * text to PlayerGameInfo. That setter saves the text and re-parses it through CatchPlayerGameInfo,
 * which also recomputes playerLevel. The config has to be cached before player info is parsed,
 * because level, price and coin calculations index the config arrays. After most changes the code
 * raises GameEventBroadCaster events so the UI and achievements refresh.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class LocalDB : ParentMono
{
	/// <summary>
	/// Parsed player state that nearly every method reads and edits. Each assignment to
	/// PlayerGameInfo replaces it with a fresh parse, so a sub-node taken before a save is detached
	/// from it afterwards.
	/// </summary>
	public static JSONNode playergameInfoJson = null;
    public static JSONNode configJson = null;

	public static JSONNode elemanShopJson = null;
	public static JSONNode achivmentConfigJson = null;

	/// <summary>
	/// Merge count needed to finish each level, indexed by level. It is filled by CachGameConfig
	/// and stays empty until then.
	/// </summary>
	public static int[] confige_LevelMergeCount = new int[ 0 ] ;
	/// <summary>
	/// Coins per second produced by one element, indexed by element level. SetCurrentCoinPerSecound
	/// sums these over the grid.
	/// </summary>
	public static double[] config_elemansCoin = new double[ 0 ];
	
	/// <summary>
	/// Multiplier applied once for each earlier purchase in ReturnElemansPrices_InShop. A value of
	/// 1.1 makes every repeat buy ten percent dearer than the one before.
	/// </summary>
	public static float shopIncreasePercent = 0;

	public static string UrlBody
	{
		
		get
		{
			string Url = "https://game-server.example/api";
			// A stored value overrides the built-in default. IsNullOrEmpty covers both a failed
			// read, which gives null, and an empty stored value.
			return string.IsNullOrEmpty( GetPrefabsValue( "UrlBody" ) ) ? Url : GetPrefabsValue( "UrlBody" ) ;
		}

		set
		{
			SetPlayerPrefabs("UrlBody", value) ;
		}
	}


	public static string registerTime
	{

		get
		{
			// Only null selects the default here, so an empty stored value is returned as an empty
			// string.
			if( GetPrefabsValue( "registerTime") == null )
			{
				return "2018/08/20" ;
			}
			return GetPrefabsValue( "registerTime") ;
		}

		set
		{
			SetPlayerPrefabs("registerTime", value) ;	
		}

	}

	
	public static string forceResetChecker
	{

		get
		{
			return GetPrefabsValue( "forceReset") ;
		}

		set
		{
			SetPlayerPrefabs("forceReset", value) ;	
		}

	}

	public static string FirebaseToken
	{

		get
		{
			return GetPrefabsValue( "FirebaseToken") ;
		}

		set
		{
			SetPlayerPrefabs("FirebaseToken", value) ;	
		}

	}


	public static string MyShareToken
	{

		get
		{
			return GetPrefabsValue( "MyShareToken") ;
		}

		set
		{
			SetPlayerPrefabs("MyShareToken", value) ;	
		}

	}


	public static string RandomBoxOrGiftBox
	{

		get
		{
			return GetPrefabsValue( "RandomBoxOrGiftBox") ;
		}

		set
		{
			SetPlayerPrefabs("RandomBoxOrGiftBox", value) ;	
		}

	}


	public static string RecivedShareToken
	{

		get
		{
			return GetPrefabsValue( "RecivedShareToken") ;
		}

		set
		{
			SetPlayerPrefabs("RecivedShareToken", value) ;	
		}

	}


	public static string os
	{

		get
		{
			// The value is fixed, and the setter below discards whatever is assigned.
			return "Android" ;
		}

		set
		{
		}

	}


	
	public static int ForceUpdate
	{

		get
		{
			// Like the other int properties, the stored string goes through int.Parse. Reading
			// before the key has been written, when the value is null or empty, therefore throws
			// rather than giving 0.
			return int.Parse( GetPrefabsValue("ForceUpdate") );
		}

		set
		{
			SetPlayerPrefabs("ForceUpdate", value.ToString()) ;	
		}

	}
	

	
	public static int SoundFX
	{

		get
		{
			return int.Parse( GetPrefabsValue("SoundFX") );
		}

		set
		{
			SetPlayerPrefabs("SoundFX", value.ToString()) ;	
		}

	}
	

	
	public static int MusicFX
	{

		get
		{
			return int.Parse( GetPrefabsValue("MusicFX") );
		}

		set
		{
			SetPlayerPrefabs("MusicFX", value.ToString()) ;	
		}

	}



	
	public static string myGroupName
	{

		get
		{
			Debug.Log( GetPrefabsValue("myGroupName") );
			return GetPrefabsValue("myGroupName") ;
		}

		set
		{
			SetPlayerPrefabs("myGroupName", value) ;	
			
		}

	}
	

	public static string myGroupId
	{

		get
		{
			return GetPrefabsValue("myGroupId");
		}

		set
		{
			
			SetPlayerPrefabs("myGroupId", value) ;	
		}

	}



	public static int myGroupIconIndex
	{

		get
		{
			return int.Parse( GetPrefabsValue("myGroupIconIndex") );
		}

		set
		{
			SetPlayerPrefabs("myGroupIconIndex", value.ToString()) ;	
		}

	}


	public static string LastShowsAdOnOpenShop
	{

		get
		{
			return GetPrefabsValue("LastShowsAdOnOpenShop") ;
		}

		set
		{
			SetPlayerPrefabs("LastShowsAdOnOpenShop", value) ;	
			
		}

	}


	public static int LocalNotifyState
	{

		get
		{
			return int.Parse( GetPrefabsValue("LocalNotifyState") );
		}

		set
		{
			SetPlayerPrefabs("LocalNotifyState", value.ToString()) ;	
		}

	}


	public static string ProjectID
	{

		get
		{
			return GetPrefabsValue("ProjectID") ;
		}

		set
		{
			SetPlayerPrefabs("ProjectID", value) ;	
			
		}

	}

	public static string BuildName
	{

		get
		{
			// Uses the same fallback rule as UrlBody: a null or empty stored value yields the
			// built-in build name.
			return string.IsNullOrEmpty( GetPrefabsValue( "BuildName" ) ) ? "17" : GetPrefabsValue( "BuildName" ) ;
		}

		set
		{
			SetPlayerPrefabs("BuildName", value) ;
		}

	}
	

	public static float AppVersion
	{

		get
		{
			// Application.version must be a single decimal number such as 1.5, or float.Parse
			// throws. The setter does nothing.
			return float.Parse( Application.version );
		}

		set
		{
		}

	}
	

	public static int ApplicationGoesToBG
	{

		get
		{
			return int.Parse( GetPrefabsValue("ApplicationGoesToBG") );
		}

		set
		{
			SetPlayerPrefabs("ApplicationGoesToBG", value.ToString()) ;	
		}
	}


	public static string playerProfileInfo
	{

		get
		{				
			return GetPrefabsValue("playerProfileInfo") ;
		}

		set
		{
			SetPlayerPrefabs("playerProfileInfo", value) ;	
		}

	}


	public static string NewAppVersioURL
	{

		get
		{
			return GetPrefabsValue("NewAppVersioURL") ;
		}

		set
		{
			SetPlayerPrefabs("NewAppVersioURL", value) ;	
		}

	}
	

	public static string NewVersionDescription
	{

		get
		{
			return GetPrefabsValue("NewVersionDescription") ;
		}

		set
		{
			SetPlayerPrefabs("NewVersionDescription", value) ;	
		}

	}




	public static string MainURL
	{

		get
		{
			return GetPrefabsValue("MainURL") ;
		}

		set
		{
			SetPlayerPrefabs("MainURL", value) ;	
		}

	}


	public static string GameLanguage
	{

		get
		{
			return GetPrefabsValue("GameLanguage") ;
		}

		set
		{
			SetPlayerPrefabs("GameLanguage", value) ;	
			// Localization is refreshed only after the new language has been stored.
			Localization.Instance.SetLanguageDB() ;
			
		}

	}


	public static string Token
	{

		get
		{
			return GetPrefabsValue("Token") ;
		}

		set
		{
			SetPlayerPrefabs("Token", value) ;	
		}

	}



	
	public static string ShaireToken
	{

		get
		{
			return GetPrefabsValue("ShaireToken") ;
		}

		set
		{
			SetPlayerPrefabs("ShaireToken", value) ;	
		}

	}


	public static string Username
	{

		get
		{
			return GetPrefabsValue("Username") ;
		}

		set
		{
			SetPlayerPrefabs("Username", value) ;	
		}

	}
	


	public static string Email
	{

		get
		{
			return GetPrefabsValue("Email") ;
		}

		set
		{
			SetPlayerPrefabs("Email", value) ;	
		}

	}
	


	public static string Phone
	{

		get
		{
			return GetPrefabsValue("Phone") ;
		}

		set
		{
			SetPlayerPrefabs("Phone", value) ;	
		}

	}
	


	public static int PlayerAvatar
	{

		get
		{
			return int.Parse( GetPrefabsValue("PlayerAvatar") ) ;
		}

		set
		{
			SetPlayerPrefabs("PlayerAvatar", value.ToString()) ;	
		}

	}


	public static string ManagerMassage
	{

		get
		{
			return GetPrefabsValue("ManagerMassage") ;
		}

		set
		{
			SetPlayerPrefabs("ManagerMassage", value) ;	
		}

	}

	public static string ManagerMassageTitle
	{

		get
		{
			return GetPrefabsValue("ManagerMassageTitle") ;
		}

		set
		{
			SetPlayerPrefabs("ManagerMassageTitle", value) ;	
		}

	}
	


	public static string LastPauseTime
	{

		get
		{
			return GetPrefabsValue("LastPauseTime") ;
		}

		set
		{
			SetPlayerPrefabs("LastPauseTime", value) ;	
		}

	}
	
	public static string ManagerMassageID
	{

		get
		{
			return GetPrefabsValue("ManagerMassageID") ;
		}

		set
		{
			SetPlayerPrefabs("ManagerMassageID", value) ;	
		}

	}


	/// <summary>
	/// Taps counted toward the next free box, kept as a string and parsed by ReturnTapCount.
	/// </summary>
	public static string TapCount
	{
		get
		{
			return GetPrefabsValue("TapCount") ;
		}

		set
		{
			
			SetPlayerPrefabs("TapCount", value) ;	
		}

	}


	public static string LastBgCoinGivenToPlayer
	{
		get
		{
			return GetPrefabsValue("LastBgCoinGivenToPlayer") ;
		}

		set
		{
			
			SetPlayerPrefabs("LastBgCoinGivenToPlayer", value) ;	
		}

	}



	/// <summary>
	/// Counts a tap toward spawning a normal box. A tap is counted only when the grid has a free
	/// tile; with a full grid only the slider is refreshed.
	/// </summary>
	public static void AddTapCount( bool manual )
	{
		
		TileClass freeTile = GrideManager.Instance.ReturnFreeTile();
		if( freeTile == null )
		{
			GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.tapSlider );
			return ;
		}


		// Example: a stored 10 becomes 11, passes the check below, spawns a box and resets to 0. A
		// box therefore appears on every eleventh counted tap.
		TapCount = ( ReturnTapCount() + 1  ).ToString() ;	
		
		if( ReturnTapCount() > 10 )
		{
			// The first box earned this way completes the tap-count guide step, if the player is
			// on it.
			if( LocalDB.ReturnGuidIndex() == (int)EnumCollection.GuidIndex.TapCountGuid )
				GuidClass.GuidAction( (int)EnumCollection.GuidIndex.TapCountGuidFinish );	

			TapCount = "0" ; 
			Debug.Log( "=====>>>> Spawn_normal_Box" );
			BoxSpawner.Instance.Spawn_normal_Box( freeTile , true ) ;
		}

		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.tapSlider );
		// Only manual taps feed the total tap-count achievement; the box counter above advances
		// either way.
		if( manual )
		{
			AddToTotalTapCount();
		}
	}

	public static int ReturnTapCount()
	{
		// Throws if TapCount has never been set, because int.Parse then receives null or an empty
		// string.
		return int.Parse( TapCount ); 
	}




	public static string playerLevel
	{
		get
		{
			return GetPrefabsValue("playerLevel") ;
		}

		set
		{
			SetPlayerPrefabs("playerLevel", value) ;	
		}

	}


	public static string PlayerGameInfo
	{

		get
		{
			return GetPrefabsValue("PlayerGameInfo") ;
		}

		set
		{
			SetPlayerPrefabs("PlayerGameInfo", value) ;	
			// Re-parsing here keeps playergameInfoJson and playerLevel in step with the text just
			// saved.
			CatchPlayerGameInfo( value );
		}

	}


	
	public static string InAppList
	{
		get
		{
			return GetPrefabsValue("InAppList") ;
		}

		set
		{
			SetPlayerPrefabs("InAppList", value) ;	
			
		}

	}




	/// <summary>
	/// Builds the list of store items the player may see. Each product group is first checked with
	/// IsPlayerAllowedToBuyThisProduct. A group flagged allItemsCanPurchaseAlways contributes every
	/// item; any other group offers only the single item at the player's current purchase level.
	/// </summary>
	public static JSONArray ReturnInAppList()
	{
		JSONArray array = new JSONArray() ;
		JSONNode inAppJson = JSON.Parse( InAppList);
		JSONObject item = new JSONObject  ();
		for (int i = 0; i < inAppJson.Count; i++ ) 
		{

			// The player's stored purchase level for this type is used directly as an index into
			// the group's list. Because purchases store the bought level plus one, it points at
			// the next tier.
			int level = RetuenInAppLevelForThisItem( inAppJson[ i ]["type"].Value ) ;
	
			if( IsPlayerAllowedToBuyThisProduct( inAppJson[ i ]["type"].Value , 
			level , 
			inAppJson[ i ]["list"][ level ]["value"].AsInt ) )
			{
				
				if( inAppJson[ i ]["allItemsCanPurchaseAlways"].AsInt == 0 )
				{					
					item = new JSONObject();
					// Once the stored level exceeds the highest level field in the group, nothing
					// from that group is offered.
					if( level <= ReturnMaxLevelOfThisProduct( inAppJson[ i ]["type"].Value ) )
					{
						item["type"] = inAppJson[ i ]["type"].Value ;
						item["product"] = inAppJson[ i ]["list"][ level ] ;
						array.Add( item ) ;
					}
				}
				else
				{
					for (int j = 0; j < inAppJson[ i ]["list"].Count; j++ ) 
					{
						item = new JSONObject();
						item["type"] = inAppJson[ i ]["type"].Value ;
						item["product"] = inAppJson[ i ]["list"][ j ] ;
						array.Add( item ) ;
					}
				}
			}
		}



		return array;
	}


	/// <summary>
	/// Decides by product type: removeAds and coinPack are always allowed, and any type not handled
	/// below returns false.
	/// </summary>
	public static bool IsPlayerAllowedToBuyThisProduct( string type , int level , int value)
	{
		
		
		// remove ads always allow

		bool state = false ; 

		if( type == EnumCollection.inAppType.removeAds.ToString() )
		{
			state = true ;
		}


		else if( type == EnumCollection.inAppType.increaseRandomBox.ToString() )
		{

			// Random-box upgrades need both a high enough discovered element level and a high
			// enough player level, compared against the two MaxLevel enum values.
			if( MaxDiscoveredElemanLevel() >= (int)EnumCollection.MaxLevel.randomPackMaxLevel && int.Parse( LocalDB.playerLevel ) >= (int)EnumCollection.MaxLevel.randomPackMinLevel )
			{
				state = true ;
			}
			else
			{
				state = false ;
			}
		}


		else if ( type == EnumCollection.inAppType.elemanBaseLevelUp.ToString() )
		{
			// A base-element upgrade is allowed when its value stays a fixed offset below the
			// highest discovered element, or when it equals the minimum base value. Example: with
			// max discovered 8 and an offset of 3, values up to 5 pass.
			if( value <= ( MaxDiscoveredElemanLevel() - (int)EnumCollection.MaxElemanLevelMinusValue.BaseEleman ) || value == (int) EnumCollection.MinimumValue.BaseEleman )
			{
				state = true ;
			}
			else
			{
				state = false ;
			}
		}
		else if ( type == EnumCollection.inAppType.coinPack.ToString() )
		{
			state = true ;
		}

		return state;
	}


	/// <summary>
	/// Returns the highest level field among the items of every group of this type. The result is 0
	/// when no group matches, and a parse failure is logged and returns whatever maximum had been
	/// found so far.
	/// </summary>
	public static int ReturnMaxLevelOfThisProduct( string type )
	{
		int maxLevel = 0 ;
		try
		{
			JSONNode inAppJson = JSON.Parse( InAppList );
			for (int i = 0; i < inAppJson.Count; i++ ) 
			{
				if( inAppJson[ i ]["type"].Value == type )
				{
					for (int j = 0; j < inAppJson[ i ]["list"].Count; j++ ) 
					{
						if( inAppJson[i]["list"][ j ]["level"].AsInt > maxLevel )
						{
							maxLevel = inAppJson[ i ][ "list" ][ j ]["level"].AsInt ;
						}
					}
				}
			}
		}

		catch( Exception mes )
		{
			Debug.Log( mes.Message );
		}
		
			
		return maxLevel; 
	}




	/// <summary>
	/// Applies a completed store purchase. It looks up the item by ID, applies its effect to
	/// playergameInfoJson, saves, and broadcasts the purchase.
	/// </summary>
	public static void ThisProductHasBeenPurchasedComplete(string itemID)
	{
		bool hasBeenUpgrade = false ;
		JSONObject obj = ReturnItemIdFromListByItsID( itemID );
		print ( "purchase : -------------------------------------------------------" + obj.ToString() ) ;
		int currentLevel = obj["product"]["level"].AsInt;
		Debug.Log("IAP ----- : this product purchased succusfull : " + obj.ToString() ); 
			if( obj != null )
			{

				// any purchase removes ads
				playergameInfoJson["adsRemoved"].AsInt = 1 ;
				// Every purchase, whatever its type, marks ads as removed and records currentLevel
				// + 1 under the removeAds entry.
				AddToPlayerPurchases(  EnumCollection.inAppType.removeAds.ToString() , (currentLevel+1).ToString() );

				// remove Ads
				if( obj["type"].Value == EnumCollection.inAppType.removeAds.ToString() )
				{
				}


				else if( obj["type"].Value == EnumCollection.inAppType.increaseRandomBox.ToString() )
				{

					hasBeenUpgrade = true ;

					int randomLevel = obj["product"]["value"].AsInt ;
					// The product's value becomes the new random-box probability outright; it is
					// not added to the old one.
					playergameInfoJson["randomBoxProbability"].AsInt = randomLevel ;
					
					AddToPlayerPurchases( EnumCollection.inAppType.increaseRandomBox.ToString() , (currentLevel+1).ToString()  );
				}


				else if ( obj["type"].Value == EnumCollection.inAppType.elemanBaseLevelUp.ToString() )
				{

					hasBeenUpgrade = true ; 
				
					int newBaseElemanLevel = obj["product"]["value"].AsInt ;
					// The base element level placed in normal boxes is replaced by the product's
					// value, and the tap button icon is refreshed to match.
					playergameInfoJson["baseElemansLevel"].AsInt = newBaseElemanLevel;

					AddToPlayerPurchases( EnumCollection.inAppType.elemanBaseLevelUp.ToString() , (currentLevel+1).ToString()  );

					tapButtonUpdater.instance.updateButtonIcon();
				}
				else if ( obj["type"].Value == EnumCollection.inAppType.coinPack.ToString() )
				{

					double coin = obj["product"]["value"].AsDouble ;
					// When the config gives no positive value, a fixed duration in seconds is
					// chosen by item ID, as the inline hour notes show. An unknown ID keeps the
					// non-positive value.
					if( coin <= 0 )
					{
						if( itemID == "coin_pack_1" )
						{
							coin = 43200; //12h
						}
						else if( itemID == "coin_pack_2" )
						{
							coin = 108000; // 30 h
						}
						else if( itemID == "coin_pack_3" )
						{
							coin = 216000 ; // 60 h
						}
						else if( itemID == "coin_pack_4" )
						{
							coin = 360000 ; // 100h
						}
						Debug.Log( "IAP - warning : value resive zero!!!" );
					}
					Debug.Log( "IAP ---- : apply coins per seconds : " + LocalDB.ReturnCoinPerSecound_Double() );
					// The pack value counts seconds of production, not coins. Example: at 5 coins
					// per second, coin_pack_1's fallback of 43200 gives 216000 coins.
					coin = LocalDB.ReturnCoinPerSecound_Double() * coin;
					AddToPlayerPurchases( EnumCollection.inAppType.coinPack.ToString() ,  (currentLevel+1).ToString() );
					AddToPlayerTotalCoin( coin );
				}

			}

			else
			{
				print ( "item not found" );
			}


		// Saves once more after the type-specific changes; AddToPlayerPurchases has already saved
		// part of them.
		PlayerGameInfo = playergameInfoJson.ToString() ;
		GameEventBroadCaster.OnInAppPurchase ( itemID ) ;

		// Reinitilize stocks product beacuse this product has been changed
		if( hasBeenUpgrade )
		{
			// Only upgrade types move the player to a new tier, which changes what ReturnInAppList
			// offers, so only they force the purchaser to reinitialize.
			Purchaser.Instance.forceInitilize();
		}
	}



	// access id item By Its ID
	public static JSONObject ReturnItemIdFromListByItsID( string itemId )
	{
		// Returns the first item whose itemId matches, wrapped with its group's type. When nothing
		// matches, the new empty JSONObject is returned, not null.
		JSONNode inAppJson = JSON.Parse( InAppList);
		JSONObject item = new JSONObject  ();
		for (int i = 0; i < inAppJson.Count; i++ ) 
		{
			for (int j = 0; j < inAppJson[ i ]["list"].Count; j++ ) 
			{
					if( inAppJson[ i ]["list"][ j ]["itemId"].Value == itemId  )
					{
						item.Add( "product" , inAppJson[ i ]["list"][ j ] ) ;	
						item.Add( "type" , inAppJson[ i ]["type"].Value ) ;
						return item ;
					}

			}
		}
		return item ;
	}





	/// <summary>
	/// Sets the level on every inAppList entry of this type, then saves. If no entry of that type
	/// exists, nothing is added.
	/// </summary>
	public static void AddToPlayerPurchases( string type , string level )
	{
		for (int i = 0; i < playergameInfoJson[ "inAppList" ].Count; i++ ) 
		{
			if( playergameInfoJson ["inAppList"][ i ]["type"].Value == type )
			{
				playergameInfoJson ["inAppList"][ i ]["level"].Value = level  ;
			}
		}

		PlayerGameInfo = playergameInfoJson.ToString() ;
	}



	// when app start or send config changed
	public static void CatchPlayerGameInfo( string gameInfo )
	{
		// Called from the PlayerGameInfo and GameConfige path. Any failure is logged, and
		// playergameInfoJson keeps whatever was assigned before the error.
		try
		{
			playergameInfoJson = JSON.Parse( gameInfo );
			// Cleared first so the check after the loop can tell whether an unfinished level was
			// found. If the config arrays are not cached yet, the indexing below throws and
			// playerLevel stays empty.
			playerLevel = string.Empty ;
			for (int i = 0; i < playergameInfoJson ["levelsMergeCount"].Count; i++) 
			{
				// The player's level is the first level whose merge count is below the config
				// target. Example: targets [10, 20, 30] and counts [10, 5, 0] give level 1.
				if( playergameInfoJson ["levelsMergeCount"][ i ].AsInt < confige_LevelMergeCount[ i ] )
				{
					playerLevel = i.ToString() ;
					return ;
				}
			}

			// If every level's target has been met, the level becomes the level count, one past
			// the last index, and the ReachLevel achievement is notified.
			if( string.IsNullOrEmpty( playerLevel ) )
			{
				playerLevel =  ReturnGameLevelsCount().ToString();
				GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.ReachLevel );
			}
		}

		catch( Exception ex )
		{
			Debug.LogError( ex.Message );
		}
	}


	public static int ReturnRandomBoxProbability()
	{
		return playergameInfoJson ["randomBoxProbability"].AsInt;
	}




	public static int ReturnBaseElemanInsideNormalBoxes()
	{
		return playergameInfoJson ["baseElemansLevel"].AsInt;
	}


	public static int RetuenRemoveAdsState()
	{
		return playergameInfoJson ["adsRemoved"].AsInt;
	}
	

	/// <summary>
	/// Returns the stored purchase level for a type, or 0 when the type is absent.
	/// </summary>
	public static int RetuenInAppLevelForThisItem( string inAppType )
	{
		try
		{
			for (int i = 0; i < playergameInfoJson[ "inAppList" ].Count; i++ ) 
			{
				if( playergameInfoJson ["inAppList"][ i ]["type"].Value ==  inAppType )
				{
						return playergameInfoJson ["inAppList"][ i ]["level"].AsInt;
				}

			}
		}

		catch
		{
			// Any exception raised while scanning is rethrown as this generic one; an absent type
			// that raises no error falls through to return 0.
			throw new Exception("there is no such in app type" );
		}

		return 0 ;
	}


	public static int ReturnGuidIndex()
	{
		// Values below bgCoinSituation are reported as bgCoinSituation, so an unset guidIndex,
		// read as 0, starts the guide there.
		if( playergameInfoJson ["guidIndex"].AsInt < (int)EnumCollection.GuidIndex.bgCoinSituation )
		{	
			return (int)EnumCollection.GuidIndex.bgCoinSituation ;
		}
		return playergameInfoJson ["guidIndex"].AsInt; 
	}


	public static void SetGuidIndex( int guidIndex )
	{
		
		// Stores the raw value without the lower clamp that ReturnGuidIndex applies when reading.
		playergameInfoJson[ "guidIndex" ].AsInt = guidIndex ;
		PlayerGameInfo = playergameInfoJson.ToString() ;
	}

	public static int MaxDiscoveredElemanLevel()
	{
		return playergameInfoJson ["maxDiscoveredLevel"].AsInt ; 
	}

	public static string ReturnLastSavedAwardTime()
	{
		return playergameInfoJson ["lastActivateAwardTime"].Value; 
	}
	public static void SetLastSavedAwardTime( string datetime )
	{
		playergameInfoJson [ "lastActivateAwardTime" ].Value = datetime ;
		PlayerGameInfo = playergameInfoJson.ToString() ;
	}


	public static string ReturnCurrentPlayerCoin()
	{
		return playergameInfoJson ["playerTotalCoin"].Value ;
	}
	public static double ReturnCurrentPlayerCoin_Double()
	{
		return playergameInfoJson ["playerTotalCoin"].AsDouble;
	}
	/// <summary>
	/// Refreshes both the coin display and the shop, since the shop depends on what the player can
	/// afford.
	/// </summary>
	public static void AddToPlayerTotalCoin( double coin )
	{
		playergameInfoJson ["playerTotalCoin"].AsDouble += coin ;
		PlayerGameInfo = playergameInfoJson.ToString() ;
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.playerCoin );
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.shopping );
	}


	/// <summary>
	/// Adds one tick of production, doubled while double-production time remains, then saves and
	/// refreshes the UI.
	/// </summary>
	public static void AddToPlayerTotalCoinAccordingCoinPerSecound()
	{
		if( DoubleProductionRemainTime() > 0  )
		{
			playergameInfoJson ["playerTotalCoin"].AsDouble += playergameInfoJson ["coinPerSecound"].AsDouble *2;
		}
		else
		{
			playergameInfoJson ["playerTotalCoin"].AsDouble += playergameInfoJson ["coinPerSecound"].AsDouble;

		}
		PlayerGameInfo = playergameInfoJson.ToString() ;
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.playerCoin );
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.shopping );

		// The shop guide step completes once the player can afford some element and the grid has a
		// free tile to place it.
		if( ReturnGuidIndex() == (int)EnumCollection.GuidIndex.shopGuid && CanPlayerBuyAnyCar() && GrideManager.Instance.GameTotalFreeTiles() > 0 )
		{
			GuidClass.GuidAction( (int)EnumCollection.GuidIndex.shopGuidFinish ) ;
		}
	}


	/// <summary>
	/// Checks whether any shop element costs no more than the current coins, at its price after
	/// earlier purchases.
	/// </summary>
	public static bool CanPlayerBuyAnyCar()
	{
		int listCount = ReturnShopListLength() ;
		// The loop starts at 1, so the first shop entry is never checked.
		for (int i = 1; i < listCount; i++)
		{
			int level = ReturnShopElemanLevel( i  );
			if( ReturnElemansPrices_InShop( level , HowManyTimePlayerBoughtThisEleman( level )  ) <= playergameInfoJson ["playerTotalCoin"].AsDouble )
			{
				return true ;
			}
		}

		return false ;
	}




	/// <summary>
	/// Returns the seconds of double production left: the stored remaining time minus the seconds
	/// since activation, never below 0. A missing field, a non-positive stored time or an
	/// unparseable activation time all give 0.
	/// </summary>
	public static double DoubleProductionRemainTime()
	{
		double returnValue = 0 ;
		if( string.IsNullOrEmpty( playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value ) || string.IsNullOrEmpty( playergameInfoJson [ "doubleCoinProductionRemainTime" ].Value ) )
		{
			return 0 ;
		}

		string doubleProductionRegisterTime = playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value ;
		double doubleProductionAddTime = playergameInfoJson [ "doubleCoinProductionRemainTime" ].AsDouble;
		if( doubleProductionAddTime <= 0 )
		{
			returnValue = 0 ;
		}
		else
		{
			try
			{
				DateTime registerTime = DateTime.Parse( doubleProductionRegisterTime );
				DateTime now = DateTime.UtcNow;
				double passedRemain = (now - registerTime).TotalSeconds;
				// Example: 3600 seconds stored and activation 1000 seconds ago give 2600. The
				// stored value is not reduced here; only the activation time moves it.
				returnValue = doubleProductionAddTime - passedRemain ;
				if( returnValue <= 0 )
				{
					returnValue = 0 ;
				}
			}
			catch
			{
				returnValue = 0 ;
			}
			
		}

		// Once the time has run out, 0 is written back and saved, so later calls take the early
		// paths.
		if( returnValue <= 0 )
		{
			returnValue = 0 ;
			
			// set remain time equal Zero
			// just when there have been passed time from register time
			playergameInfoJson [ "doubleCoinProductionRemainTime" ].AsDouble = returnValue ;
			PlayerGameInfo = playergameInfoJson.ToString() ;		
		}
		return returnValue ;
	}






	public static string DoubleProductionRegisterTime()
	{
		if( string.IsNullOrEmpty( playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value ) || string.IsNullOrEmpty( playergameInfoJson [ "doubleCoinProductionRemainTime" ].Value ) )
		{
			return string.Empty ;
		}

		return playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value ;
	}


	/// <summary>
	/// Re-bases the timer: the new remaining time is what is left now plus the increase, counted
	/// from now. Example: 2600 left plus 1800 gives 4400 from the current time, capped at
	/// maximumDoubleCoinProductionTime.
	/// </summary>
	public static void AddToDoubleProductionTime( double increaseTime )
	{
		playergameInfoJson [ "doubleCoinProductionRemainTime" ].AsDouble = DoubleProductionRemainTime() + increaseTime ;
		playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value = DateTime.UtcNow.ToString() ;
		Debug.Log("player have double coins from : " + DateTime.UtcNow.ToString() + " to  : " + playergameInfoJson [ "doubleCoinProductionActiveTime" ].Value ) ; 
		if( playergameInfoJson [ "doubleCoinProductionRemainTime" ].AsDouble > maximumDoubleCoinProductionTime )
		{
			playergameInfoJson [ "doubleCoinProductionRemainTime" ].AsDouble = maximumDoubleCoinProductionTime ; 
		}

		PlayerGameInfo = playergameInfoJson.ToString() ;
	}


	/// <summary>
	/// Credits coins for time spent in the background and optionally shows a panel with the amount.
	/// </summary>
	public static void AddTotalCoinInBGProcess( bool showDoubleDialog , double bgTime )
	{
		// coinPerSecound must hold a parseable number, which SetCurrentCoinPerSecound always
		// writes; otherwise double.Parse throws.
		double coinPerSecond = double.Parse( ReturnCoinPerSecound() );
		if( coinPerSecond <= 0 )
		{
			return ;
		}		
		// The float cast followed by the int cast drops fractional seconds.
		double bgSeconds = (int)(float)bgTime ;
		double doubleSeconds = (int)(float)DoubleProductionRemainTime() ;
		
		print( "COIN SYSTEM : double time remain is : " + doubleSeconds.ToString() + " /// bg time is : " + bgSeconds.ToString() );
		
		// Background spells of one second or less earn nothing.
		if( bgSeconds <= 1 )
		{
			return ;
		}
		
		double addedCoin = coinPerSecond * bgSeconds ;
		// The doubling applies only when the double time outlasts the whole background spell; a
		// partial overlap is paid at the normal rate. Example: at 2 coins per second over 100
		// seconds, 150 seconds of double time gives 400 and 50 seconds gives 200.
		if( doubleSeconds > bgSeconds )
		{
			addedCoin *= 2 ;
		}
		

		LastBgCoinGivenToPlayer = addedCoin.ToString() ;

		playergameInfoJson ["playerTotalCoin"].AsDouble += addedCoin ;
		PlayerGameInfo = playergameInfoJson.ToString() ;
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.playerCoin );
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.shopping );
		if( showDoubleDialog )
		{			
			PanelNavigator.Instansce.ShowThisPanel( EnumCollection.PanelType.BGCoinPanel );
			BGCoinPanel.Instance.SetInfo( addedCoin );
		}
	}


	/// <summary>
	/// Adds merges to the current level's count and saves. Saving re-parses the data and may raise
	/// playerLevel.
	/// </summary>
	public static void AddPlayerMerge( int mergeCount )
	{
		int levelGamePamertery = int.Parse( playerLevel ) ;
		
		playergameInfoJson ["levelsMergeCount"] [ levelGamePamertery ].AsInt += mergeCount ;
		PlayerGameInfo = playergameInfoJson.ToString() ;

		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.levelMergeCount );
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.gameLevel );
		// playerLevel is re-read after the save; a changed value means this merge finished the
		// level, so the grid is updated for the new level.
		if( int.Parse( playerLevel ) !=  levelGamePamertery )
		{
			GrideManager.Instance.SetGrideLevel();
		}

		AddToTotalMergeCount();
	}
	

	public static int ReturnPlayerMerge( int level )
	{
		return playergameInfoJson ["levelsMergeCount"] [ level ].AsInt ;
	}






	/// <summary>
	/// Places a bought element on the given free tile and records the purchase.
	/// </summary>
	public static void BuyThisEleman( TileClass freeTile , int level  , double price , bool buyWithAds )
	{
		Vector3 freePos = freeTile.transform.position ;
		// The spawn point sits slightly in front of the tile on the z axis.
		freePos.z -= 0.1f;
		BoxSpawner.Instance.SpawnThisElemanDirect_InPos( freeTile , level , freePos , false  , EnumCollection.boxType.shopping );

		// increase player bought history
		playergameInfoJson [ "playerShoppingState" ][ level ][ 0 ].AsInt ++ ;
		

		// Each playerShoppingState entry holds the bought count at index 0 and the time of the
		// last ad-paid purchase at index 1.
		if( buyWithAds )
		{
			// save last time when player bought this elemann
			playergameInfoJson [ "playerShoppingState" ][ level ][ 1 ].Value = System.DateTime.UtcNow.ToString() ;			
		}
		else
		{
			// A coin purchase deducts the price, and the balance is clamped so it never goes below
			// zero.
			playergameInfoJson ["playerTotalCoin"].AsDouble  -= price ;
			if( playergameInfoJson ["playerTotalCoin"].AsDouble < 0 )
			{
				playergameInfoJson ["playerTotalCoin"].AsDouble = 0 ;
			}


		}


		// There is no explicit save in this method; the save happens here, because
		// SetCurrentCoinPerSecound always writes PlayerGameInfo.
		SetElemanLevelOnThisTile ( freeTile.GetIndex() , EnumCollection.boxType.shopping , level );

		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.shopping );
		if( ReturnGuidIndex() == (int)EnumCollection.GuidIndex.BuyEleman )
		{
			
			GuidClass.GuidAction( (int)EnumCollection.GuidIndex.BuyElemanSpecials ) ;
		}

		AddToTotalShopping();
	}


	public static int HowManyTimePlayerBoughtThisEleman( int elemanLevel )
	{
		return playergameInfoJson ["playerShoppingState"][ elemanLevel ][ 0 ].AsInt ;
	}



	
	public static string LastBoughtElemanByAdsTime( int elemanLevel )
	{
		return playergameInfoJson [ "playerShoppingState" ][ elemanLevel ][ 1 ].Value ;
	}

	public static void SetBoughtElemanAdsTime( int elemanLevel , DateTime boughtTime )
	{
		 playergameInfoJson [ "playerShoppingState" ][ elemanLevel ][ 1 ].Value = boughtTime.ToString( ) ;
		PlayerGameInfo = playergameInfoJson.ToString();
	}


	/// <summary>
	/// Returns the stored box type name for a tile, as written by SetElemanLevelOnThisTile.
	/// </summary>
	public static string ReturnBoxTypeOfThisTile( int tileIndex )
	{
		return playergameInfoJson [ "grideTileState" ][ tileIndex ][ "box" ].Value ;
	}



	/// <summary>
	/// Records a tile's element and box type, checks for a new discovery, then recomputes
	/// production. The recompute is what saves the change.
	/// </summary>
	public static void SetElemanLevelOnThisTile( int tileIndex , EnumCollection.boxType box , int elemanLevel )
	{
		playergameInfoJson [ "grideTileState" ][ tileIndex ][ "level" ].AsInt = elemanLevel ;
		playergameInfoJson [ "grideTileState" ][ tileIndex ][ "box" ].Value = box.ToString() ;
		CheckForNewDiscover( elemanLevel );
		SetCurrentCoinPerSecound();
	}

	/// <summary>
	/// Raises maxDiscoveredLevel when the element is higher than any seen before, then saves and
	/// notifies the discovery achievement.
	/// </summary>
	public static void CheckForNewDiscover( int elemanLevel )
	{
		int currentlMaxLevel = playergameInfoJson [ "maxDiscoveredLevel" ].AsInt ;
		if(  elemanLevel > currentlMaxLevel)
		{
			playergameInfoJson [ "maxDiscoveredLevel" ].Value = elemanLevel.ToString()  ;

			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.DiscoverEleman );
			// The discovery panel appears only after the guide has passed the tap-count step.
			if( ReturnGuidIndex() > (int)EnumCollection.GuidIndex.TapCountGuid )
			{
				PanelNavigator.Instansce.ShowPanelOverlay( EnumCollection.PanelType.NewElemanDiscovered );
				NewDiscoverPanel.Instance.SetInfo( elemanLevel );
			}
		}
	}



	/// <summary>
	/// Recomputes total production as the sum of config_elemansCoin over tiles that GrideManager
	/// reports as free, skipping levels below the minimum.
	/// </summary>
	public static void SetCurrentCoinPerSecound()
	{
		double coinPerSecound = 0 ;
		int gridTilesCount = playergameInfoJson ["grideTileState"].Count ;
		for (int i = 0; i < gridTilesCount; i++) 
		{
			if( GrideManager.Instance.IsThisElemanFree( i ) )
			{
				int elemanLevel = playergameInfoJson ["grideTileState"] [ i ][ "level" ].AsInt;
				if( elemanLevel >= (int)EnumCollection.MinimumValue.gameLevelSystem )
				{
					// Example: tiles at levels 2 and 3 producing 1.5 and 4 give 5.5 coins per
					// second.
					coinPerSecound += config_elemansCoin[ elemanLevel ] ;
				}

			}
		}
		playergameInfoJson ["coinPerSecound"].Value = coinPerSecound.ToString() ;	 
		PlayerGameInfo = playergameInfoJson.ToString() ;

		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.CoinPerSecound );
		GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.doubleCoinIcon );
	}

	public static string ReturnCoinPerSecound()
	{
		return playergameInfoJson ["coinPerSecound"].Value; 
	}
	public static double ReturnCoinPerSecound_Double()
	{
		
		return playergameInfoJson ["coinPerSecound"].AsDouble;
	}

	/// <summary>
	/// Returns doubleCoinProductionValue minus the seconds since the last award. The first call
	/// seeds the award time eight hours back.
	/// </summary>
	public static int ReturnAwardBoxState()
	{
		if( string.IsNullOrEmpty( ReturnLastSavedAwardTime() ) )
		{
			DateTime dt = DateTime.UtcNow ;
			dt = dt.AddHours( -8);
			SetLastSavedAwardTime( dt.ToString() );
		}
		DateTime lastActive = DateTime.Parse( ReturnLastSavedAwardTime() ) ;
		DateTime now =  DateTime.UtcNow ;
		TimeSpan deltaTime = now - lastActive ;
		return (int)(doubleCoinProductionValue - deltaTime.TotalSeconds);
	}



	/// <summary>
	/// Spawns a level 0 award box on a free tile and restarts the award clock. It returns false
	/// when the grid is full.
	/// </summary>
	public static bool GiveAwardBoxToPlayer()
	{		
		TileClass freeTile = GrideManager.Instance.ReturnFreeTile();
		if( freeTile == null )
		{
			// free tiles are full
			GameEventBroadCaster.OnUIChanged( EnumCollection.UIElement.gridIsFull );
			return false ;
		}
		
		Vector3 spawnPos = freeTile.transform.position ;
		spawnPos.z -=  0.1f;
		BoxSpawner.Instance.SpawnThisElemanDirect_InPos( freeTile , 0 , spawnPos , false , EnumCollection.boxType.award);
		SetLastSavedAwardTime( DateTime.UtcNow.ToString() );
		return true ;
	}

	#region achivmentState

		/// <summary>
		/// Returns the first unclaimed level of an achievement, or the last index when all are
		/// claimed. Example: claimed, claimed, unclaimed gives 2; an empty list gives -1.
		/// </summary>
		public static int ReturnAchivmentLevel( EnumCollection.achiments achivments )
		{
			
			// increase level whenever achivment Has been compeleted
			for (int i = 0; i < playergameInfoJson ["Achivements"][ achivments.ToString()].Count; i++) 
			{
				int clamed = playergameInfoJson ["Achivements"][ achivments.ToString()][ i ]["clamed"].AsInt;
				if( clamed == (int)EnumCollection.AchivClamdState.noClammed )
				{
					return i;
				}
			}
			return playergameInfoJson ["Achivements"][ achivments.ToString()].Count - 1; 
		}

		public static double ReturnAchivmentAward( EnumCollection.achiments achivments , int level )
		{
			Debug.Log( playergameInfoJson ["Achivements"] );
			return playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["award"].AsDouble; 
		}

		public static bool RetuenAchivClamedState( EnumCollection.achiments achivments , int level )
		{
			// Any value other than noClammed counts as claimed.
			if( playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["clamed"].AsInt == (int)EnumCollection.AchivClamdState.noClammed )
			{
				return false ; 
			}
			return true ; 
		}




		/// <summary>
		/// True when no level is left unclaimed, including when the list is empty.
		/// </summary>
		public static bool IsAllStateClamedForThisAchive( EnumCollection.achiments achivments )
		{
			bool state = true ; 
			for (int i = 0; i < playergameInfoJson ["Achivements"][ achivments.ToString()].Count; i++) 
			{
				int clamed = playergameInfoJson ["Achivements"][ achivments.ToString()][ i ]["clamed"].AsInt;
				if( clamed == (int)EnumCollection.AchivClamdState.noClammed )
				{
					state = false ;
				}
			}
			return state; 
		}

		public static void SetAchivClamedState( EnumCollection.achiments achivments , int level , int clamed )
		{

			playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["clamed"].AsInt = clamed;
			PlayerGameInfo = playergameInfoJson.ToString()  ;
			GameEventBroadCaster.OnAchivmentChanged ( achivments );
		}


		/// <summary>
		/// Fills in an award only where none is set. Basic, low and high levels get the current
		/// coin per second multiplied by the matching achivAward value; other levels are left as
		/// they are but still saved.
		/// </summary>
		public static void SetAchivmentAward( EnumCollection.achiments achivments , int level )
		{
			// whenever it not zero , this mean that the award is configed frpom sercer
			if( playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["award"].AsDouble > 0 )
			{
				return ;
			}

			if ( level == (int)EnumCollection.achivLevel.basicLevel ) 
			{
				playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["award"].Value = 
				( double.Parse( ReturnCoinPerSecound() ) * (int)EnumCollection.achivAward.basicAward).ToString() ;
			}
			
			else if ( level == (int)EnumCollection.achivLevel.lowLevel )
			{
				playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["award"].Value = 
				( double.Parse( ReturnCoinPerSecound() ) * (int)EnumCollection.achivAward.lowAward ).ToString() ;
			}

			else if ( level == (int)EnumCollection.achivLevel.highLevel )
			{
				playergameInfoJson ["Achivements"][ achivments.ToString()][ level ]["award"].Value = 
				( double.Parse( ReturnCoinPerSecound() ) * (int)EnumCollection.achivAward.highAward  ).ToString() ;
			}
			
			PlayerGameInfo = playergameInfoJson.ToString() ;
		}
		


		/// <summary>
		/// Checks every listed achievement without stopping early. Each one whose current level is
		/// unclaimed and whose target is reached gets its award set, and the result is true if any
		/// qualified.
		/// </summary>
		public static bool AnyAchivmentReachTargetAndNotClamed ( EnumCollection.achiments[] achivmetList )
		{
			bool atLestOneCompelete  = false ; 
			for ( int i = 0 ; i < achivmetList.Length ; i++ )
			{
				int lvl = LocalDB.ReturnAchivmentLevel ( achivmetList[ i ]  ) ;
				int currentValue = GetCurrentValue ( achivmetList[ i ]  ) ;

				int target ;
				// The target comes from the config while the claim state comes from player data,
				// both at the same level index, so the two arrays must line up.
				target = ReturnAchivmentTargetInConfig( achivmetList[ i ] , lvl ) ;
				
				bool isClamed = LocalDB.RetuenAchivClamedState ( achivmetList[ i ]  , lvl) ;

				if( !isClamed )
				{
					if ( currentValue >= target )
					{
						
						SetAchivmentAward( achivmetList[ i ] , lvl );
						atLestOneCompelete  = true ; 
					}
				}
			}
			
			return atLestOneCompelete ; 
		}



		/// <summary>
		/// Returns the progress value for an achievement. none and any unlisted value return the
		/// MinimumValue.Achiv default.
		/// </summary>
		public static int GetCurrentValue ( EnumCollection.achiments achivment )
		{
			int returnValue = (int)EnumCollection.MinimumValue.Achiv ;
			switch ( achivment )
			{
                	case EnumCollection.achiments.none :
						break;

					case EnumCollection.achiments.BuyEleman:
						returnValue = LocalDB.RetuenTotalShopping () ;
						break ;

					case EnumCollection.achiments.DiscoverEleman:
						returnValue = LocalDB.MaxDiscoveredElemanLevel () ;
						break ;

					case EnumCollection.achiments.HelpOthers:
						returnValue = LocalDB.ReturnTotalHelp ();						
						break ;

					case EnumCollection.achiments.MergeCount:
						returnValue = LocalDB.ReturnTotalMergeCount () ;					
						break ;

					case EnumCollection.achiments.OpenAwardBox:
						returnValue = LocalDB.RetuenAwardOpenedBox () ;					
						break ;

					case EnumCollection.achiments.OpenBoxe:
						returnValue = LocalDB.RetuenOpenBox () ;
						break ;

					case EnumCollection.achiments.ReachLevel:
						// Converts the level to a one-based count, so level 0 reports 1.
						returnValue = int.Parse ( LocalDB.playerLevel )+1;
						break ;

					case EnumCollection.achiments.TapCount:
						returnValue = LocalDB.RetuenTotalTapCount();		
						break ;
				}
			return returnValue ;	
		}

	#endregion



	#region totalAchivmentSaver

		/// <summary>
		/// Counts an opened box. Repeated calls step the box guide from message, to guide, to
		/// finish; because of the else-if, each call advances it by one step only.
		/// </summary>
		public static void AddToTapOpenedBox()
		{
			if( LocalDB.ReturnGuidIndex() == (int)EnumCollection.GuidIndex.openBoxGuidMessage )
			{
				GuidClass.GuidAction( (int)EnumCollection.GuidIndex.openBoxGuid ) ;
			}	
			else if( LocalDB.ReturnGuidIndex() == (int)EnumCollection.GuidIndex.openBoxGuid )
			{
				GuidClass.GuidAction( (int)EnumCollection.GuidIndex.openBoxGuidFinish ) ;
			}	
			
			playergameInfoJson ["totalOpenBox"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.OpenBoxe ) ;
		}

		public static void AddToOpenAwardBox()
		{
			
			playergameInfoJson ["totalOpenAwardBox"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.OpenAwardBox ) ;
		}

		public static void AddToHelpCount()
		{
			
			playergameInfoJson ["totalHelpOthers"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.HelpOthers ) ;
		}

		public static int RetuenOpenBox()
		{
			return playergameInfoJson ["totalOpenBox"].AsInt ;
		}

		public static int RetuenAwardOpenedBox()
		{
			return playergameInfoJson ["totalOpenAwardBox"].AsInt ;
		}

		public static void AddToTotalTapCount()
		{
			playergameInfoJson ["totalTapCount"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.TapCount ) ;
		}

		public static int RetuenTotalTapCount()
		{
			return playergameInfoJson ["totalTapCount"].AsInt ;
		}

		public static void AddToTotalShopping()
		{
			playergameInfoJson ["totalElemanShopping"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.BuyEleman ) ;
		}

		public static int RetuenTotalShopping()
		{
			return playergameInfoJson ["totalElemanShopping"].AsInt ;
		}

		public static void AddToTotalMergeCount()
		{

			if( LocalDB.ReturnGuidIndex() == (int)EnumCollection.GuidIndex.MergeGuid )
			{
				GuidClass.GuidAction( (int)EnumCollection.GuidIndex.MergeGuidFinish ) ;
			}
			playergameInfoJson ["totalMergeCount"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.MergeCount ) ;
		}
		public static int ReturnTotalMergeCount()
		{
			return playergameInfoJson ["totalMergeCount"].AsInt ;
		}

		/// <summary>
		/// Increments the same counter and raises the same event as AddToHelpCount.
		/// </summary>
		public static void AddToTotalHelp()
		{
			playergameInfoJson ["totalHelpOthers"].AsInt ++ ;
			PlayerGameInfo = playergameInfoJson.ToString() ;
			GameEventBroadCaster.OnAchivmentChanged ( EnumCollection.achiments.HelpOthers ) ;
		}

		public static int ReturnTotalHelp()
		{
			return playergameInfoJson ["totalHelpOthers"].AsInt ;
		}

	#endregion


	#region gameConfig


	public static string GameConfige
	{
		get
		{
			return GetPrefabsValue("GameConfige") ;
		}

		set
		{
			SetPlayerPrefabs("GameConfige", value) ;	
			CachGameConfig( value );
		}
	}



	
	/// <summary>
	/// Parses the server config and rebuilds the shop list, achievement config, increase factor and
	/// per-level arrays. On failure the error is logged, and fields assigned before the error keep
	/// their new values.
	/// </summary>
	public static void CachGameConfig( string config )
	{
		try
		{
			configJson = JSON.Parse( config ) ;
            elemanShopJson = configJson [ "ElemansShopInfo" ]["allElemans"] ;
            achivmentConfigJson = configJson [ "Achivements" ] ;
			shopIncreasePercent = configJson ["ElemansShopInfo"]["increasePercent"].AsFloat ;

			// The arrays are sized from the config, so ReturnGameLevelsCount and every level index
			// follow whatever the server sends.
			confige_LevelMergeCount = new int [ configJson ["levelsMergeCount"].Count ];
			for (int i = 0; i < confige_LevelMergeCount.Length; i++) 
			{
				confige_LevelMergeCount [ i ] = configJson ["levelsMergeCount"][ i ].AsInt ;
			}


			config_elemansCoin = new double [ configJson ["ElemansCoin"].Count ];
			for (int i = 0; i < config_elemansCoin.Length; i++) 
			{
				config_elemansCoin [ i ] = configJson ["ElemansCoin"][ i ].AsDouble ;
			}

		}

		catch( Exception ex )
		{
			Debug.LogError( ex.Message );
		}

	}



	// get achivment config from server
	public static int ReturnAchivmentTargetInConfig( EnumCollection.achiments achivment , int level )
	{
		// Indexes the server's achievement config by enum name and level, unlike the player-data
		// achievement lists used above.
		return achivmentConfigJson[ achivment.ToString()][ level ]["target"].AsInt ;
	}
	
	public static double ReturnAchivmentAwardInConfig( EnumCollection.achiments achivment , int level )
	{
		return achivmentConfigJson[ achivment.ToString()][ level ]["award"].AsDouble ;
	}

	public static int ReturnThisAchivmentLength( EnumCollection.achiments achivment )
	{
		return achivmentConfigJson[ achivment.ToString()].Count ;
	}

	public static int ReturnAchivmentLength()
	{
		return achivmentConfigJson.Count ; 
	}



	public static int ReturnLevelTarget( int level )
	{
		// Indexes the array directly, so a level outside the config throws.
		return confige_LevelMergeCount[ level ];
	}

	public static int ReturnGameLevelsCount()
	{
		return confige_LevelMergeCount.Length ;
	}


	public static double ReturnElemanvalue( int elementLevel )
	{
		return  config_elemansCoin[ elementLevel ] ;
	}


	/// <summary>
	/// Returns a shop price: the base price multiplied by shopIncreasePercent once for each earlier
	/// purchase.
	/// </summary>
	public static double ReturnElemansPrices_InShop( int elemanLevel , int boughtTimes )
	{
		double price = elemanShopJson[ elemanLevel ][ "basePrices" ].AsDouble;
		if( boughtTimes > 0 )
		{
			// Example: base 100, factor 1.1, bought twice gives 100 × 1.1 × 1.1 = 121.
			for (int i = 0; i < boughtTimes ; i++)
			{
				price *= shopIncreasePercent; 
			}
		}

		else if( elemanLevel == (int)EnumCollection.MinimumValue.elemanLevel )
		{
			// Only when the element has never been bought and is the minimum level is the config
			// price replaced by the fixed base price.
			price = (int)EnumCollection.Prices.baseElemanPrice ;
		}

		return price ;
	}



	public static int ReturnShopListLength()
	{
		return elemanShopJson.Count ;
	}
	
	public static int ReturnShopElemanLevel( int indexInArray )
	{
		return  elemanShopJson[ indexInArray ]["level"].AsInt ;
	}

	#endregion


	/// <summary>
	/// Saves a value under the given key after AES.Encrypt. A failure is logged and a message UI
	/// event is raised instead of throwing.
	/// </summary>
	public static void SetPlayerPrefabs( string name , string value )
	{
		try
		{
			// An empty string is stored as "." instead, and GetPrefabsValue maps "." back to
			// empty, so the stored text is never empty.
			PlayerPrefs.SetString( name, AES.Encrypt( value == string.Empty ? "." : value ) ) ;	
		}
		catch( Exception ex )
		{
			Debug.LogError( ex.Message );
			GameEventBroadCaster.OnUIChanged ( EnumCollection.UIElement.massage );
		}
	}

	/// <summary>
	/// Reads and decrypts a key. Any exception, for example on a missing or unreadable entry,
	/// returns null, which is why several getters check for null or fail in int.Parse.
	/// </summary>
	public static string GetPrefabsValue( string name )
	{
		try
		{
			string st = AES.Decrypt( PlayerPrefs.GetString( name ) ) ;
			return st == "." ? string.Empty : st ;
		}
		catch( Exception )
		{
			return null;
		}
	}
}
