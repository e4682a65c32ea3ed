// Stands in for Android.Database.ICursor and DataSetObserver of Mono.Android.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }

        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);
    }

    /// <summary>
    /// Told when an adapter's data changed.
    /// </summary>
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }
}
