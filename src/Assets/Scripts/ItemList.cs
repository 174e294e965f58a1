/*
 * Static item catalog. Each entry's index is its item ID, and its dictionary holds an icon name, a
 * display name, a rarity and optional stat keys. The static constructor attaches a loaded texture
 * to every entry. Unlocked IDs are loaded and saved through ES3 with MainNetwork's settings.
 * GetStatText turns whichever stat keys an entry has into rich-text lines. SetCorruptItems rerolls
 * CorruptData stats from a seed stored as a room property, so every client that reads the same
 * seed gets the same numbers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemList
{
	/// <summary>
	/// An entry's position is its ID: ItemNameToID, saved unlock lists and SpawnItem's ItemID all
	/// refer to items by index, so inserting or reordering entries changes what stored IDs mean.
	/// Value types must match the casts in GetStatText: Damage and Speed are floats, MaxHealth and
	/// Bombs are ints, and SynergyResult is an object array holding a string then an int.
	/// </summary>
	public static List<Dictionary<string, object>> Items = new List<Dictionary<string, object>> ()
	{
		new Dictionary<string, object> () { { "Icon", "HealingHeart" }, { "Name", "Healing Heart" }, { "Rarity", 0 }, { "MaxHealth", 1 }, { "Text", "Heals you fully" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "LaserCannon" }, { "Name", "Laser Cannon" }, { "Rarity", 10 }, { "Text", "Active: fires a laser beam" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "GlitchChests" }, { "Name", "Glitch Chests" }, { "Rarity", 1 }, { "Text", "Chests hold glitched loot" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "MoneyPower" }, { "Name", "Money Power" }, { "Rarity", 1 }, { "Text", "More coins, more damage" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "SwirlShots" }, { "Name", "Swirl Shots" }, { "Rarity", 1 }, { "Text", "Shots swirl around" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "TNT" }, { "Name", "TNT" }, { "Rarity", 1 }, { "Bombs", 5 }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "HeadPlant" }, { "Name", "Head Plant" }, { "Rarity", 2 }, { "Text", "A plant shoots with you" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "Multithreading" }, { "Name", "Multithreading" }, { "Rarity", 2 }, { "Text", "Two shots at once" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "CrazyBombs" }, { "Name", "Crazy Bombs" }, { "Rarity", 1 }, { "Bombs", 3 }, { "Text", "Bombs burst into cluster bombs" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "DemonicScepter" }, { "Name", "Demonic Scepter" }, { "Rarity", 2 }, { "Damage", 1.5f }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "Death" }, { "Name", "Death" }, { "Rarity", 10 }, { "Text", "Active: kills the room's enemies" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "IceCube" }, { "Name", "Ice Cube" }, { "Rarity", 1 }, { "Text", "Shots freeze enemies" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "MimicsCurse" }, { "Name", "Mimic's Curse" }, { "Rarity", 2 }, { "Text", "Chests may bite back" }, { "Locked", true } },
		new Dictionary<string, object> () { { "Icon", "ExplosiveLove" }, { "Name", "Explosive Love" }, { "Rarity", 1 }, { "Text", "Hearts explode" }, { "Locked", true } },
		new Dictionary<string, object> () { { "Icon", "UltimateCorruption" }, { "Name", "Ultimate Corruption" }, { "Rarity", 20 }, { "SynergyResult", new object[] { "Corruption", 3 } }, { "Text", "Corrupts the whole world" }, { "Locked", true }, { "DontUnlockExp", true } },
		new Dictionary<string, object> () { { "Icon", "Malbyte" }, { "Name", "Malbyte" }, { "Rarity", 999 }, { "Text", "+1 Upgrade Currency" } },
		new Dictionary<string, object> () { { "Icon", "TwitchBits" }, { "Name", "Twitch Bits" }, { "Rarity", 999 }, { "Text", "XXX sends a drone" } },
		new Dictionary<string, object> () { { "Icon", "CorruptData" }, { "Name", "Corrupt Data" }, { "Rarity", 0 }, { "Synergy", "Corruption" } },
		new Dictionary<string, object> () { { "Icon", "SpikedPendant" }, { "Name", "Spiked Pendant" }, { "Rarity", 1 }, { "SpikedPendant", true }, { "Damage", 2f }, { "Locked", true } },
		new Dictionary<string, object> () { { "Icon", "Zapper" }, { "Name", "Zapper" }, { "Rarity", 10 }, { "Text", "Active: zaps enemies nearby" } },
		new Dictionary<string, object> () { { "Icon", "GlitchBlade" }, { "Name", "Glitch Blade" }, { "Rarity", 1 }, { "Synergy", "Corruption" }, { "Damage", 0.5f } },
		new Dictionary<string, object> () { { "Icon", "VirusCore" }, { "Name", "Virus Core" }, { "Rarity", 2 }, { "Synergy", "Corruption" }, { "Damage", 1f } },
		new Dictionary<string, object> () { { "Icon", "Sharpener" }, { "Name", "Sharpener" }, { "Rarity", 0 }, { "Damage", 1f } },
		new Dictionary<string, object> () { { "Icon", "BombBag" }, { "Name", "Bomb Bag" }, { "Rarity", 0 }, { "Bombs", 2 } },
		new Dictionary<string, object> () { { "Icon", "HeartContainer" }, { "Name", "Heart Container" }, { "Rarity", 1 }, { "MaxHealth", 1 } },
		new Dictionary<string, object> () { { "Icon", "GoldenTooth" }, { "Name", "Golden Tooth" }, { "Rarity", 0 }, { "Text", "Enemies drop more coins" }, { "Locked", true } },
		new Dictionary<string, object> () { { "Icon", "RubberBall" }, { "Name", "Rubber Ball" }, { "Rarity", 1 }, { "Text", "Shots bounce off walls" }, { "Locked", true } },
		new Dictionary<string, object> () { { "Icon", "SpeedBoots" }, { "Name", "Speed Boots" }, { "Rarity", 1 }, { "Speed", 1f }, { "Locked", true } }
	};

	/// <summary>
	/// Replaced, not filled in place, by Load_UnlockedItems and Save_UnlockedItems.
	/// </summary>
	public static List<int> UnlockedItems = new List<int> ();

	/// <summary>
	/// Runs once, before ItemList is first used. Each entry gains IconTex from "Items/" plus its
	/// icon name. The value is null when the load finds nothing or finds something other than a
	/// Texture.
	/// </summary>
	static ItemList ()
	{
		foreach (Dictionary<string, object> Item in Items)
		{
			Item.Add ("IconTex", Resources.Load ("Items/" + (string)Item ["Icon"]) as Texture);
		}
	}

	/// <summary>
	/// Linear search for the first entry whose Icon matches exactly, case included. For example,
	/// "TNT" returns 5. An unknown name returns -1.
	/// </summary>
	public static int ItemNameToID (string _Icon)
	{
		for (int i = 0; i < Items.Count; i++)
		{
			if ((string)Items [i] ["Icon"] == _Icon)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only the presence of the Locked key counts; its value is never read, so Locked = false would
	/// still lock an item. With the current list the defaults are IDs 15, 16, 17, 19, 20, 21, 22,
	/// 23 and 24.
	/// </summary>
	public static List<int> Load_UnlockedItems ()
	{
		List<int> DefaultItems = new List<int> ();
		for (int i = 0; i < Items.Count; i++)
		{
			if (!Items [i].ContainsKey ("Locked"))
			{
				DefaultItems.Add (i);
			}
		}

		// The default list is used only when nothing is saved under "UnlockedItems". It is not
		// written back to storage.
		UnlockedItems = ES3.Load<List<int>> ("UnlockedItems", DefaultItems, MainNetwork._ES3Settings);
		return UnlockedItems;
	}

	public static void Save_UnlockedItems (List<int> _UnlockedItems)
	{
		ES3.Save<List<int>> ("UnlockedItems", _UnlockedItems, MainNetwork._ES3Settings);
		// Keeps a reference to the caller's list, so later changes to that list show up in
		// UnlockedItems.
		UnlockedItems = _UnlockedItems;
	}

	/// <summary>
	/// ID must be a valid index. Size scales the font sizes: 1 gives a 40 name line and 25 stat
	/// lines, and 0.8 gives 32 and 20. Black == 1 turns every colour to opaque black; any other
	/// value keeps the usual colours. All colours end in alpha FF, so Scene.Visible's removal of
	/// transparent spans leaves these lines in place.
	/// </summary>
	public static string GetStatText (int ID, float Size, int Black)
	{
		Dictionary<string, object> Item = Items [ID];

		string Plus = "#4CFF4CFF";
		string Minus = "#FF4C4CFF";
		string Info = "#E0E0E0FF";
		string Synergy = "#D14CFFFF";

		if (Black == 1)
		{
			Plus = "#000000FF";
			Minus = "#000000FF";
			Info = "#000000FF";
			Synergy = "#000000FF";
		}

		string Name = (string)Item ["Name"];
		if (Black == 1)
		{
			Name = "<color=#000000FF>" + Name + "</color>";
		}

		string Text = "<size=" + Mathf.RoundToInt (40 * Size) + ">" + Name + "</size>";
		// Each stat line opens with a newline and a size tag and ends by closing both color and
		// size.
		string LineStart = "\n<size=" + Mathf.RoundToInt (25 * Size) + ">";

		foreach (string Stat in new string[] { "Damage", "Speed" })
		{
			if (Item.ContainsKey (Stat))
			{
				// The unboxing cast needs a float; an int stored under Damage or Speed would throw
				// here. 1.5 prints "+1.5 Damage" in the plus colour. A negative value such as -0.3
				// gets the minus colour and carries its own sign. Zero shows as "+0".
				float Value = (float)Item [Stat];
				Text = Text + LineStart + "<color=" + (Value >= 0 ? Plus + ">+" : Minus + ">") + Value + " " + Stat + "</color></size>";
			}
		}

		if (Item.ContainsKey ("MaxHealth"))
		{
			Text = Text + LineStart + "<color=" + Plus + ">+" + (int)Item ["MaxHealth"] + " Max Health</color></size>";
		}

		if (Item.ContainsKey ("SpikedPendant"))
		{
			// Fixed text: the value stored under SpikedPendant is not read.
			Text = Text + LineStart + "<color=" + Minus + ">-2 Max Health</color></size>";
		}

		if (Item.ContainsKey ("Bombs"))
		{
			Text = Text + LineStart + "<color=" + Plus + ">+" + (int)Item ["Bombs"] + " Bombs</color></size>";
		}

		if (Item.ContainsKey ("Text"))
		{
			Text = Text + LineStart + "<color=" + Info + ">" + (string)Item ["Text"] + "</color></size>";
		}

		// A CorruptData item shows "???" until it has a Damage key. That is before SetCorruptItems
		// runs, or after it runs without a seed in the room.
		if (((string)Item ["Icon"]).Contains ("CorruptData") && !Item.ContainsKey ("Damage"))
		{
			Text = Text + LineStart + "<color=" + Synergy + ">???</color></size>";
		}

		if (Item.ContainsKey ("Synergy"))
		{
			Text = Text + LineStart + "<color=" + Synergy + ">Synergy: " + (string)Item ["Synergy"] + "</color></size>";
		}

		if (Item.ContainsKey ("SynergyResult"))
		{
			// For Ultimate Corruption this gives "Corruption x3".
			Text = Text + LineStart + "<color=" + Synergy + ">" + (string)((object[])Item ["SynergyResult"]) [0] + " x" + (int)((object[])Item ["SynergyResult"]) [1] + "</color></size>";
		}

		return Text;
	}

	/// <summary>
	/// Needs a joined room, since it reads PhotonNetwork.room. Old Damage and Speed are removed
	/// first, so a repeat call does not throw on Add. It also means a room without a seed leaves
	/// the item with no stats.
	/// </summary>
	public static void SetCorruptItems ()
	{
		foreach (Dictionary<string, object> Item in Items)
		{
			string Icon = (string)Item ["Icon"];

			if (Icon.Contains ("CorruptData"))
			{
				Item.Remove ("Damage");
				Item.Remove ("Speed");

				if (PhotonNetwork.room.CustomProperties.ContainsKey (Icon))
				{
					// Seeding Unity's shared Random makes the two rolls below repeatable for a
					// given seed. Later users of Random continue from this seeded sequence. The
					// property must hold a boxed int.
					Random.InitState ((int)PhotonNetwork.room.CustomProperties [Icon]);

					// Rounds to one decimal place: a roll of 1.234 becomes 12.34, then 12, then
					// 1.2. Damage falls within -1 to 3 and Speed within -1 to 2. Both are stored
					// as floats, which matches GetStatText's cast.
					Item.Add ("Damage", Mathf.RoundToInt (Random.Range (-1f, 3f) * 10) / 10f);
					Item.Add ("Speed", Mathf.RoundToInt (Random.Range (-1f, 2f) * 10) / 10f);
				}
			}
		}
	}
}
