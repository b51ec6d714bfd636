using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Test_Multiplayer_Shooter
{
	/// <summary>
	/// A projectile. Only pos, rotations, move_speed, model and piercing are read by the game.
	/// </summary>
	public class Bullet
	{
        public float updownRot;
        public float leftrightRot;
        public Model model;
        public Vector3 pos;
        public Vector3 destination;
        public float move_speed = 3;
        /// <summary>
        /// When true, the bullet is not removed when it breaks a block.
        /// </summary>
        public bool piercing = false;
        public float angle = 0;

        public Bullet(Model nmodel, Vector3 position, Vector3 target, float updown, float leftright)
        {
            model = nmodel;
            pos = position;
            destination = target;
            updownRot = updown;
            leftrightRot = leftright;
        }
    }
}
