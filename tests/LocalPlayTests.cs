/*
 * Drives Game1 through local play with two pads, each test as a GameRun script. A test builds a
 * nested iterator, hands it to Run, and asserts on Game1's fields between the frame counts it
 * yields. Get and Set reach private fields by name, so a renamed field fails only when the script
 * reaches it, not when the tests compile. Helper scripts such as Loaded, Join, Press and
 * LocalModelChoice run in place of the yield that returns them. The asserts after each helper
 * therefore see the game a couple of frames after the last input was released.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using XNA_Data;
using Xunit;

namespace Test_Multiplayer_Shooter.Tests
{
    public class LocalPlayTests
    {
        // Offline profiles cannot go online, so Start shows the warning; Back there drops
        // every join, A goes on to local mode.
        [Fact]
        public void Offline_profiles_get_the_warning_where_Back_drops_joins_and_A_plays_locally()
        {
            // Disposing the run after Run returns disposes any session still held in
            // networkSession and deletes the temporary storage folder.
            using var run = new GameRun();
            // Run blocks until the script ends and the game exits; an exception thrown inside the
            // script, including a failed assert, is rethrown here.
            run.Run(Script());

            // As an iterator, none of this runs until Script's first Update pulls a step, so
            // run.Game already exists when the body reads fields.
            IEnumerable<object> Script()
            {
                yield return run.Loaded();
                yield return run.Join(PlayerIndex.One);
                yield return run.Join(PlayerIndex.Two);
                // Setting check_tutorial makes Start lead to the warning instead of the tutorial
                // that StartTutorial shows Start beginning.
                run.Set("check_tutorial", true);
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                Assert.True(run.Get<bool>("warning"));
                Assert.False(run.Get<bool>("tutorial"));
                yield return run.Press(PlayerIndex.One, Buttons.Back);
                Assert.False(run.Get<bool>("warning"));
                Assert.True(run.Get<bool>("menu"));
                Assert.Equal(0, run.Get<int>("nextPlayer"));
                // Assert.Null serves as the check for each element, so every viewport slot must be
                // empty, not just the two that were filled.
                Assert.All(run.Get<SignedInGamer[]>("gamer_viewports"), Assert.Null);

                // A signed-in profile that has not joined again makes Start drop every join.
                yield return run.Join(PlayerIndex.Two);
                // Only pad 2 has joined again while pad 1's profile is still signed in, so Start
                // here neither shows the warning nor keeps pad 2's join.
                yield return run.Press(PlayerIndex.Two, Buttons.Start);
                Assert.False(run.Get<bool>("warning"));
                Assert.Equal(0, run.Get<int>("nextPlayer"));
                // With both signed-in profiles joined again, Start from pad 2 reaches the warning,
                // so the pad that presses Start need not be pad 1.
                yield return run.Join(PlayerIndex.Two);
                yield return run.Join(PlayerIndex.One);
                yield return run.Press(PlayerIndex.Two, Buttons.Start);
                Assert.True(run.Get<bool>("warning"));
                yield return run.Press(PlayerIndex.Two, Buttons.A);
                Assert.False(run.Get<bool>("warning"));
                Assert.False(run.Get<bool>("menu"));
                Assert.True(run.Get<bool>("select_skins"));
                // A leaves the menu for model choice with trial_mode set, the same local path
                // LocalModelChoice takes.
                Assert.True(run.Get<bool>("trial_mode"));
            }
        }

        // The left stick cycles models (X) and skins (Y) with wrap-around; in the full
        // version Start drops a choice the player has not the points for.
        [Fact]
        public void Sticks_cycle_models_and_skins_and_Start_drops_locked_ones_in_the_full_version()
        {
            using var run = new GameRun();
            run.Run(Script());

            // Flick holds the left stick for two frames and centres it for two, the stick
            // counterpart of Press, so each call is one move.
            IEnumerable<object> Flick(float x, float y)
            {
                GameRun.Pad(PlayerIndex.One, x: x, y: y);
                yield return 2;
                GameRun.Pad(PlayerIndex.One);
                yield return 2;
            }

            IEnumerable<object> Script()
            {
                yield return run.OnlineModelChoice();
                // The camera is read once and reused, so the asserts below rely on the camera
                // array still holding this instance after each flick.
                Camera player = run.Camera(0);
                yield return Flick(1, 0);
                Assert.Equal(1, player.player_model);
                yield return Flick(-1, 0);
                yield return Flick(-1, 0);
                // From model 0, one flick right gives 1, and two flicks left go to 0 and then wrap
                // to 17.
                Assert.Equal(17, player.player_model);
                yield return Flick(0, -1);
                Assert.Equal(18, player.player_skin);
                yield return Flick(0, 1);
                yield return Flick(0, 1);
                // Two upward flicks from 18 landing on 1 pass through the wrap from 18 back to 0.
                Assert.Equal(1, player.player_skin);
                // With 10 points, Start drops model 17 back to 0 but keeps skin 1, so
                // affordability is checked per choice; select_skins going false shows Start still
                // leaves model choice.
                player.points = 10;
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                Assert.False(run.Get<bool>("select_skins"));
                Assert.Equal(0, player.player_model);
                Assert.Equal(1, player.player_skin);
            }
        }

        // Two local players ready up in the Local lobby, the host starts, the level comes
        // from the session's properties, a player who falls below -50 is out, the results follow
        // and Back returns to the menu.
        [Fact]
        public void Local_match_from_lobby_to_results_and_back_to_the_menu()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                // LocalModelChoice leaves two joined pads on model choice; Start from there
                // creates the Local session read below.
                yield return run.LocalModelChoice();
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                yield return 2;
                var session = run.Get<NetworkSession>("networkSession");
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);
                Assert.Equal(2, session.LocalGamers.Count);
                // Neither gamer is ready yet; after pad 1's A the session is Playing, so that one
                // press gets both gamers past the lobby.
                Assert.False(session.IsEveryoneReady);

                yield return run.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(NetworkSessionState.Playing, session.SessionState);
                Assert.True(run.Get<bool>("start_level"));
                // Level and power type are read from SessionProperties 0 and 1 rather than from
                // Game1's fields, so the asserts below prove the game built its state from the
                // session.
                int level = session.SessionProperties[0].Value, power = session.SessionProperties[1].Value;
                Assert.InRange(level, 1, 29);
                // Block positions must equal, in order, the keys Levels.Blocks gives for that
                // level number.
                Assert.Equal(Levels.Blocks(level).Select(b => b.Key), run.Get<List<Block>>("blocks").Select(b => b.pos));
                Assert.Equal(power, run.Get<int>("power_type"));
                Assert.Equal(new[] { 5, 6, 0, 0 }, run.Get<int[]>("gamer_viewports_index"));
                // The projection keeps the 800x240 half screen's ratio.
                Matrix projection = run.Camera(1).projection;
                // For a perspective matrix M22/M11 is the aspect ratio, here 800/240 ≈ 3.333,
                // compared to three decimals.
                Assert.Equal(800f / 240, projection.M22 / projection.M11, 3);
                // Each local gamer's Tag holds that player's Camera, which is how the session's
                // gamers lead back to game state.
                Assert.Same(run.Camera(1), session.LocalGamers[1].Tag);
                Assert.Equal(2, run.Get<int>("survivors"));

                // Y of -51 is just under the -50 limit, and two frames are enough for the game to
                // deactivate camera 1 and drop survivors from 2 to 1.
                run.Camera(1).cameraPosition = new Vector3(0, -51, 0);
                yield return 2;
                Assert.False(run.Camera(1).active);
                Assert.Equal(1, run.Get<int>("survivors"));
                // The asserts after Back check that leaving resets the match state and not only
                // the screen, so a later match starts afresh.
                yield return run.Press(PlayerIndex.One, Buttons.Back);
                Assert.True(run.Get<bool>("menu"));
                Assert.True(session.IsDisposed);
                Assert.Null(run.Get<NetworkSession>("networkSession"));
                Assert.Empty(run.Get<List<Block>>("blocks"));
                Assert.True(run.Camera(1).active);
                Assert.Equal(0, run.Camera(0).points);
            }
        }
    }
}
