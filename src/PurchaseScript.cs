/*
 * Runs the in-app store dialog: button handlers build product IDs and send them through
 * ProductPurchase to GoogleIAB, and the IAB events registered in OnEnable report the result back.
 * CompletePurchase then grants the item by matching the product ID's prefix, either through
 * StoreScript or by changing Setting and UserPrefs directly. A second path handles free coins:
 * buttons open an external page and record what was tapped and when, and OnApplicationPause pays
 * 5000 coins once the user comes back after more than ten seconds away. Both paths log to
 * analytics and refresh MenuScript when one is present.
 */
using UnityEngine;

public class PurchaseScript : MonoBehaviour {

	public GameObject buyList;
	public GameObject freeList;
	public UILabel title;
	public AudioClip beepSound;
	public MenuScript menuScript;
	public GoogleAnalyticsV3 googleAnalytics;
	public StoreScript storeScript;
	/// <summary>
	/// NonSerialized makes the initializer below the value every time, so a stale copy saved in the
	/// inspector can't replace the product list.
	/// </summary>
	[System.NonSerialized]
	public string[] IAPids = new string[]{	
		"dribbling_subscription", "practice_subscription","ball7","ball8","ball9","ball10",
		"ball11","ball12","ball13","ball14","ball15","ball16","ball17","ball18","ball19",
		"ball20","ball21","ball22","ball23","ball24","ball25","ball26",
		"jersey8","jersey9","jersey10","jersey11","jersey12",
		"jersey13","jersey14","jersey15","jersey16","jersey17","jersey18","jersey19",
		"crampon2","crampon3","crampon4","crampon5","crampon6","dribbling_mode","practice_mode",//7 c
		"ticket5","ticket20","ticket50","ticket100", //4 t
		"mp100000","mp250000","mp500000","mp1000000","mp5000000","mpcheap",//6 m
		"starterpack","ticketcheap","fakepack","ballcheap"//4 pack
	};
	
	private string gameUrl ="market://details?id=net.solnozo.mushboom";
	private string gameUrl2 ="market://details?id=net.solnozo.realbasketball";
	
	[HideInInspector]
	public bool dialogState = false;
	/// <summary>
	/// onAction marks an outbound free-coin action still waiting for the app to resume. actionTime
	/// first holds the start timestamp and is then overwritten with the elapsed seconds.
	/// </summary>
	private bool onAction = false;
	private float actionTime = 0;
	/// <summary>
	/// Holds the pending free-coin action tag: "fb_like", "rate", "download" or "download2".
	/// OnApplicationPause compares against these exact strings.
	/// </summary>
	[HideInInspector]
	public string currentProduct = "";
	
