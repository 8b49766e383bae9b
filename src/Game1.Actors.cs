/*
 * Moves the zombies and the player against the block map. Noise points sit in a fixed pool of
 * slots that idle zombies read. spawn_zombies turns counters kept in layer 1 of map into zombies
 * and soldiers near a point, and zombie_ai writes counters back when zombies stray far from the
 * camera, so that layer holds both walls (values above zero) and a spawn queue. Each zombie_ai
 * call picks targets, moves, damages and kills zombies, then sets the chase-music flags from how
 * many chase the player. check_movement clears or blocks the camera's four move directions, and
 * handles landing, head bumps and jump starts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace zombie_ops
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Stores a noise at new_vec with square half-width dist in the first slot whose range is
        /// zero or less, and stops there. A slot is free again only once its range is zero or
        /// below. When every slot is taken the noise is dropped. stimuli_range must be at least as
        /// long as stimuli.
        /// </summary>
        public void add_stimuli(Vector2 new_vec, float dist)
        {
            for (int i = 0; i < stimuli.Length; i++)
            {
                if (stimuli_range[i] <= 0f)
                {
                    stimuli[i] = new_vec;
                    stimuli_range[i] = dist;

                    break;
                }
            }
        }

        /// <summary>
        /// The arguments are compared with map indices, so they are cell coordinates. The scan
        /// covers camera-range up to camera+range-1 on each axis and drains the layer-1 counters
        /// there. Each actor is placed at cell*2, the world position of that cell.
        /// </summary>
        public void spawn_zombies(float camera_x, float camera_z)
        {
            for (int curx = ((int)camera_x - range); curx < ((int)camera_x + range); curx++)
            {
                for (int curz = ((int)camera_z - range); curz < ((int)camera_z + range); curz++)
                {
                    // Cells off the map are skipped, so near an edge the scanned square is
                    // clipped.
                    if (curx >= 0 && curx < max_x && curz >= 0 && curz < max_z)
                    {
                        // A negative value is a count of parked zombies: -3 spawns three zombies
                        // and leaves the cell at 0, open ground again.
                        while (map[curx, 1, curz] < 0)
                        {
                            // seed steps once per spawned actor and cycles through 0 to 200.
                            seed++;

                            if (seed > 200)
                            {
                                seed = 0;
                            }
                            map[curx, 1, curz]++;

                            add_zombie(new Vector2((curx * 2), (curz * 2)));
                        }

                        // A value above 99 holds soldiers: 102 spawns at 101, 100 and 99, so it
                        // gives three soldiers, 102 minus 99.
                        while(map[curx, 1, curz] > 99)
                        {
                            seed++;

                            if (seed > 200)
                            {
                                seed = 0;
                            }
                            map[curx, 1, curz]--;

                            add_soldier(new Vector2((curx * 2), (curz * 2)));

                            // Zeroing at 99 ends the loop and clears the cell; left at 99, the
                            // cell would still count as a wall, since any value above zero blocks.
                            if(map[curx, 1, curz] == 99)
                            {
                                map[curx, 1, curz] = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// hands_offset is added to the camera position to get the melee hit point. In each
        /// zombie's pos, Y holds world Z.
        /// </summary>
        public void zombie_ai(Vector3 hands_offset)
        {
            // Reset every call, so the music check at the end sees only this call's chasers.
            spotted_count = 0;

            for (int a = 0; a < zombie_length; a++)
            {
                if (zombies[a].on == true)
                {
                    // A dead_time of 100 marks a living zombie. A kill drops it to 99, which sends
                    // the zombie into the countdown branch below from the next call on.
                    if (zombies[a].dead_time == 100)
                    {
                        // New targets are chosen only while decision_timer is at most its maximum.
                        // The collision code pushes it to max+20 to skip this step.
                        if (zombies[a].decision_timer <= zombies[a].max_decision_timer)
                        {
                            // The player is the default target; a soldier replaces it only if
                            // nearer.
                            Vector2 target = new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z);

                            if (friends > 0)
                            {
                                for (int b = 0; b < soldier_length; b++)
                                {
                                    if (soldiers[b].on == true)
                                    {
                                        if (soldiers[b].life > 0)
                                        {
                                            // Only soldiers inside a 6-unit box count, and each
                                            // must be nearer than the current target. As a result,
                                            // the nearest such soldier wins.
                                            if (soldiers[b].pos.X < zombies[a].pos.X + 6 && soldiers[b].pos.X > zombies[a].pos.X - 6 && soldiers[b].pos.Y < zombies[a].pos.Y + 6 && soldiers[b].pos.Y > zombies[a].pos.Y - 6)
                                            {
                                                if (Vector2.Distance(zombies[a].pos, soldiers[b].pos) < Vector2.Distance(zombies[a].pos, target))
                                                {
                                                    target = soldiers[b].pos;

                                                    // A soldier within 0.25 on both axes loses 0.5 life
                                                    // per call for each zombie touching it.
                                                    if (soldiers[b].pos.X < zombies[a].pos.X + 0.25f && soldiers[b].pos.X > zombies[a].pos.X - 0.25f && soldiers[b].pos.Y < zombies[a].pos.Y + 0.25f && soldiers[b].pos.Y > zombies[a].pos.Y - 0.25f)
                                                    {
                                                        soldiers[b].life = soldiers[b].life - 0.5f;

                                                        // The check needs an exact float multiple of 10:
                                                        // from 100, the sound first plays at 90, after 20
                                                        // bites. It is heard only when the camera is within
                                                        // 12.
                                                        if (soldiers[b].life % 10 == 0)
                                                        {
                                                            Vector2 camera_2d = new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z);

                                                            if (camera_2d.X < soldiers[b].pos.X + 12 && camera_2d.X > soldiers[b].pos.X - 12 && camera_2d.Y < soldiers[b].pos.Y + 12 && camera_2d.Y > soldiers[b].pos.Y - 12)
                                                            {
                                                                Random_Sound(0, 3);
                                                            }
                                                        }

                                                        if (soldiers[b].life <= 0)
                                                        {
                                                            soldiers[b].decision_timer = 100;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // A target inside the 6-unit box makes the zombie chase it. Otherwise
                            // it idles and can only be drawn by noise.
                            if (target.X < zombies[a].pos.X + 6 && target.X > zombies[a].pos.X - 6 && target.Y < zombies[a].pos.Y + 6 && target.Y > zombies[a].pos.Y - 6)
                            {
                                // The old image is kept so that a scream plays only on the change
                                // from idle (1) to walking (2).
                                int before = zombies[a].zombie_image;

                                zombies[a].zombie_image = 2; //Walk
                                zombies[a].target = target;
                                zombies[a].active = true;
                                zombies[a].speed = 0.02f;

                                if (before == 1 && zombies[a].zombie_image == 2 && scream_timer == 0)
                                {
                                    Vector2 camera_2d = new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z);

                                    if (camera_2d.X < zombies[a].pos.X + 12 && camera_2d.X > zombies[a].pos.X - 12 && camera_2d.Y < zombies[a].pos.Y + 12 && camera_2d.Y > zombies[a].pos.Y - 12)
                                    {
                                        Random_Sound(23, 25);

                                        // While scream_timer is nonzero, no zombie screams.
                                        scream_timer = 5;
                                    }
                                }

                                // This counts as spotting only when the target is exactly the
                                // camera's X and Z, meaning no soldier took over.
                                if (zombies[a].target == new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z))
                                {
                                    spotted_count++;
                                }
                            }

                            else
                            {
                                zombies[a].zombie_image = 1; //Idle
                                zombies[a].speed = 0.01f;

                                // An idle zombie walks toward the first live noise whose square
                                // range covers it.
                                for (int b = 0; b < stimuli.Length; b++)
                                {
                                    // A negative range gives an empty box, so only positive ranges
                                    // attract. The break means the lowest matching slot wins.
                                    if (stimuli_range[b] != 0)
                                    {
                                        if (stimuli[b].X + stimuli_range[b] > zombies[a].pos.X && stimuli[b].X - stimuli_range[b] < zombies[a].pos.X && stimuli[b].Y + stimuli_range[b] > zombies[a].pos.Y && stimuli[b].Y - stimuli_range[b] < zombies[a].pos.Y)
                                        {
                                            zombies[a].active = true;

                                            zombies[a].target = stimuli[b];
                                            zombies[a].target_leftrightRot = zombies[a].leftrightRot;

                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Contact needs the camera height between 2 and 4 and the camera within
                        // 0.25 of the zombie on X and on Z.
                        if (camera.cameraPosition.Y >= 2 && camera.cameraPosition.Y <= 4 && camera.cameraPosition.X < zombies[a].pos.X + 0.25f && camera.cameraPosition.X > zombies[a].pos.X - 0.25f && camera.cameraPosition.Z < zombies[a].pos.Y + 0.25f && camera.cameraPosition.Z > zombies[a].pos.Y - 0.25f)
                        {
                            if (!has_armor)
                            {
                                // Without armor, the player loses 1 per call of contact, and the
                                // sound plays at multiples of 10 (100 to 90 takes 10 calls). With
                                // armor, 0.5 is lost per call and the sound plays at multiples of
                                // 5, so 100 reaches 95 after 10 calls.
                                life--;

                                if (life % 10 == 0)
                                {
                                    Random_Sound(0, 3);
                                }
                            }

                            else
                            {
                                life = life - 0.5f;

                                if (life % 5 == 0)
                                {
                                    Random_Sound(0, 3);
                                }
                            }

                            // Taking damage closes the menu and cancels any search in progress.
                            taking_damage = true;
                            menu = false;

                            show_search = false;
                            search_time = 0;
                        }

                        // Converts world position to a cell index: 7.6 gives 7, then (7-1)/2 = 3.
                        // For non-negative values this equals (int)pos/2. A position of -3 gives
                        // -1, which is why later uses check the bounds.
                        int x = ((int)zombies[a].pos.X - (int)zombies[a].pos.X % 2) / 2;
                        int z = ((int)zombies[a].pos.Y - (int)zombies[a].pos.Y % 2) / 2;

                        // A zombie more than range*2 world units from the camera on either axis
                        // (range cells of 2 units each) is parked back into the map as a counter.
                        if (zombies[a].pos.X >= camera.cameraPosition.X + (range * 2) || zombies[a].pos.X <= camera.cameraPosition.X - (range * 2) || zombies[a].pos.Y >= camera.cameraPosition.Z + (range * 2) || zombies[a].pos.Y <= camera.cameraPosition.Z - (range * 2))
                        {
                            // A position outside the world is snapped to (2,2), cell 1,1, before it
                            // is stored.
                            if (zombies[a].pos.X < 0 || zombies[a].pos.X > max_x * 2 || zombies[a].pos.Y < 0 || zombies[a].pos.Y > max_z * 2)
                            {
                                zombies[a].pos.X = 2;
                                zombies[a].pos.Y = 2;
                                x = 1;
                                z = 1;
                            }

                            bool empty = false;

                            // Only a cell at zero or below can take it. Decrementing adds one
                            // pending zombie, which spawn_zombies brings back when the camera
                            // comes near. A positive cell is a wall or a soldier count.
                            if (map[x, 1, z] <= 0)
                            {
                                map[x, 1, z]--;
                                empty = true;
                            }

                            if (!empty)
                            {
                                // Otherwise the zombie goes into the first open cell of the 3x3
                                // neighbourhood, scanned x-major. If none is open, the zombie
                                // stays active and tries again next call.
                                for (int nx = (x - 1); nx < (x + 1) + 1; nx++)
                                {
                                    for (int nz = (z - 1); nz < (z + 1) + 1; nz++)
                                    {
                                        if (nx >= 0 && nx < max_x && nz >= 0 && nz < max_z)
                                        {
                                            if (map[nx, 1, nz] <= 0)
                                            {
                                                map[nx, 1, nz]--;
                                                empty = true;

                                                break;
                                            }
                                        }
                                    }

                                    if (empty)
                                    {
                                        break;
                                    }
                                }
                            }

                            // The counter and the off flag change together, so each parked zombie
                            // is stored once.
                            if (empty)
                            {
                                zombies[a].on = false;
                            }
                        }

                        // Probes one step ahead along local -Z at the zombie's current speed.
                        Vector3 zombie_future_pos = zombies[a].future_position(new Vector3(0, 0, -zombies[a].speed));
                        bool collision = false;

                        // Covers the 3x3 cells around the zombie on layer 1 only; the c loop runs
                        // once.
                        for (int b = (x - 1); b < (x + 1) + 1; b++)
                        {
                            for (int c = 1; c < 2; c++)
                            {
                                for (int d = (z - 1); d < (z + 1) + 1; d++)
                                {
                                    if (b >= 0 && b < max_x && d >= 0 && d < max_z)
                                    {
                                        // A zombie outside the world treats every in-bounds
                                        // neighbour as blocking.
                                        if (map[b, c, d] > 0 || zombies[a].pos.X < 0 || zombies[a].pos.Y < 0 || zombies[a].pos.X > max_x * 2 || zombies[a].pos.Y > max_z * 2)
                                        {
                                            // Cells are centred at cell*2 with a half-width of
                                            // 1.25. That is 0.25 more than half the 2-unit
                                            // spacing, so neighbouring boxes overlap.
                                            if (zombie_future_pos.X >= b * 2 - 1.25f && zombie_future_pos.X <= b * 2 + 1.25f && zombie_future_pos.Z >= d * 2 - 1.25f && zombie_future_pos.Z <= d * 2 + 1.25f)
                                            {
                                                // Raising the timer above its maximum pauses target
                                                // picks, so the random target below is not replaced
                                                // straight away.
                                                zombies[a].decision_timer = zombies[a].max_decision_timer + 20;

                                                // Steps back away from the target: pos (10,10),
                                                // target (20,10) and speed 0.02 give (9.8,10).
                                                zombies[a].pos -= (zombies[a].target - zombies[a].pos) * zombies[a].speed;

                                                Random rand = new Random();

                                                // Next(-10, 11) yields -10 to 10 on each axis.
                                                zombies[a].target = new Vector2(zombies[a].pos.X + rand.Next(-10, 11), zombies[a].pos.Y + rand.Next(-10, 11));
                                                zombies[a].target_leftrightRot = zombies[a].leftrightRot;

                                                zombie_future_pos = zombies[a].future_position(new Vector3(0, 0, -zombies[a].speed));

                                                // If the new heading is still blocked, the heading
                                                // stays as it is and the next call retries.
                                                if (zombie_future_pos.X >= b * 2 - 1.25f && zombie_future_pos.X <= b * 2 + 1.25f && zombie_future_pos.Z >= d * 2 - 1.25f && zombie_future_pos.Z <= d * 2 + 1.25f)
                                                {

                                                }

                                                else
                                                {
                                                    Vector2 direction = zombies[a].target - zombies[a].pos;
                                                    direction.Normalize();

                                                    // Atan2(dy, dx) turns the direction into a heading:
                                                    // (0,1) gives π/2. Normalize does not change the
                                                    // angle.
                                                    zombies[a].leftrightRot = (float)Math.Atan2(direction.Y, direction.X);
                                                    zombies[a].active = true;
                                                }

                                                // The first collision ends all three loops.
                                                collision = true;

                                                break;
                                            }
                                        }
                                    }
                                }

                                if (collision)
                                {
                                    break;
                                }
                            }

                            if (collision)
                            {
                                break;
                            }
                        }

                        // attacking is cleared on the first hit, so one swing hits at most one
                        // zombie: the lowest index in reach.
                        if (attacking)
                        {
                            Vector3 hit_point = new Vector3(camera.cameraPosition.X + hands_offset.X, camera.cameraPosition.Y + hands_offset.Y, camera.cameraPosition.Z + hands_offset.Z);

                            // The hit point must lie between height 0 and 4 and within 1 of the
                            // zombie on X and on Z.
                            if (hit_point.Y <= 4 && hit_point.Y >= 0 && zombies[a].pos.X >= hit_point.X - 1 && zombies[a].pos.X <= hit_point.X + 1 && zombies[a].pos.Y >= hit_point.Z - 1 && zombies[a].pos.Y <= hit_point.Z + 1)
                            {
                                Random_Sound(4, 7);

                                attacking = false;

                                // A durability of 0 still deals full damage. That hit takes it to
                                // -1 and plays the speech; after that, damage is halved and the
                                // tool wears no further.
                                if (durability[(int)equip_tile.X, (int)equip_tile.Y] >= 0)
                                {
                                    zombies[a].life = zombies[a].life - damage;

                                    durability[(int)equip_tile.X, (int)equip_tile.Y]--;

                                    if (durability[(int)equip_tile.X, (int)equip_tile.Y] < 0)
                                    {
                                        Random_Speach(50, 52);
                                    }
                                }

                                else
                                {
                                    zombies[a].life = zombies[a].life - damage / 2;
                                }

                                // Every weapon except the two daggers leaves a noise of range 12
                                // at the zombie, which can draw in idle zombies.
                                if (weapon != "Dagger" && weapon != "Twin Daggers")
                                {
                                    add_stimuli(zombies[a].pos, 12);
                                }

                                if (zombies[a].life <= 0)
                                {
                                    // This runs once per kill, because the next call goes to the
                                    // countdown branch.
                                    zombies[a].dead_time -= 1;

                                    kill_count += 1;
                                    kill_timer = max_kill_timer;

                                    // Speech plays at 5, 10, 15 and so on kills.
                                    if (kill_count > 0 && kill_count % 5 == 0)
                                    {
                                        Random_Speach(14, 17);
                                    }
                                }
                            }
                        }

                        zombies[a].Update();
                    }

                    else
                    {
                        // Counting 99 down to 0 takes 99 calls after the kill; only then are the
                        // slot freed and zombies_left lowered.
                        zombies[a].dead_time -= 1;

                        if (zombies[a].dead_time <= 0)
                        {
                            zombies_left--;

                            zombies[a].on = false;
                        }
                    }
                }
            }

            // Chase music starts when at least five zombies target the player and
            // spotted_timer is zero. It stops only when none do, the timer has run out and
            // chase music is playing. This check runs after the zombie loop, on the full
            // count.
            if (spotted_count >= 5 && spotted_timer == 0)
            {
                if (new_music == 0)
                {
                    // Setting the timer holds back the stop branch, which needs spotted_timer to
                    // be zero.
                    spotted_timer = max_spotted_timer;

                    switch_music = true;
                    new_music = 1;
                }
            }

            else
            {
                if (spotted_count == 0 && spotted_timer == 0 && new_music == 1)
                {
                    switch_music = true;
                    new_music = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the camera's four movement flags each call from the solid blocks in the 3x3x3
        /// cells around camera_x, camera_y and camera_z, which are fields and not read from the
        /// parameter. It then applies falling and starts jumps. The camera parameter hides the
        /// camera field here.
        /// </summary>
        public void check_movement(Camera camera)
        {
            // All four directions start allowed; each nearby block can only clear them.
            camera.can_move_forward = true;
            camera.can_move_back = true;
            camera.can_move_left = true;
            camera.can_move_right = true;

            for (int nx = (camera_x - 1); nx < (camera_x + 1) + 1; nx++)
            {
                for (int ny = (camera_y - 1); ny < (camera_y + 1) + 1; ny++)
                {
                    for (int nz = (camera_z - 1); nz < (camera_z + 1) + 1; nz++)
                    {
                        if (nx >= 0 && nx < max_x && ny >= 0 && ny < max_y && nz >= 0 && nz < max_z)
                        {
                            if (map[nx, ny, nz] > 0)
                            {
                                if (camera.falling == true)
                                {
                                    // The landing band is the top of the block: for ny=1, a camera
                                    // between Y 3 and 4 snaps to 4. This happens only when the
                                    // player is not jumping.
                                    if (camera.jumping == 0 && camera.cameraPosition.Y <= ny * 2 + 2 && camera.cameraPosition.Y >= ny * 2 + 1 && camera.cameraPosition.X > nx * 2 - 1.25 && camera.cameraPosition.X < nx * 2 + 1.25 && camera.cameraPosition.Z > nz * 2 - 1.25 && camera.cameraPosition.Z < nz * 2 + 1.25)
                                    {
                                        camera.falling = false;

                                        camera.cameraPosition.Y = ny * 2 + 2;
                                    }
                                }

                                if (camera.jumping > 0)
                                {
                                    // Head bump: for ny=2, the band is Y 2 to 3, and the camera is
                                    // set to 1.9, just under the band, so the bump does not fire
                                    // again.
                                    if (camera.cameraPosition.Y <= ny * 2 - 1 && camera.cameraPosition.Y >= ny * 2 - 2 && camera.cameraPosition.X > nx * 2 - 1.25 && camera.cameraPosition.X < nx * 2 + 1.25 && camera.cameraPosition.Z > nz * 2 - 1.25 && camera.cameraPosition.Z < nz * 2 + 1.25)
                                    {
                                        camera.falling = true;
                                        camera.jumping = 0;

                                        camera.cameraPosition.Y = ny * 2 - 2.1f;
                                    }
                                }

                                // One step is sensibility*movement_speed along local -Z. The
                                // vertical band is open at both ends and 4 units tall.
                                Vector3 future_pos = camera.future_position(new Vector3(0, 0, -camera.sensibility * camera.movement_speed));

                                if (future_pos.Y > ny * 2 - 2 && future_pos.Y < ny * 2 + 2 && future_pos.X >= nx * 2 - 1.25f && future_pos.X <= nx * 2 + 1.25f && future_pos.Z >= nz * 2 - 1.25f && future_pos.Z <= nz * 2 + 1.25f)
                                {
                                    camera.can_move_forward = false;

                                    // Values 9, 11 and 6 always offer a search; 10 offers one only
                                    // with a bandage. This method only ever sets show_search to
                                    // true.
                                    if (map[nx, ny, nz] == 9 || map[nx, ny, nz] == 11 || map[nx, ny, nz] == 6)
                                    {
                                        show_search = true;
                                        search_spot = new Vector3((nx * 2), (ny * 2), (nz * 2));
                                    }

                                    if (map[nx, ny, nz] == 10 && have_bandage == true)
                                    {
                                        show_search = true;
                                        search_spot = new Vector3((nx * 2), (ny * 2), (nz * 2));
                                    }
                                }

                                //Extra ±8 Collision
                                Vector3 extra_future_pos = camera.future_position(new Vector3(0, 0, -camera.sensibility * camera.movement_speed * 8));

                                // The eight-step probe only raises the search prompt and never
                                // blocks, so the prompt shows before the player touches the block.
                                if (extra_future_pos.Y > ny * 2 - 2 && extra_future_pos.Y < ny * 2 + 2 && extra_future_pos.X >= nx * 2 - 1.25f && extra_future_pos.X <= nx * 2 + 1.25f && extra_future_pos.Z >= nz * 2 - 1.25f && extra_future_pos.Z <= nz * 2 + 1.25f)
                                {
                                    if (map[nx, ny, nz] == 9 || map[nx, ny, nz] == 11 || map[nx, ny, nz] == 6)
                                    {
                                        show_search = true;
                                        search_spot = new Vector3((nx * 2), (ny * 2), (nz * 2));
                                    }

                                    if (map[nx, ny, nz] == 10 && have_bandage == true)
                                    {
                                        show_search = true;
                                        search_spot = new Vector3((nx * 2), (ny * 2), (nz * 2));
                                    }
                                }

                                // Back probes +Z, left -X and right +X; each clears only its own
                                // flag.
                                future_pos = camera.future_position(new Vector3(0, 0, camera.sensibility * camera.movement_speed));

                                if (future_pos.Y > ny * 2 - 2 && future_pos.Y < ny * 2 + 2 && future_pos.X >= nx * 2 - 1.25f && future_pos.X <= nx * 2 + 1.25f && future_pos.Z >= nz * 2 - 1.25f && future_pos.Z <= nz * 2 + 1.25f)
                                {
                                    camera.can_move_back = false;
                                }

                                future_pos = camera.future_position(new Vector3(-camera.sensibility * camera.movement_speed, 0, 0));

                                if (future_pos.Y > ny * 2 - 2 && future_pos.Y < ny * 2 + 2 && future_pos.X >= (nx * 2) - 1.25 && future_pos.X <= (nx * 2) + 1.25 && future_pos.Z >= (nz * 2) - 1.25 && future_pos.Z <= (nz * 2) + 1.25)
                                {
                                    camera.can_move_left = false;
                                }

                                future_pos = camera.future_position(new Vector3(camera.sensibility * camera.movement_speed, 0, 0));

                                if (future_pos.Y > ny * 2 - 2 && future_pos.Y < ny * 2 + 2 && future_pos.X >= (nx * 2) - 1.25 && future_pos.X <= (nx * 2) + 1.25 && future_pos.Z >= (nz * 2) - 1.25 && future_pos.Z <= (nz * 2) + 1.25)
                                {
                                    camera.can_move_right = false;
                                }
                            }
                        }
                    }
                }
            }

            // Gravity lowers the camera by 0.3 per call while falling, until the landing check
            // above clears falling.
            if (camera.active == true)
            {
                if (camera.falling == true)
                {
                    camera.cameraPosition.Y = camera.cameraPosition.Y - 0.3f;
                }

                else
                {
                    // A jump starts only on a new press of A (pressed now, released before), and
                    // not in the menu, mid-jump or while falling.
                    if (!menu && camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released && camera.jumping == 0 && camera.falling == false)
                    {
                        camera.jumping = camera.jump_max;
                    }
                }
            }
        }
    }
}
