/*
 * Draws the stage model with BasicEffect lighting driven by two colours set on Light1 and Light2.
 * Four light meshes glow with those colours, and every other mesh is lit by a fixed dim grey light
 * plus two directional lights tinted with them. Each mesh is placed by its absolute bone
 * transform, offset by the stage's Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class Stage : Drawable
    {
        public Vector3 Light1;
        public Vector3 Light2;

        private Model _stage;

        public Stage(Vector3 position)
            : base(position)
        {
            LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            Matrix[] transforms = new Matrix[_stage.Bones.Count];
            _stage.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in _stage.Meshes)
            {
                // The foreach cast requires every effect in the model to be a BasicEffect.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    if (mesh.Name == "mesh_light1" || mesh.Name == "mesh_light2")
                    {
                        // mesh_light1 and mesh_light2 take Light2, while mesh_light3 and
                        // mesh_light4 take Light1.
                        effect.EmissiveColor = Light2;
                    }
                    else if (mesh.Name == "mesh_light3" || mesh.Name == "mesh_light4")
                    {
                        effect.EmissiveColor = Light1;
                    }
                    else 
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.DiffuseColor = new Vector3(0.25f, 0.25f, 0.25f);
                        effect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(0, 0, -50));
                        effect.EmissiveColor = new Vector3(0.35f, 0.35f, 0.35f);
                        effect.DirectionalLight1.Enabled = true;
                        // Light2 comes down from one side and Light1 from the other, mirrored in
                        // X.
                        effect.DirectionalLight1.DiffuseColor = Light2;
                        effect.DirectionalLight1.Direction = new Vector3(-1, -1, -1);

                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.DiffuseColor = Light1;
                        effect.DirectionalLight2.Direction = new Vector3(1, -1, -1);
                    }

                    // These are set every frame because the camera and the light colours can
                    // change between draws.
                    effect.View = HeadBangerGame.Camera.View;
                    effect.Projection = HeadBangerGame.Camera.Projection;
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Position);

                }

                mesh.Draw();
            }
        }

        public override void LoadContent()
        {
            _stage = HeadBangerGame.ContentManager.Load<Model>("Content/Models/Stage");
        }

        
    }
}
