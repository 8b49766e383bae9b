/*
 * Steps the Zombie, Soldier and Bullet actors one Update at a time, with no game loop, and checks
 * position, heading, timers and flags after each step. Each test sets public fields directly so
 * that the expected values follow from fixed per-tick speeds.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace zombie_ops.Tests
{
    public class ActorTests
    {
        [Fact]
        public void An_active_zombie_walks_to_its_target_and_stops_within_one_unit()
        {
            // With speed forced to 0.5, one Update moves the zombie half a unit up Y toward (0,5),
            // and its heading becomes Atan2(1,0).
            Zombie zombie = new Zombie(new Vector2(0, 0), 0, true, new Vector2(0, 5), 1);
            zombie.speed = 0.5f;
            zombie.Update();
            Assert.Equal(new Vector2(0, 0.5f), zombie.pos);
            Assert.Equal((float)Math.Atan2(1, 0), zombie.leftrightRot);
            // At 0.5 a tick the zombie is at 4.0 after eight steps, exactly one unit short, and
            // moves on to 4.5. So a gap of exactly 1 does not stop it. The bound of 20 only limits
            // the loop.
            for (int i = 0; i < 20 && zombie.active; i++)
            {
                zombie.Update();
            }
            Assert.Equal(4.5f, zombie.pos.Y, 3);
            Assert.False(zombie.active);
        }

        [Fact]
        public void An_idle_zombie_turns_toward_its_heading_and_decides_when_its_timer_runs_out()
        {
            Zombie zombie = new Zombie(new Vector2(10, 10), 0, false, new Vector2(11, 11), 3);
            zombie.target_leftrightRot = 0.035f;
            zombie.decision_timer = 4;
            // Turning 0.01 a tick from 0, the heading reaches 0.03 within these four ticks. The
            // same four ticks run decision_timer down from 4, so the decision fires and the timer
            // resets.
            for (int i = 0; i < 4; i++)
            {
                zombie.Update();
            }
            // Within 0.01 of the heading it takes the heading it has.
            Assert.Equal(0.03f, zombie.leftrightRot, 3);
            Assert.Equal(zombie.target_leftrightRot, zombie.leftrightRot);
            Assert.Equal(zombie.max_decision_timer, zombie.decision_timer);
            // The decision need not make the zombie walk, so the target is checked only when it
            // does: each coordinate lies within 10 of (10,10).
            if (zombie.active)
            {
                Assert.InRange(zombie.target.X, 0, 20);
                Assert.InRange(zombie.target.Y, 0, 20);
            }
        }

        [Fact]
        public void A_soldier_picks_the_nearest_zombie_in_its_square_strikes_and_goes_back_to_idle()
        {
            Soldier soldier = new Soldier(new Vector2(20, 20), 0, false, 1);
            // (27,20) is 7 off on X and is ignored. (25,25) is 5 off on each axis and activates
            // the soldier.
            soldier.Find_Target(new Vector2(27, 20));
            Assert.False(soldier.active);
            soldier.Find_Target(new Vector2(25, 25));
            Assert.True(soldier.active);
            // A closer zombie replaces the target: (20,23), 3 units away, wins. (24,24), about 5.7
            // away, does not displace it.
            soldier.Find_Target(new Vector2(20, 23));
            Assert.Equal(new Vector2(20, 23), soldier.target);
            soldier.Find_Target(new Vector2(24, 24));
            Assert.Equal(new Vector2(20, 23), soldier.target);

            // The hit test is per axis: offsets of 0.9 on each axis hit although their length is
            // about 1.27, while an X offset of exactly 1 misses.
            Assert.True(soldier.hit_target(new Vector2(20.9f, 19.1f)));
            Assert.False(soldier.hit_target(new Vector2(21f, 20)));

            // Walks at 0.02 a tick until within one unit, then a 30-tick strike.
            soldier.decision_timer = 200;
            // Closing from 3 units to 1 at 0.02 a tick takes about 100 ticks, hence the bound of
            // 101.
            for (int i = 0; i < 101 && !soldier.attacking; i++)
            {
                soldier.Update();
            }
            Assert.True(soldier.attacking);
            Assert.Equal(30, soldier.decision_timer);
            soldier.Update();
            Assert.Equal(3, soldier.model);
            for (int i = 0; i < 29; i++)
            {
                soldier.Update();
            }
            Assert.False(soldier.attacking);
            Assert.False(soldier.active);

            // Reaching a target near the player ends in idling instead.
            soldier.active = true;
            soldier.near = true;
            soldier.target = soldier.pos + new Vector2(0, 0.5f);
            soldier.Update();
            Assert.False(soldier.active);
            Assert.False(soldier.attacking);

            // A dead soldier stays where it is.
            soldier.life = 0;
            soldier.active = true;
            Vector2 pos = soldier.pos;
            soldier.Update();
            Assert.Equal(pos, soldier.pos);
        }

        [Fact]
        public void Bullets_fly_by_type_rocks_and_javelins_drop_and_a_stopped_bullet_counts_up()
        {
            // In one Update, Bolt and Rock move 0.5625 along -Z at angle 0. Rock and Javelin tilt
            // down by 0.005 and 0.01. Shuriken, with π/2 as its second argument, moves one unit
            // along -X. Food does not move.
            Bullet bolt = new Bullet(Vector3.Zero, 0, 0, "Bolt");
            Bullet rock = new Bullet(Vector3.Zero, 0, 0, "Rock");
            Bullet javelin = new Bullet(Vector3.Zero, 0, 0, "Javelin");
            Bullet shuriken = new Bullet(Vector3.Zero, MathHelper.PiOver2, 0, "Shuriken");
            Bullet other = new Bullet(Vector3.Zero, 0, 0, "Food");
            foreach (Bullet bullet in new[] { bolt, rock, javelin, shuriken, other })
            {
                bullet.Update();
            }
            Assert.Equal(new Vector3(0, 0, -0.5625f), bolt.pos);
            Assert.Equal(0f, bolt.updownRot);
            Assert.Equal(3f, bolt.damage);
            Assert.Equal(-0.5625f, rock.pos.Z, 4);
            Assert.Equal(-0.005f, rock.updownRot);
            Assert.Equal(0.5f, rock.damage);
            Assert.Equal(-0.01f, javelin.updownRot);
            Assert.Equal(-1f, shuriken.pos.X, 4);
            Assert.Equal(-0.001f, shuriken.updownRot);
            Assert.Equal(Vector3.Zero, other.pos);

            // The first move used the starting pitch of 0, so Y drops below 0 only on this second
            // Update.
            rock.Update();
            Assert.True(rock.pos.Y < 0);
            // A non-zero dead_time freezes the bullet, and each Update adds one to dead_time.
            rock.dead_time = 1;
            Vector3 stuck = rock.pos;
            rock.Update();
            Assert.Equal(stuck, rock.pos);
            Assert.Equal(2, rock.dead_time);
        }
    }
}
