using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace zombie_ops.Tests
{
    public class SceneTests
    {
        [Fact]
        public void The_calm_song_repeats_and_the_battle_song_plays_while_five_zombies_see_the_player()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                Song[] songs = play.Get<Song[]>("songs");
                Assert.Same(songs[0], MediaPlayer.Queue.ActiveSong);
                Assert.True(MediaPlayer.IsRepeating);

                play.Clear();
                play.Place(36, 2, 36);
                play.map[16, 1, 18] = -1;
                play.map[18, 1, 16] = -1;
                play.map[16, 1, 16] = -1;
                play.map[16, 1, 17] = -1;
                play.map[17, 1, 17] = -1;
                yield return play.Until(() => MediaPlayer.Queue.ActiveSong == songs[1], 20);

                // While any zombie still sees the player, the battle song stays after its timer runs out.
                play.zombies[0].on = false;
                play.Set("spotted_timer", 1);
                yield return play.Frames(5);
                Assert.Same(songs[1], MediaPlayer.Queue.ActiveSong);

                // Once no zombie sees the player and the battle timer has run out, the calm song returns.
                play.Clear();
                play.Set("spotted_timer", 1);
                yield return play.Until(() => MediaPlayer.Queue.ActiveSong == songs[0], 20);
            }
        }

        [Fact]
        public void A_level_frame_draws_the_skybox_behind_the_blocks()
        {
            Play.Run(Script);

            IEnumerable Script(Play play)
            {
                yield return play.StartLevel(1);
                play.Clear();
                play.Set("level_timer", 0);
                play.Place(36, 2, 36);
                play.camera.updownRot = 0.7f;
                yield return play.Shot();
                // Above the walls the sky texture shows through the "effects" asset, unlit and unfogged.
                Assert.Equal(new Color(128, 128, 128), play.GetPixel(400, 20));
                // Looking at the wall a step away, blocks fill the view, lit by their BasicEffect.
                play.camera.updownRot = 0;
                play.camera.leftrightRot = -MathHelper.PiOver2;
                yield return play.Shot();
                Color wall = play.GetPixel(400, 150);
                Assert.NotEqual(Color.Black, wall);
                Assert.NotEqual(new Color(128, 128, 128), wall);
            }
        }
    }
}
