/*
 * Restricts values to a fixed list of allowed options, which Fits searches with LINQ Contains and
 * the default equality of T. The default itself is checked when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrenia.POVX.Printers.Config
{
    public class OptionsRestriction<T> : IOptionsRestriction<T>
    {
        public IReadOnlyList<T> Options { get; }

        public OptionsRestriction(IReadOnlyList<T> options, T def)
        {
            Options = options;
            Default = def;
            // Runs after both properties are set, because Fits reads Options; a default that is
            // not in the list throws ArgumentException here.
            ThrowIfViolates(def);
        }

        public T Default { get; }
        
        public bool Fits(T value)
        {
            return Options.Contains(value);
        }

        public void ThrowIfViolates(T value)
        {
            if (!Fits(value))
            {
                throw new ArgumentException($"Value {value} is not one of the available options");
            }
        }
    }
}
