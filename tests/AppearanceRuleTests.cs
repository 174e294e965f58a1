/*
 * Drives the hub's appearance station with simulated key presses and checks its menu text and the
 * player's renderer material. Hub builds a level-0 scene with the station at (0, 2, 0) and the
 * player at the given x, then runs two seconds; x 1 puts the player at the open menu and x 20
 * leaves it shut. The selected row is the one in square brackets.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AppearanceRuleTests : GameTest
{
	Hub_Appearance Station;
	Player _Player;

	void Hub(float PlayerX, params string[] Skins)
	{
		NewScene(0);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(0, "Hub");
		if(Skins.Length > 0)
		{
			// Saved before the station and player are built, so the list is already there when
			// they start.
			ES3.Save("UnlockedSkins", new List<string>(Skins), MainNetwork._ES3Settings);
		}
		Station = Scene.BuildAppearanceStation(new Vector3(0, 2, 0));
		_Player = Scene.BuildPlayer(new Vector3(PlayerX, 2, 0));
		PlayerLoop.Run(2);
	}

	void Press(KeyCode Key)
	{
		Input.Press(Key);
		// The stub's Input.Press holds the key for one frame only, so each call is a single
		// key-down followed by 0.3 seconds for the menu to react.
		PlayerLoop.Run(0.3f);
	}

	string Menu()
	{
		return Scene.Visible(Station._TextMesh.text);
	}

	[Fact]
	public void UpOnTheTopRowStaysThere()
	{
		Hub(1);
		Assert.Contains("[ < Color: 0 > ]", Menu());
		Press(KeyCode.UpArrow);
		Press(KeyCode.DownArrow);
		Assert.Contains("[ < Skin: Default > ]", Menu());
	}

	[Fact]
	public void SkinRowWrapsBothWays()
	{
		Hub(1, "Default", "Camo", "Gold");
		Press(KeyCode.DownArrow);
		Assert.Contains("< Skin Color: N/A >", Menu());
		Assert.Contains("< Skin Intensity: N/A >", Menu());

		Press(KeyCode.LeftArrow);
		Assert.Contains("[ < Skin: Gold > ]", Menu());
		Assert.Equal("Gold", _Player._Animation_Renderer.sharedMaterial.name);
		Assert.Contains("< Skin Color: White >", Menu());
		Assert.Contains("< Skin Intensity: 1 >", Menu());

		Press(KeyCode.RightArrow);
		Assert.Contains("[ < Skin: Default > ]", Menu());
		Assert.Equal("Default", _Player._Animation_Renderer.sharedMaterial.name);
	}

	[Fact]
	public void MenuOpensOnTheSkinWorn()
	{
		Hub(20, "Default", "Camo", "Gold");
		_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, "Gold", 0f, 1f);
		_Player.transform.position = new Vector3(1, 2, 0);
		PlayerLoop.Run(1);
		Assert.Contains("[ < Color: 0 > ]", Menu());
		Assert.Contains("< Skin: Gold >", Menu());
		Assert.Equal("Gold", _Player._Animation_Renderer.sharedMaterial.name);
	}

	[Fact]
	public void ReturnClosesOnlyOnClose()
	{
		Hub(1);
		Press(KeyCode.Return);
		Assert.NotNull(MainNetwork.DoCustomize);

		// Four downs from the top row reach Close, the fifth row.
		for(int i = 0; i < 4; i++)
		{
			Press(KeyCode.DownArrow);
		}
		Assert.Contains("[ Close ]", Menu());
		// Pressed and stepped by hand to check that one frame ends customizing; the next step
		// shows the closed, percentage text.
		Input.Press(KeyCode.Return);
		PlayerLoop.Step();
		Assert.Null(MainNetwork.DoCustomize);
		PlayerLoop.Step();
		Assert.Contains("0%", Menu());
		Assert.DoesNotContain("Close", Menu());
	}

	[Fact]
	public void SkinWithoutMaterialIsDroppedFromTheSave()
	{
		Hub(20, "Default", "Ghost", "Camo");
		Assert.Equal(new List<string> { "Default", "Camo" }, ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings));
		Assert.Contains("25%", Menu());
	}
}
