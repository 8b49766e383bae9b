/*
 * Simulates one zombie wandering on a flat plane, advanced one step per call to Update. While idle
 * it eases its facing toward a target angle and, each time its decision timer runs out, randomly
 * either stays put or picks a new target within 10 units, which makes it active. While active it
 * faces the target and moves toward it by speed each update until it is within 1 unit on both
 * axes, then goes idle again. future_position rotates a 3D offset by the current facing to predict
 * the next ground position.
 */
using System;
using Microsoft.Xna.Framework;

namespace zombie_ops
{
    class Zombie
    {
        public Vector2 pos;
        public bool on = false;
        public Vector2 target;
        public int dead_time = 100;
        public int zombie_image = 1;
        public float leftrightRot = 0;
        public float target_leftrightRot = 0;
        public float speed = 0.01f;
        public float rotationSpeed = 0.025f;
        public float sensibility = 0.025f;
        public bool active = false;
        public int decision_timer = 0;
        public int max_decision_timer = 100;
        public float life = 2;
        public Random r = new Random();

        public Zombie(Vector2 npos,float lr,bool act,Vector2 targ,int seed)
        {
            on = false;
            // Seeding per zombie gives each instance its own reproducible decision sequence,
            // replacing the unseeded Random from the field initializer.
            r = new Random(seed);
            pos = npos;
            leftrightRot = lr;
            active = act;
            target = targ;
            zombie_image = 1;
        }

        public void Update()
        {
            if (active==false)
            {
                zombie_image = 1;

                if (target_leftrightRot != leftrightRot)
                {
                    if (leftrightRot < target_leftrightRot)
                    {
                        leftrightRot += 0.01f;
                    }
                    else
                    {
                        leftrightRot -= 0.01f;
                    }
                    // Once the angle is within 0.01 of the goal, the goal snaps to the current
                    // angle so the exact inequality above stops further turning instead of
                    // oscillating.
                    if (leftrightRot >= target_leftrightRot - 0.01f && leftrightRot <= target_leftrightRot + 0.01f)
                    {
                        target_leftrightRot = leftrightRot;
                    }
                }
            

                decision_timer--;
                if (decision_timer <= 0)
                {
                    decision_timer = max_decision_timer;
                    // decide is 0 or 1; both branches reset target_leftrightRot to the current
                    // facing, so only case 1 changes behaviour.
                    int decide = r.Next(0, 2);
                    if (decide == 0)
                    {
                        target_leftrightRot = leftrightRot;
                    }
                    if (decide == 1)
                    {
                        target_leftrightRot = leftrightRot;
                        // Each offset lies in -10..10 inclusive, since the upper bound of Next is
                        // exclusive.
                        target = new Vector2(pos.X + r.Next(-10, 11), pos.Y + r.Next(-10, 11));
                        active = true;
                    }
                }
            }
            else
            {
                if (decision_timer > max_decision_timer)
                {
                    decision_timer--;
                }
                // Nudging a coinciding target keeps dir nonzero, so normalizing it still gives a
                // unit direction.
                if (target == pos)
                {
                    target.X += 1;
                }
                Vector2 dir = target - pos;
                dir.Normalize();
                // Facing is the heading in radians, for example dir (0,1) gives pi/2.
                leftrightRot = (float)Math.Atan2(dir.Y, dir.X);
                pos = pos + dir * speed;
                // With speed 0.01 and a target 10 units away, about 900 updates pass before the
                // zombie enters this 1-unit box.
                if (pos.X < target.X + 1 && pos.X > target.X - 1 && pos.Y < target.Y + 1 && pos.Y > target.Y - 1)
                {
                    active = false;
                }
            }



        }

        public Vector3 future_position(Vector3 vectorToAdd)
        {
            // The offset is rotated about Y by the facing and its vertical part dropped, then X
            // and Z map onto pos; the result sits at height 1.
            Matrix rotMatLR = Matrix.CreateRotationY(leftrightRot);
            Vector3 eyeVector = Vector3.Transform(vectorToAdd, rotMatLR);
            eyeVector.Y = 0f;



            Vector2 res = pos + (speed) * new Vector2(eyeVector.X, eyeVector.Z);
            return new Vector3(res.X, 1, res.Y);
        }
    }
}
