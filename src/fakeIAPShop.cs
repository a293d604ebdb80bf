/*
 * A test shop that grants rewards without payment and counts each grant in PlayerPrefs. Coin packs
 * add the current coins-per-second rate times a fixed multiplier. The box call completes the next
 * base level-up product, and the video call adds double-production time. A half-second gate stops
 * repeated taps from granting twice, and the five labels show the stored counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class fakeIAPShop : MonoBehaviour {
	public Text label1;
	public Text label2;
	public Text label3;
	public Text label4;
	public Text label5;
	/// <summary>
	/// Holds the Time.time before which purchases are ignored; it starts at 0, so the first tap
	/// always works.
	/// </summary>
	float nextPruchase;

	// Use this for initialization
	void Start () {
		// Creates any missing counters at 0 before the labels are first filled.
		if(!PlayerPrefs.HasKey("item_1") ){
			PlayerPrefs.SetInt("item_1", 0);
		}
		if(!PlayerPrefs.HasKey("item_2") ){
			PlayerPrefs.SetInt("item_2", 0);
		}
		if(!PlayerPrefs.HasKey("item_3") ){
			PlayerPrefs.SetInt("item_3", 0);
		}
		if(!PlayerPrefs.HasKey("item_4") ){
			PlayerPrefs.SetInt("item_4", 0);
		}
		if(!PlayerPrefs.HasKey("elemanBaseLevel") ){
			PlayerPrefs.SetInt("elemanBaseLevel", 0);
		}
		updateLabels ();
	}

	void updateLabels(){
		label1.text = PlayerPrefs.GetInt("item_1").ToString();
		label2.text = PlayerPrefs.GetInt("item_2").ToString();
		label3.text = PlayerPrefs.GetInt("item_3").ToString();
		label4.text = PlayerPrefs.GetInt("item_4").ToString();
		label5.text = PlayerPrefs.GetInt("elemanBaseLevel").ToString();
	}
	public void buyPack(int id){


		if(nextPruchase < Time.time ){
			nextPruchase = Time.time + 0.5f;
			double hour=0;
			int count=0;
			// Packs scale with production: at 2 coins per second, pack 1 adds 2 × 43200 = 86400
			// coins.
			double coinPerSec = LocalDB.ReturnCoinPerSecound_Double ();
			// An id other than 1 to 4 grants nothing and only refreshes the labels.
			if(id==1){
				hour = 43200;
				LocalDB.AddToPlayerTotalCoin (coinPerSec * hour);
				count = PlayerPrefs.GetInt("item_1");
				count++;
				PlayerPrefs.SetInt("item_1", count);
			}
			else if(id==2){
				hour =  108000;
				LocalDB.AddToPlayerTotalCoin (coinPerSec * hour);
				count = PlayerPrefs.GetInt("item_2");
				count++;
				PlayerPrefs.SetInt("item_2", count);
			}
			else if(id==3){
				hour =216000; 
				LocalDB.AddToPlayerTotalCoin (coinPerSec * hour);
				count = PlayerPrefs.GetInt("item_3");
				count++;
				PlayerPrefs.SetInt("item_3", count);
			}
			else if(id==4){
				hour = 360000;
				LocalDB.AddToPlayerTotalCoin (coinPerSec * hour);
				count = PlayerPrefs.GetInt("item_4");
				count++;
				PlayerPrefs.SetInt("item_4", count);
			}

			updateLabels ();
		}
	}

	public void fakeBoxBuy(){
		if (nextPruchase < Time.time) {
			nextPruchase = Time.time + 0.5f;
			int eBLevel = PlayerPrefs.GetInt ("elemanBaseLevel");

			// The stored level picks the product: 0 completes level_up_1, and so on up to 4, which
			// completes level_up_5. At 5 or more no product is completed, but the level still goes
			// up.
			if (eBLevel == 0) {
				LocalDB.ThisProductHasBeenPurchasedComplete ("eleman_base_level_up_1");
			}
			if (eBLevel == 1) {
				LocalDB.ThisProductHasBeenPurchasedComplete ("eleman_base_level_up_2");
			}
			if (eBLevel == 2) {
				LocalDB.ThisProductHasBeenPurchasedComplete ("eleman_base_level_up_3");
			}
			if (eBLevel == 3) {
				LocalDB.ThisProductHasBeenPurchasedComplete ("eleman_base_level_up_4");
			}
			if (eBLevel == 4) {
				LocalDB.ThisProductHasBeenPurchasedComplete ("eleman_base_level_up_5");
			}
			eBLevel++;
			PlayerPrefs.SetInt ("elemanBaseLevel", eBLevel);
		}
		updateLabels ();
	}

	public void fakeVideoWatch(){
		LocalDB.AddToDoubleProductionTime (ParentMono.doubleCoinProductionValue);
	}
}
