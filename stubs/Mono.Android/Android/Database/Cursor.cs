// Stands in for Android.Database.ICursor and DataSetObserver of Mono.Android.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }

        int Position { get; }

        int ColumnCount { get; }

        bool IsAfterLast { get; }

        bool IsClosed { get; }

        bool MoveToFirst();

        bool MoveToNext();

        bool MoveToPosition(int position);

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetColumnName(int columnIndex);

        string GetString(int columnIndex);

        long GetLong(int columnIndex);

        int GetInt(int columnIndex);

        bool IsNull(int columnIndex);

        void Close();
    }

    /// <summary>
    /// Told when an adapter's data changed.
    /// </summary>
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}
