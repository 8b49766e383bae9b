/*
 * Checks the start-up path: the splash screen, the title menu, reading the saved highest level
 * from profile storage, and the response when a profile signs out. Tests step through the menu
 * with taps and read menu and storage state through named fields. Storage counts as ready once
 * storage_state is 2. The signed-in gamer and the StorageDevice live in fields that the game
 * replaces when the profile changes.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace zombie_ops.Tests
{
    public class StartTests
    {
        [Fact]
        public void A_at_the_splash_loads_the_content_and_shows_the_title_menu()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                // The first frame is a full 800 by 480 shot of the splash, taken before any player
                // has pressed A.
                yield return play.Shot();
                Assert.Equal(800 * 480, play.shot.Length);
                Assert.False(play.Get<bool>("player_chosen"));
                // A on the splash binds the game to the pad that pressed it, player one here. The
                // loaded menu art is then drawn at 310,135.
                yield return play.ToTitleMenu();
                Assert.Equal(PlayerIndex.One, play.Get<PlayerIndex>("myIndex"));
                yield return play.Shot();
                Assert.NotEqual(Color.Black, play.GetPixel(310, 135));
            }
        }

        [Fact]
        public void The_saved_highest_level_is_read_from_the_profiles_storage_at_start()
        {
            Play.Run(Script, Play.SavedAt(4));

            IEnumerable Script(Play play)
            {
                // Before storage is read, highest_level holds its default of 1, even though the
                // save holds 4.
                Assert.Equal(1, play.Get<int>("highest_level"));
                yield return play.Tap(Button.A);
                bool accessing = false;
                // The loop must see storage_state away from 2 at least once, so the read spans
                // frames and does not finish inside the tap.
                while (play.Get<int>("storage_state") != 2)
                {
                    accessing = true;
                    yield return null;
                }
                Assert.True(accessing);
                Assert.NotNull(play.Get<SignedInGamer>("gamer"));
                Assert.NotNull(play.Get<StorageDevice>("Remember_Device"));
                Assert.Equal(4, play.Get<int>("highest_level"));
            }
        }

        [Fact]
        public void Title_menu_moves_between_its_ends_and_opens_help_more_games_and_quit()
        {
            Play.Run(Script, quits: true);

            IEnumerable Script(Play play)
            {
                yield return play.ToTitleMenu();
                // Six taps each way run past both ends, and on_tile.Y stays between 0 and 4.
                for (int i = 0; i < 6; i++)
                {
                    yield return play.Tap(Button.DPadDown);
                }
                Assert.Equal(4, play.Get<Vector2>("on_tile").Y);
                for (int i = 0; i < 6; i++)
                {
                    yield return play.Tap(Button.DPadUp);
                }
                Assert.Equal(0, play.Get<Vector2>("on_tile").Y);

                // The stick steps once each time it crosses 0.24, however long it is held.
                play.Stick(Axis.LeftY, -1);
                yield return play.Frames(10);
                play.Stick(Axis.LeftY, 0);
                yield return play.Frames(2);
                // Ten frames of holding moved the cursor by one entry only, from 0 to 1.
                Assert.Equal(1, play.Get<Vector2>("on_tile").Y);

                // Menu entries by on_tile.Y: 2 opens help, closed with B; 3 opens the feedback
                // screen with Start, closed with A; 4 quits with A.
                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                Assert.True(play.Get<bool>("help_screen"));
                yield return play.Tap(Button.B);
                Assert.False(play.Get<bool>("help_screen"));

                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.Start);
                Assert.True(play.Get<bool>("feedback_screen"));
                yield return play.Shot();
                Assert.NotEqual(Color.Black, play.GetPixel(400, 240));
                yield return play.Tap(Button.A);
                Assert.False(play.Get<bool>("feedback_screen"));
                Assert.True(play.Get<bool>("title_menu"));

                yield return play.Tap(Button.DPadDown);
                yield return play.Tap(Button.A);
                // The run is set up with quits: true, and a hundred frames give the quit time to
                // end the game.
                yield return play.Frames(100);
            }
        }

        [Fact]
        public void Signing_out_the_players_profile_drops_its_storage_and_asks_again()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.ToTitleMenu();
                // Keeps the first gamer object so the test can check later that it has been
                // replaced.
                SignedInGamer first = play.Get<SignedInGamer>("gamer");

                // Another pad's profile leaves the player's storage alone.
                SignedInGamer.SignOut(PlayerIndex.Two);
                Assert.NotNull(play.Get<StorageDevice>("Remember_Device"));

                // Signing out pad one clears the device and know_device at once, with no frame in
                // between.
                SignedInGamer.SignOut(PlayerIndex.One);
                Assert.Null(play.Get<StorageDevice>("Remember_Device"));
                Assert.False(play.Get<bool>("know_device"));
                // Within 20 frames a device is fetched again and storage_state returns to 2, under
                // a different gamer object.
                yield return play.Until(() => play.Get<StorageDevice>("Remember_Device") != null && play.Get<int>("storage_state") == 2, 20);
                Assert.NotSame(first, play.Get<SignedInGamer>("gamer"));
            }
        }
    }
}
