/*
 * Builds the play grid for the current level and puts the player, pools and camera back to a
 * starting state. The grid is map[x, layer, z], with layer 0 as the floor and layers 1 to 3 above
 * it. Level 0 gets a fixed tutorial layout plus a fresh inventory and fresh stats. Every level
 * above 0 is built in stages that share one Random: border walls, floor and scattered pillars,
 * 10-cell room blocks, five friends, the player start, then zombie marks, ending with
 * spawn_zombies. The zombie and soldier pools are fixed arrays filled by new_zombies and
 * new_soldiers, and those must run before level_reset or the add methods touch any entry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace zombie_ops
{
    /// <summary>

    /// This is the main type for your game.

    /// </summary>

    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Picks the grid size from level, resets shared state, and then generates content.
        /// Negative levels also get a 20 x 20 grid, but they skip both generation branches, so
        /// their map stays all zeros.
        /// </summary>
        public void level_reset()
        {
            // Grid side is (level + 1) * 10 on x and z, with a fixed height of 4. For example,
            // level 2 gives 30 x 4 x 30 and level 3 gives 40 x 4 x 40.
            if(level > 1)
            {
                map = new int[(level+1) * 10, 4, (level+1) * 10];
                max_x = map.GetLength(0);
                max_z = map.GetLength(2);
                max_y = 4;
            }
            else if(level != 0)
            {
                // This branch handles level 1 and any negative level, and gives a 20 x 4 x 20
                // grid.
                map = new int[20, 4, 20];
                max_x = map.GetLength(0);
                max_z = map.GetLength(2);
                max_y = 4;
            }

            // level_timer is set only here. Other levels keep whatever value it already had.
            if(level == 1)
            {
                level_timer = 200;
            }

            // Only the tutorial resets the player's stats, equipment flags and inventory. Levels
            // above 0 carry these over unchanged.
            if(level == 0)
            {
                tutorial_greeting = true;
                // The tutorial grid is 10 wide and 50 long on z. The layout code further down
                // walls off the first 15 rows of it.
                map = new int[10, 4, 50];
                max_x = map.GetLength(0);
                max_z = map.GetLength(2);
                max_y = 4;

                menu = false;

                has_boots = false;
                has_ring = false;
                has_armor = false;
                has_gem = false;

                life = 1000;
                energy = 1000;
                energy_timer = 0;

                // The inventory is a 3 x 2 grid of parallel arrays: name, count and durability.
                // Every slot is emptied before the starting items go in.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        items_count[i, j] = 0;
                        items[i, j] = "";
                        durability[i, j] = 0;
                    }
                }

                // The axe is held with a count of 0, and durability is set only for this slot.
                items[0, 0] = "Axe";
                items_count[0, 0] = 0;
                durability[0, 0] = 200;

                items[1, 0] = "Food";
                items_count[1, 0] = 2;

                // have_bandage is kept in step with the bandage slot by hand.
                items[0, 1] = "Bandage";
                items_count[0, 1] = 2;
                have_bandage = true;

                throwing = false;
                throwing_item = "";

                // select_tile starts at (-1, -1), which lies outside the 0-based slot grid, while
                // on_tile and equip_tile start on slot (0, 0).
                on_tile = new Vector2(0, 0);
                select_tile = new Vector2(-1, -1);
                equip_tile = new Vector2(0, 0);

                // hands and hands_reset start equal, so the hand offset begins at its rest
                // position.
                hands = new Vector3(.25f, -1.0f, -1.0f);
                hands_reset = new Vector3(.25f, -1.0f, -1.0f);
                hands_updownRot = 0;
                hands_leftrightRot = 0;
                weapon = "Axe";
                damage = 1f;



            }
            // Everything from here on runs for every level, the tutorial included.
            taking_damage = false;
            menu = false;
            dead_timer = 0;

            // Zombies and soldiers are switched off but not reallocated. The same entries are
            // reused by add_zombie and add_soldier.
            loot_items.Clear();
            for (int i = 0; i < zombie_length; i++)
            {
                zombies[i].on = false;
            }
            bullets.Clear();
            for (int i = 0; i < soldier_length; i++)
            {
                soldiers[i].on = false;
            }
            // stimuli_range is indexed with stimuli.Length, so it must be at least as long as
            // stimuli.
            for (int i = 0; i < stimuli.Length; i++)
            {
                stimuli[i] = new Vector2(0, 0);
                stimuli_range[i] = 0;
            }

            
            

            // A new Camera is built on every reset. Its position is overwritten further down, from
            // the start cell on levels above 0 and with fixed values in the tutorial.
            camera = new Camera(this, start, target, Vector3.Up, myIndex);

            // 45-degree field of view, an 800/480 aspect ratio, a near plane of 0.1 and a far
            // plane at twice range.
            camera.projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 800.0f / 480.0f, 0.1f, range * 2);
            camera.set_Viewport(0);
            camera.active = true;
            camera.updownRot = 0;
            camera.leftrightRot = 0;

            // Generated levels are built in order: border, floor with pillars, rooms, friends,
            // start, zombie marks and zombie spawn. Later stages test the cells written by earlier
            // ones.
            if (level > 0)
            {
                // This one Random is shared by every random choice in generation.
                System.Random random = new System.Random();
                // Walls (code 4) go on layers 1 and 2 along z = 0 and z = max_z - 1. Layer 3 and
                // the border floor are left at zero.
                for (int i = 0; i < max_x; i++)
                {
                    this.map[i, 2, max_z - 1] = 4;
                    this.map[i, 1, max_z - 1] = 4;
                    this.map[i, 1, 0] = 4;
                    this.map[i, 2, 0] = 4;
                }
                // The same two-layer walls go along x = 0 and x = max_x - 1, which closes the
                // border.
                for (int j = 0; j < max_z; j++)
                {
                    this.map[max_x - 1, 2, j] = 4;
                    this.map[0, 1, j] = 4;

                    this.map[max_x - 1, 1, j] = 4;
                    this.map[0, 2, j] = 4;
                }
                // For each interior x column, layers are processed from the top down. By the time
                // k reaches 0, layers 1 to 3 of that column are already cleared, so pillars
                // written during the k == 0 pass are not wiped afterwards.
                for (int i = 1; i < max_x - 1; i++)
                {
                    for (int k = max_y - 1; k > -1; k--)
                    {
                        for (int j = 1; j < max_z - 1; j++)
                        {
                            // On layer 0 each interior cell gets floor code 1 and may get a
                            // pillar.
                            if (k == 0)
                            {
                                this.map[i, k, j] = 1;
                                if (i > 0 && j > 0 && i < max_x-1 && j <  max_z - 1)
                                {
                                    bool obj_near = false;
                                    // Scans the 5 x 5 block around (i, j) on layers 1 and 2. Any
                                    // non-zero cell, whether a wall or an earlier pillar, blocks a
                                    // pillar here. As a result, pillars sit at least 3 cells apart
                                    // and never within 2 cells of the border; on a 20-wide grid,
                                    // candidates run from 3 to 16.
                                    for (int a = i - 2; a < i + 3; a++)
                                    {
                                        for (int b = 1; b < max_y - 1; b++)
                                        {
                                            for (int c = j - 2; c < j + 3; c++)
                                            {
                                                if (a >= 0 && a <= max_x - 1 && c >= 0 && c <= max_z - 1)
                                                {
                                                    if (this.map[a, b, c] != 0)
                                                    {
                                                        obj_near = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (obj_near)
                                            {
                                                break;
                                            }
                                        }
                                        if (obj_near)
                                        {
                                            break;
                                        }
                                    }
                                    if (!obj_near)
                                    {
                                        // A free cell gets a pillar with chance 1 in 10. Half of
                                        // those are tall (2, 2, 3 on layers 1 to 3) and half are
                                        // short (2, 3 on layers 1 and 2), so each shape comes out
                                        // at 1 in 20.
                                        if (random.Next(0, 10) == 1)
                                        {
                                            if(random.Next(0, 2) == 0)
                                            {
                                                this.map[i, 1, j] = 2;
                                                this.map[i, 2, j] = 2;
                                                this.map[i, 3, j] = 3;
                                            }
                                            else
                                            {
                                                this.map[i, 1, j] = 2;
                                                this.map[i, 2, j] = 3;
                                               
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this.map[i, k, j] = 0;
                            }
                        }
                    }
                }
                

                // The two special rooms exist only from level 3 on. Each flag is cleared once its
                // room is built, which limits each special room to one per level.
                bool backyard_allowed = false;
                if (level > 2)
                {
                    backyard_allowed = true;
                }
                bool exercise_allowed = false;
                if (level > 2)
                {
                    exercise_allowed = true;
                }
                // Room blocks start at 10 and step by 10 while below max - 10. Level 1 (20) gets
                // none, level 2 (30) gets one block at (10, 10), and level 3 (40) gets four blocks
                // at 10 and 20 on each axis.
                for (int u = 10; u < max_x - 10; u+=10)
                {
                    for (int v = 10; v < max_z - 10; v += 10)
                    {
                        // Next(0, 11) gives 0 to 10, while level 2 only draws 0 to 6. Rolls of 9
                        // or 10 set no bounds, so start and end stay 0: nothing is cleared or
                        // built, and the block keeps its floor and pillars.
                        int which_room = random.Next(0, 11);
                        if (level == 2)
                        {
                            which_room = random.Next(0, 7);
                        }
                        int room_x_start = 0;
                        int room_x_end = 0;

                        int room_y_start = 0;
                        int room_y_end = 0;

                        // Types 0 and 3 to 6 fill the whole 10 x 10 block. Type 1 uses 7 x 7 and
                        // type 2 uses 8 x 8, both anchored at (u, v).
                        if (which_room == 0)
                        {
                            room_x_start = u;
                            room_x_end = u + 10;

                            room_y_start = v;
                            room_y_end = v + 10;
                        }
                        if (which_room == 1)
                        {
                            room_x_start = u;
                            room_x_end = u + 7;

                            room_y_start = v;
                            room_y_end = v + 7;
                        }
                        if (which_room == 2)
                        {
                            room_x_start = u;
                            room_x_end = u + 8;

                            room_y_start = v;
                            room_y_end = v + 8;
                        }
                        if (which_room == 3)
                        {
                            room_x_start = u;
                            room_x_end = u + 10;

                            room_y_start = v;
                            room_y_end = v + 10;
                        }
                        if (which_room == 4)
                        {
                            room_x_start = u;
                            room_x_end = u + 10;

                            room_y_start = v;
                            room_y_end = v + 10;
                        }
                        if (which_room == 5)
                        {
                            room_x_start = u;
                            room_x_end = u + 10;

                            room_y_start = v;
                            room_y_end = v + 10;
                        }
                        if (which_room == 6)
                        {
                            room_x_start = u;
                            room_x_end = u + 10;

                            room_y_start = v;
                            room_y_end = v + 10;
                        }
                        // The special rooms are shifted in by one cell and cover 9 x 9.
                        if (which_room == 7 && backyard_allowed)
                        {
                            room_x_start = u + 1;
                            room_x_end = u + 10;

                            room_y_start = v + 1;
                            room_y_end = v + 10;
                        }
                        if (which_room == 8 && exercise_allowed)
                        {
                            room_x_start = u + 1;
                            room_x_end = u + 10;

                            room_y_start = v + 1;
                            room_y_end = v + 10;
                        }

                        // A special room that is not allowed, or has already been used, skips the
                        // block entirely and leaves its pillars in place.
                        if (which_room == 7 && !backyard_allowed)
                        {
                            continue;
                        }
                        if (which_room == 8 && !exercise_allowed)
                        {
                            continue;
                        }

                        // Clears the footprint on layers 1 to 3 and sets its floor to code 5,
                        // which removes any pillars or border pieces that were inside it.
                        for (int i = room_x_start; i < room_x_end; i++)
                        {
                            for (int j = room_y_start; j < room_y_end; j++)
                            {
                                for (int k = 1; k < max_y; k++)
                                {
                                    this.map[i, k, j] = 0;
                                }
                                this.map[i, 0, j] = 5;
                            }
                        }
                        // Type 0 puts a layer-2 slab over the inner 6 x 6 and two-layer walls
                        // along the first row and column inside the footprint. Wall pieces placed
                        // one cell apart on the far sides leave gaps, then loot is placed.
                        if (which_room == 0)
                        {
                            for (int i = room_x_start + 2; i < room_x_end - 2; i++)
                            {
                                for (int j = room_y_start + 2; j < room_y_end - 2; j++)
                                {
                                    this.map[i, 2, j] = 4;
                                }
                            }
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                this.map[i, 1, room_y_start + 1] = 4;
                                this.map[i, 2, room_y_start + 1] = 4;
                            }
                            for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                            {
                                this.map[room_x_start + 1, 1, j] = 4;
                                this.map[room_x_start + 1, 2, j] = 4;
                            }

                            this.map[room_x_start + 2, 1, room_y_end - 2] = 4;
                            this.map[room_x_start + 2, 2, room_y_end - 2] = 4;

                            this.map[room_x_start + 3, 1, room_y_end - 2] = 4;
                            this.map[room_x_start + 3, 2, room_y_end - 2] = 4;

                            this.map[room_x_start + 6, 1, room_y_end - 2] = 4;
                            this.map[room_x_start + 6, 2, room_y_end - 2] = 4;

                            this.map[room_x_start + 7, 1, room_y_end - 2] = 4;
                            this.map[room_x_start + 7, 2, room_y_end - 2] = 4;


                            this.map[room_x_start + 7, 1, room_y_start + 2] = 4;
                            this.map[room_x_start + 7, 2, room_y_start + 2] = 4;

                            this.map[room_x_start + 7, 1, room_y_start + 3] = 4;
                            this.map[room_x_start + 7, 2, room_y_start + 3] = 4;

                            this.map[room_x_start + 7, 1, room_y_start + 6] = 4;
                            this.map[room_x_start + 7, 2, room_y_start + 6] = 4;

                            this.map[room_x_start + 7, 1, room_y_start + 7] = 4;
                            this.map[room_x_start + 7, 2, room_y_start + 7] = 4;


                            this.map[room_x_start + 8, 1, room_y_start + 3] = 4;
                            this.map[room_x_start + 8, 2, room_y_start + 3] = 4;

                            this.map[room_x_start + 8, 1, room_y_start + 6] = 4;
                            this.map[room_x_start + 8, 2, room_y_start + 6] = 4;

                            {
                                spawn_loot(new Vector3(room_x_start + 4, 1, room_y_start + 2));
                            }
                            {
                                spawn_loot(new Vector3(room_x_start + 4, 1, room_y_start + 2));
                            }
                            {
                                spawn_loot(new Vector3(room_x_start + 6, 1, room_y_start + 2));
                            }
                            {
                                spawn_loot(new Vector3(room_x_start + 2, 1, room_y_start + 5));
                            }
                            {
                                spawn_loot(new Vector3(room_x_start + 2, 1, room_y_start + 7));
                            }
                        }
                        // Type 1 fills layer 2 over the 5 x 5 interior and puts a layer-1 wall
                        // only along x = start + 5. Layer-1 corner posts are added, plus a layer-3
                        // ring of single cells every two steps.
                        if (which_room == 1)
                        {
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    if(i == room_x_end - 2)
                                    {
                                        this.map[i, 1, j] = 4;
                                    }
                                    this.map[i, 2, j] = 4;
                                }
                            }
                            this.map[room_x_start + 1, 1, room_y_start + 1] = 4;
                            this.map[room_x_start + 5, 1, room_y_start + 1] = 4;

                            this.map[room_x_start + 1, 1, room_y_start + 5] = 4;
                            this.map[room_x_start + 5, 1, room_y_start + 5] = 4;


                            this.map[room_x_start + 1, 3, room_y_start + 1] = 4;
                            this.map[room_x_start + 5, 3, room_y_start + 1] = 4;

                            this.map[room_x_start + 1, 3, room_y_start + 5] = 4;
                            this.map[room_x_start + 5, 3, room_y_start + 5] = 4;

                            this.map[room_x_start + 1, 3, room_y_start + 3] = 4;
                            this.map[room_x_start + 5, 3, room_y_start + 3] = 4;

                            this.map[room_x_start + 3, 3, room_y_start + 1] = 4;
                            this.map[room_x_start + 3, 3, room_y_start + 5] = 4;

                            {
                                this.map[room_x_start + 3, 2, room_y_start + 3] = 0;
                                this.map[room_x_start + 4, 2, room_y_start + 3] = 0;
                                this.map[room_x_start + 4, 1, room_y_start + 3] = 4;

                                spawn_loot(new Vector3(room_x_start + 2, 3, room_y_start + 4));
                                spawn_loot(new Vector3(room_x_start + 2, 3, room_y_start + 2));
                                spawn_loot(new Vector3(room_x_start + 4, 1, room_y_start + 4));
                                spawn_loot(new Vector3(room_x_start + 4, 1, room_y_start + 2));
                            }

                        }
                        // Type 2 is two solid 3 x 3 blocks, three layers high, in opposite
                        // quarters: from start + 1 to + 3 and from start + 4 to + 6 on both axes.
                        if (which_room == 2)
                        {
                            for (int i = room_x_start + 1; i < room_x_start + 4; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_start + 4; j++)
                                {
                                    this.map[i, 1, j] = 4;
                                    this.map[i, 2, j] = 4;
                                    this.map[i, 3, j] = 4;
                                }
                            }
                            for (int i = room_x_start + 4; i < room_x_start + 7; i++)
                            {
                                for (int j = room_y_start + 4; j < room_y_start + 7; j++)
                                {
                                    this.map[i, 1, j] = 4;
                                    this.map[i, 2, j] = 4;
                                    this.map[i, 3, j] = 4;
                                }
                            }
                            {
                                spawn_loot(new Vector3(room_x_start + 3, 1, room_y_start + 4));
                                this.map[room_x_start + 4, 2, room_y_start + 5] = 0;
                                this.map[room_x_start + 4, 3, room_y_start + 5] = 0;
                                spawn_loot(new Vector3(room_x_start + 5, 2, room_y_start + 5));
                                this.map[room_x_start + 2, 2, room_y_start + 3] = 0;
                                this.map[room_x_start + 2, 3, room_y_start + 3] = 0;
                                spawn_loot(new Vector3(room_x_start + 2, 2, room_y_start + 2));
                                spawn_loot(new Vector3(room_x_start + 5, 1, room_y_start + 2));
                            }
                        }
                        // Type 3 has two-layer walls along z = start + 1 and z = end - 2 and a
                        // layer-3 roof over the whole 8 x 8 interior. The second test inside the
                        // loop writes the same cells as the first.
                        if (which_room == 3)
                        {
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    if(j == room_y_start + 1 || j == room_y_end - 2)
                                    {
                                        this.map[i, 1, j] = 4;
                                        this.map[i, 2, j] = 4;
                                    }
                                    if((j == room_y_start + 1 || j == room_y_end - 2) && (i > room_x_start + 1 && i < room_x_start + 5))
                                    {
                                        this.map[i, 1, j] = 4;
                                        this.map[i, 2, j] = 4;
                                    }
                                    this.map[i, 3, j] = 4;
                                }
                            }
                            // Side walls at x = start + 1 and x = end - 2 cover z offsets 2, 3, 6
                            // and 7, since end - 3 and end - 4 are start + 7 and start + 6. That
                            // leaves offsets 4 and 5 open on both sides.
                            this.map[room_x_start + 1, 2, room_y_end - 3] = 4;
                            this.map[room_x_start + 1, 2, room_y_start + 2] = 4;
                            this.map[room_x_end - 2, 1, room_y_end - 3] = 4;
                            this.map[room_x_end - 2, 1, room_y_start + 2] = 4;

                            this.map[room_x_start + 1, 1, room_y_end - 3] = 4;
                            this.map[room_x_start + 1, 1, room_y_start + 2] = 4;
                            this.map[room_x_end - 2, 2, room_y_end - 3] = 4;
                            this.map[room_x_end - 2, 2, room_y_start + 2] = 4;

                            this.map[room_x_start + 1, 2, room_y_end - 4] = 4;
                            this.map[room_x_start + 1, 2, room_y_start + 3] = 4;
                            this.map[room_x_end - 2, 1, room_y_end - 4] = 4;
                            this.map[room_x_end - 2, 1, room_y_start + 3] = 4;

                            this.map[room_x_start + 1, 1, room_y_end - 4] = 4;
                            this.map[room_x_start + 1, 1, room_y_start + 3] = 4;
                            this.map[room_x_end - 2, 2, room_y_end - 4] = 4;
                            this.map[room_x_end - 2, 2, room_y_start + 3] = 4;

                            {
                                spawn_loot(new Vector3(room_x_start + 2, 1, room_y_start + 2));
                                spawn_loot(new Vector3(room_x_start + 7, 1, room_y_start + 7));
                            }
                        }
                        // Type 4 turns the interior floor back to code 1 and rings it with
                        // two-layer walls at offset 1 inside the footprint.
                        if (which_room == 4)
                        {
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for(int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    this.map[i, 0, j] = 1;
                                    if (i == room_x_start + 1 || j == room_y_start + 1 || i == room_x_end - 2 || j == room_y_end - 2)
                                    {
                                        this.map[i, 1, j] = 4;
                                        this.map[i, 2, j] = 4;
                                    }
                                }
                            }
                            // Clears layer 1 only, at x = start + 1 for z = start + 4 and + 5, so
                            // the layer-2 wall above this gap stays.
                            this.map[room_x_start + 1, 1, room_y_start + 4] = 0;
                            this.map[room_x_start + 1, 1, room_y_start + 5] = 0;
                            // A tall pillar stands at (start + 4, start + 4) and three one-cell
                            // stubs (code 2) surround it.
                            this.map[room_x_start + 4, 1, room_y_start + 4] = 2;
                            this.map[room_x_start + 4, 2, room_y_start + 4] = 2;
                            this.map[room_x_start + 4, 3, room_y_start + 4] = 3;
                            this.map[room_x_start + 6, 1, room_y_start + 6] = 2;
                            this.map[room_x_start + 4, 1, room_y_start + 6] = 2;
                            this.map[room_x_start + 6, 1, room_y_start + 4] = 2;
                            {
                                spawn_loot(new Vector3(room_x_start + 5, 1, room_y_start + 3));
                                spawn_loot(new Vector3(room_x_start + 6, 1, room_y_start + 7));
                            }
                        }
                        // Type 5 builds a ring whose layers 1 and 2 each get code 7 or 4
                        // independently. That gives four combinations with equal chance, one draw
                        // per ring cell.
                        if (which_room == 5)
                        {
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    if (i == room_x_start + 1 || j == room_y_start + 1 || i == room_x_end - 2 || j == room_y_end - 2)
                                    {
                                        {
                                            int is_fence = random.Next(0, 4);
                                            if (is_fence == 0)
                                            {
                                                this.map[i, 1, j] = 7;
                                                this.map[i, 2, j] = 4;
                                            }
                                            if (is_fence == 1)
                                            {
                                                this.map[i, 1, j] = 4;
                                                this.map[i, 2, j] = 4;
                                            }
                                            if (is_fence == 2)
                                            {
                                                this.map[i, 1, j] = 7;
                                                this.map[i, 2, j] = 7;
                                            }
                                            if (is_fence == 3)
                                            {
                                                this.map[i, 1, j] = 4;
                                                this.map[i, 2, j] = 7;
                                            }
                                        }
                                    }
                                }
                            }
                            // Two fixed openings clear layer 1 and set code 7 on layer 2, whatever
                            // the random draw put there.
                            this.map[room_x_start + 2, 1, room_y_end - 2] = 0;
                            this.map[room_x_start + 2, 2, room_y_end - 2] = 7;
                            this.map[room_x_start + 4, 1, room_y_start + 1] = 0;
                            this.map[room_x_start + 4, 2, room_y_start + 1] = 7;
                            {
                                spawn_loot(new Vector3(room_x_start + 4, 1, room_y_start + 5));
                                spawn_loot(new Vector3(room_x_start + 6, 1, room_y_start + 5));
                            }
                        }
                        // Type 6 places four layer-1 corner posts and one extra post, then a
                        // layer-2 slab over the interior. The centre cells, offsets 4 to 6 on both
                        // axes, get code 8 instead of 4.
                        if (which_room == 6)
                        {
                            this.map[room_x_start + 1, 1, room_y_start + 1] = 4;
                            this.map[room_x_end - 2, 1, room_y_end - 2] = 4;

                            this.map[room_x_start + 1, 1, room_y_end - 2] = 4;
                            this.map[room_x_end - 2, 1, room_y_start + 1] = 4;

                            this.map[room_x_start + 3, 1, room_y_start + 4] = 4;
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    {
                                        this.map[i, 2, j] = 4;
                                        if(i > room_x_start + 3 && i < room_x_end-3 && j > room_y_start + 3 && j < room_y_end - 3)
                                        {
                                            this.map[i, 2, j] = 8;
                                        }
                                    }
                                }
                            }
                            // Opens two layer-2 cells next to the extra post at (start + 3, start
                            // + 4) and places code 7 on layer 3 above each corner post. Loot goes
                            // on layer 3 on top of the slab.
                            this.map[room_x_start + 4, 2, room_y_start + 4] = 0;
                            this.map[room_x_start + 3, 2, room_y_start + 4] = 0;

                            this.map[room_x_start + 1, 3, room_y_start+1] = 7;
                            this.map[room_x_end - 2, 3, room_y_end - 2] = 7;

                            this.map[room_x_start + 1, 3, room_y_end - 2] = 7;
                            this.map[room_x_end - 2, 3, room_y_start + 1] = 7;
                            {
                                spawn_loot(new Vector3(room_x_start + 5, 3, room_y_start + 5));
                                spawn_loot(new Vector3(room_x_start + 2, 3, room_y_start + 3));
                                spawn_loot(new Vector3(room_x_start + 7, 3, room_y_start + 7));
                                spawn_loot(new Vector3(room_x_start + 7, 3, room_y_start + 3));
                            }
                        }
                        // Clearing the flag here is what limits the backyard to one per level.
                        if(which_room == 7 && backyard_allowed)
                        {
                            backyard_allowed = false;
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    this.map[i, 1, j] = 4;
                                    this.map[i, 3, j] = 8;
                                    if (i == room_x_start + 1 || j == room_y_start + 1 || i == room_x_end - 2 || j == room_y_end - 2)
                                    {
                                        this.map[i, 2, j] = 4;
                                    }
                                }
                            }
                            // Cuts a column down through layers 1 to 3 at the ring cell (start +
                            // 1, start + 2) and opens one more layer-3 cell beside it.
                            this.map[room_x_start + 1, 3, room_y_start + 2] = 0;
                            this.map[room_x_start + 1, 2, room_y_start + 2] = 0;
                            this.map[room_x_start + 1, 1, room_y_start + 2] = 0;

                            this.map[room_x_start + 2, 3, room_y_start + 2] = 0;

                            // Places code 9 once and code 10 twice on layer 2, along z = end - 3.
                            this.map[room_x_end - 3, 2, room_y_end - 3] = 9;

                            this.map[room_x_end - 5, 2, room_y_end - 3] = 10;
                            this.map[room_x_end - 7, 2, room_y_end - 3] = 10;
                        }
                        // Builds the same layout as type 6 inside the shifted 9 x 9 footprint, at
                        // most once per level. Code 11 replaces the loot.
                        if (which_room == 8 && exercise_allowed)
                        {
                            exercise_allowed = false;
                            this.map[room_x_start + 1, 1, room_y_start + 1] = 4;
                            this.map[room_x_end - 2, 1, room_y_end - 2] = 4;

                            this.map[room_x_start + 1, 1, room_y_end - 2] = 4;
                            this.map[room_x_end - 2, 1, room_y_start + 1] = 4;

                            this.map[room_x_start + 3, 1, room_y_start + 4] = 4;
                            for (int i = room_x_start + 1; i < room_x_end - 1; i++)
                            {
                                for (int j = room_y_start + 1; j < room_y_end - 1; j++)
                                {
                                    {
                                        this.map[i, 2, j] = 4;
                                        if (i > room_x_start + 3 && i < room_x_end - 3 && j > room_y_start + 3 && j < room_y_end - 3)
                                        {
                                            this.map[i, 2, j] = 8;
                                        }
                                    }
                                }
                            }
                            this.map[room_x_start + 4, 2, room_y_start + 4] = 0;
                            this.map[room_x_start + 3, 2, room_y_start + 4] = 0;

                            this.map[room_x_start + 1, 3, room_y_start + 1] = 7;
                            this.map[room_x_end - 2, 3, room_y_end - 2] = 7;

                            this.map[room_x_start + 1, 3, room_y_end - 2] = 7;
                            this.map[room_x_end - 2, 3, room_y_start + 1] = 7;
                            {
                                this.map[room_x_start + 5, 3, room_y_start + 5] = 11;
                            }
                        }
                    }
                }

                // Five friendly survivors (100) go on empty layer-1 cells. The border holds walls,
                // so a draw can land inside the range but is re-rolled until it finds an empty
                // cell; on level 1 the player start and the two fixed loot cells are re-rolled too.
                // This only ends if empty cells exist.
                friends = 0;
                // The loop always places exactly five, so friends always ends at 5. Next(1, max_x)
                // gives 1 to max_x - 1, and the walled top edge forces a re-roll.
                for (int i = 0; i < 5; i++)
                {
                    int rand_x = random.Next(1, max_x);
                    int rand_z = random.Next(1, max_z);

                    while(this.map[rand_x, 1, rand_z] != 0 || (this.level == 1 && ((rand_x == 18 && rand_z == 18) || (rand_x == 10 && rand_z == 10) || (rand_x == 17 && rand_z == 16))))
                    {
                        rand_x = random.Next(1, max_x);
                        rand_z = random.Next(1, max_z);
                    }

                    // Level 1's fixed loot cells are written after this point. Excluding them from
                    // the draw is what keeps a friend from being overwritten.
                    this.map[rand_x, 1, rand_z] = 100;
                    friends++;
                }

                // The start is drawn by rejection from empty layer-1 cells. It is not marked in
                // the map, so the zombie pass can mark it, but the clearing square around the
                // start removes that mark again.
                int start_x = random.Next(1, this.max_x);
                int start_z = random.Next(1, this.max_z);

                while(this.map[start_x, 1, start_z] != 0)
                {
                    start_x = random.Next(1, this.max_x);
                    start_z = random.Next(1, this.max_z);
                }

                // Level 1 always starts at (18, 18) and places loot at (10, 10) and (17, 16). It
                // also clears layers 2 and 3 at (10, 10) and at (17, 17), whatever rooms or
                // pillars put there.
                if (this.level == 1)
                {
                    start_x = 18;
                    start_z = 18;
                    this.map[10, 1, 10] = 6;
                    this.map[10, 2, 10] = 0;
                    this.map[10, 3, 10] = 0;
                    this.map[17, 2, 17] = 0;
                    this.map[17, 3, 17] = 0;
                    this.map[17, 1, 16] = 6;
                }

                // Camera coordinates are twice the cell index, at height 2. For example, start
                // (18, 18) becomes (36, 2, 36).
                camera.cameraPosition.X = start_x * 2;
                camera.cameraPosition.Y = 2;
                camera.cameraPosition.Z = start_z * 2;

                // -1 marks a zombie spawn cell, and zombies_left counts the marks. Roughly one
                // empty layer-1 cell in ten gets one below level 4, and one in five from level 4
                // on.
                zombies_left = 0;

                for (int i = 0; i < max_x; i++)
                {
                    
                    for (int j = 0; j < max_z; j++)
                    {
                        // Only cells still at 0 can be marked. Walls, pillars, loot (6) and
                        // friends (100) are never marked.
                        if (map[i, 1, j] == 0)
                        {
                            if (level < 4)
                            {
                                if (random.Next(0, 10) == 1)
                                {
                                    map[i, 1, j] = -1;
                                    zombies_left++;
                                }
                            }
                            else
                            {
                                if (random.Next(0, 5) == 1)
                                {
                                    map[i, 1, j] = -1;
                                    zombies_left++;
                                }
                            }
                        }
                    }
                }


                // This clears zombie marks in the 20 x 20 square from start - 10 to start + 9 on
                // each axis, so nothing spawns right beside the player. Each removed mark is
                // subtracted, which keeps zombies_left equal to the marks that remain.
                for (int i = start_x - 10; i < start_x + 10; i++)
                {
                    for (int j = start_z - 10; j < start_z + 10; j++)
                    {
                        // Keeps only interior indexes, which also guards against running past the
                        // array. For example, start_x = 3 gives a range from -7 to 12, of which
                        // only 1 to 12 are used.
                        if(i > 0 && i < max_x - 1 && j > 0 && j < max_z - 1)
                        {
                            if (map[i, 1, j] < 0)
                            {
                                {
                                    map[i, 1, j] = 0;
                                    zombies_left -= 1;
                                }
                            }
                        }
                    }
                }
                // Runs after zombies_left matches the remaining marks and receives the start cell.
                spawn_zombies(start_x, start_z);
            }
            if(level == 0)
            {
                // Layers 1 and 2 are cleared everywhere. Rows 0 to 14 get floor code 5, and rows
                // from 15 on get floor code 1 with layer 3 cleared.
                for (int i = 0; i < max_x; i++)
                {
                    for (int j = 0; j < max_z; j++)
                    {
                        if (j < 15)
                        {
                            this.map[i, 0, j] = 5;
                        }
                        else
                        {
                            this.map[i, 0, j] = 1;
                            this.map[i, 3, j] = 0;
                        }
                        this.map[i, 1, j] = 0;
                        this.map[i, 2, j] = 0;

                        // Walls on x = 0, x = 9 and z = 0 and 14 close the first 15 rows. On layer
                        // 3 a wall cell goes only where x or z is odd, so from row 15 on only the
                        // x sides are walled.
                        if (i == 0 || j == 0 || i == 9 || j == 14)
                        {
                            this.map[i, 1, j] = 4;
                            this.map[i, 2, j] = 4;
                            if (i % 2 == 1 || j % 2 == 1)
                            {
                                this.map[i, 3, j] = 4;
                            }
                        }

                    }
                }
                //Walls
                for(int j = 10; j < 15; j++)
                {
                    this.map[1, 1, j] = 4;
                    this.map[1, 2, j] = 4;
                    this.map[1, 3, j] = 4;

                    this.map[4, 1, j] = 4;
                    this.map[4, 2, j] = 4;
                    this.map[4, 3, j] = 4;

                    this.map[6, 1, j] = 4;
                    this.map[6, 2, j] = 4;
                    this.map[6, 3, j] = 4;
                }

                // A two-layer stub at (5, 10) sits between the full-height walls at x = 4 and x =
                // 6.
                this.map[5, 1, 10] = 4;
                this.map[5, 2, 10] = 4;

                //1
                //Door
                this.map[7, 2, 10] = 7;
                //Door stopper
                this.map[7, 3, 10] = 4;
                this.map[8, 3, 10] = 0;
                //Walls
                this.map[7, 3, 11] = 4;
                this.map[8, 3, 11] = 4;

                this.map[7, 3, 12] = 4;
                this.map[8, 3, 12] = 4;
                
                this.map[7, 3, 13] = 4;
                this.map[8, 3, 13] = 4;

                this.map[7, 1, 10] = 4;
                this.map[8, 1, 10] = 4;

                this.map[7, 1, 11] = 4;
                this.map[7, 1, 12] = 4;
                this.map[7, 1, 13] = 4;
                this.map[8, 1, 11] = 4;
                this.map[8, 1, 12] = 4;
                this.map[8, 1, 13] = 4;

                //2
                //Doors
                this.map[2, 1, 14] = 0;
                this.map[3, 1, 14] = 0;
                this.map[2, 2, 14] = 7;
                this.map[3, 2, 14] = 7;
                //Walls
                this.map[2, 3, 14] = 4;
                this.map[3, 3, 14] = 4;

                //3
                //Pillar
                this.map[2, 1, 18] = 2;
                this.map[2, 2, 18] = 2;
                this.map[2, 3, 18] = 3;

                //4
                //Pillar
                this.map[5, 1, 24] = 2;
                this.map[5, 2, 24] = 3;

                // The tutorial's only loot cell.
                this.map[8, 1, 3] = 6;

                // The tutorial sets the camera in world units directly rather than from a start
                // cell, and at height 4 instead of 2.
                camera.cameraPosition.X = 14;
                camera.cameraPosition.Y = 4;
                camera.cameraPosition.Z = 24;
            }
            

        }

        /// <summary>
        /// Fills every pool entry with a switched-off Zombie. level_reset and add_zombie read
        /// entries without creating them, so this has to run first.
        /// </summary>
        public void new_zombies()
        {
            for(int i = 0; i < zombie_length; i++)
            {
                zombies[i] = new Zombie(new Vector2(0, 0), 0, false, new Vector2(0, 0), i);
            }
        }
        /// <summary>
        /// Takes the first switched-off slot and resets its state: 2 life, speed 0.01, dead_time
        /// 100, inactive. Its target starts one cell diagonally from pos, at (X + 1, Y + 1).
        /// </summary>
        public void add_zombie(Vector2 pos)
        {
            bool added = false;
            for(int i = 0; i < zombie_length; i++)
            {
                if(!zombies[i].on)
                {
                    zombies[i].on = true;
                    zombies[i].pos = pos;
                    zombies[i].active = false;
                    zombies[i].life = 2;
                    zombies[i].leftrightRot = 0;
                    zombies[i].zombie_image = 1;
                    zombies[i].decision_timer = 0;

                    zombies[i].target = new Vector2(zombies[i].pos.X + 1, zombies[i].pos.Y + 1);
                    zombies[i].target_leftrightRot = zombies[i].leftrightRot;

                    zombies[i].dead_time = 100;

                    zombies[i].speed = .01f;

                    added = true;
                    break;
                }
            }
            // With the pool full, the zombie is dropped and zombies_left is lowered so the count
            // matches the zombies actually placed.
            if(!added)
            {
                zombies_left--;
            }
        }

        /// <summary>
        /// The soldier pool is fixed at soldier_length entries, matching the loops in add_soldier
        /// and level_reset.
        /// </summary>
        public void new_soldiers()
        {
            for(int i = 0; i < soldier_length; i+=1)
            {
                soldiers[i] = new Soldier(new Vector2(0, 0), 0, false, i);
            }
        }

        /// <summary>
        /// Takes the first free soldier slot. If all are on, the call does nothing and nothing is
        /// counted.
        /// </summary>
        public void add_soldier(Vector2 pos)
        {
            for (int i = 0; i < soldier_length; i++)
            {
                if (!soldiers[i].on)
                {
                    soldiers[i].on = true;
                    soldiers[i].pos = pos;
                    soldiers[i].leftrightRot = 0;
                    soldiers[i].active = false;
                    soldiers[i].target = new Vector2(soldiers[i].pos.X + 1, soldiers[i].pos.Y + 1);
                    soldiers[i].model = 1;
                    soldiers[i].decision_timer = 0;
                    // Soldiers start with 200 life against a zombie's 2, and their target is set
                    // one cell diagonally from pos, as with zombies.
                    soldiers[i].life = 200;
                    soldiers[i].moving = false;
                    soldiers[i].attacking = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes loot code 6 on the given layer. Coordinates are cast to int, which truncates
        /// toward zero, and a cell outside the grid throws IndexOutOfRangeException.
        /// </summary>
        public void spawn_loot(Vector3 spot)
        {
            this.map[(int)spot.X, (int)spot.Y, (int)spot.Z] = 6;
        }


        /// <summary>
        /// Empty override: nothing is released here when content is unloaded.
        /// </summary>
        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Plays one sound picked at random from index start to end inclusive, since Next excludes
        /// its upper bound. For example, (3, 5) picks 3, 4 or 5. Only when talk_timer is 0 does a
        /// call play anything; it then sets the timer to talk_max, so further calls play nothing
        /// until the timer is back to zero. end must be below the length of sounds.
        /// </summary>
        public void Random_Speach(int start, int end)
        {
            if (talk_timer == 0)
            {
                // Each call makes a Random of its own.
                Random random = new Random();

                sounds[random.Next(start, end + 1)].Play();

                talk_timer = talk_max;
            }
        }
        /// <summary>
        /// Same inclusive pick from start to end as Random_Speach, but with no talk_timer gate, so
        /// every call plays a sound.
        /// </summary>
        public void Random_Sound(int start, int end)
        {
            Random random = new Random();

            sounds[random.Next(start, end + 1)].Play();
        }

    }
}
