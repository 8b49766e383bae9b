/*
 * Runs the whole game one frame at a time as a chain of flag-driven stages: gamer sign-in,
 * storage-device selection and load, pad choice, content loading, the title menu, and then level
 * play. Shared fields such as ask_once, know_device, result, storage_state, loading, new_level,
 * title_menu, menu and prevent_actions carry the state from one frame to the next, so each stage
 * does a little work and leaves flags for later stages or later frames to read. Within play the
 * order is fixed: timers and energy, searching, swings or item use, the in-game menu and shoulder
 * cycling, zombie_ai, bullets, stored loot, and then soldiers. Button edges are found by comparing
 * camera.current with camera.previous, and base.Update closes every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
namespace zombie_ops
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Runs once per frame. The order matters: sign-in and storage handling come first, then
        /// the overlay screens, then player pick, loading, the title menu, and finally gameplay.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // While the Guide is open and nobody is signed in, this flags a sign-in prompt for the
            // next frame the Guide is closed. This is what happens when the player cancels the
            // sign-in dialog.
            if (Guide.IsVisible)
            {
                // gamer holds the profile last read from SignedInGamers. It is refreshed only
                // inside the ask_once block below, so a null here means no profile was found at
                // the last refresh, not that nobody is signed in right now.
                if (gamer == null)
                {
                    // Setting the flag opens nothing by itself. The ask_once block further down
                    // runs in this same frame, refreshes gamer from the chosen pad, and prompts
                    // only if the Guide has closed by the time it tests again.
                    ask_once = true;
                }
            }
            // ask_once keeps the sign-in check to one frame. It is cleared at the end of this
            // block, so ShowSignIn is never called again while the flag stays false.
            if (ask_once)
            {
                // SignedInGamers is indexed by the pad chosen on the start screen. It is null when
                // no profile is signed in on that pad.
                gamer = Gamer.SignedInGamers[myIndex];
                // The Guide is tested again here rather than relying on the earlier test. If it is
                // still open in this frame, no prompt is shown and the flag is simply cleared
                // below.
                if (gamer == null && !Guide.IsVisible)
                {
                    // ShowSignIn must not be called while the Guide is visible, so the check above
                    // guards it. Clearing know_device makes the storage selector ask again after a
                    // new sign-in.
                    Guide.ShowSignIn(1, true);
                    // With gamer still null after this call, the storage block's gamer != null
                    // test keeps the selector closed. It can open again only after a later refresh
                    // in this block finds a profile on myIndex.
                    know_device = false;
                }
                // The flag is cleared on every path, whether or not a prompt opened. Only the
                // Guide test above, a new pad choice and the lost-device reset in the save block
                // set it again.
                ask_once = false;
            }
            // Storage is only asked for after content has loaded (loading reaches 2), a pad has
            // been chosen, and a signed-in, non-guest profile is present. Guests get no selector
            // and so never save or load.
            if (loading >= 2)
            {
                // player_chosen is set by the pad-polling block further down. Until then myIndex
                // holds no chosen pad, and no selector request is made for it.
                if (player_chosen)
                {
                    // A profile signed in through the Guide is seen here only after the ask_once
                    // block has copied it into gamer. A sign-in on its own therefore does not open
                    // the selector until that refresh has run.
                    if (gamer != null)
                    {
                        // IsGuest is read from the cached gamer, so a guest profile stays blocked
                        // from the selector until a refresh puts a different profile into gamer.
                        if (!gamer.IsGuest)
                        {
                            // know_device false means no selector request is outstanding. It
                            // starts the flow on the first frame that meets every condition above,
                            // and again after a sign-in prompt or a lost save device has cleared
                            // it.
                            if (know_device == false && !Guide.IsVisible)
                            {
                                // This repeats the Guide check made by the enclosing condition, so
                                // within this block it is always true.
                                if (!Guide.IsVisible)
                                {
                                    // GameLoadRequested is set before the request goes out. When
                                    // IsCompleted turns true, the completion block then takes the
                                    // load path and calls EndShowSelector for this result.
                                    GameLoadRequested = true;
                                    // BeginShowSelector returns at once. The IAsyncResult in
                                    // result is polled below on later frames until IsCompleted is
                                    // set.
                                    result = StorageDevice.BeginShowSelector(myIndex, null, null);
                                }
                                // know_device is set as soon as the request goes out, not when a
                                // device comes back. It stops the selector from being reopened
                                // every frame while the request is pending.
                                know_device = true;
                                // These assignments run once per request, so the selector opens
                                // exactly once for each time know_device is cleared, however many
                                // frames the player spends inside the selector.
                                GameLoadRequested = true;
                                // storage_state = 0 stands for storage work in progress. The title
                                // menu ignores input until storage_state is no longer 0, so the
                                // player cannot start before the load finishes.
                                storage_state = 0;
                            }
                        }
                    }
                }

            }
            // Completion is handled only while know_device is set. If the device is lost, all four
            // storage fields are cleared so the whole selector flow can run again.
            if (result != null && know_device)
            {
                // A save reuses the device remembered from the last load, not a new selector
                // result. If that device has been removed, the state is reset and the player is
                // asked to sign in and pick a device again.
                if (GameSaveRequested == true && result.IsCompleted)
                {
                    // For a save, result only has to be non-null and completed to let the block
                    // run. After the first load, result stays completed, so a save request is
                    // handled on the frame after it is raised, because the gameplay code that
                    // raises it runs after this block.
                    if (Remember_Device != null && Remember_Device.IsConnected)
                    {
                        // DoSaveGame is given the remembered device directly. GameSaveRequested is
                        // cleared right after this branch, so each request leads to at most one
                        // save call.
                        DoSaveGame(Remember_Device);
                    }
                    else
                    {
                        // The state is wound back to before any device was chosen: ask_once
                        // re-runs the sign-in check, and the loading block reopens the selector.
                        know_device = false;
                        Remember_Device = null;
                        // With result dropped, this completion block cannot run again until a new
                        // BeginShowSelector stores a fresh handle.
                        result = null;
                        // ask_once re-reads the signed-in profile on the next frame. If a profile
                        // is still there, the loading block on that frame sees know_device false
                        // and opens the selector again.
                        ask_once = true;
                    }
                    // The flag is cleared on both branches, so a save that could not run is not
                    // retried on later frames. Only a new request from the level-complete branch
                    // leads to another save.
                    GameSaveRequested = false;
                    // storage_state = 2 releases the title menu, whether or not the save ran.
                    storage_state = 2;
                }
                // GameLoadRequested stays set after EndShowSelector, until this block clears it.
                // EndShowSelector must be called only once for each BeginShowSelector.
                if (GameLoadRequested == true && result.IsCompleted)
                {
                    // IsCompleted is already true here, so WaitOne returns at once. The handle is
                    // closed after EndShowSelector has read the result.
                    result.AsyncWaitHandle.WaitOne();
                    // EndShowSelector finishes the request, but result is not set back to null.
                    // The handle therefore stays completed, and later save requests pass the
                    // result.IsCompleted test above straight away.
                    StorageDevice device = StorageDevice.EndShowSelector(result);
                    result.AsyncWaitHandle.Close();

                    // EndShowSelector returns null when the player cancels the selector. In that
                    // case nothing is loaded, but the menu is still released.
                    if (device != null && device.IsConnected)
                    {
                        // This device is kept for later saves, so the player does not see the
                        // selector again each time a new level is reached.
                        Remember_Device = device;
                        // DoLoadGame returns before storage_state is set to 2 below. The title
                        // menu waits on storage_state, so it opens only after the load call has
                        // finished.
                        DoLoadGame(device);
                    }
                    // The load path ends on both outcomes. After a cancelled selector,
                    // Remember_Device stays null while know_device stays true, so a later save
                    // request takes the reset branch and asks for sign-in and a device again.
                    GameLoadRequested = false;
                    storage_state = 2;
                }
            }
            else if (storage_state == 1)
            {
                // When no selector result is being watched, a storage_state of 1 goes straight to
                // 2. This unlocks the title menu without any storage work.
                storage_state = 2;
            }

            // prevent_actions is a frame countdown, usually started at 20. It swallows input right
            // after screen changes, so the button press that opened a screen cannot also act
            // inside it.
            if (prevent_actions > 0)
            {
                // The countdown runs before any screen is handled. It therefore drains by one per
                // frame whether the overlay, the title menu, loading or gameplay is showing, and
                // from 20 it reaches 0 after 20 frames.
                prevent_actions--;
            }
            // The help and feedback overlays take all input. Gameplay and menu logic do not run
            // while either one is shown.
            if (help_screen == true || feedback_screen)
            {
                // The overlays read the pad into camera.current themselves, because the title and
                // gameplay branches that normally do this are skipped while an overlay is shown.
                camera.current = GamePad.GetState(camera.which);
                // While prevent_actions is above 0 no button is acted on, but the pad state is
                // still recorded below. A button held through the countdown is therefore not seen
                // as a new press once it ends.
                if (prevent_actions == 0)
                {
                    // All three checks are edge-triggered: the button must be down now and up on
                    // the previous frame. A held button therefore closes the overlay only once.
                    if (camera.current.Buttons.Start == ButtonState.Pressed && camera.previous.Buttons.Start == ButtonState.Released)
                    {
                        // Both flags are cleared together, so one press closes whichever overlay
                        // is up. camera.previous is saved below, so on the next frame the screen
                        // underneath sees the same button as held and does not act on it.
                        help_screen = false;
                        feedback_screen = false;
                    }
                    if (camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released)
                    {
                        help_screen = false;
                        feedback_screen = false;
                    }
                    // Start, A and B all give the same result. Pressing several of them in one
                    // frame only repeats the same two assignments.
                    if (camera.current.Buttons.B == ButtonState.Pressed && camera.previous.Buttons.B == ButtonState.Released)
                    {
                        help_screen = false;
                        feedback_screen = false;
                    }
                }
                // previous is updated even while prevent_actions is counting down. Without this,
                // the first frame after the countdown would see a stale previous state.
                camera.previous = camera.current;

            }
            else
            {
                // Until a player is chosen, all four pads are polled. The first pad with A held
                // becomes myIndex. The !player_chosen checks make sure only the lowest-numbered pad
                // wins when several are pressed in the same frame.
                if (!player_chosen)
                {
                    // The test is level-triggered and calls GamePad.GetState afresh for each pad.
                    // A pad that is already holding A when this screen first appears is therefore
                    // taken at once.
                    if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed && !player_chosen)
                    {
                        myIndex = PlayerIndex.One;
                        // Once player_chosen is true, the later pad tests in this block fail their
                        // !player_chosen part. For example, if pads Two and Four both hold A,
                        // myIndex becomes Two.
                        player_chosen = true;
                    }
                    if (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed && !player_chosen)
                    {
                        myIndex = PlayerIndex.Two;
                        player_chosen = true;
                    }

                    if (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed && !player_chosen)
                    {
                        myIndex = PlayerIndex.Three;
                        player_chosen = true;
                    }
                    if (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed && !player_chosen)
                    {
                        myIndex = PlayerIndex.Four;
                        player_chosen = true;
                    }
                    // Choosing a pad starts the sign-in check for that pad on the next frame.
                    if (player_chosen)
                    {
                        ask_once = true;
                    }

                }
                else
                {
                    // loading 0 and 1 are setup states. At 1, content is loaded and loading moves
                    // to 2. In both states the camera is rebuilt every frame.
                    if (loading < 2)
                    {
                        // load_all runs only when loading is exactly 1, so it never runs twice.
                        // Draw sets loading to 1.
                        if (loading == 1)
                        {
                            // load_all runs inside Update, so this frame lasts as long as the load
                            // does. The storage block has already run earlier in this frame, so
                            // the first selector request can come only on the next frame.
                            load_all();
                            // Moving to 2 straight after load_all keeps it from running a second
                            // time. The camera below is still rebuilt on this frame, because the
                            // enclosing branch was entered while loading was 1.
                            loading = 2;
                        }
                        // The camera is bound to myIndex, so camera.which is the chosen pad from
                        // here on.
                        camera = new Camera(this, start, target, Vector3.Up, myIndex);
                        // This is a 45° field of view with an aspect ratio of 1.6666666 (5:3). The
                        // far plane at range * 2 matches the distance at which bullets and
                        // soldiers are dropped further down.
                        camera.projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                        1.6666666f, 0.1f, range * 2);
                        // The camera is rebuilt every frame while loading is below 2, so these
                        // settings are applied again each frame. The camera built on the frame
                        // that loading reaches 2 is the last one Update builds, and it serves the
                        // title menu and play.
                        camera.set_Viewport(0);
                        // With active true, the gameplay branch stores camera.previous every
                        // frame. The death trigger sets it to false, which freezes previous for
                        // the whole death sequence.
                        camera.active = true;
                        // Pitch and yaw are set to zero on every setup frame, so the view starts
                        // level whatever the rotation fields held before.
                        camera.updownRot = 0;
                        camera.leftrightRot = 0;
                    }
                    else
                    {
                        // title_menu chooses between the title screen and level play. The two
                        // title entries that start a game clear it, and action 5 of the in-game
                        // menu sets it again.
                        if (title_menu)
                        {
                            // The title menu waits for storage_state to leave 0, so a storage load
                            // still in progress can set highest_level before "continue" uses it.
                            if (storage_state != 0)
                            {
                                // The pad is read only once storage has settled. During the wait,
                                // camera.current and camera.previous keep their old values, so no
                                // menu input can act.
                                camera.current = GamePad.GetState(camera.which);
                                // Menu input is ignored while prevent_actions counts down, but the
                                // pad state is still copied into camera.previous at the end of
                                // this block.
                                if (prevent_actions == 0)
                                {
                                    // on_tile is shared with the in-game inventory, which allows Y
                                    // up to 5. The value is clamped into the title menu's 0..4
                                    // range before it is used.
                                    if (on_tile.Y > 4)
                                    {
                                        // A value above 4 wraps to 0 instead of being clamped to
                                        // 4. For example, a Y of 5 left over from the in-game
                                        // action column makes the title menu open on entry 0.
                                        on_tile.Y = 0;
                                    }
                                    // Each direction moves one entry per fresh press and stops at
                                    // the ends instead of wrapping. Up on entry 0 stays on 0, and
                                    // Down on entry 4 stays on 4.
                                    if (camera.current.DPad.Up == ButtonState.Pressed && camera.previous.DPad.Up == ButtonState.Released)
                                    {
                                        on_tile.Y--;
                                        // Because of this clamp after the step, there is no way to
                                        // jump from the top entry to the bottom one.
                                        if (on_tile.Y < 0)
                                        {
                                            on_tile.Y = 0;
                                        }
                                    }
                                    // The stick counts as one step each time it crosses 0.24.
                                    // Holding it past the threshold does not repeat the step.
                                    if (camera.current.ThumbSticks.Left.Y > .24f && camera.previous.ThumbSticks.Left.Y <= .24f)
                                    {
                                        on_tile.Y--;
                                        if (on_tile.Y < 0)
                                        {
                                            on_tile.Y = 0;
                                        }
                                    }
                                    if (camera.current.DPad.Down == ButtonState.Pressed && camera.previous.DPad.Down == ButtonState.Released)
                                    {
                                        on_tile.Y++;
                                        if (on_tile.Y > 4)
                                        {
                                            on_tile.Y = 4;
                                        }
                                    }
                                    // A D-pad press and a stick crossing in the same frame both
                                    // apply, so the cursor can move two entries in one frame, for
                                    // example from 1 to 3.
                                    if (camera.current.ThumbSticks.Left.Y < -.24f && camera.previous.ThumbSticks.Left.Y >= -.24f)
                                    {
                                        on_tile.Y++;
                                        if (on_tile.Y > 4)
                                        {
                                            on_tile.Y = 4;
                                        }
                                    }

                                    // The || joins two complete &&-pairs, so a fresh press of
                                    // either A or Start confirms the choice.
                                    if (camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released ||
                                        camera.current.Buttons.Start == ButtonState.Pressed && camera.previous.Buttons.Start == ButtonState.Released)
                                    {
                                        // Entry 0 starts a new game from level 0. Every per-run
                                        // field is reset here, because the same fields persist
                                        // across title-menu visits.
                                        if (on_tile.Y == 0)
                                        {
                                            // new_level 0 sends the gameplay branch to its setup
                                            // path. Update itself never moves new_level from 0 to
                                            // 1, so the level starts, and level_reset runs, only
                                            // once that value has changed.
                                            new_level = 0;
                                            // prevent_actions 20 blocks the in-game menu's Start
                                            // toggle for 20 frames. The Start press that chose
                                            // this entry therefore cannot also open the menu on
                                            // the first frames of play.
                                            prevent_actions = 20;
                                            // Level 0 is the level whose completion is judged by
                                            // walking past Z 28 rather than by clearing zombies.
                                            level = 0;
                                            menu = false;
                                            // damage 1 matches the Axe's value in the weapon
                                            // damage table, since every run starts with the Axe
                                            // equipped.
                                            damage = 1;
                                            // With title_menu false, the next frame enters the
                                            // gameplay branch, which then waits for new_level to
                                            // reach 1.
                                            title_menu = false;
                                            has_boots = false;
                                            has_ring = false;
                                            has_gem = false;
                                            has_armor = false;
                                            // life and energy both start at 1000, the same cap
                                            // that food and bandages clamp to.
                                            life = 1000;
                                            energy = 1000;
                                            // With energy_timer at 0, the first gameplay frame
                                            // drops it to -1, or -0.5 with boots. One energy point
                                            // is lost at once, so 1000 becomes 999, and the timer
                                            // is reloaded from max_energy_timer.
                                            energy_timer = 0;

                                            // The inventory is 3×2 and is indexed [column, row].
                                            // An empty string marks an empty slot.
                                            for (int i = 0; i < 3; i++)
                                            {
                                                for (int j = 0; j < 2; j++)
                                                {
                                                    // All six slots are emptied first so nothing from
                                                    // the previous run survives. The three starting
                                                    // items are then written into slots (0,0), (1,0) and
                                                    // (0,1).
                                                    items_count[i, j] = 0;
                                                    items[i, j] = "";
                                                    durability[i, j] = 0;
                                                }
                                            }
                                            // items_count 0 marks a durable item such as a weapon,
                                            // which uses durability instead of a count. A positive
                                            // count marks a stack of consumables or ammo.
                                            items[0, 0] = "Axe";
                                            // Writing 0 again after the loop has already cleared
                                            // it marks the Axe as a durable item, next to its
                                            // durability.
                                            items_count[0, 0] = 0;
                                            // The starting Axe gets a fixed durability of 200.
                                            // This lies inside the 150 to 299 range that weapons
                                            // found by searching receive.
                                            durability[0, 0] = 200;
                                            items[1, 0] = "Food";
                                            // Food and bandages start as stacks of 2. The respawn
                                            // path gives 1 of each instead.
                                            items_count[1, 0] = 2;
                                            items[0, 1] = "Bandage";
                                            items_count[0, 1] = 2;
                                            // throwing false with an empty throwing_item means the
                                            // X button or right trigger starts a melee swing
                                            // rather than using a stack.
                                            throwing = false;
                                            throwing_item = "";
                                            // on_tile is the menu cursor. Starting it at (0,0)
                                            // puts it on the Axe slot when the menu first opens.
                                            on_tile = new Vector2(0, 0);
                                            // select_tile (-1, -1) means nothing is selected.
                                            // Later code tests for this sentinel before indexing
                                            // the arrays.
                                            select_tile = new Vector2(-1, -1);
                                            // equip_tile (0,0) records the Axe slot as the
                                            // equipped weapon. The drop action refuses to remove
                                            // the slot equal to equip_tile.
                                            equip_tile = new Vector2(0, 0);
                                            // This is the Axe's rest pose from the equip table, so
                                            // the first swing starts from the same place as a
                                            // swing after a later equip.
                                            hands = new Vector3(.25f, -1f, -1f);
                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                            hands_updownRot = 0f;
                                            hands_leftrightRot = 0f;
                                            // weapon chooses the swing case and the damage value,
                                            // and here it names the item at equip_tile, the Axe.
                                            weapon = "Axe";
                                        }
                                        // Entry 1 continues from highest_level. The reset is
                                        // otherwise the same as a new game, so only the level
                                        // number carries over.
                                        if (on_tile.Y == 1)
                                        {
                                            // Continue uses the same 20-frame block on the Start
                                            // toggle as a new game.
                                            prevent_actions = 20;
                                            new_level = 0;
                                            title_menu = false;
                                            // highest_level is raised by the level-complete branch
                                            // when a new level number is first reached. For
                                            // example, after level 3 is finished for the first
                                            // time it is 4, and Continue starts level 4 with the
                                            // starting kit.
                                            level = highest_level;
                                            damage = 1;
                                            menu = false;
                                            has_boots = false;
                                            has_ring = false;
                                            has_armor = false;
                                            has_gem = false;
                                            life = 1000;
                                            energy = 1000;
                                            energy_timer = 0;
                                            // The kit is written out here again rather than
                                            // shared. The new-game, continue and respawn blocks
                                            // therefore have to be changed together to keep them
                                            // the same.
                                            for (int i = 0; i < 3; i++)
                                            {
                                                for (int j = 0; j < 2; j++)
                                                {
                                                    items_count[i, j] = 0;
                                                    items[i, j] = "";
                                                    durability[i, j] = 0;
                                                }
                                            }
                                            items[0, 0] = "Axe";
                                            items_count[0, 0] = 0;
                                            durability[0, 0] = 200;
                                            items[1, 0] = "Food";
                                            items_count[1, 0] = 2;
                                            items[0, 1] = "Bandage";
                                            items_count[0, 1] = 2;

                                            throwing = false;
                                            throwing_item = "";
                                            on_tile = new Vector2(0, 0);
                                            select_tile = new Vector2(-1, -1);
                                            equip_tile = new Vector2(0, 0);
                                            hands = new Vector3(.25f, -1f, -1f);
                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                            hands_updownRot = 0f;
                                            hands_leftrightRot = 0f;
                                            weapon = "Axe";
                                        }
                                        // Entries 2 and 3 only raise overlay flags. The title menu
                                        // stays active underneath and comes back when the overlay
                                        // closes.
                                        if (on_tile.Y == 2)
                                        {
                                            // help_screen makes the next frame take the overlay
                                            // branch. title_menu stays true, so closing the
                                            // overlay comes back here with the cursor still on
                                            // entry 2.
                                            help_screen = true;
                                        }
                                        if (on_tile.Y == 3)
                                        {
                                            // The feedback overlay uses the same branch as help
                                            // and is closed by the same buttons.
                                            feedback_screen = true;
                                        }
                                        // Entry 4 ends the game.
                                        if (on_tile.Y == 4)
                                        {
                                            // Exit asks the game to close, but this method still
                                            // runs to its end for the current frame, base.Update
                                            // included.
                                            this.Exit();
                                        }
                                    }
                                }
                                // previous is updated only while storage_state is not 0, so input
                                // held during the storage wait is still seen as held when the menu
                                // opens.
                                camera.previous = camera.current;
                            }
                        }
                        else
                        {
                            // new_level works like loading: 0 and 1 are setup states and 2 is
                            // gameplay. level_reset runs once, at 1.
                            if (new_level < 2)
                            {
                                // While new_level is 0 nothing happens here, and the branch keeps
                                // waiting each frame until new_level has been moved to 1.
                                if (new_level == 1)
                                {

                                    // level_reset is called with level already set by the title
                                    // menu, the level-complete branch or the respawn path. The
                                    // same call therefore starts new levels and restarts the
                                    // current one.
                                    level_reset();
                                    // Setting 2 straight after level_reset limits it to one call
                                    // per level start. The gameplay branch runs from the next
                                    // frame on.
                                    new_level = 2;
                                    // one_time shows the help screen only the first time a level
                                    // starts in this session.
                                    if (one_time)
                                    {
                                        help_screen = true;
                                        // Update never sets one_time back to true, so later level
                                        // starts and respawns go straight into play without the
                                        // help overlay.
                                        one_time = false;
                                    }
                                }
                            }
                            else
                            {
                                // A level is complete when no zombies are left (zombies_left == 0)
                                // on levels above 0. Level 0 is complete when the player walks
                                // past Z = 28. The && binds tighter than ||, which gives exactly
                                // these two cases.
                                if (zombies_left == 0 && level > 0 || level == 0 && camera.cameraPosition.Z > 28)
                                {
                                    // menu is forced closed on every completion frame, so the
                                    // inventory cannot stay open over the result screen.
                                    menu = false;
                                    // dead_timer is reused here as a level-complete timer. The
                                    // voice line plays once, when the timer reaches 2, and only if
                                    // no other line is playing.
                                    if (dead_timer == 2 && talk_timer == 0)
                                    {
                                        // Trace with dead_timer at 0 when the level ends: frame 1
                                        // raises it to 1, frame 2 raises it to 2, and frame 3 sees
                                        // 2 and plays the line if talk_timer is 0. If talk_timer
                                        // is not 0 on that one frame, no line plays.
                                        Random_Speach(53, 56);
                                    }
                                    // Start is ignored for 50 frames after the level ends, so a
                                    // held button cannot skip the result at once.
                                    if (dead_timer < 50)
                                    {
                                        // dead_timer stops at 50. From then on the else branch
                                        // waits for Start.
                                        dead_timer++;
                                    }
                                    else
                                    {
                                        // Start is read as a level signal, not edge-triggered, so
                                        // holding it advances as soon as the 50 frames are up.
                                        // prevent_actions then blocks further input for 20 frames.
                                        if (GamePad.GetState(camera.which).Buttons.Start == ButtonState.Pressed)
                                        {
                                            // prevent_actions 20 stops the same Start press from
                                            // toggling the in-game menu during the next level's
                                            // first frames.
                                            prevent_actions = 20;
                                            // The level number rises by one for each Start press
                                            // that gets through here, and new_level 0 below makes
                                            // the setup path call level_reset for the new number.
                                            level++;
                                            new_level = 0;
                                            // A save is requested only for a new record and only if
                                            // a device was chosen. storage_state = 0 blocks the
                                            // title menu until the save block sets it back to 2.
                                            if (level > highest_level)
                                            {
                                                // For example, finishing level 3 while highest_level
                                                // is 3 sets both to 4 and asks for a save. Finishing
                                                // a lower level after a new game raises nothing and
                                                // saves nothing.
                                                highest_level = level;
                                                // In Update, know_device is set to true only when a
                                                // selector request goes out, which the guest check
                                                // in the storage block never allows. A guest
                                                // therefore raises no save request here.
                                                if (know_device)
                                                {
                                                    GameSaveRequested = true;
                                                    // storage_state 0 is set back to 2 by the save block
                                                    // on a later frame, whether or not the save ran.
                                                    storage_state = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A dead_timer above 0 outside the level-complete branch means
                                    // the player is dead. The normal gameplay branch is skipped.
                                    if (dead_timer > 0)
                                    {
                                        // Life and energy are clamped to 0 so the HUD never shows
                                        // negative values during the death animation.
                                        if (life <= 0)
                                        {
                                            // These clamps run on every death frame, so values
                                            // below zero left from the last live frame are shown
                                            // as 0.
                                            life = 0;
                                        }
                                        if (energy <= 0)
                                        {
                                            energy = 0;
                                        }
                                        // Death switches back to track 0 if track 1 was playing.
                                        if (new_music == 1)
                                        {
                                            // switch_music is cleared as well, because the track
                                            // is restarted here directly. A pending request would
                                            // otherwise restart track 0 again once play resumes.
                                            new_music = 0;
                                            switch_music = false;
                                            MediaPlayer.Stop();
                                            MediaPlayer.Play(songs[new_music]);
                                            // IsRepeating is set right after Play, so the
                                            // restarted track loops through the death screen and
                                            // beyond.
                                            MediaPlayer.IsRepeating = true;
                                        }

                                        // taking_damage stays true for the whole death sequence,
                                        // because only the live branch clears it.
                                        taking_damage = true;
                                        if (dead_timer < 50)
                                        {
                                            // dead_timer is capped at 50, so the respawn check
                                            // below, which needs exactly 50, stays reachable
                                            // however long the player waits.
                                            dead_timer++;
                                        }
                                        // check_movement runs before the slide below, so
                                        // can_move_forward is based on this frame's position.
                                        check_movement(camera);
                                        // These two nudges of 0.1 per frame pull the view pitch
                                        // toward the band -0.2..-0.1, so the camera tips down.
                                        if (camera.updownRot > -.1f)
                                        {
                                            // From a pitch of 0 this gives -0.1 in one frame.
                                            // After that neither test is true, and the pitch stays
                                            // there.
                                            camera.updownRot -= .1f;
                                        }
                                        if (camera.updownRot < -.2f)
                                        {
                                            camera.updownRot += .1f;
                                        }
                                        // For the first 20 death frames the camera sinks 0.05 per
                                        // frame, 1 unit in all, and slides forward where
                                        // check_movement allows it.
                                        if (dead_timer < 20)
                                        {
                                            // The sink edits cameraPosition.Y directly, so it is
                                            // not tested against the map. Only the forward slide
                                            // asks can_move_forward.
                                            camera.cameraPosition.Y -= .05f;
                                            if (camera.can_move_forward == true)
                                            {
                                                // The slide step is camera.sensibility along the
                                                // camera's Z. How it maps to a world direction is
                                                // decided inside AddToCameraPosition.
                                                camera.AddToCameraPosition(new Vector3(0, 0, -(camera.sensibility)));
                                            }
                                        }
                                        // camera.Update runs after the pitch and position edits
                                        // above, so it works with this frame's values.
                                        camera.Update(gameTime);
                                        // Respawn resets the run but keeps the level, because
                                        // new_level = 0 reloads the same level. The player gets
                                        // one food and one bandage here, against two at the start
                                        // of a run.
                                        if (dead_timer == 50)
                                        {
                                            // Start is level-triggered here too, so holding Start
                                            // through the death sequence respawns the player as
                                            // soon as dead_timer reaches 50.
                                            if (GamePad.GetState(camera.which).Buttons.Start == ButtonState.Pressed)
                                            {
                                                // damage 1 matches the Axe, which the respawn equips
                                                // again below.
                                                damage = 1;
                                                menu = false;
                                                has_boots = false;
                                                has_ring = false;
                                                has_armor = false;
                                                has_gem = false;
                                                life = 1000;
                                                energy = 1000;
                                                // energy_timer 0 again makes the first live frame
                                                // after respawn take one energy point, just as at
                                                // the start of a run.
                                                energy_timer = 0;

                                                // The starting items are written inside the i loop,
                                                // so they are written three times. The result is the
                                                // same as writing them once after the loop.
                                                for (int i = 0; i < 3; i++)
                                                {
                                                    for (int j = 0; j < 2; j++)
                                                    {
                                                        items_count[i, j] = 0;
                                                        items[i, j] = "";
                                                        durability[i, j] = 0;
                                                    }
                                                    items[0, 0] = "Axe";
                                                    items_count[0, 0] = 0;
                                                    durability[0, 0] = 200;
                                                    items[1, 0] = "Food";
                                                    items_count[1, 0] = 1;
                                                    items[0, 1] = "Bandage";
                                                    items_count[0, 1] = 1;
                                                }

                                                // Any held item is dropped along with the inventory,
                                                // so the respawned player starts in melee with the
                                                // Axe.
                                                throwing = false;
                                                throwing_item = "";
                                                on_tile = new Vector2(0, 0);
                                                select_tile = new Vector2(-1, -1);
                                                equip_tile = new Vector2(0, 0);
                                                hands = new Vector3(.25f, -1f, -1f);
                                                hands_reset = new Vector3(.25f, -1f, -1f);
                                                hands_updownRot = 0f;
                                                hands_leftrightRot = 0f;
                                                weapon = "Axe";

                                                // level is left unchanged, so new_level 0 makes
                                                // level_reset rebuild the same level once new_level
                                                // reaches 1.
                                                new_level = 0;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // have_bandage is recomputed every frame, before the
                                        // search code reads it for cells of type 10.
                                        have_bandage = false;
                                        // The scan looks only at names, so a bandage stack of any
                                        // size sets the flag. The type 10 search case reads it
                                        // later in this frame.
                                        for (int i = 0; i < 3; i++)
                                        {
                                            for (int j = 0; j < 2; j++)
                                            {
                                                if (items[i, j] == "Bandage")
                                                {
                                                    have_bandage = true;
                                                    // The inner break leaves the row loop, and the check
                                                    // right after it leaves the column loop, so the scan
                                                    // ends at the first bandage found.
                                                    break;
                                                }
                                            }
                                            if (have_bandage)
                                            {
                                                break;
                                            }
                                        }
                                        if (scream_timer > 0)
                                        {
                                            // scream_timer and soldier_hi are cooldowns that stop
                                            // at 0. soldier_hi is reloaded to 2000 by the soldier
                                            // greeting further down.
                                            scream_timer--;
                                        }
                                        if (soldier_hi > 0)
                                        {
                                            soldier_hi--;
                                        }
                                        // Life or energy falling to 0 starts the death sequence.
                                        // Setting dead_timer to 1 sends the next frame into the
                                        // death branch. Running out of energy also sets life to 0.
                                        if (life <= 0)
                                        {
                                            // The rest of this frame's gameplay still runs after
                                            // the death trigger. The death branch takes over only
                                            // on the next frame, because dead_timer is now above
                                            // 0.
                                            dead_timer = 1;
                                            // Turning the camera off also stops camera.previous
                                            // from being saved near the end of this branch,
                                            // starting with this frame.
                                            camera.active = false;
                                            Random_Sound(8, 10);
                                            life = 0;
                                        }
                                        if (energy <= 0)
                                        {
                                            // If life and energy both reach 0 in the same frame,
                                            // both blocks run and Random_Sound is called twice.
                                            dead_timer = 1;
                                            camera.active = false;
                                            Random_Sound(8, 10);
                                            // life is set to 0 on both triggers, so the death
                                            // screen never starts with life above 0 after energy
                                            // ran out.
                                            life = 0;
                                        }
                                        // Speed falls in 200-energy steps: above 800 gives 2.5,
                                        // 601–800 gives 2, 401–600 gives 1.5, 201–400 gives 1, and
                                        // 200 or less gives 0.5.
                                        if (energy > 800)
                                        {
                                            // Each tier has its own matching bounds, so exactly
                                            // one of these five assignments runs for any energy
                                            // value. For example, energy 650 gives 2.
                                            camera.movement_speed = 2.5f;
                                        }
                                        if (energy > 600 && energy <= 800)
                                        {
                                            camera.movement_speed = 2f;
                                        }
                                        if (energy > 400 && energy <= 600)
                                        {
                                            camera.movement_speed = 1.5f;
                                        }
                                        if (energy > 200 && energy <= 400)
                                        {
                                            camera.movement_speed = 1f;
                                        }
                                        if (energy <= 200)
                                        {
                                            camera.movement_speed = .5f;
                                        }
                                        // Sprinting (stick click or left trigger) doubles the
                                        // speed step chosen above. It drains energy_timer by an
                                        // extra 6 per frame, or 3 with boots, on top of the normal
                                        // drain further down.
                                        if (camera.current.Buttons.LeftStick == ButtonState.Pressed || camera.current.Triggers.Left > .24f)
                                        {

                                            // This sprint test reads camera.current before the pad
                                            // is read further down, so it uses the state read on
                                            // the previous frame.
                                            if (!has_boots)
                                            {
                                                energy_timer -= 6;
                                            }
                                            else
                                            {
                                                energy_timer -= 3;
                                            }
                                            // Doubling applies to whichever tier was chosen. For
                                            // example, energy 650 gives 2 and sprinting makes it
                                            // 4, while energy 150 gives 0.5 and sprinting makes it
                                            // 1.
                                            camera.movement_speed *= 2;
                                        }
                                        // switch_music is a one-frame request. It is cleared
                                        // first, so the track restarts only once.
                                        if (switch_music)
                                        {
                                            // Update never sets switch_music to true. This block
                                            // only starts the track that new_music indexes, from
                                            // its beginning and looping.
                                            switch_music = false;
                                            MediaPlayer.Stop();
                                            MediaPlayer.Play(songs[new_music]);
                                            MediaPlayer.IsRepeating = true;
                                        }
                                        if (kill_timer > 0)
                                        {
                                            // kill_timer counts down to 0 and stays there until a
                                            // kill reloads it.
                                            kill_timer--;
                                        }
                                        // kill_count counts a kill streak. It resets once
                                        // kill_timer has counted down with no new kill, because
                                        // each kill reloads the timer to max_kill_timer.
                                        if (kill_timer == 0)
                                        {
                                            // Example: kill_count drops back to 0 on the frame
                                            // kill_timer reaches 0, and the next kill after that
                                            // counts as 1 again.
                                            kill_count = 0;
                                        }
                                        if (talk_timer > 0)
                                        {
                                            // talk_timer is a cooldown for voice lines. The
                                            // level-complete line, for one, plays only when it is
                                            // 0.
                                            talk_timer--;
                                        }
                                        if (spotted_timer > 0)
                                        {
                                            // Update only lowers spotted_timer, stopping at 0.
                                            spotted_timer--;
                                        }
                                        if (reload > 0)
                                        {
                                            // reload counts down to 0. Using a held item needs
                                            // reload at 0 or below, and shoulder-button cycling
                                            // needs it at exactly 0.
                                            reload--;
                                        }
                                        // The pad is read here, so everything after this point
                                        // sees this frame's buttons, while the sprint test above
                                        // saw the previous frame's.
                                        camera.current = GamePad.GetState(camera.which);
                                        // World units are turned into map cells of size 2. For
                                        // example, X = 7.3 gives 7.3 - 1.3 = 6, and 6 / 2 = 3.
                                        // Subtracting the C# remainder, which keeps the sign,
                                        // makes the result truncate toward zero: X = -1 gives (-1
                                        // - (-1)) / 2 = 0.
                                        camera_x = (int)((camera.cameraPosition.X - (camera.cameraPosition.X % 2)) / 2);
                                        // camera_y uses the same truncating rule. These shared
                                        // fields are overwritten later this frame by the bullet
                                        // and soldier cell maths.
                                        camera_y = (int)((camera.cameraPosition.Y - (camera.cameraPosition.Y % 2)) / 2);
                                        // The same rule gives camera_z. For example, Z = 28.9
                                        // gives (28.9 - 0.9) / 2 = 14.
                                        camera_z = (int)((camera.cameraPosition.Z - (camera.cameraPosition.Z % 2)) / 2);
                                        // spawn_zombies receives only the player's X and Z cells.
                                        spawn_zombies(camera_x, camera_z);
                                        // Jump_Update runs before check_movement and
                                        // camera.Update, so those calls see this frame's jump
                                        // state.
                                        camera.Jump_Update();
                                        // show_search is cleared before check_movement. It ends up
                                        // true only if movement code finds a searchable spot in
                                        // front of the player this frame.
                                        show_search = false;
                                        check_movement(camera);
                                        camera.Update(gameTime);
                                        if (show_search)
                                        {
                                            // rotatey only ever grows in Update: by 0.01 per frame
                                            // while a spot is in view, and by a further 0.02 per
                                            // frame while Y is held on it.
                                            rotatey += .01f;
                                        }
                                        // The base drain is 1 per frame, or 0.5 with boots. With
                                        // sprinting, the total drain per frame is 7, or 3.5 with
                                        // boots.
                                        if (has_boots)
                                        {
                                            // The drain is subtracted on every live frame, whether
                                            // the player moves or not.
                                            energy_timer -= .5f;
                                        }
                                        else
                                        {
                                            energy_timer -= 1;
                                        }

                                        // One energy point is lost each time energy_timer runs
                                        // out, and the timer is then reloaded. At the step values
                                        // 800, 600, 400 and 200 a voice line plays, which lines up
                                        // with the speed drops above.
                                        if (energy_timer <= 0)
                                        {
                                            // A drop to 0 here is caught by the death test on the
                                            // next frame, because this frame's test has already
                                            // run.
                                            energy -= 1;
                                            // energy_timer is reloaded to max_energy_timer, not
                                            // increased by it. An overshoot such as -20 after a
                                            // swing is therefore thrown away rather than carried
                                            // into the next point.
                                            energy_timer = max_energy_timer;
                                            // Energy falls by exactly 1 per reload, so each
                                            // threshold is hit every time energy passes it on the
                                            // way down, even after food has raised it again.
                                            if (energy == 800 || energy == 600 || energy == 400 || energy == 200)
                                            {
                                                Random_Speach(35, 37);
                                            }
                                        }
                                        // Each noise source shrinks by 2 per frame. Once it
                                        // reaches zero or below, the slot is cleared to the origin
                                        // with range 0, so a range of 30 lasts 15 frames.
                                        for (int i = 0; i < stimuli.Length; i++)
                                        {
                                            // stimuli and stimuli_range are read together by
                                            // index. Each position is a Vector2 of X and world Z,
                                            // the same form add_stimuli is given.
                                            if (stimuli_range[i] > 0)
                                            {
                                                // A range of 12, as used by hits and searches, goes
                                                // 12, 10, 8, 6, 4, 2, 0, and the slot is cleared on
                                                // the frame after it reaches 0.
                                                stimuli_range[i] -= 2;
                                            }
                                            else
                                            {
                                                // A cleared slot has range 0 at the origin and is
                                                // written back to the same values on each later
                                                // frame until something fills it again.
                                                stimuli[i] = new Vector2(0, 0);
                                                stimuli_range[i] = 0;
                                            }
                                        }

                                        // Outside the menu, B is a shout that makes a noise with
                                        // range 30 at the player. Inside the menu, B only closes
                                        // the menu.
                                        if (camera.current.Buttons.B == ButtonState.Pressed && camera.previous.Buttons.B == ButtonState.Released)
                                        {
                                            // B is edge-triggered, so holding it makes only one
                                            // shout.
                                            if (!menu)
                                            {
                                                Random_Speach(71, 78);
                                                // The shout's noise is centred on the player's X and
                                                // world Z, and each shout also plays a line from
                                                // Random_Speach's range.
                                                add_stimuli(new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z), 30f);
                                            }
                                            else
                                            {
                                                // Inside the menu, B closes it without moving the
                                                // cursor or changing the selection.
                                                menu = false;
                                            }
                                        }
                                        // Back is ignored while the menu is open.
                                        if (!menu && camera.current.Buttons.Back == ButtonState.Pressed && camera.previous.Buttons.Back == ButtonState.Released)
                                        {
                                            // radar flips on each fresh Back press outside the
                                            // menu and keeps its value across levels, since
                                            // nothing in Update resets it.
                                            if (radar == true)
                                            {
                                                radar = false;
                                            }
                                            else
                                            {
                                                radar = true;
                                            }
                                        }
                                        // Searching needs Y held the whole time. Any frame without
                                        // Y sends search_time back to 0 in the else branch below.
                                        if (show_search && !menu && camera.current.Buttons.Y == ButtonState.Pressed)
                                        {
                                            // search_time grows by 0.25 per frame while Y is held
                                            // on a spot, so it passes max_search_time after about
                                            // 4 × max_search_time frames.
                                            search_time += .25f;
                                            // search_time rises in steps of 0.25, which are exact
                                            // in binary floats, so every 80 frames it lands
                                            // exactly on a multiple of 20 and makes a noise with
                                            // range 12.
                                            if (search_time % 20 == 0)
                                            {
                                                // The noise is placed at the searched spot, not at
                                                // the player, using search_spot.X and search_spot.Z.
                                                add_stimuli(new Vector2(search_spot.X, search_spot.Z), 12);
                                            }
                                            // Together with the in-view step above, rotatey grows
                                            // by 0.03 per frame while a search is in progress.
                                            rotatey += .02f;
                                            // search_spot is in world units. Dividing by 2 gives
                                            // the map cell. With the ring, a cell of type 6
                                            // completes at once.
                                            if (has_ring && map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 6)
                                            {
                                                // Pushing search_time past max_search_time makes the
                                                // completion test right below succeed in this same
                                                // frame.
                                                search_time = max_search_time + 1;
                                            }
                                            // Each handled cell type below sets search_time back
                                            // to 0 when it completes, so holding Y on the same
                                            // spot starts a new search from zero.
                                            if (search_time > max_search_time)
                                            {
                                                // Cell type 6 is lootable. If the spot has stored
                                                // loot left over from an earlier full inventory,
                                                // that loot is reused. Otherwise a new roll is made.
                                                if (map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 6)
                                                {
                                                    // loot_item_found and loot_item_number record the
                                                    // stored entry for this exact spot, if there is one.
                                                    bool loot_item_found = false;
                                                    int loot_item_number = 0;
                                                    // loot_items is searched in list order, and the
                                                    // first match is used.
                                                    for (int i = 0; i < loot_items.Count(); i++)
                                                    {
                                                        // Loot is matched by exact Vector3 equality on the
                                                        // search position, so a stored item is found again
                                                        // only if search_spot is produced the same way.
                                                        if (loot_items[i].location == new Vector3(search_spot.X, search_spot.Y, search_spot.Z))
                                                        {
                                                            loot_item_found = true;
                                                            loot_item_number = i;
                                                            break;
                                                        }
                                                    }

                                                    string loot = "";
                                                    int q = 0;
                                                    if (loot_item_found)
                                                    {
                                                        // Stored loot gives back the same name and amount,
                                                        // so the roll is not repeated for a spot that was
                                                        // left because the inventory was full.
                                                        loot = loot_items[loot_item_number].loot_name;
                                                        q = loot_items[loot_item_number].loot_amt;
                                                    }
                                                    else
                                                    {
                                                        // k is uniform over 0..99. Values 0–5 are the single
                                                        // rare items. Food and bandages each cover 17
                                                        // values; rocks, javelins, daggers, twin daggers,
                                                        // crossbows, shurikens, lances and swords 5 each;
                                                        // quivers and maces 10 each.
                                                        Random rand = new Random();
                                                        // Random.Next(0, 100) returns 0 to 99, so each
                                                        // single value from 0 to 5 has a one-in-a-hundred
                                                        // chance.
                                                        int k = rand.Next(0, 100);
                                                        // q carries the item kind: -1 for a passive item
                                                        // (boots, ring, gem, helmet), 0 for a weapon that
                                                        // wears out, and a positive number for a stack.
                                                        // Random.Next's upper bound is exclusive, so food
                                                        // and bandages give 2–4.
                                                        if (k == 0)
                                                        {
                                                            // Passive items get q = -1. The placement code then
                                                            // gives them their own slot, like a weapon, but
                                                            // without durability.
                                                            loot = "Boots";
                                                            q = -1;
                                                        }
                                                        if (k == 1)
                                                        {
                                                            // Items with no q assignment keep q at 0, and the
                                                            // placement code treats them as weapons.
                                                            loot = "Sexy Crossbow";
                                                        }
                                                        if (k == 2)
                                                        {
                                                            loot = "Ring";
                                                            q = -1;
                                                        }
                                                        if (k == 3)
                                                        {
                                                            loot = "Gem";
                                                            q = -1;
                                                        }
                                                        if (k == 4)
                                                        {
                                                            loot = "Sexy Sword";
                                                        }
                                                        if (k == 5)
                                                        {
                                                            loot = "Helmet";
                                                            q = -1;
                                                        }
                                                        if (k > 5 && k <= 22)
                                                        {
                                                            loot = "Food";
                                                            // Random.Next(2, 5) returns 2, 3 or 4.
                                                            q = rand.Next(2, 5);
                                                        }
                                                        if (k > 22 && k <= 39)
                                                        {
                                                            loot = "Bandage";
                                                            q = rand.Next(2, 5);
                                                        }
                                                        if (k > 39 && k <= 44)
                                                        {
                                                            loot = "Rock";
                                                            // Rocks come in stacks of 20 to 39. Javelins,
                                                            // quivers and shurikens come in stacks of 150 to
                                                            // 299.
                                                            q = rand.Next(20, 40);
                                                        }
                                                        if (k > 44 && k <= 49)
                                                        {
                                                            loot = "Javelin";
                                                            q = rand.Next(150, 300);
                                                        }
                                                        if (k > 49 && k <= 59)
                                                        {
                                                            loot = "Quiver";
                                                            q = rand.Next(150, 300);
                                                        }
                                                        if (k > 59 && k <= 64)
                                                        {
                                                            loot = "Dagger";
                                                        }
                                                        if (k > 64 && k <= 69)
                                                        {
                                                            loot = "Twin Daggers";
                                                        }
                                                        if (k > 69 && k <= 74)
                                                        {
                                                            loot = "Crossbow";
                                                        }
                                                        if (k > 74 && k <= 79)
                                                        {
                                                            loot = "Shuriken";
                                                            q = rand.Next(150, 300);
                                                        }
                                                        if (k > 79 && k <= 89)
                                                        {
                                                            loot = "Mace";
                                                        }
                                                        if (k > 89 && k <= 94)
                                                        {
                                                            loot = "Lance";
                                                        }
                                                        if (k > 94 && k <= 99)
                                                        {
                                                            // Weapons leave q at its starting value of 0, so
                                                            // they go into a slot of their own with a random
                                                            // durability.
                                                            loot = "Sword";
                                                        }
                                                    }
                                                    // put records whether the item went into the
                                                    // inventory. If it stays false, the roll is stored
                                                    // at the spot below.
                                                    bool put = false;

                                                    // q of 0 or below needs an empty slot of its own.
                                                    // The first empty slot in [i, j] order takes it, and
                                                    // a weapon (q == 0) gets a random durability of
                                                    // 150–299.
                                                    if (q <= 0)
                                                    {
                                                        for (int i = 0; i < 3; i++)
                                                        {
                                                            for (int j = 0; j < 2; j++)
                                                            {
                                                                // An empty name marks a free slot. Slots are tried
                                                                // in the order (0,0), (0,1), (1,0), (1,1), (2,0),
                                                                // (2,1).
                                                                if (items[i, j] == "")
                                                                {
                                                                    if (q == 0)
                                                                    {
                                                                        Random rand = new Random();
                                                                        // Random.Next(150, 300) gives a durability of 150 to
                                                                        // 299. Passive items, with q of -1, get none.
                                                                        durability[i, j] = rand.Next(150, 300);
                                                                    }
                                                                    items[i, j] = loot;
                                                                    // items_count stores the item's kind: -1 for a
                                                                    // passive item and 0 for a weapon, which the equip
                                                                    // and cycling code test for.
                                                                    items_count[i, j] = q;
                                                                    put = true;
                                                                    {
                                                                        // search_spot is divided by 2 and truncated to find
                                                                        // the map cell, in the same way as the type test
                                                                        // above.
                                                                        int x = (int)search_spot.X / 2;
                                                                        int y = (int)search_spot.Y / 2;
                                                                        int z = (int)search_spot.Z / 2;
                                                                        // The searched cell is cleared to 0 only once the
                                                                        // item has really gone into the inventory.
                                                                        map[x, y, z] = 0;
                                                                    }
                                                                    // The passive-item flags are set on pickup. They are
                                                                    // rebuilt from the inventory whenever an item is
                                                                    // dropped.
                                                                    if (loot == "Helmet")
                                                                    {
                                                                        // The flags are set as soon as the item is in the
                                                                        // inventory. has_boots halves the energy drain, and
                                                                        // has_ring makes type 6 searches instant.
                                                                        has_armor = true;
                                                                    }
                                                                    if (loot == "Ring")
                                                                    {
                                                                        has_ring = true;
                                                                    }
                                                                    if (loot == "Boots")
                                                                    {
                                                                        has_boots = true;
                                                                    }
                                                                    if (loot == "Gem")
                                                                    {
                                                                        has_gem = true;
                                                                    }
                                                                    // The menu opens with the cursor on the new item.
                                                                    on_tile = new Vector2(i, j);
                                                                    // The menu opens right after the pickup, with the
                                                                    // cursor already moved onto the new item, so the
                                                                    // player can act on it at once.
                                                                    menu = true;
                                                                    // The inner break leaves the row loop, and the put
                                                                    // check just after it leaves the column loop, so
                                                                    // exactly one slot is filled.
                                                                    break;
                                                                }
                                                            }
                                                            if (put)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Stacks are merged into every existing slot with
                                                        // the same name first, with each slot capped at 999.
                                                        // For example, 980 plus 40 fills the slot to 999 and
                                                        // leaves 21 to place.
                                                        for (int i = 0; i < 3; i++)
                                                        {
                                                            for (int j = 0; j < 2; j++)
                                                            {
                                                                // This break only leaves the inner loop. The q == 0
                                                                // check after it leaves the outer one.
                                                                if (q == 0)
                                                                {
                                                                    break;
                                                                }
                                                                // Example: food at (0,0) holds 999, food at (2,1)
                                                                // holds 5, and q is 3. (0,0) becomes 1002, is capped
                                                                // to 999, and q stays 3. Then (2,1) becomes 8 and q
                                                                // becomes 0.
                                                                if (items[i, j] == loot)
                                                                {
                                                                    // The cursor moves to every slot that takes part in
                                                                    // the merge, so it ends on the last one touched.
                                                                    on_tile = new Vector2(i, j);
                                                                    // The whole remainder is added first and the cap is
                                                                    // applied after, so for a moment a slot can hold
                                                                    // more than 999 before it is cut back.
                                                                    items_count[i, j] += q;
                                                                    if (items_count[i, j] > 999)
                                                                    {
                                                                        // The amount over 999 becomes the new q and is
                                                                        // carried on to the next matching slot.
                                                                        q = items_count[i, j] - 999;
                                                                        items_count[i, j] = 999;
                                                                    }
                                                                    else
                                                                    {
                                                                        q = 0;
                                                                        // menu opens here only when the whole amount fits
                                                                        // into this stack. A partial fill leaves that to the
                                                                        // code after the loop.
                                                                        menu = true;
                                                                    }
                                                                }
                                                            }
                                                            if (q == 0)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // Everything merged, so the cell is emptied and the
                                                        // menu is opened.
                                                        if (q <= 0)
                                                        {
                                                            // put is set because nothing is left over, so the
                                                            // roll is not stored.
                                                            put = true;
                                                            {
                                                                int x = (int)search_spot.X / 2;
                                                                int y = (int)search_spot.Y / 2;
                                                                int z = (int)search_spot.Z / 2;
                                                                map[x, y, z] = 0;
                                                            }
                                                            menu = true;
                                                        }
                                                        else
                                                        {
                                                            // Whatever did not fit in existing stacks needs one
                                                            // empty slot. If there is none, put stays false and
                                                            // the rest is stored at the spot.
                                                            put = false;
                                                            // q here is at most 299, the largest possible roll,
                                                            // so a fresh slot never needs the 999 cap.
                                                            for (int i = 0; i < 3; i++)
                                                            {
                                                                for (int j = 0; j < 2; j++)
                                                                {
                                                                    if (items[i, j] == "")
                                                                    {
                                                                        // The new slot gets only the remainder q, and the
                                                                        // stacks merged above keep what they took.
                                                                        items[i, j] = loot;
                                                                        items_count[i, j] = q;
                                                                        put = true;
                                                                        {
                                                                            int x = (int)search_spot.X / 2;
                                                                            int y = (int)search_spot.Y / 2;
                                                                            int z = (int)search_spot.Z / 2;
                                                                            map[x, y, z] = 0;
                                                                        }
                                                                        // The cursor moves to the new slot, and the menu
                                                                        // opens as it does for other pickups.
                                                                        on_tile = new Vector2(i, j);
                                                                        menu = true;
                                                                        break;
                                                                    }
                                                                }
                                                                if (put)
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // When nothing could be placed, the roll is saved as
                                                    // a Loot_Item at the search spot. The cell stays
                                                    // lootable, and the same item and amount come back
                                                    // on the next search.
                                                    if (!put)
                                                    {
                                                        // loot_item_found decides whether an existing stored
                                                        // entry is updated or a new one is added, so this
                                                        // code never gives one spot two entries.
                                                        if (loot_item_found)
                                                        {
                                                            // The same voice range plays whether the stored
                                                            // entry is new or reused.
                                                            Random_Speach(39, 41);
                                                            // The entry is overwritten with what is left, so
                                                            // amounts already merged into stacks are not stored
                                                            // twice. For example, a roll of 40 with 19 merged
                                                            // stores 21.
                                                            loot_items[loot_item_number].loot_amt = q;
                                                            loot_items[loot_item_number].loot_name = loot;
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(39, 41);
                                                            // Loot_Item keeps the exact search_spot position,
                                                            // the name and the amount. Passive items are stored
                                                            // with an amount of -1.
                                                            loot_items.Add(new Loot_Item(new Vector3(search_spot.X, search_spot.Y, search_spot.Z), loot, q));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Rare items get their own set of voice lines.
                                                        if (loot != "Gem" && loot != "Ring" && loot != "Helmet" && loot != "Boots" && loot != "Sexy Sword"
                                                            && loot != "Sexy Crossbow")
                                                        {
                                                            // Each successful pickup plays one voice range,
                                                            // chosen by the item's name.
                                                            Random_Speach(18, 22);
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(11, 13);
                                                        }
                                                    }
                                                    // search_time is reset for every type 6 outcome,
                                                    // whether the item was placed or stored.
                                                    search_time = 0;
                                                }
                                                else if (map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 10)
                                                {
                                                    // Type 10 cells need a bandage. The flag was worked
                                                    // out at the start of this frame's live branch.
                                                    search_time = 0;
                                                    if (have_bandage)
                                                    {
                                                        // The cell becomes type 6, so the next search of it
                                                        // is a loot roll.
                                                        map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] = 6;
                                                        Random_Sound(58, 60);

                                                        // have_bandage is cleared so it can act as the exit
                                                        // flag of the two loops below.
                                                        have_bandage = false;

                                                        for (int i = 0; i < 3; i++)
                                                        {
                                                            for (int j = 0; j < 2; j++)
                                                            {
                                                                if (items[i, j] == "Bandage")
                                                                {
                                                                    // One bandage is taken from the first bandage slot
                                                                    // in [i, j] order. For example, a stack of 2 becomes
                                                                    // 1 and the slot stays.
                                                                    items_count[i, j]--;
                                                                    if (items_count[i, j] == 0)
                                                                    {
                                                                        // At 0 the slot is emptied and becomes free for
                                                                        // later pickups.
                                                                        items[i, j] = "";
                                                                        // If the emptied bandage slot was the one held for
                                                                        // use, the player goes back to melee. damage is set
                                                                        // again from the equipped weapon, with the same
                                                                        // per-weapon values the equip code uses.
                                                                        if (throwing == true && select_tile == new Vector2(i, j))
                                                                        {
                                                                            throwing = false;
                                                                            throwing_item = "";
                                                                            select_tile = new Vector2(-1, -1);
                                                                            if (weapon == "Lance")
                                                                            {
                                                                                damage = 1;
                                                                            }
                                                                            if (weapon == "Axe")
                                                                            {
                                                                                damage = 1;
                                                                            }
                                                                            if (weapon == "Mace")
                                                                            {
                                                                                damage = 2;
                                                                            }
                                                                            if (weapon == "Crossbow")
                                                                            {
                                                                                damage = 3;
                                                                            }
                                                                            if (weapon == "Sword")
                                                                            {
                                                                                damage = 2;
                                                                            }
                                                                            if (weapon == "Dagger")
                                                                            {
                                                                                damage = 1;
                                                                            }
                                                                            if (weapon == "Twin Daggers")
                                                                            {
                                                                                damage = 2;
                                                                            }
                                                                            if (weapon == "Sexy Crossbow")
                                                                            {
                                                                                damage = 5;
                                                                            }
                                                                            if (weapon == "Sexy Sword")
                                                                            {
                                                                                damage = 2;
                                                                            }
                                                                        }
                                                                    }
                                                                    // have_bandage is set to true here only to break out
                                                                    // of both loops once one bandage is used. It is
                                                                    // recomputed at the start of the next frame.
                                                                    have_bandage = true;

                                                                    break;
                                                                }
                                                            }
                                                            if (have_bandage)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without a bandage the cell stays type 10, so it
                                                        // can be searched again once a bandage is found.
                                                        Random_Sound(46, 49);
                                                    }
                                                }
                                                else if (map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 9)
                                                {
                                                    // Type 9 cells are never changed here. The search
                                                    // only plays one of two sounds, depending on the
                                                    // cells toward -X.
                                                    search_time = 0;
                                                    // The indices search_spot.X / 2 - 2 and - 4 are not
                                                    // bounds-checked, so a type 9 cell needs at least 4
                                                    // cells of map to its -X side.
                                                    if ((map[(int)search_spot.X / 2 - 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 0 ||
                                                    map[(int)search_spot.X / 2 - 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 6) &&
                                                        (map[(int)search_spot.X / 2 - 4, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 0 ||
                                                    map[(int)search_spot.X / 2 - 4, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 6))
                                                    {
                                                        // Both cells, 2 and 4 cells toward -X at the same
                                                        // height and Z, must be 0 or 6 for this sound. Any
                                                        // other value at either one gives sounds[61].
                                                        Random_Sound(58, 60);
                                                    }
                                                    else
                                                    {
                                                        // sounds[61] is played directly rather than through
                                                        // Random_Sound, so this outcome always gives the
                                                        // same sound.
                                                        sounds[61].Play();
                                                    }
                                                }
                                                else if (map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] == 11)
                                                {
                                                    // A type 11 cell turns into a lootable type 6 cell
                                                    // only when no active zombie is near it.
                                                    search_time = 0;
                                                    int nearby = 0;
                                                    // Only zombies with on set are tested, and their
                                                    // life is not checked, so a dying zombie that is
                                                    // still on counts as nearby.
                                                    for (int i = 0; i < zombie_length; i++)
                                                    {
                                                        if (zombies[i].on)
                                                        {
                                                            // Zombie positions are Vector2 values whose Y holds
                                                            // world Z, and the test is an open box of ±11 units.
                                                            // With the spot at X 20, Z 30, a zombie at (15, 38)
                                                            // lies inside 9..31 by 19..41, so nearby becomes 1.
                                                            if (zombies[i].pos.X > search_spot.X - 11 && zombies[i].pos.X < search_spot.X + 11
                                                                && zombies[i].pos.Y > search_spot.Z - 11 && zombies[i].pos.Y < search_spot.Z + 11)
                                                            {
                                                                // One zombie in range is enough, so the loop stops
                                                                // at the first one found.
                                                                nearby = 1;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // nearby stays 0 only if the loop found no active
                                                    // zombie inside the box.
                                                    if (nearby == 0)
                                                    {
                                                        map[(int)search_spot.X / 2, (int)search_spot.Y / 2, (int)search_spot.Z / 2] = 6;
                                                        Random_Sound(58, 60);
                                                    }
                                                    else
                                                    {
                                                        // With a zombie nearby the cell stays type 11 and
                                                        // can be searched again.
                                                        sounds[62].Play();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Releasing Y, opening the menu or losing the search
                                            // spot all set search_time back to 0, so progress is
                                            // never kept between attempts.
                                            search_time = 0;
                                        }


                                        // attack_time counts down from attack_max. Each weapon's
                                        // case reads the frame number to drive its swing
                                        // animation. Finishing a swing sets attack_time to 0.
                                        if (attack_time > 0)
                                        {
                                            // Opening the menu cancels a swing. The hands go back
                                            // to rest, and weapons with a tilted rest pose get
                                            // their rest angles back.
                                            if (menu)
                                            {
                                                attack_time = 0;
                                                // hands and hands_reset are Vector3 structs, so this
                                                // copies the rest pose, and later edits to hands
                                                // leave hands_reset unchanged.
                                                hands = hands_reset;
                                                hands_updownRot = 0f;
                                                hands_leftrightRot = 0f;
                                                if (weapon == "Sword")
                                                {
                                                    hands_updownRot = -.79f;
                                                    hands_leftrightRot = -.79f;
                                                }
                                                if (weapon == "Dagger")
                                                {
                                                    hands_updownRot = -1.77f;
                                                }
                                                if (weapon == "Twin Daggers")
                                                {
                                                    hands_updownRot = -1.77f;
                                                }
                                            }
                                            // The decrement comes before the case checks, so the
                                            // thresholds below are compared against the
                                            // already-reduced value. attacking is then cleared and
                                            // set again only on this weapon's hit frames.
                                            attack_time--;
                                            // attacking is worked out afresh every frame by the
                                            // weapon's case, so it is true only on that weapon's
                                            // hit frames.
                                            attacking = false;
                                            switch (weapon)
                                            {
                                                case "Sexy Sword":
                                                    // Windup while above 95, the swing sound at 87, the
                                                    // hit window at 95..86, recovery at 85..81, and the
                                                    // end at 80.
                                                    if (attack_time > 95)
                                                    {
                                                        // Whatever the windup and recovery leave behind, the
                                                        // end frame at 80 copies hands_reset and zeroes both
                                                        // rotations, so the pose never drifts from one swing
                                                        // to the next.
                                                        hands_updownRot -= .4f;
                                                        hands.Y += .05f;
                                                    }
                                                    // The sound frame 87 lies inside the hit window, so
                                                    // the sound and a hit fall on the same frame.
                                                    if (attack_time == 87)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 85 && attack_time <= 95)
                                                    {
                                                        // The thrust moves 0.2 per frame over the ten frames
                                                        // 95 to 86, 2 units forward. The recovery takes back
                                                        // 1 unit over 85 to 81, and the reset at 80 restores
                                                        // the rest.
                                                        hands.Z -= .2f;
                                                        // The hit window is open only while durability is 0
                                                        // or more, but frame 87 sets attacking every time.
                                                        if (durability[(int)equip_tile.X, (int)equip_tile.Y] >= 0)
                                                        {
                                                            attacking = true;
                                                        }
                                                    }
                                                    if (attack_time == 87)
                                                    {
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 80 && attack_time <= 85)
                                                    {
                                                        hands.Z += .2f;
                                                        hands.Y -= .05f;
                                                        hands_updownRot += .4f;
                                                    }

                                                    if (attack_time == 80)
                                                    {
                                                        // The Sexy Sword ends with both rotations at 0,
                                                        // unlike the plain Sword, which returns to its
                                                        // tilted rest pose.
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0;
                                                        hands_updownRot = 0;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Lance":
                                                    // Lance: the windup runs while above 90, but the
                                                    // recovery covers 60..51 and the thrust covers
                                                    // 80..71. There are no moves in 90..81 or 70..61, so
                                                    // the lance holds still there.
                                                    if (attack_time > 90)
                                                    {
                                                        // The lance tilts 0.157 per windup frame. Its
                                                        // recovery over 60 to 51 adds 0.157 ten times, 1.57
                                                        // in all.
                                                        hands_updownRot -= .157f;
                                                        hands.Y += .05f;
                                                    }
                                                    if (attack_time == 88)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 70 && attack_time <= 80)
                                                    {
                                                        // The thrust moves 0.1 per frame over 80 to 71, 1
                                                        // unit forward, and the recovery over 60 to 51
                                                        // brings it back by the same 1 unit.
                                                        hands.Z -= .1f;
                                                        if (durability[(int)equip_tile.X, (int)equip_tile.Y] >= 0)
                                                        {
                                                            attacking = true;
                                                        }
                                                    }
                                                    // Frame 72 sets attacking even when the durability
                                                    // test above fails, so a lance swing that reaches 72
                                                    // always has at least one hit frame.
                                                    if (attack_time == 72)
                                                    {
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 50 && attack_time <= 60)
                                                    {
                                                        hands.Z += .1f;
                                                        hands.Y -= .05f;
                                                        hands_updownRot += .157f;
                                                    }

                                                    if (attack_time == 50)
                                                    {
                                                        // The reset at 50 ends the lance swing and sets both
                                                        // rotations back to 0.
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0;
                                                        hands_updownRot = 0;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Mace":
                                                    // Mace and Axe use the same timeline: windup above
                                                    // 80, the sound at 68, the downswing at 70..56, the
                                                    // hit at 55, the return at 55..46, and the end at
                                                    // 42. The pose changes are also the same.
                                                    if (attack_time > 80)
                                                    {
                                                        // The windup drifts the hands 0.005 per frame on
                                                        // each axis and tilts them 0.01. The reset at 42
                                                        // removes this drift.
                                                        hands.X += .005f;
                                                        hands.Y += .005f;
                                                        hands.Z += .005f;
                                                        hands_updownRot += .01f;
                                                    }
                                                    if (attack_time == 68)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time <= 70 && attack_time > 55)
                                                    {
                                                        // Trace of the downswing and return: Z moves -0.03 ×
                                                        // 15 = -0.45 over 70 to 56, then +0.045 × 10 = +0.45
                                                        // over 55 to 46, so Z comes back exactly. Pitch goes
                                                        // -1.5 and then +1.0, and is restored fully only by
                                                        // the reset at 42.
                                                        hands.Z -= .03f;
                                                        hands_updownRot -= .1f;
                                                        hands_leftrightRot += .02f;
                                                    }
                                                    if (attack_time == 55)
                                                    {
                                                        // The only hit frame is 55, the first frame of the
                                                        // return, right after the downswing ends.
                                                        attacking = true;
                                                    }
                                                    if (attack_time <= 55 && attack_time > 45)
                                                    {
                                                        hands.X -= .01f;
                                                        hands.Y -= .01f;
                                                        hands.Z += .045f;
                                                        hands_updownRot += .1f;
                                                        hands_leftrightRot -= .02f;
                                                    }
                                                    if (attack_time == 42)
                                                    {
                                                        // Frames 45 to 43 hold the pose still before this
                                                        // reset.
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0;
                                                        hands_updownRot = 0;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Axe":
                                                    // The Axe repeats the Mace's timeline value for
                                                    // value, so changing one swing without the other
                                                    // makes them differ.
                                                    if (attack_time > 80)
                                                    {
                                                        hands.X += .005f;
                                                        hands.Y += .005f;
                                                        hands.Z += .005f;
                                                        hands_updownRot += .01f;
                                                    }
                                                    if (attack_time == 68)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time <= 70 && attack_time > 55)
                                                    {
                                                        hands.Z -= .03f;
                                                        hands_updownRot -= .1f;
                                                        hands_leftrightRot += .02f;
                                                    }
                                                    if (attack_time == 55)
                                                    {
                                                        attacking = true;
                                                    }
                                                    if (attack_time <= 55 && attack_time > 45)
                                                    {
                                                        hands.X -= .01f;
                                                        hands.Y -= .01f;
                                                        hands.Z += .045f;
                                                        hands_updownRot += .1f;
                                                        hands_leftrightRot -= .02f;
                                                    }
                                                    if (attack_time == 42)
                                                    {
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0;
                                                        hands_updownRot = 0;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Sword":
                                                    // Sword hits twice, at 80 and 60, with a sound at 90
                                                    // and 70. It ends back in its tilted rest pose of
                                                    // -0.79 / -0.79, not at zero rotation.
                                                    if (attack_time > 90)
                                                    {
                                                        // The windup turns the sword 0.1 per frame in
                                                        // leftrightRot and moves it 0.01 per frame up X and
                                                        // Y.
                                                        hands.X += .01f;
                                                        hands.Y += .01f;
                                                        hands_leftrightRot -= .1f;
                                                    }
                                                    // Each sweep of the sword has its own sound, at 90
                                                    // and at 70, ten frames before the matching hit.
                                                    if (attack_time == 90)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 80 && attack_time <= 90)
                                                    {
                                                        // Over 90 to 81 the blade sweeps leftrightRot by
                                                        // +0.25 × 10 = +2.5 and moves X and Y by -0.5. The
                                                        // sweep over 70 to 61 turns it back by -2.5, with X
                                                        // +0.5 and Y another -0.5.
                                                        hands.X -= .05f;
                                                        hands.Y -= .05f;
                                                        hands_leftrightRot += .25f;
                                                    }
                                                    if (attack_time == 80)
                                                    {
                                                        // Frame 80 is the first hit, at the end of the first
                                                        // sweep.
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 70 && attack_time <= 80)
                                                    {
                                                        hands.X -= .01f;
                                                        hands.Y += .06f;
                                                    }
                                                    if (attack_time == 70)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 60 && attack_time <= 70)
                                                    {
                                                        hands.X += .05f;
                                                        hands.Y -= .05f;
                                                        hands_leftrightRot -= .25f;
                                                    }
                                                    if (attack_time == 60)
                                                    {
                                                        // Frame 60 is the second hit, at the end of the
                                                        // return sweep.
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 40 && attack_time <= 60)
                                                    {
                                                        // Over the twenty frames 60 to 41 the hands rise 0.3
                                                        // and turn back 1.5 before the reset at 40.
                                                        hands.Y += .015f;
                                                        hands_leftrightRot += .075f;
                                                    }
                                                    if (attack_time == 40)
                                                    {
                                                        hands = hands_reset;
                                                        // The tilted rest pitch and roll of -0.79 match the
                                                        // values the Sword is given when it is equipped.
                                                        hands_updownRot = -.79f;
                                                        hands_leftrightRot = -.79f;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Crossbow":
                                                    // The crossbow moves only while above 80 and fires
                                                    // at 40. If attack_max is 100 or less, the frames in
                                                    // between are a pause before the shot.
                                                    if (attack_time > 80)
                                                    {
                                                        // The crossbow moves only during the windup, 0.0325
                                                        // left and 0.015 up per frame. Nothing changes
                                                        // between 80 and 41.
                                                        hands.X -= .0325f;
                                                        hands.Y += .015f;
                                                        hands.Z += .01f;
                                                    }
                                                    // The shot falls on a single frame, 40, after the
                                                    // windup and the pause.
                                                    if (attack_time == 40)
                                                    {
                                                        // A shot uses one bolt from the first quiver in slot
                                                        // order. If there is no quiver, the attack still
                                                        // runs but only the "can't" voice plays.
                                                        bool quiver = false;
                                                        // Quivers are searched in [i, j] order, and the
                                                        // first quiver slot found pays for the shot.
                                                        for (int i = 0; i < 3; i++)
                                                        {
                                                            for (int j = 0; j < 2; j++)
                                                            {
                                                                if (items[i, j] == "Quiver")
                                                                {
                                                                    // The hand offset is rotated by the camera's pitch
                                                                    // and then its yaw, so the bolt starts at the
                                                                    // weapon's place in world space.
                                                                    Matrix rotation1 = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                                    // hands here is the crossbow's current pose, windup
                                                                    // offset included, so the bolt starts where the
                                                                    // weapon is drawn.
                                                                    Vector3 hands_t = Vector3.Transform(hands, rotation1);
                                                                    bullets.Add(new Bullet(camera.cameraPosition + hands_t, camera.leftrightRot,
                                                                    camera.updownRot, "Bolt"));
                                                                    // Each shot uses one bolt, so a quiver of 150 gives
                                                                    // 150 shots.
                                                                    items_count[i, j]--;

                                                                    // A quiver is removed once its last bolt is gone.
                                                                    if (items_count[i, j] <= 0)
                                                                    {
                                                                        // Clearing the name as well as the count frees the
                                                                        // slot for later pickups.
                                                                        items[i, j] = "";
                                                                        items_count[i, j] = 0;
                                                                    }
                                                                    quiver = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (quiver)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // The crossbow case never sets attacking, so
                                                        // zombie_ai never gets a melee hit from it, and its
                                                        // damage comes only from bolts.
                                                        if (quiver)
                                                        {
                                                            // sounds[38] plays only when a bolt was actually
                                                            // fired.
                                                            sounds[38].Play();
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(46, 49);
                                                        }

                                                    }
                                                    if (attack_time > 35 && attack_time <= 40)
                                                    {
                                                        // Recoil: the crossbow moves 0.25 along +Z over 40
                                                        // to 36, then 0.25 back along -Z over 25 to 21.
                                                        hands.Z += .05f;
                                                    }
                                                    if (attack_time > 20 && attack_time <= 25)
                                                    {
                                                        hands.Z -= .05f;
                                                    }
                                                    // At 10 the cycle ends, so the frames from 9 down to
                                                    // 1 never run for the crossbow.
                                                    if (attack_time == 10)
                                                    {
                                                        attack_time = 0;
                                                        hands = hands_reset;
                                                    }
                                                    break;
                                                case "Sexy Crossbow":
                                                    // The Sexy Crossbow fires at 98, close to the start
                                                    // of the attack if attack_max is near 100, and
                                                    // finishes at 80. Its cycle is shorter than the
                                                    // plain crossbow's.
                                                    if (attack_time == 98)
                                                    {
                                                        // The quiver search and bolt spawn here work the
                                                        // same way as for the plain crossbow.
                                                        bool quiver = false;
                                                        for (int i = 0; i < 3; i++)
                                                        {
                                                            for (int j = 0; j < 2; j++)
                                                            {
                                                                if (items[i, j] == "Quiver")
                                                                {
                                                                    Matrix rotation1 = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                                    Vector3 hands_t = Vector3.Transform(hands, rotation1);
                                                                    bullets.Add(new Bullet(camera.cameraPosition + hands_t, camera.leftrightRot,
                                                                    camera.updownRot, "Bolt"));
                                                                    items_count[i, j]--;

                                                                    if (items_count[i, j] <= 0)
                                                                    {
                                                                        items[i, j] = "";
                                                                        items_count[i, j] = 0;
                                                                    }
                                                                    quiver = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (quiver)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        if (quiver)
                                                        {
                                                            sounds[38].Play();
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(46, 49);
                                                        }

                                                    }
                                                    if (attack_time > 90)
                                                    {
                                                        // The kick moves 0.05 per frame along +Z while above
                                                        // 90, then 0.5 back along -Z over 90 to 81, and the
                                                        // reset at 80 returns it to rest.
                                                        hands.Z += .05f;
                                                    }
                                                    if (attack_time > 80 && attack_time <= 90)
                                                    {
                                                        hands.Z -= .05f;
                                                    }
                                                    if (attack_time == 80)
                                                    {
                                                        attack_time = 0;
                                                        hands = hands_reset;
                                                    }
                                                    break;
                                                case "Dagger":
                                                    // Daggers stab out while above 90, hit at 90, and
                                                    // come back at 80..71 (79..71 for twin daggers),
                                                    // ending in the -1.77 pitch rest pose.
                                                    if (attack_time == 98)
                                                    {
                                                        // The dagger's sound plays at 98, before the stab,
                                                        // and the twin daggers use the same frame.
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 90)
                                                    {
                                                        // The stab moves the dagger 0.1 per frame along -Z
                                                        // while above 90. The return over 80 to 71 adds 0.1
                                                        // ten times, 1 unit.
                                                        hands.X -= .02f;
                                                        hands.Y -= .02f;
                                                        hands.Z -= .1f;
                                                        hands_updownRot -= .02f;
                                                    }
                                                    if (attack_time == 90)
                                                    {
                                                        // Frame 90 is the only hit frame, at the end of the
                                                        // stab.
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 70 && attack_time <= 80)
                                                    {
                                                        hands.X += .02f;
                                                        hands.Y += .02f;
                                                        hands.Z += .1f;
                                                        hands_updownRot += .02f;
                                                    }
                                                    if (attack_time == 70)
                                                    {
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0f;
                                                        // Daggers rest at a pitch of -1.77, the same as when
                                                        // they are equipped.
                                                        hands_updownRot = -1.77f;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                                case "Twin Daggers":
                                                    if (attack_time == 98)
                                                    {
                                                        Random_Sound(27, 30);
                                                    }
                                                    if (attack_time > 90)
                                                    {
                                                        // Twin daggers stab without moving X and tilt 0.03
                                                        // per frame instead of 0.02.
                                                        hands.Y -= .02f;
                                                        hands.Z -= .1f;
                                                        hands_updownRot -= .03f;
                                                    }
                                                    if (attack_time == 90)
                                                    {
                                                        attacking = true;
                                                    }
                                                    if (attack_time > 70 && attack_time <= 79)
                                                    {
                                                        // The twin-dagger return covers nine frames, so it
                                                        // brings Z back by 0.9, and the reset at 70 restores
                                                        // the rest.
                                                        hands.Y += .02f;
                                                        hands.Z += .1f;
                                                        hands_updownRot += .03f;
                                                    }
                                                    if (attack_time == 70)
                                                    {
                                                        hands = hands_reset;
                                                        hands_leftrightRot = 0f;
                                                        hands_updownRot = -1.77f;
                                                        attack_time = 0;
                                                    }
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // Because && binds tighter than ||, the !menu check
                                            // covers only the X button. A right-trigger press
                                            // still attacks or uses an item while the menu is
                                            // open.
                                            if (!menu && camera.current.Buttons.X == ButtonState.Pressed && camera.previous.Buttons.X == ButtonState.Released
                                                || camera.current.Triggers.Right > .24f && camera.previous.Triggers.Right <= .24f)
                                            {
                                                // With no held item, a melee swing starts and takes
                                                // 50 off energy_timer. While an item is held, the
                                                // press uses it instead, limited by reload.
                                                if (throwing == false)
                                                {
                                                    // attack_time is loaded from attack_max, and the
                                                    // block above counts it down by one each frame until
                                                    // the weapon's end frame sets it to 0.
                                                    attack_time = attack_max;
                                                    // A swing costs as much as 50 frames of normal drain
                                                    // without boots. For example, energy_timer at 30
                                                    // goes to -20, and later this frame the energy test
                                                    // takes one point and reloads the timer.
                                                    energy_timer -= 50;
                                                }
                                                else
                                                {
                                                    // A press while reload is above 0 is ignored, and
                                                    // nothing is used up.
                                                    if (reload <= 0)
                                                    {
                                                        // reload is set before the item is used, so the next
                                                        // use waits max_reload frames whatever the item is.
                                                        reload = max_reload;
                                                        // throwing_item names the held stack. Food and
                                                        // Bandage act on the player instead of spawning a
                                                        // bullet.
                                                        switch (throwing_item)
                                                        {
                                                            case "Javelin":
                                                                // The rotation applies the camera's pitch first and
                                                                // then its yaw, the same order used for bolts and
                                                                // melee hits.
                                                                Matrix rotation = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                                // Each thrown item spawns from its own hand offset,
                                                                // turned into world space by the camera's pitch and
                                                                // yaw. The rock spawns 2 units straight ahead.
                                                                Vector3 hands_p = new Vector3(.5f, 0.25f, -.5f);
                                                                // The javelin's offset (0.5, 0.25, -0.5) is turned
                                                                // by the view rotation before it is added to the
                                                                // camera position.
                                                                Vector3 hands_t = Vector3.Transform(hands_p, rotation);
                                                                bullets.Add(new Bullet(camera.cameraPosition + hands_t, camera.leftrightRot,
                                                                camera.updownRot, "Javelin"));
                                                                break;
                                                            case "Shuriken":
                                                                Matrix rotation1 = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                                Vector3 hands_p1 = new Vector3(.3f, 0.15f, -.5f);
                                                                Vector3 hands_t1 = Vector3.Transform(hands_p1, rotation1);
                                                                bullets.Add(new Bullet(camera.cameraPosition + hands_t1, camera.leftrightRot,
                                                                camera.updownRot, "Shuriken"));
                                                                break;
                                                            case "Rock":
                                                                Matrix rotation2 = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                                                // The rock spawns at (0, 0, -2) in camera space,
                                                                // turned by the view rotation, 2 units from the
                                                                // camera.
                                                                Vector3 hands_p2 = new Vector3(0, 0, -2);
                                                                Vector3 hands_t2 = Vector3.Transform(hands_p2, rotation2);
                                                                bullets.Add(new Bullet(camera.cameraPosition + hands_t2, camera.leftrightRot,
                                                                camera.updownRot, "Rock"));
                                                                break;
                                                            case "Food":
                                                                // Eating at full energy gives the item back by
                                                                // adding 1 first, which the shared decrement below
                                                                // then cancels. The +250 is still applied but
                                                                // clamped to 1000.
                                                                if (energy == 1000)
                                                                {
                                                                    // Adding 1 here cancels the shared decrement after
                                                                    // the switch, so eating at full energy leaves the
                                                                    // stack unchanged.
                                                                    items_count[(int)select_tile.X, (int)select_tile.Y]++;
                                                                    Random_Speach(46, 49);
                                                                }
                                                                else
                                                                {
                                                                    Random_Speach(42, 45);
                                                                }
                                                                // For example, energy 900 becomes 1150 and is
                                                                // clamped to 1000, and energy 500 becomes 750.
                                                                energy += 250;
                                                                if (energy > 1000)
                                                                {
                                                                    energy = 1000;
                                                                }
                                                                break;
                                                            case "Bandage":
                                                                if (life == 1000)
                                                                {
                                                                    // The same rule holds for bandages: at exactly 1000
                                                                    // life the count is raised first, so the stack ends
                                                                    // unchanged.
                                                                    items_count[(int)select_tile.X, (int)select_tile.Y]++;
                                                                    Random_Speach(46, 49);
                                                                }
                                                                else
                                                                {
                                                                    Random_Speach(42, 45);
                                                                }
                                                                // Bandages use the same add-1-then-remove rule at
                                                                // full life and give +250 life, capped at 1000.
                                                                life += 250;
                                                                // For example, life 400 becomes 650, and life 900
                                                                // becomes 1150 and is clamped to 1000.
                                                                if (life >= 1000)
                                                                {
                                                                    life = 1000;
                                                                }
                                                                break;
                                                        }
                                                        // Every use removes one item from the selected slot.
                                                        // At 0 the slot is emptied and the player goes back
                                                        // to the equipped weapon's melee damage.
                                                        items_count[(int)select_tile.X, (int)select_tile.Y]--;
                                                        // A stack of 1 leaves 0 here, so the slot is freed
                                                        // and held mode ends, and the player goes back to
                                                        // the equipped weapon.
                                                        if (items_count[(int)select_tile.X, (int)select_tile.Y] <= 0)
                                                        {
                                                            items[(int)select_tile.X, (int)select_tile.Y] = "";
                                                            items_count[(int)select_tile.X, (int)select_tile.Y] = 0;
                                                            throwing = false;
                                                            throwing_item = "";
                                                            select_tile = new Vector2(-1, -1);
                                                            // With the held item gone, damage is set again from
                                                            // weapon, using the same per-weapon values as
                                                            // equipping.
                                                            if (weapon == "Lance")
                                                            {
                                                                damage = 1;
                                                            }
                                                            if (weapon == "Axe")
                                                            {
                                                                damage = 1;
                                                            }
                                                            if (weapon == "Mace")
                                                            {
                                                                damage = 2;
                                                            }
                                                            if (weapon == "Crossbow")
                                                            {
                                                                damage = 3;
                                                            }
                                                            if (weapon == "Sword")
                                                            {
                                                                damage = 2;
                                                            }
                                                            if (weapon == "Dagger")
                                                            {
                                                                damage = 1;
                                                            }
                                                            if (weapon == "Twin Daggers")
                                                            {
                                                                damage = 2;
                                                            }
                                                            if (weapon == "Sexy Crossbow")
                                                            {
                                                                damage = 5;
                                                            }
                                                            if (weapon == "Sexy Sword")
                                                            {
                                                                damage = 2;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Start toggles the in-game menu. Closing it records the
                                        // equipped slot in switch_tile, where the shoulder-button
                                        // cycling starts from. Opening it drops any held item.
                                        if (prevent_actions == 0)
                                        {
                                            // The toggle is edge-triggered and also waits for
                                            // prevent_actions, so the Start press that chose a
                                            // title entry or ended a level cannot reopen the menu.
                                            if (camera.current.Buttons.Start == ButtonState.Pressed && camera.previous.Buttons.Start == ButtonState.Released)
                                            {
                                                if (menu)
                                                {
                                                    menu = false;
                                                    // switch_tile becomes the equipped slot, so the next
                                                    // shoulder press starts cycling from the weapon.
                                                    switch_tile = equip_tile;
                                                }
                                                else
                                                {
                                                    // Opening the menu drops the held item and the
                                                    // selection, so using a stack always needs a fresh
                                                    // pick.
                                                    menu = true;
                                                    select_tile = new Vector2(-1, -1);
                                                    throwing = false;
                                                    throwing_item = "";
                                                }
                                            }
                                        }
                                        // The menu block runs after the toggle, so on the frame
                                        // Start opens the menu, that frame's D-pad and A presses
                                        // are already read.
                                        if (menu)
                                        {
                                            // The menu grid is 3 inventory columns (X 0..2) with 2
                                            // rows each, plus an action column at X 3 with six
                                            // entries (Y 0..5). Moving between the grid and the
                                            // action column resets Y to 0, so the cursor never
                                            // lands outside the target column.
                                            if (camera.current.DPad.Right == ButtonState.Pressed && camera.previous.DPad.Right == ButtonState.Released)
                                            {
                                                // X runs from 0 to 3. Moving right from column 2
                                                // enters the action column with Y reset to 0, so the
                                                // cursor always starts on action 0.
                                                if (on_tile.X < 3)
                                                {
                                                    if (on_tile.X == 2)
                                                    {
                                                        on_tile.Y = 0;
                                                    }
                                                    on_tile.X += 1;
                                                }
                                            }
                                            if (camera.current.DPad.Left == ButtonState.Pressed && camera.previous.DPad.Left == ButtonState.Released)
                                            {
                                                if (on_tile.X > 0)
                                                {
                                                    // Leaving the action column puts the cursor on row 0
                                                    // of column 2, because action rows 2 to 5 do not
                                                    // exist in the grid.
                                                    if (on_tile.X == 3)
                                                    {
                                                        on_tile.Y = 0;
                                                    }
                                                    on_tile.X -= 1;
                                                }
                                            }
                                            if (camera.current.DPad.Up == ButtonState.Pressed && camera.previous.DPad.Up == ButtonState.Released)
                                            {
                                                if (on_tile.Y > 0)
                                                {
                                                    on_tile.Y -= 1;
                                                }
                                            }
                                            if (camera.current.DPad.Down == ButtonState.Pressed && camera.previous.DPad.Down == ButtonState.Released)
                                            {
                                                // The action column has six rows, 0 to 5, and each
                                                // grid column has two, 0 and 1. Down stops at the
                                                // last row of each.
                                                if (on_tile.X == 3)
                                                {
                                                    if (on_tile.Y < 5)
                                                    {
                                                        on_tile.Y += 1;
                                                    }
                                                }
                                                else
                                                {

                                                    if (on_tile.Y < 1)
                                                    {
                                                        on_tile.Y += 1;
                                                    }
                                                }
                                            }
                                            // In the grid, A toggles the selection on the cursor's
                                            // slot. In the action column, A applies the chosen
                                            // action to the selected slot.
                                            if (camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released)
                                            {
                                                if (on_tile.X < 3)
                                                {
                                                    // select_tile and on_tile are Vector2 values, so ==
                                                    // compares both X and Y, and pressing A again on the
                                                    // selected slot clears the selection to (-1, -1).
                                                    if (select_tile == on_tile)
                                                    {
                                                        select_tile.X = -1;
                                                        select_tile.Y = -1;
                                                    }
                                                    else
                                                    {
                                                        // Selecting copies the cursor's X and Y into
                                                        // select_tile, so later cursor moves do not move the
                                                        // selection.
                                                        select_tile.X = on_tile.X;
                                                        select_tile.Y = on_tile.Y;
                                                    }
                                                }
                                                else
                                                {
                                                    // Action 0 equips or holds the selected item. A
                                                    // durable item (count 0, not empty) becomes the
                                                    // weapon, with its damage and rest pose. A stack
                                                    // becomes the held item, except quivers, which only
                                                    // feed crossbows.
                                                    if (on_tile.Y == 0)
                                                    {
                                                        // Action 0 always drops any held item first, so
                                                        // picking a quiver or nothing leaves the player with
                                                        // only the equipped weapon.
                                                        throwing = false;
                                                        throwing_item = "";
                                                        // (-1, -1) means nothing is selected, so the array
                                                        // lookups below run only for a real slot.
                                                        if (select_tile.X != -1 && select_tile.Y != -1)
                                                        {
                                                            // A count of 0 marks a durable item. An empty slot
                                                            // also has count 0, so the name check below keeps
                                                            // empty slots from being equipped.
                                                            if (items_count[(int)select_tile.X, (int)select_tile.Y] == 0)
                                                            {
                                                                if (items[(int)select_tile.X, (int)select_tile.Y] != "")
                                                                {

                                                                    // weapon and equip_tile change together, so the drop
                                                                    // action now protects this slot and the swing code
                                                                    // uses this weapon's case.
                                                                    weapon = items[(int)select_tile.X, (int)select_tile.Y];
                                                                    // equip_tile is copied from select_tile before
                                                                    // select_tile is cleared on the next line.
                                                                    equip_tile = select_tile;
                                                                    select_tile = new Vector2(-1, -1);
                                                                    menu = false;
                                                                    // Damage per weapon: Sexy Crossbow 5, Crossbow 3,
                                                                    // Sword, Mace, Twin Daggers and Sexy Sword 2, Axe,
                                                                    // Lance and Dagger 1. The same table appears in the
                                                                    // unequip and cycling code and must be kept in step
                                                                    // by hand.
                                                                    switch (weapon)
                                                                    {
                                                                        // Each case gives hands and hands_reset the same
                                                                        // rest pose. Swings and the menu cancel copy
                                                                        // hands_reset back into hands.
                                                                        case "Sexy Sword":
                                                                            damage = 2;
                                                                            hands = new Vector3(.25f, -.65f, -1f);
                                                                            hands_reset = new Vector3(.25f, -.65f, -1f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Sexy Crossbow":
                                                                            damage = 5;
                                                                            hands = new Vector3(0, -.47f, -.8f);
                                                                            hands_reset = new Vector3(0, -.47f, -.8f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Mace":
                                                                            damage = 2;
                                                                            hands = new Vector3(.25f, -.75f, -1f);
                                                                            hands_reset = new Vector3(.25f, -.75f, -1f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Lance":
                                                                            damage = 1;
                                                                            hands = new Vector3(.25f, -.75f, -.75f);
                                                                            hands_reset = new Vector3(.25f, -.75f, -.75f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Axe":
                                                                            damage = 1;
                                                                            hands = new Vector3(.25f, -1f, -1f);
                                                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Sword":
                                                                            damage = 2;
                                                                            hands = new Vector3(.25f, -1f, -1f);
                                                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                                                            hands_updownRot = -.79f;
                                                                            hands_leftrightRot = -.79f;
                                                                            break;
                                                                        case "Crossbow":
                                                                            damage = 3;
                                                                            hands = new Vector3(.65f, -.5f, -1.5f);
                                                                            hands_reset = new Vector3(.65f, -.5f, -1.5f);
                                                                            hands_updownRot = 0f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Dagger":
                                                                            damage = 1;
                                                                            hands = new Vector3(.5f, 0.25f, -.5f);
                                                                            hands_reset = new Vector3(.5f, 0.25f, -.5f);
                                                                            hands_updownRot = -1.77f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                        case "Twin Daggers":
                                                                            damage = 2;
                                                                            hands = new Vector3(0, 0.5f, -.75f);
                                                                            hands_reset = new Vector3(0, 0.5f, -.75f);
                                                                            hands_updownRot = -1.77f;
                                                                            hands_leftrightRot = 0f;
                                                                            break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Passive items carry a count of -1, so they fail
                                                                // both this test and the durable test above and only
                                                                // play the voice line in the else branch.
                                                                if (items_count[(int)select_tile.X, (int)select_tile.Y] > 0)
                                                                {
                                                                    if (items[(int)select_tile.X, (int)select_tile.Y] != "Quiver")
                                                                    {
                                                                        // Choosing a stack closes the menu and holds it, and
                                                                        // the next X or right-trigger press uses one item
                                                                        // from select_tile.
                                                                        throwing = true;
                                                                        menu = false;
                                                                        throwing_item = items[(int)select_tile.X, (int)select_tile.Y];
                                                                        // switch_tile moves to the held slot, so the next
                                                                        // shoulder press cycles on from here.
                                                                        switch_tile = select_tile;
                                                                    }
                                                                    else
                                                                    {
                                                                        // A selected quiver stays selected but is never
                                                                        // held. The crossbows take bolts from any quiver
                                                                        // slot themselves.
                                                                        switch_tile = new Vector2(-1, -1);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Random_Speach(46, 49);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(46, 49);
                                                        }
                                                        // Selecting an empty slot is cleared here after the
                                                        // voice line, so select_tile never stays on an empty
                                                        // slot.
                                                        if (select_tile.X != -1 && select_tile.Y != -1)
                                                        {
                                                            // A can select an empty slot in the grid, and this
                                                            // check after action 0 is where that selection is
                                                            // cleared.
                                                            if (items[(int)select_tile.X, (int)select_tile.Y] == "")
                                                            {
                                                                Random_Speach(46, 49);
                                                                select_tile = new Vector2(-1, -1);
                                                            }
                                                        }
                                                    }
                                                    // Action 1 drops the selected item, unless it is the
                                                    // equipped weapon. The passive flags are then
                                                    // rebuilt by scanning the whole inventory, because
                                                    // the dropped slot might have held one.
                                                    if (on_tile.Y == 1)
                                                    {
                                                        if (select_tile.X != -1 && select_tile.Y != -1)
                                                        {
                                                            // An empty selected slot plays the voice line, and
                                                            // the code below still runs for it unless it is the
                                                            // equipped slot.
                                                            if (items[(int)select_tile.X, (int)select_tile.Y] == "")
                                                            {
                                                                Random_Speach(46, 49);
                                                            }
                                                            // select_tile and equip_tile are compared with
                                                            // Vector2 ==, so only the exact equipped slot is
                                                            // protected.
                                                            if (select_tile != equip_tile)
                                                            {
                                                                // The item is deleted: nothing is written to the map
                                                                // or to loot_items, so a dropped item cannot be
                                                                // found again by searching.
                                                                items[(int)select_tile.X, (int)select_tile.Y] = "";
                                                                items_count[(int)select_tile.X, (int)select_tile.Y] = 0;
                                                                has_boots = false;
                                                                has_ring = false;
                                                                has_armor = false;
                                                                has_gem = false;
                                                                // The four passive flags are rebuilt from nothing,
                                                                // so dropping one of two rings, for example, leaves
                                                                // has_ring true.
                                                                for (int i = 0; i < 3; i++)
                                                                {
                                                                    for (int j = 0; j < 2; j++)
                                                                    {
                                                                        if (items[i, j] == "Boots")
                                                                        {
                                                                            has_boots = true;
                                                                        }
                                                                        if (items[i, j] == "Ring")
                                                                        {
                                                                            has_ring = true;
                                                                        }
                                                                        if (items[i, j] == "Helmet")
                                                                        {
                                                                            has_armor = true;
                                                                        }
                                                                        if (items[i, j] == "Gem")
                                                                        {
                                                                            has_gem = true;
                                                                        }
                                                                    }
                                                                }
                                                                // The selection is cleared after a drop, so the next
                                                                // action needs a new pick.
                                                                select_tile = new Vector2(-1, -1);
                                                            }
                                                            else
                                                            {
                                                                // The equipped weapon's slot cannot be dropped, and
                                                                // only the voice line plays.
                                                                Random_Speach(46, 49);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Random_Speach(46, 49);
                                                        }
                                                    }
                                                    // Actions 2–4 close the menu, show help and show
                                                    // feedback. Action 5 returns to the title, with the
                                                    // 20-frame input block so the same A press is not
                                                    // read there.
                                                    if (on_tile.Y == 2)
                                                    {
                                                        // Action 2 only closes the menu. Reopening it with
                                                        // Start clears the selection.
                                                        menu = false;
                                                    }
                                                    if (on_tile.Y == 3)
                                                    {
                                                        help_screen = true;
                                                    }
                                                    if (on_tile.Y == 4)
                                                    {
                                                        feedback_screen = true;
                                                    }
                                                    if (on_tile.Y == 5)
                                                    {
                                                        // menu stays true on the way back to the title, and
                                                        // both title entries that start play set it to false
                                                        // again.
                                                        title_menu = true;
                                                        prevent_actions = 20;
                                                    }
                                                }
                                            }
                                        }
                                        // The shoulder buttons cycle through usable slots. LB
                                        // walks back through [X, Y] in reading order and RB walks
                                        // forward, wrapping around. Cycling is only allowed when
                                        // not in the menu and with no swing or reload running.
                                        if (!menu && attack_time == 0 && reload == 0 && camera.current.Buttons.LeftShoulder == ButtonState.Pressed && camera.previous.Buttons.LeftShoulder == ButtonState.Released)
                                        {
                                            // rotate is a copy of switch_tile, because Vector2 is
                                            // a struct, and switch_tile changes only when a slot
                                            // is found.
                                            Vector2 rotate = switch_tile;
                                            // With no cycling position stored, cycling starts from
                                            // the equipped weapon's slot.
                                            if (switch_tile == new Vector2(-1, -1))
                                            {
                                                rotate = equip_tile;
                                                // select_tile is pointed at the weapon's slot before
                                                // any step, so cycling with no stored position
                                                // starts from the weapon.
                                                select_tile = equip_tile;
                                            }
                                            bool done = false;
                                            // The loop stops at the first stack that is not a
                                            // quiver, or the first durable item. The equipped
                                            // weapon always counts as durable, so the loop always
                                            // ends.
                                            while (done == false)
                                            {
                                                // LB steps backward through (0,0), (1,0), (2,0),
                                                // (0,1), (1,1), (2,1) with wrap-around. From (0,1)
                                                // it goes to (2,0), and from (0,0) to (2,1).
                                                rotate.X -= 1;
                                                if (rotate.X < 0)
                                                {
                                                    rotate.X = 2;
                                                    rotate.Y -= 1;
                                                }
                                                if (rotate.Y < 0)
                                                {
                                                    rotate.Y = 1;
                                                }
                                                // A stack found this way becomes the held item. The
                                                // weapon and equip_tile are left as they are.
                                                if (items_count[(int)rotate.X, (int)rotate.Y] > 0 && items[(int)rotate.X, (int)rotate.Y] != "Quiver")
                                                {
                                                    throwing = true;
                                                    throwing_item = items[(int)rotate.X, (int)rotate.Y];
                                                    select_tile = rotate;
                                                    // switch_tile follows the found slot, so the next
                                                    // press carries on from it rather than from the
                                                    // weapon.
                                                    switch_tile = rotate;
                                                    menu = false;
                                                    done = true;
                                                }
                                                // A durable item found this way is equipped with the
                                                // same damage and pose table as the menu's equip
                                                // action.
                                                if (items_count[(int)rotate.X, (int)rotate.Y] == 0 && items[(int)rotate.X, (int)rotate.Y] != "")
                                                {
                                                    // Landing on a durable item ends held mode and
                                                    // equips it. With only the Axe owned, one press
                                                    // walks the other five slots and lands back on the
                                                    // Axe.
                                                    throwing = false;
                                                    throwing_item = "";
                                                    done = true;
                                                    select_tile = rotate;
                                                    switch_tile = rotate;

                                                    weapon = items[(int)select_tile.X, (int)select_tile.Y];
                                                    // equip_tile moves with the weapon, so the drop
                                                    // protection follows it.
                                                    equip_tile = select_tile;

                                                    menu = false;
                                                    // This pose table is the same as the one in the
                                                    // menu's equip action.
                                                    switch (weapon)
                                                    {
                                                        case "Sexy Sword":
                                                            damage = 2;
                                                            hands = new Vector3(.25f, -.65f, -1f);
                                                            hands_reset = new Vector3(.25f, -.65f, -1f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Sexy Crossbow":
                                                            damage = 5;
                                                            hands = new Vector3(0, -.47f, -.8f);
                                                            hands_reset = new Vector3(0, -.47f, -.8f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Mace":
                                                            damage = 2;
                                                            hands = new Vector3(.25f, -.75f, -1f);
                                                            hands_reset = new Vector3(.25f, -.75f, -1f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Lance":
                                                            damage = 1;
                                                            hands = new Vector3(.25f, -.75f, -.75f);
                                                            hands_reset = new Vector3(.25f, -.75f, -.75f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Axe":
                                                            damage = 1;
                                                            hands = new Vector3(.25f, -1f, -1f);
                                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Sword":
                                                            damage = 2;
                                                            hands = new Vector3(.25f, -1f, -1f);
                                                            hands_reset = new Vector3(.25f, -1f, -1f);
                                                            hands_updownRot = -.79f;
                                                            hands_leftrightRot = -.79f;
                                                            break;
                                                        case "Crossbow":
                                                            damage = 3;
                                                            hands = new Vector3(.65f, -.5f, -1.5f);
                                                            hands_reset = new Vector3(.65f, -.5f, -1.5f);
                                                            hands_updownRot = 0f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Dagger":
                                                            damage = 1;
                                                            hands = new Vector3(.5f, 0.25f, -.5f);
                                                            hands_reset = new Vector3(.5f, 0.25f, -.5f);
                                                            hands_updownRot = -1.77f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                        case "Twin Daggers":
                                                            damage = 2;
                                                            hands = new Vector3(0, 0.5f, -.75f);
                                                            hands_reset = new Vector3(0, 0.5f, -.75f);
                                                            hands_updownRot = -1.77f;
                                                            hands_leftrightRot = 0f;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // RB is checked only when LB was not pressed this
                                            // frame, so both cannot cycle on the same frame.
                                            if (!menu && attack_time == 0 && reload == 0 && camera.current.Buttons.RightShoulder == ButtonState.Pressed && camera.previous.Buttons.RightShoulder == ButtonState.Released)
                                            {
                                                // RB starts from the same slot as LB and uses the
                                                // same two tests, but steps forward.
                                                Vector2 rotate = switch_tile;
                                                if (switch_tile == new Vector2(-1, -1))
                                                {
                                                    rotate = equip_tile;
                                                    select_tile = equip_tile;
                                                }
                                                bool done = false;
                                                while (done == false)
                                                {
                                                    // The forward order wraps the other way: from (2,0)
                                                    // it goes to (0,1), and from (2,1) to (0,0).
                                                    rotate.X += 1;
                                                    if (rotate.X > 2)
                                                    {
                                                        rotate.X = 0;
                                                        rotate.Y += 1;
                                                    }
                                                    if (rotate.Y > 1)
                                                    {
                                                        rotate.Y = 0;
                                                    }
                                                    if (items_count[(int)rotate.X, (int)rotate.Y] > 0 && items[(int)rotate.X, (int)rotate.Y] != "Quiver")
                                                    {
                                                        throwing = true;
                                                        throwing_item = items[(int)rotate.X, (int)rotate.Y];
                                                        select_tile = rotate;
                                                        switch_tile = rotate;
                                                        menu = false;
                                                        done = true;
                                                    }
                                                    if (items_count[(int)rotate.X, (int)rotate.Y] == 0 && items[(int)rotate.X, (int)rotate.Y] != "")
                                                    {
                                                        throwing = false;
                                                        throwing_item = "";
                                                        done = true;
                                                        select_tile = rotate;
                                                        switch_tile = rotate;

                                                        weapon = items[(int)select_tile.X, (int)select_tile.Y];
                                                        equip_tile = select_tile;

                                                        menu = false;
                                                        switch (weapon)
                                                        {
                                                            case "Sexy Sword":
                                                                damage = 2;
                                                                hands = new Vector3(.25f, -.65f, -1f);
                                                                hands_reset = new Vector3(.25f, -.65f, -1f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Sexy Crossbow":
                                                                damage = 5;
                                                                hands = new Vector3(0, -.47f, -.8f);
                                                                hands_reset = new Vector3(0, -.47f, -.8f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Mace":
                                                                damage = 2;
                                                                hands = new Vector3(.25f, -.75f, -1f);
                                                                hands_reset = new Vector3(.25f, -.75f, -1f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Lance":
                                                                damage = 1;
                                                                hands = new Vector3(.25f, -.75f, -.75f);
                                                                hands_reset = new Vector3(.25f, -.75f, -.75f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Axe":
                                                                damage = 1;
                                                                hands = new Vector3(.25f, -1f, -1f);
                                                                hands_reset = new Vector3(.25f, -1f, -1f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Sword":
                                                                damage = 2;
                                                                hands = new Vector3(.25f, -1f, -1f);
                                                                hands_reset = new Vector3(.25f, -1f, -1f);
                                                                hands_updownRot = -.79f;
                                                                hands_leftrightRot = -.79f;
                                                                break;
                                                            case "Crossbow":
                                                                damage = 3;
                                                                hands = new Vector3(.65f, -.5f, -1.5f);
                                                                hands_reset = new Vector3(.65f, -.5f, -1.5f);
                                                                hands_updownRot = 0f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Dagger":
                                                                damage = 1;
                                                                hands = new Vector3(.5f, 0.25f, -.5f);
                                                                hands_reset = new Vector3(.5f, 0.25f, -.5f);
                                                                hands_updownRot = -1.77f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                            case "Twin Daggers":
                                                                damage = 2;
                                                                hands = new Vector3(0, 0.5f, -.75f);
                                                                hands_reset = new Vector3(0, 0.5f, -.75f);
                                                                hands_updownRot = -1.77f;
                                                                hands_leftrightRot = 0f;
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // previous is saved only while the camera is active. After
                                        // death, when active is false, the last live state is
                                        // kept.
                                        if (camera.active)
                                        {
                                            // previous is saved here, after all the input checks
                                            // above, which is what makes the next frame's edge
                                            // tests see this frame as the earlier state.
                                            camera.previous = camera.current;
                                        }

                                        // taking_damage is cleared on every live frame just before
                                        // zombie_ai runs.
                                        taking_damage = false;
                                        // zombie_ai receives the weapon's world-space hand offset
                                        // on hit frames and a zero vector otherwise. A zero vector
                                        // means no melee hit this frame.
                                        if (attacking)
                                        {
                                            // The hit point is the current hands offset turned by
                                            // pitch and then yaw, the same transform used to spawn
                                            // bolts. zombie_ai gets this offset, not a world
                                            // position.
                                            Matrix rotation1 = Matrix.CreateRotationX(camera.updownRot) * Matrix.CreateRotationY(camera.leftrightRot);
                                            Vector3 hands_t = Vector3.Transform(hands, rotation1);
                                            zombie_ai(hands_t);
                                        }
                                        else
                                        {
                                            // The zero vector goes out on every frame without a
                                            // hit, so zombie_ai still runs on every live frame.
                                            zombie_ai(new Vector3(0, 0, 0));
                                        }
                                        // At most one bullet is removed per frame, because each
                                        // removal breaks out of the loop. Other expired or hit
                                        // bullets are handled on later frames.
                                        for (int i = 0; i < bullets.Count; i++)
                                        {
                                            // Update is called before the removal checks, so each
                                            // bullet is tested at its new position.
                                            bullets[i].Update();
                                            // dead_time 0 means the bullet is in flight. After
                                            // hitting a wall it counts up each frame and is
                                            // removed at 50, so it stays visible in the wall
                                            // meanwhile.
                                            if (bullets[i].dead_time >= 50)
                                            {
                                                // After Remove, index i would point at the next
                                                // bullet, so the loop stops here rather than skip
                                                // it.
                                                bullets.Remove(bullets[i]);
                                                break;
                                            }
                                            // Only bullets in flight are checked for range, walls
                                            // and zombies, and stuck bullets skip all of it.
                                            if (bullets[i].dead_time == 0)
                                            {
                                                // Bullets are removed once they are more than range
                                                // * 2 from the camera on any axis, the same distance
                                                // as the far plane.
                                                if (bullets[i].pos.X >= camera.cameraPosition.X + range * 2 
                                                    || bullets[i].pos.X <= camera.cameraPosition.X - range * 2 
                                                    || bullets[i].pos.Z >= camera.cameraPosition.Z + range * 2 
                                                    || bullets[i].pos.Z <= camera.cameraPosition.Z - range * 2
                                                    || bullets[i].pos.Y >= camera.cameraPosition.Y + range * 2
                                                    || bullets[i].pos.Y <= camera.cameraPosition.Y - range * 2)
                                                {
                                                    // Leaving range removes the bullet at once, with no
                                                    // sound and no noise.
                                                    bullets.Remove(bullets[i]);
                                                    break;
                                                }

                                                // The bullet's own cell is found with the same
                                                // truncating cell maths as the camera. Its 3×3×3
                                                // neighbourhood is then tested against solid cells,
                                                // those with a value above 0.
                                                camera_x = (int)((bullets[i].pos.X - (bullets[i].pos.X % 2)) / 2);
                                                camera_y = (int)((bullets[i].pos.Y - (bullets[i].pos.Y % 2)) / 2);
                                                camera_z = (int)((bullets[i].pos.Z - (bullets[i].pos.Z % 2)) / 2);

                                                bool found = false;
                                                // The 3×3×3 block around the bullet's cell is
                                                // scanned, 27 cells at most, and the bounds test
                                                // below skips cells outside the map.
                                                for (int x = camera_x - 1; x < camera_x + 2; x++)
                                                {
                                                    for (int y = camera_y - 1; y < camera_y + 2; y++)
                                                    {
                                                        for (int z = camera_z - 1; z < camera_z + 2; z++)
                                                        {
                                                            // Cells outside 0 to max on any axis are skipped, so
                                                            // near the map edge a bullet is tested only against
                                                            // cells that exist.
                                                            if (x >= 0 && x < max_x && y >= 0 && y < max_y && z >= 0 && z < max_z)
                                                            {
                                                                if (map[x, y, z] > 0)
                                                                {
                                                                    // A cell's box reaches 1.25 vertically and 1
                                                                    // horizontally from its centre at index * 2.
                                                                    if (bullets[i].pos.Y >= y * 2 - 1.25)
                                                                    {
                                                                        if (bullets[i].pos.Y <= y * 2 + 1.25)
                                                                        {
                                                                            if (bullets[i].pos.X >= x * 2 - 1)
                                                                            {
                                                                                if (bullets[i].pos.X <= x * 2 + 1)
                                                                                {
                                                                                    if (bullets[i].pos.Z >= z * 2 - 1)
                                                                                    {
                                                                                        if (bullets[i].pos.Z <= z * 2 + 1)
                                                                                        {
                                                                                            // Every wall hit plays sounds[26], the same sound as
                                                                                            // a zombie hit.
                                                                                            sounds[26].Play();
                                                                                            // Shurikens hit silently: only other bullets make a
                                                                                            // noise that draws zombies.
                                                                                            if (bullets[i].type != "Shuriken")
                                                                                            {
                                                                                                add_stimuli(new Vector2(bullets[i].pos.X, bullets[i].pos.Z), 12);
                                                                                            }
                                                                                            // dead_time leaves 0, so from the next frame on the
                                                                                            // range, wall and zombie checks no longer apply to
                                                                                            // this bullet.
                                                                                            bullets[i].dead_time++;
                                                                                            found = true;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // found stops all three loops at the first solid
                                                        // cell the bullet is inside.
                                                        if (found)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (found)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // A bullet that hits a wall is not tested against
                                                // zombies in the same frame.
                                                if (found)
                                                {
                                                    // continue skips the zombie test for this bullet,
                                                    // and the loop goes on updating the remaining
                                                    // bullets this frame.
                                                    continue;
                                                }
                                                for (int j = 0; j < zombie_length; j++)
                                                {
                                                    if (zombies[j].on)
                                                    {
                                                        // Zombies with life at 0 or below are skipped even
                                                        // while still on, so a dying zombie does not soak up
                                                        // bullets.
                                                        if (zombies[j].life > 0)
                                                        {
                                                            // Zombies are hit only when the bullet's height is
                                                            // between 1 and 2.5 and it is within 1.25 of the
                                                            // zombie on X and Z.
                                                            if (bullets[i].pos.Y >= 1)
                                                            {
                                                                if (bullets[i].pos.Y <= 2.5)
                                                                {
                                                                    if (bullets[i].pos.X >= zombies[j].pos.X - 1.25)
                                                                    {
                                                                        if (bullets[i].pos.X <= zombies[j].pos.X + 1.25)
                                                                        {
                                                                            // zombies[j].pos.Y holds the zombie's world Z, so
                                                                            // the bullet's Z is compared with it.
                                                                            if (bullets[i].pos.Z >= zombies[j].pos.Y - 1.25)
                                                                            {
                                                                                if (bullets[i].pos.Z <= zombies[j].pos.Y + 1.25)
                                                                                {
                                                                                    sounds[26].Play();
                                                                                    // Each bullet type does its own damage. A zombie at
                                                                                    // 0 life or below starts dying by stepping dead_time
                                                                                    // down from its value. Every 5th kill within the
                                                                                    // streak timer plays a voice line.
                                                                                    zombies[j].life -= bullets[i].damage;
                                                                                    if (zombies[j].life <= 0)
                                                                                    {
                                                                                        // dead_time is stepped down once here, and the life
                                                                                        // test above keeps a second bullet from counting the
                                                                                        // same kill.
                                                                                        zombies[j].dead_time--;
                                                                                        kill_count++;
                                                                                        // Each kill reloads kill_timer, so kills that come
                                                                                        // closer together than max_kill_timer keep the
                                                                                        // streak going.
                                                                                        kill_timer = max_kill_timer;
                                                                                        if (kill_count > 0)
                                                                                        {
                                                                                            // The line plays at streak counts of 5, 10, 15 and
                                                                                            // so on.
                                                                                            if (kill_count % 5 == 0)
                                                                                            {
                                                                                                Random_Speach(14, 17);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    if (bullets[i].type != "Shuriken")
                                                                                    {
                                                                                        add_stimuli(new Vector2(bullets[i].pos.X, bullets[i].pos.Z), 12);
                                                                                    }
                                                                                    // The bullet is removed at once on a zombie hit.
                                                                                    // This differs from wall hits, which leave it in
                                                                                    // place for 50 frames.
                                                                                    bullets.Remove(bullets[i]);
                                                                                    found = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // The hit bullet was removed, so the outer loop
                                                // stops here, since index i would otherwise skip the
                                                // bullet that moved into its place.
                                                if (found)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // Stored loot more than 100 units from the player is
                                        // removed, and its map cell is cleared to 0, so the spot
                                        // can no longer be searched. At most one entry is removed
                                        // per frame.
                                        for (int i = 0; i < loot_items.Count(); i++)
                                        {
                                            // The test is a square of ±100 on X and Z around the
                                            // player, using each entry's stored world position.
                                            if (loot_items[i].location.X >= camera.cameraPosition.X + 100
                                                || loot_items[i].location.X <= camera.cameraPosition.X - 100
                                                || loot_items[i].location.Z >= camera.cameraPosition.Z + 100
                                                || loot_items[i].location.Z <= camera.cameraPosition.Z - 100)
                                            {
                                                // The cell is found by dividing the stored position
                                                // by 2, as when the spot was searched, so that
                                                // spot's type 6 is cleared to 0.
                                                map[(int)loot_items[i].location.X / 2, (int)loot_items[i].location.Y / 2, (int)loot_items[i].location.Z / 2] = 0;
                                                // Only one entry is removed per frame, because the
                                                // loop stops after a removal.
                                                loot_items.Remove(loot_items[i]);
                                                break;
                                            }
                                        }

                                        // Soldiers live in a fixed table of 5. friends counts the
                                        // active ones and skips the block when it is 0.
                                        if (friends > 0)
                                        {
                                            for (int i = 0; i < soldier_length; i++)
                                            {
                                                if (soldiers[i].on)
                                                {
                                                    // Live soldiers act below, and dead ones fall
                                                    // through to the corpse timer in the else branch.
                                                    if (soldiers[i].life > 0)
                                                    {
                                                        // An idle soldier looks for targets among live
                                                        // zombies. temp_target is reset first, so (-1, -1)
                                                        // afterwards means no zombie was found.
                                                        if (!soldiers[i].attacking)
                                                        {
                                                            soldiers[i].temp_target = new Vector2(-1, -1);
                                                            // While decision_timer is above max_decision_timer,
                                                            // for example after the blocked-step code sets it to
                                                            // max + 20, no zombie search is made.
                                                            if (soldiers[i].decision_timer <= soldiers[i].max_decision_timer)
                                                            {
                                                                for (int j = 0; j < zombie_length; j++)
                                                                {
                                                                    if (zombies[j].on)
                                                                    {
                                                                        if (zombies[j].life > 0)
                                                                        {
                                                                            // Find_Target is called once for every live zombie,
                                                                            // so which one becomes the target is decided inside
                                                                            // Find_Target across these calls.
                                                                            soldiers[i].Find_Target(zombies[j].pos);
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // near is cleared first and set again only when the
                                                            // player is inside the box below.
                                                            soldiers[i].near = false;
                                                            // With no zombie target, a soldier within 8 units of
                                                            // the player follows the player. It is given a new
                                                            // target only when the old one is more than 2 units
                                                            // from the player, with a random offset of -1..1 per
                                                            // axis so soldiers do not stack up.
                                                            if (soldiers[i].temp_target == new Vector2(-1, -1))
                                                            {
                                                                // The box is ±8 units on X and world Z, and
                                                                // soldiers[i].pos.Y holds the soldier's world Z.
                                                                if (camera.cameraPosition.X > soldiers[i].pos.X - 8 && camera.cameraPosition.X < soldiers[i].pos.X + 8
                                                                    && camera.cameraPosition.Z > soldiers[i].pos.Y - 8 && camera.cameraPosition.Z < soldiers[i].pos.Y + 8)
                                                                {
                                                                    // near is true only while the soldier is following
                                                                    // the player, which happens only when no zombie
                                                                    // target was found.
                                                                    soldiers[i].near = true;

                                                                    // A new follow point is chosen only when the old one
                                                                    // is more than 2 units from the player on X or world
                                                                    // Z, so a player standing still does not make
                                                                    // soldiers shuffle.
                                                                    if (soldiers[i].target.X < camera.cameraPosition.X - 2 || soldiers[i].target.X > camera.cameraPosition.X + 2
                                                                        || soldiers[i].target.Y < camera.cameraPosition.Z - 2 || soldiers[i].target.Y > camera.cameraPosition.Z + 2)
                                                                    {
                                                                        // active true lets the step test below run for this
                                                                        // soldier even when moving is false.
                                                                        soldiers[i].active = true;
                                                                        // r.Next(-1, 2) returns -1, 0 or 1, so the target is
                                                                        // the player's position shifted by whole units. For
                                                                        // example, (10.4, 20.7) can become (9.4, 21.7).
                                                                        Vector2 me = new Vector2(camera.cameraPosition.X + soldiers[i].r.Next(-1, 2), camera.cameraPosition.Z + soldiers[i].r.Next(-1, 2));
                                                                        soldiers[i].target = me;
                                                                        // The follow point is also passed to Find_Target,
                                                                        // the same call used for zombies.
                                                                        soldiers[i].Find_Target(me);
                                                                    }
                                                                    // The greeting voice line plays at most once per
                                                                    // 2000 frames, and only when level_timer is 0.
                                                                    if (soldier_hi == 0 && level_timer == 0)
                                                                    {
                                                                        Random_Sound(63, 70);
                                                                        // soldier_hi counts down by one each live frame, so
                                                                        // 2000 frames pass before the next greeting.
                                                                        soldier_hi = 2000;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // camera_x and camera_z are shared fields, reused
                                                                    // here after the player and bullet maths, and these
                                                                    // values feed only the parking search below.
                                                                    camera_x = (int)((soldiers[i].pos.X - (soldiers[i].pos.X % 2)) / 2);
                                                                    camera_z = (int)((soldiers[i].pos.Y - (soldiers[i].pos.Y % 2)) / 2);
                                                                    // A soldier that is too far away (more than range *
                                                                    // 2) is parked. It becomes a count in map layer 1 of
                                                                    // a nearby free cell: 100 for the first soldier, and
                                                                    // one more for each soldier added to a cell already
                                                                    // at 100 or above. The soldier is then turned off.
                                                                    if (soldiers[i].pos.X >= camera.cameraPosition.X + range * 2 || soldiers[i].pos.X <= camera.cameraPosition.X - range * 2
                                                                        || soldiers[i].pos.Y >= camera.cameraPosition.Z + range * 2 || soldiers[i].pos.Y <= camera.cameraPosition.Z - range * 2)
                                                                    {
                                                                        bool found = false;
                                                                        // The 3×3 cells around the soldier are scanned, X in
                                                                        // the outer loop and Z in the inner one, and the
                                                                        // first usable cell takes the soldier.
                                                                        for (int x = camera_x - 1; x < camera_x + 2; x++)
                                                                        {
                                                                            for (int z = camera_z - 1; z < camera_z + 2; z++)
                                                                            {
                                                                                if (x >= 0 && x < max_x && z >= 0 && z < max_z)
                                                                                {
                                                                                    // Layer 1 is the layer the soldier step test reads,
                                                                                    // so a parked count of 100 or more also blocks other
                                                                                    // soldiers there, and bullets treat it as solid.
                                                                                    if (map[x, 1, z] == 0)
                                                                                    {
                                                                                        map[x, 1, z] = 100;
                                                                                        found = true;
                                                                                        break;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (map[x, 1, z] >= 100)
                                                                                        {
                                                                                            // Cells holding 1 to 99 are passed over. When the
                                                                                            // first cell in scan order already holds 100, the
                                                                                            // next soldier parked there makes it 101.
                                                                                            map[x, 1, z] += 1;
                                                                                            found = true;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            if (found)
                                                                            {
                                                                                break;
                                                                            }
                                                                        }
                                                                        // If no free or counting cell is found nearby, the
                                                                        // soldier stays active this frame and the check runs
                                                                        // again next frame.
                                                                        if (found)
                                                                        {
                                                                            // The soldier is turned off only once a cell has
                                                                            // taken it, so no soldier is turned off without a
                                                                            // cell count being raised for it.
                                                                            soldiers[i].on = false;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Update runs for every live soldier that was on at
                                                        // the top of the loop, including one parked just
                                                        // above.
                                                        soldiers[i].Update();
                                                        if (soldiers[i].attacking)
                                                        {
                                                            // A soldier's attack is timed by decision_timer: the
                                                            // swing sound at 25, heard only within 12 units of
                                                            // the player, and the hit at 5.
                                                            if (soldiers[i].decision_timer == 25)
                                                            {
                                                                // The swing sound plays only when the player is
                                                                // inside a ±12 box around the soldier on X and world
                                                                // Z.
                                                                Vector2 camera_2d = new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z);
                                                                if (camera_2d.X < soldiers[i].pos.X + 12 &&
                                                                camera_2d.X > soldiers[i].pos.X - 12 &&
                                                                camera_2d.Y < soldiers[i].pos.Y + 12 &&
                                                                camera_2d.Y > soldiers[i].pos.Y - 12)
                                                                {
                                                                    Random_Sound(27, 30);
                                                                }
                                                            }
                                                            if (soldiers[i].decision_timer == 5)
                                                            {
                                                                for (int j = 0; j < zombie_length; j++)
                                                                {
                                                                    if (zombies[j].on)
                                                                    {
                                                                        if (zombies[j].life > 0)
                                                                        {
                                                                            // Each strike damages at most one zombie, the first
                                                                            // one in zombie order that hit_target accepts. Its
                                                                            // noise and hit sound come from the soldier's
                                                                            // position.
                                                                            if (soldiers[i].hit_target(zombies[j].pos))
                                                                            {
                                                                                // The noise is centred on the soldier, not on the
                                                                                // zombie, with range 12.
                                                                                add_stimuli(soldiers[i].pos, 12);
                                                                                Vector2 camera_2d = new Vector2(camera.cameraPosition.X, camera.cameraPosition.Z);
                                                                                if (camera_2d.X < soldiers[i].pos.X + 12 &&
                                                                                    camera_2d.X > soldiers[i].pos.X - 12 &&
                                                                                    camera_2d.Y < soldiers[i].pos.Y + 12 &&
                                                                                    camera_2d.Y > soldiers[i].pos.Y - 12)
                                                                                {
                                                                                    Random_Sound(4, 7);
                                                                                }
                                                                                // A soldier strike always does 1 damage, and kills
                                                                                // made this way do not count toward kill_count.
                                                                                zombies[j].life--;
                                                                                if (zombies[j].life <= 0)
                                                                                {
                                                                                    zombies[j].dead_time--;
                                                                                }
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A moving soldier's next step is tested against
                                                            // solid cells in layer 1 around it. Being outside
                                                            // the map bounds also counts as blocked.
                                                            if (soldiers[i].moving || soldiers[i].active)
                                                            {
                                                                camera_x = (int)((soldiers[i].pos.X - (soldiers[i].pos.X % 2)) / 2);
                                                                camera_z = (int)((soldiers[i].pos.Y - (soldiers[i].pos.Y % 2)) / 2);
                                                                // Future_position is given a step of speed along -Z,
                                                                // and the X and Z of its result are tested against
                                                                // the neighbouring cells below.
                                                                Vector3 future_pos = soldiers[i].Future_position(new Vector3(0, 0, -soldiers[i].speed));
                                                                bool found = false;
                                                                for (int x = camera_x - 1; x < camera_x + 2; x++)
                                                                {
                                                                    // Only layer 1 is tested, the same layer that parked
                                                                    // soldiers are written into.
                                                                    for (int y = 1; y < 2; y++)
                                                                    {
                                                                        for (int z = camera_z - 1; z < camera_z + 2; z++)
                                                                        {
                                                                            if (x >= 0 && x < max_x && z >= 0 && z < max_z)
                                                                            {
                                                                                if (map[x, y, z] > 0 || soldiers[i].pos.X < 0
                                                                                    || soldiers[i].pos.Y < 0
                                                                                    || soldiers[i].pos.X > max_x * 2
                                                                                    || soldiers[i].pos.Y > max_z * 2)
                                                                                {
                                                                                    // Soldiers use a margin of 1.25 on X and Z, a
                                                                                    // quarter unit wider than the 1 used for bullets.
                                                                                    if (future_pos.X >= x * 2 - 1.25)
                                                                                    {
                                                                                        if (future_pos.X <= x * 2 + 1.25)
                                                                                        {
                                                                                            if (future_pos.Z >= z * 2 - 1.25)
                                                                                            {
                                                                                                if (future_pos.Z <= z * 2 + 1.25)
                                                                                                {
                                                                                                    // When blocked, the soldier backs off along its
                                                                                                    // target direction, waits 20 frames longer than its
                                                                                                    // decision delay, and picks a random target within
                                                                                                    // ±10 on each axis.
                                                                                                    soldiers[i].decision_timer = soldiers[i].max_decision_timer + 20;
                                                                                                    // Backing off subtracts the vector to the target,
                                                                                                    // scaled by speed. For example, a target 10 units
                                                                                                    // ahead with speed 0.1 moves the soldier 1 unit
                                                                                                    // back.
                                                                                                    soldiers[i].pos -= (soldiers[i].target - soldiers[i].pos) * soldiers[i].speed;
                                                                                                    Random rand = new Random();
                                                                                                    // rand.Next(-10, 11) gives -10 to 10, so the new
                                                                                                    // target lies in a 21 by 21 square around the
                                                                                                    // backed-off position.
                                                                                                    soldiers[i].target = new Vector2(soldiers[i].pos.X + rand.Next(-10, 11), soldiers[i].pos.Y + rand.Next(-10, 11));
                                                                                                    // target_leftrightRot is set to the current heading,
                                                                                                    // and the heading itself changes only if the second
                                                                                                    // check below finds the new step clear.
                                                                                                    soldiers[i].target_leftrightRot = soldiers[i].leftrightRot;
                                                                                                    future_pos = soldiers[i].Future_position(new Vector3(0, 0, -soldiers[i].speed));
                                                                                                    // The new heading is checked once more. The soldier
                                                                                                    // turns toward the new target and keeps moving only
                                                                                                    // if that step is clear. If it is still blocked, it
                                                                                                    // stays turned away until a later frame.
                                                                                                    if (future_pos.X >= x * 2 - 1.25)
                                                                                                    {
                                                                                                        if (future_pos.X <= x * 2 + 1.25)
                                                                                                        {
                                                                                                            if (future_pos.Z >= z * 2 - 1.25)
                                                                                                            {
                                                                                                                if (future_pos.Z <= z * 2 + 1.25)
                                                                                                                {
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // This branch and the three like it run whenever the
                                                                                                                    // new step misses this cell on any side. Only a step
                                                                                                                    // inside the cell on all four bounds leaves the
                                                                                                                    // soldier turned away.
                                                                                                                    Vector2 direction = soldiers[i].target - soldiers[i].pos;
                                                                                                                    direction.Normalize();
                                                                                                                    // Math.Atan2(direction.Y, direction.X) gives the
                                                                                                                    // heading in radians, from -π to π, measured from +X
                                                                                                                    // toward +world Z. Normalising first does not change
                                                                                                                    // the angle.
                                                                                                                    soldiers[i].leftrightRot = (float)Math.Atan2(direction.Y, direction.X);
                                                                                                                    soldiers[i].moving = true;
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                Vector2 direction = soldiers[i].target - soldiers[i].pos;
                                                                                                                direction.Normalize();
                                                                                                                soldiers[i].leftrightRot = (float)Math.Atan2(direction.Y, direction.X);
                                                                                                                soldiers[i].moving = true;

                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            Vector2 direction = soldiers[i].target - soldiers[i].pos;
                                                                                                            direction.Normalize();
                                                                                                            soldiers[i].leftrightRot = (float)Math.Atan2(direction.Y, direction.X);
                                                                                                            soldiers[i].moving = true;
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        Vector2 direction = soldiers[i].target - soldiers[i].pos;
                                                                                                        direction.Normalize();
                                                                                                        soldiers[i].leftrightRot = (float)Math.Atan2(direction.Y, direction.X);
                                                                                                        soldiers[i].moving = true;
                                                                                                    }
                                                                                                    // found stops all three cell loops after the first
                                                                                                    // blocking cell, so a blocked step is handled once
                                                                                                    // per frame.
                                                                                                    found = true;
                                                                                                    break;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        if (found)
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (found)
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A dead soldier counts decision_timer down as a
                                                        // corpse timer. When it reaches 0 the slot is freed
                                                        // and friends goes down by one.
                                                        soldiers[i].decision_timer--;
                                                        if (soldiers[i].decision_timer <= 0)
                                                        {
                                                            soldiers[i].on = false;
                                                            // friends goes down only here, when a dead soldier's
                                                            // slot is freed.
                                                            friends--;
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                    }
                                }
                            }
                        }
                    }
                }
            }
            // base.Update must run on every path so XNA components and GamerServices keep
            // updating.
            base.Update(gameTime);
        }

    }
}
