/*
 * Picks one key of a dictionary with a chance in proportion to its weight (ParentMono.ReturnRandomBoxLevel).
 */
using System;
using System.Collections.Generic;

namespace StaticTools
{
    public class WeightedRandomizerClasss
    {
        private static readonly Random random = new Random();
        private readonly Dictionary<int, int> weights;

        private WeightedRandomizerClasss(Dictionary<int, int> weights)
        {
            // Kept by reference, not copied.
            this.weights = weights;
        }

        public static WeightedRandomizerClasss From(Dictionary<int, int> weights)
        {
            return new WeightedRandomizerClasss(weights);
        }

        public int TakeOne()
        {
            int total = 0;
            foreach (var pair in weights)
            {
                total += pair.Value;
            }
            // Each key, in enumeration order, owns a band of rolls as wide as its weight: weights
            // {1:3, 2:1} give total 4, so rolls 0 to 2 pick 1, and roll 3, less 3, picks 2.
            int roll = random.Next(total);
            foreach (var pair in weights)
            {
                if (roll < pair.Value)
                {
                    return pair.Key;
                }
                roll -= pair.Value;
            }
            // Reached on an empty dictionary or all-zero weights, where Next(0) gives 0.
            throw new InvalidOperationException("nothing to take: no positive weights");
        }
    }
}
