/*
 * Loads the textures, models, songs and sound effects the game uses into Game1 fields through the
 * content manager, and draws a skybox that follows the camera. load_all fills fixed-index arrays
 * (songs, sounds, tiles, block_texture, skyboxTextures), so other code picks an asset by its slot,
 * and each of those arrays must already exist with enough slots before it runs. For the skybox,
 * load_all calls LoadModel, which gives every mesh part its own clone of the shared effect field,
 * so "effects" must be loaded before that call, as it is here. DrawSkybox later feeds those cloned
 * effects the camera matrices and the entries of skyboxTextures, walking meshes and effects in the
 * same order LoadModel used to fill that array.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace zombie_ops
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Runs top to bottom with no checks, so a missing or misnamed asset makes Content.Load
        /// throw and stops the loading of every asset after it. The order matters in one place: the
        /// effect field is assigned before LoadModel("skybox") reads it to clone per-mesh effects.
        /// </summary>
        public void load_all()
        {
            pixel = Content.Load<Texture2D>("pixel");
            arrow = Content.Load<Texture2D>("arrow");

            //load_past
            head_soldier_image = Content.Load<Texture2D>("head_soldier_image");
            // These two calls run after only pixel, arrow and head_soldier_image have been
            // assigned here, so any field they read that is loaded further down in load_all is not
            // yet set by this method when they run.
            new_zombies();
            new_soldiers();

            gem = Content.Load<Model>("gem");
            gem_image = Content.Load<Texture2D>("gem_image");

            //2D
            back_black = Content.Load<Texture2D>("back_black");

            //effect
            effect = Content.Load<Effect>("effects");

            //sky
            skyboxModel = LoadModel("skybox", out skyboxTextures);
            // LoadModel sized skyboxTextures to the skybox's mesh count and filled it with the
            // model's own textures; these six lines overwrite slots 0 to 5 with the night set.
            // That needs at least six slots, so the skybox model must have six or more meshes, and
            // slot k is the texture DrawSkybox binds to the k-th mesh.
            skyboxTextures[0] = Content.Load<Texture2D>("night_top");
            skyboxTextures[1] = Content.Load<Texture2D>("night_right");
            skyboxTextures[2] = Content.Load<Texture2D>("night_left");
            skyboxTextures[3] = Content.Load<Texture2D>("night_front");
            skyboxTextures[4] = Content.Load<Texture2D>("night_back");
            skyboxTextures[5] = Content.Load<Texture2D>("night_down");

            //shurikens
            shuriken = Content.Load<Model>("shuriken");
            shuriken_image = Content.Load<Texture2D>("shuriken_image");

            //shooter
            soldier = Content.Load<Model>("soldier");
            soldier_die1 = Content.Load<Model>("soldier_die1");
            soldier_die2 = Content.Load<Model>("soldier_die2");
            soldier_run1 = Content.Load<Model>("soldier_run1");
            soldier_run2 = Content.Load<Model>("soldier_run2");
            soldier_attack1 = Content.Load<Model>("soldier_attack1");
            soldier_attack2 = Content.Load<Model>("soldier_attack2");
            soldier_attack3 = Content.Load<Model>("soldier_attack3");
            soldier_image = Content.Load<Texture2D>("soldier_image");
            soldier_die_image = Content.Load<Texture2D>("soldier_die_image");
            soldier_attack_image = Content.Load<Texture2D>("soldier_attack_image");

            //stuff
            broken = Content.Load<Texture2D>("broken");
            feedback = Content.Load<Texture2D>("feedback");
            help = Content.Load<Texture2D>("help");

            //sound
            songs[0] = Content.Load<Song>("sounds/lull");
            songs[1] = Content.Load<Song>("sounds/epic");
            sounds[0] = Content.Load<SoundEffect>("sounds/chew1");
            sounds[1] = Content.Load<SoundEffect>("sounds/chew2");
            sounds[2] = Content.Load<SoundEffect>("sounds/chew3");
            sounds[3] = Content.Load<SoundEffect>("sounds/chew4");
            sounds[4] = Content.Load<SoundEffect>("sounds/chop1");
            sounds[5] = Content.Load<SoundEffect>("sounds/chop2");
            sounds[6] = Content.Load<SoundEffect>("sounds/chop3");
            sounds[7] = Content.Load<SoundEffect>("sounds/chop4");
            sounds[8] = Content.Load<SoundEffect>("sounds/die1");
            sounds[9] = Content.Load<SoundEffect>("sounds/die2");
            sounds[10] = Content.Load<SoundEffect>("sounds/die3");
            sounds[11] = Content.Load<SoundEffect>("sounds/good_loot1");
            sounds[12] = Content.Load<SoundEffect>("sounds/good_loot2");
            sounds[13] = Content.Load<SoundEffect>("sounds/good_loot3");
            sounds[14] = Content.Load<SoundEffect>("sounds/killspree1");
            sounds[15] = Content.Load<SoundEffect>("sounds/killspree2");
            sounds[16] = Content.Load<SoundEffect>("sounds/killspree3");
            sounds[17] = Content.Load<SoundEffect>("sounds/killspree4");
            sounds[18] = Content.Load<SoundEffect>("sounds/new_loot1");
            sounds[19] = Content.Load<SoundEffect>("sounds/new_loot2");
            sounds[20] = Content.Load<SoundEffect>("sounds/new_loot3");
            sounds[21] = Content.Load<SoundEffect>("sounds/new_loot4");
            sounds[22] = Content.Load<SoundEffect>("sounds/new_loot5");
            sounds[23] = Content.Load<SoundEffect>("sounds/seeyou1");
            sounds[24] = Content.Load<SoundEffect>("sounds/seeyou2");
            sounds[25] = Content.Load<SoundEffect>("sounds/seeyou3");
            sounds[26] = Content.Load<SoundEffect>("sounds/smack");
            sounds[27] = Content.Load<SoundEffect>("sounds/swoosh1");
            sounds[28] = Content.Load<SoundEffect>("sounds/swoosh2");
            sounds[29] = Content.Load<SoundEffect>("sounds/swoosh3");
            sounds[30] = Content.Load<SoundEffect>("sounds/swoosh4");
            sounds[31] = Content.Load<SoundEffect>("sounds/taunt1"); //laugh
            sounds[32] = Content.Load<SoundEffect>("sounds/taunt2"); //laugh
            sounds[33] = Content.Load<SoundEffect>("sounds/taunt3"); //laugh
            sounds[34] = Content.Load<SoundEffect>("sounds/taunt4"); //wooohoo
            sounds[35] = Content.Load<SoundEffect>("sounds/tired1");
            sounds[36] = Content.Load<SoundEffect>("sounds/tired2");
            sounds[37] = Content.Load<SoundEffect>("sounds/tired3");
            sounds[38] = Content.Load<SoundEffect>("sounds/crossbow");
            sounds[39] = Content.Load<SoundEffect>("sounds/space1");
            sounds[40] = Content.Load<SoundEffect>("sounds/space2");
            sounds[41] = Content.Load<SoundEffect>("sounds/space3");
            sounds[42] = Content.Load<SoundEffect>("sounds/heal1");
            sounds[43] = Content.Load<SoundEffect>("sounds/heal2");
            sounds[44] = Content.Load<SoundEffect>("sounds/heal3");
            sounds[45] = Content.Load<SoundEffect>("sounds/heal4");
            sounds[46] = Content.Load<SoundEffect>("sounds/no1");
            sounds[47] = Content.Load<SoundEffect>("sounds/no2");
            sounds[48] = Content.Load<SoundEffect>("sounds/no3");
            sounds[49] = Content.Load<SoundEffect>("sounds/no4");
            sounds[50] = Content.Load<SoundEffect>("sounds/break1");
            sounds[51] = Content.Load<SoundEffect>("sounds/break2");
            sounds[52] = Content.Load<SoundEffect>("sounds/break3");
            sounds[53] = Content.Load<SoundEffect>("sounds/win1");
            sounds[54] = Content.Load<SoundEffect>("sounds/win2");
            sounds[55] = Content.Load<SoundEffect>("sounds/win3");
            sounds[56] = Content.Load<SoundEffect>("sounds/win4");
            sounds[57] = Content.Load<SoundEffect>("sounds/firstlevel");
            sounds[58] = Content.Load<SoundEffect>("sounds/ty1");
            sounds[59] = Content.Load<SoundEffect>("sounds/ty2");
            sounds[60] = Content.Load<SoundEffect>("sounds/ty3");
            sounds[61] = Content.Load<SoundEffect>("sounds/wounded");
            sounds[62] = Content.Load<SoundEffect>("sounds/distract");
            sounds[63] = Content.Load<SoundEffect>("sounds/hi1");   //hello doll
            sounds[64] = Content.Load<SoundEffect>("sounds/hi2");
            sounds[65] = Content.Load<SoundEffect>("sounds/hi3");   //dude
            sounds[66] = Content.Load<SoundEffect>("sounds/hi4");
            sounds[67] = Content.Load<SoundEffect>("sounds/hi5");
            sounds[68] = Content.Load<SoundEffect>("sounds/hi6");
            sounds[69] = Content.Load<SoundEffect>("sounds/hi7");
            sounds[70] = Content.Load<SoundEffect>("sounds/hi8");
            sounds[71] = Content.Load<SoundEffect>("sounds/taunt5");    //heya
            sounds[72] = Content.Load<SoundEffect>("sounds/taunt6");
            sounds[73] = Content.Load<SoundEffect>("sounds/taunt7");
            sounds[74] = Content.Load<SoundEffect>("sounds/taunt8");
            // ContentManager caches by asset name, so these four slots get the same SoundEffect
            // instances already stored in slots 31 to 34, not fresh copies.
            sounds[75] = Content.Load<SoundEffect>("sounds/taunt1"); //laugh --> "run, i dare you"
            sounds[76] = Content.Load<SoundEffect>("sounds/taunt2"); //bwahahahaha --> "you'll need luck to beat me this time"
            sounds[77] = Content.Load<SoundEffect>("sounds/taunt3"); //i smell u --> "you're in my domain now"
            sounds[78] = Content.Load<SoundEffect>("sounds/taunt4"); //wooohoo --> "i feel something in the air, defeat"

            //level
            tiles[0] = Content.Load<Texture2D>("empty_tile");
            // The tiles array must have at least two slots.
            tiles[1] = Content.Load<Texture2D>("text_tile");

            //ybutton
            ybutton = Content.Load<Model>("ybutton");
            ybutton_image = Content.Load<Texture2D>("ybutton_image");

            block = Content.Load<Model>("basic_cube");
            tree = Content.Load<Model>("tree");
            leaves = Content.Load<Model>("leaves");
            crates = Content.Load<Model>("crates");
            barricade = Content.Load<Model>("barricade");
            red = Content.Load<Texture2D>("red");

            // block_texture needs seven slots (0 to 6). The index is the only link between a
            // texture here and the code that uses it, so inserting or reordering entries shifts
            // what every caller gets.
            block_texture[0] = Content.Load<Texture2D>("test");
            block_texture[1] = Content.Load<Texture2D>("tree_image");
            block_texture[2] = Content.Load<Texture2D>("leaves_image");
            block_texture[3] = Content.Load<Texture2D>("brick");
            block_texture[4] = Content.Load<Texture2D>("gravel");
            block_texture[5] = Content.Load<Texture2D>("crates_image");
            block_texture[6] = Content.Load<Texture2D>("barricade_image");

            //swords
            sexy_sword = Content.Load<Model>("sexy_sword");
            sexy_sword_image = Content.Load<Texture2D>("sexy_sword_image");

            //bows
            sexy_bow = Content.Load<Model>("Sexy Bow");
            sexy_bow_image = Content.Load<Texture2D>("Sexy Bow_image");

            dagger2 = Content.Load<Model>("dagger2");
            dagger2_image = Content.Load<Texture2D>("dagger2_image");

            mace = Content.Load<Model>("mace");
            mace_image = Content.Load<Texture2D>("mace_image");

            dagger = Content.Load<Model>("dagger");
            dagger_image = Content.Load<Texture2D>("dagger_image");

            axe = Content.Load<Model>("axe");
            axe_image = Content.Load<Texture2D>("axe_image");

            sword = Content.Load<Model>("sword");
            sword_image = Content.Load<Texture2D>("sword_image");

            crossbow = Content.Load<Model>("crossbow");
            crossbow_image = Content.Load<Texture2D>("crossbow_image");

            lance = Content.Load<Model>("lance");
            lance_image = Content.Load<Texture2D>("lance_image");

            javelin = Content.Load<Model>("javelin");
            javelin_image = Content.Load<Texture2D>("javelin_image");

            bolt = Content.Load<Model>("bolt");
            bolt_image = Content.Load<Texture2D>("bolt_image");

            quiver = Content.Load<Model>("quiver");
            quiver_image = Content.Load<Texture2D>("quiver_image");

            //weapons
            rock = Content.Load<Model>("rock");
            rock_image = Content.Load<Texture2D>("rock_image");
            food = Content.Load<Model>("food");
            food_image = Content.Load<Texture2D>("food_image");

            bandage = Content.Load<Model>("bandage");
            bandage_image = Content.Load<Texture2D>("bandage_image");

            boots = Content.Load<Model>("boots");
            boots_image = Content.Load<Texture2D>("boots_image");

            ring = Content.Load<Model>("ring");
            ring_image = Content.Load<Texture2D>("ring_image");

            armor = Content.Load<Model>("armor");
            armor_image = Content.Load<Texture2D>("armor_image");

            //zombies
            zombie = Content.Load<Model>("zombie");
            zombie_dead = Content.Load<Model>("zombie_dead");
            zombie_dead2 = Content.Load<Model>("zombie_dead2");
            zombie_image = Content.Load<Texture2D>("zombie_image");
            zombie_image2 = Content.Load<Texture2D>("zombie_image2");
            zombie_image3 = Content.Load<Texture2D>("zombie_image3");

        }

        /// <summary>
        /// Loads a model, hands back the textures its default effects carried, and swaps every mesh
        /// part's effect for a clone of the custom effect field. Each entry of Meshes.Effects is
        /// cast to BasicEffect in the foreach, so the model must have been built with BasicEffect
        /// materials or the loop throws an InvalidCastException. The returned textures are in mesh
        /// order, then effect order, which is the order DrawSkybox reads them back in.
        /// </summary>
        private Model LoadModel(string assetName, out Texture2D[] textures)
        {

            Model newModel = Content.Load<Model>(assetName);
            // The array has one slot per mesh but is filled once per effect, so this only fits
            // when each mesh has exactly one effect. With six single-effect meshes, i runs 0 to 5
            // and ends at 6, the array length.
            textures = new Texture2D[newModel.Meshes.Count];
            int i = 0;
            foreach (ModelMesh mesh in newModel.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                    textures[i++] = effect.Texture;

            // In this loop, effect refers to the Game1 field because the first loop's variable is
            // out of scope here. Cloning per part means setting xTexture on one mesh's effect does
            // not change any other mesh, which DrawSkybox relies on to give each face its own
            // texture.
            foreach (ModelMesh mesh in newModel.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = effect.Clone();

            return newModel;
        }

        /// <summary>
        /// Draws the skybox around the camera with depth testing off, then turns depth testing back
        /// on. Clamp addressing stops edge texels from sampling the opposite edge of each face
        /// texture. With the depth buffer disabled, the box neither tests nor writes depth, so
        /// geometry drawn after it is not hidden by it.
        /// </summary>
        private void DrawSkybox(Camera camera, int sky_num)
        {

            SamplerState ss = new SamplerState();
            ss.AddressU = TextureAddressMode.Clamp;
            ss.AddressV = TextureAddressMode.Clamp;
            graphics.GraphicsDevice.SamplerStates[0] = ss;

            DepthStencilState dss = new DepthStencilState();
            dss.DepthBufferEnable = false;
            graphics.GraphicsDevice.DepthStencilState = dss;

            // Bone transforms are copied fresh on each call and indexed by each mesh's ParentBone,
            // so a mesh's local placement inside the model is kept.
            Matrix[] skyboxTransforms = new Matrix[skyboxModel.Bones.Count];
            skyboxModel.CopyAbsoluteBoneTransformsTo(skyboxTransforms);
            int i = 0;

            foreach (ModelMesh mesh in skyboxModel.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // The bone transform is applied first and then translated to the camera
                    // position, so the box stays centred on the viewer. Moving never brings its
                    // walls closer, while turning still shows other faces through the view matrix.
                    Matrix worldMatrix = skyboxTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(camera.cameraPosition);

                    // The technique and parameter names must match those defined in the effects
                    // file loaded in load_all, because every mesh's effect is a clone of it.
                    currentEffect.CurrentTechnique = currentEffect.Techniques["Textured"];
                    currentEffect.Parameters["xWorld"].SetValue(worldMatrix);
                    currentEffect.Parameters["xView"].SetValue(camera.view);
                    currentEffect.Parameters["xProjection"].SetValue(camera.projection_skybox);
                    // i advances once per effect, in the same mesh-then-effect order LoadModel
                    // used, so the k-th effect visited gets skyboxTextures[k]. With six
                    // single-effect meshes, i goes from 0 to 5.
                    currentEffect.Parameters["xTexture"].SetValue(skyboxTextures[i++]);
                }

                // Each mesh is drawn only after all of its effects have been given their matrices
                // and texture for this frame.
                mesh.Draw();
            }

            // A new state with depth enabled is set so everything drawn after the skybox is
            // depth-tested and depth-written as usual.
            dss = new DepthStencilState();
            dss.DepthBufferEnable = true;
            graphics.GraphicsDevice.DepthStencilState = dss;
        }


    }
}
