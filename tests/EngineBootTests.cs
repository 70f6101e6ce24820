using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineBootTests : TestWorld
{
	[Fact]
	public void EngineBootsCountsStartsAndKeepsItsDataEncrypted()
	{
		GameEngineSingleton<GameEngine>.Initialize();

		Assert.NotNull(GameEngine.buildConfiguration);
		Assert.Equal(1, GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("StartCount", 0));

		StandIn.Reset();
		GameEngineSingleton<GameEngine>.Initialize();

		Assert.Equal(2, GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("StartCount", 0));
		string saved = File.ReadAllText(Path.Combine(dataPath, "gameData.plist"));
		Assert.DoesNotContain("StartCount", saved);
		Assert.DoesNotContain("<plist", saved);
	}
}
