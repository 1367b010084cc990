/*
 * Plain flags, one per gamepad button; the menu screens read them through InputHelper.CurrentState
 * to drive navigation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HeadBanger
{
    public struct InputState
    {
        public bool A;
        public bool B;
        public bool X;
        public bool Y;
        public bool Up;
        public bool Down;
        public bool Left;
        public bool Right;
        public bool LB;
        public bool RB;
        public bool LS;
        public bool RS;
        public bool Back;
        public bool Start;
    }

}
