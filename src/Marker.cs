/*
 * Note marker that slides left across the screen at a steady rate and can briefly shrink in a
 * pulse. The marker type picks one of four button images at construction. Update moves it and ends
 * a pulse after 0.1 seconds, and Draw switches between a plain draw and a centred, scaled one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace HeadBanger
{
    public enum MarkerType
    {
        A,
        B,
        X,
        Y,
    }
    public class Marker : Drawable
    {
        private enum Animation
        {
            None,
            Pulse
        }

        /// <summary>
        /// Only X is used, in pixels per millisecond of game time; a positive value moves the
        /// marker left.
        /// </summary>
        public Vector2 Velocity;
        public bool IsDeleted;

        Texture2D _texture;
        Animation _animation;
        MarkerType _type;
        /// <summary>
        /// The real time in seconds at which the pulse began.
        /// </summary>
        private double _startTime;

        public Marker(MarkerType type, Vector2 position, Vector2 velocity)
            : base(position)
        {
            Velocity = velocity;
            _type = type;
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            switch (_type)
            {
                case MarkerType.A:
                    _texture = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Gamepad/Button_A");
                    break;
                case MarkerType.B:
                    _texture = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Gamepad/Button_B");
                    break;
                case MarkerType.X:
                    _texture = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Gamepad/Button_X");
                    break;
                case MarkerType.Y:
                    _texture = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Gamepad/Button_Y");
                    break;
            }


        }

        public override void Update(GameTime gameTime)
        {
            // Example: a Velocity.X of 0.3 over a 16 ms frame moves it 4.8 pixels left.
            Position.X -= Velocity.X * (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            if (gameTime.TotalGameTime.TotalSeconds - _startTime > 0.1f && _animation == Animation.Pulse)
            {
                _animation = Animation.None;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            switch (_animation)
            {
                case Animation.None:

                    HeadBangerGame.SpriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y), Color.White);
                    break;
                case Animation.Pulse:
                    // Offsets the draw point by half the texture, so with a centre origin the
                    // pulse shrinks about the same area the plain draw covers; scale falls from 1
                    // to about 0.9 over the 0.1 second pulse.
                    HeadBangerGame.SpriteBatch.Draw(_texture, Vector2.Add(new Vector2(Position.X, Position.Y), new Vector2(_texture.Width/2, _texture.Height/2)), null, Color.White, 0f, new Vector2(_texture.Width / 2, _texture.Height / 2), (1f - (float)(gameTime.TotalGameTime.TotalSeconds - _startTime)), SpriteEffects.None, 0f);
    
                    break;
            }
        }

        public void Pulse(GameTime gameTime)
        {
            _animation = Animation.Pulse;
            _startTime = gameTime.TotalGameTime.TotalSeconds;
        }
    }
}
