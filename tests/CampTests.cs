/*
 * Exercises the surface camp through a Play harness. Each test starts a game, presses Space to
 * leave the title, moves the diver onto camp cells with PlaceAt and presses keys with Type. It
 * then checks the printed text and private Game fields, read by reflection. Offer rewrites a stock
 * entry and the tile under the diver so that the next Space acts as a purchase. The shop, gas
 * filling, the equipment screens, people, relic sales, the desk and the save across restarts are
 * covered in turn.
 */
using UnityEngine;
using Xunit;

public class CampTests
{
	/// <summary>
	/// Starts a game and presses Space once, which takes the title into the game at the camp.
	/// </summary>
	static Play Camp()
	{
		var play = new Play();
		play.Type("Space");
		return play;
	}

	/// <summary>Puts the platonic item in the first scuba stock cell, (0, 8, 8).</summary>
	static void Offer(Play play, int platonicIdx)
	{
		// Only the item index changes, and the game supplies the name and price, so the messages
		// asserted afterwards belong to the item with that index.
		play.Get<ItemForSale[]>("m_scubaItems")[0].platonicIdx = platonicIdx;
		// The tile is forced back to an accessory because a purchase turns the cell to air, so
		// Offer can reuse the same cell.
		play.Cell(0, 8, 8).tileIdx = Tile.Accessory;
		play.PlaceAt(0, 8, 8);
	}

	[Fact]
	public void Stores_sell_their_stock_and_gas_fills_the_current_tank()
	{
		using (var play = Camp())
		{
			// Every freediving stock entry must be listed as sold and must stand on a tile in the
			// range from tank to accessory.
			foreach (var item in play.Get<ItemForSale[]>("m_freedivingItems"))
			{
				Assert.Contains(item.platonicIdx, play.Get<int[]>("m_freedivingItemsSold"));
				Assert.InRange(play.Cell(0, item.row, item.col).tileIdx, Tile.Tank, Tile.Accessory);
			}
			Offer(play, 8);
			// Z spends a turn standing on the cell, which prints the description without buying.
			Assert.Contains("Aluminum-80: $200. The most common", play.Type("Z"));
			Assert.Contains("You bought the Aluminum-80.", play.Type("Space"));
			// Worked numbers: 1000 minus the $200 price leaves 800, and the three starting items
			// plus the tank make four.
			Assert.Equal(800, play.Get<int>("m_money"));
			Assert.Equal(Tile.Air, play.Cell(0, 8, 8).tileIdx);
			Assert.Equal(4, play.Get<int>("numInventory"));

			Offer(play, 46);
			// 89 is one dollar short of the $90 price, so the purchase is refused.
			play.Set("m_money", 89);
			Assert.Contains("The Ariadnean Line Reel costs $90.", play.Type("Space"));
			play.Set("m_money", 1000);
			// With 32 items held, the purchase is refused before any money is taken, so money
			// stays at 1000.
			play.Set("numInventory", 32);
			Assert.Contains("You can't carry any more.", play.Type("Space"));
			Assert.Equal(1000, play.Get<int>("m_money"));

			play.Set("numInventory", 4);
			// (0, 12, 8) is a gas cell, and with no equipped tank there is nothing to fill.
			play.PlaceAt(0, 12, 8);
			Assert.Contains("You have no tank to fill.", play.Type("Space"));
			// Index 3 is the Aluminum-80 bought above, the fourth inventory entry.
			play.Get<int[]>("equippedTankIdxs")[0] = 3;
			Assert.Contains("Your tank is filled with Compressed Air.", play.Type("Space"));
			// The fill puts 2310 litres in the tank and costs 5, taking money from 1000 to 995.
			Assert.Equal(2310f, play.Get<Item[]>("inventory")[3].totalGasL);
			Assert.Equal(995, play.Get<int>("m_money"));
		}
	}

