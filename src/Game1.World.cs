/*
 * World logic for the game: drawing bullets, particles, blocks and the power mark, the player's
 * movement, jump and shooting rules, and bullet-versus-block hits. The draw methods share one
 * bounding-box field, cube_bound, which each overwrites per object to cull anything outside
 * Frustum before calling DrawModel with the camera's view and projection. check_movement turns
 * controller press edges into jumps and shots, adds new bullets to bullets, and recomputes the
 * camera's four can_move flags from the active blocks. check_collision removes bullets that leave
 * the arena or strike an active block. It deactivates the struck block, spawns debris into
 * particles and, outside trial mode, records the block's index in kill_blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Test_Multiplayer_Shooter
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        //______________________________________________________________________ Methods
      
      


        #region help_Microsoft_functions


 

  

 



        // draw bullets and temporary bullets
        public void draw_bullets(Camera camera)
        {
            

            foreach (Bullet bu in bullets)
            {
                // Each bullet is tested as a 4-unit cube centred on its position (±2 per axis);
                // only a cube lying entirely outside Frustum is skipped, so bullets partly on
                // screen still draw.
                cube_bound.Min = new Vector3(bu.pos.X-2, bu.pos.Y-2,bu.pos.Z-2);
                cube_bound.Max = new Vector3(bu.pos.X+2, bu.pos.Y+2, bu.pos.Z+2);

                // XNA matrices apply left to right: the model is first turned 180° about Y, then
                // pitched by updownRot, yawed by leftrightRot and moved to pos; Matrix.Identity
                // changes nothing.
                if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                    DrawModel(bu.model, Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(bu.updownRot) * Matrix.CreateRotationY(bu.leftrightRot) * Matrix.Identity * Matrix.CreateTranslation(bu.pos), camera.view, camera.projection, bullet, 1);
            }

            // temp_bullets get the same culling and transform as bullets and share the bullet
            // texture.
            foreach (Bullet bu in temp_bullets)
            {
                cube_bound.Min = new Vector3(bu.pos.X - 2, bu.pos.Y - 2, bu.pos.Z - 2);
                cube_bound.Max = new Vector3(bu.pos.X + 2, bu.pos.Y + 2, bu.pos.Z + 2);

                if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                 DrawModel(bu.model, Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(bu.updownRot) * Matrix.CreateRotationY(bu.leftrightRot) * Matrix.Identity * Matrix.CreateTranslation(bu.pos), camera.view, camera.projection, bullet, 1);
            }
          
        }
        // draw particels , each with its owm model, render and texture
        public void draw_particles(Camera camera)
        {
           
            // Particles are not frustum culled, and any with a null model are skipped.
            for (int v = 0; v < particles.Count(); v++)
            {
                // Only yaw is applied, after a 3.14 (about π) turn; updownRot is ignored when
                // drawing.
                if (particles[v].model != null)
                 DrawModel(particles[v].model, Matrix.CreateRotationY(3.14f) * Matrix.CreateRotationY(particles[v].leftrightRot) * Matrix.Identity * Matrix.CreateTranslation(particles[v].pos), camera.view, camera.projection, particles[v].texture, 1);
         
            }
        }

        // draw the mark that determines the power avaiable for the player
        public void draw_mark(Camera camera)
        {
        
                // The mark is laid flat by a −1.57 (about −90°) X rotation, spun about Y at twice
                // rotate_title, and placed at power_pos.
                DrawModel(mark, Matrix.CreateRotationX(-1.57f) * Matrix.CreateRotationY(rotate_title*2) *  Matrix.Identity * Matrix.CreateTranslation(power_pos), camera.view, camera.projection, player_skin[9], 1);
           
        }

        // draw all blocks from the world
        public void draw_blocks(Camera camera)
        {
            // Inactive blocks are skipped; active ones use the same ±2 cube culling as bullets and
            // are drawn unrotated with their own texture.
            for (int v = 0; v < blocks.Count(); v++)
            {
                if (blocks[v].active == true)
                {
                    cube_bound.Min = new Vector3(blocks[v].pos.X - 2, blocks[v].pos.Y - 2, blocks[v].pos.Z - 2);
                    cube_bound.Max = new Vector3(blocks[v].pos.X + 2, blocks[v].pos.Y + 2, blocks[v].pos.Z + 2);

                    if (Frustum.Contains(cube_bound) != ContainmentType.Disjoint)
                        DrawModel(blocks[v].model, Matrix.Identity * Matrix.CreateTranslation(blocks[v].pos), camera.view, camera.projection, blocks[v].texture, 1);
                }
            }
        }
        // draw xray blocks, with a transparent texture
        public void draw_xray_blocks(Camera camera)
        {
            // Same culling as draw_blocks, but every block is drawn with transparent_block instead
            // of its own texture.
            for (int v = 0; v < blocks.Count(); v++)
            {
                if (blocks[v].active == true)
                {
                    cube_bound.Min = new Vector3(blocks[v].pos.X - 2, blocks[v].pos.Y - 2, blocks[v].pos.Z - 2);
                    cube_bound.Max = new Vector3(blocks[v].pos.X + 2, blocks[v].pos.Y + 2, blocks[v].pos.Z + 2);

                    if ( Frustum.Contains(cube_bound)!= ContainmentType.Disjoint)
                        DrawModel(blocks[v].model, Matrix.Identity * Matrix.CreateTranslation(blocks[v].pos), camera.view, camera.projection, transparent_block, 1);
                }
            }
        }
        // for all active blocks, determines position for a motional camera
        public void check_movement(Camera camera)
        {
            // All four flags start true and the loop below only ever clears them, so a single
            // block in the way is enough to forbid a direction; each call recomputes them from the
            // current blocks.
            camera.can_move_forward = true;
            camera.can_move_back = true;
            camera.can_move_left = true;
            camera.can_move_right = true;

            foreach (Block bl in blocks)
            {
         
                if (bl.active == true)
                {
                 
                        if (camera.falling)
                        {

                            // Landing: while falling and not jumping, a camera whose Y lies in
                            // [block Y+1, block Y+2] and whose X and Z are within 1.25 of the
                            // block centre is snapped onto it; e.g. a block at Y=0 and a camera at
                            // Y=1.7 gives Y=2.
                            if (camera.jumping == 0 && camera.cameraPosition.Y <= bl.pos.Y + 2 && camera.cameraPosition.Y >= bl.pos.Y + 1 && camera.cameraPosition.X > bl.pos.X - 1.25 && camera.cameraPosition.X < bl.pos.X + 1.25 && camera.cameraPosition.Z > bl.pos.Z - 1.25 && camera.cameraPosition.Z < bl.pos.Z + 1.25)
                            {
                                camera.falling = false;
                                camera.cameraPosition.Y = bl.pos.Y + 2;
                                // With power_type 10, each landing refills second_jump to 2.
                                if (camera.has_power && power_type == 10)
                                {
                                    camera.second_jump = 2;
                                }
                            }
                        }

                        // Head bump is checked only while jumping is above 0 and below jump_max*3.
                        if (camera.jumping > 0 && camera.jumping < camera.jump_max * 3)
                        {
                            // A rising camera within [block Y−2, block Y−1] under the block starts
                            // falling; setting Y to block Y−2.1 puts it just below that band, so
                            // the same bump is not detected again on the next call.
                            if (camera.cameraPosition.Y <= bl.pos.Y - 1 && camera.cameraPosition.Y >= bl.pos.Y - 2 && camera.cameraPosition.X > bl.pos.X - 1.25 && camera.cameraPosition.X < bl.pos.X + 1.25 && camera.cameraPosition.Z > bl.pos.Z - 1.25 && camera.cameraPosition.Z < bl.pos.Z + 1.25)
                            {
                                camera.falling = true;
                                camera.jumping = 0;
                                camera.cameraPosition.Y = bl.pos.Y - 2.1f;
                            }
                        }

                        // Four probes test one step of sensibility*movement_speed along −Z (XNA's
                        // forward), +Z, −X and +X through future_position; a probe inside the
                        // block's box (Y strictly within ±2, X and Z within ±1.25 inclusive)
                        // clears that direction's flag.
                        Vector3 test = camera.future_position(new Vector3(0, 0, -camera.sensibility * camera.movement_speed));
                        if (test.Y > bl.pos.Y - 2 && test.Y < bl.pos.Y + 2 && test.X >= bl.pos.X - 1.25 && test.X <= bl.pos.X + 1.25 && test.Z >= bl.pos.Z - 1.25 && test.Z <= bl.pos.Z + 1.25)
                            camera.can_move_forward = false;
                        test = camera.future_position(new Vector3(0, 0, camera.sensibility * camera.movement_speed));
                        if (test.Y > bl.pos.Y - 2 && test.Y < bl.pos.Y + 2 && test.X >= bl.pos.X - 1.25 && test.X <= bl.pos.X + 1.25 && test.Z >= bl.pos.Z - 1.25 && test.Z <= bl.pos.Z + 1.25)
                            camera.can_move_back = false;
                        test = camera.future_position(new Vector3(-camera.sensibility * camera.movement_speed, 0, 0));
                        if (test.Y > bl.pos.Y - 2 && test.Y < bl.pos.Y + 2 && test.X >= bl.pos.X - 1.25 && test.X <= bl.pos.X + 1.25 && test.Z >= bl.pos.Z - 1.25 && test.Z <= bl.pos.Z + 1.25)
                            camera.can_move_left = false;
                        test = camera.future_position(new Vector3(camera.sensibility * camera.movement_speed, 0, 0));
                        if (test.Y > bl.pos.Y - 2 && test.Y < bl.pos.Y + 2 && test.X >= bl.pos.X - 1.25 && test.X <= bl.pos.X + 1.25 && test.Z >= bl.pos.Z - 1.25 && test.Z <= bl.pos.Z + 1.25)
                            camera.can_move_right = false;
                      

                }
            }
         
            // Gravity, jumps and shooting run only for an active camera; the blocking flags above
            // are updated either way.
            if(camera.active)
            {
                if (camera.falling)
                {

                    // power_type 8 halves the fall step from 0.3 to 0.15 per call.
                    if (camera.has_power && power_type == 8)
                    {
                        camera.cameraPosition.Y -= .15f;
                    }
                    else
                    {
                        camera.cameraPosition.Y -= .3f;
                    }
                    // A jump fires only on a press edge: A pressed now and released in the
                    // previous state, or the left trigger crossing from at most 0.24 to above it,
                    // so holding either one does not repeat the jump.
                    if ((camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released)
                    || (camera.current.Triggers.Left > .24 && camera.previous.Triggers.Left <= .24))
                    {
                        // In the air, a jump needs a remaining second_jump, which is spent here
                        // and restarts the climb at jump_max.
                        if (camera.second_jump > 0)
                        {
                            camera.second_jump--;
                            camera.jumping = camera.jump_max;
                            sounds[0].Play();
                        }
                    }

                }

                else
                {
                    if ((camera.current.Buttons.A == ButtonState.Pressed && camera.previous.Buttons.A == ButtonState.Released)
                    || (camera.current.Triggers.Left > .24 && camera.previous.Triggers.Left <= .24))
                    {
                        // && binds tighter than ||, and falling is false in this branch, so this
                        // passes when jumping is 0 or a second_jump remains.
                        if (camera.jumping == 0 && !camera.falling || camera.second_jump > 0)
                        {
                            // power_type 7 gives a jump of jump_max*2 without touching
                            // second_jump; power_type 10 spends a second_jump even on a ground
                            // jump, so with the refill of 2 at landing, one mid-air jump is left.
                            if (camera.has_power && power_type == 7)
                            {
                                camera.jumping = camera.jump_max * 2;
                            }
                            else
                            {
                                if (camera.has_power && power_type == 10)
                                {
                                    camera.second_jump--;
                                }

                                camera.jumping = camera.jump_max;
                            }
                            sounds[0].Play();
                        }
                    }
                }
                // A shot needs the right trigger to cross 0.24 upward while reload_time is 0;
                // setting reload_time to reload_max blocks further shots while it is nonzero.
                if ((camera.current.Triggers.Right >= .24 && camera.previous.Triggers.Right < .24) && camera.reload_time == 0)
                {
                    camera.reload_time = camera.reload_max;
                    Bullet newbullet = new Bullet(model, camera.cameraPosition, camera.cameraDirection, camera.updownRot, camera.leftrightRot);
                    // The spawn point moves 0.5 units along Vector3.Forward, pitched by updownRot
                    // and then yawed by leftrightRot, placing it half a unit ahead of the camera
                    // in the aim direction.
                    Matrix rotationMatrixs = Matrix.CreateRotationX(newbullet.updownRot) * Matrix.CreateRotationY(newbullet.leftrightRot);
                    Vector3 rotatedVectors = Vector3.Transform(Vector3.Forward, rotationMatrixs);
                    newbullet.pos += .5f * rotatedVectors;
                    // power_type 5 marks the bullet piercing, which check_collision uses to keep
                    // it after a hit.
                    if (camera.has_power && power_type == 5)
                    {
                        newbullet.piercing = true;
                    }
                    bullets.Add(newbullet);
                    sounds[1].Play();
                    // power_type 4 adds two more bullets whose spawn offsets are yawed by ±PiOver4
                    // (45°); their stored rotations and destination are the same as the main
                    // shot's, so only the starting offset is turned.
                    if (camera.has_power && power_type == 4)
                    {
                        Bullet newbullet2 = new Bullet(model, camera.cameraPosition, camera.cameraDirection, camera.updownRot, camera.leftrightRot);
                        Matrix rotationMatrixs2 = Matrix.CreateRotationX(newbullet2.updownRot) * Matrix.CreateRotationY(newbullet2.leftrightRot + MathHelper.PiOver4);
                        Vector3 rotatedVectors2 = Vector3.Transform(Vector3.Forward, rotationMatrixs2);
                        newbullet2.pos += .5f * rotatedVectors2;
                        bullets.Add(newbullet2);
                        Bullet newbullet3 = new Bullet(model, camera.cameraPosition, camera.cameraDirection, camera.updownRot, camera.leftrightRot);
                        Matrix rotationMatrixs3 = Matrix.CreateRotationX(newbullet3.updownRot) * Matrix.CreateRotationY(newbullet3.leftrightRot - MathHelper.PiOver4);
                        Vector3 rotatedVectors3 = Vector3.Transform(Vector3.Forward, rotationMatrixs3);
                        newbullet3.pos += .5f * rotatedVectors3;
                        bullets.Add(newbullet3);
                    }
                }
            }

        }
        // for all bullets that are out, check if collide with stable blocks
        public void check_collision()
        {
            // Each pass scans bullets until one is removed or hits a block, then starts over from
            // index 0, because removing an entry inside the indexed loop shifts the later ones; a
            // pass with no removal or hit ends the loop.
            bool end_bullets = false;
            while (end_bullets == false)
            {
                bool this_bullet_out = false;
                for (int v = 0; v < bullets.Count(); v++)
                {
                    // Bullets outside X and Z in [−150, 150] or Y in [−100, 100] are dropped; e.g.
                    // a bullet at X=150.5 is removed.
                    if (bullets[v].pos.X > 150 || bullets[v].pos.X < -150 || bullets[v].pos.Y > 100 || bullets[v].pos.Y < -100 || bullets[v].pos.Z > 150 || bullets[v].pos.Z < -150)
                    {
                        bullets.Remove(bullets[v]);
                        this_bullet_out = true;
                        break;
                    }
                    else
                    {
                        // i counts every block visited, active or not, and a hit breaks before the
                        // increment, so at a hit i is the struck block's index in blocks.
                        int i = 0;
                        foreach (Block bl in blocks)
                        {

                            if (this_bullet_out == false)
                            {
                                if (bl.active == true)
                                {
                                    // A hit needs the bullet strictly within 1.5 of the block
                                    // centre on every axis.
                                    if (bullets[v].pos.Y > bl.pos.Y - 1.5 && bullets[v].pos.Y < bl.pos.Y + 1.5 && bullets[v].pos.X > bl.pos.X - 1.5 && bullets[v].pos.X < bl.pos.X + 1.5 && bullets[v].pos.Z > bl.pos.Z - 1.5 && bullets[v].pos.Z < bl.pos.Z + 1.5)
                                    {
                                        // The cap is checked before four particles are added, so
                                        // particles can reach 23; e.g. 19 existing plus 4.
                                        if (particles.Count() < 20)
                                        {

                                            Random rnd = new Random();
                                            int rndX = 0;
                                            int rndZ = 0;
                                            int rndR = 0;
                                            // rnd.Next(-5, 6) yields −5..5, scaled by 0.1 to a
                                            // ±0.5 jitter in X and Z; rnd.Next(-7, 7) yields
                                            // −7..6, a yaw jitter of −0.7..0.6 added to the
                                            // bullet's yaw.
                                            rndX = rnd.Next(-5, 6);
                                            rndZ = rnd.Next(-5, 6);
                                            rndR = rnd.Next(-7, 7);
                                            // Two type 2 particles start one unit above the block
                                            // centre with the bullet's pitch, and two type 4 ones
                                            // start one unit below with zero pitch; all use the
                                            // block's texture.
                                            Particle temp = new Particle(2, breaker, new Vector3(bl.pos.X + rndX * .1f, bl.pos.Y + 1, bl.pos.Z + rndZ * .1f), bullets[v].leftrightRot + rndR * .1f, bullets[v].updownRot, bl.texture);
                                            particles.Add(temp);
                                            rndX = rnd.Next(-5, 6);
                                            rndZ = rnd.Next(-5, 6);
                                            rndR = rnd.Next(-7, 7);
                                            temp = new Particle(2, breaker, new Vector3(bl.pos.X + rndX * .1f, bl.pos.Y + 1, bl.pos.Z + rndZ * .1f), bullets[v].leftrightRot + rndR * .1f, bullets[v].updownRot, bl.texture);
                                            particles.Add(temp);
                                            rndX = rnd.Next(-5, 6);
                                            rndZ = rnd.Next(-5, 6);
                                            rndR = rnd.Next(-7, 7);
                                            temp = new Particle(4, breaker, new Vector3(bl.pos.X + rndX * .1f, bl.pos.Y - 1, bl.pos.Z + rndZ * .1f), bullets[v].leftrightRot + rndR * .1f, 0, bl.texture);
                                            particles.Add(temp);
                                            rndX = rnd.Next(-5, 6);
                                            rndZ = rnd.Next(-5, 6);
                                            rndR = rnd.Next(-7, 7);
                                            temp = new Particle(4, breaker, new Vector3(bl.pos.X + rndZ * .1f, bl.pos.Y - 1, bl.pos.Z + rndX * .1f), bullets[v].leftrightRot + rndR * .1f, 0, bl.texture);
                                            particles.Add(temp);

                                        }
                                        sounds[2].Play();
                                        // A piercing bullet stays in bullets; the block is
                                        // deactivated before the restart, so the next pass cannot
                                        // hit it again, and since each restart follows a removal
                                        // or a deactivation, the outer loop ends.
                                        if (bullets[v].piercing == false)
                                            bullets.Remove(bullets[v]);

                                        bl.active = false;
                                        this_bullet_out = true;
                                        // The struck block's index goes into kill_blocks, and
                                        // kill_blocks_timer is reset to max_kill_blocks_timer on
                                        // every such hit.
                                        if (!trial_mode)
                                        {
                                            kill_blocks.Add(i);
                                            kill_blocks_timer = max_kill_blocks_timer;
                                        }
                                        break;
                                    }
                                }
                                i++;
                            }
                            else
                                break;
                        }
                        // Leaves the bullet loop so the outer while restarts with fresh indices.
                        if (this_bullet_out == true)
                            break;

                    }

                }
                if (this_bullet_out == false)
                    end_bullets = true;

            }

        }
        #endregion
    }
}
