/*
 * Restricts strings so that null never fits and a non-negative MaxLength caps the length
 * inclusively; the default MaxLength of -1 leaves length unlimited.
 */
using System;

namespace Valrenia.POVX.Printers.Config
{
    public sealed class TextRestriction : IConfigRestriction<string>
    {
        public TextRestriction(string def, int maxLength = -1)
        {
            Default = def;
            MaxLength = maxLength;
        }

        public string Default { get; }

        public int MaxLength { get; }

        public bool Fits(string value)
        {
            // Example: MaxLength 0 admits only the empty string, while MaxLength -1 admits any
            // non-null string.
            return value != null && (MaxLength < 0 || value.Length <= MaxLength);
        }

        public void ThrowIfViolates(string value)
        {
            if (!Fits(value))
            {
                throw new ArgumentException($"Value [{value}] is null or too long (maxlength={MaxLength})");
            }
        }
    }
}
