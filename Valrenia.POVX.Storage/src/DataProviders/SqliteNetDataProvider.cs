/*
 * Implements the provider over the one SQLite connection held by the session singleton, so all
 * instances share it. Methods run synchronously and return already-completed tasks.
 */
using System;
using SQLite;
using Valrenia.POVX.Storage.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace Valrenia.POVX.Storage.DataProviders
{
    public class SqliteNetDataProvider<T> : IStorageDataProvider<T> where T : new()
    {
        protected SqliteNetSession _session;
        public SqliteNetDataProvider()
        {
            _session = SqliteNetSession.Instance();
        }
        public Task<bool> Insert(T entity)
        {            
            return Task.FromResult(_session.DbConnection.Insert(entity) == 1);
        }

        public Task<bool> Update(T entity)
        {            
            // Update matches by primary key, so if no stored row has that key, zero rows change
            // and the result is false.
            return Task.FromResult(_session.DbConnection.Update(entity) == 1);            
        }

        public Task<bool> Remove(T entity)
        {            
            return Task.FromResult(_session.DbConnection.Delete(entity) == 1);
        }

        public Task<IList<T>> GetAllAsync()
        {            
            var items = _session.DbConnection.Table<T>().ToList();
            return Task.FromResult((IList<T>)items);
        }

        public IList<T> GetAll()
        {
            
            var items = _session.DbConnection.Table<T>().ToList();
            return items;
        }

        public Task<IList<T>> FindAll(Expression<Func<T, bool>> predicate)
        {            
            // The predicate is translated into a SQL WHERE clause, and ToList runs the query at
            // once.
            var items = _session.DbConnection.Table<T>().Where(predicate).ToList();
            return Task.FromResult((IList<T>)items);
        }

        public Task<T> FindOne(Expression<Func<T, bool>> predicate)
        {            
            return Task.FromResult(_session.DbConnection.Find(predicate));   
        }
        public void ClearAll()
        {            
            // Drops the whole table rather than emptying it, so the table must be created again
            // before this type is stored or read.
            _session.DbConnection.DropTable<T>();
        }
    }
}
