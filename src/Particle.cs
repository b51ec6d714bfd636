/*
 * A debris or effect particle whose motion depends on its type. The constructor sets the starting
 * life per type and, for types 2 to 4, a fixed horizontal heading from leftrightRot. Each Update
 * call decrements life and moves the particle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Test_Multiplayer_Shooter
{
	public class Particle
	{
        public Model model;
        public Vector3 pos;
        public float leftrightRot;
        public float updownRot;
        public int life;
        public Texture2D texture;
        /// <summary>
        /// Set only for types 2–4: rotatedVector is the unit Vector3.Forward turned by leftrightRot
        /// about Y and serves as the drift direction.
        /// </summary>
        Matrix rotation;
        Vector3 rotatedVector;
        public int type = 0;
        public Particle(int my_type, Model my_model, Vector3 my_pos, float my_leftrightRot, float my_updownRot, Texture2D my_texture)
        {
            type = my_type;
            model = my_model;
            pos = my_pos;
            leftrightRot = my_leftrightRot;
            updownRot = my_updownRot;
            texture = my_texture;
            // Any other type keeps life at its default of 0.
            switch (type)
            {
                case 0:
                    life = 201;
                    break;

                case 1:
                    life = 100;
                    break;
                case 2:
                    life = 20;
                    rotation = Matrix.CreateRotationY(leftrightRot);

                    rotatedVector = Vector3.Transform(Vector3.Forward, rotation);
                    break;
                case 3:
                    life = 30;
                    rotation = Matrix.CreateRotationY(leftrightRot);

                    rotatedVector = Vector3.Transform(Vector3.Forward, rotation);
                    break;
                case 4:
                    life = 30;
                    rotation = Matrix.CreateRotationY(leftrightRot);

                    rotatedVector = Vector3.Transform(Vector3.Forward, rotation);
                    break;
            }
        }
        public void Update()
        {
            life--;

            switch (type)
            {
                case 0:
                   
                    break;

                case 1:
                    pos.Y+=4;
                    leftrightRot += .2f;
                    if (leftrightRot > MathHelper.TwoPi)
                        leftrightRot = 0;
                    break;
                case 2:
                    pos += .5f * rotatedVector;
                    pos.Y += .3f;
                    // life is decremented first, so from 20 it reaches 1 on the 19th call, after
                    // rising 5.7 units. The particle then becomes type 3 with life 20 instead of
                    // the constructor's 30 and keeps its heading.
                    if (life <= 1)
                    {
                        life = 20;
                        type = 3;
                    }
                    break;
                case 3:
                    pos += .75f * rotatedVector;
                    pos.Y -= .5f;
                    break;
                case 4:
                    pos += .25f * rotatedVector;
                    pos.Y -= .5f;
                    break;
            }
        }
	}
}
