using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    /// <summary>
    /// One song entry in the sliding list; it glides horizontally to a target and spins once on the
    /// way.
    /// </summary>
    public class MusicSelectItem : Drawable
    {
        /// <summary>
        /// Where the item moves to centered.
        /// </summary>
        private Vector2 _destination;

        /// <summary>
        /// Sign of the per-frame step: only -1 or 1 count as arrival directions in Update; the
        /// initial 0 leaves an item that was never moved at rest even if Moving is set by hand.
        /// </summary>
        private float _direction; // -1 = left, 1 = right
        private float _rotation;
        private float _rotationFactor; // degrees per pixel;
        public bool Moving;

        public Sequence Sequence;

        public bool Selected;

        public bool Locked;
        public MusicSelectItem(Sequence sequence, bool locked)
            : base(Vector2.Zero)
        {
            Sequence = sequence;
            Locked = locked;
        }

        public override void Update(GameTime gameTime)
        {
            if (Moving)
            {
                // Arrival is checked before stepping, so a frame that overshoots is snapped back
                // to the destination on the next frame rather than this one.
                if (Position2D.X <= _destination.X && _direction == -1 ||
                    Position2D.X >= _destination.X && _direction == 1)
                {
                    Position2D = _destination;
                    _rotation = 0;
                    Moving = false;
                    return;
                }
                else
                {
                    // keep moving
                    float distance = _direction * 1.00f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    Position2D.X += distance;
                    // Rotation grows with distance covered; with the factor set to 360 over the
                    // full travel, one trip turns the item exactly one full spin, e.g. 400 px
                    // travel gives 0.9 degrees per pixel.
                    _rotation += _rotationFactor * _direction * Math.Abs(distance);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            FontHelper.YPosition = (int)Position2D.Y;
            FontHelper.DrawLine(Sequence.Title, Position2D.X, 2, MathHelper.ToRadians(_rotation), Color.Yellow,
                                Alignment.Centered);
            FontHelper.YPosition += 5;
            FontHelper.DrawLine(" by " + Sequence.Artist, Position2D.X, 1, MathHelper.ToRadians(_rotation), Color.Blue,
                                Alignment.Centered);

            if (Locked)
            {
                FontHelper.YPosition += 5;
                FontHelper.DrawLine("Purchase Full Game to Unlock", Position2D.X, 1.4f, MathHelper.ToRadians(_rotation),
                                    Color.White,
                                    Alignment.Centered);
            }
        }

        public void MoveLeft(GameTime gameTime, Vector2 source, Vector2 destination)
        {
            // A zero source means "start from where the item already is"; an item sitting exactly
            // at the origin cannot be repositioned this way.
            if (source != Vector2.Zero)
            {
                // move item to correct starting position
                Position2D = source;
            }
            _destination = destination;
            _direction = -1.0f;
            Moving = true;
            Vector2 distance = Position2D - _destination;
            // If the item already sits at the destination, distance.X is zero and the factor
            // becomes infinite; Update then snaps it on the first frame before the factor is used.
            _rotationFactor = 360.0f / distance.X;
        }

        public void MoveRight(GameTime gameTime, Vector2 source, Vector2 destination)
        {
            if (source != Vector2.Zero)
            {
                // move item to correct starting position
                Position2D = source;
            }
            _destination = destination;
            _direction = 1.0f;
            Moving = true;
            Vector2 distance = _destination - Position2D;
            _rotationFactor = 360.0f / distance.X;
        }
    }
}
