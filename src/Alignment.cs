/*
 * Horizontal alignment choices, passed to FontHelper.DrawLine by the title screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public enum Alignment
    {
        Left,
        Centered,
        Right
    }

   
}
