/*
 * Base type for items that a Screen updates and draws, holding a position in both 2D and 3D form
 * plus a visibility flag. Subclasses override the empty LoadContent, Update and Draw hooks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public abstract class Drawable
    {
        /// <summary>
        /// The two positions are kept in step only by the constructors; a later write to one leaves
        /// the other unchanged.
        /// </summary>
        public Vector2 Position2D;
        public Vector3 Position;
        
        public Drawable()
        {
            Position2D = Vector2.Zero;
            Position = Vector3.Zero;
            Visible = true;
        }

        public Drawable(Vector2 position)
        {
            Position2D = position;
            Position = new Vector3(position.X, position.Y, 0);
            Visible = true;
        }

        public Drawable(Vector3 position)
        {
            Position = position;
            Position2D = new Vector2(position.X, position.Y);
            Visible = true;
        }

        public virtual void LoadContent()
        { }

        public virtual void Update(GameTime gameTime)
        { }

        public virtual void Draw(GameTime gameTime)
        { }

        /// <summary>
        /// Every constructor sets this true; Screen's Update and Draw call every item without
        /// checking it.
        /// </summary>
        public bool Visible { get; set; }
    }
}
