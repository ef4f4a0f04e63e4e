/*
 * Covers the line reel in a box of open water on floor 5 above a stone floor. The tests anchor,
 * lay and reel in line, follow it back, tie it off taut or slack, get tangled and cut free. Cave
 * fills a tank and equips a reel before each test.
 */
using UnityEngine;
using Xunit;

public class LineTests
{
	/// <summary>Open water on floor 5 over a rock floor, the diver at (5, 5, 16) facing north with a Short Line Reel.</summary>
	static Play Cave()
	{
		var play = new Play();
		play.Type("Space");
		// Rows and columns 3 to 28 become water on floor 5 and stone on floor 6, and an anchor
		// needs that stone beneath the diver.
		for (var r = 3; r <= 28; ++r)
		{
			for (var c = 3; c <= 28; ++c)
			{
				play.Cell(5, r, c).tileIdx = Tile.Water;
				play.Cell(6, r, c).tileIdx = Tile.Stone;
			}
		}
		play.PlaceAt(5, 5, 16);
		play.Call("FillTank", 2, 2);
		// Slot 10 is accessory slot 0, which holds the reel.
		play.Equip(43, 10);
		return play;
	}

	static int LinesShown(Play play)
	{
		var n = 0;
		// Counts the line sprites whose game objects are active.
		foreach (var sr in play.Get<SpriteRenderer[]>("m_lineRenderers")) if (sr.gameObject.activeSelf) ++n;
		return n;
	}

	[Fact]
	public void A_reel_lays_nine_cells_and_following_the_line_reels_it_back_to_the_anchor()
	{
		using (var play = Cave())
		{
			Assert.Contains("You anchor the line.", play.Type("Tab"));
			// Nine steps north take the diver from row 5 to row 14, laying one cell per step.
			play.Type("W W W W W W W W W");
			Assert.Equal(new Vector3(16f, 14f, 5f), Scenes.player.transform.position);
			Assert.Equal(MapCell.LineTemporary, play.Cell(5, 14, 16).flags);
			// The anchor cell plus nine laid cells give ten visible line sprites.
			Assert.Equal(10, LinesShown(play));
			Assert.Contains("Your reel is out of line.", play.Type("W"));
			Assert.Equal(new Vector3(16f, 14f, 5f), Scenes.player.transform.position);

			// stepping back reels in, and FollowLine goes back unseen
			play.Type("S");
			// Stepping back over the last laid cell returns one tile to the reel.
			Assert.Equal(1, play.Get<Item[]>("inventory")[play.Get<int>("m_reelIdx")].lineLengthTiles);
			Assert.Equal(MapCell.Nothing, play.Cell(5, 14, 16).flags);
			// A A turns the diver south, so the eight follow moves go from row 13 back to row 5
			// and return all nine tiles.
			play.Type("A A");
			for (var i = 0; i < 8; ++i) play.Type("LeftShift+R");
			Assert.Equal(new Vector3(16f, 5f, 5f), Scenes.player.transform.position);
			Assert.Equal(9, play.Get<Item[]>("inventory")[play.Get<int>("m_reelIdx")].lineLengthTiles);
			Assert.Contains("You have no line to follow.", play.Type("LeftShift+R"));
		}
	}

	[Fact]
	public void Anchoring_needs_rock_below_and_a_reel()
	{
		using (var play = Cave())
		{
			// Floor 6 lies below floor 5, so turning it to water leaves nothing solid to anchor
			// to.
			play.Cell(6, 5, 16).tileIdx = Tile.Water;
			Assert.Contains("You can only anchor to a solid surface below you.", play.Type("Tab"));
			Assert.False(play.Get<bool>("m_laying"));
			// Emptying accessory slot 0 removes the reel.
			play.Get<int[]>("equippedAccessoryIdxs")[0] = 0;
			Assert.Contains("You have no line reel.", play.Type("Tab"));
		}
	}

	[Fact]
	public void A_taut_line_is_safe_and_a_slack_one_tangles_until_a_knife_cuts_it()
	{
		using (var play = Cave())
		{
			// A straight run of three cells ties off as a present line, and swimming back over it
			// leaves the diver untangled.
			Assert.Contains("You tie off the line.", play.Type("Tab W W W Tab"));
			Assert.Equal(MapCell.LinePresent, play.Cell(5, 6, 16).flags);
			play.Type("S S");
			Assert.False(play.Get<bool>("m_tangled"));

			play.PlaceAt(5, 5, 20);
			// Two cells north, a turn east and two cells east put a bend at (7, 21), and that cell
			// becomes a line trap.
			Assert.Contains("You tie off the line, but it is slack.", play.Type("Tab W W D W W Tab"));
			Assert.Equal(MapCell.LineTrapPresent, play.Cell(5, 7, 21).flags);
			Assert.Contains("You are tangled in the line!", play.Type("A W S"));
			Assert.Contains("You are tangled in the line.", play.Type("W"));
			// While tangled the diver cannot move and stays at row 7, column 22.
			Assert.Equal(new Vector3(22f, 7f, 5f), Scenes.player.transform.position);
			Assert.Contains("You need a knife.", play.Type("C"));
			// A knife in accessory slot 1 lets C cut the line at the diver's cell, after which
			// moving north works again.
			play.Equip(42, 11);
			Assert.Contains("You cut the line.", play.Type("C"));
			Assert.Equal(MapCell.Nothing, play.Cell(5, 7, 22).flags);
			play.Type("W");
			Assert.Equal(new Vector3(22f, 8f, 5f), Scenes.player.transform.position);
		}
	}
}
