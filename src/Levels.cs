using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XNA_Data
{
    /// <summary>
    /// Level layouts: each block as its position and its index into Game1.blocktexture (0 blue,
    /// 1 red, 2 yellow, 3 green, 4 orange). A standing player's Y is the block's Y + 2, and blocks
    /// 2 apart make a floor without gaps.
    /// </summary>
    public static class Levels
    {
        /// <summary>Where the tutorial's power-up (type 7, the high jump) waits.</summary>
        public static readonly Vector3 TutorialPower = new Vector3(90, 8, 107);

        /// <summary>
        /// Level 0 is the tutorial course; levels 1 to 29 are arenas built from the level number
        /// alone, so every console builds the same blocks in the same order.
        /// </summary>
        public static List<KeyValuePair<Vector3, int>> Blocks(int level)
        {
            var blocks = new List<KeyValuePair<Vector3, int>>();
            if (level == 0)
            {
                // Start: the player falls from (6, 8, 6) onto this platform.
                Floor(blocks, 0, 12, 0, 2, 10, 0);
                // Stage 1: one block higher, so only a jump gets on it (X >= 14).
                Floor(blocks, 14, 20, 2, 2, 10, 4);
                // Stage 2: a floor behind a yellow wall too tall to jump; a shot opens it (X >= 22).
                Floor(blocks, 22, 28, 2, 2, 10, 1);
                for (int y = 4; y <= 16; y += 2)
                    Floor(blocks, 22, 22, y, 2, 10, 2);
                // Stage 3: the large green platform to the right and below (Z >= 16), under the
                // dummy dropped at (34, 16, 32); stage 5 is its far side (Z >= 34).
                Floor(blocks, 26, 42, -2, 16, 40, 3);
                // Stage 6: a hard run of single blocks with gaps to jump: east to X 50 (X >= 48),
                // north to Z 104 (Z >= 102), then east to X 86 (X >= 72).
                blocks.Add(Block(46, -2, 36, 4));
                for (int z = 36; z <= 104; z += 2)
                    if (z != 60 && z != 80)
                        blocks.Add(Block(50, -2, z, 4));
                for (int x = 52; x <= 86; x += 2)
                    if (x != 70)
                        blocks.Add(Block(x, -2, 104, 4));
                // Stages 8 to 10: the power-up's platform, then one at Y 16 and one at Y 40, each
                // reached from the one before by the high jump (a rise of about 30.7).
                Floor(blocks, 88, 92, 6, 105, 109, 1);
                Floor(blocks, 94, 98, 14, 105, 109, 0);
                Floor(blocks, 100, 104, 38, 105, 109, 3);
                return blocks;
            }
            // Arenas: one to three floors of 8 to 12 blocks a side, 12 apart in height, with holes.
            var random = new Random(level);
            int size = 8 + level % 5;
            int floors = 1 + level % 3;
            for (int f = 0; f < floors; f++)
                for (int x = 0; x < size; x++)
                    for (int z = 0; z < size; z++)
                        if (random.Next(100) >= 15)
                            blocks.Add(Block(x * 2 - size, -12 * f, z * 2 - size, random.Next(5)));
            return blocks;
        }

        static void Floor(List<KeyValuePair<Vector3, int>> blocks, int x1, int x2, int y, int z1, int z2, int texture)
        {
            for (int x = x1; x <= x2; x += 2)
                for (int z = z1; z <= z2; z += 2)
                    blocks.Add(Block(x, y, z, texture));
        }

        static KeyValuePair<Vector3, int> Block(float x, float y, float z, int texture)
        {
            return new KeyValuePair<Vector3, int>(new Vector3(x, y, z), texture);
        }
    }
}
