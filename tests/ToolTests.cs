/*
 * Checks that WeightedRandom's three ways of picking follow their weights and handle empty input,
 * and that the weapon manager's data generator prints exactly the GAMEDATA string from the title
 * data file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Xunit;
using Random = UnityEngine.Random;

// J21: WeightedRandom's picks and the editor's GAMEDATA generator.
public class ToolTests
{
	[Fact]
	public void J21_WeightedRandom_ThreePicksFollowTheirWeights()
	{
		// A fixed seed makes the 20000 draws repeat on every run.
		Random.InitState(7);
		float[] weights = { 1f, 0f, 3f, 6f };
		const int n = 20000;
		int[][] counts = { new int[4], new int[4], new int[4] };
		for (int i = 0; i < n; i++)
		{
			counts[0][WeightedRandom.GetRandomWeightedIndex(weights)]++;
			counts[1][WeightedRandom.sGetRandomWeightedIndex(weights)]++;
		}
		foreach (int i in WeightedRandom.GetRandomWeightedIndex(weights, n)) counts[2][i]++;
		foreach (int[] c in counts)
		{
			Assert.Equal(0, c[1]);
			// The weights add up to 10, so index i should take weights[i]/10 of the draws: for
			// weight 3 that is 0.3, give or take 0.015.
			for (int i = 0; i < 4; i++) Assert.InRange(c[i] / (float)n, weights[i] / 10f - 0.015f, weights[i] / 10f + 0.015f);
		}
		Assert.Equal(-1, WeightedRandom.sGetRandomWeightedIndex());
		Assert.Null(WeightedRandom.GetRandomWeightedIndex(new float[0], 3));
	}

	[Fact]
	public void J21_GenerateData_PrintsTheGameDataJsonOfTheTitleDataFile()
	{
		new World();
		string file = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "playfab-title.json"));
		string gameData = JsonDocument.Parse(file).RootElement.GetProperty("TitleData").GetProperty("GAMEDATA").GetString();
		// GenerateData is non-public, so it is called by reflection, and Printed captures what it
		// writes.
		string printed = World.Printed(() => typeof(WeaponManager).GetMethod("GenerateData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(WeaponManager.GetInstance(), null));
		Assert.Equal(gameData, printed.Trim());
	}
}
