/*
 * Measures and shows frames per second: Update counts frames and accumulates elapsed milliseconds,
 * and Draw prints the last computed rate in red at Position2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class FPSCounter : Drawable
    {
        private int frames;
        private double time;

        private double fps;

        public FPSCounter(Vector2 position)
            : base(position)
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            frames++;
            time += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Once more than a second has built up, the rate is computed and both counters
            // restart; for example, 61 frames over 1010 ms gives 61*1000/1010 ≈ 60.4. Until the
            // first second passes, fps stays 0.
            if(time > 1000)
            {
                fps = (frames *1000)/ time;
                frames = 0;
                time = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate,
               BlendState.AlphaBlend);
            HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "FPS: " + fps.ToString("F"), Position2D, Color.Red);
            HeadBangerGame.SpriteBatch.End();
        }
    }
}
