/*
 * Value-type identifier for a print job that wraps a Guid. NewId creates one with a random Guid,
 * and FromGuid wraps an existing one. Equality, hashing and the == and != operators all compare
 * only the wrapped Guid. A default-constructed PrintJobID wraps Guid.Empty.
 */
using System;

namespace Valrenia.POVX.Printers.Print
{
    public readonly struct PrintJobID
    {
        public Guid Guid { get; }

        private PrintJobID(Guid guid)
        {
            Guid = guid;
        }

        public static PrintJobID NewId()
        {
            return FromGuid(Guid.NewGuid());
        }

        public static PrintJobID FromGuid(Guid guid)
        {
            return new PrintJobID(guid);
        }

        public override bool Equals(object obj)
        {
            // Returns false for null or any other type, so the boxed and typed Equals overloads
            // agree for PrintJobID arguments.
            return obj is PrintJobID && Guid.Equals(((PrintJobID)obj).Guid);
        }

        public bool Equals(PrintJobID id)
        {
            return Guid.Equals(id.Guid);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        public static bool operator ==(PrintJobID lhs, PrintJobID rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(PrintJobID lhs, PrintJobID rhs)
        {
            return !lhs.Equals(rhs);
        }

        public override string ToString()
        {
            return "PrintJobID:" + Guid.ToString();
        }
    }
}
