// Stands in for Android.Net.Uri of Mono.Android: an immutable URI reference (file:, content:, http:, package:, tel: ...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public sealed partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
            var colon = text.IndexOf(':');
            var slash = text.IndexOf('/');
            // Only a '/' stops the search for the scheme's colon here. Android also stops at '?'
            // and '#', so "a?b:c" has no scheme there but the scheme "a?b" here.
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = text.Substring(0, colon);
                SchemeSpecificPart = Decode(StripFragment(text.Substring(colon + 1)));
            }
            else
            {
                SchemeSpecificPart = Decode(StripFragment(text));
            }
            var rest = StripFragment(Scheme == null ? text : text.Substring(Scheme.Length + 1));
            var query = rest.IndexOf('?');
            if (query >= 0)
            {
                Query = Decode(rest.Substring(query + 1));
                rest = rest.Substring(0, query);
            }
            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                var end = rest.IndexOf('/', 2);
                Authority = Decode(end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2));
                rest = end < 0 ? string.Empty : rest.Substring(end);
                EncodedPath = rest;
                Path = Decode(rest);
            }
            else if (Scheme == null || rest.StartsWith("/", StringComparison.Ordinal))
            {
                EncodedPath = rest;
                Path = Decode(rest);
            }
        }

        public string Scheme { get; }

        public string SchemeSpecificPart { get; }

        public string Authority { get; }

        /// <summary>
        /// The decoded path; null for an opaque URI such as "tel:123".
        /// </summary>
        public string Path { get; }

        public string EncodedPath { get; }

        public string Query { get; }

        public IList<string> PathSegments =>
            (EncodedPath ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new ArgumentNullException(nameof(uriString));
            }
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + Encode(file.AbsolutePath, "/"));
        }

        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new Uri(scheme + ":" + Encode(ssp, string.Empty) + (fragment == null ? string.Empty : "#" + Encode(fragment, string.Empty)));
        }

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        internal static string Encode(string value, string allowed)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(value))
            {
                var c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "_-!.~'()*".IndexOf(c) >= 0 || allowed.IndexOf(c) >= 0)
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append('%').Append(b.ToString("X2"));
                }
            }
            return builder.ToString();
        }

        private static string Decode(string value)
        {
            return value == null ? null : System.Uri.UnescapeDataString(value);
        }

        private static string StripFragment(string value)
        {
            var hash = value.IndexOf('#');
            return hash < 0 ? value : value.Substring(0, hash);
        }
    }
}
