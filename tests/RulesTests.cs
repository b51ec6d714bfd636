/*
 * Checks gameplay rules in two ways. Powers are tested during the tutorial by moving camera 0 and
 * forcing power_type with Set. Level building is tested on Levels.Blocks alone, without a game.
 * Land puts the player above a point and waits until it stands still, the start of most power
 * checks.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNA_Data;
using Xunit;

namespace Test_Multiplayer_Shooter.Tests
{
    public class RulesTests
    {
        // What each power does to the one who holds it: 7 doubles the jump, 8 halves the fall,
        // 10 gives air jumps on landing, 3 launches on pickup, 4 shoots three, 5 pierces.
        [Fact]
        public void Powers_change_jumps_falls_and_shots()
        {
            using var run = new GameRun();
            run.Run(Script());

            // Setting jumping to 0 cancels any jump in progress, and one frame passes before Until
            // polls, so the first check does not see the state from before the move.
            IEnumerable<object> Land(Camera player, Vector3 above)
            {
                player.cameraPosition = above;
                player.jumping = 0;
                yield return 1;
                yield return run.Until(() => !player.falling && player.jumping == 0, 60);
            }

            IEnumerable<object> Script()
            {
                yield return run.StartTutorial();
                yield return run.Dismiss();
                run.Set("tut", 12);
                Camera player = run.Camera(0);

                // The tutorial's power-up is type 7, picked up on its platform.
                yield return Land(player, new Vector3(90, 9, 107));
                Assert.True(player.has_power);
                Assert.False(run.Get<bool>("power_available"));
                yield return run.Press(PlayerIndex.One, Buttons.A);
                // Jumping of 100 to 120 after one A press is the doubled jump of power 7.
                Assert.InRange(player.jumping, 100, 120);

                run.Set("power_type", 8);
                // At y 30 the player is in free fall; two samples one frame apart give a drop of
                // exactly 0.15 with power 8.
                player.cameraPosition = new Vector3(6, 30, -30);
                player.jumping = 0;
                yield return 1;
                float y = player.cameraPosition.Y;
                yield return 1;
                Assert.Equal(y - 0.15f, player.cameraPosition.Y, 3);

                run.Set("power_type", 10);
                yield return Land(player, new Vector3(6, 3, 6));
                // Landing with power 10 sets second_jump to 2 and each air A takes one; after the
                // last, falling is false again.
                Assert.Equal(2, player.second_jump);
                yield return run.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(1, player.second_jump);
                yield return run.Until(() => player.falling, 80);
                yield return run.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(0, player.second_jump);
                Assert.False(player.falling);

                var bullets = run.Get<List<Bullet>>("bullets");
                yield return Land(player, new Vector3(6, 3, 6));
                run.Set("power_type", 4);
                // Press with no buttons spends four frames holding nothing, so the trigger pull
                // that follows is a fresh press.
                yield return run.Press(PlayerIndex.One, 0);
                GameRun.Pad(PlayerIndex.One, rightTrigger: 1);
                yield return 1;
                GameRun.Pad(PlayerIndex.One);
                // One frame of trigger fires once, so three bullets mean a single shot made three.
                Assert.Equal(3, bullets.Count);
                Assert.All(bullets, b => Assert.False(b.piercing));
                // Thirty frames pass so that bullets holds only the next shot when Single checks
                // it.
                yield return 30;
                run.Set("power_type", 5);
                GameRun.Pad(PlayerIndex.One, rightTrigger: 1);
                yield return 1;
                GameRun.Pad(PlayerIndex.One);
                Assert.True(bullets.Single().piercing);

                run.Set("power_type", 3);
                // Power 3 is put back on the tutorial platform by setting power_available and
                // clearing has_power; two frames there pick it up.
                run.Set("power_available", true);
                player.has_power = false;
                player.cameraPosition = new Vector3(90, 9, 107);
                yield return 2;
                Assert.True(player.has_power);
                Assert.InRange(player.jumping, 340, 360);
                // The pitch is compared with no tolerance, so the pickup must set exactly -1.3.
                Assert.Equal(-1.3f, player.updownRot);
            }
        }

        // Every console builds the same arena from the level number, and broken blocks travel as
        // indices that half floats carry exactly: under 2048 blocks.
        [Fact]
        public void A_level_number_builds_the_same_blocks_every_time()
        {
            // Equal compares element by element, so two builds of level 7 match while level 8
            // differs.
            Assert.Equal(Levels.Blocks(7), Levels.Blocks(7));
            Assert.NotEqual(Levels.Blocks(7), Levels.Blocks(8));
            // Levels 0 to 29 each have between 1 and 2047 blocks, so every block index fits a half
            // float exactly.
            for (int level = 0; level < 30; level++)
                Assert.InRange(Levels.Blocks(level).Count, 1, 2047);
        }
    }
}
