/*
 * Connection token whose key is a fresh random GUID string, so each instance is a distinct entry
 * in a connection manager's token dictionary; the creator's type name appears in ToString.
 */
using System;

namespace Valrenia.POVX.Printers.Connection
{
    public class GuidConnectionToken : IConnectionToken
    {
        public GuidConnectionToken(object creator)
        {
            Token = Guid.NewGuid().ToString();
            Creator = creator;
        }

        public string Token { get; protected set; }

        public object Creator { get; protected set; }

        public override string ToString()
        {
            return "Token: " + Token + " CreatorClass: " + Creator?.GetType()?.Name;
        }
    }
}
