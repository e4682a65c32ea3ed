// Stands in for Android.OS.Bundle, IParcelable and IBinder of Mono.Android: a map of named values.
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable
    {
    }

    /// <summary>
    /// A window's token.
    /// </summary>
    public partial interface IBinder
    {
    }

    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public ICollection<string> KeySet()
        {
            // Returns a copy, so removing keys from it leaves the bundle unchanged, unlike
            // Android, whose keySet is backed by the bundle.
            return new List<string>(values.Keys);
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public void Remove(string key)
        {
            values.Remove(key);
        }

        public object Get(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public void PutStringArray(string key, string[] value)
        {
            values[key] = value;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public int GetInt(string key, int defaultValue)
        {
            return Get(key) is int value ? value : defaultValue;
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public void PutParcelable(string key, IParcelable value)
        {
            values[key] = value;
        }

        public void PutBundle(string key, Bundle value)
        {
            values[key] = value;
        }

        public Bundle GetBundle(string key)
        {
            return Get(key) as Bundle;
        }

        public override string ToString()
        {
            return "Bundle[" + string.Join(", ", values.Keys) + "]";
        }
    }
}
