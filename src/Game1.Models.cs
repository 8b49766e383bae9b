/*
 * Adds two rendering helpers to the game class. One builds an orientation matrix that turns an
 * object to face a point around a given up axis. The other draws every mesh of a model with a
 * texture, black distance fog and the supplied transforms, with fog distances that depend on the
 * game's range and has_gem fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media; 
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace zombie_ops
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public struct SaveLevelData
        {
            public int level_info;
        }


        // DO NOT TOUCH Rotate to face thing

        Matrix RotateToFace(Vector3 O, Vector3 P, Vector3 U)
        {
            // r is the right axis, from U crossed with the line from P to O; s is the forward
            // axis, perpendicular to U; up_proj completes the frame, and the three become the
            // matrix rows. If O - P is parallel to U, r is zero and normalizing it gives
            // non-finite values.
            Vector3 d, r, s, up_proj;
            d = O - P;

            r = Vector3.Cross(U, d);
                Vector3.Normalize(ref r, out r);

                s = Vector3.Cross(r, U);
                Vector3.Normalize(ref s, out s);

                up_proj = Vector3.Cross(s, r);
                Matrix rotation = new Matrix(
                    r.X, r.Y, r.Z, 0.0f,
                    up_proj.X, up_proj.Y, up_proj.Z, 0.0f,
                    s.X, s.Y, s.Z, 0.0f,
                    0.0f, 0.0f, 0.0f, 1.0f
                    );
            return rotation;
        }

        void DrawModel(Model model, Matrix world, Matrix view, Matrix projection, Texture2D model_texture, float scale)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The cast requires every mesh effect to be a BasicEffect; any other effect type
                // throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.FogEnabled = true;
                    effect.FogColor = Color.Black.ToVector3(); // FOG

                    // With range 10, fog covers 10 to 20 normally but only 18 to 20 while has_gem
                    // is set, so much more of the scene stays clear.
                    if (!has_gem)
                    {
                        effect.FogStart = range; // FOG
                        effect.FogEnd = range * 2; // FOG
                    }
                    else
                    {
                        effect.FogStart = range * 2 - 2; // FOG
                        effect.FogEnd = range * 2; // FOG
                    }

                    effect.TextureEnabled = true; // TEXTURES
                    effect.Texture = model_texture;

                    // Scale is multiplied after world, so it also scales the world translation
                    // about the origin, not only the model's size.
                    effect.World = world * Matrix.CreateScale(scale);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
    }
}
