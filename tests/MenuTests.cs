/*
 * Checks the title menu through GameRun scripts: loading and drawing, joining pads, and the
 * options each player sets. The first test also hooks OnDraw, which GameRun's Script component
 * calls on each Draw. It records whether anything drew before game_load turned true and copies the
 * screen after it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Test_Multiplayer_Shooter.Tests
{
    public class MenuTests
    {
        // "Loading Cubes..." first, then every asset loads and the title menu draws.
        [Fact]
        public void Start_loads_every_asset_and_draws_the_title_menu()
        {
            using var run = new GameRun();
            bool drewLoading = false;
            Color[] menuPixels = null;
            // Before game_load the hook only notes that a loading frame drew; afterwards it copies
            // whatever the back buffer holds into menuPixels.
            run.OnDraw = game =>
            {
                if (!run.Get<bool>("game_load"))
                    drewLoading = true;
                else
                {
                    // The array is sized for an 800x480 back buffer, one Color per pixel.
                    menuPixels = new Color[800 * 480];
                    game.GraphicsDevice.GetBackBufferData(menuPixels);
                }
            };
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.Loaded();
                // Three more frames make sure Draw has run with game_load true, so menuPixels is
                // set before Contains reads it.
                yield return 3;
                Assert.True(drewLoading);
                Assert.True(run.Get<bool>("menu"));
                Assert.NotNull(run.Get<SpriteFont>("font"));
                Assert.Equal(6, run.Get<Model>("skyboxModel").Meshes.Count);
                // Assert.All with Assert.NotNull checks every slot of each content array, so a
                // single missing load fails the test.
                Assert.All(run.Get<Model[]>("player_model"), Assert.NotNull);
                Assert.All(run.Get<Texture2D[]>("player_skin"), Assert.NotNull);
                Assert.All(run.Get<Texture2D[]>("blocktexture"), Assert.NotNull);
                Assert.NotNull(run.Get<Effect>("effect").Techniques["Textured"]);
                // The rotating title cube is drawn in the middle of the screen.
                Assert.Contains(menuPixels, p => p != Color.Black);
            }
        }

        // A signs in a profile and joins its slot; Y inverts look, LT cycles sensitivity,
        // X (tell a friend) does nothing offline.
        [Fact]
        public void A_joins_a_slot_and_Y_LT_X_set_that_players_options()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.Loaded();
                yield return run.Join(PlayerIndex.One);
                Assert.Equal(1, run.Get<int>("nextPlayer"));
                Assert.Equal("Player 1", run.Get<SignedInGamer[]>("gamer_viewports")[0].ToString());
                Assert.NotNull(run.Get<Texture2D[]>("gamer_picture")[0]);
                // A alone signs in a local profile, not one on LIVE; OnlineModelChoice turns LIVE
                // on with GoOnline.
                Assert.False(Gamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive);

                yield return run.Press(PlayerIndex.One, Buttons.Y);
                Assert.True(run.Camera(0).inverted);
                // LT is held and released by hand rather than through Press because a trigger is
                // an axis, not a button; one pull leaves rotationSpeed at 0.035.
                GameRun.Pad(PlayerIndex.One, leftTrigger: 1);
                yield return 2;
                GameRun.Pad(PlayerIndex.One);
                yield return 2;
                Assert.Equal(0.035f, run.Camera(0).rotationSpeed, 3);
                // No assert follows X; the script only has to carry on without an exception.
                yield return run.Press(PlayerIndex.One, Buttons.X);

                // Pad 2's options start from defaults: pad 1's inverted look does not carry over
                // to camera 1.
                yield return run.Join(PlayerIndex.Two);
                Assert.Equal(2, run.Get<int>("nextPlayer"));
                Assert.Equal("Player 2", run.Camera(1).gamer.Gamertag);
                Assert.False(run.Camera(1).inverted);
            }
        }

        // A pad with no profile only opens the sign-in: the slot is filled on the next A.
        [Fact]
        public void A_signs_in_only_the_pads_that_hold_it()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.Loaded();
                // Pad 2 presses A while pad 1 does nothing at all.
                GameRun.Pad(PlayerIndex.Two, Buttons.A);
                yield return 1;
                // Gamer.SignedInGamers is indexed by PlayerIndex, so pad 1's entry is null while
                // the collection has one member.
                Assert.Single(Gamer.SignedInGamers);
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);
                // Two frames later the slot is filled, and because pad 2 joined first it takes
                // camera 0, so slots follow the order of joining, not pad numbers.
                yield return 2;
                Assert.Equal(PlayerIndex.Two, run.Camera(0).which);
                Assert.Equal(1, run.Get<int>("nextPlayer"));
            }
        }
    }
}
