/*
 * Handles input for the skin-selection, multiplayer-options, session-picking and lobby screens,
 * and decodes incoming network packets into the shared game state. Gamepad input is edge-triggered
 * by comparing each camera's current and previous pad state. Keyboard input fires on the frame a
 * key is released. The screens hand off through shared fields: options creates a session or fills
 * availableSessions, picking joins one of those sessions and clears the list, and the lobby
 * readies gamers and starts the game. During play, ReceiveNetworkData reads records from other
 * machines into the camera objects stored in each gamer's Tag, and into temp_cameras,
 * temp_bullets, blocks, is_alive and the power flags.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Test_Multiplayer_Shooter
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Each of the four pads is handled in turn, so players can change their choices at the
        /// same time; only active cameras can change their model, skin or preview rotation.
        /// </summary>
        public void handle_skin_selection_Input()
        {
            for (int i = 0; i < 4; ++i)
            { 
                if (camera[i].active)
                {
                    // Stepping happens only on the frame the stick first crosses -0.5, so holding
                    // the stick over changes the model once rather than every frame.
                    if (camera[i].current.ThumbSticks.Left.X < -0.5 && camera[i].previous.ThumbSticks.Left.X >= -0.5)
                    {
                        --camera[i].player_model;
                        // The valid range is 0..max_player_models inclusive, and it wraps: with
                        // max_player_models = 3, stepping down from 0 gives -1, which becomes 3.
                        if (camera[i].player_model < 0)
                            camera[i].player_model = max_player_models;
                    }
                    // Moving right wraps the other way: with max_player_models = 3, stepping up
                    // from 3 gives 4, which becomes 0.
                    if (camera[i].current.ThumbSticks.Left.X > 0.5 && camera[i].previous.ThumbSticks.Left.X <= 0.5)
                    {
                        ++camera[i].player_model;
                        if (camera[i].player_model > max_player_models)
                            camera[i].player_model = 0;
                    }
                    // The vertical axis cycles skins with the same edge test and wrap rule, over
                    // 0..max_player_skins inclusive.
                    if (camera[i].current.ThumbSticks.Left.Y < -0.5 && camera[i].previous.ThumbSticks.Left.Y >= -0.5)
                    {
                        --camera[i].player_skin;
                        if (camera[i].player_skin < 0)
                            camera[i].player_skin = max_player_skins;
                    }
                    if (camera[i].current.ThumbSticks.Left.Y > 0.5 && camera[i].previous.ThumbSticks.Left.Y <= 0.5)
                    {
                        ++camera[i].player_skin;
                        if (camera[i].player_skin > max_player_skins)
                            camera[i].player_skin = 0;
                    }

                    // Rotation is applied only when the stick value differs from the previous
                    // frame, so a stick held perfectly still stops turning the preview.
                    // Subtracting the negated X adds rotationSpeed * X: with speed 0.05 and X = 1,
                    // yaw grows by 0.05.
                    if (camera[i].current.ThumbSticks.Right.X != camera[i].previous.ThumbSticks.Right.X)
                    {
                        camera[i].leftrightRot -= camera[i].rotationSpeed * -camera[i].current.ThumbSticks.Right.X;
                    }

                    // Yaw is clamped to the range -1.3 to 1.3 after every update, so the preview
                    // can never turn further than that.
                    if (camera[i].leftrightRot < -1.3f)
                        camera[i].leftrightRot = -1.3f;
                    if (camera[i].leftrightRot > 1.3f)
                        camera[i].leftrightRot = 1.3f;


                    // Pitch follows the same rule as yaw, driven by the right stick's Y axis.
                    if (camera[i].current.ThumbSticks.Right.Y != camera[i].previous.ThumbSticks.Right.Y)
                    {
                        camera[i].updownRot -= camera[i].rotationSpeed * -camera[i].current.ThumbSticks.Right.Y;

                    }

                    // Pitch is clamped to the same ±1.3 range as yaw.
                    if (camera[i].updownRot < -1.3f)
                        camera[i].updownRot = -1.3f;
                    if (camera[i].updownRot > 1.3f)
                        camera[i].updownRot = 1.3f;

                }

                // This test sits outside the active check, so Start on any of the four pads ends
                // selection, even on a pad that has not joined.
                if (camera[i].current.Buttons.Start == ButtonState.Pressed && camera[i].previous.Buttons.Start == ButtonState.Released)
                {
                    // The other pads are not processed after Start because of the return below.
                    // Rotations on all four cameras are zeroed so that gameplay starts facing
                    // forward.
                    select_skins = false;
                    for (int j = 0; j < 4; ++j)
                    {
                        camera[j].leftrightRot = 0f;
                        camera[j].updownRot = 0f;

                        // Outside trial mode, model_lock and color_lock give the points needed for
                        // each choice. A player below that threshold falls back to model or skin
                        // 0.
                        if (!trial_mode)
                        {
                            if (camera[j].points < model_lock[camera[j].player_model])
                            {
                                camera[j].player_model = 0;
                            }

                            if (camera[j].points < color_lock[camera[j].player_skin])
                            {
                                camera[j].player_skin = 0;
                            }

                        }
                    }
                    // Returning here stops the loop, so pads with a higher index are not processed
                    // on this frame.
                    return;
                }
             }
        }

        // NEW RECIEVE DATA (PLUS BULLETS)
        public void ReceiveNetworkData(LocalNetworkGamer gamer, GameTime gameTime)
        {
            // temp_bullets is cleared only when at least one packet arrives in this call. If
            // nothing arrives, the bullets from the previous call are kept.
            bool first_packet = true;

            // In trial mode, no packets are read from the gamer's queue.
            if (!trial_mode)
            {
                // Keep reading as long as incoming packets are available.
                while (gamer.IsDataAvailable)
                {

                    if (first_packet)
                    {
                        temp_bullets.Clear();
                        first_packet = false;
                    }

                    NetworkGamer sender;

                    // Read a single network packet.
                    gamer.ReceiveData(packetReader, out sender);

                    // Discard packets sent by local gamers: we already know their state! A sender
                    // that has left the session comes as null, and its packet is dropped too.
                    if (sender == null || sender.IsLocal)
                        continue;

                    bool packet_done = false;
                    // Readers inside one packet are drained until a CameraPosition record is seen;
                    // BulletPosition, KillBlocks and HasPower records fall through to read the next
                    // type byte, so a CameraPosition record is expected to close every packet.
                    while (!packet_done)
                    {
                        // Each record begins with one type byte. That byte decides how many bytes
                        // follow it and how they are read.
                        int packetType = packetReader.ReadByte();

                        switch (packetType)
                        {
                            case (byte)DataType.CameraPosition:
                                // The record is written straight into the Camera object held in
                                // the sender's Tag, so the remote player's state is updated in
                                // place.
                                Camera remoteCamera = sender.Tag as Camera;
                                HalfSingle readHalf = new HalfSingle();

                                //Pos X                            
                                readHalf.PackedValue = packetReader.ReadUInt16();
                                // Positions travel as 16-bit half floats, which are coarse far
                                // from the origin: between 512 and 1024, the spacing between
                                // values is 0.5 units.
                                remoteCamera.cameraPosition.X = readHalf.ToSingle();

                                //Pos Y
                                readHalf.PackedValue = packetReader.ReadUInt16();
                                remoteCamera.cameraPosition.Y = readHalf.ToSingle();

                                //Pos Z
                                readHalf.PackedValue = packetReader.ReadUInt16();
                                remoteCamera.cameraPosition.Z = readHalf.ToSingle();

                                //Yaw Rotation
                                // Yaw arrives as one byte covering a full turn: 64 maps to 64 * 2π
                                // / 256 = π/2. Local input clamps rotation to ±1.3, so negative
                                // angles come back as values near 2π.
                                remoteCamera.leftrightRot = packetReader.ReadByte() * MathHelper.TwoPi / 256f;

                                //Pitch Rotation
                                // Pitch uses the same byte-per-turn scale as yaw.
                                remoteCamera.updownRot = packetReader.ReadByte() * MathHelper.TwoPi / 256f;

                                //Active
                                // Only a packed value of exactly 1 counts as active; any other
                                // byte marks the remote player inactive.
                                if (packetReader.ReadByte() == 1)
                                    remoteCamera.active = true;
                                else
                                    remoteCamera.active = false;

                                //Player Model
                                remoteCamera.player_model = packetReader.ReadByte();

                                // A model byte above max_player_models resets to 0, so a remote
                                // player's model index always stays inside the local range.
                                if (remoteCamera.player_model > max_player_models)
                                {
                                    remoteCamera.player_model = 0;
                                }

                                //Player Skin
                                remoteCamera.player_skin = packetReader.ReadByte();

                                // Skin bytes are bounded the same way, against max_player_skins.
                                if (remoteCamera.player_skin > max_player_skins)
                                {
                                    remoteCamera.player_skin = 0;
                                }

                                // Setting gamer here lets the Gamertag search below match this
                                // camera against the entries in temp_cameras.
                                remoteCamera.gamer = sender;

                                // IF THIS PLAYER IS ACTIVE // UPDATE/ADD
                                if (remoteCamera.active)
                                {
                                    // temp_cameras holds at most one entry per Gamertag. An
                                    // unknown active player is appended; a known one is updated.
                                    int pos = -1;
                                    for (int i = 0; i < temp_cameras.Count(); ++i)
                                    {
                                        if (temp_cameras[i].gamer.Gamertag == remoteCamera.gamer.Gamertag)
                                        {
                                            pos = i;
                                            break;
                                        }
                                    }

                                    if (pos == -1)
                                    {
                                        temp_cameras.Add(remoteCamera);
                                    }
                                    else
                                    {
                                        // Only position, both rotations and the active flag are
                                        // copied into an existing entry; model and skin are not
                                        // copied here.
                                        temp_cameras[pos].cameraPosition = remoteCamera.cameraPosition;
                                        temp_cameras[pos].updownRot = remoteCamera.updownRot;
                                        temp_cameras[pos].leftrightRot = remoteCamera.leftrightRot;
                                        temp_cameras[pos].active = remoteCamera.active;
                                    }
                                }

                                // REMOVE IT
                                else
                                {
                                    // An inactive player keeps its entry in temp_cameras, which is
                                    // only marked inactive.
                                    for (int i = 0; i < temp_cameras.Count(); ++i)
                                    {
                                        if (temp_cameras[i].gamer.Gamertag == remoteCamera.gamer.Gamertag)
                                        {
                                            temp_cameras[i].active = false;
                                            break;
                                        }
                                    }

                                    //strip this gamers bullets
                                    for (int i = 0; i < gamer_tag.Count; ++i)
                                    {
                                        // gamer_tag and is_alive are parallel lists, one entry per
                                        // bullet. Every bullet whose tag matches the departing
                                        // sender is marked dead.
                                        if (gamer_tag[i] == sender.Gamertag)
                                        {

                                            is_alive[i] = false;

                                        }
                                    }

                                }



                                // A CameraPosition record ends the packet. The outer loop then
                                // moves on to the next queued packet.
                                packet_done = true;

                                break;
                            // A bullet record carries 8 bytes after its type: three half-float
                            // coordinates, then a yaw byte and a pitch byte.
                            case (byte)DataType.BulletPosition:
                                // NEW BULLET IS BROADCAST!
                                Vector3 bullet_absPos = Vector3.Zero;
                                HalfSingle readHalf16 = new HalfSingle();

                                //pos x y z
                                readHalf16.PackedValue = packetReader.ReadUInt16();
                                bullet_absPos.X = readHalf16.ToSingle();

                                readHalf16.PackedValue = packetReader.ReadUInt16();
                                bullet_absPos.Y = readHalf16.ToSingle();

                                readHalf16.PackedValue = packetReader.ReadUInt16();
                                bullet_absPos.Z = readHalf16.ToSingle();

                                // yaw pitch
                                float bullet_yaw = packetReader.ReadByte() * MathHelper.TwoPi / 256f;
                                // Pitch uses the same scale as yaw, one byte per full turn, so 128
                                // maps to π.
                                float bullet_pitch = packetReader.ReadByte() * MathHelper.TwoPi / 256f;

                                //create bullet
                                Bullet temp = new Bullet(bullet_model, bullet_absPos, Vector3.Zero, bullet_pitch, bullet_yaw);

                                // Since temp_bullets was cleared at the first packet of this call,
                                // it holds only the bullets received during this call.
                                temp_bullets.Add(temp);

                                break;
                            // The block index travels as a half float and is truncated back to an
                            // int. Half floats hold every integer exactly only up to 2048.
                            case (byte)DataType.KillBlocks:
                                HalfSingle packed_index = new HalfSingle();

                                packed_index.PackedValue = packetReader.ReadUInt16();
                                int index = (int)packed_index.ToSingle();

                                // Out-of-range indices are dropped. The break leaves only the
                                // switch, so reading continues with the next type byte.
                                if (index < 0 || index >= blocks.Count())
                                    break;

                                // The burst and the sound happen only if the block was still
                                // active, so a repeated kill record for the same block is silent.
                                if (blocks[index].active)
                                {
                                    // A burst adds 4 particles, but only while fewer than 20
                                    // exist, so the list can reach 23.
                                    if (particles.Count < 20)
                                    {
                                        // A new Random is created for each kill record.
                                        Random r = new Random();

                                        //create 4 particles
                                        int xp = 0, yp = 0, zp = 0;

                                        // Random.Next excludes its upper bound, so xp and zp fall
                                        // in -5..5, giving offsets of ±0.5 units. yp falls in
                                        // -31..31, giving ±3.1.
                                        xp = r.Next(-5, 6);
                                        zp = r.Next(-5, 6);
                                        yp = r.Next(-31, 32);

                                        // The first two particles start one unit above the block,
                                        // with 2 as the first constructor argument.
                                        Particle temp2 = new Particle(2, breaker, new Vector3(blocks[index].pos.X + (xp * 0.1f), blocks[index].pos.Y+1, blocks[index].pos.Z + (zp * 0.1f)), (float)(yp * 0.1), 0, blocks[index].texture);
                                        particles.Add(temp2);

                                        xp = r.Next(-5, 6);
                                        zp = r.Next(-5, 6);
                                        yp = r.Next(-31, 32);

                                        temp2 = new Particle(2, breaker, new Vector3(blocks[index].pos.X + (xp * 0.1f), blocks[index].pos.Y + 1, blocks[index].pos.Z + (zp * 0.1f)), (float)(yp * 0.1), 0, blocks[index].texture);
                                        particles.Add(temp2);


                                        xp = r.Next(-5, 6);
                                        zp = r.Next(-5, 6);
                                        yp = r.Next(-31, 32);

                                        // The last two particles start one unit below the block
                                        // and use 4 as the first argument.
                                        temp2 = new Particle(4, breaker, new Vector3(blocks[index].pos.X + (xp * 0.1f), blocks[index].pos.Y - 1, blocks[index].pos.Z + (zp * 0.1f)), (float)(yp * 0.1), 0, blocks[index].texture);
                                        particles.Add(temp2);


                                        xp = r.Next(-5, 6);
                                        zp = r.Next(-5, 6);
                                        yp = r.Next(-31, 32);

                                        // The x and z offsets are swapped here, but both come from
                                        // the same -5..5 range.
                                        temp2 = new Particle(4, breaker, new Vector3(blocks[index].pos.X + (zp * 0.1f), blocks[index].pos.Y - 1, blocks[index].pos.Z + (xp * 0.1f)), (float)(yp * 0.1), 0, blocks[index].texture);
                                        particles.Add(temp2);

                                    }

                                    // The break sound plays for every active block that is
                                    // destroyed, even when the particle cap skipped the burst.
                                    sounds[2].Play();
                                }
                                
                                //deactivate
                                blocks[index].active = false;

                                break;
                            // A HasPower record has no payload. Only the first such record clears
                            // power_available and plays the power sound.
                            case (byte)DataType.HasPower:

                                if (power_available)
                                {
                                    power_available = false;
                                    power_sounds[0].Play();
                                    sound_played = true;
                                }

                                break;
                        }
                    }
                }
            }
        }

        // HANDLE LOBBY INPUT
        public void handle_lobby_input()
        {


            // HOST PHASE
            if (currentKeyboardState.IsKeyUp(Keys.A) && oldKeyboardState.IsKeyDown(Keys.A))
            {
                // Releasing A marks every local gamer in the session ready. The host uses this
                // when checking whether to start.
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                    localGamer.IsReady = true;
            }

            // Releasing B tears down the session and returns at once, because the code below would
            // dereference the now-null networkSession. Unlike the pad B path, this does not set
            // menu.
            if (currentKeyboardState.IsKeyUp(Keys.B) && oldKeyboardState.IsKeyDown(Keys.B))
            {
                networkSession.Dispose();
                networkSession = null;
                availableSessions = null;
                return;
            }

            // XBOX LIVE PHASE
            if (camera[0].current.Buttons.A == ButtonState.Pressed && camera[0].previous.Buttons.A == ButtonState.Released)
            {
                // Pad 0's A press marks all local gamers ready, the same as the keyboard A key.
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                    localGamer.IsReady = true;
            }

            // The invite overlay opens only when the Guide is hidden and the signed-in gamer at
            // index camera[0].which is not a guest, is on Live, and may join online sessions.
            if (camera[0].current.Buttons.Y == ButtonState.Pressed && camera[0].previous.Buttons.Y == ButtonState.Released && !Guide.IsVisible)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[camera[0].which];
                if (!gamer.IsGuest && gamer.IsSignedInToLive && gamer.Privileges.AllowOnlineSessions)
                {
                    Guide.ShowGameInvite(camera[0].which, null);
                }
            }

            // NETWORK START GAME
            if (networkSession.IsHost)
            {
                // The host starts the game once everyone is ready and the local count nextPlayer
                // plus the remote gamers is above 1. For example, 1 local and 1 remote gives 2 and
                // the game starts; a lone local player does not.
                if (networkSession.IsEveryoneReady && (nextPlayer + networkSession.RemoteGamers.Count) > 1)
                    networkSession.StartGame();
            }

            // The session is pumped once on every call, so ready flags and session events are
            // exchanged.
            networkSession.Update();

            // BACK TO MENU
            if (camera[0].current.Buttons.B == ButtonState.Pressed && camera[0].previous.Buttons.B == ButtonState.Released)
            {
                // Gamers are marked unready and the session is updated once before it is disposed,
                // so the change is sent while the session still exists.
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                    localGamer.IsReady = false;

                networkSession.Update();

                if (availableSessions != null)
                    availableSessions.Dispose();
                // Dispose is called repeatedly until the session reports that it is disposed.
                while (!networkSession.IsDisposed)
                    networkSession.Dispose();

                networkSession = null;
                availableSessions = null;

                // Both references are nulled before returning to the menu, so no later screen
                // reuses the closed session.
                menu = true;
            }
        }

        /// <summary>
        /// Lets pad 0 browse the sessions found by handle_multiplayer_options, join one, or discard
        /// the results.
        /// </summary>
        public void handle_picking_session()
        {
            // On A, the selected session is joined, its events are hooked, and the search results
            // are disposed. The method returns even when the list was empty, so A never also
            // counts as a move.
            if (camera[0].current.Buttons.A == ButtonState.Pressed && camera[0].previous.Buttons.A == ButtonState.Released)
            {
                if (availableSessions.Count > 0)
                {
                    networkSession = NetworkSession.Join(availableSessions[selectedSessionIndex]);
                    HookSessionEvents();

                    availableSessions.Dispose();
                    availableSessions = null;
                }
                return;
            }

            // NEW HANDLE CONTROL
            if (camera[0].current.ThumbSticks.Left.Y < -0.24 && camera[0].previous.ThumbSticks.Left.Y >= -0.24)
            {
                // Stick down (negative Y) moves to the next session, stopping at the last index so
                // selectedSessionIndex stays inside the list.
                if( selectedSessionIndex < availableSessions.Count - 1 )
                    selectedSessionIndex++;
            }
            else if (camera[0].current.ThumbSticks.Left.Y > 0.24 && camera[0].previous.ThumbSticks.Left.Y <= 0.24)
            {
                // Stick up moves back, stopping at index 0.
                if( selectedSessionIndex > 0 )
                    selectedSessionIndex--;
            }
            else if (camera[0].current.Buttons.B == ButtonState.Pressed && camera[0].previous.Buttons.B == ButtonState.Released)
            {
                // B disposes the search results and nulls the reference.
                availableSessions.Dispose();
                availableSessions = null;
            }
        }

        /// <summary>
        /// The keyboard and gamepad checks are separate if-chains, so a key and a button can both
        /// take effect in the same frame.
        /// </summary>
        public void handle_multiplayer_options()
        {
            // KEYBOARD INPUT
            if (currentKeyboardState.IsKeyUp(Keys.A) && oldKeyboardState.IsKeyDown(Keys.A))
            {
                // Releasing A hosts a new session through CreateSession.
                CreateSession();
            }
            else if (currentKeyboardState.IsKeyUp(Keys.X) && oldKeyboardState.IsKeyDown(Keys.X))
            {
                // The second argument to NetworkSession.Find is the number of local gamers that
                // will join: 1 here. The index resets to 0 so the picking screen starts at the
                // first result.
                availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);
                selectedSessionIndex = 0;
            }
            else if (currentKeyboardState.IsKeyUp(Keys.B) && oldKeyboardState.IsKeyDown(Keys.B))
            {
                // Releasing B returns to the menu and clears the viewports, camera active flags,
                // player-slot flags and nextPlayer, so players must join again.
                menu = true;
                gamer_viewports[0] = null;
                gamer_viewports[1] = null;
                gamer_viewports[2] = null;
                gamer_viewports[3] = null;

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

            // XBOX LIVE INPUT
            if (camera[0].current.Buttons.A == ButtonState.Pressed && camera[0].previous.Buttons.A == ButtonState.Released)
            {
                // Pad A hosts a session, the same as the keyboard A key.
                CreateSession();
            }
            else if (camera[0].current.Buttons.X == ButtonState.Pressed && camera[0].previous.Buttons.X == ButtonState.Released)
            {
                // The pad search allows up to 4 local gamers, unlike the keyboard search, which
                // allows 1.
                availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 4, null);
                selectedSessionIndex = 0;
            }
            else if (camera[0].current.Buttons.B == ButtonState.Pressed && camera[0].previous.Buttons.B == ButtonState.Released)
            {
                // Pad B performs the same reset as the keyboard B key, and also zeroes second_jump
                // and clears inverted on all four cameras.
                menu = true;

                camera[0].second_jump = 0;
                camera[1].second_jump = 0;
                camera[2].second_jump = 0;
                camera[3].second_jump = 0;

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

                firstPlayer = false;
                secondPlayer = false;
                thirdPlayer = false;
                fourthPlayer = false;

                nextPlayer = 0;
            }

        }
    }

    // The record types of a packet; each record starts with its type as a byte.
    public enum DataType : byte { CameraPosition, BulletPosition, KillBlocks, HasPower }
}
