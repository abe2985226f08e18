/*
 * Checks menu widgets that need no server: the quit window, the rank-up banner, the replay list in
 * PlayerPrefs with its delete prompt and replay loading, and the scaling of scroll-view items by
 * distance from the centre.
 */
using UnityEngine;
using Xunit;

public class ScreenTests : Scene
{
	[Fact]
	public void QuitScreenOpensClosesAndQuits()
	{
		QuitScreen quit = Get<QuitScreen>("QuitScreen");
		Tap("QuitScreen", "BtnOpen");
		Assert.True(quit.isWindowOpen);
		Assert.Equal("popup_open", quit.animation.lastPlayed);
		Tap("QuitScreen", "BtnClose");
		Assert.False(quit.isWindowOpen);
		Assert.Equal("popup_close", quit.animation.lastPlayed);
		Tap("QuitScreen", "QuitYes");
		// QuitYes opens Setting.quitGameUrl, while QuitNo sets quitRequested.
		Assert.True(Logged("OpenURL " + Setting.quitGameUrl));
		Tap("QuitScreen", "QuitNo");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void RankUpShowsTheNewRankThenHides()
	{
		// Rank 7 picks the sprite rank_7.
		Get<RankUp>("RankUp").AnimStart(7, "Professional");
		foreach (string part in new[] { "flare", "title", "bg", "label", "rank" })
			Assert.True(Shown("RankUp/" + part));
		Assert.Equal("Professional", Text("RankUp/label"));
		Assert.Equal("rank_7", Get<UISprite>("RankUp/rank").spriteName);
		Assert.Equal("rank_up", Get<Animation>("RankUp").lastPlayed);
		Assert.True(Logged("PlayOneShot tada"));
		Tap("RankUp", "AnimEnd");
		// AnimEnd hides the banner parts shown at the start.
		Assert.False(Shown("RankUp/flare") || Shown("RankUp/rank"));
	}

	[Fact]
	public void ReplaysListLoadAndDelete()
	{
		Tap("Replays", "Show");
		Assert.True(Shown("Replays/list/empty"));
		Tap("Replays", "Hide");
		// The list is read from ReplayCount and ReplayN_Name keys; Replay0 has no stadium key.
		PlayerPrefs.SetInt("ReplayCount", 2);
		PlayerPrefs.SetString("Replay0_Name", "Long shot");
		PlayerPrefs.SetString("Replay1_Name", "Free kick");
		PlayerPrefs.SetInt("Replay1_Stadium", 3);
		Tap("Replays", "Show");
		// Rows are numbered from 1, so index 0 is shown as "1)".
		Assert.Equal("1) Long shot", Text("Replays/list/offset/0/Text"));
		Assert.Equal("2) Free kick", Text("Replays/list/offset/1/Text"));
		Assert.False(Shown("Replays/list/empty"));

		Tap("Replays", "BtnDelete");
		Assert.Equal("Delete all replays?", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnOk");
		Frames(0.1f);
		Assert.Equal(0, PlayerPrefs.GetInt("ReplayCount"));
		// Deleting clears the names as well as the count.
		Assert.Equal("", PlayerPrefs.GetString("Replay1_Name"));
		Assert.True(Shown("Replays/list/empty"));
		Assert.False(Shown("Replays/list/offset/0"));
	}

	[Fact]
	public void ReplayRowLoadsTheGameInReplayMode()
	{
		PlayerPrefs.SetInt("ReplayCount", 2);
		PlayerPrefs.SetInt("Replay1_Stadium", 3);
		Tap("Replays", "Show");
		Tap("Replays", "BtnReplayItem", "@Replays/list/offset/1");
		Frames(0.1f);
		Assert.Equal("Game", Engine.loadedLevel);
		Assert.True(Setting.replayMode);
		// Row 1 sets replayNo 1 and takes its stadium, 3, from Replay1_Stadium.
		Assert.Equal(1, Setting.replayNo);
		Assert.Equal(3, Setting.currentStadium);
	}

	[Fact]
	public void ScrollViewShrinksItemsAwayFromTheCentre()
	{
		Frames(0.1f);
		// item1 sits at the centre at full scale, and its neighbours on either side shrink to
		// 0.875.
		Assert.Equal(1f, GameObject.Find("ScrollView/item1").transform.localScale.x);
		Assert.Equal(0.875f, GameObject.Find("ScrollView/item2").transform.localScale.x, 3);
		Assert.Equal(0.875f, GameObject.Find("ScrollView/item0").transform.localScale.x, 3);
		// Two widths away or more, an item keeps its scale.
		Assert.Equal(1f, GameObject.Find("ScrollView/item3").transform.localScale.x);
	}
}
