/*
 * Checks enemy range limits and room activation. Rooms builds rooms at 100 and 200, with one enemy
 * counted in the first. Projectiles steps the loop for a given time and counts the distinct
 * projectiles seen. Each test places the player just past a firing range or in the other room.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EnemyRuleTests : GameTest
{
	Player _Player;

	void Rooms(Vector3 PlayerPosition)
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room").EnemyCount = 1;
		Scene.BuildRoom(200, "Room");
		_Player = Scene.BuildPlayer(PlayerPosition);
	}

	static int Projectiles(float Seconds)
	{
		// A set is used because one projectile stays alive over several frames and would otherwise
		// be counted once per frame.
		HashSet<NewProjectile> Seen = new HashSet<NewProjectile>();
		float Start = Time.time;
		while(Time.time - Start < Seconds)
		{
			PlayerLoop.Step();
			Seen.UnionWith(Scene.Find<NewProjectile>());
		}
		return Seen.Count;
	}

	[Fact]
	public void CopterHoldsFireBeyondTwenty()
	{
		Rooms(new Vector3(-21.5f, 8, 100));
		Scene.BuildCopter(new Vector3(0, 8, 100));
		Assert.Equal(0, Projectiles(3));
	}

	[Fact]
	public void HidingDudeHoldsFireBeyondSeventeen()
	{
		Rooms(new Vector3(-18, 0, 100));
		Scene.BuildHidingDude(new Vector3(0, 0.5f, 100));
		Assert.Equal(0, Projectiles(3));
	}

	[Fact]
	public void PlayerInAnotherRoomLeavesTheEnemyInactive()
	{
		Rooms(new Vector3(-5, 8, 200));
		Copter _Copter = Scene.BuildCopter(new Vector3(0, 8, 100));
		Assert.Equal(0, Projectiles(2));
		Collider HitBox = _Copter.GetComponentInChildren<HitBox>().GetComponent<Collider>();
		Assert.False(_Copter.GetComponent<EnemyVars>().IsActive);
		Assert.False(HitBox.enabled);

		// Moving the player into the enemy's room is expected to enable the hitbox within a single
		// step.
		_Player.transform.position = new Vector3(-5, 8, 100);
		PlayerLoop.Step();
		Assert.True(HitBox.enabled);
	}
}
