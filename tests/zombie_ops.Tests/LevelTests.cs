/*
 * Drives the game through scripted frames to check how levels start, end, save and restart. Each
 * test hands Play.Run an iterator. Every yield returns a step such as a level start, a wait or a
 * button tap. The assertions between yields read game fields by name through Get and change them
 * through Set. AssertKit holds the inventory that every start and restart must hand out. The save
 * test runs the game twice on one data folder, so the second run reads what the first one wrote.
 */
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Xunit;

namespace zombie_ops.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Checks the starting kit: the axe in slot 0,0 with durability 200 and in hand, the given
        /// count of food in 1,0 and of bandages in 0,1, and life at 1000. A level start gives 2 of
        /// each, and a restart after death gives 1.
        /// </summary>
        private static void AssertKit(Play play, int food_and_bandages)
        {
            string[,] items = play.Get<string[,]>("items");
            int[,] counts = play.Get<int[,]>("items_count");
            Assert.Equal("Axe", items[0, 0]);
            Assert.Equal(200, play.Get<int[,]>("durability")[0, 0]);
            Assert.Equal("Food", items[1, 0]);
            Assert.Equal(food_and_bandages, counts[1, 0]);
            Assert.Equal("Bandage", items[0, 1]);
            Assert.Equal(food_and_bandages, counts[0, 1]);
            Assert.Equal("Axe", play.Get<string>("weapon"));
            Assert.Equal(1000f, play.Get<float>("life"));
        }

        [Fact]
        public void New_game_starts_the_tutorial_and_walking_out_of_the_building_completes_it()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(0);
                Assert.True(play.help_shown);
                Assert.Equal(0, play.Get<int>("level"));
                // The map is indexed x, height, z, so the tutorial's map is 10 cells wide, 4 high
                // and 50 long.
                Assert.Equal(new[] { 10, 4, 50 }, new[] { play.map.GetLength(0), play.map.GetLength(1), play.map.GetLength(2) });
                AssertKit(play, 2);

                // In the corridor behind the door at cells 2 and 3 of the z 14 wall, walking backwards.
                play.Place(5, 2, 24);
                // LeftY at -1 moves the view towards larger z. Each cell spans two units, so the z
                // 14 wall lies at 28, and passing Z 28 means the player has walked out through the
                // door.
                play.Stick(Axis.LeftY, -1);
                yield return play.Until(() => play.camera.cameraPosition.Z > 28, 300);
                play.Stick(Axis.LeftY, 0);
                yield return play.Frames(2);
                // Leaving the building starts the same dead_timer that runs after a death or a
                // cleared level, and level stays 0 until the next start.
                Assert.True(play.Get<int>("dead_timer") > 0);
                Assert.Equal(0, play.Get<int>("level"));
            }
        }

        [Fact]
        public void Continue_starts_level_one_on_a_generated_map_at_cell_18_18()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                Assert.Equal(1, play.Get<int>("level"));
                int[,,] map = play.map;
                Assert.Equal(20, map.GetLength(0));
                Assert.Equal(20, map.GetLength(2));
                // The border cells hold block 4, the outer wall, checked here at layers 1 and 2 on
                // all four sides.
                for (int i = 0; i < 20; i++)
                {
                    Assert.Equal(4, map[i, 1, 0]);
                    Assert.Equal(4, map[0, 2, i]);
                    Assert.Equal(4, map[19, 1, i]);
                    Assert.Equal(4, map[i, 2, 19]);
                }
                // Cells 10,10 and 17,16 hold 6 on every run, so these parts of the generated map
                // are fixed.
                Assert.Equal(6, map[10, 1, 10]);
                Assert.Equal(6, map[17, 1, 16]);
                // Cell 18,18 is world position 36,36, because each cell spans two units.
                Assert.Equal(36f, play.camera.cameraPosition.X);
                Assert.Equal(36f, play.camera.cameraPosition.Z);
                AssertKit(play, 2);

                // The survivors and the zombie marks within range have become soldiers and zombies.
                Assert.Equal(5, play.Get<int>("friends"));
                // Counts the zombies that are on and checks that none lies inside x and z 16.5 to
                // 53.5, around the start at 36,36. Note that zombie.pos.Y is the world z.
                int zombies = 0;
                foreach (Zombie zombie in play.zombies)
                {
                    if (zombie.on)
                    {
                        zombies++;
                        Assert.False(zombie.pos.X > 16.5f && zombie.pos.X < 53.5f && zombie.pos.Y > 16.5f && zombie.pos.Y < 53.5f);
                    }
                }
                Assert.True(zombies > 0);
                // zombies_left must match the zombies actually switched on, because the level ends
                // when it reaches 0.
                Assert.Equal(play.Get<int>("zombies_left"), zombies);
            }
        }

        [Fact]
        public void Level_two_is_30_cells_wide_with_one_room_at_cell_10_10()
        {
            // SavedAt(2) starts with a save at level 2. The same StartLevel(1) that opens level 1
            // elsewhere therefore opens level 2 here, which shows the level comes from the saved
            // highest level.
            Play.Run(Script, Play.SavedAt(2));

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                Assert.Equal(2, play.Get<int>("level"));
                int[,,] map = play.map;
                Assert.Equal(30, map.GetLength(0));
                Assert.Equal(30, map.GetLength(2));
                // Every room type floors at least 7 x 7 cells with 5; type 4 turns all but the edge back to 1.
                for (int i = 10; i < 17; i++)
                {
                    Assert.Equal(5, map[i, 0, 10]);
                    Assert.Equal(5, map[10, 0, i]);
                }
                Assert.Equal(1, map[5, 0, 5]);
            }
        }

        [Fact]
        public void Completing_a_level_saves_the_new_highest_and_the_next_start_continues_there()
        {
            // Both runs share this folder, which holds the save file.
            string data = Play.NewFolder();
            Play.Run(Finish, data);
            using (Stream stream = File.OpenRead(Play.SaveFile(data)))
            {
                // The save is the XML form of Game1.SaveLevelData, whose level_info carries the
                // highest level reached.
                Assert.Equal(2, ((Game1.SaveLevelData)new XmlSerializer(typeof(Game1.SaveLevelData)).Deserialize(stream)).level_info);
            }
            Play.Run(Continue, data);

            IEnumerable Finish(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // After Clear, zeroing zombies_left ends the level. dead_timer then reaches 50
                // while level still reads 1.
                play.Set("zombies_left", 0);
                yield return play.Until(() => play.Get<int>("dead_timer") == 50, 100);
                Assert.Equal(1, play.Get<int>("level"));
                // Holding Start on the end screen moves level to 2, and then the next map is set
                // up.
                play.Hold(Button.Start, true);
                yield return play.Until(() => play.Get<int>("level") == 2, 10);
                play.Hold(Button.Start, false);
                // new_level returns to 2 once the next level is running, and the 30-cell map
                // confirms it is level 2.
                yield return play.Until(() => play.Get<int>("new_level") == 2);
                Assert.Equal(30, play.map.GetLength(0));
                Assert.Equal(2, play.Get<int>("highest_level"));
            }

            IEnumerable Continue(Play play)
            {
                yield return play.ToTitleMenu();
                Assert.Equal(2, play.Get<int>("highest_level"));
                // The second title entry continues from highest_level, which has been read back
                // from the save.
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                yield return play.Until(() => play.Get<int>("new_level") == 2);
                Assert.Equal(2, play.Get<int>("level"));
            }
        }

        [Fact]
        public void Dying_sinks_the_view_and_Start_restarts_the_level_with_one_food_and_one_bandage()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // Life at 0 kills the player. By the time dead_timer reaches 50, the camera is off
                // and has sunk below height 2.
                play.Set("life", 0f);
                yield return play.Until(() => play.Get<int>("dead_timer") == 50, 100);
                Assert.False(play.camera.active);
                Assert.True(play.camera.cameraPosition.Y < 2);
                play.Hold(Button.Start, true);
                // new_level leaves 2 while the level restarts and comes back to 2 once it is
                // running again.
                yield return play.Until(() => play.Get<int>("new_level") != 2, 10);
                play.Hold(Button.Start, false);
                yield return play.Until(() => play.Get<int>("new_level") == 2, 10);
                Assert.Equal(1, play.Get<int>("level"));
                // The restart keeps level 1 but hands out only one food and one bandage.
                AssertKit(play, 1);
                Assert.True(play.camera.active);

                // Running out of energy kills as well.
                yield return play.Frames(2);
                // Energy at 0 sets life to 0 within two frames and starts dead_timer.
                play.Set("energy", 0f);
                yield return play.Frames(2);
                Assert.Equal(0f, play.Get<float>("life"));
                Assert.True(play.Get<int>("dead_timer") > 0);
            }
        }
    }
}
