/*
 * Checks start-up and the title screen. The tests cover the title text and state after loading,
 * and key parsing with modifier masks. They also cover starting a day, the options screen and its
 * stored values, the help panels, and the probe log of state changes. Each test builds its own
 * Play, so every run starts in an empty folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Start_runs_the_loader_then_shows_the_title_and_reads_keys_through_the_masks()
	{
		using (var play = new Play())
		{
			Assert.Contains("[Title] Cave diving.", play.printed);
			Assert.Same(play.Get<State[]>("m_states")[State.Title], play.Get<State>("m_currentState"));
			// The scuba seller stands at (0, 7, 8) once loading is done.
			Assert.Equal(Tile.NpcScuba, play.Cell(0, 7, 8).tileIdx);
			// a line with an unknown key runs none of its frames
			Assert.Throws<System.ArgumentException>(() => play.Type("Space Nokey"));
			// "4" is not a known key name either, so the whole line is rejected and the state
			// stays Title.
			Assert.Throws<System.ArgumentException>(() => play.Type("4"));
			Assert.Same(play.Get<State[]>("m_states")[State.Title], play.Get<State>("m_currentState"));

			play.Type("Space");
			// Shift + W is PitchDown (mask 1), not Forward (mask 0)
			play.Type("LeftShift+W");
			// Pitching changes only the heading, so the diver stays at the camp start.
			Assert.Equal(new Vector3(16f, 13f, 0f), Scenes.player.transform.position);
			Assert.Equal("Down", play.Call("Heading"));
			// the gamepad's modifier button gives mask 8
			play.Type("JoystickButton11+JoystickButton4");
			Assert.Equal(new Vector3(16f, 13f, 0f), Scenes.player.transform.position);
		}
	}

	[Fact]
	public void Title_starts_the_day_in_the_game_at_the_camp()
	{
		using (var play = new Play())
		{
			var printed = play.Type("Space");
			Assert.Contains("[Gauges] $1000", printed);
			Assert.Same(play.Get<State[]>("m_states")[State.Game], play.Get<State>("m_currentState"));
			// The day starts at (16, 13, 0), facing north with $1000.
			Assert.Equal(new Vector3(16f, 13f, 0f), Scenes.player.transform.position);
			Assert.Equal("N", play.Call("Heading"));
		}
	}

	[Fact]
	public void Options_change_and_store_every_line_and_Escape_returns()
	{
		using (var play = new Play())
		{
			var printed = play.Type("Escape");
			Assert.Contains("[Options return] Press Escape to return.", printed);
			Assert.Contains("> Graphics: Graphics", printed);
			// D sets Graphics to Kanji, S moves down and D sets the keyboard. One A lowers Effects
			// from 1.0 to 0.9 and two lower Ambient to 0.8.
			printed = play.Type("D S D S A S A A");
			Assert.Contains("Graphics: Kanji", printed);
			Assert.Contains("Keyboard: QWERTY", printed);
			Assert.Contains("Effects volume: 0.9", printed);
			Assert.Contains("> Ambient volume: 0.8", printed);
			// Sprite names follow the chosen graphics set.
			Assert.Equal("kanji 2 ~", play.Get<Sprite[]>("m_sprites")[2].name);
			printed = play.Type("Escape");
			Assert.Contains("[Title]", printed);

			// After the restart the stored options are read back, and the effects volume drives
			// both the breathing and the UI sources.
			play.Restart();
			Assert.Equal(1, play.Get<int>("m_graphicsIdx"));
			Assert.Equal(0.9f, play.Get<AudioSource>("fxBreathing").volume, 3);
			Assert.Equal(0.9f, play.Get<AudioSource>("uiFx").volume, 3);
			Assert.Equal(0.8f, play.Get<AudioSource>("bgmAmbient").volume, 3);
			// volumes stay within 0..1 in steps of 0.1
			printed = play.Type("Escape S S D D D");
			Assert.Contains("Effects volume: 1.0", printed);
			Assert.DoesNotContain("1.1", printed);
		}
	}

	[Fact]
	public void Controls_list_and_kanji_help_toggle_without_taking_a_turn()
	{
		using (var play = new Play())
		{
			play.Type("Space");
			// The controls list prints each action with its key, with a modifier written as Shift
			// + key.
			var printed = play.Type("BackQuote");
			Assert.Contains("ShowGameMenu: Escape", printed);
			Assert.Contains("PitchDown: Shift + W", printed);
			Assert.Contains("Kanji help", play.Type("LeftShift+Slash"));
			// BackQuote hides the controls list again and F1 closes the kanji help, and neither
			// panel uses a turn.
			play.Type("BackQuote F1");
			Assert.False(play.Get<GameObject>("controlsPanel").activeSelf);
			Assert.False(play.Get<GameObject>("kanjiHelpPanel").activeSelf);
			Assert.Equal(0, play.Get<int>("m_playerTurns"));
		}
	}

	[Fact]
	public void Probe_log_records_state_changes()
	{
		using (var play = new Play())
		{
			// Leaving the title and opening the menu make three transitions, each written to
			// Probe.txt in the game's folder as "State a -> b".
			play.Type("Space Escape");
			var log = File.ReadAllText(Path.Combine(play.dir, "Probe.txt"));
			Assert.Contains("State 0 -> 1", log);
			Assert.Contains("State 1 -> 2", log);
			Assert.Contains("State 2 -> 7", log);
		}
	}
}
