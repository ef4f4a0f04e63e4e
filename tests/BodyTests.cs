/*
 * Checks breathing, gas use, pressure injuries, decompression and what becomes of a diver's body
 * by playing real frames. Each test starts a game with Space, sets map cells, item gas and private
 * fields by name through Play, places the diver and types keys. It then asserts on the printed
 * screen text, on game state and on the counters that the stubs keep. Most tests start from Shaft,
 * a single column of water in which the floor alone decides where the diver is.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BodyTests
{
	/// <summary>A shaft of water from the pool down to floor 10 at (16, 16); the diver at its bottom.</summary>
	static Play Shaft(bool scuba = true)
	{
		var play = new Play();
		play.Type("Space");
		for (var f = 2; f <= 10; ++f) play.Cell(f, 16, 16).tileIdx = Tile.Water;
		play.Cell(11, 16, 16).tileIdx = Tile.Stone;
		if (scuba)
		{
			play.Equip(15, 1); // Open Circuit
			play.Call("FillTank", play.Equip(10, 2), 2); // 18L Tank of air
		}
		play.PlaceAt(10, 16, 16);
		return play;
	}

	/// <summary>
	/// Inventory slot 2 holds the lungs and slot 1 the blood, as the tests below read them; Tank
	/// follows the first equipped tank index.
	/// </summary>
	static Item Lungs(Play play) { return play.Get<Item[]>("inventory")[2]; }
	static Item Tank(Play play) { return play.Get<Item[]>("inventory")[play.Get<int[]>("equippedTankIdxs")[0]]; }

	[Fact]
	public void Breath_held_too_long_under_water_blacks_out()
	{
		using (var play = new Play())
		{
			play.Type("Space W W W F F");
			// Thirty Z frames outlast the held breath, and the cause of death reaches Probe.txt in
			// the save folder as well as the screen.
			var printed = play.Type("Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z Z");
			Assert.Contains("You need to breathe!", printed);
			Assert.Contains("[Cause] You blacked out.", printed);
			Assert.Same(play.Get<State[]>("m_states")[State.GameOver], play.Get<State>("m_currentState"));
			Assert.Contains("Death: You blacked out.", File.ReadAllText(Path.Combine(play.dir, "Probe.txt")));
		}
	}

	[Fact]
	public void Gas_is_drawn_by_depth_and_regulator_and_bubbles_silt_the_rock_above()
	{
		using (var play = Shaft())
		{
			var tank = Tank(play);
			// Breaths alternate: the first B leaves the lungs empty with one bubble play, and the
			// second fills them from the tank.
			play.Type("B");
			Assert.Equal(0f, Lungs(play).totalGasL);
			Assert.Equal(1, play.Get<ParticleSystem>("bubbles").playCount);
			// Stone goes above the diver before the next breath, so that the third B, an exhale,
			// has rock overhead to silt.
			play.Cell(9, 16, 16).tileIdx = Tile.Stone;
			play.Type("B");
			// 4 L of lungs at 6 bar, through an open circuit
			Assert.Equal(24f, Lungs(play).totalGasL, 3);
			// The tank starts at 3780 L, so it loses exactly the 24 L the lungs took; a nitrogen
			// fraction of 0.79 is the air filling.
			Assert.Equal(3780f - 24f, tank.totalGasL, 2);
			Assert.Equal(0.79f, Lungs(play).nitrogenPercent, 3);
			play.Type("B");
			Assert.Equal(MapCell.Silted, play.Cell(9, 16, 16).flags & MapCell.Silted);

			play.Set("m_regulatorIdx", play.Call("AddItem", 16)); // SC Rebreather: half the gas, bubbles every second breath
			play.Type("B");
			// 36 = 24 + 12, so this breath through the rebreather drew half of the open circuit's
			// 24 L.
			Assert.Equal(3780f - 36f, tank.totalGasL, 2);
			play.Type("B");
			Assert.Equal(2, play.Get<ParticleSystem>("bubbles").playCount);
			// 5 L is less than the 12 L the rebreather draws, so the next inhale finds the tank
			// empty; regulator index 0 then leaves nothing to breathe from.
			tank.totalGasL = 5f;
			Assert.Contains("Your tank is empty.", play.Type("B"));
			play.Set("m_regulatorIdx", 0);
			Assert.Contains("You have nothing to breathe.", play.Type("B"));
		}
	}

	[Fact]
	public void Lungs_give_oxygen_from_0_16_bar_and_refill_the_blood_which_otherwise_pays()
	{
		using (var play = Shaft(false))
		{
			play.PlaceAt(2, 16, 16);
			var blood = play.Get<Item[]>("inventory")[1];
			// At floor 2, an oxygen fraction of 0.08 sits on the threshold that the test names,
			// and 0.079 sits just under it; 4 L at 0.08 holds 0.32 L of oxygen, and the 0.27 L
			// left after one turn shows that 0.05 L passed to the blood.
			play.Call("SetGas", Lungs(play), 4f, 0.08f, 0.92f, 0f, 0f, 2);
			play.Type("Z");
			Assert.Equal(0.8f, blood.oxygenL, 3);
			Assert.Equal(0.27f, Lungs(play).oxygenL, 3);
			play.Call("SetGas", Lungs(play), 4f, 0.079f, 0.921f, 0f, 0f, 2);
			// Two turns under the threshold drop blood oxygen from 0.8 to 0.7 and raise carbon
			// dioxide to 2.1; one turn back at 0.08 restores 0.8 and 2.0.
			play.Type("Z Z");
			Assert.Equal(0.7f, blood.oxygenL, 3);
			Assert.Equal(2.1f, blood.carbonDioxideL, 3);
			play.Call("SetGas", Lungs(play), 4f, 0.08f, 0.92f, 0f, 0f, 2);
			play.Type("Z");
			Assert.Equal(0.8f, blood.oxygenL, 3);
			Assert.Equal(2f, blood.carbonDioxideL, 3);
		}
		using (var play = Shaft())
		{
			// breathing out and in from a full tank at 50 m
			for (var i = 0; i < 20; ++i) play.Type("B B");
			Assert.Same(play.Get<State[]>("m_states")[State.Game], play.Get<State>("m_currentState"));
		}
	}

	[Fact]
	public void Oxygen_above_1_6_bar_seizes_and_nitrogen_from_4_bar_is_narcotic()
	{
		using (var play = Shaft(false))
		{
			play.PlaceAt(1, 16, 16);
			// A hundred turns on floor 1 with the lungs refilled with gas 5 each turn must not
			// seize; the same refill on floor 2 must seize within 200 turns.
			for (var i = 0; i < 100; ++i)
			{
				play.Call("FillTank", 2, 5);
				play.Type("Z");
			}
			Assert.Same(play.Get<State[]>("m_states")[State.Game], play.Get<State>("m_currentState"));

			play.PlaceAt(8, 16, 16);
			// With air in the lungs, m_playerState reads 1 on floor 8 and 2 one floor deeper.
			play.Call("FillTank", 2, 2);
			play.Type("Z");
			Assert.Equal(1, play.Get<int>("m_playerState"));
			play.PlaceAt(9, 16, 16);
			play.Type("Z");
			Assert.Equal(2, play.Get<int>("m_playerState"));

			play.PlaceAt(2, 16, 16);
			var printed = string.Empty;
			for (var i = 0; i < 200 && !printed.Contains("[Cause]"); ++i)
			{
				play.Call("FillTank", 2, 5);
				printed = play.Type("Z");
			}
			Assert.Contains("[Cause] An oxygen seizure.", printed);
		}
	}

	[Fact]
	public void Lungs_burst_on_an_ascent_while_holding_a_breath_taken_deeper()
	{
		using (var play = Shaft())
		{
			// B empties the lungs, so the first rise from floor 10 to 9 is harmless; the next B
			// fills them at depth, and rising with that breath kills.
			play.Type("B R");
			Assert.Equal(9f, Scenes.player.transform.position.z);
			play.Type("B");
			Assert.Contains("[Cause] Your lungs burst.", play.Type("R"));
		}
		using (var play = Shaft())
		{
			// the burst ends the turn: a breath too thin for the blood does not kill a second time
			play.Call("SetGas", Lungs(play), 40f, 0.01f, 0f, 0f, 0f, 2);
			play.Set("m_playerState", 1);
			play.Get<Item[]>("inventory")[1].oxygenL = 0.01f;
			Assert.Contains("[Cause] Your lungs burst.", play.Type("R"));
			Assert.Single(play.Get<Body[]>("m_bodies"), b => b.isPresent);
		}
		using (var play = Shaft(false))
		{
			// a breath from the surface comes back up whole
			play.PlaceAt(3, 16, 16);
			play.Call("FillTank", 2, 2);
			play.Type("R R");
			Assert.Equal(1f, Scenes.player.transform.position.z);
		}
	}

	[Fact]
	public void A_long_deep_dive_on_air_and_a_direct_ascent_give_decompression_sickness_and_the_safe_depth_reads_0_only_at_the_surface()
	{
		using (var play = Shaft())
		{
			// Safe depth must never fall while the diver stays at 50 m, and must be above 0 after
			// 80 turns; B and then ten R frames rise from floor 10 straight to the surface.
			play.Type("B B");
			var safe = 0f;
			for (var i = 0; i < 80; ++i)
			{
				play.Type("Z");
				Assert.True((float) play.Call("SafeDepth") >= safe);
				safe = (float) play.Call("SafeDepth");
			}
			Assert.True(safe > 0f);
			var printed = play.Type("B R R R R R R R R R R");
			Assert.Contains("[Cause] Decompression sickness.", printed);
		}
		using (var play = Shaft())
		{
			play.Type("B B");
			for (var i = 0; i < 40; ++i) play.Type("Z");
			var deep = (float) play.Call("SafeDepth");
			// Waiting on floor 4 instead lets the safe depth drop below its deep value, and the
			// diver lives.
			play.PlaceAt(4, 16, 16);
			for (var i = 0; i < 10; ++i) play.Type("Z");
			Assert.True((float) play.Call("SafeDepth") < deep);
			Assert.Same(play.Get<State[]>("m_states")[State.Game], play.Get<State>("m_currentState"));
		}
		using (var play = Shaft())
		{
			// tissues that tolerate a little more than the surface keep the gauge at a whole metre above 0
			var tissue = play.Get<Tissue[,]>("m_tissueTable")[Tissue.Nitrogen, 0];
			// Bühlmann's tolerated ambient pressure, (level − a)·b, turns this level into 1.03
			// bar, just above the surface's 1 bar; the gauge shows it as 1 m, not 0.
			play.Get<float[]>("m_tissueNitrogen")[0] = 1.03f / tissue.b + tissue.a;
			Assert.Equal(1f, (float) play.Call("SafeDepth"));
		}
	}

	[Fact]
	public void A_body_lies_in_the_next_cave_and_becomes_a_grave_kept_across_runs()
	{
		using (var play = Shaft(false))
		{
			// on the edge of floor 5, where no cave goes
			play.PlaceAt(5, 0, 0);
			play.Call("SetGas", Lungs(play), 4f, 0f, 1f, 0f, 0f, 2);
			for (var i = 0; i < 20; ++i) play.Type("Z");
			Assert.Same(play.Get<State[]>("m_states")[State.GameOver], play.Get<State>("m_currentState"));

			// a new game: the body lies in floor 5's cave, reached from the pool
			play.Type("Space");
			Assert.Same(play.Get<State[]>("m_states")[State.Loader], play.Get<State>("m_currentState"));
			play.Type("Z Space");
			var body = play.Get<Body[]>("m_bodies")[0];
			Assert.Equal(Tile.Body, play.Cell(5, body.row, body.col).tileIdx);
			Assert.True(Reachable(play, 5, body.row, body.col));
			play.PlaceAt(5, body.row, body.col);
			Assert.Contains("You carry the body.", play.Type("Space"));
			// Bringing the body to floor 0, row 19, column 24 makes the doctor answer with one of
			// the accepting quotes.
			play.PlaceAt(0, 19, 24);
			var printed = play.Type("Space");
			Assert.Contains(Play.Said(printed), play.Get<string[]>("m_doctorAcceptingBodyQuotes"));

			// After a restart, the body is a grave at floor 0, row 29, column 2, and no Body tile
			// remains anywhere.
			play.Restart();
			Assert.Equal(Tile.Grave, play.Cell(0, 29, 2).tileIdx);
			Assert.DoesNotContain(Tile.Body, play.Get<MapCell[,,]>("m_map").Cast<MapCell>().Select(c => c.tileIdx));

			// bodies on floor 31 never cover its amulet
			foreach (var b in play.Get<Body[]>("m_bodies")) { b.isPresent = true; b.floor = 31; }
			// Twenty generations with every body on floor 31 must each keep the amulet on the map.
			for (var i = 0; i < 20; ++i)
			{
				play.Call("GenerateMap");
				Assert.Contains(Tile.RelicAmulet, play.Get<MapCell[,,]>("m_map").Cast<MapCell>().Select(c => c.tileIdx));
			}
		}
	}

	/// <summary>Whether the diver can swim from the pool to the cell.</summary>
	static bool Reachable(Play play, int floor, int row, int col)
	{
		// Breadth-first search from the pool cell (1, 16, 16) over six neighbours, limited to
		// floors 1 to 31 and rows and columns 0 to 31. A cell is marked seen before its CanMove
		// test, so each cell is tested once, and a blocked cell, the start included, is never
		// expanded.
		var seen = new HashSet<(int, int, int)>();
		var next = new Queue<(int f, int r, int c)>();
		next.Enqueue((1, 16, 16));
		while (next.Count > 0)
		{
			var (f, r, c) = next.Dequeue();
			if (f < 1 || r < 0 || c < 0 || f > 31 || r > 31 || c > 31 || !seen.Add((f, r, c)) || !(bool) play.Call("Has", play.Cell(f, r, c), TileFlags.CanMove)) continue;
			if ((f, r, c) == (floor, row, col)) return true;
			foreach (var (df, dr, dc) in new[] { (1, 0, 0), (-1, 0, 0), (0, 1, 0), (0, -1, 0), (0, 0, 1), (0, 0, -1) }) next.Enqueue((f + df, r + dr, c + dc));
		}
		return false;
	}

	[Fact]
	public void The_amulet_given_to_the_scientist_wins_and_a_new_game_follows()
	{
		using (var play = new Play())
		{
			// The amulet on floor 5 and a bone relic on floor 4 are taken with Space, and handing
			// them in at floor 0, row 19, column 8 shows the credits; Space Z then reaches the
			// title in a rebuilt scene, so Scenes.game is a new Game.
			play.Type("Space");
			play.PlaceAt(5, 16, 16);
			play.Cell(5, 16, 16).tileIdx = Tile.RelicAmulet;
			Assert.Contains("You take the amulet!", play.Type("Space"));
			play.PlaceAt(4, 16, 16);
			play.Cell(4, 16, 16).tileIdx = Tile.RelicBone;
			Assert.Contains("You take the relic.", play.Type("Space"));
			play.PlaceAt(0, 19, 8);
			var printed = play.Type("Space");
			Assert.Contains("[Credits] You bring the amulet home.", printed);
			var won = Scenes.game;
			Assert.Contains("[Title]", play.Type("Space Z"));
			Assert.NotSame(won, Scenes.game);
		}
	}
}
