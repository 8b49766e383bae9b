/*
 * Checks the player's movement through the first-person camera: walls, speed from energy and
 * sprinting, falling, jumping, blocks overhead, view pitch and energy drain. It also checks the
 * radar toggle and the level card on screen. Each test starts level 1, calls Clear and sets the
 * view with Place. It then steers with stick, trigger and button inputs over counted frames,
 * reading results from play.camera and named game fields.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Xunit;

namespace zombie_ops.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void Walking_stops_at_walls_sprinting_doubles_speed_and_the_hud_shows_the_player()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // Position 36,2,36 is the middle of cell 18,18, next to the outer wall in cell 19.
                play.Place(36, 2, 36);

                // The outer wall stands in cell 19: its box starts at x 36.75.
                play.Stick(Axis.LeftX, 1);
                yield return play.Frames(40);
                play.Stick(Axis.LeftX, 0);
                float x = play.camera.cameraPosition.X;
                // The player must stop within a quarter unit of the wall box without entering it.
                Assert.True(x > 36.5f && x < 36.75f, "x " + x);

                // Energy lowers the speed in steps of 200; sprinting doubles the step.
                Assert.Equal(2.5f, play.camera.movement_speed);
                // Holding the left stick in sprints, which doubles 2.5 to 5.
                play.Hold(Button.LeftStick, true);
                yield return play.Frames(2);
                Assert.Equal(5f, play.camera.movement_speed);
                play.Hold(Button.LeftStick, false);
                // At 700 energy the speed drops to 2. At 150, with the left trigger held fully, it
                // is 1.
                play.Set("energy", 700f);
                yield return play.Frames(2);
                Assert.Equal(2f, play.camera.movement_speed);
                play.Set("energy", 150f);
                play.Trigger(Axis.TriggerLeft, 1);
                yield return play.Frames(2);
                Assert.Equal(1f, play.camera.movement_speed);
                play.Trigger(Axis.TriggerLeft, 0);

                // Energy falls by one each time the timer runs out.
                play.Set("energy_timer", 1f);
                yield return play.Frames(1);
                Assert.Equal(149f, play.Get<float>("energy"));

                // Back toggles the radar: it starts on, the first tap turns it off and the second
                // turns it on again.
                yield return play.Tap(Button.Back);
                Assert.False(play.Get<bool>("radar"));
                yield return play.Tap(Button.Back);
                Assert.True(play.Get<bool>("radar"));

                // Level 1 opens with 200 frames of its loot-and-kill card over the view.
                play.Set("level_timer", 0);
                // At least one pixel in the box from 50 to 149 across and 50 to 74 down must be
                // strongly red.
                yield return play.Shot();
                bool red = false;
                for (int px = 50; px < 150; px++)
                {
                    for (int py = 50; py < 75; py++)
                    {
                        Color c = play.GetPixel(px, py);
                        red |= c.R > 200 && c.G < 60 && c.B < 60;
                    }
                }
                Assert.True(red);
            }
        }

        [Fact]
        public void The_player_falls_onto_the_block_below_jumps_with_A_and_stops_at_a_ceiling()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // A block of type 4 at layer 1 of cell 18,18 gives the player something to land on
                // from height 7.
                play.map[18, 1, 18] = 4;
                play.Place(36, 7, 36);
                yield return play.Frames(20);
                // Standing on that block, the view rests at height 4 and falling is cleared.
                Assert.Equal(4f, play.camera.cameraPosition.Y);
                Assert.False(play.camera.falling);

                yield return play.Tap(Button.A);
                yield return play.Frames(5);
                // Five frames after A the view has risen above 4.5, and forty more bring it back
                // down to 4.
                Assert.True(play.camera.cameraPosition.Y > 4.5f);
                yield return play.Frames(40);
                Assert.Equal(4f, play.camera.cameraPosition.Y);

                // A block above the head ends the jump under it.
                play.map[18, 1, 18] = 0;
                // The block moves from layer 1 to layer 2, and the player now stands on open floor
                // at height 2.
                play.map[18, 2, 18] = 4;
                play.Place(36, 2, 36);
                yield return play.Frames(3);
                yield return play.Tap(Button.A);
                yield return play.Frames(10);
                // jumping back at 0 and a height of no more than 2 show that the block cut the
                // jump off.
                Assert.Equal(0, play.camera.jumping);
                Assert.True(play.camera.cameraPosition.Y <= 2f);
            }
        }

        [Fact]
        public void The_view_stops_short_of_straight_up_and_down()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // Holding RightY for 70 frames one way and 120 the other must pin updownRot at 1.3
                // and -1.3, short of the roughly 1.57 radians of straight up or down.
                play.Stick(Axis.RightY, 1);
                yield return play.Frames(70);
                Assert.Equal(1.3f, play.camera.updownRot);
                play.Stick(Axis.RightY, -1);
                yield return play.Frames(120);
                Assert.Equal(-1.3f, play.camera.updownRot);
            }
        }

        [Fact]
        public void Boots_halve_the_energy_drain()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                // While walking, energy_timer falls by 1 a frame: 100 to 90 in ten frames.
                play.Set("energy_timer", 100f);
                yield return play.Frames(10);
                Assert.Equal(90f, play.Get<float>("energy_timer"));
                play.Set("has_boots", true);
                play.Hold(Button.LeftStick, true);
                // A frame passes before the reset so that the sprint is already on. With boots it
                // then falls by 3.5 a frame: 100 to 65 in ten frames.
                yield return play.Frames(1);
                play.Set("energy_timer", 100f);
                yield return play.Frames(10);
                Assert.Equal(65f, play.Get<float>("energy_timer"));
            }
        }
    }
}
