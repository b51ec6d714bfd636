using System.Collections.Generic;
using Microsoft.Xna.Framework;
using XNA_Data;

namespace Test_Multiplayer_Shooter
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the level's blocks and sets the match up: level 0 is the tutorial course with its
        /// own power-up (power -1), levels 1 to 29 are arenas with power type 1 to 10 on top of a
        /// block. Everything a previous match left is cleared.
        /// </summary>
        public void Level_Setup(int level, int power)
        {
            blocks.Clear();
            foreach (KeyValuePair<Vector3, int> block in Levels.Blocks(level))
            {
                blocks.Add(new Block(model, block.Key, blocktexture[block.Value]));
            }
            if (power == -1)
            {
                power_type = 7;
                power_pos = Levels.TutorialPower;
            }
            else
            {
                power_type = power;
                power_pos = blocks[(level * 7) % blocks.Count].pos + new Vector3(0, 2, 0);
            }
            power_available = true;

            bullets.Clear();
            temp_bullets.Clear();
            particles.Clear();
            kill_blocks.Clear();
            sound_played = false;
            sound_timer = 0;
            foreach (Camera cam in camera)
            {
                cam.has_power = false;
                cam.movement_speed = 2.5f;
                cam.second_jump = 0;
                cam.jumping = 0;
                cam.falling = true;
                cam.reload_time = 0;
                cam.play_death_sound = false;
                cam.death_particles = false;
            }

            // The tutorial's caller gives camera[0] the whole screen itself.
            if (level > 0)
            {
                // One player: full screen; two: top and bottom halves; three or four: quarters.
                for (int i = 0; i < nextPlayer; i += 1)
                {
                    gamer_viewports_index[i] = nextPlayer == 1 ? 0 : nextPlayer == 2 ? 5 + i : 1 + i;
                    camera[i].set_Viewport(gamer_viewports_index[i]);
                }
            }
        }
    }
}
