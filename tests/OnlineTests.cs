/*
 * Runs online play against a rival inside the same process. GameRun drives the game's pad 1, while
 * the test itself signs in pad 2, finds the game's PlayerMatch session, joins it and trades
 * packets by hand. The test writes packets in the layout the game reads: a DataType byte first,
 * then half floats and bytes. The last test writes an XML SaveGameData file into the storage root
 * before Run. SavedPoints reads that same file back after a match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Test_Multiplayer_Shooter.Tests
{
    public class OnlineTests
    {
        // With no session to find, the full version hosts a PlayerMatch session; alone in
        // its lobby the falling-blocks mini-game runs, the countdown readies the gamer, B leaves.
        [Fact]
        public void Alone_the_game_hosts_plays_the_mini_game_auto_readies_and_leaves_with_B()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.OnlineModelChoice();
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                var session = run.Get<NetworkSession>("networkSession");
                Assert.True(session.IsHost);
                // Find sees one PlayerMatch session, the game's own, and no Local one.
                Assert.Equal(1, NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null).Count);
                Assert.Equal(0, NetworkSession.Find(NetworkSessionType.Local, 1, null).Count);
                // The score is then checked against a window around the 30 frames that pass.
                yield return 30;
                Assert.InRange(run.Get<int>("score"), 25, 35);
                Assert.False(session.LocalGamers[0].IsReady);
                // The countdown is down to its last moment.
                run.Set("countdown", 0f);
                yield return 1;
                Assert.True(session.LocalGamers[0].IsReady);
                // Readiness alone does not take the session out of Lobby.
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);

                yield return run.Press(PlayerIndex.One, Buttons.Y);
                // The keyboard's B leaves the session, and the game hosts a new one.
                yield return run.PressKey(Keys.B);
                // The session read earlier is disposed and networkSession now holds a newly hosted
                // one, so session is read again.
                Assert.True(session.IsDisposed);
                session = run.Get<NetworkSession>("networkSession");
                Assert.True(session.IsHost);
                // The pad's B, unlike the keyboard's, returns to the menu and leaves no
                // PlayerMatch session to find.
                yield return run.Press(PlayerIndex.One, Buttons.B);
                Assert.True(session.IsDisposed);
                Assert.True(run.Get<bool>("menu"));
                Assert.Equal(0, NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null).Count);
            }
        }

        // A rival session joins the game's online session; camera and broken-block
        // packets reach the game, the game's camera packet reaches the rival, the rival's fall
        // ends the match with points and the unlock notice, a packet from the rival after it left is
        // dropped, and the winner's points are saved.
        [Fact]
        public void Online_match_exchanges_packets_counts_the_rival_and_saves_the_winners_points()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.OnlineModelChoice();
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                var session = run.Get<NetworkSession>("networkSession");

                // The rival signs in on pad 2 and joins the only session there is.
                GameRun.Pad(PlayerIndex.Two, Buttons.A);
                // ShowSignIn is called while pad 2 holds A, and pad 2 has a signed-in gamer right
                // after, which GoOnline needs.
                Guide.ShowSignIn(1, true);
                GameRun.Pad(PlayerIndex.Two);
                GameRun.GoOnline(Gamer.SignedInGamers[PlayerIndex.Two]);
                var found = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);
                Assert.Equal("Player 1", found[0].HostGamertag);
                using NetworkSession rivalSession = NetworkSession.Join(found[0]);
                LocalNetworkGamer rival = rivalSession.LocalGamers.Single();
                Assert.Equal("Player 2", rival.Gamertag);
                // The game's session already lists both gamers, since both sessions live in this
                // process.
                Assert.Equal(2, session.AllGamers.Count);
                // The rival is readied before the host's A, so that press starts the match.
                rival.IsReady = true;
                yield return run.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(NetworkSessionState.Playing, rivalSession.SessionState);
                Assert.Equal(2, run.Get<int>("starting_players"));
                Assert.Equal(new[] { "Player 2", "Player 1" }, run.Get<List<string>>("gamer_tag"));

                // One PacketWriter is reused; the KillBlocks bytes written before the first
                // SendCamera go out in the same SendData as that camera.
                var writer = new PacketWriter();
                void SendCamera(Vector3 at, bool alive)
                {
                    // Layout: type byte, three half floats for X, Y and Z, then five single bytes.
                    writer.Write((byte)DataType.CameraPosition);
                    writer.Write(new HalfSingle(at.X).PackedValue);
                    writer.Write(new HalfSingle(at.Y).PackedValue);
                    writer.Write(new HalfSingle(at.Z).PackedValue);
                    // The assert on seen.leftrightRot expects this byte to arrive as PiOver2.
                    writer.Write((byte)64);
                    writer.Write((byte)0);
                    // The alive flag is sent as 1 or 0.
                    writer.Write((byte)(alive ? 1 : 0));
                    // This byte comes back as player_model, per the assert on seen.player_model.
                    writer.Write((byte)3);
                    writer.Write((byte)4);
                    rival.SendData(writer, SendDataOptions.None);
                }
                writer.Write((byte)DataType.KillBlocks);
                // Block index 5 travels as a half float, which holds each integer up to 2048
                // exactly.
                writer.Write(new HalfSingle(5).PackedValue);
                SendCamera(new Vector3(10, 20, 30), true);
                yield return 2;
                // temp_cameras holds exactly one Camera here, built from the rival's packet.
                Camera seen = run.Get<List<Camera>>("temp_cameras").Single();
                Assert.Equal(new Vector3(10, 20, 30), seen.cameraPosition);
                Assert.Equal(MathHelper.PiOver2, seen.leftrightRot, 3);
                Assert.Equal(3, seen.player_model);
                Assert.False(run.Get<List<Block>>("blocks")[5].active);
                Assert.Equal(2, run.Get<int>("survivors"));

                // Until polls the rival's IsDataAvailable for up to 600 frames, waiting for the
                // game's own camera packet.
                yield return run.Until(() => rival.IsDataAvailable);
                var reader = new PacketReader();
                rival.ReceiveData(reader, out NetworkGamer sender);
                Assert.Equal("Player 1", sender.Gamertag);
                Assert.Equal((byte)DataType.CameraPosition, reader.ReadByte());

                // Y of -60 is below the fall limit, and the alive byte is 0.
                SendCamera(new Vector3(10, -60, 30), false);
                yield return run.Until(() => run.Get<int>("survivors") == 1);
                // The rival's last packet is read after the rival has left: the game drops it.
                SendCamera(new Vector3(10, -60, 30), false);
                rivalSession.Dispose();
                yield return 2;
                // Reaching check_unlock can take many frames, so the limit is raised to 10000.
                yield return run.Until(() => run.Get<bool>("check_unlock"), 10000);
                Assert.True(run.Get<bool>("new_unlock"));
                yield return run.Press(PlayerIndex.One, Buttons.Back);
                Assert.True(run.Get<bool>("menu"));
                var today = DateTime.Today.DayOfWeek;
                // The award depends on the weekday: 16 points Friday to Sunday, otherwise 8.
                int award = today == DayOfWeek.Friday || today == DayOfWeek.Saturday || today == DayOfWeek.Sunday ? 16 : 8;
                Assert.Equal(award, run.Camera(0).points);
                // The same award must be both in camera 0 and in the file the game saved.
                Assert.Equal(award, SavedPoints(run));
                Assert.True(session.IsDisposed);
            }
        }

        // Joining with a LIVE profile in the full version picks the storage device and
        // loads the points saved there.
        [Fact]
        public void Joining_loads_the_points_saved_on_the_storage_device()
        {
            using var run = new GameRun();
            // The save file is written before Run at StorageRoot/KB_Points/KB_Points, the path
            // SavedPoints also reads.
            Directory.CreateDirectory(Path.Combine(run.StorageRoot, "KB_Points"));
            using (var file = File.Create(Path.Combine(run.StorageRoot, "KB_Points", "KB_Points")))
                new XmlSerializer(typeof(Game1.SaveGameData)).Serialize(file, new Game1.SaveGameData { gamer_tag = "Player 1", points = 123 });
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.OnlineModelChoice();
                Assert.Equal(123, run.Camera(0).points);
                // Remember_Device is read as object because only its being set matters here.
                Assert.NotNull(run.Get<object>("Remember_Device"));
            }
        }

        /// <summary>
        /// Deserializes the saved file with the same SaveGameData type the tests write it with and
        /// returns its points.
        /// </summary>
        static int SavedPoints(GameRun run)
        {
            using var file = File.OpenRead(Path.Combine(run.StorageRoot, "KB_Points", "KB_Points"));
            return ((Game1.SaveGameData)new XmlSerializer(typeof(Game1.SaveGameData)).Deserialize(file)).points;
        }
    }
}
