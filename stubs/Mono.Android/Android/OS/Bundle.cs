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

        public Bundle(Bundle other)
        {
            if (other != null)
            {
                PutAll(other);
            }
        }

        public bool IsEmpty => values.Count == 0;

        public int Size()
        {
            return values.Count;
        }

        public ICollection<string> KeySet()
        {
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

        public void Clear()
        {
            values.Clear();
        }

        public void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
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

        public string GetString(string key, string defaultValue)
        {
            return Get(key) as string ?? defaultValue;
        }

        public void PutStringArray(string key, string[] value)
        {
            values[key] = value;
        }

        public string[] GetStringArray(string key)
        {
            return Get(key) as string[];
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            return Get(key) is int value ? value : defaultValue;
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public bool GetBoolean(string key)
        {
            return GetBoolean(key, false);
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return Get(key) is bool value ? value : defaultValue;
        }

        public void PutParcelable(string key, IParcelable value)
        {
            values[key] = value;
        }

        public Java.Lang.Object GetParcelable(string key)
        {
            return Get(key) as Java.Lang.Object;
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
