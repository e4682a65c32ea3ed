/*
 * Implements the provider by opening a fresh SQLite connection to the session's database file for
 * each call and disposing it when the call ends, so no connection is held between calls. Like the
 * shared-connection provider, every method runs synchronously and returns a completed task.
 */
using System;
using SQLite;
using Valrenia.POVX.Storage.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace Valrenia.POVX.Storage.DataProviders
{
    public class SqliteNetDataprovideriOS<T> : IStorageDataProvider<T> where T : new()
    {
        public Task<bool> Insert(T entity)
        {
            var result = false;
            // The using block closes the connection even when Insert throws. The result is true
            // only when exactly one row was added.
            using (var connection = SqliteNetSession.BuildConnection())
            {
                result = connection.Insert(entity) == 1;
            }
            return Task.FromResult(result);
        }

        public Task<bool> Update(T entity)
        {
            var result = false;
            using (var connection = SqliteNetSession.BuildConnection())
            {
                result = connection.Update(entity) == 1;
            }
            return Task.FromResult(result);
        }

        public Task<bool> Remove(T entity)
        {
            var result = false;
            using (var connection = SqliteNetSession.BuildConnection())
            {
                result = connection.Delete(entity) == 1;
            }            return Task.FromResult(result);
        }

        public Task<IList<T>> GetAllAsync()
        {
            IList<T> items = new List<T>();
            using (var connection = SqliteNetSession.BuildConnection())
            {
                // ToList must run inside the using block, because the table query is lazy and
                // needs the connection still open to execute.
                items = connection.Table<T>().ToList();
            }
            return Task.FromResult(items);
        }

        public IList<T> GetAll()
        {
            IList<T> items = new List<T>();

            using (var connection = SqliteNetSession.BuildConnection())
            {
                items = connection.Table<T>().ToList();
            }

            return items;
        }

        public Task<IList<T>> FindAll(Expression<Func<T, bool>> predicate)
        {
            IList<T> items = new List<T>();
            using (var connection = SqliteNetSession.BuildConnection())
            {
                items = connection.Table<T>().Where(predicate).ToList();
            }
            return Task.FromResult(items);
        }

        public Task<T> FindOne(Expression<Func<T, bool>> predicate)
        {
            T item = default(T);
            using (var connection = SqliteNetSession.BuildConnection())
            {
                // Find returns the first row matching the predicate, or default (null for
                // reference types) when none match.
                item = connection.Find(predicate);
            }
            return Task.FromResult(item);

        }

        public void ClearAll()
        {
            using(var connection = SqliteNetSession.BuildConnection())
            {
                // Drops the table itself, so later reads and writes on this type need it recreated
                // first.
                connection.DropTable<T>();
            }
        }



        
    }
}
