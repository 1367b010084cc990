/*
 * Shows the player's accuracy counts and score over a background, and returns to the title screen
 * when A or Start is pressed. Initialize adds the button hint and a frame sized around the list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class StatsScreen : Screen
    {
        static int MenuX = 500;
        static int MenuY = 300;
        private Texture2D _background;

        public StatsScreen(Game game)
            : base(game)
        {
            LoadContent();
        }

        public override void Initialize()
        {
            base.Initialize();

            
            Drawables.Add(new ButtonLabel(new Vector2(900, 596), ButtonType.Button_A, ":Continue"));
            // The frame's corner sits 20 left of and 10 above (MenuX, MenuY), where the list
            // starts drawing.
            Drawables.Add(new TextBox(new Vector2(MenuX - 20, MenuY - 10), new Vector2(350, 220), Color.Red));
        }
        protected override void LoadContent()
        {
            base.LoadContent();
            _background = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/options");
        }

        public override void Update(GameTime gameTime)
        {
            if (InputHelper.CurrentState.A || InputHelper.CurrentState.Start)
            {
                HeadBangerGame.NewGameState = GameState.Title;
            }
            base.Update(gameTime);
            
        }
        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate,
               BlendState.AlphaBlend);
            HeadBangerGame.SpriteBatch.Draw(_background, Vector2.Zero, Color.White);
            
            HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "Stats", new Vector2(400, 225), Color.Red, 0, Vector2.Zero, 1.5f, SpriteEffects.None, 1);
            // In Immediate mode, draw order is layering order, so whatever base.Draw renders lands
            // above the background and below the text drawn after it.
            base.Draw(gameTime);
            FontHelper.YPosition = MenuY;

            // AccuracyType values 1 to 5 are listed, each with its count from Player.Accuracy at
            // the same index; index 0 is not shown.
            for (int i = 1; i <= 5; i++)
            {
                FontHelper.DrawLine(((AccuracyType)i).ToString() + ": " + HeadBangerGame.Player.Accuracy[i], MenuX, 1, Color.White);
            }
            // An empty line leaves a one-line gap before the score.
            FontHelper.DrawLine("", MenuX, 1, Color.White);
            FontHelper.DrawLine("Score: " + HeadBangerGame.Player.Score, MenuX, 1, Color.Yellow);
            HeadBangerGame.SpriteBatch.End();

        }
    }
}
