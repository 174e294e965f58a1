/*
 * Checks that a homing missile with no target lasts about two seconds: still alive and moved at
 * 1.95 s, gone by 2.05 s. Reversing the shared list puts the second missile first, so the last
 * assert shows the expired missile's own entry was removed.
 */
using UnityEngine;
using Xunit;

public class MissileRuleTests : GameTest
{
	[Fact]
	public void MissileWithoutTargetEndsAfterTwoSeconds()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		Scene.BuildPlayer(new Vector3(0, 1, 100));
		PlayerLoop.Step();
		HomingMissile1 First = Scene.BuildHomingMissile1("HomingMissile_1", new Vector3(0, 5, 100));
		PlayerLoop.Run(1);
		HomingMissile1 Second = Scene.BuildHomingMissile1("HomingMissile_2", new Vector3(0, 5, 100));
		PlayerItems.HomingMissile_List.Reverse();
		PlayerLoop.Run(0.95f);
		Assert.True(First != null);
		Assert.NotEqual(5f, First.transform.position.y, 1);

		PlayerLoop.Run(0.1f);
		Assert.True(First == null);
		Assert.Equal(new[] { Second.gameObject }, PlayerItems.HomingMissile_List);
	}
}
