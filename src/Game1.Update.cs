/*
 * Runs one frame of the game as a state machine spread over shared fields of Game1. Nothing
 * happens until a one-time content load on the fourth call. After that, a storage selector that is
 * still open freezes all input and game logic. Otherwise one mode branch runs per frame, chosen in
 * this order: the trial tutorial, the local-play warning, the join menu, and then either skin
 * selection or the network path. The network path covers the lobby with its solo minigame, the
 * match, the results screen, and finding or creating a session. Modes hand off by setting flags
 * such as menu, warning, tutorial, select_skins and start_level, which the next frame reads. Each
 * active camera's pad state is sampled at the start of the frame and copied to previous at the
 * end, so button checks in between can compare this frame with the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace Test_Multiplayer_Shooter
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Per-frame entry point called by the framework. The branches are exclusive, so a frame
        /// spent in the menu runs no match simulation, and the reverse holds too. base.Update runs
        /// at the very end, after every branch, including frames where the selector is open or
        /// content has not loaded yet.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // The current keyboard state becomes the old one before a fresh read, so the pair
            // always spans this frame and the one before.
            oldKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();
            // While game_load is false the rest of Update is skipped entirely. No mode logic can
            // touch a texture, model, sound or camera before the batch below has assigned it.
            if (!game_load)
            {
                load_frames += 1;
                // Assets load on the fourth call to Update (load_frames reaches 4), all in a single
                // frame.
                if (load_frames > 3)
                {
                    slow = Content.Load<Texture2D>("slow");
                    title = Content.Load<Texture2D>("title");
                    // Both gamer picture slots start as the black texture. Joining a player in the
                    // menu replaces a slot with that gamer's profile picture, and the resets later
                    // in this method set the slots to null.
                    gamer_picture[0] = Content.Load<Texture2D>("black");
                    gamer_picture[1] = gamer_picture[0];
                    a_button = Content.Load<Texture2D>("a_button");
                    // All five tutorial message lines start empty. Every tutorial step later
                    // overwrites all five, using empty strings for the lines it leaves blank.
                    for (int i = 0; i < 5; i += 1)
                    {
                        tut_message[i] = "";
                    }
                    graphic_unlock = Content.Load<Texture2D>("graphic_unlock");
                    breaker = Content.Load<Model>("break");
                    mark = Content.Load<Model>("mark");
                    beam_texture = Content.Load<Texture2D>("beam_texture");
                    sticks = Content.Load<Texture2D>("stick1");
                    bloodred = Content.Load<Texture2D>("bloodred");
                    black = Content.Load<Texture2D>("black");
                    transparent_block = Content.Load<Texture2D>("transparent_block");
                    // Index 0 is the menu track and index 1 the match track. new_music holds one
                    // of these indices, and switch_music makes the next frame start it.
                    songs[0] = Content.Load<Song>("lounge");
                    songs[1] = Content.Load<Song>("battle");
                    // Indices used in this method: 0 plays on a power-3 launch, 2 when a lobby
                    // bullet breaks a block, 3 on a lobby crash or a lost match, 4 on a won match,
                    // and 5 when a player or tutorial dummy falls.
                    sounds[0] = Content.Load<SoundEffect>("jump_sound");
                    sounds[1] = Content.Load<SoundEffect>("shot_sound");
                    sounds[2] = Content.Load<SoundEffect>("pop_sound");
                    sounds[3] = Content.Load<SoundEffect>("lost_sound");
                    sounds[4] = Content.Load<SoundEffect>("win_sound");
                    sounds[5] = Content.Load<SoundEffect>("death_sound");
                    // These are indexed by power_type. A clip plays when someone picks up the
                    // power, and again through sound_timer 30 frames after sound_played is set
                    // during a match.
                    power_sounds[0] = Content.Load<SoundEffect>("enemy_has");
                    power_sounds[1] = Content.Load<SoundEffect>("xray");
                    power_sounds[2] = Content.Load<SoundEffect>("camoflage");
                    power_sounds[3] = Content.Load<SoundEffect>("blastoff");
                    power_sounds[4] = Content.Load<SoundEffect>("multishot");
                    power_sounds[5] = Content.Load<SoundEffect>("laser");
                    power_sounds[6] = Content.Load<SoundEffect>("vision");
                    power_sounds[7] = Content.Load<SoundEffect>("highjump");
                    power_sounds[8] = Content.Load<SoundEffect>("slowfall");
                    power_sounds[9] = Content.Load<SoundEffect>("restore");
                    power_sounds[10] = Content.Load<SoundEffect>("double");
                    beam = Content.Load<Model>("beam");
                    // These are point thresholds for skins, aligned by index with player_skin. At
                    // the end of a match they are compared with a player's points before and after
                    // the award to detect a newly crossed threshold. Entry 0 is 0, so the first
                    // skin needs no points.
                    color_lock[0] = 0;
                    color_lock[1] = 8;
                    color_lock[2] = 70;
                    color_lock[3] = 140;
                    color_lock[4] = 220;
                    color_lock[5] = 300;
                    color_lock[6] = 380;
                    color_lock[7] = 460;
                    color_lock[8] = 750;
                    color_lock[9] = 1000;
                    color_lock[10] = 1500;
                    color_lock[11] = 2000;
                    color_lock[12] = 2500;
                    color_lock[13] = 3000;
                    color_lock[14] = 3500;
                    color_lock[15] = 4000;
                    color_lock[16] = 4500;
                    color_lock[17] = 5000;
                    color_lock[18] = 5500;
                    // These are point thresholds for models, aligned by index with player_model.
                    // They are checked the same way as color_lock. Entry 0 is 0, so the first
                    // model is free.
                    model_lock[0] = 0;
                    model_lock[1] = 40;
                    model_lock[2] = 100;
                    model_lock[3] = 180;
                    model_lock[4] = 260;
                    model_lock[5] = 340;
                    model_lock[6] = 420;
                    model_lock[7] = 620;
                    model_lock[8] = 800;
                    model_lock[9] = 1250;
                    model_lock[10] = 1750;
                    model_lock[11] = 2250;
                    model_lock[12] = 2750;
                    model_lock[13] = 3250;
                    model_lock[14] = 3750;
                    model_lock[15] = 4250;
                    model_lock[16] = 4750;
                    model_lock[17] = 5250;
                    effect = Content.Load<Effect>("effects");
                    // LoadModel returns the skybox model and fills skyboxTextures through the out
                    // parameter in the same call.
                    skyboxModel = LoadModel("skybox", out skyboxTextures);
                    arm = Content.Load<Texture2D>("arm_cannon");
                    // Nineteen skins are loaded, indices 0 to 18, matching the nineteen color_lock
                    // entries. cam.player_skin picks an index from this array, and the tutorial
                    // dummy uses 2.
                    player_skin[0] = Content.Load<Texture2D>("hex");
                    player_skin[1] = Content.Load<Texture2D>("rust");
                    player_skin[2] = Content.Load<Texture2D>("green");
                    player_skin[3] = Content.Load<Texture2D>("blue");
                    player_skin[4] = Content.Load<Texture2D>("orange");
                    player_skin[5] = Content.Load<Texture2D>("hot_pink");
                    player_skin[6] = Content.Load<Texture2D>("yellow");
                    player_skin[7] = Content.Load<Texture2D>("zebra");
                    player_skin[8] = Content.Load<Texture2D>("flag");
                    player_skin[9] = Content.Load<Texture2D>("dye");
                    player_skin[10] = Content.Load<Texture2D>("boobs");
                    player_skin[11] = Content.Load<Texture2D>("spots");
                    player_skin[12] = Content.Load<Texture2D>("checker");
                    player_skin[13] = Content.Load<Texture2D>("70s");
                    player_skin[14] = Content.Load<Texture2D>("waves");
                    player_skin[15] = Content.Load<Texture2D>("scales");
                    player_skin[16] = Content.Load<Texture2D>("snake");
                    player_skin[17] = Content.Load<Texture2D>("rainbow");
                    player_skin[18] = Content.Load<Texture2D>("goldmesh");
                    // One camera is created per controller index, all with the same start position
                    // and target. When a player joins, the menu reassigns a camera's which field
                    // to the pad that pressed A, so camera slot and pad can differ.
                    camera[0] = new Camera(this, start, target, Vector3.Up, PlayerIndex.One);
                    camera[1] = new Camera(this, start, target, Vector3.Up, PlayerIndex.Two);
                    camera[2] = new Camera(this, start, target, Vector3.Up, PlayerIndex.Three);
                    camera[3] = new Camera(this, start, target, Vector3.Up, PlayerIndex.Four);
                    // The cameras go into the game's Components collection, as well as being
                    // driven directly by check_movement, Jump_Update and Update calls in this
                    // method.
                    Components.Add(camera[0]);
                    Components.Add(camera[1]);
                    Components.Add(camera[2]);
                    Components.Add(camera[3]);
                    model = Content.Load<Model>("basic_cube");
                    sky = Content.Load<Texture2D>("sky");
                    blocktexture[0] = Content.Load<Texture2D>("blue_block");
                    blocktexture[1] = Content.Load<Texture2D>("red_block");
                    blocktexture[2] = Content.Load<Texture2D>("yellow_block");
                    blocktexture[3] = Content.Load<Texture2D>("green_block");
                    blocktexture[4] = Content.Load<Texture2D>("orange_block");
                    blocktexture[5] = Content.Load<Texture2D>("cracked_block");
                    bullet_model = Content.Load<Model>("round_shot");
                    bullet = Content.Load<Texture2D>("bullet");
                    // Eighteen models are loaded, indices 0 to 17, matching the eighteen
                    // model_lock entries. A camera's player_model value indexes this array.
                    player_model[0] = Content.Load<Model>("player3");
                    player_model[1] = Content.Load<Model>("player4");
                    player_model[2] = Content.Load<Model>("player5");
                    player_model[3] = Content.Load<Model>("tripod");
                    player_model[4] = Content.Load<Model>("player6");
                    player_model[5] = Content.Load<Model>("player7");
                    player_model[6] = Content.Load<Model>("player8");
                    player_model[7] = Content.Load<Model>("player9");
                    player_model[8] = Content.Load<Model>("player10");
                    player_model[9] = Content.Load<Model>("snakey");
                    player_model[10] = Content.Load<Model>("king");
                    player_model[11] = Content.Load<Model>("blocky");
                    player_model[12] = Content.Load<Model>("spider");
                    player_model[13] = Content.Load<Model>("helmet");
                    player_model[14] = Content.Load<Model>("square");
                    player_model[15] = Content.Load<Model>("boot");
                    player_model[16] = Content.Load<Model>("spaceship");
                    player_model[17] = Content.Load<Model>("rocket");
                    // Set only after every load above has finished, so from the next frame on the
                    // else branch runs and the load block never runs again.
                    game_load = true;
                }
            }
            else
            {
                // Music changes are deferred through this flag. Any branch can set new_music and
                // switch_music, and the change takes effect at the top of the following frame.
                // Stopping before playing makes sure only one song runs, and IsRepeating loops it.
                if (switch_music)
                {
                    switch_music = false;
                    MediaPlayer.Stop();
                    MediaPlayer.Play(songs[new_music]);
                    MediaPlayer.IsRepeating = true;
                }
                // result is the async handle from StorageDevice.BeginShowSelector. know_device is
                // set when a selector was requested for a joined player, and both conditions gate
                // save and load here.
                if (result != null && know_device)
                {
                    // A save runs only once the selector call has completed and a winner has been
                    // chosen on the results screen. It writes camera[winner] to the remembered
                    // device.
                    if (GameSaveRequested && result.IsCompleted)
                    {
                        if (Remember_Device != null && Remember_Device.IsConnected)
                        {
                            DoSaveGame(Remember_Device, camera[winner]);
                        }
                        else
                        {
                            // The remembered device is gone or was never chosen, so storage state
                            // is cleared. With know_device false, no further saves are requested
                            // after later matches.
                            know_device = false;
                            Remember_Device = null;
                            result = null;
                            ask_once = true;
                        }
                        GameSaveRequested = false;
                    }
                    // The load branch runs at most once per selector call, because
                    // GameLoadRequested is cleared afterwards even when the user cancelled or
                    // chose no device.
                    if (GameLoadRequested && result.IsCompleted)
                    {
                        // EndShowSelector must be paired with the completed BeginShowSelector
                        // handle. Waiting on the handle first is immediate here, because
                        // IsCompleted is already true.
                        result.AsyncWaitHandle.WaitOne();
                        StorageDevice device = StorageDevice.EndShowSelector(result);
                        result.AsyncWaitHandle.Close();
                        if (device != null && device.IsConnected)
                        {
                            Remember_Device = device;
                            // change_player still points at the slot that joined when the selector
                            // opened. The menu, which reassigns it, cannot run while selector_open
                            // holds everything paused, and this block runs before the menu on the
                            // completing frame.
                            DoLoadGame(device, ref camera[change_player]);
                        }
                        GameLoadRequested = false;
                    }
                }
                // selector_open is true only while a storage selector is still open. All input and
                // game logic pauses until it completes.
                bool selector_open = false;
                if (result != null)
                {
                    if (!result.IsCompleted)
                    {
                        selector_open = true;
                    }
                    else
                    {
                        selector_open = false;
                    }
                }
                if (!selector_open)
                {
                    // Pad states are refreshed only for active cameras and only while no tutorial
                    // message is on screen. While a message shows, current stays frozen, so held
                    // buttons do not register as new presses afterwards.
                    for (int i = 0; i < camera.Count(); i += 1)
                    {
                        if (camera[i].active && !show_tut)
                        {
                            camera[i].current = GamePad.GetState(camera[i].which);
                        }
                    }
                    if (tutorial)
                    {
                        // The title rotation advances by 0.01 radians per frame and wraps to 0
                        // after a full turn of 2π. That takes about 629 frames.
                        rotate_title += .01f;
                        if (rotate_title > Math.PI * 2)
                        {
                            rotate_title = 0;
                        }
                        if (!show_tut)
                        {
                            // temp_cameras holds the tutorial's dummy opponents. They get
                            // collision and jump processing but can never walk.
                            foreach (Camera cam in temp_cameras)
                            {
                                check_movement(cam);
                                cam.can_move_left = false;
                                cam.can_move_forward = false;
                                cam.can_move_back = false;
                                cam.can_move_right = false;
                                // Clearing jumping both before and after Jump_Update keeps a dummy
                                // from ever holding a jump count between frames.
                                cam.jumping = 0;
                                cam.Jump_Update();
                                cam.jumping = 0;
                                // A dummy that drops below Y = -10 counts as killed. It spawns the
                                // same kind-0 particle the match uses for eliminations and plays
                                // the death sound.
                                if (cam.cameraPosition.Y < -10)
                                {
                                    Particle new_particle = new Particle(0, null, cam.cameraPosition, 0, 0, null);
                                    particles.Add(new_particle);
                                    sounds[5].Play();
                                    // Removing from temp_cameras while enumerating it would make
                                    // the next MoveNext throw InvalidOperationException. The break
                                    // leaves the loop at once, so at most one dummy is removed per
                                    // frame.
                                    temp_cameras.Remove(cam);
                                    break;
                                }
                            }
                            // The local player is processed in the same order as in the match:
                            // jump, movement and collision, then the camera's own Update. Bullets,
                            // block collisions and particles follow as shared world steps.
                            camera[0].Jump_Update();
                            check_movement(camera[0]);
                            camera[0].Update(gameTime);
                            move_bullets();
                            check_collision();
                            move_particles();
                            // power_available means the pickup is still in the world. The first
                            // camera to enter its box takes it, which turns power_available off
                            // and sets has_power on that camera.
                            if (power_available)
                            {
                                // The pickup zone is a box around power_pos, 2 units each way. Y
                                // uses strict bounds and X and Z are inclusive. For example, with
                                // power_pos at (90, 8, 107), a player at (91, 9.5, 105) is inside
                                // it.
                                if (camera[0].cameraPosition.Y > power_pos.Y - 2 && camera[0].cameraPosition.Y < power_pos.Y + 2 && camera[0].cameraPosition.X >= power_pos.X - 2 && camera[0].cameraPosition.X <= power_pos.X + 2 && camera[0].cameraPosition.Z >= power_pos.Z - 2 && camera[0].cameraPosition.Z <= power_pos.Z + 2)
                                {
                                    // Power type 3 launches the player at once: jumping is set to
                                    // six times jump_max, the view pitches down to -1.3 radians,
                                    // and falling is cleared. The jump sound plays on top of the
                                    // power's own clip.
                                    if (power_type == 3)
                                    {
                                        camera[0].jumping = camera[0].jump_max * 6;
                                        camera[0].updownRot = -1.3f;
                                        camera[0].falling = false;
                                        sounds[0].Play();
                                    }
                                    power_available = false;
                                    camera[0].has_power = true;
                                    power_sounds[power_type].Play();
                                }
                            }
                            // Falling past Y = -50 restarts the course. The player returns to (6,
                            // 8, 6), every block is reactivated, bullets are cleared, and a fresh
                            // type-7 pickup waits at (90, 8, 107). tut is left unchanged, so the
                            // lesson resumes where it was.
                            if (camera[0].cameraPosition.Y < -50)
                            {
                                power_type = 7;
                                power_pos = new Vector3(90, 8, 107);
                                power_available = true;
                                camera[0].has_power = false;
                                camera[0].cameraPosition = new Vector3(6, 8, 6);
                                bullets.Clear();
                                foreach (Block blocker in blocks)
                                {
                                    blocker.active = true;
                                }
                                show_tut = true;
                                tut_message[0] = "Falling like that would mean a loss in";
                                tut_message[1] = "a normal game, but that's why we're";
                                tut_message[2] = "here practicing!";
                                tut_message[3] = "";
                                tut_message[4] = "";
                            }
                            // tut is the step counter of the lesson. Each step waits for a
                            // condition, usually standing still (not falling, jumping at 0) past a
                            // coordinate, then shows a message and advances. Step 0 fires on the
                            // first frame the player is grounded.
                            if (tut == 0 && !camera[0].falling)
                            {
                                show_tut = true;
                                tut_message[0] = "Welcome to Block King!";
                                tut_message[1] = "You're playing the trial, so I'll assume";
                                tut_message[2] = "you are new at this. Let's begin by";
                                tut_message[3] = "jumping to the platform above you with";
                                tut_message[4] = "the A Button. Go on, try it!";
                                tut = 1;
                            }
                            // Step 1 to 2 needs the player to have landed at X of at least 14
                            // after the jump to the upper platform.
                            if (tut == 1 && !camera[0].falling && camera[0].cameraPosition.X >= 14 && camera[0].jumping == 0)
                            {
                                show_tut = true;
                                tut_message[0] = "Nice jumping!";
                                tut_message[1] = "But can you shoot as well?";
                                tut_message[2] = "Press the Right Trigger to blast a hole";
                                tut_message[3] = "in the yellow blocks in front of you";
                                tut_message[4] = "and move past them.";
                                tut = 2;
                            }
                            // Step 2 to 3 needs a grounded position at X of at least 22, past the
                            // yellow blocks that must be shot away first.
                            if (tut == 2 && !camera[0].falling && camera[0].cameraPosition.X >= 22 && camera[0].jumping == 0)
                            {
                                show_tut = true;
                                tut_message[0] = "I think you're getting the hang of this.";
                                tut_message[1] = "Look to your right and below for a";
                                tut_message[2] = "large, green platform. Try jumping to";
                                tut_message[3] = "it. But be careful! It's a long way";
                                tut_message[4] = "down...";
                                tut = 3;
                            }
                            // Reaching Z of at least 16 on the lower platform restores every
                            // block, so the shot-out wall is whole again. It also brings in the
                            // dummy opponent.
                            if (tut == 3 && !camera[0].falling && camera[0].cameraPosition.Z >= 16 && camera[0].jumping == 0)
                            {
                                foreach (Block blocker in blocks)
                                {
                                    blocker.active = true;
                                }
                                // The dummy stands at (34, 16, 32) with model 0 and skin 2. It
                                // uses PlayerIndex.One only as a constructor argument and is never
                                // read from a pad.
                                Camera new_camera = new Camera(this, new Vector3(34, 16, 32), target, Vector3.Up, PlayerIndex.One);
                                new_camera.active = true;
                                new_camera.player_model = 0;
                                new_camera.player_skin = 2;
                                temp_cameras.Add(new_camera);
                                show_tut = true;
                                tut_message[0] = "Good job!";
                                tut_message[1] = "But wait, a player is near you! Shoot";
                                tut_message[2] = "the ground beneath his feet to kill him.";
                                tut_message[3] = "";
                                tut_message[4] = "";
                                tut = 4;
                            }
                            // Step 4 completes only when the dummy list is empty, which happens
                            // through the Y < -10 removal above after its ground is shot away.
                            if (tut == 4 && temp_cameras.Count == 0)
                            {
                                show_tut = true;
                                tut_message[0] = "That's how easy it is to kill someone in";
                                tut_message[1] = "Block King. By being the last person";
                                tut_message[2] = "left alive, you win the game, earn points,";
                                tut_message[3] = "and unlock new models/skins which you";
                                tut_message[4] = "can then show off in multiplayer.";
                                tut = 5;
                            }
                            // Steps 5 to 10 chain coordinate checks along the course: Z of at
                            // least 34, then X of at least 48, then Z of at least 102, then X of
                            // at least 72, then Y of at least 10 after the power-up jump, and
                            // finally Y of at least 40.
                            if (tut == 5 && !camera[0].falling && camera[0].cameraPosition.Z >= 34 && camera[0].jumping == 0)
                            {

                                show_tut = true;
                                tut_message[0] = "The blocks ahead look difficult to";
                                tut_message[1] = "traverse. Think you can make it without";
                                tut_message[2] = "falling? It's a lot harder when 7 other";
                                tut_message[3] = "people are shooting at you! So get";
                                tut_message[4] = "used to moving fast and safely.";
                                tut = 6;
                            }
                            if (tut == 6 && !camera[0].falling && camera[0].jumping == 0 && camera[0].cameraPosition.X >= 48)
                            {
                                show_tut = true;
                                tut_message[0] = "While it's good to shoot down the other";
                                tut_message[1] = "players, the #1 cause of death in Block";
                                tut_message[2] = "King is from not watching where you're";
                                tut_message[3] = "going. In the chaos of an 8 player";
                                tut_message[4] = "battle you can easily lose your footing.";
                                tut = 7;
                            }
                            if (tut == 11)
                            {
                                // Teardown returns to the menu with no players joined. Clearing
                                // tutorial and warning and setting menu lets the menu branch take
                                // over on the next frame.
                                tutorial = false;
                                menu = true;
                                gamer_picture[0] = null;
                                gamer_picture[1] = null;
                                blocks.Clear();
                                bullets.Clear();
                                particles.Clear();
                                temp_cameras.Clear();
                                camera[0].play_death_sound = false;
                                camera[1].play_death_sound = false;
                                camera[2].play_death_sound = false;
                                camera[3].play_death_sound = false;
                                camera[0].active = false;
                                camera[1].active = false;
                                camera[2].active = false;
                                camera[3].active = false;
                                gamer_tag.Clear();
                                is_alive.Clear();
                                gamer_viewports[0] = null;
                                gamer_viewports[1] = null;
                                gamer_viewports[2] = null;
                                gamer_viewports[3] = null;
                                gamer_viewports_index[0] = 0;
                                gamer_viewports_index[1] = 0;
                                gamer_viewports_index[2] = 0;
                                gamer_viewports_index[3] = 0;
                                nextPlayer = 0;
                                firstPlayer = false;
                                secondPlayer = false;
                                thirdPlayer = false;
                                fourthPlayer = false;
                                warning = false;
                            }
                            if (tut == 7 && !camera[0].falling && camera[0].jumping == 0 && camera[0].cameraPosition.Z >= 102)
                            {
                                show_tut = true;
                                tut_message[0] = "You've experienced .01% of Block King.";
                                tut_message[1] = "To get the other 99.99%, go look under";
                                tut_message[2] = "your sofa for 4 quarters and buy this";
                                tut_message[3] = "game. Or from the main menu you can";
                                tut_message[4] = "play local games until trial expires.";
                                tut = 8;
                            }
                            if (tut == 8 && !camera[0].falling && camera[0].jumping == 0 && camera[0].cameraPosition.Z >= 102 && camera[0].cameraPosition.X >= 72)
                            {
                                show_tut = true;
                                tut_message[0] = "See that Power Up ahead of you? Grab";
                                tut_message[1] = "it so you can make the jump ahead.";
                                tut_message[2] = "";
                                tut_message[3] = "";
                                tut_message[4] = "";
                                tut = 9;
                            }
                            if (tut == 9 && !camera[0].falling && camera[0].jumping == 0 && camera[0].cameraPosition.Y >= 10)
                            {
                                show_tut = true;
                                tut_message[0] = "There are 9 power ups in Block King.";
                                tut_message[1] = "Each one either gives you an";
                                tut_message[2] = "advantage in battle or a disadvantage";
                                tut_message[3] = "for your opponents.";
                                tut_message[4] = "Try jumping to the platform above you.";
                                tut = 10;
                            }
                            // Setting tut to 11 together with show_tut means the teardown block
                            // above waits until the player dismisses this last message with Y. The
                            // !show_tut branch that holds it does not run again until then.
                            if (tut == 10 && !camera[0].falling && camera[0].jumping == 0 && camera[0].cameraPosition.Y >= 40)
                            {
                                show_tut = true;
                                tut_message[0] = "The only thing left for you to do now";
                                tut_message[1] = "is to go find a local swimming pool, go";
                                tut_message[2] = "to the diving end, and look for quarters.";
                                tut_message[3] = "Find four quarters and buy this game! The";
                                tut_message[4] = "8 player battles are EPIC.";
                                tut = 11;
                            }
                        }
                        else
                        {
                            // While a message is on screen the local player cannot move. Its pad
                            // is read directly here, because current is frozen during show_tut,
                            // and pressing Y resumes play.
                            camera[0].can_move_back = false;
                            camera[0].can_move_forward = false;
                            camera[0].can_move_left = false;
                            camera[0].can_move_right = false;
                            if (GamePad.GetState(camera[0].which).Buttons.Y == ButtonState.Pressed)
                            {
                                show_tut = false;
                            }
                        }
                    }
                    else if (warning)
                    {
                        // The warning screen stands for local-only play. trial_mode being true
                        // makes the match skip all network sends, voice and remote bookkeeping.
                        trial_mode = true;
                        for (int i = 0; i < gamer_viewports.Count(); i += 1)
                        {
                            // Only the first joined player (first_pad) can answer the warning. The
                            // loop always exits at index 0 through break or by falling through, so
                            // it acts as a single check.
                            if (gamer_viewports[0] != null)
                            {
                                // Back cancels the warning and undoes every join, returning the
                                // menu to an empty state. menu stays true, so the next frame shows
                                // the join screen again.
                                if (GamePad.GetState(first_pad).Buttons.Back == ButtonState.Pressed)
                                {
                                    warning = false;
                                    trial_mode = false;
                                    camera[0].second_jump = 0;
                                    camera[1].second_jump = 0;
                                    camera[2].second_jump = 0;
                                    camera[3].second_jump = 0;
                                    gamer_picture[0] = null;
                                    gamer_picture[1] = null;
                                    camera[0].inverted = false;
                                    camera[1].inverted = false;
                                    camera[2].inverted = false;
                                    camera[3].inverted = false;
                                    camera[0].active = false;
                                    camera[1].active = false;
                                    camera[2].active = false;
                                    camera[3].active = false;
                                    camera[0].play_death_sound = false;
                                    camera[1].play_death_sound = false;
                                    camera[2].play_death_sound = false;
                                    camera[3].play_death_sound = false;
                                    gamer_tag.Clear();
                                    is_alive.Clear();
                                    gamer_viewports[0] = null;
                                    gamer_viewports[1] = null;
                                    gamer_viewports[2] = null;
                                    gamer_viewports[3] = null;
                                    gamer_viewports_index[0] = 0;
                                    gamer_viewports_index[1] = 0;
                                    gamer_viewports_index[2] = 0;
                                    gamer_viewports_index[3] = 0;
                                    nextPlayer = 0;
                                    firstPlayer = false;
                                    secondPlayer = false;
                                    thirdPlayer = false;
                                    fourthPlayer = false;
                                    break;
                                }
                                else if (GamePad.GetState(first_pad).Buttons.A == ButtonState.Pressed)
                                {
                                    warning = false;
                                    menu = false;
                                    select_skins = true;
                                    for (int i2 = 0; i2 < 4; i2 += 1)
                                    {
                                        camera[i2].jumping = 0;
                                        camera[i2].leftrightRot = 0;
                                        camera[i2].updownRot = 0;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (menu)
                    {
                        // Fewer signed-in gamers than joined players means someone signed out.
                        // Every join is undone rather than guessing which slot left.
                        if (Gamer.SignedInGamers.Count < nextPlayer)
                        {
                            camera[0].second_jump = 0;
                            camera[1].second_jump = 0;
                            camera[2].second_jump = 0;
                            camera[3].second_jump = 0;
                            gamer_picture[0] = null;
                            gamer_picture[1] = null;
                            gamer_viewports[0] = null;
                            gamer_viewports[1] = null;
                            gamer_viewports[2] = null;
                            gamer_viewports[3] = null;
                            camera[0].inverted = false;
                            camera[1].inverted = false;
                            camera[2].inverted = false;
                            camera[3].inverted = false;
                            camera[0].active = false;
                            camera[1].active = false;
                            camera[2].active = false;
                            camera[3].active = false;
                            camera[0].gamer = null;
                            camera[1].gamer = null;
                            camera[2].gamer = null;
                            camera[3].gamer = null;
                            firstPlayer = false;
                            secondPlayer = false;
                            thirdPlayer = false;
                            fourthPlayer = false;
                            nextPlayer = 0;
                        }
                        // The menu always clears trial_mode, so only the warning path turns it
                        // back on for the next run.
                        trial_mode = false;
                        // Returning from a match while the battle track is playing queues the menu
                        // track for the next frame.
                        if (new_music == 1)
                        {
                            new_music = 0;
                            switch_music = true;
                        }
                        // change_player snapshots the join count before this frame's join checks.
                        // The storage code compares it with nextPlayer to see whether someone just
                        // joined, and uses it as that player's camera slot.
                        change_player = nextPlayer;
                        // Joins are limited to two players, so nextPlayer stays at 0 or 1 inside
                        // this block. That keeps the gamer_picture, profile and ImageStream
                        // indices in range.
                        if (nextPlayer < 2)
                        {
                            // The else-if chain accepts at most one join per frame, checking pads
                            // One to Four in order. The first/second/third/fourthPlayer flags keep
                            // the same pad from joining twice.
                            if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed && !firstPlayer)
                            {
                                // A pad with no signed-in profile cannot join. Instead the sign-in
                                // guide opens with one pane, limited to online profiles, unless
                                // the guide is already showing.
                                SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.One];
                                if (g != null)
                                {
                                    camera[nextPlayer].gamer = g;
                                    camera[nextPlayer].active = true;
                                    camera[nextPlayer].which = PlayerIndex.One;
                                    if (nextPlayer == 0)
                                    {
                                        first_pad = PlayerIndex.One;
                                    }
                                    gamer_viewports[nextPlayer] = g;
                                    firstPlayer = true;
                                    // The profile is fetched only at join time. Its gamer picture
                                    // stream is decoded into a texture for the slot the player
                                    // takes.
                                    profile[nextPlayer] = g.GetProfile();
                                    ImageStream[nextPlayer] = profile[nextPlayer].GetGamerPicture();
                                    gamer_picture[nextPlayer] = Texture2D.FromStream(GraphicsDevice, ImageStream[nextPlayer]);
                                    nextPlayer += 1;
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                            }
                            else if (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed && !secondPlayer)
                            {
                                SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.Two];
                                if (g != null)
                                {
                                    camera[nextPlayer].gamer = g;
                                    camera[nextPlayer].active = true;
                                    camera[nextPlayer].which = PlayerIndex.Two;
                                    if (nextPlayer == 0)
                                    {
                                        first_pad = PlayerIndex.Two;
                                    }
                                    gamer_viewports[nextPlayer] = g;
                                    secondPlayer = true;
                                    profile[nextPlayer] = g.GetProfile();
                                    ImageStream[nextPlayer] = profile[nextPlayer].GetGamerPicture();
                                    gamer_picture[nextPlayer] = Texture2D.FromStream(GraphicsDevice, ImageStream[nextPlayer]);
                                    nextPlayer += 1;
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                            }
                            else if (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed && !thirdPlayer)
                            {
                                SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.Three];
                                if (g != null)
                                {
                                    camera[nextPlayer].gamer = g;
                                    camera[nextPlayer].active = true;
                                    camera[nextPlayer].which = PlayerIndex.Three;
                                    if (nextPlayer == 0)
                                    {
                                        first_pad = PlayerIndex.Three;
                                    }
                                    gamer_viewports[nextPlayer] = g;
                                    thirdPlayer = true;
                                    profile[nextPlayer] = g.GetProfile();
                                    ImageStream[nextPlayer] = profile[nextPlayer].GetGamerPicture();
                                    gamer_picture[nextPlayer] = Texture2D.FromStream(GraphicsDevice, ImageStream[nextPlayer]);
                                    nextPlayer += 1;
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                            }
                            else if (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed && !fourthPlayer)
                            {
                                SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.Four];
                                if (g != null)
                                {
                                    camera[nextPlayer].gamer = g;
                                    camera[nextPlayer].active = true;
                                    camera[nextPlayer].which = PlayerIndex.Four;
                                    if (nextPlayer == 0)
                                    {
                                        first_pad = PlayerIndex.Four;
                                    }
                                    gamer_viewports[nextPlayer] = g;
                                    fourthPlayer = true;
                                    profile[nextPlayer] = g.GetProfile();
                                    ImageStream[nextPlayer] = profile[nextPlayer].GetGamerPicture();
                                    gamer_picture[nextPlayer] = Texture2D.FromStream(GraphicsDevice, ImageStream[nextPlayer]);
                                    nextPlayer += 1;
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                            }
                        }
                        // Trial mode never opens the storage selector. Elsewhere, a newly joined
                        // player signed in to Live and not a guest gets an async device selector,
                        // and its result is picked up at the top of Update.
                        if (change_player != nextPlayer && !Guide.IsTrialMode)
                        {
                            if (Gamer.SignedInGamers[camera[change_player].which].IsSignedInToLive && !Gamer.SignedInGamers[camera[change_player].which].IsGuest)
                            {
                                if (!Guide.IsVisible)
                                {
                                    GameLoadRequested = true;
                                    result = StorageDevice.BeginShowSelector(camera[change_player].which, null, null);
                                }
                                know_device = true;
                                GameLoadRequested = true;
                            }
                        }
                        // The loop index runs over the four viewport slots and addresses the
                        // camera of the same index. Only slots with a gamer react to these
                        // per-player settings.
                        for (int i = 0; i < gamer_viewports.Count(); i += 1)
                        {
                            // A Y press, meaning released last frame and pressed now, toggles
                            // inverted look. Holding the button does not flip it back and forth.
                            if (camera[i].gamer != null && camera[i].previous.Buttons.Y == ButtonState.Released && camera[i].current.Buttons.Y == ButtonState.Pressed)
                            {
                                if (camera[i].inverted == true)
                                {
                                    camera[i].inverted = false;
                                }
                                else
                                {
                                    camera[i].inverted = true;
                                }
                            }
                            // Releasing the left trigger past 0.25 cycles the look speed. It grows
                            // by 0.01 per release and, once above 0.065, wraps back to 0.025.
                            if (camera[i].gamer != null && camera[i].previous.Triggers.Left > .25f && camera[i].current.Triggers.Left <= .25f)
                            {
                                if (camera[i].rotationSpeed > .065f)
                                {
                                    camera[i].rotationSpeed = .025f;
                                }
                                else
                                {
                                    camera[i].rotationSpeed += .01f;
                                }
                            }
                            // An X press opens a compose-message screen with a preset invitation.
                            // This happens only for non-guest Live profiles that are allowed
                            // online sessions, and any exception from the guide is swallowed.
                            if (camera[i].gamer != null && camera[i].previous.Buttons.X == ButtonState.Released && camera[i].current.Buttons.X == ButtonState.Pressed && !Guide.IsVisible)
                            {
                                try
                                {
                                    SignedInGamer g = Gamer.SignedInGamers[camera[i].which];
                                    if ((!g.IsGuest && g.IsSignedInToLive) && g.Privileges.AllowOnlineSessions == true)
                                    {
                                        string message = "Hey, I just downloaded Block King (Indie Game). It's insane... you shoot the ground out from under people to kill them with up to 8 people at once! Let me know when you have the game and we can play it together.";
                                        Guide.ShowComposeMessage(camera[i].which, message, null);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // Start is read only from first_pad, the pad of the first joined
                            // player, so only that player can leave the menu.
                            if (gamer_viewports[0] != null && GamePad.GetState(first_pad).Buttons.Start == ButtonState.Pressed)
                            {
                                bool new_player = true;
                                // new_player ends up false as soon as some signed-in gamer is not
                                // attached to any camera. A match at index 3 breaks before the i2
                                // == 3 check, so it still counts as attached.
                                foreach (SignedInGamer cur_g in Gamer.SignedInGamers)
                                {
                                    for (int i2 = 0; i2 < 4; i2 += 1)
                                    {
                                        if (camera[i2].gamer != null)
                                        {
                                            if (camera[i2].gamer.Gamertag == cur_g.Gamertag)
                                            {
                                                new_player = true;
                                                break;
                                            }
                                        }
                                        if (i2 == 3)
                                        {
                                            new_player = false;
                                        }
                                    }
                                    if (!new_player)
                                    {
                                        break;
                                    }
                                }
                                // More signed-in profiles than joined players also blocks the
                                // start. Every signed-in profile has to join before play begins.
                                if (Gamer.SignedInGamers.Count > nextPlayer)
                                {
                                    new_player = false;
                                }
                                // A blocked start clears every join, so the players have to join
                                // again from scratch.
                                if (!new_player)
                                {
                                    camera[0].second_jump = 0;
                                    camera[1].second_jump = 0;
                                    camera[2].second_jump = 0;
                                    camera[3].second_jump = 0;
                                    gamer_picture[0] = null;
                                    gamer_picture[1] = null;
                                    gamer_viewports[0] = null;
                                    gamer_viewports[1] = null;
                                    gamer_viewports[2] = null;
                                    gamer_viewports[3] = null;
                                    camera[0].gamer = null;
                                    camera[1].gamer = null;
                                    camera[2].gamer = null;
                                    camera[3].gamer = null;
                                    camera[0].inverted = false;
                                    camera[1].inverted = false;
                                    camera[2].inverted = false;
                                    camera[3].inverted = false;
                                    camera[0].active = false;
                                    camera[1].active = false;
                                    camera[2].active = false;
                                    camera[3].active = false;
                                    firstPlayer = false;
                                    secondPlayer = false;
                                    thirdPlayer = false;
                                    fourthPlayer = false;
                                    nextPlayer = 0;
                                }
                                else
                                {
                                    // The first start in trial mode runs the tutorial instead.
                                    // check_tutorial makes it happen once per run. It places
                                    // player 0 at (6, 8, 6) on viewport 0, turned to -1.6 radians
                                    // yaw, switches to the battle track, and builds the course
                                    // with Level_Setup(0, -1).
                                    if (Guide.IsTrialMode && !check_tutorial)
                                    {
                                        check_tutorial = true;
                                        tutorial = true;
                                        camera[0].cameraPosition = new Vector3(6, 8, 6);
                                        camera[0].set_Viewport(0);
                                        gamer_viewports_index[0] = 0;
                                        camera[0].leftrightRot = -1.6f;
                                        camera[1].active = false;
                                        new_music = 1;
                                        switch_music = true;
                                        menu = false;
                                        select_skins = false;
                                        Level_Setup(0, -1);
                                    }
                                    else
                                    {
                                        // A normal start clears the lobby minigame state, so it
                                        // begins fresh, and moves on to skin selection.
                                        next_block = 0;
                                        flying_player = Vector3.Zero;
                                        flying_blocks.Clear();
                                        flying_bullets.Clear();
                                        flying_player_reload = 0;
                                        score = 0;
                                        menu = false;
                                        select_skins = true;
                                        for (int i2 = 0; i2 < 4; i2 += 1)
                                        {
                                            camera[i2].jumping = 0;
                                            camera[i2].leftrightRot = 0;
                                            camera[i2].updownRot = 0;
                                        }
                                    }
                                    // Breaks out of the per-slot loop. Once this frame has left
                                    // the menu, the remaining slots are not checked.
                                    break;
                                }
                            }
                        }
                        // These checks run right after the menu hands off. If local play is
                        // required, they turn the hand-off back into the warning screen before
                        // skin selection ever runs.
                        if (!menu)
                        {
                            // More than two signed-in profiles, or two signed in with only one
                            // joined, cannot go online here, so the warning is shown.
                            if (Gamer.SignedInGamers.Count > 2)
                            {
                                warning = true;
                                menu = true;
                                select_skins = false;
                            }
                            else if (Gamer.SignedInGamers.Count == 2 && nextPlayer == 1)
                            {
                                warning = true;
                                menu = true;
                                select_skins = false;
                            }
                            else
                            {
                                // Each pad's profile is checked. If any signed-in profile is a
                                // guest, is off Live or lacks online-session privilege, the group
                                // is forced to the warning. Empty pads are skipped.
                                for (int i = 0; i < 4; i += 1)
                                {
                                    SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.One];
                                    if (i == 0)
                                    {
                                        g = Gamer.SignedInGamers[PlayerIndex.One];
                                    }
                                    if (i == 1)
                                    {
                                        g = Gamer.SignedInGamers[PlayerIndex.Two];
                                    }
                                    if (i == 2)
                                    {
                                        g = Gamer.SignedInGamers[PlayerIndex.Three];
                                    }
                                    if (i == 3)
                                    {
                                        g = Gamer.SignedInGamers[PlayerIndex.Four];
                                    }
                                    if (g != null)
                                    {
                                        if (g.IsGuest || !g.IsSignedInToLive || g.Privileges.AllowOnlineSessions != true)
                                        {
                                            menu = true;
                                            select_skins = false;
                                            warning = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // During skin selection the lobby countdown is held at max_countdown, so
                        // it starts full when the lobby opens.
                        if (select_skins)
                        {
                            countdown = max_countdown;
                            handle_skin_selection_Input();
                        }
                        else
                        {
                            // A null networkSession means none exists yet. The else branch at the
                            // bottom searches for one, joins one or creates one.
                            if (networkSession != null)
                            {
                                if (networkSession.SessionState == NetworkSessionState.Lobby)
                                {
                                    if (!trial_mode)
                                    {
                                        // The lobby auto-readies. While the first local gamer is
                                        // not ready, the countdown drops by the frame's seconds,
                                        // and at zero or below every local gamer is marked ready.
                                        if (!networkSession.LocalGamers[0].IsReady)
                                        {
                                            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                                            countdown -= elapsed;
                                            if (countdown <= 0)
                                            {
                                                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                                                {
                                                    gamer.IsReady = true;
                                                }
                                            }
                                        }
                                        // The minigame runs only while this machine is alone in
                                        // the session and the guide is hidden. As soon as a second
                                        // gamer is present, the else branch wipes its state.
                                        if (networkSession.AllGamers.Count == 1)
                                        {
                                            if (!Guide.IsVisible)
                                            {
                                                move_particles();
                                                // A 0.24 dead zone applies to each stick axis. Past
                                                // it, the move is a quarter of the deflection per
                                                // frame, so X = 0.8 adds 0.2. Stick Y is subtracted,
                                                // so pushing up lowers flying_player.Y.
                                                if (camera[0].current.ThumbSticks.Left.X < -0.24f)
                                                {
                                                    flying_player.X += camera[0].current.ThumbSticks.Left.X * .25f;
                                                }
                                                if (camera[0].current.ThumbSticks.Left.X > 0.24f)
                                                {
                                                    flying_player.X += camera[0].current.ThumbSticks.Left.X * .25f;
                                                }
                                                if (camera[0].current.ThumbSticks.Left.Y < -0.24f)
                                                {
                                                    flying_player.Y -= camera[0].current.ThumbSticks.Left.Y * .25f;
                                                }
                                                if (camera[0].current.ThumbSticks.Left.Y > 0.24f)
                                                {
                                                    flying_player.Y -= camera[0].current.ThumbSticks.Left.Y * .25f;
                                                }
                                                // The player is held in a rectangle of X from -6.8
                                                // to 6.8 and Y from -1.8 to 2.5.
                                                if (flying_player.X < -6.8)
                                                {
                                                    flying_player.X = -6.8f;
                                                }
                                                if (flying_player.X > 6.8)
                                                {
                                                    flying_player.X = 6.8f;
                                                }
                                                if (flying_player.Y < -1.8)
                                                {
                                                    flying_player.Y = -1.8f;
                                                }
                                                if (flying_player.Y > 2.5)
                                                {
                                                    flying_player.Y = 2.5f;
                                                }
                                                // score counts frames survived. It also drives the
                                                // wave timing and the climb speed of the blocks
                                                // below.
                                                score += 1;
                                                // After each shot, 20 frames must pass before the
                                                // next. A shot also needs a fresh trigger pull past
                                                // 0.24, so holding the trigger fires once.
                                                if (flying_player_reload > 0)
                                                {
                                                    flying_player_reload -= 1;
                                                }
                                                else
                                                {
                                                    if (camera[0].current.Triggers.Right >= 0.24f && camera[0].previous.Triggers.Right < 0.24f)
                                                    {
                                                        flying_player_reload = 20; 
                                                        // The shot starts at (X, -3, Y - 1). The player's 2D
                                                        // Y maps onto world Z, and the shot then travels
                                                        // down toward the rising blocks.
                                                        Bullet new_flying_bullet = new Bullet(bullet_model, new Vector3(flying_player.X, -3, flying_player.Y - 1), new Vector3(flying_player.X, -10, flying_player.Y - 1), 0, 0);
                                                        flying_bullets.Add(new_flying_bullet);
                                                    }
                                                }
                                                // Bullets fall 2 units a frame and are dropped below
                                                // Y = -100. Each removal is followed by a break, so
                                                // at most one bullet leaves the list per frame.
                                                bool bullet_hit = false;
                                                for (int i = 0; i < flying_bullets.Count; i += 1)
                                                {
                                                    flying_bullets[i].pos.Y -= 2;
                                                    if (flying_bullets[i].pos.Y < -100)
                                                    {
                                                        flying_bullets.Remove(flying_bullets[i]);
                                                        break;
                                                    }
                                                    for (int i2 = 0; i2 < flying_blocks.Count; i2 += 1)
                                                    {
                                                        // A hit means the bullet's point lies strictly
                                                        // inside a box reaching 2 units each way from the
                                                        // block's centre. The first block found is destroyed
                                                        // and the search stops.
                                                        if ((flying_blocks[i2].pos.X + 2) > (flying_bullets[i].pos.X - 0) && (flying_blocks[i2].pos.X - 2) < (flying_bullets[i].pos.X + 0) && (flying_blocks[i2].pos.Y + 2) > (flying_bullets[i].pos.Y - 0) && (flying_blocks[i2].pos.Y - 2) < (flying_bullets[i].pos.Y + 0) && (flying_blocks[i2].pos.Z + 2) > (flying_bullets[i].pos.Z - 0) && (flying_blocks[i2].pos.Z - 2) < (flying_bullets[i].pos.Z + 0))
                                                        {
                                                            // Four debris particles spawn only while fewer than
                                                            // 20 particles exist, which caps the effect cost.
                                                            // Offsets from -5 to 5 are scaled by 0.1, so they
                                                            // scatter within half a unit.
                                                            if (particles.Count < 20)
                                                            {
                                                                Random random = new Random();
                                                                int pos_x = 0;
                                                                int pos_z = 0;
                                                                int pos_r = 0;
                                                                pos_x = random.Next(-5, 6);
                                                                pos_z = random.Next(-5, 6);
                                                                pos_r = random.Next(-7, 7);
                                                                Particle new_particle = new Particle(2, breaker, new Vector3(flying_blocks[i2].pos.X + pos_x * .1f, flying_blocks[i2].pos.Y + 1, flying_blocks[i2].pos.Z + pos_z * .1f), flying_bullets[i].leftrightRot + pos_r * .1f, flying_bullets[i].updownRot, flying_blocks[i2].texture);
                                                                particles.Add(new_particle);
                                                                pos_x = random.Next(-5, 6);
                                                                pos_z = random.Next(-5, 6);
                                                                pos_r = random.Next(-7, 7);
                                                                new_particle = new Particle(2, breaker, new Vector3(flying_blocks[i2].pos.X + pos_x * .1f, flying_blocks[i2].pos.Y + 1, flying_blocks[i2].pos.Z + pos_z * .1f), flying_bullets[i].leftrightRot + pos_r * .1f, flying_bullets[i].updownRot, flying_blocks[i2].texture);
                                                                particles.Add(new_particle);
                                                                pos_x = random.Next(-5, 6);
                                                                pos_z = random.Next(-5, 6);
                                                                pos_r = random.Next(-7, 7);
                                                                new_particle = new Particle(4, breaker, new Vector3(flying_blocks[i2].pos.X + pos_x * .1f, flying_blocks[i2].pos.Y - 1, flying_blocks[i2].pos.Z + pos_z * .1f), flying_bullets[i].leftrightRot + pos_r * .1f, 0, flying_blocks[i2].texture);
                                                                particles.Add(new_particle);
                                                                pos_x = random.Next(-5, 6);
                                                                pos_z = random.Next(-5, 6);
                                                                pos_r = random.Next(-7, 7);
                                                                new_particle = new Particle(4, breaker, new Vector3(flying_blocks[i2].pos.X + pos_z * .1f, flying_blocks[i2].pos.Y - 1, flying_blocks[i2].pos.Z + pos_x * .1f), flying_bullets[i].leftrightRot + pos_r * .1f, 0, flying_blocks[i2].texture);
                                                                particles.Add(new_particle);
                                                            }
                                                            sounds[2].Play();
                                                            flying_blocks.Remove(flying_blocks[i2]);
                                                            bullet_hit = true;
                                                            break;
                                                        }
                                                    }
                                                    // The bullet that hit is removed too. The break
                                                    // means one bullet-block hit at most is resolved per
                                                    // frame.
                                                    if (bullet_hit)
                                                    {
                                                        flying_bullets.Remove(flying_bullets[i]);
                                                        break;
                                                    }
                                                }
                                                // Every 500 frames a wave spawns. With C# remainder,
                                                // -4 % 2 is 0 but -5 % 2 is -1, so X offsets -4, -2,
                                                // 0, 2 and 4 combine with Z values -2, 0 and 2 into
                                                // 15 blocks. With new_x = 3, X becomes -1, 1, 3, 5
                                                // and 7.
                                                if (score % 500 == 0)
                                                {
                                                    Random random = new Random();
                                                    int wave_texture = random.Next(0, blocktexture.Count());
                                                    int new_x = random.Next(-10, 11);
                                                    for (int i = -5; i < 6; i += 1)
                                                    {
                                                        for (int z = -3; z < 4; z += 1)
                                                        {
                                                            if ((i % 2) == 0 && (z % 2) == 0)
                                                            {
                                                                Block new_block = new Block(model, new Vector3(i + (new_x), -100, z), blocktexture[wave_texture]);
                                                                flying_blocks.Add(new_block);
                                                            }
                                                        }
                                                    }
                                            
                                                } 
                                                // Besides the waves, a single random block spawns
                                                // every 11 frames: the counter reloads to 10 and
                                                // then counts down to 0.
                                                if (next_block > 0)
                                                {
                                                    next_block -= 1;
                                                }
                                                else
                                                {
                                                    next_block = 10;
                                                    Random random = new Random();
                                                    // The block spawns at Y = -100 with X from -10 to
                                                    // 10, Z from -3 to 3 and a random texture index
                                                    // below blocktexture's length.
                                                    Block new_block = new Block(model, new Vector3(random.Next(-10, 11), -100, random.Next(-3, 4)), blocktexture[random.Next(0, blocktexture.Count())]);
                                                    flying_blocks.Add(new_block);
                                                }
                                                for (int i = 0; i < flying_blocks.Count; i += 1)
                                                {
                                                    // Blocks climb faster as score grows, by 0.1 plus
                                                    // score times 0.0001 per frame. At score 1000 that
                                                    // is 0.2 per frame.
                                                    flying_blocks[i].pos.Y += (0.1f + score * .0001f);
                                                    // A crash is a block that has risen above Y = 2
                                                    // while within 1.5 of the player on X and on the
                                                    // player's mapped Z. It resets the whole minigame
                                                    // and plays the lost sound.
                                                    if (flying_blocks[i].pos.Y > 2 && flying_blocks[i].pos.Z + 1.5f > flying_player.Y - 1 && flying_blocks[i].pos.Z - 1.5f < flying_player.Y - 1 && flying_blocks[i].pos.X + 1.5f > flying_player.X && flying_blocks[i].pos.X - 1.5f < flying_player.X)
                                                    {
                                                        next_block = 0;
                                                        flying_player = Vector3.Zero;
                                                        flying_blocks.Clear();
                                                        flying_bullets.Clear();
                                                        flying_player_reload = 0;
                                                        score = 0;
                                                        particles.Clear();
                                                        sounds[3].Play();
                                                    }
                                                }
                                                // Blocks that passed Y = 2 without touching the
                                                // player are dropped, one per frame because of the
                                                // break.
                                                for (int i = 0; i < flying_blocks.Count; i += 1)
                                                {
                                                    if (flying_blocks[i].pos.Y > 2)
                                                    {                                           
                                                        flying_blocks.Remove(flying_blocks[i]);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With other gamers in the lobby the minigame is
                                            // stopped and all its state is zeroed. Someone who
                                            // later ends up alone starts at score 0.
                                            if (particles.Count > 0)
                                            {
                                                particles.Clear();
                                            }
                                            next_block = 0;
                                            flying_player = Vector3.Zero;
                                            if (flying_blocks.Count > 0)
                                            {
                                                flying_blocks.Clear();
                                            }
                                            if (flying_bullets.Count > 0)
                                            {
                                                flying_bullets.Clear();
                                            }
                                            flying_player_reload = 0;
                                            score = 0;
                                        }
                                    }
                                    // Lobby input is handled on every lobby frame, whether or not
                                    // the minigame ran.
                                    handle_lobby_input();
                                }
                                else
                                {
                                    // Any non-lobby session state means the match is on, so the
                                    // battle track is queued once.
                                    if (new_music == 0)
                                    {
                                        new_music = 1;
                                        switch_music = true;
                                    }
                                    // start_level makes this setup run only on the first frame of
                                    // a match. It is cleared again when the results screen returns
                                    // to the menu.
                                    if (!start_level)
                                    {
                                        // survivors starts at the session's total gamer count, so
                                        // the match cannot end on the setup frame.
                                        starting_players = networkSession.AllGamers.Count;
                                        survivors = starting_players;
                                        if (!trial_mode)
                                        {
                                            // Remote gamers are recorded first. gamer_tag and
                                            // is_alive are parallel lists, and all later lookups
                                            // find a player's alive flag by matching gamertags.
                                            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                                            {
                                                is_alive.Add(true);
                                                gamer_tag.Add(gamer.Gamertag);
                                            }
                                        }
                                        start_level = true;
                                        // The first two session property values are passed to
                                        // Level_Setup, which fills blocks.
                                        Level_Setup(networkSession.SessionProperties[0].Value, networkSession.SessionProperties[1].Value);
                                        Random new_ran = new Random();
                                        foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                                        {
                                            // This condition appears three times in this method.
                                            // Local players either play in trial mode or must be
                                            // non-guest Live profiles with online-session
                                            // privilege. Only they get voice, a spawn and a camera
                                            // tag.
                                            if (trial_mode || ((!gamer.IsGuest && gamer.SignedInGamer.IsSignedInToLive) && gamer.SignedInGamer.Privileges.AllowOnlineSessions == true))
                                            {
                                                foreach (NetworkGamer gamer2 in networkSession.RemoteGamers)
                                                {
                                                    // Voice is enabled from this local gamer to every
                                                    // non-local gamer for the match, and disabled again
                                                    // once the match is decided.
                                                    if (!gamer2.IsLocal)
                                                    {
                                                        gamer.EnableSendVoice(gamer2, true);
                                                    }
                                                }
                                                // The local network gamer is matched to a camera
                                                // slot by comparing its SignedInGamer with the
                                                // profile stored at join. This gives it an alive
                                                // entry and a gamertag entry.
                                                for (int i = 0; i < 4; i += 1)
                                                {
                                                    if (gamer_viewports[i] != null && gamer.SignedInGamer == gamer_viewports[i])
                                                    {
                                                        is_alive.Add(true);
                                                        gamer_tag.Add(gamer.Gamertag);
                                                        int new_num = new_ran.Next(0, blocks.Count);
                                                        // The player spawns 50 units above a randomly chosen
                                                        // block, facing down at -1.57 radians, about -π/2.
                                                        // blocks must be non-empty here, or the index is out
                                                        // of range.
                                                        camera[i].cameraPosition = blocks[new_num].pos;
                                                        camera[i].cameraPosition.Y = blocks[new_num].pos.Y + 50;
                                                        camera[i].leftrightRot = 0;
                                                        camera[i].updownRot = -1.57f;
                                                        // Tag links the network gamer to its camera. The
                                                        // per-frame loop gets the camera back with an
                                                        // as-cast and skips gamers without one.
                                                        gamer.Tag = camera[i];
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This runs once per match when one player or none is
                                        // left. A win sound plays if any local camera is still
                                        // active, otherwise the lost sound, and the music stops.
                                        if (survivors <= 1 && !play_victory)
                                        {
                                            play_victory = true;
                                            bool found = false;
                                            for (int i = 0; i < 4; i += 1)
                                            {
                                                if (camera[i].active)
                                                {
                                                    sounds[4].Play();
                                                    found = true;
                                                    break;
                                                }
                                            }
                                            if (!found)
                                            {
                                                sounds[3].Play();
                                            }
                                            MediaPlayer.Stop();
                                            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                                            {
                                                if (trial_mode || ((!gamer.IsGuest && gamer.SignedInGamer.IsSignedInToLive) && gamer.SignedInGamer.Privileges.AllowOnlineSessions == true))
                                                {
                                                    foreach (NetworkGamer a_gamer in networkSession.AllGamers)
                                                    {
                                                        if (!a_gamer.IsLocal)
                                                        {
                                                            gamer.EnableSendVoice(a_gamer, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The match loop keeps running while more than one player
                                        // survives. After that, outside trial mode, it continues
                                        // for keep_sending_max more network ticks, so the final
                                        // state is still sent and received.
                                        if (survivors > 1 || (keep_sending < keep_sending_max && !trial_mode))
                                        {
                                            // survivors is recounted from zero every frame. In
                                            // trial mode the remote list is skipped, so only local
                                            // players count.
                                            survivors = 0;
                                            if (!trial_mode)
                                            {
                                                foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                                                {
                                                    for (int i = 0; i < gamer_tag.Count; i += 1)
                                                    {
                                                        if (gamer_tag[i] == gamer.Gamertag)
                                                        {
                                                            if (is_alive[i])
                                                            {
                                                                survivors += 1;
                                                            }
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            // Local players are counted only when they own a
                                            // viewport slot and their gamertag's is_alive entry is
                                            // still true.
                                            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                                            {
                                                for (int i = 0; i < 4; i += 1)
                                                {
                                                    if (gamer_viewports[i] != null && gamer.SignedInGamer == gamer_viewports[i])
                                                    {
                                                        for (int i2 = 0; i2 < gamer_tag.Count; i2 += 1)
                                                        {
                                                            if (gamer_tag[i2] == gamer.Gamertag)
                                                            {
                                                                if (is_alive[i2])
                                                                {
                                                                    survivors += 1;
                                                                }
                                                                break;
                                                            }
                                                        }
                                                    }
                                                } 
                                            }
                                            // received_data makes the incoming-packet read happen
                                            // once per frame, on the first eligible local gamer,
                                            // not once per local gamer.
                                            bool received_data = false;
                                            if (!trial_mode)
                                            {
                                                // timer gathers real elapsed seconds. Sends and
                                                // session updates happen only when it reaches delay,
                                                // which ties the network rate to time rather than
                                                // frame rate.
                                                timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                            }
                                            // sound_timer counts frames from 0. On reaching 30 it
                                            // plays the current power's clip and parks at -1, so
                                            // the clip plays once until something resets the
                                            // timer.
                                            if (sound_played)
                                            {
                                                if (sound_timer >= 0)
                                                {
                                                    sound_timer += 1;
                                                    if (sound_timer >= 30)
                                                    {
                                                        sound_timer = -1;
                                                        power_sounds[power_type].Play();
                                                    }
                                                }
                                            }
                                            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                                            {
                                                if (trial_mode || ((!gamer.IsGuest && gamer.SignedInGamer.IsSignedInToLive) && gamer.SignedInGamer.Privileges.AllowOnlineSessions == true))
                                                {
                                                    if (!received_data && !trial_mode)
                                                    {
                                                        ReceiveNetworkData(gamer, gameTime);
                                                        received_data = true;
                                                        if (timer >= delay)
                                                        {
                                                            // On a send tick every bullet is written as a type
                                                            // byte, three half-precision coordinates of two
                                                            // bytes each, and two rotation bytes.
                                                            foreach (Bullet cur_bullet in bullets)
                                                            {
                                                                packetWriter.Write((byte)DataType.BulletPosition);
                                                                packetWriter.Write(new HalfSingle(cur_bullet.pos.X).PackedValue);
                                                                packetWriter.Write(new HalfSingle(cur_bullet.pos.Y).PackedValue);
                                                                packetWriter.Write(new HalfSingle(cur_bullet.pos.Z).PackedValue);

                                                                // Angles are packed into one byte each, with a full
                                                                // turn of 2π mapped to 256 steps. π/2 radians
                                                                // becomes 64.
                                                                packetWriter.Write((byte)(cur_bullet.leftrightRot * 256 / MathHelper.TwoPi));
                                                                packetWriter.Write((byte)(cur_bullet.updownRot * 256 / MathHelper.TwoPi));
                                                            }
                                                            // Destroyed-block indices are resent only every
                                                            // (max_kill_blocks_timer + 1) send ticks. The whole
                                                            // kill_blocks list goes out each time, not just new
                                                            // entries.
                                                            kill_blocks_timer += 1;
                                                            if (kill_blocks_timer > max_kill_blocks_timer)
                                                            {
                                                                foreach (int a in kill_blocks)
                                                                {
                                                                    packetWriter.Write((byte)DataType.KillBlocks);
                                                                    // The block index goes out as a half-precision
                                                                    // value, which holds whole numbers exactly only up
                                                                    // to 2048.
                                                                    packetWriter.Write(new HalfSingle(a).PackedValue);
                                                                }
                                                                kill_blocks_timer = 0;
                                                            }
                                                        }
                                                    }
                                                    Camera cam = gamer.Tag as Camera;
                                                    if (cam != null)
                                                    {
                                                        if (cam.active)
                                                        {
                                                            // While power 9 is out of play, meaning not lying in
                                                            // the world and not held by this camera, this
                                                            // camera's movement speed is set to 1.25.
                                                            if ((!power_available && !cam.has_power) && power_type == 9)
                                                            {
                                                                cam.movement_speed = 1.25f;
                                                            }
                                                            cam.Jump_Update();
                                                            check_movement(cam);
                                                            cam.Update(gameTime);
                                                            if (power_available)
                                                            {
                                                                if (cam.cameraPosition.Y > power_pos.Y - 2 && cam.cameraPosition.Y < power_pos.Y + 2 && cam.cameraPosition.X >= power_pos.X - 2 && cam.cameraPosition.X <= power_pos.X + 2 && cam.cameraPosition.Z >= power_pos.Z - 2 && cam.cameraPosition.Z <= power_pos.Z + 2)
                                                                {
                                                                    if (power_type == 3)
                                                                    {
                                                                        cam.jumping = cam.jump_max * 6;
                                                                        cam.updownRot = -1.3f;
                                                                        cam.falling = false;
                                                                        sounds[0].Play();
                                                                    }
                                                                    power_available = false;
                                                                    cam.has_power = true;
                                                                    power_sounds[power_type].Play();
                                                                }
                                                            }
                                                            // The death sound plays once, when the camera first
                                                            // drops to Y = -6 or below. play_death_sound stays
                                                            // set until the results reset clears it.
                                                            if (!cam.play_death_sound)
                                                            {
                                                                if (cam.cameraPosition.Y <= -6)
                                                                {
                                                                    cam.play_death_sound = true;
                                                                    sounds[5].Play();
                                                                }
                                                            }
                                                            // Falling below Y = -50 eliminates the player. The
                                                            // camera is deactivated, its is_alive entry is found
                                                            // by gamertag and set false, and a kind-0 particle
                                                            // marks the spot.
                                                            if (cam.cameraPosition.Y < -50 && cam.active)
                                                            {
                                                                cam.active = false;
                                                                for (int v = 0; v < gamer_tag.Count; v += 1)
                                                                {
                                                                    if (gamer_tag[v] == gamer.Gamertag)
                                                                    {
                                                                        is_alive[v] = false;
                                                                        break;
                                                                    }
                                                                }
                                                                Particle new_particle = new Particle(0, null, cam.cameraPosition, 0, 0, null);
                                                                particles.Add(new_particle);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An eliminated camera keeps flying as a spectator
                                                            // but is clamped to a box of ±100 on X and Z and ±50
                                                            // on Y.
                                                            if (cam.cameraPosition.Y < -50)
                                                            {
                                                                cam.cameraPosition.Y = -50;
                                                            }
                                                            if (cam.cameraPosition.Y > 50)
                                                            {
                                                                cam.cameraPosition.Y = 50;
                                                            }
                                                            if (cam.cameraPosition.X > 100)
                                                            {
                                                                cam.cameraPosition.X = 100;
                                                            }
                                                            if (cam.cameraPosition.X < -100)
                                                            {
                                                                cam.cameraPosition.X = -100;
                                                            }
                                                            if (cam.cameraPosition.Z > 100)
                                                            {
                                                                cam.cameraPosition.Z = 100;
                                                            }
                                                            if (cam.cameraPosition.Z < -100)
                                                            {
                                                                cam.cameraPosition.Z = -100;
                                                            }
                                                        }
                                                        // Each eligible local camera's state is sent on send
                                                        // ticks. A HasPower byte goes first when it holds
                                                        // the power, followed by position, the two angles,
                                                        // the active flag, the model and the skin.
                                                        if (!trial_mode && timer >= delay)
                                                        {
                                                            if (cam.has_power)
                                                            {
                                                                packetWriter.Write((byte)DataType.HasPower);
                                                            }
                                                            packetWriter.Write((byte)DataType.CameraPosition);
                                                            packetWriter.Write(new HalfSingle(cam.cameraPosition.X).PackedValue);
                                                            packetWriter.Write(new HalfSingle(cam.cameraPosition.Y).PackedValue);
                                                            packetWriter.Write(new HalfSingle(cam.cameraPosition.Z).PackedValue);

                                                            packetWriter.Write((byte)(cam.leftrightRot * 256 / MathHelper.TwoPi));
                                                            packetWriter.Write((byte)(cam.updownRot * 256 / MathHelper.TwoPi));
                                                            packetWriter.Write(cam.active ? (byte)1 : (byte)0);
                                                            packetWriter.Write((byte)cam.player_model);
                                                            packetWriter.Write((byte)cam.player_skin);
                                                            gamer.SendData(packetWriter, SendDataOptions.None);
                                                        }
                                                    }
                                                }
                                            }
                                            // Bullets, block collisions and particles advance once
                                            // per frame, after every local camera has moved.
                                            move_bullets();
                                            check_collision();
                                            move_particles();
                                            // Subtracting delay rather than zeroing keeps the
                                            // leftover time. If timer reaches delay plus 0.01,
                                            // that 0.01 counts toward the next tick.
                                            if (timer >= delay)
                                            {
                                                networkSession.Update();
                                                timer -= delay;
                                                // keep_sending counts send ticks after the match is
                                                // decided. Reaching keep_sending_max ends the
                                                // post-match sending described above.
                                                if (survivors <= 1)
                                                {
                                                    keep_sending += 1;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // On the first results frame outside trial mode, the
                                            // countdown is set to 10 seconds and new_unlock
                                            // records whether this match's award crosses a model
                                            // or skin threshold.
                                            if (!check_unlock && !trial_mode)
                                            {
                                                countdown = 10;
                                                new_unlock = false;
                                                for (int i = 0; i < 4; i += 1)
                                                {
                                                    if (camera[i].active)
                                                    {
                                                        // The check runs only for the first active camera,
                                                        // the one that will get the points, and stops at the
                                                        // first threshold crossed.
                                                        for (int i2 = 0; i2 < max_player_models + 1; i2 += 1)
                                                        {
                                                            var today = DateTime.Today;
                                                            if (today.DayOfWeek == DayOfWeek.Friday || today.DayOfWeek == DayOfWeek.Saturday || today.DayOfWeek == DayOfWeek.Sunday)
                                                            {
                                                                // A threshold counts as crossed when points are
                                                                // below it before the award and at or above it
                                                                // after. On a weekday with 3 players the award is
                                                                // 12, so 95 points become 107 and cross the 100 at
                                                                // model_lock[2].
                                                                if (camera[i].points + (starting_players * 8) >= model_lock[i2] && camera[i].points < model_lock[i2])
                                                                {
                                                                    new_unlock = true;
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (camera[i].points + (starting_players * 4) >= model_lock[i2] && camera[i].points < model_lock[i2])
                                                                {
                                                                    new_unlock = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        // Skin thresholds are checked only when no model
                                                        // threshold was crossed, since one crossing is
                                                        // enough to set new_unlock.
                                                        if (!new_unlock)
                                                        {
                                                            for (int i2 = 0; i2 < max_player_skins + 1; i2 += 1)
                                                            {
                                                                var today = DateTime.Today;
                                                                if (today.DayOfWeek == DayOfWeek.Friday || today.DayOfWeek == DayOfWeek.Saturday || today.DayOfWeek == DayOfWeek.Sunday)
                                                                {
                                                                    if (camera[i].points + (starting_players * 8) >= color_lock[i2] && camera[i].points < color_lock[i2])
                                                                    {
                                                                        new_unlock = true;
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (camera[i].points + (starting_players * 4) >= color_lock[i2] && camera[i].points < color_lock[i2])
                                                                    {
                                                                        new_unlock = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                            // check_unlock is set even in trial mode, so the check
                                            // runs at most once per results screen.
                                            check_unlock = true;
                                            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                                            countdown -= elapsed;
                                            // Back on player 0's pad, or the countdown running
                                            // out, leaves the results screen.
                                            if (GamePad.GetState(camera[0].which).Buttons.Back == ButtonState.Pressed || countdown <= 0)
                                            {
                                                // The first active camera is taken as the winner,
                                                // and only that camera is awarded points.
                                                for (int i = 0; i < 4; i += 1)
                                                {
                                                    if (camera[i].active)
                                                    {
                                                        winner = i;
                                                        if (!trial_mode)
                                                        {
                                                            var today = DateTime.Today;
                                                            if (today.DayOfWeek == DayOfWeek.Friday || today.DayOfWeek == DayOfWeek.Saturday || today.DayOfWeek == DayOfWeek.Sunday)
                                                            {
                                                                // The award is 8 points per starting player on
                                                                // Friday to Sunday and 4 otherwise. With 3 starting
                                                                // players that is 24 on a Saturday and 12 on a
                                                                // Tuesday.
                                                                camera[i].points += starting_players * 8;
                                                            }
                                                            else
                                                            {
                                                                camera[i].points += starting_players * 4;
                                                            }
                                                        }
                                                        // A save is requested only when a storage device was
                                                        // chosen at join. The top of Update carries it out
                                                        // once the selector result has completed.
                                                        if (know_device && (!trial_mode))
                                                        {
                                                            GameSaveRequested = true;
                                                        }
                                                        break;
                                                    }
                                                }
                                                // All match state is reset so the next match begins
                                                // clean: counters, alive and gamertag lists,
                                                // bullets, blocks, pending block kills and
                                                // death-sound flags.
                                                keep_sending = 0;
                                                play_victory = false;
                                                check_unlock = false;
                                                menu = true;
                                                start_level = false;
                                                is_alive.Clear();
                                                temp_bullets.Clear();
                                                temp_cameras.Clear();
                                                kill_blocks.Clear();
                                                blocks.Clear();
                                                gamer_tag.Clear();
                                                bullets.Clear();
                                                particles.Clear();
                                                camera[0].play_death_sound = false;
                                                camera[1].play_death_sound = false;
                                                camera[2].play_death_sound = false;
                                                camera[3].play_death_sound = false;
                                                // When this machine is alone in the session, the
                                                // game is ended and the session updated before
                                                // disposal.
                                                if (networkSession.AllGamers.Count == 1)
                                                {
                                                    networkSession.EndGame();
                                                    networkSession.Update();
                                                }
                                                networkSession.Dispose();
                                                while (!networkSession.IsDisposed)
                                                {

                                                }
                                                networkSession = null;
                                                // Joined players' cameras become active again for
                                                // the menu. camera[0] is always reactivated, and the
                                                // others according to how many players joined.
                                                camera[0].active = true;
                                                camera[0].jumping = 0;
                                                if (nextPlayer > 1)
                                                {
                                                    camera[1].active = true;
                                                    camera[1].jumping = 0;
                                                }
                                                if (nextPlayer > 2)
                                                {
                                                    camera[2].active = true;
                                                    camera[2].jumping = 0;
                                                }
                                                if (nextPlayer > 3)
                                                {
                                                    camera[3].active = true;
                                                    camera[3].jumping = 0;
                                                }
                                            }  
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A leftover search result from an earlier frame is disposed and
                                // cleared first. A new search then runs on the following frame.
                                if (availableSessions != null)
                                {
                                    availableSessions.Dispose();
                                    while (!availableSessions.IsDisposed)
                                    {

                                    }
                                    availableSessions = null;
                                }
                                else if (!trial_mode)
                                {
                                    // The search looks for PlayerMatch sessions with up to 4 local
                                    // gamers. Every found session is scanned for one with room and
                                    // the lowest average round trip.
                                    availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 4, null);
                                    bool new_network_session = false;
                                    selectedSessionIndex = 0;
                                    if (availableSessions.Count > 0)
                                    {
                                        // The best round trip starts at 30000 ms, so any reachable
                                        // session beats it.
                                        float best_roundtrip = 30000;
                                        for (int i = 0; i < availableSessions.Count; i += 1)
                                        {
                                            // A session has room when its gamer count plus this
                                            // machine's joined players stays within 8. With 2
                                            // local players, sessions of up to 6 gamers qualify.
                                            if (availableSessions[i].CurrentGamerCount <= (8 - nextPlayer))
                                            {
                                                if (best_roundtrip > availableSessions[i].QualityOfService.AverageRoundtripTime.TotalMilliseconds)
                                                {
                                                    selectedSessionIndex = i;
                                                    best_roundtrip = (float)availableSessions[i].QualityOfService.AverageRoundtripTime.TotalMilliseconds;
                                                    // A session at 200 ms or less is good enough, so the
                                                    // scan stops there without looking further.
                                                    if (best_roundtrip <= 200)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            
                                        }
                                        // After a successful join, the session's events are hooked
                                        // and the search results are released.
                                        try
                                        {
                                            networkSession = NetworkSession.Join(availableSessions[selectedSessionIndex]);
                                            HookSessionEvents();
                                            availableSessions.Dispose();
                                            availableSessions = null;
                                            new_network_session = true;
                                        }
                                        catch
                                        {
                                            // A failed join releases the search results and leaves
                                            // new_network_session false, which makes this frame
                                            // create its own session.
                                            availableSessions.Dispose();
                                            availableSessions = null;
                                            new_network_session = false;
                                        }
                                    }
                                    else
                                    {
                                        // If no session was found, this machine hosts one.
                                        new_network_session = true;
                                        CreateSession();
                                    }
                                    if (!new_network_session)
                                    {
                                        CreateSession();
                                    }
                                }
                                else
                                {
                                    // In trial mode no search happens and a session is created
                                    // directly.
                                    CreateSession();
                                }
                            }
                        }
                    }
                    // The pad state is saved as previous only for active cameras and only while no
                    // tutorial message shows. This mirrors the read at the top of the frame, so
                    // press edges stay consistent.
                    for (int i = 0; i < camera.Count(); i += 1)
                    {
                        if (camera[i].active && !show_tut)
                        {
                            camera[i].previous = camera[i].current;
                        }
                    }
                }
            }
            // The framework's own update runs last on every frame, whichever branch was taken.
            base.Update(gameTime);
        }
    }
}
