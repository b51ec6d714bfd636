/*
 * Renders every screen of a split-screen multiplayer game and sets up its network session. Draw
 * picks one screen per frame from a chain of flags checked in a fixed order: content loading,
 * save-file loading, tutorial, warning, title menu, skin selection, session browsing, lobby, live
 * play and the winner list. During live play, each eligible local gamer gets a Camera stored in
 * the gamer's Tag, and the scene is drawn once into each camera's viewport. CreateSession builds
 * the session and then calls HookSessionEvents, so that joining gamers are given a Camera through
 * networkSession_GamerJoined.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;

namespace Test_Multiplayer_Shooter
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Replaces any current session with a new one and subscribes to its events. Any previous
        /// session is disposed and the field is cleared first, so the old instance is not left
        /// open.
        /// </summary>
        public void CreateSession()
        {
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }

            // The two session properties hold random values: random.Next(1, 30) gives 1 to 29 and
            // random.Next(1, 11) gives 1 to 10, because the upper bound is exclusive.
            NetworkSessionProperties props = new NetworkSessionProperties();

            Random random = new Random();

            props[0] = random.Next(1, 30);
            props[1] = random.Next(1, 11);


            // Trial mode creates a Local session limited to 4 gamers in total. Otherwise a
            // PlayerMatch session allows 4 local gamers and 8 in total. Both reserve 0 private
            // slots.
            if (!trial_mode)
            {
                networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, 4, 8, 0, props);
            }
            else
            {
                networkSession = NetworkSession.Create(NetworkSessionType.Local, 4, 4, 0, props);
            }

            // With host migration on, the session can continue if the host leaves. Turning off
            // join-in-progress stops gamers from entering once play has started.
            networkSession.AllowHostMigration = true;
            networkSession.AllowJoinInProgress = false;
            // The handler has to be attached after the new session is created, because the
            // subscription belongs to that session instance.
            HookSessionEvents();
        }

        /// <summary>
        /// Must be called once per new session. Calling it again on the same session would
        /// subscribe the handler twice.
        /// </summary>
        public void HookSessionEvents()
        {
            networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
        }

        /// <summary>
        /// Gives every joining gamer a Camera in Tag, which the drawing code later reads back with
        /// "as Camera". A remote gamer gets a new camera at the shared start and target positions.
        /// </summary>
        public void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (!e.Gamer.IsLocal)
            {
                e.Gamer.Tag = new Camera(this, start, target, Vector3.Up, PlayerIndex.One);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (e.Gamer.Tag == gamer_viewports[i])
                    {
                        e.Gamer.Tag = camera[i];
                    }
                }

                // This assignment comes after the loop, so a local gamer's Tag ends up as the
                // camera GetPlayer finds for the gamertag.
                e.Gamer.Tag = GetPlayer(e.Gamer.Gamertag);
            }
        }
        /// <summary>
        /// Returns the Tag camera of the first signed-in gamer that qualifies. In trial mode, the
        /// first signed-in gamer qualifies whatever its gamertag. Otherwise, a gamer qualifies only
        /// if the gamertag matches, the gamer is not a guest, is signed in to Live and may join
        /// online sessions. If no gamer qualifies, a new default camera is returned. If the
        /// matching gamer's Tag is not a Camera, the result is null.
        /// </summary>
        private Camera GetPlayer(string gamertag)
        {
            foreach (SignedInGamer sign_gamer in Gamer.SignedInGamers)
            {
                bool live_account = (sign_gamer.Gamertag == gamertag && !sign_gamer.IsGuest && sign_gamer.IsSignedInToLive) && sign_gamer.Privileges.AllowOnlineSessions;

                if (trial_mode || live_account)
                {
                    return sign_gamer.Tag as Camera;
                }
            }

            return new Camera(this, start, target, Vector3.Up, PlayerIndex.One);
        }

        /// <summary>
        /// Renders the name once into an off-screen target sized to the measured text, then returns
        /// that target for use as a texture. For example, text measuring 120.7 by 28.3 pixels gives
        /// a 120×28 target, because the cast truncates.
        /// </summary>
        public Texture2D Texture2DGetAboveCharacterText(string display_name)
        {
            int texture_width = (int)font.MeasureString(display_name).X;
            int texture_height = (int)font.MeasureString(display_name).Y;

            GraphicsDevice device = graphics.GraphicsDevice;
            RenderTarget2D renderTarget2D = new RenderTarget2D(device, texture_width, texture_height);

            // Clearing to transparent leaves only the green glyphs visible when the texture is
            // drawn over the scene.
            device.SetRenderTarget(renderTarget2D);
            device.Clear(Color.Transparent);
            spriteBatch.Begin();
            spriteBatch.DrawString(font, display_name, new Vector2(0, 0), Color.Green);
            spriteBatch.End();

            // Unbinding the target sends later drawing back to the back buffer. It also allows the
            // target to be read as a texture.
            device.SetRenderTarget(null);

            return renderTarget2D;
        }

        protected override void Draw(GameTime gameTime)
        {
            // The viewport is saved because split-screen and tutorial rendering change it. It is
            // put back before the overlays are drawn.
            Viewport original_viewport = graphics.GraphicsDevice.Viewport;

            // clear the back buffer for the next frame of rendering
            GraphicsDevice.Clear(Color.Black);

            // game_load stays false until content has loaded, so until then only the loading text
            // in the else branch is drawn.
            if (game_load == true)
            {
                bool isSaveDeviceInUse = false;
                // result is a pending storage operation. Until it reports IsCompleted, the
                // save-loading message takes the place of every other screen.
                if (result != null)
                {
                    if (result.IsCompleted == false) isSaveDeviceInUse = true;
                    else isSaveDeviceInUse = false;
                }

                if (isSaveDeviceInUse == true)
                {
                    spriteBatch.Begin();
                    spriteBatch.DrawString(font, "Loading Save File...", new Vector2(150, 235), Color.Red);
                    spriteBatch.DrawString(font, "Please do not remove Storage Device...", new Vector2(100, 290), Color.Red);
                    spriteBatch.End();
                }
                else
                {
                    // The flags are tested in priority order: tutorial, then warning, then menu,
                    // then skin selection. The first one that is set decides the screen.
                    if (tutorial == false)
                    {
                        if (warning == false)
                        {
                            if (menu == false)
                            {
                                if (select_skins == false)
                                {
                                    if (networkSession != null)
                                    {
                                        if (networkSession.SessionState == NetworkSessionState.Lobby)
                                        {
                                            draw_lobby();
                                        }
                                        else
                                        {
                                            // Live play continues while more than one survivor
                                            // remains. At one survivor or fewer, the winner screen
                                            // is shown instead.
                                            if (start_level == true)
                                            {
                                                if (survivors > 1)
                                                {
                                                    // Adds 0.01 radians per frame and wraps after 2π
                                                    // (about 6.283), so one full turn takes about 629
                                                    // frames.
                                                    rotate_title += 0.01f;
                                                    if (rotate_title > 2 * MathHelper.Pi) rotate_title = 0.0f;
                                                    foreach (LocalNetworkGamer gamer_network in networkSession.LocalGamers)
                                                    {
                                                        // A local gamer gets a viewport only in trial mode,
                                                        // or when it is a non-guest Live account allowed
                                                        // online sessions. This is the same test GetPlayer
                                                        // uses.
                                                        bool live_account = (!gamer_network.IsGuest && gamer_network.SignedInGamer.IsSignedInToLive) && gamer_network.SignedInGamer.Privileges.AllowOnlineSessions;

                                                        if (trial_mode == true || live_account == true)
                                                        {
                                                            Camera cgamer = gamer_network.Tag as Camera;
                                                            if (cgamer != null)
                                                            {
                                                                // Links the camera back to its gamer before any draw
                                                                // routine uses it.
                                                                cgamer.gamer = gamer_network;
                                                                // Each eligible local gamer draws the whole scene
                                                                // into its own viewport. The steps below repeat once
                                                                // per viewport in every frame.
                                                                GraphicsDevice.Viewport = cgamer.viewport;
                                                                DrawSkybox(cgamer, sky_level);

                                                                // The frustum is rebuilt from this camera's view and
                                                                // projection, so it always matches the viewport
                                                                // currently being drawn.
                                                                Frustum = new BoundingFrustum(cgamer.view * cgamer.projection);

                                                                // 3D geometry needs opaque blending and depth
                                                                // testing. These states are reset every pass because
                                                                // the 2D overlay at the end of each pass changes
                                                                // them.
                                                                GraphicsDevice.BlendState = BlendState.Opaque;
                                                                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                                                                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                                                                // When this camera has a power and power_type is 1,
                                                                // the opaque block pass is skipped. The blocks are
                                                                // drawn later by draw_xray_blocks, after alpha
                                                                // blending is on.
                                                                if (cgamer.has_power == true && power_type == 1)
                                                                {
                                                                }
                                                                else
                                                                {
                                                                    draw_blocks(cgamer);
                                                                }

                                                                draw_bullets(cgamer);
                                                                draw_particles(cgamer);

                                                                if (power_available == true) draw_mark(cgamer);

                                                                // Draws every other active local player's camera as
                                                                // seen from the current viewport. The Tag reference
                                                                // check keeps a gamer from drawing itself.
                                                                foreach (LocalNetworkGamer gamer_network2 in networkSession.LocalGamers)
                                                                {
                                                                    bool live_account2 = (!gamer_network2.IsGuest && gamer_network2.SignedInGamer.IsSignedInToLive) && gamer_network2.SignedInGamer.Privileges.AllowOnlineSessions;

                                                                    if (trial_mode == true || live_account2 == true)
                                                                    {
                                                                        Camera cgamer2 = gamer_network2.Tag as Camera;
                                                                        if (cgamer2 != null)
                                                                        {
                                                                            if (cgamer2.active == true)
                                                                            {
                                                                                cgamer2.gamer = gamer_network2;

                                                                                if(gamer_network2.Tag != gamer_network.Tag) draw_player(cgamer2, cgamer);
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // Each active camera in temp_cameras is drawn at a
                                                                // smoothed position, then its real position is put
                                                                // back. Lerp with 0.2 moves 20% of the gap per
                                                                // frame: from old (0,0,0) to real (10,0,0) it draws
                                                                // at (2,0,0), and the next frame at (3.6,0,0).
                                                                foreach (Camera cgamer1 in temp_cameras)
                                                                {
                                                                    if (cgamer1.active == true)
                                                                    {
                                                                        Vector3 ppos = cgamer1.cameraPosition;
                                                                        Vector3 newcampos = Vector3.Lerp(cgamer1.old_position, cgamer1.cameraPosition, 0.2f);

                                                                        cgamer1.old_position = newcampos;
                                                                        cgamer1.cameraPosition = newcampos;
                                                                        draw_player(cgamer1, cgamer);

                                                                        cgamer1.cameraPosition = ppos;

                                                                        // The flag makes the sound play only once per
                                                                        // camera, the first time it is active at a height of
                                                                        // -6 or lower.
                                                                        if(cgamer1.play_death_sound == false && cgamer1.cameraPosition.Y <= -6.0f)
                                                                        {
                                                                            cgamer1.play_death_sound = true;
                                                                            sounds[5].Play();
                                                                        }
                                                                    }

                                                                    // An inactive camera adds one particle at its last
                                                                    // position. death_particles stops this from
                                                                    // repeating in later frames and viewports.
                                                                    if ((cgamer1.active == false) && (cgamer1.death_particles == false))
                                                                    {
                                                                        Particle cum = new Particle(0, null, cgamer1.cameraPosition, 0.0f, 0.0f, null);
                                                                        particles.Add(cum);
                                                                        cgamer1.death_particles = true;
                                                                    }
                                                                }

                                                                // The 2D overlay needs alpha blending and no depth
                                                                // test. These states are set after all opaque
                                                                // geometry has been drawn.
                                                                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                                                                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                                                                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                                                                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                                                                if (cgamer.has_power == true && power_type == 1)
                                                                {
                                                                    draw_xray_blocks(cgamer);
                                                                }

                                                                draw_player_stats(cgamer);
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    //Display Winner
                                                    draw_winner();
                                                }

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no session yet, the session list is shown once a
                                        // search has filled availableSessions. Before that, the
                                        // multiplayer options are shown.
                                        if (availableSessions != null)
                                        {
                                            draw_available_sessions();
                                        }
                                        else
                                        {
                                            draw_multiplayer_options();
                                        }
                                    }
                                }
                                else
                                {
                                    draw_skin_selection();
                                }
                            }
                            else
                            {
                                // The title screen uses a fixed camera: a 45° field of view, an
                                // aspect ratio of 2, and a view from (0,10,1) toward the origin.
                                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 2f, 1.0f, 10000.0f);
                                Matrix view = Matrix.CreateLookAt(new Vector3(0f, 10f, 1), Vector3.Zero, Vector3.Up);

                                rotate_title += 0.01f;
                                if (rotate_title > 2 * MathHelper.Pi) rotate_title = 0.0f;

                                DrawModel(model, Matrix.Identity * Matrix.CreateRotationY(3 * MathHelper.PiOver2) * Matrix.CreateRotationZ(rotate_title) * Matrix.CreateTranslation(new Vector3(0, -5, -4.75f)), view, projection, title, 1.0f);

                                // Up to two gamer pictures are drawn on copies of the title model.
                                // They are drawn only when the stream exists and is readable and
                                // the picture has loaded. They sit at z -3 and 0, so i times 3
                                // spaces them apart.
                                for (int i = 0; i < 2; i++)
                                {
                                    if (ImageStream[i] != null)
                                    {
                                        if (ImageStream[i].CanRead)
                                        {
                                            if (gamer_picture[i] != null)
                                            {
                                                DrawModel(model, Matrix.Identity * Matrix.CreateRotationY(3 * MathHelper.PiOver2) * Matrix.CreateRotationZ(rotate_title) * Matrix.CreateTranslation(new Vector3(-7, -5, -3 + (i * 3))), view, projection, gamer_picture[i], 1.0f);
                                            }
                                        }
                                    }
                                }

                                // The alpha blend state set here lets draw_players_join draw 2D
                                // text over the rotating model.
                                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                                draw_players_join();
                            }
                        }
                        else
                        {
                            GraphicsDevice.BlendState = BlendState.AlphaBlend;
                            GraphicsDevice.DepthStencilState = DepthStencilState.None;
                            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                            draw_warning();
                        }
                    }
                    else
                    {
                        // The tutorial always uses camera[0], drawing a single view with the same
                        // opaque-then-alpha state order as live play.
                        GraphicsDevice.Viewport = camera[0].viewport;
                        DrawSkybox(camera[0], sky_level);

                        Frustum = new BoundingFrustum(camera[0].view * camera[0].projection);

                        GraphicsDevice.BlendState = BlendState.Opaque;
                        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                        draw_blocks(camera[0]);

                        draw_bullets(camera[0]);
                        draw_particles(camera[0]);

                        if (power_available == true) draw_mark(camera[0]);

                        // In the tutorial, each camera in temp_cameras is drawn at its exact
                        // position, with no smoothing and no check of active.
                        foreach (Camera cgamer in temp_cameras)
                        {
                            draw_player(cgamer, camera[0]);
                        }

                        GraphicsDevice.BlendState = BlendState.AlphaBlend;
                        GraphicsDevice.DepthStencilState = DepthStencilState.None;
                        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                        GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                        if (show_tut == true)
                        {
                            spriteBatch.Begin();
                            // A 75% opaque black panel dims the scene. The five tut_message lines
                            // are drawn 25 pixels apart, at y 150, 175, 200, 225 and 250.
                            spriteBatch.Draw(black, new Rectangle(0, 0, 800, 500), Color.White * 0.75f);
                            for (int i = 0; i < 5; i++)
                            {
                                spriteBatch.DrawString(font, tut_message[i], new Vector2(75, 150 + (i * 25)), Color.OrangeRed);
                            }
                            spriteBatch.DrawString(font, "Press Y to Continue.", new Vector2(150, 300), Color.Yellow);
                            spriteBatch.End();
                        }
                        else
                        {
                            draw_player_stats(camera[0]);
                        }
                    }

                    // Restores the viewport saved at the start, so the full-screen overlays below
                    // are not clipped to the last split-screen viewport.
                    GraphicsDevice.Viewport = original_viewport;

                }
                // This overlay is drawn after either save-loading branch while the game is in
                // session play and more than one survivor remains.
                if (tutorial == false && networkSession != null)
                {
                    //Next Player Effect on Host
                    if (!(networkSession.SessionState == NetworkSessionState.Lobby) && (survivors > 1))
                    {
                        spriteBatch.Begin();
                        spriteBatch.DrawString(font, "Survivors: " + survivors, new Vector2(50, 25), Color.Red);
                        // Bars drawn over the 800×500 screen divide it into viewports. More than
                        // one player adds a horizontal bar at y 235, and more than two add a
                        // vertical bar at x 395.
                        if (nextPlayer > 1)
                        {
                            spriteBatch.Draw(bloodred, new Rectangle(0, 235, 800, 10), Color.White * 0.8f);
                        }
                        if (nextPlayer > 2)
                        {
                            spriteBatch.Draw(bloodred, new Rectangle(395, 0, 10, 500), Color.White * 0.8f);
                        }
                        spriteBatch.End();
                    }
                }
            }
            else
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

                spriteBatch.Begin();
                spriteBatch.DrawString(font, "Loading Cubes...", new Vector2(250, 180), Color.OrangeRed);
                spriteBatch.End();
            }
            // Calling the base Draw last lets the framework draw any registered components on top.
            base.Draw(gameTime);
        }

        public void draw_warning()
        {
            spriteBatch.Begin();

            // The first line depends on Guide.IsTrialMode. The rest of the screen is the same in
            // both cases.
            if (Guide.IsTrialMode)
            {
                spriteBatch.DrawString(font, "Warning: Trials can't go Online!", new Vector2(75, 50), Color.White);
            }
            else spriteBatch.DrawString(font, "Warning: Cannot enter Online Mode!", new Vector2(75, 50), Color.White);
            spriteBatch.DrawString(font, "Tip: Make sure that only the", new Vector2(75, 100), Color.White);
            spriteBatch.DrawString(font, "controllers you want to play with", new Vector2(75, 125), Color.White);
            spriteBatch.DrawString(font, "have signed in xbox live accounts.", new Vector2(75, 150), Color.White);

            spriteBatch.DrawString(font, "Press A to Begin Local Mode.", new Vector2(75, 200), Color.Yellow);
            spriteBatch.DrawString(font, "Press the Back Button to try again.", new Vector2(75, 225), Color.Yellow);

            // start_pos_y moves down only when an "ineligible" line is drawn. The two-line
            // messages are drawn at the same position for each signed-in controller.
            int start_pos_y = 275;
            for (int i = 0; i < 4; i++)
            {

                // The four ifs pick the PlayerIndex for i from 0 to 3. Controllers with no
                // signed-in gamer (null) are skipped.
                SignedInGamer gamertag = Gamer.SignedInGamers[PlayerIndex.One];
                if (i == 0) gamertag = Gamer.SignedInGamers[PlayerIndex.One];
                if (i == 1) gamertag = Gamer.SignedInGamers[PlayerIndex.Two];
                if (i == 2) gamertag = Gamer.SignedInGamers[PlayerIndex.Three];
                if (i == 3) gamertag = Gamer.SignedInGamers[PlayerIndex.Four];
                if (gamertag != null)
                {
                    // More than two signed-in gamers takes priority over every other message.
                    if (Gamer.SignedInGamers.Count > 2)
                    {
                        spriteBatch.DrawString(font, "Too Many Players", new Vector2(75, start_pos_y), Color.Gray);
                        spriteBatch.DrawString(font, "Only 2 Accounts/Controllers Allowed", new Vector2(75, start_pos_y + 25), Color.Gray);
                    }
                    else
                    {
                        // This message appears when two gamers are signed in but nextPlayer is 1.
                        // In every other case the controller is checked for eligibility.
                        if (Gamer.SignedInGamers.Count == 2 && nextPlayer == 1)
                        {
                            spriteBatch.DrawString(font, "Two controllers are signed in", new Vector2(75, start_pos_y), Color.Gray);
                            spriteBatch.DrawString(font, "but only one pressed A at menu.", new Vector2(75, start_pos_y + 25), Color.Gray);
                        }
                        else
                        {
                            if (gamertag.IsGuest || !gamertag.IsSignedInToLive || !gamertag.Privileges.AllowOnlineSessions)
                            {
                                spriteBatch.DrawString(font, "Controller " + (1 + i) + " is ineligible.", new Vector2(75, start_pos_y), Color.Gray);
                                start_pos_y += 25;
                            }
                        }
                    }
                }
            }

            spriteBatch.End();
        }

        public void draw_winner()
        {
            spriteBatch.Begin();

            float y = 50.0f;
            spriteBatch.DrawString(font, "Press Back Button to Exit.", new Vector2(200, y), Color.Yellow);
            // Losers are listed from y = 100 plus one line height down, below the winner's line at
            // 50 plus one line height.
            y = 100 + font.LineSpacing;

            // Only gamers whose Tag holds a Camera are listed.
            foreach (NetworkGamer gamer_network in networkSession.AllGamers)
            {
                Camera cgamer = gamer_network.Tag as Camera;
                if (cgamer != null)
                {
                    string display_name = gamer_network.Gamertag;

                    bool is_winner = false;
                    // gamer_tag and is_alive are parallel lists that share indexes. A gamer wins
                    // if any entry with its gamertag is alive.
                    for (int i = 0; i < gamer_tag.Count; i++)
                    {
                        if ((gamer_tag[i] == gamer_network.Gamertag) && (is_alive[i] == true)) is_winner = true;
                    }
                    if (gamer_network.IsGuest == true) display_name += " (Guest)";

                    if (is_winner == true)
                    {
                        display_name += " Won ";
                        if (trial_mode == false)
                        {
                            // Points are starting_players × 8 from Friday to Sunday and × 4 on
                            // other days. For example, 4 starting players give 32 points on a
                            // Saturday and 16 on a Tuesday.
                            date = DateTime.Today;
                            if (date.DayOfWeek == DayOfWeek.Friday || date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                            {
                                display_name += (starting_players * 8) + " Points!";
                            }
                            else
                            {
                                display_name += (starting_players * 4) + " Points!";
                            }
                        }
                        else
                        {
                            display_name += "!";
                            spriteBatch.DrawString(font, "Trial Mode Gives 0 Points.", new Vector2(100, 300), Color.Gray);
                        }

                        // The ":-O" suffix is added while the gamer is talking. It is checked
                        // every frame, so it follows voice activity live.
                        if (gamer_network.IsTalking == true) display_name += " :-O";
                        // The winner is drawn on a fixed line at the top, and losers are stacked
                        // below from y. Two winners would be drawn on the same spot.
                        spriteBatch.DrawString(font, display_name, new Vector2(100, 50 + font.LineSpacing), Color.Green);
                    }
                    else
                    {
                        display_name += " Lost the Game.";
                        if (gamer_network.IsTalking == true) display_name += " :-O";
                        spriteBatch.DrawString(font, display_name, new Vector2(100, y), Color.Gray);
                        y += font.LineSpacing;
                    }
                }
            }

            // The unlock graphic is drawn with its top-left corner at (238, 266) and at its own
            // size.
            if (new_unlock == true)
            {
                spriteBatch.Draw(graphic_unlock, new Rectangle(238, 266, graphic_unlock.Width, graphic_unlock.Height), Color.White);
            }

            spriteBatch.End();
        }

    }
}
