/*
 * Checks the coin shop: switching panels, free coins for leaving the app more than ten seconds and
 * only once, login bonuses, billing not ready, an unpaid purchase, and what each paid product
 * grants. Away pauses and resumes the app around a stretch of frames, the way free-coin offers are
 * checked. Buy taps a purchase and then runs a frame so the result lands before the assertions.
 */
using UnityEngine;
using Xunit;

public class ShopTests : Scene
{
	static void Away(float seconds)
	{
		// Pause and resume both go through OnApplicationPause on the shop object.
		GameObject.Find("Purchase").SendMessage("OnApplicationPause", true);
		Frames(seconds);
		GameObject.Find("Purchase").SendMessage("OnApplicationPause", false);
	}

	static void Buy(string method, params string[] args)
	{
		Tap("Purchase", method, args);
		// Gives the purchase result time to apply before checks.
		Frames(0.1f);
	}

	[Fact]
	public void OpenAndCloseTheShop()
	{
		Tap("MenuScript", "BtnGetCoins");
		Assert.Equal("BUY COIN", Text("Purchase/Title"));
		Assert.Equal("popup_open", Get<Animation>("Purchase").lastPlayed);
		Tap("Purchase", "ButtonFree");
		Assert.Equal("FREE COIN", Text("Purchase/Title"));
		Assert.False(Shown("Purchase/BuyList"));
		Tap("Purchase", "ButtonCoin");
		Assert.True(Shown("Purchase/BuyList") && !Shown("Purchase/FreeList"));
		Tap("Purchase", "DialogClose");
		Assert.Equal("popup_close", Get<Animation>("Purchase").lastPlayed);
	}

	[Fact]
	public void FreeCoinsAfterMoreThanTenSecondsAway()
	{
		Tap("Purchase", "DownloadGame");
		Assert.True(Logged("OpenURL market://details?id=net.solnozo.mushboom"));
		// 10.5 s away passes the ten-second limit and grants 5000.
		Away(10.5f);
		Assert.Equal(5000, Setting.lastCoins);
		Assert.Equal("5000", Text("Header/CoinLabel"));
		Assert.Equal("OWNED", Text("Purchase/FreeList/watch/button/Label"));
		// A granted offer reads OWNED and its button's collider is turned off.
		Assert.False(Get<BoxCollider>("Purchase/FreeList/watch/button").enabled);
		// Going away again pays nothing more.
		Away(11);
		Assert.Equal(5000, Setting.lastCoins);
	}

	[Fact]
	public void BackWithinTenSecondsGivesNothing()
	{
		Tap("Purchase", "BtnLike");
		Assert.True(Logged("OpenURL http://m.facebook.com/flickshoot"));
		// 9 s is under the limit, so nothing is paid or stored.
		Away(9);
		Assert.Equal(0, Setting.lastCoins);
		Assert.Equal(0, PlayerPrefs.GetInt("fb_like"));
	}

	[Fact]
	public void RatingPaysOnce()
	{
		Tap("Purchase", "BtnRate");
		Away(11);
		Assert.Equal(5000, Setting.lastCoins);
		// A paid rating also hides the rate gift in the footer.
		Assert.False(Shown("Footer/MainFooter/rate-gift"));
		Tap("Purchase", "BtnRate");
		Away(11);
		Assert.Equal(5000, Setting.lastCoins);
	}

	[Fact]
	public void SignInsEarnTheLoginBonus()
	{
		// Clears both bonus flags so each sign-in can be seen turning its row to OWNED.
		Setting.loginBonusFacebook = Setting.loginBonusGoogle = 0;
		Tap("Purchase", "BtnFacebookLogin");
		Tap("Purchase", "ButtonFree");
		Assert.Equal("OWNED", Text("Purchase/FreeList/login-facebook/button/Label"));
		Assert.Equal("FREE", Text("Purchase/FreeList/login-google/button/Label"));
		Tap("Purchase", "BtnGoogleLogin");
		Tap("Purchase", "ButtonFree");
		Assert.Equal("OWNED", Text("Purchase/FreeList/login-google/button/Label"));
	}