	void Start () {
		
		// Without a MenuScript the free-coin tab is hidden, so ButtonFree and the login buttons,
		// which depend on the menu, can't be reached.
		if(menuScript == null) {
			buyList.transform.Find("free-coin").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The handlers are attached only while this component is enabled, and OnDisable removes the
	/// same four, so store callbacks never reach a disabled or destroyed dialog.
	/// </summary>
	void OnEnable() {
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	
	void OnDisable() {
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

    /// <summary>
    /// Grants the item first and consumes it after, so the reward is applied even if the consume
    /// call later fails.
    /// </summary>
    void purchaseSucceededEvent(GooglePurchase purchase) {
		Debug.Log("purchaseSucceededEvent: " + purchase.productId);
        CompletePurchase(true, purchase.productId, false);
		
        // Only ticket and coin products, including "ticketcheap" and "mpcheap", are consumed,
        // which lets them be bought again. Balls, jerseys, crampons, modes and packs stay owned.
        if(purchase.productId.StartsWith("ticket") || purchase.productId.StartsWith("mp")) {
			GoogleIAB.consumeProduct(purchase.productId);
		}
		
		googleAnalytics.LogEvent( new EventHitBuilder()
            .SetEventCategory("Purchase")
            .SetEventAction(purchase.productId)
            .SetEventLabel("Success"));
    }

    /// <summary>
    /// Closes the wait box that ProductPurchase opened, so a failed or cancelled purchase doesn't
    /// leave the UI blocked.
    /// </summary>
    void purchaseFailedEvent(string error, int i) {
		MessageBox.Dismiss();
		Debug.Log("purchaseFailedEvent: " + error);
    }
	
    void consumePurchaseSucceededEvent(GooglePurchase purchase) {
		Debug.Log("consumePurchaseSucceededEvent: " + purchase.productId);
    }

    void consumePurchaseFailedEvent(string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
    }

	public void RestorePurchases() {
	}
	
	/// <summary>
	/// Every reward already claimed gets the same treatment: its button collider is turned off, its
	/// label reads OWNED and its sprite goes black. The flags are read again on every call, so a
	/// reward granted in OnApplicationPause shows up when that method calls back here.
	/// </summary>
	public void ButtonFree() {
		this.title.text = Localization.Get("FREE COIN");
		buyList.SetActive(false);
		freeList.SetActive(true);
		
		if(UserPrefs.GetInt("game_download",0) == 1) {
			freeList.transform.Find("watch/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("watch/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("watch/button").GetComponent<UISprite>().color = Color.black;
		}
		
		if(UserPrefs.GetInt("game_download2",0) == 1) {
			freeList.transform.Find("watch2/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("watch2/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("watch2/button").GetComponent<UISprite>().color = Color.black;
		}
		
		if(UserPrefs.GetInt("store_rating",0) == 1) {
			freeList.transform.Find("rate-us/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("rate-us/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("rate-us/button").GetComponent<UISprite>().color = Color.black;
		}
		
		if(UserPrefs.GetInt("fb_like",0) == 1) {
			freeList.transform.Find("like-us/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("like-us/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("like-us/button").GetComponent<UISprite>().color = Color.black;
		}
		
		// The login bonuses are read from Setting rather than UserPrefs, so they reflect whatever
		// state Setting holds in memory.
		if(Setting.loginBonusFacebook == 1) {
			freeList.transform.Find("login-facebook/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("login-facebook/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("login-facebook/button").GetComponent<UISprite>().color = Color.black;
		}
		
		if(Setting.loginBonusGoogle == 1) {
			freeList.transform.Find("login-google/button").GetComponent<BoxCollider>().enabled = false;
			freeList.transform.Find("login-google/button/Label").GetComponent<UILabel>().text = Localization.Get("OWNED");
			freeList.transform.Find("login-google/button").GetComponent<UISprite>().color = Color.black;
		}
	}
	
	public void ButtonCoin() {
		this.title.text = Localization.Get("BUY COIN");
		buyList.SetActive(true);
		freeList.SetActive(false);
	}
	
	public void DialogClose() {
		// StopAllCoroutines stops any coroutine still running on this behaviour while the close
		// animation plays.
		animation.Play("popup_close");
		dialogState = false;
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Opening always starts on the paid list, whichever tab was showing when the dialog was last
	/// closed.
	/// </summary>
	public void DialogOpen() {
		this.ButtonCoin();
		dialogState = true;
		animation.Play("popup_open");
	}
	
	/// <summary>
	/// Nothing is granted here. The tag and timestamp let OnApplicationPause pay the reward after
	/// the user returns from the page.
	/// </summary>
	public void BtnLike() {
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayOneShot(beepSound);
		Application.OpenURL("http://m.facebook.com/flickshoot");
		currentProduct = "fb_like";
		onAction = true;
		actionTime = Time.realtimeSinceStartup;
	}
	
	public void BtnRate() {	
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayOneShot(beepSound);
		currentProduct = "rate";
		Application.OpenURL("market://details?id=net.solnozo.flickshootusa");
		onAction = true;
		actionTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Login is handled by MenuScript. Without one, these buttons do nothing.
	/// </summary>
	public void BtnFacebookLogin() {
		if(menuScript != null) {
			menuScript.BtnFBLogin();
		}
	}
	
	public void BtnGoogleLogin() {
		if(menuScript != null) {
			menuScript.btnGoogleLogin();
		}
	}
	
	public void DownloadGame() {
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayOneShot(beepSound);
		Application.OpenURL(gameUrl);
		currentProduct = "download";
		onAction = true;
		actionTime = Time.realtimeSinceStartup;
	}
	
	public void DownloadGame2() {
		GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayOneShot(beepSound);
		Application.OpenURL(gameUrl2);
		currentProduct = "download2";
		onAction = true;
		actionTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// The product ID is the lowercased name of the tapped object, so an object named "StarterPack"
	/// buys "starterpack". Object names must match the store IDs.
	/// </summary>
	public void BuyPack(GameObject go) {
		string pack = go.name.ToLower();
        ProductPurchase(pack);
		
		googleAnalytics.LogEvent( new EventHitBuilder()
            .SetEventCategory("Purchase")
            .SetEventAction("Buy Pack")
            .SetEventLabel("Try " + pack));
	}
	
	public void BuyTicket(GameObject go) {
		string pack = go.name.ToLower();
		ProductPurchase(pack);
		
		googleAnalytics.LogEvent( new EventHitBuilder()
            .SetEventCategory("Purchase")
            .SetEventAction("Buy Ticket")
            .SetEventLabel("Try " + pack));
	}
	
	/// <summary>
	/// Builds the ID from the index, for example no=12 gives "ball12". CompletePurchase later
	/// parses that number back out.
	/// </summary>
	public void BtnBall(int no) {
		ProductPurchase("ball" + no.ToString());
	}
	
	public void BtnJersey(int no) {
		ProductPurchase("jersey" + no.ToString());
	}
	
	
	public void BtnCrampon(int no) {
		ProductPurchase("crampon" + no.ToString());
	}
	
	/// <summary>
	/// When IAP is not ready, the user gets an OK-only error and nothing is sent. Otherwise a wait
	/// box stays up until purchaseFailedEvent or CompletePurchase dismisses it.
	/// </summary>
	private void ProductPurchase(string productID) {
		if(!Setting.IAPReady) {
			MessageBox.Show(Localization.Get("MPConnError"), MessageBoxType.OnlyOk,AlertType.Warning);
			return;
		}
		MessageBox.Show(Localization.Get("pleasewait"), MessageBoxType.Wait,AlertType.Warning);
		GoogleIAB.purchaseProduct(productID);
	}
	

	public void BtnStarterPack() {
		ProductPurchase("starterpack");
	}
	
	public void BtnCoinPack() {
		ProductPurchase("mpcheap");
	}
	
	public void BtnTicketPack() {
		ProductPurchase("ticketcheap");
	}
	
	public void BtnCheapBall() {
		ProductPurchase("ballcheap");
	}
		
	/// <summary>
	/// Picks the reward by checking prefixes in order. Crampon, ball and jersey IDs carry their
	/// item number after the prefix. fromStart set to true skips the page change and leaves the
	/// wait box open. When didSucceed is false, only the dismiss at the end runs.
	/// </summary>
	public void CompletePurchase(bool didSucceed, string productID, bool fromStart) {
		
		Debug.Log("purchasing product " + productID + " result: " + didSucceed);
		if (didSucceed) {
			if (productID.StartsWith("crampon")) {
                // Skips the 7-character prefix: "crampon3" becomes 3. An ID with no number after
                // the prefix would make int.Parse throw.
                int no = int.Parse(productID.Substring(7));
                storeScript.CramponBuy(no,fromStart);
            }
			else {
				if (productID.StartsWith("ball")) {
                    // "ballcheap" has to be caught before parsing, since "cheap" is not a number.
                    // It opens ball 26 and selects it directly instead of going through
                    // StoreScript.
                    if(productID == "ballcheap") {
						UserPrefs.SetInt("Ball"+26+"_Open", 1);
                        Setting.storeBall[26].opened = 1;
                        Setting.currentBall = 26;
                    }
                    else {
                        int no = int.Parse(productID.Substring(4));
                        storeScript.BallBuy(no,fromStart);
                    }
                }
				else {
					if (productID.StartsWith("jersey")) {
						int no = int.Parse (productID.Substring (6));
						storeScript.JerseyBuy (no,fromStart);
					} else
					if (productID == "practiceMode" || productID == "practice_mode" || productID == "practice_subscription") {
						UserPrefs.SetInt ("practice_mode", 1);
						UserPrefs.SetInt("no_ads", 1);
						// After a purchase made in the menu, the user is taken back to the game
						// mode page so the new mode is visible.
						if (menuScript != null && !fromStart) {
							menuScript.BtnBack ();
							menuScript.ChangePage (MenuPages.GameModes);
						}
                    } else
					if (productID == "dribblingMode" || productID == "dribbling_mode" || productID == "dribbling_subscription") {
						UserPrefs.SetInt ("dribbling_mode", 1);
						UserPrefs.SetInt("no_ads", 1);
						if (menuScript != null && !fromStart) {
							menuScript.BtnBack ();
							menuScript.ChangePage (MenuPages.GameModes);
						}
                    } else
					if (productID.StartsWith ("mp")) {
						if (productID == "mp100000") {
							Setting.lastCoins += 100000;
						} else
						if (productID == "mp250000") {
							Setting.lastCoins += 250000;
							UserPrefs.SetInt("no_ads", 1);
						}  else
						if (productID == "mp500000") {
							Setting.lastCoins += 500000;
							UserPrefs.SetInt("no_ads", 1);
						} else
						if (productID == "mp1000000") {
							Setting.lastCoins += 1000000;
							UserPrefs.SetInt("no_ads", 1);
						} else
						if (productID == "mp5000000") {
							Setting.lastCoins += 5000000;
							UserPrefs.SetInt("no_ads", 1);
						} else if (productID == "mpcheap") {
							Setting.lastCoins += 250000;
							UserPrefs.SetInt("no_ads", 1);
							EndSalePackage();
						}
						
						// Updates the shown coin total to the new Setting.lastCoins.
						if(menuScript != null) {
							menuScript.RefreshUserInfo(false);
						}
					} else
					if (productID.StartsWith ("ticket")) {
						if (productID == "ticket5") {
							Setting.playerTicket += 5;
						} else if (productID == "ticket20") {
							Setting.playerTicket += 20;
						} else if (productID == "ticket50") {
							Setting.playerTicket += 50;
						} else if (productID == "ticket100") {
							Setting.playerTicket += 100;
						} else if (productID == "ticketcheap") {
							Setting.playerTicket += 20;
							UserPrefs.SetInt("no_ads", 1);
							EndSalePackage();
						}
						
						if(menuScript != null) {
							menuScript.RefreshUserInfo(false);
						}
					}else if (productID == "starterpack") {
						UserPrefs.SetInt("no_ads", 1);
						Setting.playerTicket += 10;
						Setting.lastCoins += 100000;
						
						storeScript.BallBuy(11, true);
						EndSalePackage();
					}
				}
			}
		}
		
		// Closes the wait box for both success and failure, except when fromStart is true.
		if(!fromStart) {
			MessageBox.Dismiss();
		}
    }
	
	/// <summary>
	/// Clears the sale in memory and in UserPrefs, and resets the sale button to None. It looks up
	/// the SalesWindow and ButtonSale objects by name, so both must exist in the scene.
	/// </summary>
	void EndSalePackage() {
		GameObject.Find("SalesWindow").GetComponent<SalesWindow>().BtnCloseTicket();
		Setting.currentSalePackage = SalePackage.None;
		Setting.salePackageEndTime = 0;
		
		UserPrefs.SetInt("currentSalePackage",(int)Setting.currentSalePackage);
		UserPrefs.SetInt("salePackageEndTime",Setting.salePackageEndTime);
		
		GameObject.Find("ButtonSale").GetComponent<Sales>().SetPackage(SalePackage.None);
		
		if(menuScript != null) {
			menuScript.RefreshUserInfo(false);
		}
	}
	
	/// <summary>
	/// Logged as a "practice_mode" attempt, but the subscription ID is what gets bought.
	/// CompletePurchase accepts either.
	/// </summary>
	public void BuyPracticeMode() {
		googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Purchase")
            .SetEventAction("practice_mode")
            .SetEventLabel("Try"));
		
		ProductPurchase("practice_subscription");
	}
	
	public void BuyDribblingMode() {
		googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Purchase")
            .SetEventAction("dribbling_mode")
            .SetEventLabel("Try"));
		ProductPurchase("dribbling_subscription");
	}
	
	/// <summary>
	/// Unity calls this with paused false when the app comes back to the foreground. Only the first
	/// resume after a tap is checked, because onAction is cleared at once.
	/// </summary>
	public void OnApplicationPause(bool paused) 
	{
		if(!paused && onAction) {
			// Converts the stored start time into elapsed seconds. For example, a tap at 100.0 and
			// a return at 115.5 gives 15.5, which pays out.
			actionTime = Time.realtimeSinceStartup - actionTime;
			onAction = false;
			// Ten seconds or less away earns nothing, and the action has to be tapped again.
			if(actionTime > 10) {
				if(currentProduct == "rate") {
					//Rate
					if(UserPrefs.GetInt("store_rating",0) == 1) {
						if(menuScript != null) {
							menuScript.menuFooter.HideRateGift();
						}
						return;
					} else {
						UserPrefs.SetInt("store_rating",1);
						UserPrefs.SetInt("Rated",1);
						Setting.lastCoins += 5000;
						
						googleAnalytics.LogEvent( new EventHitBuilder()
		 		                       		 .SetEventCategory("Purchase")
				             		         .SetEventAction("Rate Button")
		  		                       		 .SetEventLabel("Success"));
						
						if(menuScript != null) {
							menuScript.menuFooter.HideRateGift();
						}
					}
				} else
				if(currentProduct == "download") {
					UserPrefs.SetInt("game_download",1);
					Setting.lastCoins += 5000;
					
					googleAnalytics.LogEvent( new EventHitBuilder()
									 		 .SetEventCategory("Purchase")
							                 .SetEventAction("Game Download")
									         .SetEventLabel("Success"));
				} else
				if(currentProduct == "download2") {
					UserPrefs.SetInt("game_download2",1);
					Setting.lastCoins += 5000;
					
					googleAnalytics.LogEvent( new EventHitBuilder()
									 		 .SetEventCategory("Purchase")
							                 .SetEventAction("Game Download 2")
									         .SetEventLabel("Success"));
				} else
				if(currentProduct == "fb_like") {
					UserPrefs.SetInt("fb_like",1);
					Setting.lastCoins += 5000;
					
					googleAnalytics.LogEvent( new EventHitBuilder()
									 		 .SetEventCategory("Purchase")
							                 .SetEventAction("Facebook Like")
									         .SetEventLabel("Success"));
				}
				
				if(menuScript != null) {
					menuScript.RefreshUserInfo(false);
				}
				// Redraws the free list so the button just rewarded shows as OWNED.
				this.ButtonFree();
			}
		}
	}
}
