/*
 * Runs one soldier as a ground-plane state machine updated once per tick. While inactive it idles,
 * then wanders to a random nearby point; once it has a target it walks there and, on arrival,
 * either plays a timed attack or returns to idle. decision_timer drives every phase, both as a
 * countdown and as the clock for the walk and attack frames stored in model. Callers pass enemy
 * positions to Find_Target, which sends nearby ones to Compare_Target to keep the closest, and
 * hit_target tests contact. Nothing changes once life reaches zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace zombie_ops

{
    class Soldier
    {
        public int model;
        /// <summary>
        /// Position on the ground plane: X is world X and Y is world Z, as Future_position shows.
        /// </summary>
        public Vector2 pos;
        public Vector2 target;
        public bool near = false;
        public bool on = false;
        public int dead_time = 100;
        public float leftrightRot = 0;
        public float target_leftrightRot = 0;
        public float speed = 0.02f;
        public float rotationSpeed = 0.025f;
        public float sensibility = 0.025f;
        public bool active = false;
        public int decision_timer = 0;
        public int max_decision_timer = 200;
        public float life = 200;
        /// <summary>
        /// The constructor replaces this with a generator seeded from its seed argument, so equal
        /// seeds reproduce the same wander choices.
        /// </summary>
        public Random r = new Random();
        public bool moving = false;
        public bool attacking = false;
        /// <summary>
        /// (-1,-1) is the first point Compare_Target measures against; an enemy must be nearer than
        /// it to be chosen.
        /// </summary>
        public Vector2 temp_target = new Vector2(-1, -1);

        public Soldier(Vector2 npos, float lr, bool act,int seed)
        {
            near = false;
            on = false;
            r = new Random(seed);
            pos = npos;
            leftrightRot = lr;
            active = act;
            target = pos;
            model = 1;
            // Starting at the full 200 makes a new idle soldier wait 200 updates before its first
            // wander.
            decision_timer = max_decision_timer;
        }

        public Vector3 Future_position(Vector3 vectorToAdd)
        {
            Matrix rotationMatrix = Matrix.CreateRotationY(leftrightRot);
            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, rotationMatrix);
            rotatedVector.Y = 0;
            // Only the XZ part of the rotated vector is used, scaled by speed, and the height is
            // fixed at 1.
            Vector2 next_pos = pos + speed * new Vector2(rotatedVector.X, rotatedVector.Z);
            return new Vector3(next_pos.X, 1, next_pos.Y);
        }

        public void Compare_Target(Vector2 enemy)
        {
            // temp_target is not reset here, so an enemy only takes over when it is nearer than the
            // closest one recorded since the caller last reset it.
            if (Vector2.Distance(pos, enemy) < Vector2.Distance(pos, temp_target))
            {
                temp_target = enemy;

                active = true;
                moving = false;
                target = enemy;
            }
        }

        public void Find_Target(Vector2 enemy)
        {
            // The box is open and 12 units wide, so an enemy exactly 6 units away along either
            // axis is ignored.
            if (enemy.X < pos.X + 6 && enemy.X > pos.X - 6 && enemy.Y < pos.Y + 6 && enemy.Y > pos.Y - 6)
            {


                Compare_Target(enemy);

            }
        }

        public bool hit_target (Vector2 enemy)
        {
            // Contact means strictly within 1 unit on both axes.
            if (enemy.X < pos.X + 1 && enemy.X > pos.X - 1 && enemy.Y < pos.Y + 1 && enemy.Y > pos.Y - 1)
            {
                return true;
            }
            return false;
        }

        public void Update()
        {
            if (life > 0)
            {
                if (!active)
                {
                    if (!moving)
                    {
                        model = 0;
                        decision_timer--;
                        if (decision_timer <= 0)
                        {
                            decision_timer = max_decision_timer;
                            target_leftrightRot = leftrightRot;
                            // Next(-10, 11) returns -10 to 10, so the wander target lies in a
                            // 21-by-21 square around the current position.
                            target = new Vector2(pos.X + r.Next(-10, 11), pos.Y + r.Next(-10, 11));
                            moving = true;
                        }
                    }
                    else
                    {
                        decision_timer--;
                        if (decision_timer <= 0)
                        {
                            decision_timer = max_decision_timer;
                        }

                        // These pick the walk frame from decision_timer % 40: 30-39 and 10-19 show
                        // model 0, 20-29 shows 1 and 0-9 shows 2, so the frame changes every 10
                        // updates.
                        if (!(decision_timer % 40 < 30)) model = 0;
                        if (decision_timer % 40 >= 20 && decision_timer % 40 < 30) model = 1;
                        if (decision_timer % 40 >= 10 && decision_timer % 40 < 20) model = 0;
                        if (decision_timer % 40 < 10) model = 2;

                        // Moving the target off the current position keeps the direction from
                        // being a zero vector, which Normalize would turn into non-finite values.
                        if (target == pos) target.X += 1f;

                        Vector2 dir = target - pos;
                        dir.Normalize();

                        // The heading is the angle of the direction in the plane of pos, in
                        // radians.
                        leftrightRot = (float)Math.Atan2(dir.Y, dir.X);

                        pos += dir * speed;
                        // Arriving within 1 unit on both axes ends the walk and restarts the
                        // 200-update idle wait.
                        if (pos.X < target.X + 1 && pos.X > target.X - 1 && pos.Y < target.Y + 1 && pos.Y > target.Y - 1)
                        {
                            moving = false;
                            decision_timer = max_decision_timer;
                        }
                    }

                }
                else
                {
                    if (!attacking)
                    {
                        decision_timer--;
                        if (decision_timer <= 0)
                        {
                            decision_timer = max_decision_timer;
                        }

                        if (!(decision_timer % 40 < 30)) model = 0;
                        if (decision_timer % 40 >= 20 && decision_timer % 40 < 30) model = 1;
                        if (decision_timer % 40 >= 10 && decision_timer % 40 < 20) model = 0;
                        if (decision_timer % 40 < 10) model = 2;

                        if (target == pos) target.X += 1f;

                        Vector2 dir = target - pos;
                        dir.Normalize();

                        leftrightRot = (float)Math.Atan2(dir.Y, dir.X);

                        pos += dir * speed;
                        if (pos.X < target.X + 1 && pos.X > target.X - 1 && pos.Y < target.Y + 1 && pos.Y > target.Y - 1)
                        {
                            // near decides the outcome on arrival: if it is false the soldier
                            // attacks on a 30-update timer; otherwise it drops the target and goes
                            // idle.
                            if (!near)
                            {
                                attacking = true;
                                decision_timer = 30;
                            }
                            else {

                                decision_timer = max_decision_timer;
                                active = false;
                                moving = false;
                            }
                        }
                    }
                    else
                    {
                        // Starting from 30, the attack shows model 3 for timer values 29 to 20,
                        // model 4 for 19 to 10 and model 5 for 9 to 0. On the update that reaches
                        // 0, the soldier resets to idle.
                        decision_timer--;
                        if (decision_timer > 20) model = 3;
                        if (decision_timer >= 10 && decision_timer < 20) model = 4;
                        if (decision_timer < 10) model = 5;
                        if (decision_timer <= 0)
                        {
                            decision_timer = max_decision_timer;
                            moving = false;
                            attacking = false;
                            model = 0;
                            active = false;
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Gives the same result as Future_position.
        /// </summary>
        public Vector3 future_position(Vector3 vectorToAdd)
        {
            Matrix rotationMatrix = Matrix.CreateRotationY(leftrightRot);
            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, rotationMatrix);
            rotatedVector.Y = 0;
            Vector2 next_pos = pos + speed * new Vector2(rotatedVector.X, rotatedVector.Z);
            return new Vector3(next_pos.X, 1, next_pos.Y);
        }
    }
}
