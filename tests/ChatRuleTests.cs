/*
 * Sends chat through the SendMsg RPC as the player and checks the newest bubble: line breaks,
 * tagged text shown at once, and an older bubble giving way to a newer one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ChatRuleTests : GameTest
{
	int ViewID;

	void Room()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		ViewID = Scene.BuildPlayer(new Vector3(0, 1, 100)).GetComponent<PhotonView>().viewID;
		PlayerLoop.Step();
	}

	ChatMsg Say(string Text)
	{
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, ViewID, Text, 0f, false);
		PlayerLoop.Step();
		List<ChatMsg> Messages = Scene.ChatMessages();
		return Messages[Messages.Count - 1];
	}

	static string Shown(ChatMsg Message)
	{
		return Scene.Visible(Message.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void LongLineBreaksAtASpaceAndSectionSignAlways()
	{
		Room();
		// The break falls at the space after the 20 a's and at the section sign, giving three
		// lines.
		ChatMsg Message = Say(new string('a', 20) + " b§c d");
		PlayerLoop.Run(1);
		Assert.True(Message.IsShowingFullText);
		Assert.Equal(new string('a', 20) + "\nb\nc d", Shown(Message));
	}

	[Fact]
	public void TextWithTagsShowsAtOnce()
	{
		Room();
		ChatMsg Message = Say("<b>Ha</b> ha ha");
		Assert.True(Message.IsShowingFullText);
		Assert.Equal("Ha ha ha", Shown(Message));
	}

	[Fact]
	public void NewerBubblePushesTheOlderAway()
	{
		Room();
		ChatMsg Older = Say("first");
		PlayerLoop.Run(1);
		Assert.Equal(2, Older.state);

		ChatMsg Newer = Say("second");
		// Time.time < 3 bounds the wait; the older bubble goes from state 2 to 3 and compares
		// equal to null 0.5 seconds later, while the newer one stays.
		while(Older.state == 2 && Time.time < 3)
		{
			PlayerLoop.Step();
		}
		Assert.Equal(3, Older.state);
		Assert.NotEqual(3, Newer.state);
		PlayerLoop.Run(0.5f);
		Assert.True(Older == null);
		Assert.True(Newer != null);
	}
}
