/*
 * Text kinds named Ready, Go, Win and Lose, plus None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public enum TextType
    {
        None,
        Ready,
        Go,
        Win,
        Lose
    }
}
