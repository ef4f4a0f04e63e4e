/*
 * Checks the map and movement through it: the layout of the camp and cave, moving and bumping at
 * the edges, and turning on three axes. It also checks the light's range and arc, how silt spreads
 * and what the gauges read. Arena rebuilds floor 5 as an enclosed box of water between stone
 * floors 4 and 6, so results do not depend on the generated cave. Shown and SpriteOf read a cell's
 * renderer to tell whether and how that cell is drawn.
 */
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>Floor 5 made open water in rows and cols 3-28, the diver at (5, 10, 16) facing north.</summary>
	static Play Arena()
	{
		var play = new Play();
		play.Type("Space");
		for (var r = 0; r < 32; ++r)
		{
			for (var c = 0; c < 32; ++c)
			{
				var inside = r >= 3 && r <= 28 && c >= 3 && c <= 28;
				play.Cell(5, r, c).tileIdx = inside ? Tile.Water : Tile.Stone;
				// Stone above and below keeps pitch moves and backward moves from leaving floor 5.
				play.Cell(4, r, c).tileIdx = play.Cell(6, r, c).tileIdx = Tile.Stone;
			}
		}
		play.PlaceAt(5, 10, 16);
		return play;
	}

	static bool Shown(Play play, int floor, int row, int col)
	{
		// A cell counts as shown when its renderer's game object is active.
		return play.Get<SpriteRenderer[,,]>("m_mapRenderers")[floor, row, col].gameObject.activeSelf;
	}

	static string SpriteOf(Play play, int floor, int row, int col)
	{
		return play.Get<SpriteRenderer[,,]>("m_mapRenderers")[floor, row, col].sprite.name;
	}

	[Fact]
	public void Map_has_the_camp_pool_and_a_cave_down_to_the_amulet_and_the_diver_walks_and_dives()
	{
		using (var play = new Play())
		{
			Assert.Equal(Tile.Wall, play.Cell(0, 0, 5).tileIdx);
			Assert.Equal(Tile.Water, play.Cell(1, 16, 16).tileIdx);
			// Floor 2 under the pool must be passable, which is checked through the tile's CanMove
			// flag.
			Assert.True(play.Get<Tile[]>("m_tiles")[play.Cell(2, 16, 16).tileIdx].flags.HasFlag(TileFlags.CanMove));
			Assert.Equal(Tile.GasTrimix, play.Cell(0, 12, 10).tileIdx);
			var amulets = 0;
			// Floors 2 to 31 hold the cave: each has exactly one relic except floor 31, the whole
			// cave has one amulet, and every border cell is stone.
			for (var f = 2; f < 32; ++f)
			{
				var relics = 0;
				for (var r = 0; r < 32; ++r)
				{
					for (var c = 0; c < 32; ++c)
					{
						var t = play.Cell(f, r, c).tileIdx;
						if (t >= Tile.RelicBone && t <= Tile.RelicDish) ++relics;
						if (t == Tile.RelicAmulet) ++amulets;
						if (r == 0 || c == 0 || r == 31 || c == 31) Assert.Equal(Tile.Stone, t);
					}
				}
				Assert.True(relics == 1 || f == 31, "floor " + f);
			}
			Assert.Equal(1, amulets);

			// From (16, 13, 0), two steps north reach row 15, a third reaches the pool at row 16,
			// and two F moves descend to floor 2.
			play.Type("Space W W");
			Assert.Equal(new Vector3(16f, 15f, 0f), Scenes.player.transform.position);
			var printed = play.Type("W F F");
			Assert.Equal(new Vector3(16f, 16f, 2f), Scenes.player.transform.position);
			Assert.Contains("@", printed);
			// The five moves cost five turns.
			Assert.Equal(5, play.Get<int>("m_playerTurns"));
		}
	}

	[Fact]
	public void Blocked_moves_bump_and_stay_within_the_map()
	{
		using (var play = new Play())
		{
			play.Type("Space");
			// From the camp start, neither rising nor descending is possible.
			Assert.Contains("You bump into something.", play.Type("R"));
			Assert.Contains("You bump into something.", play.Type("F"));
			play.PlaceAt(0, 6, 16);
			play.Type("A A W W");
			Assert.Contains("You bump into something.", play.Type("W"));
			Assert.Equal(new Vector3(16f, 5f, 0f), Scenes.player.transform.position);
			// At the far corner of the 32-cell grid, a forward move or a descent would leave the
			// map, so both bump.
			play.PlaceAt(31, 31, 31);
			play.Cell(31, 31, 31).tileIdx = Tile.Water;
			// breathed out, so that air at 16.5 bar cannot seize the diver
			play.Type("B");
			Assert.Contains("You bump into something.", play.Type("W"));
			Assert.Contains("You bump into something.", play.Type("F"));
			Assert.Equal(new Vector3(31f, 31f, 31f), Scenes.player.transform.position);
		}
	}

	[Fact]
	public void Each_axis_turns_the_diver_about_its_own_axes()
	{
		using (var play = Arena())
		{
			// D yaws from N to E, and two A presses then turn through to W.
			play.Type("D");
			Assert.Equal("E", play.Call("Heading"));
			play.Type("A A");
			Assert.Equal("W", play.Call("Heading"));
			play.Type("LeftShift+W");
			Assert.Equal("Down", play.Call("Heading"));
			// Pitching up twice from Down reaches Up.
			play.Type("LeftShift+S LeftShift+S");
			Assert.Equal("Up", play.Call("Heading"));
			play.Type("LeftShift+W LeftShift+D");
			Assert.Equal("W", play.Call("Heading"));
			// rolled onto its side, the diver's yaw turns it up or down
			play.Type("D");
			Assert.Equal("Up", play.Call("Heading"));
			// backing down into the rock floor
			Assert.Contains("You bump into something.", play.Type("S"));
		}
	}

	[Fact]
	public void Light_shows_dark_cells_within_its_range_and_arc_unless_blocked()
	{
		using (var play = Arena())
		{
			// Z passes a turn without a light. The cell two rows ahead stays hidden, while the
			// diver's own cell and the rock at row 2 still have sprites.
			play.Type("Z");
			Assert.False(Shown(play, 5, 12, 16));
			Assert.Equal("graphics 1 #", SpriteOf(play, 5, 2, 16));
			Assert.Equal("graphics 2 ~", SpriteOf(play, 5, 10, 16));
			Assert.Contains("You have no light.", play.Type("T"));

			play.Equip(18, 10); // Hand Light: range 9, arc 60
			play.Type("T");
			// Worked example: row 19 is nine cells ahead and lit, and row 20, ten ahead, is not.
			// (16, 18) is six ahead and two aside, inside the 30° half-arc, while (14, 19) is four
			// ahead and three aside, about 37°, and outside. Row 9 is behind the diver.
			Assert.True(Shown(play, 5, 12, 16));
			Assert.Equal("graphics 2 ~", SpriteOf(play, 5, 19, 16));
			Assert.False(Shown(play, 5, 20, 16));
			Assert.True(Shown(play, 5, 16, 18));
			Assert.False(Shown(play, 5, 14, 19));
			Assert.False(Shown(play, 5, 9, 16));

			// A stone at row 13 is drawn, but it hides row 15 beyond it.
			play.Cell(5, 13, 16).tileIdx = Tile.Stone;
			play.Type("Z");
			Assert.Equal("graphics 3 #", SpriteOf(play, 5, 13, 16));
			Assert.False(Shown(play, 5, 15, 16));

			// With 10 left, the battery runs out within one turn, and a turn at the surface
			// recharges it to 4500.
			play.Get<Item[]>("inventory")[play.Get<int>("m_lightIdx")].lightCurrentBattery = 10f;
			Assert.Contains("Your light died.", play.Type("Z"));
			Assert.False(Shown(play, 5, 12, 16));
			play.PlaceAt(0, 13, 16);
			play.Type("Z");
			Assert.Equal(4500f, play.Get<Item[]>("inventory")[play.Get<int>("m_lightIdx")].lightCurrentBattery);
		}
	}

	[Fact]
	public void Silt_from_a_bump_spreads_two_cells_over_the_next_turns_and_hides_what_it_covers()
	{
		using (var play = Arena())
		{
			play.Cell(5, 11, 16).tileIdx = Tile.Stone;
			// Bumping the stone at row 11 silts it and marks row 12 to silt on the next turn.
			play.Type("W");
			Assert.NotEqual(0, play.Cell(5, 11, 16).flags & MapCell.Silted);
			Assert.Equal(MapCell.WillSilt, play.Cell(5, 12, 16).flags);
			play.Type("Z");
			Assert.Equal(MapCell.Silted, play.Cell(5, 12, 16).flags);
			// One turn later silt covers rows 10 and 12 and marks row 13. Three more turns leave
			// row 14 clear, so the spread stops two cells from the bump.
			Assert.Equal(MapCell.Silted, play.Cell(5, 10, 16).flags);
			Assert.Equal("graphics 59 :", SpriteOf(play, 5, 10, 16));
			Assert.Equal(MapCell.WillSilt, play.Cell(5, 13, 16).flags);
			play.Type("Z Z Z");
			Assert.Equal(MapCell.Silted, play.Cell(5, 13, 16).flags);
			Assert.Equal(MapCell.Nothing, play.Cell(5, 14, 16).flags);
			// silt blocks the light
			play.Equip(19, 10);
			play.Type("T");
			Assert.False(Shown(play, 5, 16, 16));
		}
	}

	[Fact]
	public void Gauges_show_what_the_equipped_accessories_show_in_their_units()
	{
		using (var play = Arena())
		{
			play.Equip(24, 10); // Compass
			play.Equip(39, 11); // I. Bottom Timer
			play.Equip(36, 12); // M. SPG Console
			var tank = play.Equip(8, 2);
			play.Call("FillTank", tank, 2);
			play.Set("m_diving", true);
			// Two D presses face south and take two turns. Floor 5 reads as 25 m or 82 ft, the two
			// turns read 00:20 and the filled tank reads 210 bar.
			var printed = play.Type("D D");
			Assert.Contains("Heading: S", printed);
			Assert.Contains("Depth: 82ft", printed);
			Assert.Contains("Depth: 25m", printed);
			Assert.Contains("Time: 00:20", printed);
			Assert.Contains("Tank: 210bar", printed);
			Assert.Contains("$1000", printed);
		}
	}
}
