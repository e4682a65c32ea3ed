/*
 * Restricts integers to the inclusive Min..Max range and, unless Step is 1, to exact multiples of
 * Step; ThrowIfViolates turns a failed Fits check into an ArgumentException.
 */
using System;

namespace Valrenia.POVX.Printers.Config
{
    public class MinMaxIntRestriction : IRangedRestriction<int>
    {
        public MinMaxIntRestriction(int min, int max, int def = 0, int step = 1)
        {
            Min = min;
            Max = max;
            Default = def;
            Step = step;
        }

        public int Default { get; }

        public int Min { get; }

        public int Max { get; }

        public int Step { get; }

        public bool Fits(int value)
        {
            // The step test uses value % Step, so multiples are counted from zero, not from Min:
            // with Min=1, Max=10 and Step=3, only 3, 6 and 9 fit.
            return Min <= value && value <= Max && (Step == 1 || value % Step == 0);
        }

        public void ThrowIfViolates(int value)
        {
            if (!Fits(value))
            {
                throw new ArgumentException($"Value {value} does not fit: [{Min}:{Max}] (step {Step})");
            }
        }
    }
}
