using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Test_Multiplayer_Shooter.Tests
{
    public class TutorialTests
    {
        // The first Start in trial plays the tutorial; each stage advances as the player
        // stands at its place, and the last one returns to the menu.
        [Fact]
        public void Tutorial_stages_advance_by_place_and_its_end_returns_to_the_menu()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.StartTutorial();
                yield return run.Dismiss();
                Assert.Equal(1, run.Get<int>("tut"));
                Assert.Equal(2, run.Camera(0).cameraPosition.Y, 3);

                // Where each stage's message is given: on the platform above, past the yellow
                // wall, on the green platform, then along the hard run.
                var places = new (int stage, Vector3 at)[]
                {
                    (2, new Vector3(16, 5, 6)), (3, new Vector3(24, 5, 6)), (4, new Vector3(30, 1, 20)),
                    (6, new Vector3(30, 1, 36)), (7, new Vector3(50, 1, 40)), (8, new Vector3(50, 1, 102)),
                    (9, new Vector3(74, 1, 104)),
                };
                foreach (var (stage, at) in places)
                {
                    run.Camera(0).cameraPosition = at;
                    yield return run.Dismiss();
                    Assert.Equal(stage, run.Get<int>("tut"));
                    if (stage == 4)
                    {
                        // The dummy stands on the green platform until the block under it goes.
                        Camera dummy = run.Get<List<Camera>>("temp_cameras").Single();
                        yield return run.Until(() => System.Math.Abs(dummy.cameraPosition.Y) < 0.01f, 120);
                        run.Get<List<Block>>("blocks").Single(b => b.pos == new Vector3(34, -2, 32)).active = false;
                        yield return run.Dismiss();
                        Assert.Equal(5, run.Get<int>("tut"));
                    }
                }
                // By pad alone from here: run to the end of the hard run, jump onto the power-up's
                // platform and take it, then high-jump to the platform at Y 16 and to the top.
                Camera player = run.Camera(0);
                GameRun.Pad(PlayerIndex.One, y: 1);
                yield return run.Until(() => player.cameraPosition.X >= 85.5f);
                yield return Jump(player, 8.5f, 89.5f);
                GameRun.Pad(PlayerIndex.One, x: 1);
                yield return run.Until(() => player.has_power);
                GameRun.Pad(PlayerIndex.One);
                yield return Jump(player, 16.5f, 96);
                yield return run.Dismiss();
                Assert.Equal(10, run.Get<int>("tut"));
                yield return Jump(player, 40.5f, 102);
                yield return run.Dismiss();
                Assert.Equal(11, run.Get<int>("tut"));
                yield return 2;
                Assert.False(run.Get<bool>("tutorial"));
                Assert.True(run.Get<bool>("menu"));
                Assert.Empty(run.Get<List<Block>>("blocks"));
                Assert.Equal(0, run.Get<int>("nextPlayer"));
                Assert.Null(run.Get<object>("networkSession"));
                // The next Start, in trial, is the warning screen.
                yield return run.Join(PlayerIndex.One);
                yield return run.Press(PlayerIndex.One, Buttons.Start);
                Assert.True(run.Get<bool>("warning"));
            }

            // Jumps with A, waits to rise above the platform, then walks forward onto it and lands.
            IEnumerable<object> Jump(Camera player, float above, float x)
            {
                yield return run.Press(PlayerIndex.One, Buttons.A);
                yield return run.Until(() => player.cameraPosition.Y > above);
                GameRun.Pad(PlayerIndex.One, y: 1);
                yield return run.Until(() => player.cameraPosition.X >= x);
                GameRun.Pad(PlayerIndex.One);
                yield return run.Until(() => !player.falling && player.jumping == 0);
            }
        }

        // The course's own rules: a block stops a walk, a jump lands on the step above, a shot
        // breaks a block of the wall and queues its index, and a fall below -50 resets the course.
        [Fact]
        public void Walls_stop_walking_jumps_land_on_blocks_shots_break_them_and_falls_reset()
        {
            using var run = new GameRun();
            run.Run(Script());

            IEnumerable<object> Script()
            {
                yield return run.StartTutorial();
                yield return run.Dismiss();
                Camera player = run.Camera(0);
                // Walking forward (+X) ends against the step of the stage-1 platform.
                GameRun.Pad(PlayerIndex.One, y: 1);
                yield return 150;
                float stopped = player.cameraPosition.X;
                Assert.InRange(stopped, 12.5f, 12.75f);
                yield return 10;
                Assert.Equal(stopped, player.cameraPosition.X);
                // A jump while walking lands on the platform, one block higher.
                GameRun.Pad(PlayerIndex.One, Buttons.A, y: 1);
                yield return 1;
                GameRun.Pad(PlayerIndex.One, y: 1);
                yield return run.Until(() => player.cameraPosition.X > 14 && !player.falling && player.jumping == 0, 200);
                GameRun.Pad(PlayerIndex.One);
                Assert.Equal(4, player.cameraPosition.Y, 3);
                yield return run.Dismiss();
                Assert.Equal(2, run.Get<int>("tut"));

                // A shot from the platform breaks the yellow block in front, at eye height.
                var blocks = run.Get<List<Block>>("blocks");
                int standing = blocks.Count(b => b.active);
                player.cameraPosition = new Vector3(17, 4, 6);
                GameRun.Pad(PlayerIndex.One, rightTrigger: 1);
                yield return 1;
                GameRun.Pad(PlayerIndex.One);
                yield return run.Until(() => blocks.Count(b => b.active) < standing, 30);
                int broken = blocks.FindIndex(b => b.pos == new Vector3(22, 4, 6));
                Assert.False(blocks[broken].active);
                Assert.Equal(new[] { broken }, run.Get<List<int>>("kill_blocks"));

                // Off the edge and below -50: back to the start with every block and the power-up.
                player.cameraPosition = new Vector3(6, -49, -20);
                yield return run.Dismiss();
                Assert.Equal(new Vector2(6, 6), new Vector2(player.cameraPosition.X, player.cameraPosition.Z));
                Assert.All(blocks, b => Assert.True(b.active));
                Assert.True(run.Get<bool>("power_available"));
                Assert.Equal(2, run.Get<int>("tut"));
            }
        }
    }
}
