#region Using Statements

#endregion

namespace HeadBanger
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game after Run returns frees its content and graphics resources.
            using (HeadBangerGame game = new HeadBangerGame())
            {
                game.Run();
            }
        }
    }
}
