/*
 * Holds a player's collected counts and point totals, and prints a short summary of coins, gems
 * and best score. Two scores can be merged in two ways: + adds counts and current points into the
 * left operand, while SetMax keeps the larger of each count and of the best score.
 */
using System.Collections.Generic;
using System.Text;

namespace TaldeRia
{
    public class Score
    {
        public long CoinsCollected { get; set; }

        public long GemsCollected { get; set; }

        public long PerlsCollected { get; set; }

        public List<long> Artifacts { get; set; }

        public List<long> PointsPerLevel { get; set; }

        public long MaxPoints { get; set; }

        public long CurrentPoints { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"You have {CoinsCollected} golden coins");
            sb.AppendLine($"You have {GemsCollected} gems");
            sb.AppendLine($"Your all time best score is {MaxPoints}");

            return sb.ToString();
        }

        /// <summary>
        /// This changes and returns a itself, so after x = a + b, a and x are the same object.
        /// MaxPoints, Artifacts and PointsPerLevel are not combined.
        /// </summary>
        public static Score operator +(Score a, Score b)
        {
            a.CoinsCollected += b.CoinsCollected;
            a.GemsCollected += b.GemsCollected;
            a.PerlsCollected += b.PerlsCollected;
            a.CurrentPoints += b.CurrentPoints;

            return a;
        }
        
        /// <summary>
        /// CurrentPoints is not compared here, so it keeps this score's value.
        /// </summary>
        public void SetMax(Score b)
        {
            if (b.CoinsCollected > CoinsCollected)
                CoinsCollected = b.CoinsCollected;

            if (b.GemsCollected > GemsCollected)
                GemsCollected = b.GemsCollected;

            if (b.PerlsCollected > PerlsCollected)
                PerlsCollected = b.PerlsCollected;

            if (b.MaxPoints > MaxPoints)
                MaxPoints = b.MaxPoints;
        }
    }
}
