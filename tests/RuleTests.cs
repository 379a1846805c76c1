/*
 * Covers rules the job tests leave out: what stops a slash and what it sets off, which level loads
 * are refused, and how an impact turns into ground speed.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The rules that the jobs rest on, where a job's own test does not reach them.
/// </summary>
public class RuleTests {
	[Fact]
	public void SlashIsStoppedByAWallAndSetsOffABombInItsArc() {
		Open("t-alert");
		Walk(0, -1, 0.13f);
		Slash(new Vector3(4, 0, 3));
		Assert.Single(Tagged("Enemy"));

		Open("t-arena");
		Weapon("Bombs");
		Press("Fire2");
		Walk(1, 0, 0.3f);
		Slash(new Vector3(6, 0, 3));
		Assert.Empty(Tagged("Bomb"));
		Assert.NotNull(GameObject.Find("DamageShockWaveRoot"));
	}

	[Fact]
	public void ARejectedFileOrTheLastLevelLeavesTheCurrentLevelAsItIs() {
		GameObject player = Open("t-patrol");
		LevelManager levelManager = LevelManager.Get();
		// t-patrol is the last level, and neither rejected file replaces it; the player object
		// stays the same.
		Assert.False(levelManager.LoadNextLevel());
		Assert.False(levelManager.LoadLevel("Levels/t-twoPlayers.png"));
		Assert.False(levelManager.LoadLevel("Levels/t-notAnImage.png"));
		Assert.Equal("Levels/t-patrol.png", levelManager.GetLevelName());
		Assert.Same(player, GameObject.FindGameObjectWithTag("Player"));
	}

	[Fact]
	public void AnImpactPassesOnItsEnergyAlongTheGround() {
		Open("t-arena");
		InertObject body = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/stunnedEnemyRoot"))).GetComponent<InertObject>();
		body.SetImpact(new Vector3(0, 3, 4), 20);
		// The upward part of the impact drops out, leaving a ground speed of (0,0,8).
		Assert.Equal(new Vector3(0, 0, 8).ToString(), body.GetSpeed().ToString());
	}
}
