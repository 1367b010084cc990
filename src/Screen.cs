/*
 * A base game component for a screen that owns a list of Drawables. It forwards LoadContent to
 * each item after the base call, and Update and Draw to each item in list order before the base
 * call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace HeadBanger
{
    public class Screen : DrawableGameComponent
    {
        public List<Drawable> _drawables = new List<Drawable>();

        public Screen(Game game)
            : base(game)
        { 
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            foreach (Drawable item in _drawables)
                item.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The indexed loop reads Count on every pass, so items added during an Update are
            // reached in the same pass; a foreach would throw if the list changed while it ran.
            for (int i = 0; i < _drawables.Count; ++i)
                _drawables[i].Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < _drawables.Count; ++i)
                _drawables[i].Draw(gameTime);

            base.Draw(gameTime);
        }

        /// <summary>
        /// The setter replaces the whole list; the public _drawables field gives the same access.
        /// </summary>
        public List<Drawable> Drawables { get { return _drawables; } set { _drawables = value; } }
    }
}
