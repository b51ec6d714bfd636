/*
 * Draws the game's menu, lobby and join screens, the per-player overlays and other players'
 * models, and advances particles and bullets by one step per call. Every 3D model goes through
 * DrawModel, which loads the world, view and projection matrices and a texture into each mesh's
 * BasicEffect. Screens that mix 3D models with SpriteBatch text switch the graphics device between
 * depth-tested opaque states and alpha-blended states without depth. Most methods read the shared
 * camera array and the four gamer_viewports slots, matching players to slots by Gamertag.
 * draw_name restores the 3D states after its text so that draw_player can draw the model right
 * after it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Test_Multiplayer_Shooter
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Shows each active player's current model and skin in one of four fixed screen slots,
        /// then the names, point requirements and a controls picture on top. The 3D pass comes
        /// first with opaque blending and a depth buffer, so models hide each other correctly
        /// before the text is laid over them.
        /// </summary>
        public void draw_skin_selection()
        {
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // Aspect ratio 2 and a camera at (0, 10, 1) looking at the origin give a near top-down
            // view. The four slot translations are (-2, 0, -0.5), (2, 0, -0.5), (-2, 0, 2) and (2,
            // 0, 2), one per camera index.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 2f, 1.0f, 10000.0f);
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 10, 1f), Vector3.Zero, Vector3.Up);
            Matrix rotation;

            if (camera[0].active)
            {
                // The player's own pitch and yaw spin the preview. The extra X rotation of about
                // half a turn flips the model before it is moved into its slot.
                rotation = Matrix.CreateRotationX(camera[0].updownRot) * Matrix.CreateRotationZ(camera[0].leftrightRot);
                DrawModel(player_model[camera[0].player_model], Matrix.Identity * rotation * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(-2, 0, -.5f)), view, projection, player_skin[camera[0].player_skin],1);
            }
            if (camera[1].active)
            {
                rotation = Matrix.CreateRotationX(camera[1].updownRot) * Matrix.CreateRotationZ(camera[1].leftrightRot);
                DrawModel(player_model[camera[1].player_model], Matrix.Identity * rotation * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(2, 0, -.5f)), view, projection, player_skin[camera[1].player_skin],1);
            }
            if (camera[2].active)
            {
                rotation = Matrix.CreateRotationX(camera[2].updownRot) * Matrix.CreateRotationZ(camera[2].leftrightRot);
                DrawModel(player_model[camera[2].player_model], Matrix.Identity * rotation * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(-2, 0, 2)), view, projection, player_skin[camera[2].player_skin],1);
            }
            if (camera[3].active)
            {
                rotation = Matrix.CreateRotationX(camera[3].updownRot) * Matrix.CreateRotationZ(camera[3].leftrightRot);
                DrawModel(player_model[camera[3].player_model], Matrix.Identity * rotation * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(2, 0, 2)), view, projection, player_skin[camera[3].player_skin],1);
            }
            
            // Alpha blending without depth testing lets the text draw over the models without
            // being hidden by them.
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            spriteBatch.Begin();
            // In trial mode no names or point requirements are shown, only the controls picture.
            if (!trial_mode)
            {
                if (camera[0].active)
                {
                    spriteBatch.DrawString(font, camera[0].gamer.Gamertag, new Vector2(125, 50), Color.Green);
                    // The model lock is checked first. A skin's requirement only appears once the
                    // model's requirement is met. For example, 50 points with a model needing 100
                    // shows "Need 100 Points" even if the skin needs 200.
                    if (camera[0].points < model_lock[camera[0].player_model])
                    {
                        spriteBatch.DrawString(font, "Need " + model_lock[camera[0].player_model] + " Points", new Vector2(125, 150), Color.Red);
                    }
                    else if (camera[0].points < color_lock[camera[0].player_skin])
                    {
                        spriteBatch.DrawString(font, "Need " + color_lock[camera[0].player_skin] + " Points", new Vector2(125, 150), Color.Red);
                    }
                }
                if (camera[1].active)
                {
                    spriteBatch.DrawString(font, camera[1].gamer.Gamertag, new Vector2(425, 50), Color.Green);
                    if (camera[1].points < model_lock[camera[1].player_model])
                    {
                        spriteBatch.DrawString(font, "Need " + model_lock[camera[1].player_model] + " Points", new Vector2(425, 150), Color.Red);
                    }
                    else if (camera[1].points < color_lock[camera[1].player_skin])
                    {
                        spriteBatch.DrawString(font, "Need " + color_lock[camera[1].player_skin] + " Points", new Vector2(425, 150), Color.Red);
                    }
                }
                if (camera[2].active)
                {
                    spriteBatch.DrawString(font, camera[2].gamer.Gamertag, new Vector2(125, 200), Color.Green);
                    if (camera[2].points < model_lock[camera[2].player_model])
                    {
                        spriteBatch.DrawString(font, "Need " + model_lock[camera[2].player_model] + " Points", new Vector2(125, 300), Color.Red);
                    }
                    else if (camera[2].points < color_lock[camera[2].player_skin])
                    {
                        spriteBatch.DrawString(font, "Need " + color_lock[camera[2].player_skin] + " Points", new Vector2(125, 300), Color.Red);
                    }
                }
                if (camera[3].active)
                {
                    spriteBatch.DrawString(font, camera[3].gamer.Gamertag, new Vector2(425, 200), Color.Green);
                    if (camera[3].points < model_lock[camera[3].player_model])
                    {
                        spriteBatch.DrawString(font, "Need " + model_lock[camera[3].player_model] + " Points", new Vector2(425, 300), Color.Red);
                    }
                    else if (camera[3].points < color_lock[camera[3].player_skin])
                    {
                        spriteBatch.DrawString(font, "Need " + color_lock[camera[3].player_skin] + " Points", new Vector2(425, 300), Color.Red);
                    }
                }
            }
            // The picture is centred on x = 400, which is the middle of an 800-pixel-wide screen.
            spriteBatch.Draw(sticks, new Rectangle(400 - sticks.Width / 2, 250, sticks.Width, sticks.Height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Lists the session's gamers with status suffixes, then either a waiting message or a
        /// prompt to ready up. While waiting outside trial mode, it also draws the score and the
        /// moving bullets, blocks, particles and a flying player model behind the text.
        /// </summary>
        public void draw_lobby()
        {
            spriteBatch.Begin();
            float y = 50;
            spriteBatch.DrawString(font, "Lobby (A: Ready, B: Leave, Y: Invite)", new Vector2(100, y), Color.Red);
            y += font.LineSpacing ;
            foreach (NetworkGamer g in networkSession.AllGamers)
            {
                bool already_Joined = false;
                // A local gamer is listed only if one of the four viewport slots holds the same
                // Gamertag. Signed-in local profiles that never joined a slot are skipped.
                if (g.IsLocal)
                {
                    // only list a local gamer that has a viewport with this gamer tag
                    for (int i = 0; i < 4; i++)
                    {
                        if (gamer_viewports[i] != null && g.Gamertag == gamer_viewports[i].Gamertag)
                        {
                            already_Joined = true;
                        }
                    }
                }
                else
                {
                    //regardless if this is a double account or something, add the networek gamer like normal
                    already_Joined = true;
                }
                if (already_Joined)
                {
                    string text = g.Gamertag;

                    // Suffixes are added in a fixed order, so a ready guest reads "name (Guest) -
                    // Ready!".
                    if (g.IsGuest)
                    {
                        text += " (Guest)";
                    }
                    if (g.IsReady)
                    {
                        text += " - Ready!";
                    }
                    if (g.IsTalking)
                    {
                        text += " :-O";
                    }

                    spriteBatch.DrawString(font, text, new Vector2(100, y), Color.Green);
                    y += font.LineSpacing;
                }
            }
            // The list starts at y = 50 and advances one line for the header and one per listed
            // gamer, so 122 is reached with exactly one gamer row; this assumes a font LineSpacing
            // of exactly 36 and breaks if the font changes.
            if (y == 122)
            {
                if (!trial_mode)
                {
                    spriteBatch.DrawString(font, "Looking for Players...", new Vector2(100, y), Color.White);
                    spriteBatch.DrawString(font, "Score: " + score, new Vector2(300, 325), Color.White);

                    // These models are drawn while the SpriteBatch is still open. Its text is
                    // queued and only rendered at End, after the models, so the text appears on
                    // top.
                    GraphicsDevice.BlendState = BlendState.Opaque;
                    GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                    Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 2f, 1.0f, 10000.0f);
                    Matrix view = Matrix.CreateLookAt(new Vector3(0, 10, 1f), Vector3.Zero, Vector3.Up);
                    // Rotating about X by 0 has no effect. The model is only turned about half a
                    // turn around Z.
                    Matrix rotation = Matrix.CreateRotationX(0) * Matrix.CreateRotationZ(3.14f);

                    for (int i = 0; i < flying_bullets.Count; i++)
                    {
                        DrawModel(bullet_model, Matrix.Identity * Matrix.CreateTranslation(flying_bullets[i].pos), view, projection, bullet, 1f);
                    }
                    for (int i = 0; i < flying_blocks.Count; i++)
                    {
                        DrawModel(flying_blocks[i].model, Matrix.Identity * Matrix.CreateTranslation(flying_blocks[i].pos), view, projection, flying_blocks[i].texture, 1f);
                    }

                    for (int i = 0; i < particles.Count(); i++)
                    {
                        if (particles[i].model != null)
                        {
                            // Particle models that are null are skipped, so particles without a
                            // model still update but draw nothing here.
                            DrawModel(particles[i].model, Matrix.CreateRotationY(3.14f) * Matrix.CreateRotationY(particles[i].leftrightRot) * Matrix.Identity * Matrix.CreateTranslation(particles[i].pos), view, projection, particles[i].texture, 1);
                        }
                    }
                    // The flying player uses slot 0's model and skin. Its 2D position maps X to
                    // world X and Y to world Z, at height 0.
                    DrawModel(player_model[camera[0].player_model], Matrix.Identity * rotation * Matrix.CreateRotationX(3.14f) * Matrix.CreateTranslation(new Vector3(flying_player.X, 0, flying_player.Y)), view, projection, player_skin[camera[0].player_skin],1);
                }
                else
                {
                    spriteBatch.DrawString(font, "Need Two Players for Local Game!", new Vector2(100, y), Color.White);
                }
            }
            else
            {
                spriteBatch.DrawString(font, "Ready Up to Start...", new Vector2(100,y), Color.White);
            }
            // Only the first local gamer's ready state controls the auto-ready countdown, which is
            // truncated to whole seconds.
            if(!trial_mode && !networkSession.LocalGamers[0].IsReady )
            {
                spriteBatch.DrawString(font, "Auto-Ready in: "+ (int)countdown + " seconds." , new Vector2(100, y + font.LineSpacing), Color.White);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Lists the hosts of the sessions that were found, one per line below the header.
        /// </summary>
        public void draw_available_sessions()
        {
            float y = 100;
            spriteBatch.Begin();
            spriteBatch.DrawString(font, "Available Sessions (A - Join, B - Back)", new Vector2(100, y), Color.Yellow);
            y += font.LineSpacing;
            // With selectedIndex set to 0, the first host is drawn in yellow and every other host
            // in black.
            int selectedIndex = 0;
            for (int i = 0; i < availableSessions.Count; i++)
            {
                Color c = Color.Black;
                if (i == selectedIndex)
                    c = Color.Yellow;
                spriteBatch.DrawString(font, availableSessions[i].HostGamertag, new Vector2(100, y), c);
                y += font.LineSpacing;
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Static searching screen. The help lines are spaced 25 pixels apart rather than by the
        /// font's line spacing.
        /// </summary>
        public void draw_multiplayer_options()
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(font, "Finding Match...", new Vector2(275, 100), Color.Red);
            spriteBatch.DrawString(font, "If no games are available then you will", new Vector2(75, 200), Color.Gray);
            spriteBatch.DrawString(font, "automatically host a new session. When", new Vector2(75, 225), Color.Gray);
            spriteBatch.DrawString(font, "playing with friends it is recommended", new Vector2(75, 250), Color.Gray);
            spriteBatch.DrawString(font, "that you wait until someone creates a", new Vector2(75, 275), Color.Gray);
            spriteBatch.DrawString(font, "game before everyone else tries to join.", new Vector2(75, 300), Color.Gray);
            spriteBatch.End();
        }

        /// <summary>
        /// Join screen for the first two viewport slots, showing each joined player's settings and
        /// points or a "Press A" prompt.
        /// </summary>
        public void draw_players_join()
        {
            
            spriteBatch.Begin();

            // The banner depends on the local date when this method is called. It is shown on
            // Friday, Saturday and Sunday.
            date = DateTime.Today;

            if (date.DayOfWeek == DayOfWeek.Friday || date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                spriteBatch.DrawString(font, "Double MP Weekend!", new Vector2(70 , 50), Color.YellowGreen);
                spriteBatch.DrawString(font, "Double MP Weekend!", new Vector2(445, 50), Color.YellowGreen);
            }
            // Each slot's rows are offset 100 pixels down per index, so slot 1 draws 100 pixels
            // below slot 0.
            for (int i = 0; i < 2; i++)
            {
                if (gamer_viewports[i] != null)
                {
                    if (camera[i].inverted)
                    {
                        spriteBatch.DrawString(font, "(-Y)", new Vector2(90 , 175 + i * 100), Color.Gold);
                    }
                    // 0.025 is treated as the base rotation speed, and the extra is shown scaled
                    // by 100. A speed of 0.035 shows roughly "(+ 1)", and float rounding can add
                    // digits.
                    if (camera[i].rotationSpeed != 0.025f)
                    {
                        spriteBatch.DrawString(font, "(+ " + ((camera[i].rotationSpeed - 0.025f) * 100) + ")" , new Vector2(90, 155 + i * 100), Color.Orange);
                    }
                    spriteBatch.DrawString(font, gamer_viewports[i].ToString(), new Vector2(260 , 125 + i * 100), Color.Green);
                    spriteBatch.DrawString(font, "(" + camera[i].points + " Multiplayer Points)", new Vector2(260 , 150 + i * 100), Color.Orange);
                }
                else
                {
                    spriteBatch.DrawString(font, "Press A", new Vector2(190 , 130 + i * 100), Color.Gray);
                }
            }
            // nextPlayer above zero means at least one slot was filled, so the start and settings
            // prompts appear.
            if (nextPlayer > 0)
            {
                spriteBatch.DrawString(font, "Press Start When Ready.", new Vector2(200, 300), Color.Red);
                spriteBatch.DrawString(font, "Y - Inverted. LT - Sensitivity.", new Vector2(200, 325), Color.Gray);
                spriteBatch.DrawString(font, "Press X to Tell a Friend!", new Vector2(200, 350), Color.BlueViolet);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Every mesh part's effect is cast to BasicEffect, so a model built with any other effect
        /// type throws InvalidCastException. The scale is multiplied after the world matrix, so it
        /// also scales the translation. Every call in this file passes 1, which leaves the world
        /// matrix unchanged.
        /// </summary>
        private void DrawModel(Model model, Matrix world, Matrix view, Matrix projection, Texture2D model_texture,float scale)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.TextureEnabled = true;
                    effect.Texture = model_texture;
                    effect.World = world * Matrix.CreateScale(scale);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws the faint centred overlay and then any full-screen tint for the player whose slot
        /// matches the viewer's Gamertag. The 800x500 rectangles cover the viewport from its
        /// top-left corner.
        /// </summary>
        public void draw_player_stats(Camera viewer)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(arm, new Rectangle(viewer.viewport.Width / 2 - arm.Width / 2, viewer.viewport.Height / 2 - arm.Height / 2, arm.Width, arm.Height), Color.White * 0.15f);
            for(int i = 0;i < 4; i++)
            {
                if ((gamer_viewports[i] != null)&&(viewer.gamer.Gamertag == gamer_viewports[i].Gamertag))
                {
                    // An inactive camera for the matched slot gets the red tint and a message
                    // saying movement still works.
                    if (!camera[i].active)
                    {
                        spriteBatch.Draw(bloodred, new Rectangle(0, 0, 800, 500), Color.White * 0.33f);
                        spriteBatch.DrawString(font, "You can move while dead.", new Vector2(25, 50), Color.White);
                    }
                    else
                    {
                        // The red and slow tints appear only for viewers without the power while
                        // the power is not available, chosen by power_type 6 or 9.
                        if (!viewer.has_power && !power_available && power_type == 6)
                        {
                            spriteBatch.Draw(bloodred, new Rectangle(0, 0, 800, 500), Color.White * 0.85f);
                        }
                        if (!viewer.has_power && !power_available && power_type == 9)
                        {
                            spriteBatch.Draw(slow, new Rectangle(0, 0, 800, 500), Color.White * 0.35f);
                        }
                    }
                }
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Writes a player's Gamertag above them in the viewer's viewport, then puts the 3D device
        /// states back.
        /// </summary>
        public void draw_name(Camera player, Camera viewer)
        {
            // Viewport.Project returns coordinates for the whole back buffer, including the
            // viewport's offset. The offset is subtracted below because SpriteBatch draws relative
            // to the current viewport.
            Vector3 player_screenPos = viewer.viewport.Project(player.cameraPosition, viewer.projection, viewer.view, Matrix.Identity);
            // The name is centred horizontally and lifted by three text heights. A 120x30 name is
            // shifted 60 pixels left and 90 pixels up.
            int font_width_offset = (int)font.MeasureString(player.gamer.Gamertag).X / 2;
            int font_height_offset = (int)font.MeasureString(player.gamer.Gamertag).Y * 3;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, player.gamer.Gamertag, new Vector2((int)player_screenPos.X - font_width_offset - viewer.viewport.X, (int)player_screenPos.Y - font_height_offset - viewer.viewport.Y), Color.White);
            spriteBatch.End();
            // Opaque, depth-tested states are restored here because draw_player calls DrawModel
            // immediately after this. Without this step the model would render without depth
            // testing.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            
        }


        /// <summary>
        /// Draws another player's model from the viewer's point of view, skipping players whose
        /// bounding cube is entirely outside the view frustum.
        /// </summary>
        public void draw_player(Camera player, Camera viewer)
        {
            // The cube reaches 2 units from the camera position in each direction, so it is 4
            // units wide, and is only used for this frustum test.
            cube_bound.Min = new Vector3(player.cameraPosition.X - 2, player.cameraPosition.Y - 2, player.cameraPosition.Z - 2);
            cube_bound.Max = new Vector3(player.cameraPosition.X + 2, player.cameraPosition.Y + 2, player.cameraPosition.Z + 2);
            if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
            {
                bool is_me = false;
                if (!tutorial)
                {
                    // For local players, the model and skin are copied from the matching
                    // viewport's camera so the drawn look follows that slot's selection. An
                    // inactive local camera sets is_me, so it is not drawn.
                    for (int i = 0; i < 4; i++)
                    {
                        if (gamer_viewports[i] != null && player.gamer.Gamertag == gamer_viewports[i].Gamertag)
                        {
                            player.player_model = camera[i].player_model;
                            player.player_skin = camera[i].player_skin;
                            if (!player.active)
                            {
                                is_me = true;
                            }
                        }
                    }
                }
                if (!is_me)
                {
                    // When power_type is 2 and the power is held by someone else, other players
                    // are drawn with the transparent texture and without name tags.
                    if (!tutorial && !power_available && power_type == 2 && !viewer.has_power)
                    {
                        // The model is turned about half a turn around Y, pitched, stood up by
                        // about a quarter turn around X, yawed, moved to the camera position, and
                        // then lowered one unit.
                        DrawModel(player_model[player.player_model], Matrix.Identity * (Matrix.CreateRotationY(3.14f) * Matrix.CreateRotationX(player.updownRot) * Matrix.CreateRotationX(1.57f) * Matrix.CreateRotationY(player.leftrightRot) * Matrix.CreateTranslation(player.cameraPosition)) * Matrix.CreateTranslation(new Vector3(0, -1, 0)), viewer.view, viewer.projection, transparent_block,1);
                    }
                    else
                    {
                        if (!tutorial)
                        {
                            draw_name(player, viewer);
                        }
                        DrawModel(player_model[player.player_model], Matrix.Identity * (Matrix.CreateRotationY(3.14f) * Matrix.CreateRotationX(player.updownRot) * Matrix.CreateRotationX(1.57f) * Matrix.CreateRotationY(player.leftrightRot) * Matrix.CreateTranslation(player.cameraPosition)) * Matrix.CreateTranslation(new Vector3(0, -1, 0)), viewer.view, viewer.projection, player_skin[player.player_skin],1);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every particle once and removes those whose life has reached zero or below. Type
        /// 0 particles spawn a type 1 beam whenever their life is a multiple of 10.
        /// </summary>
        public void move_particles()
        {

            // One Random for the pass, so beams spawned in the same frame differ.
            Random random = new Random();
            // Count() is read on each pass of the loop, so beams added during this pass are also
            // updated before the method returns.
            for (int i = 0; i < particles.Count(); i++)
            {
                particles[i].Update();
                if (particles[i].type == 0)
                {
                    if (particles[i].life % 10 == 0)
                    {
                        // Next(0, 4) yields 0 to 3.
                        int spin = random.Next(0, 4);
                        Particle particle = new Particle(1, beam, particles[i].pos, spin, 0, beam_texture);
                        particles.Add(particle);
                    }
                }
                if (particles[i].life <= 0)
                {
                    // Removing shifts later entries down one index, so the same index is visited
                    // again.
                    particles.Remove(particles[i]);
                    i--;
                }
            }

        }

        /// <summary>
        /// Moves every bullet in both lists one step along its facing. Vector3.Forward (0, 0, -1)
        /// is pitched about X and then yawed about Y. With both angles 0 and move_speed 2, a bullet
        /// moves by (0, 0, -2) per call.
        /// </summary>
        public void move_bullets()
        {
            foreach (Bullet bullet1 in bullets)
            {
                Matrix rotation = Matrix.CreateRotationX(bullet1.updownRot) * Matrix.CreateRotationY(bullet1.leftrightRot);
                Vector3 transformedReference = Vector3.Transform(Vector3.Forward, rotation);
                bullet1.pos += bullet1.move_speed * transformedReference;
            }
            foreach (Bullet bullet1 in temp_bullets)
            {
                Matrix rotation = Matrix.CreateRotationX(bullet1.updownRot) * Matrix.CreateRotationY(bullet1.leftrightRot);
                Vector3 transformedReference = Vector3.Transform(Vector3.Forward, rotation);
                bullet1.pos += bullet1.move_speed * transformedReference;
            }
        }
    }
}
