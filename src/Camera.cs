/*
 * Drives one player's first-person view from that player's gamepad: the right stick turns yaw and
 * pitch, the left stick walks along the ground, and each update turns the resulting position and
 * angles into a view matrix. Update checks the public can_move_* flags before each step, and
 * future_position lets callers preview where a move would land without applying it. set_Viewport
 * picks this player's rectangle of an 800x480 screen for split-screen. Jump_Update is a separate
 * per-update call that raises the camera over a countdown and ticks the reload timer. When active
 * is false, the stick no longer turns the camera and every move flag is cleared.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace zombie_ops
{
    public class Camera : GameComponent
    {
        public Vector3 old_position;

        public bool uppress=false;
        public bool downpress=false;
        public bool apress = false;
        public bool bpress = false;
        public bool ypress = false;
        public bool xpress = false;
        public bool startpress = false;


        public GamePadState current;
        public GamePadState previous;

        public Gamer g;

        public bool has_power = false;
        public bool play_death_sound = false;
        
        public int player_model = 0;
        public int player_skin = 0;
        public bool death_particles = false;

        public Viewport viewport;
        public bool inverted = false;

        public int points = 0;

        public bool active;

        public PlayerIndex which;

        public bool falling = true;
        public int jumping = 0;
        public int jump_max = 20;

        public int reload_time = 0;
        public int reload_max = 20;
        
        public bool can_move_forward = true;
        public bool can_move_back = true;
        public bool can_move_left = true;
        public bool can_move_right = true;

        public Texture2D picture;

        public Matrix projection;

        public Matrix projection_skybox;
        public Matrix view { get; protected set; }

        public Vector3 cameraPosition;
        public Vector3 cameraDirection;
        public Vector3 cameraUp;

        public float updownRot = 0;
        public float leftrightRot = 0;

        public float rotationSpeed = 0.025f;                //Rotation that the camera does while using the right thumbstick.
        public float sensibility = 0.025f;                   //How quickly does the camera move in the 3d space with the left thumbstick.
        public float movement_speed = 2.5f;
        public Camera(Game game,
          Vector3 pos, Vector3 target, Vector3 up, PlayerIndex p)
            : base(game)
        {
            which = p;

            cameraPosition = pos;
            // The constructor stores a normalized direction, and CreateLookAt uses it as an offset
            // from the position; UpdateViewMatrix later replaces it with an absolute look-at
            // point.
            cameraDirection = target - pos;
            cameraDirection.Normalize();
            cameraUp = up;

            CreateLookAt();

            // The aspect ratio is fixed at 800/480 for every viewport, so split-screen halves and
            // quarters use the full-screen ratio; the far plane at 50 clips anything farther away.
            projection =
              Matrix.CreatePerspectiveFieldOfView(
              MathHelper.ToRadians(45.0f), (float)800 / 480,
              0.1f, 50.0f);

            // This is the same lens with a far plane of 200, so geometry out to four times the
            // normal distance is not clipped.
            projection_skybox =
              Matrix.CreatePerspectiveFieldOfView(
              MathHelper.ToRadians(45.0f), (float)800 / 480,
              0.1f, 200.0f);

        }
        
        /// <summary>
        /// Player numbers map to screen regions: 0 is the full 800x480 screen, 1 to 4 are the
        /// 400x240 quarters (top-left, top-right, bottom-left, bottom-right), and 5 and 6 are the
        /// top and bottom 800x240 halves. Any other number leaves viewport unchanged.
        /// </summary>
        public void set_Viewport(int player_number)
        {
            if (player_number == 0)
            {
                viewport = new Viewport();
                viewport.X = 0;
                viewport.Y = 0;
                viewport.Width = 800;
                viewport.Height = 480;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 1)
            {
                viewport = new Viewport();
                viewport.X = 0;
                viewport.Y = 0;
                viewport.Width = 400;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 2)
            {
                viewport = new Viewport();
                viewport.X = 400;
                viewport.Y = 0;
                viewport.Width = 400;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 3)
            {
                viewport = new Viewport();
                viewport.X = 0;
                viewport.Y = 240;
                viewport.Width = 400;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 4)
            {
                viewport = new Viewport();
                viewport.X = 400;
                viewport.Y = 240;
                viewport.Width = 400;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 5)
            {
                viewport = new Viewport();
                viewport.X = 0;
                viewport.Y = 0;
                viewport.Width = 800;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
            if (player_number == 6)
            {
                viewport = new Viewport();
                viewport.X = 0;
                viewport.Y = 240;
                viewport.Width = 800;
                viewport.Height = 240;
                viewport.MinDepth = 0;
                viewport.MaxDepth = 1;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        private void UpdateViewMatrix()
        {
            // Pitch is applied before yaw, so the forward axis (0,0,-1) is tilted up or down first
            // and then swung around the vertical axis; with both angles at 0 the camera looks down
            // negative Z.
            Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);

            Vector3 cameraOriginalTarget = new Vector3(0, 0, -1);
            Vector3 cameraOriginalUpVector = new Vector3(0, 1, 0);

            Vector3 cameraRotatedTarget = Vector3.Transform(
                cameraOriginalTarget, cameraRotation);
            // After this runs, cameraDirection holds a world-space point one unit ahead of the
            // camera, not a direction.
            cameraDirection = cameraPosition + cameraRotatedTarget;

            cameraUp = Vector3.Transform(cameraOriginalUpVector, cameraRotation);

            view = Matrix.CreateLookAt(cameraPosition, cameraDirection, cameraUp);
        }

        /// <summary>
        /// Returns where a move would put the camera without changing anything. While active it
        /// matches AddToCameraPosition: yaw only, height removed, scaled by movement_speed. For
        /// example, leftrightRot 0 and (0,0,-0.025) give an offset of (0,0,-0.0625). While
        /// inactive, pitch is included, height is kept and the scale is tripled.
        /// </summary>
        public Vector3 future_position(Vector3 vectorToAdd)
        {
            Vector3 nposition;
            Matrix rotationMatrix = Matrix.CreateRotationY(leftrightRot);

            if (!active) rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);

            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, rotationMatrix);

            if (active)
            {
                rotatedVector.Y = 0;
                nposition = cameraPosition + movement_speed * rotatedVector;
            }
            else
            {
                nposition = cameraPosition + movement_speed * 3 * rotatedVector;
            }

            return nposition;


        }

        public void AddToCameraPosition(Vector3 vectorToAdd)
        {
            Matrix rotationMatrix = Matrix.CreateRotationY(leftrightRot);

            if (!active) rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);

            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, rotationMatrix);
            // Zeroing Y keeps walking on the ground plane even when looking up or down; height
            // changes come from elsewhere, such as Jump_Update.
            rotatedVector.Y = 0;
            cameraPosition += movement_speed * rotatedVector;
            UpdateViewMatrix();
        }

        public override void Update(GameTime gameTime)
        {
            // Each camera polls only its own controller, so split-screen players steer
            // independently.
            GamePadState currentState = GamePad.GetState(which);
            float leftrightRotLarger = currentState.ThumbSticks.Right.X;
            float updownRotLarger = -currentState.ThumbSticks.Right.Y;

            // Inversion flips only the vertical stick axis.
            if(inverted)updownRotLarger *= -1;
            // Turning happens only while active; an inactive camera keeps its angles.
            if (active)
            {
                leftrightRot -= rotationSpeed * leftrightRotLarger;
                updownRot -= rotationSpeed * updownRotLarger;
            }
            
            // Pitch is clamped to plus or minus 1.3 rad (about 74 degrees), even while inactive.
            if (updownRot < -1.3f)
                updownRot = -1.3f;

            if (updownRot > 1.3f)
                updownRot = 1.3f;

            UpdateViewMatrix();

            // Clearing all four flags freezes walking while inactive; nothing in this class sets
            // them back to true.
            if (!active)
            {
                can_move_back = false;
                can_move_left = false;
                can_move_right = false;
                can_move_forward = false;

            }
            
            if (can_move_forward)
            {
                // 0.24 is the stick dead zone. Each direction past it calls AddToCameraPosition
                // once, so a diagonal push makes two steps of 0.0625 each (sensibility 0.025 times
                // movement_speed 2.5).
                if (currentState.ThumbSticks.Left.Y > 0.24f)
                    AddToCameraPosition(new Vector3(0, 0, -sensibility));
            }
            if (can_move_back)
            {
                if (currentState.ThumbSticks.Left.Y < -0.24f)
                    AddToCameraPosition(new Vector3(0, 0, sensibility));
            }
            if (can_move_right)
            {
                if (currentState.ThumbSticks.Left.X > 0.24f)
                    AddToCameraPosition(new Vector3(sensibility, 0, 0));
            }
            if (can_move_left)
            {
                if (currentState.ThumbSticks.Left.X < -0.24f)
                    AddToCameraPosition(new Vector3(-sensibility, 0, 0));
            }
            UpdateViewMatrix(); 
            base.Update(gameTime);
        }
        /// <summary>
        /// Treats cameraDirection as an offset from the position, which matches the normalized
        /// direction the constructor stores.
        /// </summary>
        void CreateLookAt()
        {
            view = Matrix.CreateLookAt(cameraPosition,
              cameraPosition + cameraDirection, cameraUp);
        }
        
        
        /// <summary>
        /// Call once per update. While active, reload_time counts down by one per call whatever the
        /// jump state. If jumping is set to 20, the next four calls (19 to 16) raise the camera 0.2
        /// each and the fifteen after (15 to 1) raise it 0.11 each, 2.45 units in all, with falling
        /// false throughout. The call that brings jumping to 0 adds nothing and sets falling back
        /// to true.
        /// </summary>
        public void Jump_Update() //used to jump 
        {
            if (active)
            {
                if (reload_time > 0) reload_time--;
                if (jumping == 0)
                {
                    falling = true;
                }
                else
                {
                    jumping--;
                    falling = false;
                    if (jumping > 15)
                    {
                        cameraPosition.Y += 0.2f;
                    }
                    else if (jumping > 10)
                    {
                        cameraPosition.Y += 0.11f;
                    }
                    else if (jumping > 5)
                    {
                        cameraPosition.Y += 0.11f;
                    }
                    else if (jumping > 0)
                    {
                        cameraPosition.Y += 0.11f;
                    }
                    if (jumping == 0) falling = true;
                }
            }
        }
    }
}
