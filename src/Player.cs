/*
 * Per-run player stats; Reset restores 100 health, zeroes combo and score, and clears the six
 * accuracy counters.
 */
namespace HeadBanger
{
    public class Player
    {
        public Sequence Sequence;
        public int Health;
        public int Combo;
        public int Score;
        public int[] Accuracy = new int[6];

        public Player()
        {
            Reset();
        }

        public void Reset()
        {
            Health = 100;
            Combo = 0;
            Score = 0;
            for (var i = 0; i < Accuracy.Length; i++)
                Accuracy[i] = 0;
        }
    }

}
