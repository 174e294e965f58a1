using System.Reflection;
using UnityEngine;
using Xunit;

public class SyncRuleTests : GameTest
{
	static PhotonStream Sync(Component Writer, Component Reader)
	{
		PhotonStream Written = new PhotonStream(true, null);
		Serialize(Writer, Written);
		PhotonStream Read = new PhotonStream(false, Written.ToArray());
		Serialize(Reader, Read);
		return Written;
	}

	static void Serialize(Component Target, PhotonStream Stream)
	{
		Target.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, new object[] { Stream, new PhotonMessageInfo() });
	}

	static FieldInfo Field(string Name)
	{
		return typeof(HidingDude).GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic);
	}

	void Room()
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room").EnemyCount = 2;
		Scene.BuildPlayer(new Vector3(0, 1, 100));
	}

	[Fact]
	public void HidingDudeSendsAnimStateAndHP()
	{
		Room();
		HidingDude Writer = Scene.BuildHidingDude(new Vector3(-10, 0.5f, 100));
		HidingDude Reader = Scene.BuildHidingDude(new Vector3(10, 0.5f, 100));
		PlayerLoop.Step();
		Field("AnimState").SetValue(Writer, 1);
		Writer.GetComponent<EnemyVars>().HP = 3.5f;

		Assert.Equal(2, Sync(Writer, Reader).Count);
		Assert.Equal(1, Field("AnimState").GetValue(Reader));
		Assert.Equal(3.5f, Reader.GetComponent<EnemyVars>().HP);
	}

	[Fact]
	public void ItemSendsPositionAndLockedTimer()
	{
		Room();
		ItemNew Writer = Scene.SpawnItem(new Vector3(-10, 5, 100), 23, 0, "LockedTimer:5").GetComponent<ItemNew>();
		ItemNew Reader = Scene.SpawnItem(new Vector3(10, 5, 100), 23, 0).GetComponent<ItemNew>();
		PlayerLoop.Run(0.5f);

		Sync(Writer, Reader);
		Assert.Equal(Writer.transform.position, Reader.transform.position);
		Assert.Equal(Writer.LockedTimer, Reader.LockedTimer);
		Assert.InRange(Reader.LockedTimer, 4, 4.6f);
	}
}
