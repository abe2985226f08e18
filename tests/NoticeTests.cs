/*
 * Checks how server notices appear in the message box: mapped error keys, plain messages, version
 * and room-full notices, server shutdown, a dropped link and the ping timeout. Notice clears any
 * open box before each line, so every check reads the text of the new one.
 */
using UnityEngine;
using Xunit;

public class NoticeTests : Online
{
	/// <summary>
	/// The open box is dismissed first, so the wait below cannot match a box left over from an
	/// earlier notice.
	/// </summary>
	string Notice(string line)
	{
		MessageBox.Dismiss();
		server.Send(line);
		Until(() => Shown("MessageBox/window"));
		return Text("MessageBox/window/label");
	}

	[Fact]
	public void ServerNoticesShowTheirText()
	{
		LogIn();
		// The error key MPRoomFull is turned into readable text.
		Assert.Equal("This room is full.", Notice("{'t':'error','message':'MPRoomFull'}"));
		Assert.Equal("Hello players", Notice("{'t':'message','message':'Hello players'}"));
		Assert.Equal("A new version is available. Please update the game.", Notice("{'t':'update'}"));
		Assert.Equal("This room is full.", Notice("{'t':'room_full'}"));
		// A ping is answered with pong, and no box is shown.
		server.Send("{'t':'ping'}");
		server.Read("pong");
		Assert.Equal("You do not have enough coins for this room. Do you want to buy more?", Notice("{'t':'less_coin'}"));
		// OK on the low-coin notice opens the shop.
		Tap("MessageBox", "BtnOk");
		Assert.Equal("popup_open", Get<Animation>("Purchase").lastPlayed);
	}

	[Fact]
	public void AnUnknownErrorKeyIsShownAsItCame()
	{
		LogIn();
		// A key with no mapping is shown as received.
		Assert.Equal("Try again later", Notice("{'t':'error','message':'Try again later'}"));
	}

	[Fact]
	public void ServerClosedEndsTheConnection()
	{
		LogIn();
		Assert.Equal("The server is closed for maintenance.", Notice("{'t':'server_closed'}"));
		Frames(0.1f);
		Assert.Null(GameObject.Find("MultiPlayer"));
		// ReadsEnd being true shows the client closed its side of the link.
		Assert.True(server.ReadsEnd());
	}

	[Fact]
	public void ALostLinkInTheMenuShowsTheConnectionError()
	{
		LogIn();
		server.Close();
		Until(() => Shown("MessageBox/window"));
		Assert.Equal("Could not connect. Please check your connection and try again.", Text("MessageBox/window/label"));
		Frames(0.1f);
		Assert.Null(GameObject.Find("MultiPlayer"));
	}

	[Fact]
	public void NoPingFor15SecondsDropsTheLink()
	{
		LogIn();
		server.Send("{'t':'ping'}");
		server.Read("pong");
		// 14.5 s after the last ping the link is still up.
		Frames(14.5f);
		Assert.False(Shown("MessageBox/window"));
		Frames(1);
		// By 15.5 s without a ping the client reports the connect error.
		Assert.Equal("Could not connect. Please check your connection and try again.", Text("MessageBox/window/label"));
	}

	[Fact]
	public void ChangeNameThenDisconnect()
	{
		LogIn();
		// Changing the name sends info_changed to the server.
		Player.SetName("Ann");
		server.Read("info_changed");
		Player.Disconnect();
		Frames(0.1f);
		Assert.Null(GameObject.Find("MultiPlayer"));
		Assert.True(server.ReadsEnd());
	}
}
