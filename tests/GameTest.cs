/*
 * Serves as the base for the game tests. Each instance gets its own temporary save folder, forces
 * invariant culture and captures console output. Dispose restores the output, resets the frame
 * loop and deletes the folder. It then fails the test if the captured log contains "Exception:".
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "GameTest-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter ConsoleOut = Console.Out;
	protected readonly StringWriter Log = new StringWriter();

	protected GameTest()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.SetOut(Log);
	}

	protected void NewScene(int LevelIndex)
	{
		Scene.New(LevelIndex, SaveFolder);
		ItemList.SetCorruptItems();
	}

	public void Dispose()
	{
		Console.SetOut(ConsoleOut);
		PlayerLoop.Reset();
		if(Directory.Exists(SaveFolder))
		{
			Directory.Delete(SaveFolder, true);
		}
		Assert.DoesNotContain("Exception:", Log.ToString());
	}
}
