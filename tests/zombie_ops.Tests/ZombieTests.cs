/*
 * Checks zombies, combat and soldiers on level 1. Tests write a mark of -1 into a map cell near
 * the player. Within a frame or two the game turns it into a zombie and clears the cell, and First
 * picks that zombie up. The scripts then drive the player with sticks and buttons, reading the
 * zombie's fields directly and the player's through named game fields. They count frames to
 * measure bites, hits, thrown items and bolts. Soldiers are tested the same way, using a survivor
 * cell of 100.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace zombie_ops.Tests
{
    public class ZombieTests
    {
        /// <summary>
        /// Returns the first zombie that is on, or null when none is. After Clear the tests add a
        /// single mark, so this is the zombie made from it.
        /// </summary>
        private static Zombie First(Play play)
        {
            foreach (Zombie zombie in play.zombies)
            {
                if (zombie.on)
                {
                    return zombie;
                }
            }
            return null;
        }

        [Fact]
        public void A_mark_near_the_player_becomes_a_zombie_that_hunts_and_bites_less_through_a_helmet()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 36);
                // Cell 18,16 is world z 32, four units from the player at 36,36. That is close
                // enough for the zombie to start active with the player as its target.
                play.map[18, 1, 16] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                Assert.NotNull(zombie);
                Assert.Equal(0, play.map[18, 1, 16]);
                Assert.True(zombie.active);
                Assert.Equal(new Vector2(36, 36), zombie.target);

                // Waits for the first bite plus two frames, then measures. Ten frames cost 10
                // life, so a bite takes 1 a frame.
                yield return play.Until(() => play.Get<float>("life") < 1000f, 300);
                yield return play.Frames(2);
                float life = play.Get<float>("life");
                yield return play.Frames(10);
                Assert.Equal(life - 10, play.Get<float>("life"));
                // With has_armor set, the same ten frames cost 5.
                play.Set("has_armor", true);
                life = play.Get<float>("life");
                yield return play.Frames(10);
                Assert.Equal(life - 5, play.Get<float>("life"));
            }
        }

        [Fact]
        public void An_idle_zombie_out_of_reach_walks_to_a_shout()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 36);
                // Cell 18,8 is world z 16, twenty units from the player, so the zombie does not
                // target the player at once.
                play.map[18, 1, 8] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                Assert.NotEqual(new Vector2(36, 36), zombie.target);
                // B shouts, and the idle zombie takes the player's position as its target and
                // turns active within the tap.
                yield return play.Tap(Button.B);
                Assert.Equal(new Vector2(36, 36), zombie.target);
                Assert.True(zombie.active);
            }
        }

        [Fact]
        public void A_zombie_walking_into_a_wall_steps_back_and_takes_a_detour()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 36);
                // The mark only serves to spawn a zombie, which the test then moves by hand.
                play.map[2, 1, 10] = -1;
                yield return play.Frames(2);
                Zombie walker = First(play);
                // Heading straight into the outer wall at x 0.
                walker.pos = new Vector2(1.6f, 20);
                walker.target = new Vector2(-10, 20);
                walker.leftrightRot = MathHelper.Pi;
                walker.active = true;
                // By the time its next decision is due, the zombie must have stayed clear of the
                // wall (x above 1.25) and picked a target other than the one inside it.
                yield return play.Until(() => walker.decision_timer > walker.max_decision_timer, 200);
                Assert.True(walker.pos.X > 1.25f);
                Assert.NotEqual(new Vector2(-10, 20), walker.target);
                // Out of the world and out of range, it is put back at cell 1,1 to be stored.
                walker.pos = new Vector2(-20, -20);
                yield return play.Frames(2);
                Assert.True(Vector2.Distance(walker.pos, new Vector2(2, 2)) < 1);
            }
        }

        /// <summary>
        /// Steps back until the zombie is two units ahead, then swings and waits for the swing to end.
        /// Cells x 17 to 19 hold no pillars, so the player has room to step back along x 36.
        /// </summary>
        private static IEnumerable Swing(Play play, Zombie zombie)
        {
            play.Stick(Axis.LeftY, -1);
            // zombie.pos.Y is the zombie's world z, which is why it is compared with the camera's
            // Z.
            yield return play.Until(() => play.camera.cameraPosition.Z - zombie.pos.Y >= 2f, 200);
            play.Stick(Axis.LeftY, 0);
            yield return play.Tap(Button.X);
            yield return play.Until(() => play.Get<int>("attack_time") == 0, 200);
        }

        [Fact]
        public void X_swings_the_axe_two_hits_kill_a_zombie_and_the_count_falls()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // The player stands at 36,30 and the mark at cell 18,14 lies at world z 28, two
                // units away.
                play.Place(36, 2, 30);
                play.map[18, 1, 14] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                yield return Swing(play, zombie);
                // The axe does 1 damage, so the zombie's 2 life falls to 1. Each hit costs the axe
                // one durability, 200 to 199.
                Assert.Equal(1f, zombie.life);
                Assert.Equal(199, play.Get<int[,]>("durability")[0, 0]);
                yield return Swing(play, zombie);
                Assert.Equal(0f, zombie.life);
                // The zombie stays on while dead_time runs, and only then switches off and leaves
                // zombies_left at 0.
                Assert.True(zombie.dead_time < 100);
                Assert.Equal(1, play.Get<int>("kill_count"));
                yield return play.Until(() => !zombie.on, 200);
                Assert.Equal(0, play.Get<int>("zombies_left"));
            }
        }

        [Fact]
        public void A_worn_out_weapon_breaks_and_then_does_half_damage()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 30);
                // At durability 0 the next hit wears the axe out, taking it to -1, yet still does
                // full damage: 2 to 1. Later hits do half: 1 to 0.5.
                play.Get<int[,]>("durability")[0, 0] = 0;
                play.map[18, 1, 14] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                yield return Swing(play, zombie);
                Assert.Equal(-1, play.Get<int[,]>("durability")[0, 0]);
                Assert.Equal(1f, zombie.life);
                yield return Swing(play, zombie);
                Assert.Equal(0.5f, zombie.life);
            }
        }

        [Fact]
        public void Shoulder_buttons_cycle_through_weapons_and_stacks()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // A sword in slot 2,0 gives the shoulders three stops: the axe at 0,0, food at 1,0
                // and the sword at 2,0.
                play.Get<string[,]>("items")[2, 0] = "Sword";
                play.Get<int[,]>("durability")[2, 0] = 150;
                // RightShoulder steps forward from the axe to food, held for throwing, then to the
                // sword, whose damage is 2. LeftShoulder steps back the same way and ends on the
                // axe at damage 1.
                yield return play.Tap(Button.RightShoulder);
                Assert.True(play.Get<bool>("throwing"));
                Assert.Equal("Food", play.Get<string>("throwing_item"));
                yield return play.Tap(Button.RightShoulder);
                Assert.False(play.Get<bool>("throwing"));
                Assert.Equal("Sword", play.Get<string>("weapon"));
                Assert.Equal(2f, play.Get<float>("damage"));
                yield return play.Tap(Button.LeftShoulder);
                Assert.Equal("Food", play.Get<string>("throwing_item"));
                yield return play.Tap(Button.LeftShoulder);
                Assert.False(play.Get<bool>("throwing"));
                Assert.Equal("Axe", play.Get<string>("weapon"));
                Assert.Equal(1f, play.Get<float>("damage"));
            }
        }

        [Fact]
        public void A_held_rock_is_thrown_flies_and_hits_a_zombie()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 36);
                // Thirty rocks replace the food in slot 1,0, so RightShoulder selects them for
                // throwing.
                play.Get<string[,]>("items")[1, 0] = "Rock";
                play.Get<int[,]>("items_count")[1, 0] = 30;
                yield return play.Tap(Button.RightShoulder);
                Assert.Equal("Rock", play.Get<string>("throwing_item"));
                // Cell 18,15 is world z 30, six units from the player.
                play.map[18, 1, 15] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                // X throws one rock: one bullet appears and the stack drops to 29. Once the bullet
                // list empties, the rock has taken 0.5 from the zombie's 2 life.
                yield return play.Tap(Button.X);
                Assert.Single(play.Get<System.Collections.Generic.List<Bullet>>("bullets"));
                Assert.Equal(29, play.Get<int[,]>("items_count")[1, 0]);
                yield return play.Until(() => play.Get<System.Collections.Generic.List<Bullet>>("bullets").Count == 0, 30);
                Assert.Equal(1.5f, zombie.life);
            }
        }

        [Fact]
        public void A_crossbow_shoots_a_bolt_from_the_quiver()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Place(36, 2, 36);
                string[,] items = play.Get<string[,]>("items");
                int[,] counts = play.Get<int[,]>("items_count");
                // The crossbow goes in slot 1,0 with a count of 0, and the quiver in 2,0 with five
                // bolts.
                items[1, 0] = "Crossbow";
                counts[1, 0] = 0;
                play.Get<int[,]>("durability")[1, 0] = 200;
                items[2, 0] = "Quiver";
                counts[2, 0] = 5;
                yield return play.Tap(Button.RightShoulder);
                Assert.Equal("Crossbow", play.Get<string>("weapon"));
                yield return play.Tap(Button.X);
                // The bolt can appear some frames after X, hence the wait. Firing it takes one
                // bolt from the quiver.
                yield return play.Until(() => play.Get<System.Collections.Generic.List<Bullet>>("bullets").Count == 1, 100);
                Bullet bolt = play.Get<System.Collections.Generic.List<Bullet>>("bullets")[0];
                Assert.Equal("Bolt", bolt.type);
                Assert.Equal(4, counts[2, 0]);
                float z = bolt.pos.Z;
                // A rock ahead of it in the list hits a wall; the bolt still flies on that frame.
                play.map[16, 1, 18] = 4;
                play.Get<System.Collections.Generic.List<Bullet>>("bullets").Insert(0, new Bullet(new Vector3(32, 2, 36), 0, 0, "Rock"));
                yield return play.Frames(1);
                Assert.True(bolt.pos.Z < z);
            }
        }

        [Fact]
        public void Survivors_become_soldiers_that_wander_fight_zombies_and_can_die()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                // Every survivor cell on the map has become a soldier.
                Assert.Equal(5, play.Get<int>("friends"));
                // Survivor cells hold values above 99, and none may remain once they have become
                // soldiers.
                Assert.DoesNotContain(play.map.Cast<int>(), cell => cell > 99);
                Assert.Contains(play.soldiers, each => each.on);
                play.Clear();
                play.Place(36, 2, 36);
                // Open ground around cell 10,10, where a survivor is set down.
                for (int x = 4; x < 16; x++)
                {
                    for (int z = 4; z < 16; z++)
                    {
                        for (int y = 1; y < 4; y++)
                        {
                            play.map[x, y, z] = 0;
                        }
                    }
                }
                // A survivor of 100 at cell 10,10 becomes soldier 0 at world 20,20, and friends is
                // set to 1 to count it.
                play.map[10, 1, 10] = 100;
                play.Set("friends", 1);
                yield return play.Frames(2);
                Soldier soldier = play.soldiers[0];
                Assert.True(soldier.on);
                Assert.True(Vector2.Distance(new Vector2(20, 20), soldier.pos) < 0.1f);
                // Sixty frames later the soldier has wandered more than half a unit away.
                yield return play.Frames(60);
                Assert.True(Vector2.Distance(new Vector2(20, 20), soldier.pos) > 0.5f);

                // Turns the soldier's position back into a cell and marks the cell two lower on x,
                // four units away. The wait ends once the soldier has wounded the new zombie below
                // its life of 2.
                play.map[(int)soldier.pos.X / 2 - 2, 1, (int)soldier.pos.Y / 2] = -1;
                yield return play.Frames(2);
                Zombie zombie = First(play);
                yield return play.Until(() => zombie.life < 2, 600);

                // With life 1 and a second zombie two cells the other way, the soldier is killed.
                // friends then falls to 0 and the soldier switches off.
                soldier.life = 1;
                play.map[(int)soldier.pos.X / 2 + 2, 1, (int)soldier.pos.Y / 2] = -1;
                yield return play.Until(() => soldier.life <= 0, 600);
                yield return play.Until(() => play.Get<int>("friends") == 0, 200);
                Assert.False(soldier.on);
            }
        }
    }
}
