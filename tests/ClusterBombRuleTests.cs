/*
 * Checks the cluster bomb's fuse delay, where it explodes on landing and how it reads explosion
 * sizes. Each test builds a one-level scene with a room, a player and sometimes a copter. It then
 * steps the frame loop until the bomb object is destroyed or a time cap passes, and asserts on the
 * Missile_Explosion objects and the enemy state that result. The last test switches to a culture
 * that uses a comma as the decimal separator.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class ClusterBombRuleTests : GameTest
{
	[Fact]
	public void BombOnAnEnemyWaitsHalfASecond()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room").EnemyCount = 1;
		Player _Player = Scene.BuildPlayer(new Vector3(-30, 8, 100));
		Copter _Copter = Scene.BuildCopter(new Vector3(0, 8, 100));
		PlayerLoop.Run(0.1f);

		ClusterBomb Bomb = Scene.BuildClusterBomb("ClusterBomb_1", _Copter.transform.position, _Player.GetComponent<PhotonView>().viewID, 4);
		// With zero speed the bomb stays where it was built, at the copter's position, so the 0.5
		// to 0.55 second window asserted below is measured from creation.
		Bomb.Speed = 0;
		Bomb.Gravity = 8.25f;
		float Start = Time.time;
		// The two-second cap stops the loop if the bomb never goes away; comparing against null
		// works for destroyed objects because Unity overrides equality for them.
		while(Bomb != null && Time.time - Start < 2)
		{
			PlayerLoop.Step();
		}
		Assert.InRange(Time.time - Start, 0.5f, 0.55f);
		Assert.Equal(6, _Copter.GetComponent<EnemyVars>().HP);
	}

	[Fact]
	public void BombLandingOnTheGroundExplodesThere()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		Player _Player = Scene.BuildPlayer(new Vector3(-30, 1, 100));
		ClusterBomb Bomb = Scene.BuildClusterBomb("ClusterBomb_1", new Vector3(0, 5, 100), _Player.GetComponent<PhotonView>().viewID, 4);
		Missile_Explosion[] Explosions = new Missile_Explosion[0];
		// At most 120 steps, leaving on the first frame that finds an explosion; the bomb starts
		// at y = 5 and the explosion is expected within half a unit of y = 0.
		for(int Frame = 0; Frame < 120 && Explosions.Length == 0; Frame++)
		{
			PlayerLoop.Step();
			Explosions = Scene.Find<Missile_Explosion>();
		}

		Assert.True(Bomb == null);
		Assert.InRange(Assert.Single(Explosions).transform.position.y, -0.5f, 0.5f);
	}

	[Fact]
	public void ExplosionSettingsReadTheSameInEveryLocale()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		Player _Player = Scene.BuildPlayer(new Vector3(-30, 1, 100));
		// Set after the base constructor's invariant culture, so the bomb is built while 1.5 would
		// be formatted as 1,5.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		ClusterBomb Bomb = Scene.BuildClusterBomb("ClusterBomb_1", new Vector3(0, 5, 100), _Player.GetComponent<PhotonView>().viewID, 4);
		Bomb.Size = 0.5f;
		while(Bomb != null && Time.time < 2)
		{
			PlayerLoop.Step();
		}
		// A bomb Size of 0.5 is expected to come out as an ExploSize of 1.5.
		Assert.Equal(1.5f, Assert.Single(Scene.Find<Missile_Explosion>()).ExploSize);

		// The size arrives as the text "Size:2.5" through the RPC, so this checks that parsing
		// under the same culture gives 2.5; the new explosion is the second one found.
		MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, _Player.GetComponent<PhotonView>().viewID, new Vector3(0, 0, 100), new string[] { "Size:2.5" });
		Assert.Equal(2.5f, Scene.Find<Missile_Explosion>()[1].ExploSize);
	}
}
