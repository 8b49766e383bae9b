/*
 * Moves a single projectile through 3D space one step per update, with a speed and damage fixed by
 * its type name at construction. Each update turns a forward vector by the stored pitch and yaw
 * and adds it to the position. Most types also lower their pitch a little each step, so the shot
 * arcs downward. A nonzero dead_time stops the movement and only counts up.
 */
using Microsoft.Xna.Framework;

namespace zombie_ops
{
    class Bullet
    {
        public Vector3 pos;
        public float leftrightRot;
        public float updownRot;
        public float damage;
        public string type;
        public float speed;
        /// <summary>
        /// Zero means the bullet is still flying; once a caller sets it nonzero, Update stops
        /// moving the bullet and only increments it.
        /// </summary>
        public int dead_time = 0;
        public Bullet(Vector3 npos, float lr, float ud, string t)
        {
            pos = npos;
            leftrightRot = lr;
            updownRot = ud;
            type = t;

            // An unrecognized type name leaves speed and damage at 0, and Update then never moves
            // that bullet.
            switch (type)
            {
                case "Bolt":
                    speed = .75f;
                    damage = 3;
                    break;
                case "Rock":
                    speed = .75f;
                    damage = .5f;
                    break;
                case "Javelin":
                    speed = .75f;
                    damage = 1;
                    break;
                case "Shuriken":
                    speed =1;
                    damage = 1;
                    break;
                default:
                    break;
            }
        }

        public void Update()
        {
            if (dead_time == 0)
            {
                switch (type)
                {
                    case "Bolt":
                        Matrix rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
                        // The forward vector already has length speed and is scaled by speed
                        // again, so each step is speed squared: a Bolt at 0.75 moves 0.5625 units
                        // per update, and a Shuriken at 1 moves 1 unit.
                        Vector3 rotatedVector = Vector3.Transform(new Vector3(0, 0, -speed), rotationMatrix);
                        pos += speed * rotatedVector;
                        break;
                    case "Rock":
                        rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
                        rotatedVector = Vector3.Transform(new Vector3(0, 0, -speed), rotationMatrix);
                        pos += speed * rotatedVector;
                        // Lowering the pitch each step bends the path downward. Rock drops 0.005
                        // rad per update, Javelin twice that and Shuriken a fifth of it, while
                        // Bolt flies straight.
                        updownRot -= .005f;
                        break;
                    case "Javelin":
                        rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
                        rotatedVector = Vector3.Transform(new Vector3(0, 0, -speed), rotationMatrix);
                        pos += speed * rotatedVector;
                        updownRot -= .01f;
                        break;
                    case "Shuriken":
                        rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
                        rotatedVector = Vector3.Transform(new Vector3(0, 0, -speed), rotationMatrix);
                        pos += speed * rotatedVector;
                        updownRot -= .001f;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                dead_time++;
            }
        }
    }
}
