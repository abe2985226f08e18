/*
 * Drives the logged-in client through friend invitations with the scripted server, checking what
 * the message box shows and which packets the client sends back. Each test pushes or triggers
 * invitation packets, waits on a condition, then asserts on the box's label and buttons or on
 * fields of a packet read from the server. Setting.lastCoins decides whether accepting joins the
 * game: with 100 the client accepts, with 99 the accept turns into a reject and an offer to buy
 * coins.
 */
using UnityEngine;
using Xunit;

public class InvitationTests : Online
{
	/// <summary>
	/// p2, named Alex, invites this player; the client's answers to it must carry p2 back as
	/// owner_id.
	/// </summary>
	const string Invite = "{'t':'invite_user','user_id':'p2','name':'Alex'}";

	[Fact]
	public void InviteAFriendAndAnswerInvitations()
	{
		LogIn();
		Tap("MultiMenu", "SwitchToFriends");
		Program.Tap("MultiMenu/FriendsMenu/FriendsScroll/Grid/p2/play-button", "OnClick", new string[0]);
		Assert.Equal("p2", server.Read("create_invitation")["invite_id"]);
		// While the friend has not answered, the box offers only cancel, and cancelling withdraws
		// the invitation.
		server.Send("{'t':'invite_wait','name':'Alex'}");
		Until(() => Shown("MessageBox/window/cancel"));
		Assert.False(Shown("MessageBox/window/ok"));
		Tap("MessageBox", "BtnCancel");
		server.Read("cancel_invitation");

		server.Send(Invite);
		Until(() => Shown("MessageBox/window"));
		Assert.Equal("Alex invites you to a game. Do you accept?", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnCancel");
		Assert.Equal("p2", server.Read("reject_invitation")["owner_id"]);

		Setting.lastCoins = 100;
		server.Send(Invite);
		Until(() => Shown("MessageBox/window"));
		Tap("MessageBox", "BtnOk");
		server.Read("accept_invitation");
		Assert.Equal("Waiting for the other player...", Text("MessageBox/window/label"));

		// The invited player never tapped a room: the stake labels count down from the scene's text.
		server.Send(GameInfo("game_info", Players));
		Until(() => Player.CurrentGame != null);
		// After seven more frames the client must have sent ready, and nothing may have logged an
		// exception.
		Frames(7);
		server.Read("ready");
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void AcceptingShortOfCoinsAsksToBuyAndRejects()
	{
		LogIn();
		Setting.lastCoins = 99;
		server.Send(Invite);
		Until(() => Shown("MessageBox/window"));
		Tap("MessageBox", "BtnOk");
		Assert.Equal("p2", server.Read("reject_invitation")["owner_id"]);
		Assert.Equal("You do not have enough coins. Do you want to buy more?", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnOk");
		Assert.Equal("popup_open", Get<Animation>("Purchase").lastPlayed);
	}

	[Fact]
	public void UnansweredInvitationOffersAnotherGame()
	{
		LogIn();
		Player.CreateInvitation("p2");
		server.Read("create_invitation");
		server.Send("{'t':'invite_timeout','name':'Alex'}");
		Until(() => Shown("MessageBox/window"));
		Assert.Equal("Alex did not answer. Do you want to play with someone else?", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnOk");
		Assert.Equal("0", server.Read("enter_room")["room_id"]);
	}

	[Fact]
	public void MissedInvitationIsTold()
	{
		LogIn();
		server.Send(Invite);
		server.Send("{'t':'invite_timeout','name':'Alex'}");
		// Waits for the notice's own text, since the invitation sent just before opens the box
		// first.
		Until(() => Shown("MessageBox/window") && Text("MessageBox/window/label") == "You missed an invitation from Alex.");
		Assert.False(Shown("MessageBox/window/cancel"));
	}

	[Theory]
	[InlineData("invite_rejected", "Your invitation was rejected.")]
	[InlineData("invite_failed", "The invitation could not be delivered.")]
	[InlineData("invite_busy", "Your friend is playing another game.")]
	[InlineData("invite_offline", "Your friend is offline.")]
	public void InvitationNoticesShowTheirBox(string type, string text)
	{
		LogIn();
		server.Send("{'t':'" + type + "'}");
		Until(() => Shown("MessageBox/window"));
		Assert.Equal(text, Text("MessageBox/window/label"));
	}
}
