/*
 * Holds one world block's model, texture and position, plus an active flag, true on construction,
 * that drawing, movement and hit tests check first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Test_Multiplayer_Shooter
{
	public class Block
	{


        public Texture2D texture;
        public Model model;
        public Vector3 pos;
        public float angle;

        public bool active = true;
        public Block(Model nmodel, Vector3 position, Texture2D mytext)
        {
            model = nmodel;
            pos = position;
            texture = mytext;
            active = true;
        }
	}
}
