/*
 * Plays each job of the game end to end through Play's helpers. A test opens the menu or a level,
 * then feeds axes, buttons, keys and mouse aims between frames of 0.02 s. It then checks objects
 * by tag or name, the level grid, the saved stats and the texts the GUI drew. The level grid is
 * read row z first, then column x.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// One test a job, each played from the menu on the shipped levels or the test levels beside them.
/// </summary>
public class JobTests {
	static int Life(GameObject player) {
		return player.GetComponent<Player>().GetLife();
	}

	static GameObject Named(string name) {
		return Engine.objects.FirstOrDefault(g => g.name == name);
	}

	[Fact]
	public void MenuListsTheValidLevelsWithTheirStatsAndQuits() {
		// Stats are kept under the level's path with *Time and *Kills, and the level's button
		// shows them as 12.30s | 3x.
		PlayerPrefs.SetFloat("Levels/2-Corridors.png*Time", 12.3f);
		PlayerPrefs.SetInt("Levels/2-Corridors.png*Kills", 3);
		Menu();
		Assert.Contains("World Of Ninjas", Texts("Label"));
		// Only each button's first word is compared, since level buttons carry their stats after
		// the name.
		var names = Texts("Button").Select(t => t.Split(' ')[0]).ToList();
		// t-twoPlayers and t-notAnImage, which LoadLevel rejects, are not listed.
		Assert.Equal(new[] { "Quit", "1-Courtyard", "2-Corridors", "t-alert", "t-arena", "t-goal", "t-patrol" }, names);
		Assert.Contains("2-Corridors - 12.30s | 3x", Texts("Button"));
		Click("Quit");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ClickingALevelBuildsItAndStartsPlay() {
		GameObject player = Open("t-arena");
		Assert.Equal(MenuManager.GameState.Play, MenuManager.Get().gameState);
		Assert.Equal(new Vector3(6, 0, 3), player.transform.position);
		Assert.Equal(new[] { new Vector3(4, 0, 5), new Vector3(8, 0, 5) }, Tagged("Enemy").Select(g => g.transform.position));
		// level[0, 5] is row z 0, column x 5; the timer bomb test expects this cell freed, with
		// the 43 walls down to 39.
		Block[,] level = LevelManager.Get().level;
		Assert.Equal(global::Type.Obstacle, level[0, 5].type);
		Assert.Equal(global::Type.Free, level[0, 6].type);
		Assert.Equal(43, Tagged("Wall").Length);
		Assert.NotNull(Camera.main);
		Assert.NotNull(Named("defaultLight"));
	}

	[Fact]
	public void PlayerWalksAtSevenStopsAtWallsAndTheCameraFollowsAndZooms() {
		GameObject player = Open("t-arena");
		// 0.5 s at speed 7 carries the player from x 6 to 9.5.
		Walk(1, 0, 0.5f);
		Assert.Equal(9.5f, player.transform.position.x, 3);
		// Each axis moves 0.99, which is 7 × 0.2 / √2, so walking diagonally is no faster than
		// walking straight.
		Walk(-1, 1, 0.2f);
		Assert.Equal(new Vector3(8.51f, 0, 3.99f).ToString(), player.transform.position.ToString());
		// Two seconds would carry the player 14 units, but a wall stops it near x 11.
		Walk(1, 0, 2);
		Assert.InRange(player.transform.position.x, 10.9f, 11.1f);
		Input.SetAxis("Mouse ScrollWheel", 1);
		Seconds(2);
		Assert.Equal(player.transform.position.x, Camera.main.transform.position.x, 1);
		Assert.InRange(Camera.main.orthographicSize, 5, 5.1f);
	}

	[Fact]
	public void SlashStunsTheGuardsInItsArcAndCountsTheKills() {
		Open("t-arena");
		// One slash aimed at the guard at (4,0,5) retags both guards from Enemy to StunnedEnemy.
		Slash(new Vector3(4, 0, 5));
		Assert.Empty(Tagged("Enemy"));
		Assert.Equal(2, Tagged("StunnedEnemy").Length);
		Walk(0, -1, 0.6f);
		// The walk down brings up the label beginning with Time, which must report 2 kills.
		Assert.Contains("Kills 2", Texts("Label").Last(t => t.StartsWith("Time")));
	}

	[Fact]
	public void WeaponMenuPausesAndPicksAndEachShotTakesAmmo() {
		Open("t-arena");
		Aim(new Vector3(4, 0, 5));
		// Fire2 shoots the default arrow; 0.1 s later one guard is left, and arrows drop from 10
		// to 9.
		Press("Fire2");
		Seconds(0.1f);
		Assert.Single(Tagged("Enemy"));
		Assert.Contains("Arrows 9\nBombs 1\nMines 2", Texts("Label"));

		Key(KeyCode.Space);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(new[] { "Arrows", "Bombs", "Mines" }, Texts("Button"));
		Key(KeyCode.Escape);
		Assert.Equal(1, Time.timeScale);
		Key(KeyCode.Space);
		Assert.Equal(new[] { "Arrows", "Bombs", "Mines" }, Texts("Button"));
		Click("Mines");
		Frames(1);
		Assert.Equal(1, Time.timeScale);
		// Three presses with two mines lay only two, and mines are counted under the Bomb tag.
		for (int i = 0; i < 3; i++)
			Press("Fire2");
		Assert.Equal(2, Tagged("Bomb").Length);
		Assert.Contains("Arrows 9\nBombs 1\nMines 0", Texts("Label"));
		Assert.Contains("Drop mine", Texts("Label"));
	}

	[Fact]
	public void BodyIsGrabbedDroppedAndThrownAndBouncesOffWalls() {
		GameObject player = Open("t-arena");
		// Moves left before the slash, so that the short walk up brings the body within reach, as
		// the Grab label shows.
		Walk(-1, 0, 0.3f);
		Slash(new Vector3(4, 0, 5));
		GameObject body = Tagged("StunnedEnemy").Single();
		Walk(0, 1, 0.1f);
		Assert.Contains("Grab - Zoom", Texts("Label"));
		Press("Fire3");
		Assert.Contains("Drop - Zoom", Texts("Label"));
		Assert.Contains("Throw", Texts("Label"));
		Walk(1, -1, 0.3f);
		Seconds(0.2f);
		Assert.InRange((body.transform.position - player.transform.position).magnitude, 0, 0.6f);
		Press("Fire1");
		Walk(-1, 0, 0.2f);
		// After Fire1 the body stays put: the walk left leaves it 1 to 2 units away.
		Assert.InRange((body.transform.position - player.transform.position).magnitude, 1, 2);

		Walk(1, 0, 0.2f);
		Press("Fire3");
		Aim(player.transform.position + new Vector3(3, 0, 0));
		// Fire2 throws the carried body toward the aim, 3 units right, and the Grab label returns.
		Press("Fire2");
		Assert.Contains("Grab - Zoom", Texts("Label"));
		Seconds(2);
		// The body ends more than 2 units right of the player, no farther than 11.5, and at rest.
		Assert.InRange(body.transform.position.x, player.transform.position.x + 2, 11.5f);
		Assert.InRange(body.GetComponent<InertObject>().GetSpeed().magnitude, 0, 0.01f);
	}

	[Fact]
	public void PickupsAddAmmoAndHealUpToTheMaximum() {
		GameObject player = Open("t-goal");
		Walk(1, 0, 0.3f);
		// The life pickup stays while life is full; after one point of damage it is taken within a
		// frame, and life is back at 10.
		Seconds(0.1f);
		Assert.NotNull(Named("lifePickUpRoot"));
		player.GetComponent<Player>().Damage(1);
		Frames(1);
		Assert.Null(Named("lifePickUpRoot"));
		Assert.Equal(10, Life(player));
		Walk(0, 1, 0.3f);
		Assert.Contains("Arrows 15\nBombs 1\nMines 2", Texts("Label"));
	}

	/// <summary>
	/// Walks up, then farther down; after the callers' 0.3 s walk down, this takes t-goal's goal
	/// and leaves the level.
	/// </summary>
	static void LeaveWithTheGoal() {
		Walk(0, 1, 0.6f);
		Walk(0, -1, 0.8f);
	}

	[Fact]
	public void LeavingWithEveryGoalEndsTheLevelAndStoresItsStats() {
		Open("t-goal");
		Walk(0, -1, 0.3f);
		Assert.False(Shows("Congratulations"));
		LeaveWithTheGoal();
		Assert.True(Shows("Congratulations"));
		Assert.Matches(new Regex(@"^Time \d*\.\d\d s\nKills 0$"), Texts("Label").Single(t => t.StartsWith("Time")));
		float time = PlayerPrefs.GetFloat("Levels/t-goal.png*Time");
		// The walks add up to 1.7 s, so the stored time lies between 1 and 2.
		Assert.InRange(time, 1, 2);

		Click("Try again");
		Frames(1);
		Assert.Contains("Life 10/10\nGoals 0/1", Texts("Label"));
		Walk(0, -1, 0.3f);
		LeaveWithTheGoal();
		Click("Next Level");
		Assert.Equal("Levels/t-patrol.png", LevelManager.Get().GetLevelName());

		Key(KeyCode.Escape);
		Click("Main menu");
		Frames(1);
		// The button shows whatever time is stored now, with two decimals, and the kill count.
		Assert.Contains("t-goal - " + PlayerPrefs.GetFloat("Levels/t-goal.png*Time").ToString("0.00") + "s | 0x", Texts("Button"));
	}

	[Fact]
	public void GuardShootsThePlayerDownAndGameOverComesTwoSecondsLater() {
		GameObject player = Open("t-alert");
		// 0.43 s to the right brings the player into the guard's sight.
		Walk(1, 0, 0.43f);
		// Holds the player where the guard saw it, so the shots' push cannot take it out of sight.
		Vector3 seen = player.transform.position;
		for (int i = 0; i < 1000 && Life(player) > 0; i++) {
			player.transform.position = seen;
			Frames(1);
		}
		Assert.Equal(0, Life(player));
		// Game Over appears between 1.9 and 2.1 s after life reaches 0.
		Seconds(1.9f);
		Assert.False(Shows("Game Over"));
		Seconds(0.2f);
		Assert.True(Shows("Game Over"));
		Click("Try again");
		Frames(1);
		Assert.Equal(10, Life(Tagged("Player").Single()));
	}

	[Fact]
	public void PauseStopsTimeAndResumesRestartsOrGoesToTheMenu() {
		GameObject player = Open("t-arena");
		Key(KeyCode.Escape);
		Assert.True(Shows("Pause"));
		Walk(1, 0, 0.2f);
		Assert.Equal(6, player.transform.position.x);
		Click("Resume");
		Walk(1, 0, 0.2f);
		// Once play is resumed, 0.2 s at speed 7 moves the player 1.4, past x 7.
		Assert.True(player.transform.position.x > 7);
		Key(KeyCode.Escape);
		Click("Try again");
		Frames(1);
		Assert.Equal(new Vector3(6, 0, 3), Tagged("Player").Single().transform.position);
		Key(KeyCode.Escape);
		Click("Main menu");
		Frames(1);
		Assert.Equal(MenuManager.GameState.Menu, MenuManager.Get().gameState);
		Assert.Contains("World Of Ninjas", Texts("Label"));
	}

	[Fact]
	public void HudShowsLifeGoalsAmmoAndTheActionsOfTheButtons() {
		Open("t-goal");
		// The labels of a fresh level come in this order, with four textures drawn.
		Assert.Equal(new[] { "Life 10/10\nGoals 0/1", "Arrows 10\nBombs 1\nMines 2", "Weapon menu", "Zoom", "Slash", "Shoot arrow" }, Texts("Label"));
		Assert.Equal(4, GUI.drawn.Count(d => d.Key == "Texture"));
		Weapon("Bombs");
		Assert.Contains("Drop bomb", Texts("Label"));
	}

	[Fact]
	public void GuardPatrolsThePathAtItsOwnSpeedWithoutTurningBack() {
		Open("t-patrol");
		GameObject guard = Tagged("Enemy").Single();
		Vector3 start = guard.transform.position;
		// 40 frames are 0.8 s, so a move of at least 0.47 but under 0.8 keeps the guard under 1
		// unit per second.
		Frames(40);
		Assert.InRange((guard.transform.position - start).magnitude, 0.47f, 0.79998f);
		var tiles = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 2000; i++) {
			Frames(1);
			Vector3 p = guard.transform.position;
			string tile = Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.z);
			if (tiles.Count == 0 || tiles[tiles.Count - 1] != tile)
				tiles.Add(tile);
		}
		Assert.True(tiles.Count > 15);
		Block[,] level = LevelManager.Get().level;
		for (int i = 1; i < tiles.Count; i++) {
			int[] xy = tiles[i].Split(' ').Select(int.Parse).ToArray();
			// Every tile after the first must be Path.
			Assert.Equal(global::Type.Path, level[xy[1], xy[0]].type);
			if (i > 1)
				Assert.NotEqual(tiles[i - 2], tiles[i]);
		}
	}

	[Fact]
	public void GuardSeesThePlayerOnlyPastTheWallThenClosesInAndShoots() {
		GameObject player = Open("t-alert");
		GameObject guard = Tagged("Enemy").Single();
		Assert.Equal(new[] { ":)" }, States());
		Walk(1, 0, 0.43f);
		Assert.Equal(new[] { "!" }, States());
		Renderer ray = guard.GetComponentsInChildren<Renderer>()[0];
		// The first child renderer is a field-of-view ray, drawn with the seen material once the
		// player is spotted.
		Assert.Same(Resources.Load("Materials/seenFov"), ray.material);
		Seconds(0.3f);
		// The guard must have moved more than 0.5 from its start at (4,0,3).
		Assert.True((guard.transform.position - new Vector3(4, 0, 3)).magnitude > 0.5f);
		Assert.True(Life(player) < 10);
	}

	[Fact]
	public void GuardThatLostThePlayerSearchesThenGoesBackToItsPatrol() {
		GameObject player = Open("t-alert");
		Walk(1, 0, 0.43f);
		Frames(1);
		player.transform.position = new Vector3(9, 0, 1);
		var seen = new System.Collections.Generic.List<string>();
		// Each States call is one frame; the loop ends when :) returns after the other states, or
		// after 3000 frames.
		for (int i = 0; i < 3000 && !(seen.Count > 1 && seen.Last() == ":)"); i++) {
			string s = States().Single();
			if (seen.Count == 0 || seen.Last() != s)
				seen.Add(s);
		}
		Assert.Equal(new[] { "!", "?", "h", ":)" }, seen);
		Assert.Equal(new Vector3(4, 0, 3), Tagged("Enemy").Single().transform.position);
	}

	[Fact]
	public void AThrownBodyOrAShockWaveMakesAGuardCheckAndSearch() {
		Open("t-arena");
		Walk(-1, 0, 0.3f);
		Slash(new Vector3(4, 0, 5));
		Walk(0, 1, 0.1f);
		Press("Fire3");
		Aim(new Vector3(8, 0, 8));
		Press("Fire2");
		// Each States call is one frame, so these allow 100 and then 200 frames for the states to
		// appear.
		Assert.Contains("->X", Enumerable.Range(0, 100).SelectMany(i => States()));
		Assert.Contains("?", Enumerable.Range(0, 200).SelectMany(i => States()));

		Open("t-arena");
		Aim(new Vector3(4, 0, 8.4f));
		Press("Fire2");
		Assert.Contains("?", Enumerable.Range(0, 150).SelectMany(i => States()));
	}

	[Fact]
	public void TimerBombExplodesAfterFiveSecondsAndItsWaveHurtsPushesAndBreaksWalls() {
		GameObject player = Open("t-arena");
		Weapon("Bombs");
		Press("Fire2");
		Seconds(0.5f);
		// Half a second after the drop, the bomb's countdown reads 4.5.
		Assert.Contains("4.5", Texts("Label"));
		Walk(-1, 0, 0.3f);
		Vector3 before = player.transform.position;
		Seconds(4.5f);
		Assert.Empty(Tagged("Bomb"));
		Assert.NotNull(Named("DamageShockWaveRoot"));
		float pushed = 0;
		// Tracks the farthest the blast pushes the player within 75 frames, which is 1.5 s.
		for (int i = 0; i < 75; i++) {
			Frames(1);
			pushed = System.Math.Max(pushed, (player.transform.position - before).magnitude);
		}
		Assert.True(pushed > 1);
		Assert.Empty(Tagged("Enemy"));
		Assert.Equal(2, Tagged("StunnedEnemy").Length);
		Assert.True(Life(player) < 10);
		Block[,] level = LevelManager.Get().level;
		// The blast frees the cell at row 0, column 5 but not column 1, and four walls are gone.
		Assert.Equal(global::Type.Free, level[0, 5].type);
		Assert.Equal(global::Type.Obstacle, level[0, 1].type);
		Assert.Equal(39, Tagged("Wall").Length);
	}

	[Fact]
	public void MineArmsAndExplodesWhenSomethingNearMovesSettingOffABomb() {
		Open("t-arena");
		Weapon("Mines");
		Press("Fire2");
		Walk(-1, 0, 0.3f);
		Seconds(5.2f);
		Assert.Contains("Armed", Texts("Label"));
		Weapon("Bombs");
		Press("Fire2");
		Seconds(1.5f);
		Assert.Equal(2, Tagged("Bomb").Length);
		Walk(1, 0, 0.2f);
		// The bomb is only about 3.7 s old, under its 5 s timer, so the mine's wave, set off by
		// the walk, is what sets it off.
		Seconds(2);
		Assert.Empty(Tagged("Bomb"));
		Assert.Equal(2, Engine.objects.Count(g => g.name == "DamageShockWaveRoot"));
	}

	[Fact]
	public void ArrowOnAWallLeavesParticlesAndAShockWaveThatRemoveThemselves() {
		Open("t-arena");
		Aim(new Vector3(11.4f, 0, 3));
		Press("Fire2");
		Frames(2);
		Assert.NotNull(Named("bulletParticles"));
		// The shock wave is left where the arrow stopped, at x 11.45.
		Assert.Equal(11.45f, Tagged("ShockWave").Single().transform.position.x, 3);
		Seconds(1.1f);
		Assert.Null(Named("bulletParticles"));
		Assert.Empty(Tagged("ShockWave"));
	}

	[Fact]
	public void FieldOfViewRaysStopAtWallsAndFTogglesTheirUpdate() {
		Open("t-arena");
		// One of the guard's 91 ray renderers; its parent is scaled to 4.5 by a wall.
		Transform ray = Tagged("Enemy")[0].GetComponentsInChildren<Renderer>()[45].transform.parent;
		Assert.Equal(91, Tagged("Enemy")[0].GetComponentsInChildren<Renderer>().Length);
		Assert.Equal(4.5f, ray.localScale.x, 3);
		Assert.Same(Resources.Load("Materials/fov"), ray.GetComponentInChildren<Renderer>().material);
		Key(KeyCode.F);
		// With F off, a scale set by hand is not rewritten; F again restores 4.5 within that key's
		// own frame.
		ray.localScale = Vector3.one;
		Frames(1);
		Assert.Equal(1, ray.localScale.x);
		Key(KeyCode.F);
		Assert.Equal(4.5f, ray.localScale.x, 3);
	}

	[Fact]
	public void DebugKeysToggleTheStatesAndAStarAndF1NeedsDebug() {
		Open("t-arena");
		Key(KeyCode.E);
		Assert.Equal(2, Texts("Label").Count(t => t == ":)"));
		Key(KeyCode.E);
		Assert.DoesNotContain(":)", Texts("Label"));
		Key(KeyCode.A);
		Assert.True(Global.showAStar);
		StringWriter log = new StringWriter();
		TextWriter error = System.Console.Error;
		System.Console.SetError(log);
		// F1 without debug logs nothing, so only the second press writes a screenshot line to
		// standard error.
		Key(KeyCode.F1);
		Global.debug = true;
		Key(KeyCode.F1);
		System.Console.SetError(error);
		Assert.Single(Regex.Matches(log.ToString(), @"Screenshot .*\d{8}_\d{6}\.png"));
	}
}
