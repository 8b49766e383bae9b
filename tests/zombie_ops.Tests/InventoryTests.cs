/*
 * Plays level 1 through a scripted Play session that presses buttons, moves sticks, waits on game
 * conditions and reads or writes game fields by name between frames. The tests search crates and
 * other map cells, and they check inventory, stored loot and cell values against fixed numbers. In
 * those numbers a map cell [x,1,z] sits at world (2x,2,2z), so cell 17,16 is the spot at
 * (34,2,32). The last test walks the inventory menu with the D-pad, equips, uses and destroys
 * items, and opens the help, feedback and title screens.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace zombie_ops.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// Flattens the 3×2 slots row by row into "name:count," pairs, so one string comparison
        /// shows whether any name or count changed.
        /// </summary>
        private static string Inventory(Play play)
        {
            string[,] items = play.Get<string[,]>("items");
            int[,] counts = play.Get<int[,]>("items_count");
            string all = "";
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    all += items[i, j] + ":" + counts[i, j] + ",";
                }
            }
            return all;
        }

        /// <summary>Holds Y until one search of the spot in front has finished.</summary>
        private static IEnumerable Search(Play play)
        {
            play.Hold(Button.Y, true);
            // The search must be seen to start (search_time above 0) before waiting for it to
            // return to 0. Otherwise the second wait would pass at once, because search_time is 0
            // before Y takes effect.
            yield return play.Until(() => play.Get<float>("search_time") > 0, 10);
            yield return play.Until(() => play.Get<float>("search_time") == 0, 300);
            play.Hold(Button.Y, false);
            yield return play.Frames(2);
        }

        [Fact]
        public void Holding_Y_at_a_crate_fills_the_search_and_gives_its_loot()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // Level 1 always has a crate in cell 17,16.
                play.Place(34, 2, 36);
                // Pushing forward from z 36 walks the player toward the crate at z 32 until
                // can_move_forward turns false, which leaves the crate in front.
                play.Stick(Axis.LeftY, 1);
                yield return play.Until(() => !play.camera.can_move_forward, 100);
                play.Stick(Axis.LeftY, 0);
                Assert.True(play.Get<bool>("show_search"));
                Assert.Equal(new Vector3(34, 2, 32), play.Get<Vector3>("search_spot"));

                string before = Inventory(play);
                play.Hold(Button.Y, true);
                yield return play.Frames(82);
                // Every 20 points of searching make a noise at the crate.
                Assert.Contains(play.Get<float[]>("stimuli_range"), range => range > 0);
                // Holding Y until the cell turns 0 covers the whole search. The test then expects
                // the inventory to have changed and the menu to have opened with the loot.
                yield return play.Until(() => play.map[17, 1, 16] == 0, 200);
                play.Hold(Button.Y, false);
                Assert.NotEqual(before, Inventory(play));
                Assert.True(play.Get<bool>("menu"));
            }
        }

        [Fact]
        public void Loot_that_does_not_fit_stays_in_the_crate_and_stacks_merge_up_to_999()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // Standing 1.5 units from the crate centre, the player already faces it, so no
                // walking is needed.
                play.Place(34, 2, 33.5f);
                string[,] items = play.Get<string[,]>("items");
                int[,] counts = play.Get<int[,]>("items_count");
                string[] full = { "Axe", "Sword", "Mace", "Lance", "Dagger", "Crossbow" };
                // i/2 and i%2 fill the slots row-major, [0,0], [0,1], [1,0] and so on. All six
                // slots are then taken, so no loot can be added.
                for (int i = 0; i < 6; i++)
                {
                    items[i / 2, i % 2] = full[i];
                    counts[i / 2, i % 2] = 0;
                }
                string before = Inventory(play);
                yield return Search(play);
                Assert.Equal(before, Inventory(play));
                // The emptied crate becomes cell 6 and keeps its loot in loot_items, tagged with
                // the crate's world position.
                Assert.Equal(6, play.map[17, 1, 16]);
                List<Loot_Item> stored = play.Get<List<Loot_Item>>("loot_items");
                Assert.Single(stored);
                Assert.Equal(new Vector3(34, 2, 32), stored[0].location);

                // The stored loot comes back at the next search and merges into a stack of its name.
                stored[0].loot_name = "Rock";
                stored[0].loot_amt = 40;
                items[1, 0] = "Rock";
                counts[1, 0] = 980;
                items[1, 1] = "";
                yield return Search(play);
                // 980 + 40 = 1020, so the existing Rock stack is capped at 999, and the 21 left
                // over start a new Rock stack in the empty slot [1,1]. Once all the stored loot is
                // taken, the cell becomes 0.
                Assert.Equal(999, counts[1, 0]);
                Assert.Equal("Rock", items[1, 1]);
                Assert.Equal(21, counts[1, 1]);
                Assert.Equal(0, play.map[17, 1, 16]);
            }
        }

        [Fact]
        public void Cells_9_10_and_11_and_the_ring_answer_a_search_as_the_rules_say()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(34, 2, 33.5f);
                int[,] counts = play.Get<int[,]>("items_count");

                // 10 takes a bandage and becomes a crate.
                play.map[17, 1, 16] = 10;
                yield return Search(play);
                Assert.Equal(6, play.map[17, 1, 16]);
                // Slot [0,1] counts the bandage this cell hands out.
                Assert.Equal(1, counts[0, 1]);

                // 11 opens only with no zombie within 11 units.
                play.map[17, 1, 16] = 11;
                // Cell 18,12 is world (36,24), about 9.7 units from the player at (34,33.5),
                // inside the 11-unit range. The two frames give the -1 cell time to take effect
                // before the search. Clear later removes it, and the same search then opens the
                // cell.
                play.map[18, 1, 12] = -1;
                yield return play.Frames(2);
                yield return Search(play);
                Assert.Equal(11, play.map[17, 1, 16]);
                play.Clear();
                yield return Search(play);
                Assert.Equal(6, play.map[17, 1, 16]);

                // 9 only answers with a sound.
                play.map[17, 1, 16] = 9;
                yield return Search(play);
                Assert.Equal(9, play.map[17, 1, 16]);

                // With the ring a crate opens at once.
                play.map[17, 1, 16] = 6;
                play.Set("has_ring", true);
                // Two frames of Y are enough, instead of a full Search.
                play.Hold(Button.Y, true);
                yield return play.Frames(2);
                play.Hold(Button.Y, false);
                Assert.Equal(0, play.map[17, 1, 16]);
            }
        }

        [Fact]
        public void The_inventory_menu_equips_eats_bandages_drops_and_shows_its_entries()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                string[,] items = play.Get<string[,]>("items");
                int[,] counts = play.Get<int[,]>("items_count");
                // The sword gets 150 durability. The boots get a count of -1 and a set has_boots,
                // so destroying them has an effect to undo. Energy and life start at 500 and 600
                // so that eating and bandaging show as 250 gains.
                items[2, 0] = "Sword";
                play.Get<int[,]>("durability")[2, 0] = 150;
                items[2, 1] = "Boots";
                counts[2, 1] = -1;
                play.Set("has_boots", true);
                play.Set("energy", 500f);
                play.Set("life", 600f);

                yield return play.Tap(Button.Start);
                Assert.True(play.Get<bool>("menu"));
                // Four rights and six downs leave the cursor at (3,5). Five ups and one left then
                // bring it to (2,0), the sword's slot.
                for (int i = 0; i < 4; i++)
                {
                    yield return play.Tap(Button.DPadRight);
                }
                for (int i = 0; i < 6; i++)
                {
                    yield return play.Tap(Button.DPadDown);
                }
                Assert.Equal(new Vector2(3, 5), play.Get<Vector2>("on_tile"));
                for (int i = 0; i < 5; i++)
                {
                    yield return play.Tap(Button.DPadUp);
                }
                yield return play.Tap(Button.DPadLeft);
                Assert.Equal(new Vector2(2, 0), play.Get<Vector2>("on_tile"));

                // Equip the sword.
                yield return play.Tap(Button.A);
                yield return play.Tap(Button.DPadRight);
                yield return play.Tap(Button.A);
                Assert.Equal("Sword", play.Get<string>("weapon"));
                // Equipping the sword sets damage to 2 and closes the menu.
                Assert.Equal(2f, play.Get<float>("damage"));
                Assert.False(play.Get<bool>("menu"));

                // Hold the food and eat it.
                yield return play.Tap(Button.Start);
                yield return play.Tap(Button.DPadLeft);
                yield return play.Tap(Button.DPadLeft);
                yield return play.Tap(Button.A);
                yield return play.Tap(Button.DPadRight);
                yield return play.Tap(Button.DPadRight);
                yield return play.Tap(Button.A);
                Assert.Equal("Food", play.Get<string>("throwing_item"));
                // X uses the held food: energy goes from 500 to 750, and one food is left in slot
                // [1,0].
                yield return play.Tap(Button.X);
                Assert.Equal(750f, play.Get<float>("energy"), 0);
                Assert.Equal(1, counts[1, 0]);

                // Hold a bandage and use it.
                yield return play.Tap(Button.Start);
                for (int i = 0; i < 3; i++)
                {
                    yield return play.Tap(Button.DPadLeft);
                }
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                for (int i = 0; i < 3; i++)
                {
                    yield return play.Tap(Button.DPadRight);
                }
                yield return play.Tap(Button.A);
                // X is pressed only after reload is back to 0, following the use just before.
                yield return play.Until(() => play.Get<int>("reload") == 0, 50);
                yield return play.Tap(Button.X);
                // The bandage adds 250 life, 600 to 850, and leaves one bandage in slot [0,1].
                Assert.Equal(850f, play.Get<float>("life"));
                Assert.Equal(1, counts[0, 1]);

                // Destroy drops the boots, and their effect with them, but not the equipped sword.
                yield return play.Tap(Button.Start);
                yield return play.Tap(Button.DPadLeft);
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                yield return play.Tap(Button.DPadRight);
                yield return play.Tap(Button.DPadDown);
                // Here the second action, one down from the first, is Destroy. It empties the
                // boots slot and clears has_boots.
                yield return play.Tap(Button.A);
                Assert.Equal("", items[2, 1]);
                Assert.False(play.Get<bool>("has_boots"));
                yield return play.Tap(Button.DPadLeft);
                yield return play.Tap(Button.A);
                yield return play.Tap(Button.DPadRight);
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                // The same Destroy on the equipped sword leaves it in its slot.
                Assert.Equal("Sword", items[2, 0]);

                // Back, Help/Pause, More Games and Quit.
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                Assert.False(play.Get<bool>("menu"));
                yield return play.Tap(Button.Start);
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                Assert.True(play.Get<bool>("help_screen"));
                yield return play.Tap(Button.A);
                Assert.False(play.Get<bool>("help_screen"));
                yield return play.Tap(Button.DPadDown);
                // One step below Help/Pause, More Games opens the feedback screen. B leaves it,
                // and the entry below that, Quit, returns to the title menu.
                yield return play.Tap(Button.A);
                Assert.True(play.Get<bool>("feedback_screen"));
                yield return play.Tap(Button.B);
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                Assert.True(play.Get<bool>("title_menu"));
            }
        }
    }
}
