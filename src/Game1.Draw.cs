/*
 * Draws one frame of the game: a chain of state flags picks a single screen, and during play it
 * draws the block map, actors, projectiles, the held item and the 2D overlays. Draw reads fields
 * shared with the rest of Game1, such as map, zombies, soldiers, bullets, the inventory arrays and
 * camera. Besides scratch fields like Frustum, cube_bound and camera_x, it writes only
 * storage_state, loading and new_level (each from 0 to 1), level_timer and tutorial_greeting. In
 * play the order matters. The frustum is built first, and 3D objects draw with opaque,
 * depth-tested states. The device then switches to sprite states for the overlays, and the
 * inventory icons switch back to 3D states after their sprite batch ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace zombie_ops
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws one frame by walking nested screen states in a fixed order: title, loading, help
        /// or feedback, title menu, map building, then the 3D world with the 2D overlays on top.
        /// Each outer gate hides everything inside it, so a state flag only takes effect once every
        /// enclosing flag lets the frame through.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // The clear runs before any branch, so every screen starts from black. Text-only
            // screens such as the splash, loading and map-building messages therefore show on a
            // black background with nothing left from the previous frame.
            GraphicsDevice.Clear(Color.Black);

            // Draw only moves storage_state from 0 to 1 and never sets it to 2. The title menu
            // below keeps showing "Accessing Storage" until something else raises storage_state to
            // 2 or more.
            if (storage_state < 2)
            {
                // A storage_state of 1 is left alone here. The assignment below only runs on a
                // frame that finds storage_state at exactly 0, and values of 2 or more skip the
                // whole block.
                if (storage_state == 0)
                {
                    storage_state = 1;
                }
            }

            // Until player_chosen is set, only the splash text is drawn, and no map, menu or
            // storage state is read.
            if (!player_chosen)
            {
                // Begin with no arguments uses SpriteBatch's default states: deferred sorting,
                // alpha blending, no depth test and clamped sampling. That is all plain text
                // needs.
                spriteBatch.Begin();
                // Positions are pixels from the top-left corner of the back buffer. The title at
                // (100, 40) is the same spot the title menu uses later, so the heading does not
                // jump when the menu appears.
                spriteBatch.DrawString(title_font, "Medieval Zombies", new Vector2(100, 40), Color.Orange);
                // Draw only shows this prompt and never sets player_chosen itself, so the frame
                // stays on the splash until that field becomes true.
                spriteBatch.DrawString(title_font, "Press A", new Vector2(250, 200), Color.Green);
                // Every Begin in this method is closed by an End in the same branch, so no batch
                // stays open across screens. A second Begin without an End in between would throw.
                spriteBatch.End();
            }
            else
            {
                // Same pattern as storage_state: Draw moves loading from 0 to 1, and the world is
                // reached only after loading is raised to 2 or more elsewhere. At least one
                // "Loading Assets..." frame is drawn after loading first becomes 0.
                if (loading < 2)
                {
                    if (loading == 0)
                    {
                        loading = 1;
                    }
                    // The loading text is drawn whether loading was 0 or 1 on entry. The frame
                    // that makes the 0-to-1 step shows the message too.
                    spriteBatch.Begin();
                    spriteBatch.DrawString(title_font, "Loading Assets...", new Vector2(100, 150), Color.Orange);
                    spriteBatch.End();
                }
                else
                {
                    // Help and feedback replace the whole scene, so no 3D drawing or HUD happens
                    // while either flag is set. If both are set, the feedback image is drawn over
                    // the help image.
                    if (help_screen || feedback_screen)
                    {
                        // remove parts of game that don't need rendering
                        spriteBatch.Begin();
                        // Both images have their top-left corner at (50, 50). Feedback is 700 by
                        // 380 and help is 700 by 350, so when both flags are set the feedback
                        // image covers the help image completely and adds 30 more pixels below it.
                        if (help_screen)
                        {
                            spriteBatch.Draw(help, new Rectangle(50, 50, 700, 350), Color.White);
                        }
                        if (feedback_screen)
                        {
                            spriteBatch.Draw(feedback, new Rectangle(50, 50, 700, 380), Color.White);
                        }
                        // The help and feedback branch ends here without changing device states.
                        // The 3D state setup, frustum and map scan are not reached on these
                        // frames.
                        spriteBatch.End();
                    }
                    else
                    {

                        // title_menu is tested before new_level. While it is set, the map-building
                        // counter and the world are left untouched even if new_level is still 0.
                        if (title_menu)
                        {
                            // The storage message takes the place of the menu while storage_state
                            // is 0 or 1, so the menu never appears before storage_state reaches 2.
                            if (storage_state < 2)
                            {
                                spriteBatch.Begin();
                                // No menu tiles are drawn during this wait, so moving on_tile has
                                // no visible effect until storage_state reaches 2.
                                spriteBatch.DrawString(title_font, "Accessing Storage", new Vector2(75, 150), Color.Red);
                                spriteBatch.End();
                                
                            }
                            else
                            {


                                // One batch covers the title, the five tiles and the labels. In
                                // the default deferred mode sprites are drawn in submission order,
                                // so the tiles go down first and the labels that come after them
                                // sit on top.
                                spriteBatch.Begin();

                                spriteBatch.DrawString(title_font, "Medieval Zombies", new Vector2(100, 40), Color.Orange);

                                // Five 50-pixel rows starting at y 125. The row whose index equals
                                // on_tile.Y is tinted blue, and the labels below use the same 125
                                // + 50*i spacing so each one sits on its own tile.
                                for (int i = 0; i < 5; i++)
                                {
                                    // on_tile.Y is compared with the integer row index. A value
                                    // outside 0 to 4, or a fractional one, matches no row and
                                    // leaves every tile white.
                                    if (on_tile.Y == i)
                                    {
                                        // Tile i covers x 300 to 500 and y 125 + 50i to 175 + 50i.
                                        // For i = 2 that is y 225 to 275, which is where the Help
                                        // label is drawn.
                                        spriteBatch.Draw(tiles[1], new Rectangle(300, i * 50 + 125, 200, 50), Color.Blue);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(tiles[1], new Rectangle(300, i * 50 + 125, 200, 50), Color.White);
                                    }
                                }

                                // Label x is 325, which is 25 pixels inside the tiles' left edge
                                // at 300. The label y values 125, 175, 225, 275 and 325 match rows
                                // 0 to 4 in order.
                                spriteBatch.DrawString(font, "New Game", new Vector2(325, 125), Color.White);

                                // The second row shows highest_level rather than a fixed label.
                                spriteBatch.DrawString(font, "Level: " + highest_level, new Vector2(325, 175), Color.White);
                                // Help is row 2 and More Games row 3. The menu's row order is
                                // fixed by these y values and by the on_tile.Y test above, so the
                                // two have to change together.
                                spriteBatch.DrawString(font, "Help", new Vector2(325, 225), Color.White);
                                spriteBatch.DrawString(font, "More Games", new Vector2(325, 275), Color.White);
                                spriteBatch.DrawString(font, "Quit", new Vector2(325, 325), Color.White);

                                // The batch ends inside this branch, and nothing else is drawn on
                                // a title-menu frame.
                                spriteBatch.End();
                            }
                        }
                        else
                        {

                            // Same pattern again: new_level is moved from 0 to 1 here, and the
                            // world is not drawn until new_level is raised to 2 or more.
                            if (new_level < 2)
                            {
                                if (new_level == 0)
                                {
                                    new_level = 1;
                                }
                                // As with the loading screen, the message is drawn on the same
                                // frame that new_level moves from 0 to 1. At least one map frame
                                // always shows it.
                                spriteBatch.Begin();
                                spriteBatch.DrawString(font, "Building Map...", new Vector2(250, 100), Color.Orange);
                                spriteBatch.End();
                            }
                            else
                            {
                                // The frustum is rebuilt every frame from the current view and
                                // projection, and every culling test below reads it. Moving this
                                // line after the draws would cull against the previous frame's
                                // camera.
                                Frustum = new BoundingFrustum(camera.view * camera.projection);
                                // SpriteBatch leaves alpha blending, no depth buffer and clamped
                                // sampling set. These three states restore what the 3D models
                                // need, including wrapped textures.
                                GraphicsDevice.BlendState = BlendState.Opaque;
                                // DepthStencilState.Default turns depth testing and depth writing
                                // back on. Nearer blocks then hide farther ones whatever order the
                                // map scan below draws them in.
                                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                                // LinearWrap makes texture coordinates outside 0 to 1 repeat the
                                // texture instead of stretching its edge texels.
                                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                                // The skybox is drawn with the camera and the value 3 after the
                                // three 3D states are set and before any block, so it renders
                                // opaque and depth-tested.
                                DrawSkybox(camera, 3);

                                // Converts a world coordinate to a map cell, since blocks sit 2
                                // units apart. For example X = 7.3 gives (7.3 - 1.3) / 2 = 3. C# %
                                // keeps the sign, so negative positions truncate toward zero: X =
                                // -1.5 gives 0.
                                camera_x = (int)((camera.cameraPosition.X - (camera.cameraPosition.X % 2)) / 2);
                                camera_y = (int)((camera.cameraPosition.Y - (camera.cameraPosition.Y % 2)) / 2);
                                // Only the X and Z cells centre the horizontal scan window below.
                                // The radar later repeats the same calculation for X and Z.
                                camera_z = (int)((camera.cameraPosition.Z - (camera.cameraPosition.Z % 2)) / 2);

                                //  Go through the map, listing the blocks we want to draw
                                for (int x = camera_x - (range + 1); x < camera_x + range + 2; x++)
                                {
                                    // The map has 4 vertical layers, and every layer is scanned
                                    // whatever the camera height. Horizontally the window runs
                                    // from range + 1 cells before the camera cell to range + 1
                                    // cells after it.
                                    for (int y = 0; y < max_y; y++)
                                    {
                                        // With range 10 and camera cell 20, x and z each run from
                                        // 9 to 31, which is 23 cells per axis. Up to 23 * 23 *
                                        // max_y cells are then visited each frame before the edge
                                        // check.
                                        for (int z = camera_z - (range + 1); z < camera_z + range + 2; z++)
                                        {
                                            // The window can reach past the map edges near a
                                            // border, so cells outside 0..max_x-1 and 0..max_z-1
                                            // are skipped before map is indexed.
                                            if (x >= 0 && x < max_x && z >= 0 && z < max_z)
                                            {

                                                // Cell value 0 is empty and is never drawn or
                                                // culled.
                                                if (map[x, y, z] > 0)
                                                {
                                                    // The culling box spans 2 units on each side of the
                                                    // cell centre (x*2, y*2, z*2), which is twice the
                                                    // block spacing. Models that extend a little past
                                                    // their cell are therefore still kept.
                                                    cube_bound.Min = new Vector3(x * 2 - 2, y * 2 - 2, z * 2 - 2);
                                                    // For cell (3, 0, 5) the box runs from (4, -2, 8) to
                                                    // (8, 2, 12), centred on the block's world position
                                                    // (6, 0, 10).
                                                    cube_bound.Max = new Vector3(x * 2 + 2, y * 2 + 2, z * 2 + 2);

                                                    // Contains returns Disjoint only when the box lies
                                                    // wholly outside the frustum, so a partly visible
                                                    // block is still drawn. The chain below tests
                                                    // particular values first. Any other value from 1 to
                                                    // 99 falls through to the plain block model with
                                                    // texture slot value - 1. A value of 100 or more is
                                                    // frustum-tested but never drawn.
                                                    if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                                                    {
                                                        // Textures are looked up as block_texture[value -
                                                        // 1], so value v uses slot v - 1. Value 8 instead
                                                        // uses slot 6 (the same slot value 7 uses) on the
                                                        // barricade model turned 1.57 rad about X.
                                                        if (map[x, y, z] == 2)
                                                        {
                                                            // Every world matrix here is built as rotations
                                                            // times a translation. XNA multiplies row vectors,
                                                            // so the factors apply left to right: the model
                                                            // turns about its own origin before it is moved to
                                                            // (x*2, y*2, z*2).
                                                            DrawModel(tree, (Matrix.Identity * Matrix.CreateTranslation(new Vector3(x * 2, y * 2, z * 2))), camera.view, camera.projection, block_texture[map[x, y, z] - 1], 1);
                                                        }
                                                        else
                                                            if (map[x, y, z] == 3)
                                                            {
                                                                // Value 3 draws the leaves model at the cell centre
                                                                // with texture slot 2.
                                                                DrawModel(leaves, (Matrix.Identity * Matrix.CreateTranslation(new Vector3(x * 2, y * 2, z * 2))), camera.view, camera.projection, block_texture[map[x, y, z] - 1], 1);
                                                            }
                                                            else
                                                                if (map[x, y, z] == 7)
                                                                {
                                                                    // Value 7 draws the barricade upright at the cell
                                                                    // centre with texture slot 6.
                                                                    DrawModel(barricade, (Matrix.Identity * Matrix.CreateTranslation(new Vector3(x * 2, y * 2, z * 2))), camera.view, camera.projection, block_texture[map[x, y, z] - 1], 1);
                                                                }
                                                                else
                                                                    if (map[x, y, z] == 8)
                                                                    {
                                                                        // The X rotation comes before the translation, so
                                                                        // the barricade turns about its own origin and then
                                                                        // moves to the cell. With the two swapped, it would
                                                                        // swing around the world origin and land far from
                                                                        // its cell.
                                                                        DrawModel(barricade, (Matrix.Identity * Matrix.CreateRotationX(1.57f) * Matrix.CreateTranslation(new Vector3(x * 2, y * 2, z * 2))), camera.view, camera.projection, block_texture[6], 1);
                                                                    }
                                                                    else
                                                                        if (map[x, y, z] == 6)
                                                                        {
                                                                            // Crates are lowered by 0.5 so they rest lower in
                                                                            // their cell than plain blocks.
                                                                            DrawModel(crates, (Matrix.Identity * Matrix.CreateTranslation(new Vector3(x * 2, y * 2 - 0.5f, z * 2))), camera.view, camera.projection, block_texture[map[x, y, z] - 1], 1);
                                                                        }
                                                                        else
                                                                            if (map[x, y, z] == 9)
                                                                            {
                                                                                // Values 9 and 11 draw the same upright soldier,
                                                                                // turned each frame to face the camera.
                                                                                DrawModel(soldier, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * RotateToFace(new Vector3(x * 2, y * 2 - 1, z * 2), camera.cameraPosition, Vector3.Up) * Matrix.CreateTranslation(new Vector3(x * 2, y * 2 - 1, z * 2))), camera.view, camera.projection, head_soldier_image, 1);
                                                                            }
                                                                            else
                                                                                if (map[x, y, z] == 10)
                                                                                {
                                                                                    // Value 10 is a soldier lying tilted 1.3 rad,
                                                                                    // shifted one unit down and one unit back in Z.
                                                                                    DrawModel(soldier_die2, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(1.3f) * Matrix.CreateTranslation(new Vector3(x * 2, y * 2 - 1, z * 2 - 1))), camera.view, camera.projection, soldier_die_image, 1);
                                                                                }
                                                                                else
                                                                                    if (map[x, y, z] == 11)
                                                                                    {
                                                                                        // Both soldier values place the model 1 unit below
                                                                                        // the cell centre, at y*2 - 1, so a soldier in layer
                                                                                        // 1 stands at height 1. RotateToFace gets the model
                                                                                        // position, the camera position and Vector3.Up. Its
                                                                                        // matrix sits between the fixed quarter turn and the
                                                                                        // translation.
                                                                                        DrawModel(soldier, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * RotateToFace(new Vector3(x * 2, y * 2 - 1, z * 2), camera.cameraPosition, Vector3.Up) * Matrix.CreateTranslation(new Vector3(x * 2, y * 2 - 1, z * 2))), camera.view, camera.projection, head_soldier_image, 1);
                                                                                    }
                                                                                    else if (map[x, y, z] < 100) { DrawModel(block, (Matrix.Identity * Matrix.CreateTranslation(new Vector3(x * 2, y * 2, z * 2))), camera.view, camera.projection, block_texture[map[x, y, z] - 1], 1); }

                                                    }

                                                }

                                            }

                                        }
                                    }
                                }

                                //additions
                                if (level == 0)
                                {

                                        // On level 0 the soldier at (7, 1, 17) plays sound 57 when
                                        // the player first comes within 5 units. Clearing
                                        // tutorial_greeting makes the sound play only once.
                                        if (tutorial_greeting && Vector3.Distance(camera.cameraPosition, new Vector3(7, 1, 17)) < 5)
                                        {
                                            tutorial_greeting = false;
                                            // sounds is indexed directly, so the array needs at
                                            // least 58 entries whenever level 0 is drawn.
                                            sounds[57].Play();
                                        }

                                        // Before that first approach the soldier keeps a fixed
                                        // facing. Afterwards it turns toward the camera every
                                        // frame.
                                        if (tutorial_greeting)
                                        {
                                            DrawModel(soldier, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(7, 1, 17)), camera.view, camera.projection, head_soldier_image, 1);
                                        }
                                        else
                                        {
                                            // This matches the branch above except for the
                                            // RotateToFace factor between the fixed turn and the
                                            // translation. The soldier only starts following the
                                            // camera once tutorial_greeting has been cleared.
                                            DrawModel(soldier, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * RotateToFace(new Vector3(7, 1, 17), camera.cameraPosition, Vector3.Up) * Matrix.CreateTranslation(7, 1, 17)), camera.view, camera.projection, head_soldier_image, 1);
                                        }

                                        // A 10 by 10 block of soldiers spaced 1 unit apart,
                                        // covering x 4..13 and z 4..13. These 100 draws, and the
                                        // fixed props below, skip the frustum test and are drawn
                                        // every level-0 frame.
                                        for (int x = 0; x < 10; x++)
                                        {
                                            for (int z = 0; z < 10; z++)
                                            {
                                                // World position is (x + 4, 1, z + 4) with no factor
                                                // of 2, unlike map blocks, which sit 2 units apart.
                                                // These soldiers therefore stand at half a block's
                                                // spacing from each other.
                                                DrawModel(soldier, (Matrix.Identity * Matrix.CreateRotationY(-1.57f) * Matrix.CreateTranslation(x + 4, 1, z + 4)), camera.view, camera.projection, soldier_image, 1);
                                            }
                                        }

                                    // Fixed level-0 scenery: four fallen zombies and four standing
                                    // zombies with hand-set positions and turns. None of them is
                                    // tied to zombies[].
                                    DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(1.3f) * Matrix.CreateTranslation(4, 1, 32)), camera.view, camera.projection, zombie_image3, 1);
                                    // Each fallen zombie gets the same quarter turn about Y and
                                    // 1.3 rad tilt about X, in that order, before moving to its
                                    // spot. Only the position differs, with x 4 to 8 and z 31 to
                                    // 35.
                                    DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(1.3f) * Matrix.CreateTranslation(6, 1, 33)), camera.view, camera.projection, zombie_image3, 1);
                                    DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(1.3f) * Matrix.CreateTranslation(7, 1, 31)), camera.view, camera.projection, zombie_image3, 1);
                                    DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(1.3f) * Matrix.CreateTranslation(8, 1, 35)), camera.view, camera.projection, zombie_image3, 1);

                                    // The four standing zombies differ only in their Y turn, from
                                    // -1.57 to -4.57 rad in 1 rad steps, and their position
                                    // between z 53 and 60. None of them faces the camera.
                                    DrawModel(zombie, (Matrix.Identity * Matrix.CreateRotationY(-1.57f) * Matrix.CreateTranslation(12, 1, 60)), camera.view, camera.projection, zombie_image, 1);
                                    DrawModel(zombie, (Matrix.Identity * Matrix.CreateRotationY(-2.57f) * Matrix.CreateTranslation(8, 1, 58)), camera.view, camera.projection, zombie_image, 1);
                                    DrawModel(zombie, (Matrix.Identity * Matrix.CreateRotationY(-4.57f) * Matrix.CreateTranslation(6, 1, 53)), camera.view, camera.projection, zombie_image, 1);
                                    DrawModel(zombie, (Matrix.Identity * Matrix.CreateRotationY(-3.57f) * Matrix.CreateTranslation(14, 1, 56)), camera.view, camera.projection, zombie_image, 1);




                                }

                                //Now, we draw other objects, such as zombies. We only draw them if they're onscreen and active
                                for (int i = 0; i < zombie_length; i++)
                                {
                                    // Zombie positions are 2D: pos.X is world X and pos.Y is world
                                    // Z. The model is always placed at height 1.
                                    if (zombies[i].on)
                                    {
                                        // The box spans height -1..3 and 2 units each way around
                                        // the zombie.
                                        cube_bound.Min = new Vector3(zombies[i].pos.X - 2, -1, zombies[i].pos.Y - 2);
                                        // For a zombie at pos (10, 20), the box spans x 8 to 12,
                                        // height -1 to 3 and z 18 to 22.
                                        cube_bound.Max = new Vector3(zombies[i].pos.X + 2, 3, zombies[i].pos.Y + 2);

                                        if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                                        {
                                            // A dead_time of exactly 100 means the zombie is alive
                                            // and standing. Any other value plays the death
                                            // animation.
                                            if (zombies[i].dead_time != 100)
                                            {
                                                // fall_time is held at a minimum of 75, so the tilt
                                                // (100 - fall_time) * 0.05 stops at 1.25 rad. For
                                                // example dead_time 90 tilts 0.5 rad, and from 75
                                                // down the tilt stays at 1.25.
                                                int fall_time = zombies[i].dead_time;
                                                // fall_time is a local copy. Clamping it never
                                                // changes zombies[i].dead_time, which the height
                                                // formula and the model choice below still read
                                                // unclamped.
                                                if (fall_time < 75)
                                                {
                                                    fall_time = 75;
                                                    // Below 75 the model switches to zombie_dead2.
                                                    // Between 26 and 74 it lies at height 1.
                                                    if (zombies[i].dead_time > 25)
                                                    {
                                                        // The tilt about Z is applied first, then the facing
                                                        // turn toward target, then a fixed quarter turn
                                                        // about Y, then translation. The tilt therefore
                                                        // happens in the model's own frame before the body
                                                        // is aimed and placed. Here dead_time is 26 to 74,
                                                        // so the tilt is already held at 1.25 rad.
                                                        DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y), new Vector3(zombies[i].target.X, 1, zombies[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y))), camera.view, camera.projection, zombie_image3, 1);
                                                    }
                                                    else
                                                    {
                                                        // At 25 and below the body sinks 0.02 per step. For
                                                        // example dead_time 0 puts it at 1 - 25*0.02 = 0.5.
                                                        DrawModel(zombie_dead2, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y), new Vector3(zombies[i].target.X, 1, zombies[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(zombies[i].pos.X, 1 - (25 - zombies[i].dead_time) * 0.02f, zombies[i].pos.Y))), camera.view, camera.projection, zombie_image3, 1);
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch is taken when dead_time is 75 or more
                                                    // and not 100, and it uses the first fall model
                                                    // zombie_dead. For example dead_time 80 gives a tilt
                                                    // of (100 - 80) * 0.05 = 1.0 rad.
                                                    DrawModel(zombie_dead, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y), new Vector3(zombies[i].target.X, 1, zombies[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y))), camera.view, camera.projection, zombie_image3, 1);
                                                }
                                            }
                                            else
                                            {
                                                // zombie_image chooses the texture: 1 uses
                                                // zombie_image, and any other value uses
                                                // zombie_image2.
                                                if (zombies[i].zombie_image == 1)
                                                {
                                                    // A living zombie gets the facing turn toward target
                                                    // first and then a -3.14 rad turn about Y. That half
                                                    // turn is the opposite of the +1.57 correction used
                                                    // by the dead models. The model is then placed at
                                                    // height 1 over pos.
                                                    DrawModel(zombie, (Matrix.Identity * RotateToFace(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y), new Vector3(zombies[i].target.X, 1, zombies[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(-3.14f) * Matrix.CreateTranslation(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y))), camera.view, camera.projection, zombie_image, 1);
                                                }
                                                else
                                                {
                                                    // Only the texture differs from the branch above.
                                                    // The model, facing and position are identical.
                                                    DrawModel(zombie, (Matrix.Identity * RotateToFace(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y), new Vector3(zombies[i].target.X, 1, zombies[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(-3.14f) * Matrix.CreateTranslation(new Vector3(zombies[i].pos.X, 1, zombies[i].pos.Y))), camera.view, camera.projection, zombie_image2, 1);
                                                }
                                            }



                                        }
                                    }

                                }

                                //if search, draw search HUD
                                if (show_search)
                                {
                                    // The search marker spins by rotatey and rises 0.01 per unit
                                    // of search_time above search_spot, starting 0.3 higher. For
                                    // example search_time 50 lifts it 0.8.
                                    DrawModel(ybutton, (Matrix.Identity * Matrix.CreateRotationY(rotatey) * Matrix.CreateTranslation(new Vector3(search_spot.X, search_spot.Y + 0.3f + (search_time * 0.01f), search_spot.Z))), camera.view, camera.projection, ybutton_image, 1);
                                }

                                // The held weapon or item is drawn only while camera.active is
                                // set. Otherwise no hand model appears, and the projectiles and
                                // soldiers below are still drawn.
                                if (camera.active)
                                {
                                    // throwing picks between the equipped weapon and the throwable
                                    // or consumable item, so the two never draw in the same frame.
                                    if (!throwing)
                                    {
                                        // The hand offset is turned by pitch and then yaw so the
                                        // weapon keeps the same place in view however the camera
                                        // turns. hands_updownRot and hands_leftrightRot only add
                                        // sway to the model's own rotation, not to its position.
                                        Matrix hands_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                        // hands is an offset in camera space. Transforming it by
                                        // pitch then yaw gives the world-space offset that is
                                        // added to cameraPosition. For example, with no pitch and
                                        // a yaw of pi/2, an offset of (0, 0, -1) becomes about
                                        // (-1, 0, 0).
                                        Vector3 hands_off = Vector3.Transform(hands, hands_orientation);

                                        // Weapons are matched by exact name. A weapon string that
                                        // matches none of these draws no held model.
                                        if (weapon == "Sexy Sword")
                                        {
                                            // Every weapon branch builds the same world matrix:
                                            // pitch plus sway about X, yaw plus sway about Y, then
                                            // translation to the eye plus hands_off. Only the
                                            // model and texture change from one weapon to the
                                            // next.
                                            DrawModel(sexy_sword, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, sexy_sword_image, 1);
                                        }

                                        // The weapon tests are separate ifs, not an else-if chain.
                                        // Since weapon holds one string, at most one of them
                                        // matches in a frame.
                                        if (weapon == "Sexy Crossbow")
                                        {
                                            DrawModel(sexy_bow, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, sexy_bow_image, 1);
                                        }

                                        if (weapon == "Mace")
                                        {
                                            DrawModel(mace, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, mace_image, 1);
                                        }

                                        if (weapon == "Lance")
                                        {
                                            // The lance is placed at the same hand offset as the
                                            // short weapons. Any difference in where it appears
                                            // comes from the model itself, not from this matrix.
                                            DrawModel(lance, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, lance_image, 1);
                                        }

                                        if (weapon == "Axe")
                                        {
                                            DrawModel(axe, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, axe_image, 1);
                                        }

                                        if (weapon == "Sword")
                                        {
                                            DrawModel(sword, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, sword_image, 1);
                                        }

                                        if (weapon == "Crossbow")
                                        {
                                            DrawModel(crossbow, (Matrix.Identity  * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, crossbow_image, 1);
                                        }

                                        if (weapon == "Dagger")
                                        {
                                            DrawModel(dagger, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, dagger_image, 1);
                                        }

                                        if (weapon == "Twin Daggers")
                                        {
                                            // Twin Daggers uses its own model, dagger2, and
                                            // texture, dagger2_image, rather than drawing the
                                            // single dagger twice.
                                            DrawModel(dagger2, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + hands_updownRot) * Matrix.CreateRotationY(camera.leftrightRot + hands_leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + hands_off.X, camera.cameraPosition.Y + hands_off.Y, camera.cameraPosition.Z + hands_off.Z))), camera.view, camera.projection, dagger2_image, 1);
                                        }
                                    }
                                    else
                                    {

                                        //we are throwing

                                        if (reload == 0)
                                        {
                                            // Javelin, Rock and Shuriken only appear while reload
                                            // is 0, so the held throwable disappears during a
                                            // reload. Food and Bandage below are drawn whatever
                                            // reload holds.
                                            if (throwing_item == "Javelin")
                                            {
                                                // The orientation is built only from camera pitch
                                                // and yaw, without hands_updownRot or
                                                // hands_leftrightRot. Held throwables therefore have
                                                // no sway.
                                                Matrix throw_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                // The javelin is held to the right of the view,
                                                // slightly up and forward. The extra -1.77 rad about
                                                // X lays it along the view direction.
                                                Vector3 throw_where = new Vector3(0.5f, 0.25f, -0.5f);
                                                // With no pitch or yaw, the javelin sits at the eye
                                                // plus (0.5, 0.25, -0.5). In XNA's right-handed view
                                                // space, -Z is straight ahead.
                                                Vector3 throw_off = Vector3.Transform(throw_where, throw_orientation);

                                                DrawModel(javelin, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + (-1.55f - 0.22f)) * Matrix.CreateRotationY(camera.leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + throw_off.X, camera.cameraPosition.Y + throw_off.Y, camera.cameraPosition.Z + throw_off.Z))), camera.view, camera.projection, javelin_image, 1);
                                            }

                                            if (throwing_item == "Rock")
                                            {
                                                Matrix throw_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                // The rock sits 2 units ahead and 0.5 below the eye,
                                                // on the view axis.
                                                Vector3 throw_where = new Vector3(0, -0.5f, -2f);
                                                Vector3 throw_off = Vector3.Transform(throw_where, throw_orientation);

                                                DrawModel(rock, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + throw_off.X, camera.cameraPosition.Y + throw_off.Y, camera.cameraPosition.Z + throw_off.Z))), camera.view, camera.projection, rock_image, 1);
                                            }

                                            // Rock and Shuriken are separate ifs after Javelin.
                                            // Since throwing_item holds one string, only one of
                                            // the three is drawn.
                                            if (throwing_item == "Shuriken")
                                            {
                                                Matrix throw_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                // The shuriken sits closer to the centre of view
                                                // than the javelin, 0.3 right and 0.15 up instead of
                                                // 0.5 and 0.25. It uses the same -1.77 rad tilt.
                                                Vector3 throw_where = new Vector3(0.3f, 0.15f, -0.5f);
                                                Vector3 throw_off = Vector3.Transform(throw_where, throw_orientation);

                                                DrawModel(shuriken, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot + (-1.55f - 0.22f)) * Matrix.CreateRotationY(camera.leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + throw_off.X, camera.cameraPosition.Y + throw_off.Y, camera.cameraPosition.Z + throw_off.Z))), camera.view, camera.projection, shuriken_image, 1);
                                            }
                                        }

                                        //food or bandage
                                        if (throwing_item == "Food")
                                        {
                                            // Food and Bandage are tested outside the reload check
                                            // and use identical offsets, so whichever one is held
                                            // appears at the same spot 2 units ahead.
                                            Matrix throw_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                            // Food and bandage are shown 2 units straight ahead of
                                            // the eye.
                                            Vector3 throw_where = new Vector3(0, 0, -2f);
                                            Vector3 throw_off = Vector3.Transform(throw_where, throw_orientation);

                                            DrawModel(food, (Matrix.Identity * Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + throw_off.X, camera.cameraPosition.Y + throw_off.Y, camera.cameraPosition.Z + throw_off.Z))), camera.view, camera.projection, food_image, 1);
                                        }

                                        if (throwing_item == "Bandage")
                                        {
                                            Matrix throw_orientation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                            Vector3 throw_where = new Vector3(0, 0, -2f);
                                            Vector3 throw_off = Vector3.Transform(throw_where, throw_orientation);

                                            DrawModel(bandage, (Matrix.Identity  * Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot) * Matrix.CreateTranslation(new Vector3(camera.cameraPosition.X + throw_off.X, camera.cameraPosition.Y + throw_off.Y, camera.cameraPosition.Z + throw_off.Z))), camera.view, camera.projection, bandage_image, 1);
                                        }

                                    }
                                }




                                //draw bullets
                                for (int i = 0; i < bullets.Count; i++)
                                {
                                    // Each projectile is culled with a box spanning 2 units on
                                    // every side of its position.
                                    cube_bound.Min = new Vector3(bullets[i].pos.X - 2, bullets[i].pos.Y - 2, bullets[i].pos.Z - 2);
                                    // For example, a bolt at (4, 1.5, 10) is drawn if any part of
                                    // the box from (2, -0.5, 8) to (6, 3.5, 12) is in view.
                                    cube_bound.Max = new Vector3(bullets[i].pos.X + 2, bullets[i].pos.Y + 2, bullets[i].pos.Z + 2);

                                    if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                                    {
                                        // Projectiles are matched by type name. A bullet whose
                                        // type is none of these four is kept in the list but not
                                        // drawn.
                                        if (bullets[i].type == "Bolt")
                                        {
                                            // Bolt and Rock use the projectile's own updownRot and
                                            // leftrightRot unchanged, so they point along the
                                            // angles stored on the bullet rather than the
                                            // camera's.
                                            DrawModel(bolt, (Matrix.Identity * Matrix.CreateRotationX(bullets[i].updownRot) * Matrix.CreateRotationY(bullets[i].leftrightRot) * Matrix.CreateTranslation(new Vector3(bullets[i].pos.X, bullets[i].pos.Y, bullets[i].pos.Z))), camera.view, camera.projection, bolt_image, 1);
                                        }

                                        if (bullets[i].type == "Rock")
                                        {
                                            DrawModel(rock, (Matrix.Identity * Matrix.CreateRotationX(bullets[i].updownRot) * Matrix.CreateRotationY(bullets[i].leftrightRot) * Matrix.CreateTranslation(new Vector3(bullets[i].pos.X, bullets[i].pos.Y, bullets[i].pos.Z))), camera.view, camera.projection, rock_image, 1);
                                        }

                                        if (bullets[i].type == "Shuriken")
                                        {
                                            // The shuriken gets the same -1.6 rad pitch offset as
                                            // the javelin below, so both flat models are turned
                                            // the same way relative to their flight angles.
                                            DrawModel(shuriken, (Matrix.Identity * Matrix.CreateRotationX(bullets[i].updownRot - 1.6f) * Matrix.CreateRotationY(bullets[i].leftrightRot) * Matrix.CreateTranslation(new Vector3(bullets[i].pos.X, bullets[i].pos.Y, bullets[i].pos.Z))), camera.view, camera.projection, shuriken_image, 1);
                                        }

                                        if (bullets[i].type == "Javelin")
                                        {
                                            // The 1.6 rad subtracted from pitch stands the javelin
                                            // model up along its flight direction.
                                            DrawModel(javelin, (Matrix.Identity * Matrix.CreateRotationX(bullets[i].updownRot - 1.6f) * Matrix.CreateRotationY(bullets[i].leftrightRot) * Matrix.CreateTranslation(new Vector3(bullets[i].pos.X, bullets[i].pos.Y, bullets[i].pos.Z))), camera.view, camera.projection, javelin_image, 1);
                                        }
                                    }

                                }

                                //draw soldiers
                                if (friends > 0)
                                {
                                    // The whole soldier pass is skipped when friends is 0 or less,
                                    // even if some soldiers still have on set.
                                    for (int i = 0; i < soldier_length; i++)
                                    {
                                        if (soldiers[i].on)
                                        {
                                            // The culling box is flat at height 1.
                                            cube_bound.Min = new Vector3(soldiers[i].pos.X - 2, 1, soldiers[i].pos.Y - 2);
                                            // Min and Max share y = 1, so the box has no height.
                                            // For a soldier at pos (6, 9), it spans x 4 to 8 and z
                                            // 7 to 11 at height 1 only.
                                            cube_bound.Max = new Vector3(soldiers[i].pos.X + 2, 1, soldiers[i].pos.Y + 2);

                                            if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                                            {
                                                // A life above 0 selects a living pose from model.
                                                // At 0 or below, the death branch is used whatever
                                                // model holds.
                                                if (soldiers[i].life > 0)
                                                {
                                                    // model chooses the pose: 0 standing, 1 and 2
                                                    // running, and 3 to 5 attacking with the attack
                                                    // texture. Other values draw nothing.
                                                    if (soldiers[i].model == 0)
                                                    {
                                                        // Soldiers apply the facing turn toward target
                                                        // before a fixed +1.57 rad Y turn, then move to pos
                                                        // at height 1. Living zombies use -3.14 after their
                                                        // facing turn instead.
                                                        DrawModel(soldier, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_image, 1);
                                                    }
                                                    else
                                                        if (soldiers[i].model == 1)
                                                        {
                                                            // Both running frames use the standing texture
                                                            // soldier_image. Only the mesh changes between model
                                                            // values 0, 1 and 2.
                                                            DrawModel(soldier_run1, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_image, 1);
                                                        }
                                                        else
                                                            if (soldiers[i].model == 2)
                                                            {
                                                                DrawModel(soldier_run2, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_image, 1);
                                                            }
                                                            else if (soldiers[i].model == 3)
                                                            {
                                                                // The three attack poses all use
                                                                // soldier_attack_image instead of soldier_image.
                                                                DrawModel(soldier_attack1, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_attack_image, 1);
                                                            }
                                                            else if (soldiers[i].model == 4)
                                                            {
                                                                DrawModel(soldier_attack2, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_attack_image, 1);
                                                            }
                                                            else if (soldiers[i].model == 5)
                                                            {
                                                                DrawModel(soldier_attack3, (Matrix.Identity * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_attack_image, 1);
                                                            }
                                                            

                                                }
                                                else
                                                {

                                                    // Once life is 0 or less, decision_timer drives the
                                                    // death animation with the same limits as zombies:
                                                    // the tilt caps at 1.25 rad from 75 down, and the
                                                    // body sinks 0.02 per step at 25 and below.
                                                    int fall_time = soldiers[i].decision_timer;
                                                    // decision_timer is copied into fall_time, so
                                                    // clamping leaves the soldier's own timer unchanged
                                                    // for the height formula below.
                                                    if (fall_time < 75)
                                                    {
                                                        fall_time = 75;
                                                        if (soldiers[i].decision_timer > 25)
                                                        {
                                                            DrawModel(soldier_die2, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_die_image, 1);
                                                        }
                                                        else
                                                        {
                                                            // For example, decision_timer 10 puts the body at
                                                            // height 1 - (25 - 10) * 0.02 = 0.7.
                                                            DrawModel(soldier_die2, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1 - (25 - soldiers[i].decision_timer) * 0.02f, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_die_image, 1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // From 75 up, the first death model soldier_die1 is
                                                        // used. For example, decision_timer 90 gives a tilt
                                                        // of (100 - 90) * 0.05 = 0.5 rad.
                                                        DrawModel(soldier_die1, (Matrix.Identity * Matrix.CreateRotationZ((100 - fall_time) * 0.05f) * RotateToFace(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y), new Vector3(soldiers[i].target.X, 1, soldiers[i].target.Y), new Vector3(0, 1, 0)) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(soldiers[i].pos.X, 1, soldiers[i].pos.Y))), camera.view, camera.projection, soldier_die_image, 1);
                                                    }
                                                }



                                            }
                                        }

                                    }
                                }


                                // These are 2D states for the HUD: blending on and depth off so
                                // overlays draw over the world. The rasterizer state is set only
                                // here and is left as is for the 3D inventory models later.
                                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                                // With depth off, later sprites are never hidden by the 3D scene
                                // already in the depth buffer.
                                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                                // LinearClamp stops sprite edges from sampling texels on the
                                // opposite side of the texture.
                                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                                // This batch stays open through the radar, the banner or stats,
                                // and the inventory text. It is ended either in the menu branch or
                                // in the non-menu branch, so every path closes it exactly once.
                                spriteBatch.Begin();

                                // The radar is only drawn when the inventory menu is closed and
                                // radar is set.
                                if (!menu && radar)
                                {
                                    // The camera cell is worked out again with the same floor-by-2
                                    // rule used for the map scan.
                                    camera_x = (int)((camera.cameraPosition.X - (camera.cameraPosition.X % 2)) / 2);
                                    camera_z = (int)((camera.cameraPosition.Z - (camera.cameraPosition.Z % 2)) / 2);

                                    int x_count = 0;
                                    // x_count and z_count count screen columns and rows from the
                                    // window's top-left corner. They are separate from the map
                                    // cell numbers x and z used in the loops below.
                                    int z_count = 0;

                                    // The radar covers range/2 cells on each side of the player
                                    // and is slid inward at map edges so it keeps its width. For
                                    // example, with range 20 and camera_x 3, x1 = -7 is moved to 0
                                    // and x2 = 13 becomes 20.
                                    int x1 = camera_x - range / 2;
                                    int x2 = camera_x + range / 2;
                                    int z1 = camera_z - range / 2;
                                    int z2 = camera_z + range / 2;

                                    if (x1 < 0)
                                    {
                                        x2 += -x1;
                                        x1 = 0;
                                    }

                                    if (z1 < 0)
                                    {
                                        z2 += -z1;
                                        z1 = 0;
                                    }

                                    // The same slide is applied at the far edge, so x1 can go
                                    // negative again when the window is wider than the map. The
                                    // loop below skips those cells.
                                    if (x2 > max_x)
                                    {
                                        x1 -= x2 - max_x;
                                        // For example, with max_x 30, camera_x 28 and range 20, x1
                                        // is 18 and x2 is 38. x2 is over by 8, so x1 becomes 10
                                        // and x2 becomes 30.
                                        x2 = max_x;
                                    }

                                    if (z2 > max_z)
                                    {
                                        z1 -= z2 - max_z;
                                        z2 = max_z;
                                    }

                                    // The grid is sized to x2 by z2 so absolute cell numbers can
                                    // index it directly, even though only x1..x2 and z1..z2 are
                                    // used.
                                    int[,] zombie_grid = new int[x2, z2];

                                    int zombie_grid_x;
                                    int zombie_grid_z;

                                    // Zombie cells are marked -1 and soldier cells 1. The array's
                                    // default of 0 means neither, which lets the map colours show
                                    // through.
                                    for (int i = 0; i < zombie_length; i++)
                                    {
                                        if (zombies[i].on)
                                        {
                                            // Zombie cells use the same floor-by-2 rule as the
                                            // map, with pos.Y standing for Z.
                                            zombie_grid_x = (int)((zombies[i].pos.X - (zombies[i].pos.X % 2)) / 2);
                                            zombie_grid_z = (int)((zombies[i].pos.Y - (zombies[i].pos.Y % 2)) / 2);

                                            // The upper bounds are exclusive and match the grid's
                                            // size of x2 by z2. A cell equal to x2 or z2 is never
                                            // written.
                                            if (zombie_grid_x >= x1 && zombie_grid_x < x2 && zombie_grid_z >= z1 && zombie_grid_z < z2)
                                            {
                                                // A zombie in cell column 0 or row 0 is marked one
                                                // cell further in.
                                                if (zombie_grid_x == 0)
                                                {
                                                    // For example, a zombie in cell (0, 7) is stored at
                                                    // (1, 7), and one in cell (4, 0) is stored at (4,
                                                    // 1).
                                                    zombie_grid[zombie_grid_x + 1, zombie_grid_z] = -1;
                                                }
                                                else if (zombie_grid_z == 0)
                                                    {
                                                        zombie_grid[zombie_grid_x, zombie_grid_z + 1] = -1;
                                                    }
                                                    else
                                                    {
                                                        zombie_grid[zombie_grid_x, zombie_grid_z] = -1;
                                                    }
                                            }
                                        }
                                    }

                                    // Soldiers are marked after zombies, so a soldier sharing a
                                    // cell with a zombie shows blue instead of red.
                                    for (int i = 0; i < soldier_length; i++)
                                    {
                                        if (soldiers[i].on)
                                        {
                                            // Soldier cells use the same floor-by-2 rule as
                                            // zombies but are stored without the column-0 and
                                            // row-0 shift.
                                            zombie_grid_x = (int)((soldiers[i].pos.X - (soldiers[i].pos.X % 2)) / 2);
                                            zombie_grid_z = (int)((soldiers[i].pos.Y - (soldiers[i].pos.Y % 2)) / 2);

                                            if (zombie_grid_x >= x1 && zombie_grid_x < x2 && zombie_grid_z >= z1 && zombie_grid_z < z2)
                                            {
                                                zombie_grid[zombie_grid_x, zombie_grid_z] = 1;
                                            }
                                        }
                                    }

                                    // Rows run along z and columns along x. x_count is raised
                                    // before drawing, so the first column lands at x = 55, and
                                    // each cell is 5 pixels from the origin (50, 270).
                                    for (int z = z1; z < z2; z++)
                                    {
                                        for (int x = x1; x < x2; x++)
                                        {
                                            // The count goes up even for cells skipped by the
                                            // check below. Columns keep their screen spot when the
                                            // window runs past the map, and a skipped cell leaves
                                            // a blank 5-pixel gap.
                                            x_count++;
                                            // Both map and zombie_grid are only read inside this
                                            // check. x1 or z1 can be negative after the far-edge
                                            // slide.
                                            if (x >= 0 && x < max_x && z >= 0 && z < max_z)
                                            {
                                                // Colour priority: zombie red, soldier blue, tree on
                                                // layer 1, then ground value 1 green and ground
                                                // value 5 gray. Other cells are left blank.
                                                if (zombie_grid[x, z] == -1)
                                                {
                                                    // Color.Red * 0.5f scales all four channels. Under
                                                    // AlphaBlend's premultiplied alpha, the dot draws at
                                                    // half strength over the scene.
                                                    spriteBatch.Draw(pixel, new Vector2(x_count * 5 + 50, z_count * 5 + 270), Color.Red * 0.5f);
                                                }
                                                else if (zombie_grid[x, z] == 1)
                                                    {
                                                        spriteBatch.Draw(pixel, new Vector2(x_count * 5 + 50, z_count * 5 + 270), Color.Blue * 0.5f);
                                                    }
                                                    else if (map[x, 1, z] == 2)
                                                    {
                                                        // The tree test reads layer 1, the layer above the
                                                        // ground. The two ground colours below read layer 0.
                                                        spriteBatch.Draw(pixel, new Vector2(x_count * 5 + 50, z_count * 5 + 270), Color.YellowGreen * 0.5f);
                                                    }
                                                    else if (map[x, 0, z] == 1)
                                                    {
                                                        spriteBatch.Draw(pixel, new Vector2(x_count * 5 + 50, z_count * 5 + 270), Color.Green * 0.5f);
                                                    }
                                                    else if (map[x, 0, z] == 5)
                                                    {
                                                        spriteBatch.Draw(pixel, new Vector2(x_count * 5 + 50, z_count * 5 + 270), Color.Gray * 0.5f);
                                                    }

                                                // camera_x and camera_z were recomputed at the start
                                                // of the radar, so the arrow marks the cell the
                                                // camera is in this frame.
                                                if (camera_x == x && camera_z == z)
                                                {
                                                    // The player arrow is turned by -leftrightRot about
                                                    // its point (8, 8) and nudged 2 pixels into its
                                                    // cell.
                                                    spriteBatch.Draw(arrow, new Rectangle(x_count * 5 + 52, z_count * 5 + 272, arrow.Width, arrow.Height), new Rectangle(0, 0, arrow.Width, arrow.Height), Color.White, -camera.leftrightRot, new Vector2(8, 8), SpriteEffects.None, 1);
                                                }
                                                    
                                            }
                                        }
                                        // After each row, the column counter resets and the radar
                                        // moves down one 5-pixel line.
                                        x_count = 0;
                                        z_count++;
                                    }

                                }

                                // On level 1 the intro banner covers the HUD and counts
                                // level_timer down once per drawn frame, so its length depends on
                                // frame rate.
                                if (level == 1 && level_timer > 0)
                                {
                                    // level_timer only falls while this branch is drawn. At 60
                                    // drawn frames a second, for example, a value of 180 lasts
                                    // about 3 seconds.
                                    level_timer--;
                                    // The black back fills the whole 800 by 480 screen in the same
                                    // batch as the radar dots drawn just before it, so they are
                                    // hidden under it.
                                    spriteBatch.Draw(back_black, new Rectangle(0, 0, 800, 480), Color.White);
                                    spriteBatch.DrawString(title_font, "Loot Crates!", new Vector2(180, 100), Color.Orange);
                                    spriteBatch.DrawString(title_font, "Kill All Zombies!", new Vector2(90, 200), Color.Orange);
                                }
                                else
                                {
                                    // Life and energy are shown truncated to whole numbers.
                                    spriteBatch.DrawString(font, "Life: " + (int)life, new Vector2(50, 50), Color.Red);
                                    // For example, energy 99.7 shows as 99, and -0.5 shows as 0
                                    // because the int cast rounds toward zero.
                                    spriteBatch.DrawString(font, "Energy: " + (int)energy, new Vector2(50, 75), Color.Yellow);

                                    // Level and zombie counts are shown only after level 0.
                                    if (level > 0)
                                    {
                                        spriteBatch.DrawString(font, "Level: " + level, new Vector2(475, 50), Color.White);
                                        spriteBatch.DrawString(font, "Zombies: " + zombies_left, new Vector2(475, 75), Color.Green);
                                    }

                                    if(friends > 0)
                                    {
                                        // Friends sits one line below the zombie count at y 100.
                                        // Unlike the level and zombie lines, it also appears on
                                        // level 0 when friends is above 0.
                                        spriteBatch.DrawString(font, "Friends: " + friends, new Vector2(475, 100), Color.Blue);
                                    }
                                }

                                // The inventory is a 3 by 2 grid of 150-pixel tiles. Tint
                                // priority: selected green, then cursor blue, then equipped
                                // orange. A count is printed only when it is above 0.
                                if (menu)
                                {
                                    // i is the column and j the row. Tile (i, j) covers x 50 +
                                    // 150i to 200 + 150i and y 50 + 150j to 200 + 150j, so the
                                    // grid spans x 50 to 500 and y 50 to 350.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        for (int j = 0; j < 2; j++)
                                        {
                                            // select_tile is tested first. When it shares a tile
                                            // with on_tile or equip_tile, that tile shows green.
                                            if (select_tile.X == i && select_tile.Y == j)
                                            {
                                                spriteBatch.Draw(tiles[0], new Rectangle(i * 150 + 50, j * 150 + 50, 150, 150), Color.Green);
                                            }
                                            else
                                                if (on_tile.X == i && on_tile.Y == j)
                                                {
                                                    spriteBatch.Draw(tiles[0], new Rectangle(i * 150 + 50, j * 150 + 50, 150, 150), Color.Blue);
                                                }
                                                else
                                                    if (equip_tile.X == i && equip_tile.Y == j)
                                                    {
                                                        spriteBatch.Draw(tiles[0], new Rectangle(i * 150 + 50, j * 150 + 50, 150, 150), Color.Orange);
                                                    }
                                                    else
                                                    {
                                                        spriteBatch.Draw(tiles[0], new Rectangle(i * 150 + 50, j * 150 + 50, 150, 150), Color.White);
                                                    }
                                            if (items_count[i, j] > 0)
                                            {
                                                // The count is printed at (150 + 150i, 150 + 150j),
                                                // which is 50 pixels in from the tile's lower-right
                                                // corner.
                                                spriteBatch.DrawString(font, "" + items_count[i, j], new Vector2(i * 150 + 150, j * 150 + 150), Color.YellowGreen);
                                            }
                                        }
                                    }

                                    // Six action rows to the right of the grid. The cursor is on
                                    // this column when on_tile.X is 3, and on_tile.Y then picks
                                    // the row.
                                    for (int i = 0; i < 6; i++)
                                    {
                                        // The action column covers x 550 to 750, right of the item
                                        // grid. The tiles are 60 pixels tall but spaced 50 apart,
                                        // so neighbouring rows overlap by 10 pixels.
                                        if (on_tile.X == 3 && on_tile.Y == i)
                                        {
                                            spriteBatch.Draw(tiles[1], new Rectangle(550, i * 50 + 50, 200, 60), Color.Blue);
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(tiles[1], new Rectangle(550, i * 50 + 50, 200, 60), Color.White);
                                        }

                                        // Row 0 keeps this default label, and rows 1 to 5 each
                                        // replace it through their own if below.
                                        string item_title = "Equip/Use";

                                        if (i == 1)
                                        {
                                            item_title = "Destroy";
                                        }
                                        if (i == 2)
                                        {
                                            item_title = "Back";
                                        }
                                        if (i == 3)
                                        {
                                            item_title = "Help/Pause";
                                        }
                                        if (i == 4)
                                        {
                                            item_title = "More Games";
                                        }
                                        if (i == 5)
                                        {
                                            item_title = "Quit";
                                        }

                                        // Labels start at x 560, 10 pixels inside the tile's left
                                        // edge, at the tile's top y.
                                        spriteBatch.DrawString(font, item_title, new Vector2(560, i * 50 + 50), Color.White);
                                    }

                                    // A description is shown only while the cursor is inside the
                                    // item grid. An empty name marks an empty slot.
                                    if (on_tile.X < 3)
                                    {
                                        // on_tile is cast to int to index the arrays, so a
                                        // fractional value is truncated. While on_tile.X is below
                                        // 3, on_tile.Y has to be 0 or 1 or the lookup falls
                                        // outside the 3 by 2 arrays.
                                        if (items[(int)on_tile.X, (int)on_tile.Y] != "")
                                        {
                                            // The black strip at y 360 to 420 sits behind the
                                            // blurb at y 375. The name line at y 350 starts 10
                                            // pixels above the strip.
                                            spriteBatch.Draw(back_black, new Rectangle(75, 360, 650, 60), Color.White);
                                            spriteBatch.DrawString(font, "Item Name: " + items[(int)on_tile.X, (int)on_tile.Y], new Vector2(75, 350), Color.White);

                                            // A name with no matching case below leaves the blurb
                                            // empty, so only the name line shows.
                                            string this_blurb = "";

                                            // An item with a count of 0 is treated as a weapon
                                            // with durability: negative means broken, 0..49 gives
                                            // a warning, and otherwise the name's blurb is shown.
                                            if (items_count[(int)on_tile.X, (int)on_tile.Y] == 0 && durability[(int)on_tile.X, (int)on_tile.Y] < 0)
                                            {
                                                // The tests run in order: broken, then warning, then
                                                // the name lookup. A broken or warned weapon shows
                                                // only its warning, not its usual blurb.
                                                this_blurb = "BROKEN! DEALING HALF DAMAGE!";
                                            }
                                            else
                                                if (items_count[(int)on_tile.X, (int)on_tile.Y] == 0 && durability[(int)on_tile.X, (int)on_tile.Y] >= 0 && durability[(int)on_tile.X, (int)on_tile.Y] < 50)
                                                {
                                                    this_blurb = "WARNING: Weapon will soon break!";
                                                }
                                                else
                                                {
                                                    // The name tests are separate ifs. Since a slot
                                                    // holds one name, at most one of them sets the
                                                    // blurb.
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Sexy Sword")
                                                    {
                                                        this_blurb = "Rare melee weapon. Hits many foes.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Sexy Crossbow")
                                                    {
                                                        this_blurb = "Rare ranged weapon. Requires Quiver.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Twin Daggers")
                                                    {
                                                        this_blurb = "Strong melee weapon. Attacks silently.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Mace")
                                                    {
                                                        this_blurb = "Strong melee weapon.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Javelin")
                                                    {
                                                        this_blurb = "Decent ranged weapon.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Lance")
                                                    {
                                                        this_blurb = "Strong melee weapon. Hits many foes.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Axe")
                                                    {
                                                        this_blurb = "Decent melee weapon.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Sword")
                                                    {
                                                        this_blurb = "Strong melee weapon. Attacks twice.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Crossbow")
                                                    {
                                                        this_blurb = "Strong ranged weapon. Requires Quiver.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Quiver")
                                                    {
                                                        this_blurb = "Contains ammo for Crossbows.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Rock")
                                                    {
                                                        this_blurb = "Weak ranged weapon. Great at distracting.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Shuriken")
                                                    {
                                                        this_blurb = "Decent ranged weapon. Attacks silently.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Food")
                                                    {
                                                        this_blurb = "Restores 25% Energy.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Bandage")
                                                    {
                                                        this_blurb = "Restores 25% Life.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Dagger")
                                                    {
                                                        this_blurb = "Decent melee weapon. Attacks silently.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Boots")
                                                    {
                                                        this_blurb = "Passive: Energy depletes 50% slower.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Gem")
                                                    {
                                                        this_blurb = "Passive: Visibility increased by 50%.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Ring")
                                                    {
                                                        this_blurb = "Passive: Search instantly/silently.";
                                                    }
                                                    if (items[(int)on_tile.X, (int)on_tile.Y] == "Helmet")
                                                    {
                                                        this_blurb = "Passive: Prevents 50% incoming damage.";
                                                    }
                                                }

                                            spriteBatch.DrawString(font, this_blurb, new Vector2(75, 375), Color.White);

                                        }
                                    }

                                    // The sprite batch is ended here, before the inventory models,
                                    // so they are drawn with the 3D states restored below.
                                    spriteBatch.End();

                                    // These three states match the ones set before the skybox, so
                                    // the icon models render opaque, depth-tested and with wrapped
                                    // textures, as the world models did.
                                    GraphicsDevice.BlendState = BlendState.Opaque;
                                    GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                                    GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                                    // The icon camera looks down on the grid from (0, 2.75, 1)
                                    // with a 2:1 aspect and far plane 20. Column i moves a model 1
                                    // unit in X from about -1.9.
                                    Matrix icon_projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 2f, 1.0f, 20.0f);
                                    // The icon camera is fixed and does not depend on the player
                                    // camera, so icons stay in the same screen spot however the
                                    // view turns.
                                    Matrix icon_view = Matrix.CreateLookAt(new Vector3(0f, 2.75f, 1f), Vector3.Zero, Vector3.Up);

                                    // Icons use the same i and j as the tiles. X moves 1 unit per
                                    // column and Z moves with the row, and each item adds its own
                                    // hand-set offset and turns.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        for (int j = 0; j < 2; j++)
                                        {
                                            if (items[i, j] == "Sexy Sword")
                                            {
                                                // For example, at i = 1 and j = 0 the sword icon
                                                // sits at (-0.9, 0, -0.6).
                                                DrawModel(sexy_sword, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.3f) * Matrix.CreateTranslation(new Vector3(-1.9f + i, 0, j - 0.6f))), icon_view, icon_projection, sexy_sword_image, 1);
                                            }
                                            else
                                                if (items[i, j] == "Sexy Crossbow")
                                                {
                                                    // The sexy crossbow starts at X -1.5, which is 0.4
                                                    // further right than the sword. It also adds a -0.37
                                                    // rad turn about Z after its X turn.
                                                    DrawModel(sexy_bow, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.45f) * Matrix.CreateRotationZ(-0.37f) * Matrix.CreateTranslation(new Vector3(-1.5f + i, 0, j - 0.6f))), icon_view, icon_projection, sexy_bow_image, 1);
                                                }
                                                else
                                                    if (items[i, j] == "Mace")
                                                    {
                                                        // The mace shares the -2.45 rad X turn with the
                                                        // javelin and dagger. Only its start X of -1.9 and
                                                        // its model differ from those two.
                                                        DrawModel(mace, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.45f) * Matrix.CreateTranslation(new Vector3(-1.9f + i, 0, j - 0.5f))), icon_view, icon_projection, mace_image, 1);
                                                    }
                                                    else
                                                        if (items[i, j] == "Javelin")
                                                        {
                                                            DrawModel(javelin, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, javelin_image, 1);
                                                        }
                                                        else
                                                            if (items[i, j] == "Lance")
                                                            {
                                                                // The lance is the only icon turned a half turn
                                                                // about Z after its quarter turn about Y and -1.2
                                                                // rad about X.
                                                                DrawModel(lance, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.2f) * Matrix.CreateRotationZ(-3.14f) * Matrix.CreateTranslation(new Vector3(-1.9f + i, 0, j - 0.5f))), icon_view, icon_projection, lance_image, 1);
                                                            }
                                                            else
                                                                if (items[i, j] == "Axe")
                                                                {
                                                                    // The axe is the only icon placed at Z = j with no
                                                                    // extra shift, so it sits further toward +Z than the
                                                                    // others in its row.
                                                                    DrawModel(axe, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j))), icon_view, icon_projection, axe_image, 1);
                                                                }
                                                                else
                                                                    if (items[i, j] == "Sword")
                                                                    {
                                                                        // The back row (j = 1) gets its own angle and depth
                                                                        // offset for the sword, crossbow and quiver.
                                                                        if (j == 0)
                                                                        {
                                                                            // In the front row, the sword is tilted -2.25 rad
                                                                            // and shifted by -0.25 in Z. The back row below uses
                                                                            // -2.55 rad and -0.5.
                                                                            DrawModel(sword, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.25f) * Matrix.CreateTranslation(new Vector3(-1.85f + i, 0, j - 0.25f))), icon_view, icon_projection, sword_image, 1);

                                                                        }
                                                                        else//back 2
                                                                        {
                                                                            DrawModel(sword, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.55f) * Matrix.CreateTranslation(new Vector3(-1.85f + i, 0, j - 0.5f))), icon_view, icon_projection, sword_image, 1);
                                                                        }
                                                                    }
                                                                    else
                                                                        if (items[i, j] == "Crossbow")
                                                                        {
                                                                            if (j == 0)
                                                                            {
                                                                                // The crossbow turns about Z, then X, then Y, unlike
                                                                                // most icons, which start with Y. The back row is
                                                                                // moved 0.25 further toward -Z.
                                                                                DrawModel(crossbow, (Matrix.Identity * Matrix.CreateRotationZ(-1.28f) * Matrix.CreateRotationX(-1.5f) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, crossbow_image, 1);
                                                                            }
                                                                            else//back 2
                                                                            {
                                                                                DrawModel(crossbow, (Matrix.Identity * Matrix.CreateRotationZ(-1.28f) * Matrix.CreateRotationX(-1.5f) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.75f))), icon_view, icon_projection, crossbow_image, 1);
                                                                            }
                                                                        }
                                                                        else
                                                                            if (items[i, j] == "Quiver")
                                                                            {
                                                                                if (j == 0)
                                                                                {
                                                                                    // The quiver uses a quarter turn about Z and a half
                                                                                    // turn about X, with the same row offsets as the
                                                                                    // crossbow.
                                                                                    DrawModel(quiver, (Matrix.Identity * Matrix.CreateRotationZ(-1.57f) * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, quiver_image, 1);
                                                                                }
                                                                                else//back 2
                                                                                {
                                                                                    DrawModel(quiver, (Matrix.Identity * Matrix.CreateRotationZ(-1.57f) * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.75f))), icon_view, icon_projection, quiver_image, 1);
                                                                                }
                                                                            }
                                                                            else
                                                                                if (items[i, j] == "Rock")
                                                                                {
                                                                                    // Rock, Shuriken, Food and Bandage share one
                                                                                    // placement of X -1.8 and Z j - 0.8 with the same
                                                                                    // two turns. Only the model and texture differ.
                                                                                    DrawModel(rock, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.8f + i, 0, j - 0.8f))), icon_view, icon_projection, rock_image, 1);
                                                                                }
                                                                                else
                                                                                    if (items[i, j] == "Shuriken")
                                                                                    {
                                                                                        DrawModel(shuriken, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.8f + i, 0, j - 0.8f))), icon_view, icon_projection, shuriken_image, 1);
                                                                                    }
                                                                                    else
                                                                                        if (items[i, j] == "Food")
                                                                                        {
                                                                                            DrawModel(food, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.8f + i, 0, j - 0.8f))), icon_view, icon_projection, food_image, 1);
                                                                                        }
                                                                                        else
                                                                                            if (items[i, j] == "Bandage")
                                                                                            {
                                                                                                DrawModel(bandage, (Matrix.Identity  * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.8f + i, 0, j - 0.8f))), icon_view, icon_projection, bandage_image, 1);
                                                                                            }
                                                                                            else
                                                                                                if (items[i, j] == "Dagger")
                                                                                                {
                                                                                                    DrawModel(dagger, (Matrix.Identity * Matrix.CreateRotationY(1.57f) * Matrix.CreateRotationX(-2.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, dagger_image, 1);
                                                                                                }
                                                                                                else
                                                                                                    if (items[i, j] == "Twin Daggers")
                                                                                                    {
                                                                                                        // Twin Daggers reuses the crossbow's Z, X, Y turn
                                                                                                        // order and angles instead of the single dagger's.
                                                                                                        DrawModel(dagger2, (Matrix.Identity * Matrix.CreateRotationZ(-1.28f) * Matrix.CreateRotationX(-1.5f) * Matrix.CreateRotationY(1.57f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, dagger2_image, 1);
                                                                                                    }
                                                                                                    else
                                                                                                        if (items[i, j] == "Boots")
                                                                                                        {
                                                                                                            // Boots, Gem, Ring and Helmet all use -1.67 rad
                                                                                                            // about Y and -1.45 rad about X. They differ only in
                                                                                                            // model, texture and Z offset.
                                                                                                            DrawModel(boots, (Matrix.Identity  * Matrix.CreateRotationY(-1.67f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.55f))), icon_view, icon_projection, boots_image, 1);
                                                                                                        }
                                                                                                        else
                                                                                                            if (items[i, j] == "Gem")
                                                                                                            {
                                                                                                                DrawModel(gem, (Matrix.Identity  * Matrix.CreateRotationY(-1.67f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.75f))), icon_view, icon_projection, gem_image, 1);
                                                                                                            }
                                                                                                            else
                                                                                                                if (items[i, j] == "Ring")
                                                                                                                {
                                                                                                                    DrawModel(ring, (Matrix.Identity  * Matrix.CreateRotationY(-1.67f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.75f))), icon_view, icon_projection, ring_image, 1);
                                                                                                                }
                                                                                                                else
                                                                                                                    if (items[i, j] == "Helmet")
                                                                                                                    {
                                                                                                                        // Helmet draws the armor model with armor_image. A
                                                                                                                        // name that matches none of these cases, including
                                                                                                                        // an empty slot, draws no icon.
                                                                                                                        DrawModel(armor, (Matrix.Identity  * Matrix.CreateRotationY(-1.67f) * Matrix.CreateRotationX(-1.45f) * Matrix.CreateTranslation(new Vector3(-1.75f + i, 0, j - 0.5f))), icon_view, icon_projection, armor_image, 1);
                                                                                                                    }
                                                                        }
                                    }

                                    // The damage tint needs its own batch because the inventory
                                    // batch was already ended.
                                    if (taking_damage)
                                    {
                                        // Begin applies its own default sprite states, so the tint
                                        // blends over the icons even though the device was left in
                                        // 3D states.
                                        spriteBatch.Begin();
                                        // White * 0.33f draws the red texture at about one third
                                        // strength over the whole 800 by 480 screen.
                                        spriteBatch.Draw(red, new Rectangle(0, 0, 800, 480), Color.White * 0.33f);
                                        spriteBatch.End();
                                    }
                                }
                                else
                                {
                                    // With the menu closed, the HUD badge for the equipped slot
                                    // shows red when broken and yellow when durability is 0..49.
                                    if (durability[(int)equip_tile.X, (int)equip_tile.Y] < 0)
                                    {
                                        // durability is indexed by equip_tile cast to int, so
                                        // equip_tile has to name a slot inside the 3 by 2 grid
                                        // whenever the menu is closed.
                                        spriteBatch.Draw(broken, new Rectangle(100, 200, 100, 150), Color.Red * 0.75f);
                                    }
                                    else
                                        if (durability[(int)equip_tile.X, (int)equip_tile.Y] >= 0 && durability[(int)equip_tile.X, (int)equip_tile.Y] < 50)
                                        {
                                            // The same broken texture is used for both badges, and
                                            // only the tint changes. Red at 0.75 marks broken and
                                            // yellow at 0.75 marks low durability.
                                            spriteBatch.Draw(broken, new Rectangle(100, 200, 100, 150), Color.Yellow * 0.75f);
                                        }

                                    if (taking_damage)
                                    {
                                        spriteBatch.Draw(red, new Rectangle(0, 0, 800, 480), Color.White * 0.33f);
                                    }

                                    // This End closes the batch opened before the radar on frames
                                    // where the menu is closed.
                                    spriteBatch.End();
                                }

                                // The level counts as complete on levels above 0 once zombies_left
                                // is 0, or on level 0 once the camera passes Z 28. This message is
                                // checked first and hides the death message.
                                if ((zombies_left == 0 && level > 0) || (level == 0 && (camera.cameraPosition.Z > 28)))
                                {
                                    // This check runs after both menu branches and opens a fresh
                                    // batch, so the message draws over the HUD or the inventory.
                                    spriteBatch.Begin();
                                    // The level number is joined into the text, so completing
                                    // level 0 reads Level 0 Complete.
                                    spriteBatch.DrawString(title_font, "Level " + level + " Complete", new Vector2(100, 150), Color.White);
                                    spriteBatch.DrawString(title_font, "Press Start.", new Vector2(150, 250), Color.White);
                                    spriteBatch.End();
                                }
                                else
                                {
                                    // The death text shows only when dead_timer is exactly 50.
                                    if (dead_timer == 50)
                                    {
                                        spriteBatch.Begin();
                                        // The death screen uses the same "Press Start." line at
                                        // the same spot as the completion message, with its own
                                        // text above it.
                                        spriteBatch.DrawString(title_font, "You Died...", new Vector2(150, 150), Color.White);
                                        spriteBatch.DrawString(title_font, "Press Start.", new Vector2(150, 250), Color.White);
                                        spriteBatch.End();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Left last so any registered drawable components draw after this frame's own drawing.
            base.Draw(gameTime);
        }
    }
}