	[Fact]
	public void Bought_gear_is_equipped_on_the_screens_and_breathed_at_depth()
	{
		using (var play = Camp())
		{
			// The two purchases land at inventory indices 3 and 4, after the three starting items.
			Offer(play, 15);
			play.Type("Space");
			Offer(play, 8);
			play.Type("Space");

			var printed = play.Type("G");
			Assert.Contains("[Cursor] Nothing", printed);
			Assert.DoesNotContain("Tank 1", printed);
			// S moves the cursor down and Space picks, so the choice list offers what the
			// inventory holds for the chosen slot.
			printed = play.Type("S Space");
			Assert.Contains("[Choice 2] Open Circuit", printed);
			printed = play.Type("S Space");
			Assert.Contains("[Regulator] Open Circuit", printed);
			Assert.Contains("[Tank 8] Nothing", printed);
			printed = play.Type("S Space S Space");
			Assert.Contains("[Tank 1] Aluminum-80", printed);
			Assert.Equal(Item.FlagEquipped, play.Get<Item[]>("inventory")[4].flags);
			play.Type("G");
			play.PlaceAt(0, 12, 8);
			play.Type("Space");
			play.PlaceAt(0, 16, 16);
			// After two descents from the pool and two B presses, the equipped tank at index 4 has
			// dropped from 2310 to 2302 litres.
			play.Type("F F B B");
			Assert.Equal(8f, play.Get<Item[]>("inventory")[2].totalGasL, 3);
			Assert.Equal(2302f, play.Get<Item[]>("inventory")[4].totalGasL, 3);

			// under water the screens only look, and looking takes a turn
			var turns = play.Get<int>("m_playerTurns");
			Assert.Contains("You can only change your equipment on the surface.", play.Type("G Space"));
			Assert.Equal(turns + 1, play.Get<int>("m_playerTurns"));
		}
	}

	[Fact]
	public void Slots_follow_the_harness_and_a_smaller_one_unequips_what_no_longer_fits()
	{
		using (var play = Camp())
		{
			// The inventory starts with three items, so this harness takes index 3, and its flags
			// show later whether it was unequipped.
			play.Equip(11, 0); // SCUBA BCD: eight accessories
			// Slot 13 is accessory slot 3, which fits under the eight-accessory harness but not
			// under the two-accessory one.
			var watch = play.Equip(25, 13);
			// Only added, not equipped, so it appears as a choice on the harness screen.
			play.Call("AddItem", 13); // Freediving Harness: two accessories
			play.Type("G");
			// All eight accessory slots are shown while the larger harness is worn.
			Assert.True(play.Get<ItemGui[]>("equipmentAccessories")[7].gameObject.activeSelf);
			var printed = play.Type("Space S Space");
			Assert.Contains("[Harness] Freediving Harness", printed);
			// After the swap, accessory slot 2 onward is hidden, the watch in slot 3 is cleared
			// and unflagged, and the old harness at index 3 loses its equipped flag.
			Assert.False(play.Get<ItemGui[]>("equipmentAccessories")[2].gameObject.activeSelf);
			Assert.Equal(0, play.Get<int[]>("equippedAccessoryIdxs")[3]);
			Assert.Equal(0, play.Get<Item[]>("inventory")[watch].flags);
			Assert.Equal(0, play.Get<Item[]>("inventory")[3].flags);
			// the cursor skips the hidden slots: harness, regulator, two accessories, cancel
			Assert.Contains("[Cursor] Cancel", play.Type("W"));
			Assert.Contains("[Cursor] Nothing", play.Type("W"));
			Assert.Equal(11, play.Get<int>("m_equipCursor"));
			// Below the last shown accessory is Cancel, and picking it returns to the game state.
			play.Type("S Space");
			Assert.Same(play.Get<State[]>("m_states")[State.Game], play.Get<State>("m_currentState"));
		}
	}

	[Fact]
	public void People_answer_with_their_lines()
	{
		using (var play = Camp())
		{
			play.PlaceAt(0, 6, 8);
			// Said extracts the message line, which must equal one of that person's quote strings.
			Assert.Contains(Play.Said(play.Type("Space")), play.Get<string[]>("m_scubaQuotes"));
			play.PlaceAt(0, 23, 16);
			Assert.Contains(Play.Said(play.Type("Space")), play.Get<string[]>("m_innkeeperQuotes"));
			play.PlaceAt(0, 13, 16);
			// An empty camp cell answers with a fixed message.
			Assert.Contains("There is nothing here.", play.Type("Space"));
		}
	}

