/*
 * Draws text lines stacked downward from a shared static cursor: each DrawLine call writes at (x,
 * YPosition) and then moves YPosition down by the game's FontHeight. Callers set or Reset the
 * cursor first and must call DrawLine between SpriteBatch.Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class FontHelper
    {
        public static int YPosition;

        public static void DrawLine(string text, float x, float scale, Color color)
        {
            DrawLine(text, x, scale, 0, color);
        }

        public static void DrawLine(string text, float x, float scale, float rotation, Color color)
        {
            DrawLine(text, x, scale, rotation, color, Alignment.Left);
        }
 
        public static void DrawLine(string text, float x, float scale, float rotation, Color color, Alignment align)
        {
            Vector2 origin = Vector2.Zero;
            switch (align)
            {
                case Alignment.Left:
                    origin = new Vector2(0, 0);
                    break;
                case Alignment.Centered:
                    // An origin at half the measured size centers the text on (x, YPosition) and
                    // makes rotation and scale pivot about its middle.
                    origin = new Vector2(HeadBangerGame.Font.MeasureString(text).X / 2f, HeadBangerGame.Font.MeasureString(text).Y / 2f);
                    break;
                case Alignment.Right:
                    origin = new Vector2(0, 0);
                    break;
            }
            HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, text, new Vector2(x, YPosition), color, rotation, origin, scale, SpriteEffects.None, 1f);
            // Advances by one unscaled FontHeight, whatever the scale argument.
            YPosition += HeadBangerGame.FontHeight;
        }

        public static void Reset()
        {
            YPosition = 0;
        }
    }
}