	[Fact]
	public void BuyingBeforeBillingIsReadyShowsTheConnectionError()
	{
		Setting.IAPReady = false;
		Tap("Purchase", "BtnBall", "7");
		Assert.Equal("Could not connect. Please check your connection and try again.", Text("MessageBox/window/label"));
		// With billing not ready, no purchase request is made.
		Assert.False(Logged("purchaseProduct"));
	}

	[Fact]
	public void AnUnpaidPurchaseClosesTheWaitAndGrantsNothing()
	{
		Assert.True(Setting.IAPReady);
		Tap("Purchase", "BtnStarterPack");
		Assert.Equal("Please wait...", Text("MessageBox/window/label"));
		// The wait box has no OK button and closes by itself.
		Assert.False(Shown("MessageBox/window/ok"));
		Frames(0.1f);
		Assert.False(Shown("MessageBox/window"));
		Assert.Equal(0, Setting.lastCoins);
		Assert.Equal(0, Setting.playerTicket);
		Assert.Equal(0, PlayerPrefs.GetInt("no_ads"));
	}

	[Fact]
	public void PaidPurchasesGrantEachFamily()
	{
		// Marks purchases as paid so each grant can be checked.
		GoogleIAB.SetPaidForTest(true);
		Setting.currentBall = Setting.currentJersey = Setting.currentCrampon = 0;
		Buy("BtnBall", "7");
		Assert.Equal(7, Setting.currentBall);
		// Buying a ball opens it in Setting and in PlayerPrefs, and then selects it.
		Assert.Equal(1, Setting.storeBall[7].opened);
		Assert.Equal(1, PlayerPrefs.GetInt("Ball7_Open"));
		Buy("BtnJersey", "8");
		Assert.Equal(8, Setting.currentJersey);
		Assert.Equal(1, PlayerPrefs.GetInt("Jersey8_Open"));
		Buy("BtnCrampon", "2");
		Assert.Equal(2, Setting.currentCrampon);
		Assert.Equal(1, Setting.storeCrampon[2].opened);
		// The cheap ball is ball 26.
		Buy("BtnCheapBall");
		Assert.Equal(26, Setting.currentBall);
		Assert.Equal(1, PlayerPrefs.GetInt("Ball26_Open"));

		// The "@" argument names a new object whose name is the product; it is consumed under the
		// lower-case id.
		Buy("BuyPack", "@" + new GameObject("MP100000").name);
		Assert.Equal(100000, Setting.lastCoins);
		Assert.True(Logged("consumeProduct mp100000"));
		// A coin pack does not remove ads.
		Assert.Equal(0, PlayerPrefs.GetInt("no_ads"));
		Buy("BuyTicket", "@" + new GameObject("Ticket50").name);
		Assert.Equal(50, Setting.playerTicket);
		Assert.True(Logged("consumeProduct ticket50"));
		Assert.Equal("100000", Text("Header/CoinLabel"));

		Buy("BtnStarterPack");
		// The starter pack adds 100000 coins (100000 → 200000) and 10 tickets (50 → 60).
		Assert.Equal(200000, Setting.lastCoins);
		Assert.Equal(60, Setting.playerTicket);
		Assert.Equal(1, Setting.storeBall[11].opened);
		// It opens ball 11 but keeps ball 26 selected.
		Assert.Equal(26, Setting.currentBall);
		Assert.False(Shown("ButtonSale/button"));
		Assert.Equal("popup_close", Get<Animation>("SalesWindow").lastPlayed);
		// Unlike the coin pack, it sets no_ads, and it hides the sale button too.
		Assert.Equal(1, PlayerPrefs.GetInt("no_ads"));
		Buy("BtnCoinPack");
		// The coin pack adds 250000: 200000 → 450000.
		Assert.Equal(450000, Setting.lastCoins);
		Buy("BtnTicketPack");
		// The ticket pack adds 20: 60 → 80.
		Assert.Equal(80, Setting.playerTicket);

		Buy("BuyPracticeMode");
		Assert.Equal(1, PlayerPrefs.GetInt("practice_mode"));
		// Buying practice mode shows the game-mode screen.
		Assert.True(Shown("GameModes"));
		Buy("BuyDribblingMode");
		Assert.Equal(1, PlayerPrefs.GetInt("dribbling_mode"));
		Assert.False(Shown("MessageBox/window"));
	}
}