	[Fact]
	public void Relics_are_worth_twenty_a_metre_to_the_scientist()
	{
		using (var play = Camp())
		{
			// Floor 4 is 20 m down, since two floors read 10m at the desk, so the relic is worth
			// 20 × 20 = 400.
			play.PlaceAt(4, 10, 10);
			play.Cell(4, 10, 10).tileIdx = Tile.RelicSkull;
			Assert.Contains("You take the relic.", play.Type("Space"));
			// Taking the relic turns its cell into open water.
			Assert.Equal(Tile.Water, play.Cell(4, 10, 10).tileIdx);
			play.PlaceAt(0, 19, 8);
			var said = Play.Said(play.Type("Space"));
			Assert.Contains("400", said);
			// Each buying quote is a format string that takes the price as argument 0.
			Assert.Contains(play.Get<string[]>("m_scientistBuyingQuotes"), q => string.Format(q, 400) == said);
			// 1000 + 400 = 1400.
			Assert.Equal(1400, play.Get<int>("m_money"));
		}
	}

	[Fact]
	public void The_desk_lists_the_last_dive_and_a_night_costs_fifty_and_settles_everything()
	{
		using (var play = Camp())
		{
			play.PlaceAt(0, 16, 16);
			// Two floors down and two back up make the four turns and the 10 m depth listed for
			// day 1.
			play.Type("F F R R");
			play.PlaceAt(0, 26, 17);
			Assert.Contains("Day 1: 10m, 4 turns", play.Type("Space"));

			// Nitrogen, silt and the stock index are set so that the night's reset of each can be
			// seen.
			play.Get<float[]>("m_tissueNitrogen")[0] = 3f;
			play.Cell(5, 5, 5).flags = MapCell.Silted;
			var stock = play.Get<ItemForSale[]>("m_scubaItems")[0];
			stock.platonicIdx = 0;
			play.PlaceAt(0, 26, 15);
			// The bed cell sits beside the desk, and a night takes 1000 to 950.
			Assert.Contains("You sleep. Day 2 begins.", play.Type("Space"));
			Assert.Equal(950, play.Get<int>("m_money"));
			// emptied, then one turn of surface air
			Assert.InRange(play.Get<float[]>("m_tissueNitrogen")[0], 0f, 0.1f);
			Assert.Equal(MapCell.Nothing, play.Cell(5, 5, 5).flags);
			Assert.NotEqual(0, stock.platonicIdx);
			play.Set("m_money", 49);
			Assert.Contains("A night costs $50.", play.Type("Space"));
		}
	}

	[Fact]
	public void Quitting_in_the_game_saves_money_and_gear_and_game_over_deletes_the_save()
	{
		using (var play = Camp())
		{
			// Slot 2 is the first tank slot, which is why equippedTankIdxs[0] is checked after the
			// restart.
			var tank = play.Equip(9, 2);
			// With argument 3 the fill gives 1050 litres at 0.32 oxygen, and the save must bring
			// both values back.
			play.Call("FillTank", tank, 3);
			play.Set("m_money", 321);
			// Restart quits while in the game and starts again in the same folder, so the save is
			// read back.
			play.Restart();
			Assert.Equal(321, play.Get<int>("m_money"));
			Assert.Equal(tank, play.Get<int[]>("equippedTankIdxs")[0]);
			var item = play.Get<Item[]>("inventory")[tank];
			Assert.Equal(9, item.platonicIdx);
			Assert.Equal(Item.FlagEquipped, item.flags);
			Assert.Equal(1050f, item.totalGasL);
			Assert.Equal(0.32f, item.oxygenPercent);

			// quitting on the title keeps what was saved; game over deletes it
			play.Restart();
			Assert.Equal(321, play.Get<int>("m_money"));
			play.Type("Space");
			// Die ends the game, and the next start finds no save and falls back to 1000.
			play.Call("Die", "test");
			play.Restart();
			Assert.Equal(1000, play.Get<int>("m_money"));
		}
	}
}
