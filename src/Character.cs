/*
 * Drives a skinned 3D character: the model's SkinningData tag supplies named animation clips, one
 * per CharacterState value, and an AnimationPlayer plays them. SetState switches clips, and the
 * AnimationEnded handler puts the character back in Idle after any clip ends. Update advances the
 * player at the character's Position, and Draw feeds its skin transforms and the two light colours
 * into each mesh effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace HeadBanger
{
    public class Character : Drawable
    {
        /// <summary>
        /// Light colours set by the owner; Draw passes them to each effect as Light1Color and
        /// Light2Color.
        /// </summary>
        public Vector3 Light1;
        public Vector3 Light2;

        private Model _model;
        private AnimationPlayer animationPlayer;
        /// <summary>
        /// Holds one clip per CharacterState value 0 to 6, indexed by the state's integer value.
        /// </summary>
        private AnimationClip[] _clips = new AnimationClip[7];
        private CharacterState _state;

        public Character(Vector3 position)
            : base(position)
        {
            _state = CharacterState.Idle;
            // The model must be loaded before its Tag is read below.
            LoadContent();
            
            // Look up our custom skinning information.
            SkinningData skinningData = _model.Tag as SkinningData;

            if (skinningData == null)
                throw new System.InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            animationPlayer = new AnimationPlayer(skinningData);

            for (int i = 0; i < _clips.Length; i++)
            {
                // Clips are looked up by the enum member's name, so each value 0 to 6 needs a clip
                // with exactly that name in the model.
                _clips[i] = skinningData.AnimationClips[((CharacterState)i).ToString()];
            }
            animationPlayer.AnimationEnded += new AnimationPlayer.AnimationEndedEventHandler(animationPlayer_AnimationEnded);
              
            animationPlayer.StartClip(_clips[(int)CharacterState.Idle]);
        }

        void animationPlayer_AnimationEnded(object sender, EventArgs e)
        {
            // Whatever clip ended, the character returns to the idle clip.
            _state = CharacterState.Idle;
            animationPlayer.StartClip(_clips[(int)CharacterState.Idle]);
        }

        public void SetState(CharacterState state)
        {
            _state = state;
            animationPlayer.StartClip(_clips[(int)state]);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _model = HeadBangerGame.ContentManager.Load<Model>("Content/Models/Character");
        }

        public override void Update(GameTime gameTime)
        {
            if (_model == null) return;
            
            // Both calls advance by the frame's elapsed time with a translation to Position; the
            // last argument is true only in the Idle state.
            if (_state == CharacterState.Idle)
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.CreateTranslation(Position), true);
            else
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.CreateTranslation(Position), false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (_model == null) return;

            Matrix[] bones = animationPlayer.GetSkinTransforms();
            
            foreach (ModelMesh m in _model.Meshes)
            {
                foreach (Effect e in m.Effects)
                {
                    // Each mesh effect must define Bones, View, Projection, Light1Color and
                    // Light2Color parameters.
                    e.Parameters["Bones"].SetValue(bones);
                    e.Parameters["View"].SetValue(HeadBangerGame.Camera.View);
                    e.Parameters["Projection"].SetValue(HeadBangerGame.Camera.Projection);
                    e.Parameters["Light1Color"].SetValue(Light1);
                    e.Parameters["Light2Color"].SetValue(Light2);
                }

                m.Draw();
            }
        }

    }
}
