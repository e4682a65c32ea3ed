/*
 * Low-level persistence for one entity type: single-row writes report success as a bool, and
 * lookups take expression predicates so a provider can turn them into queries.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Valrenia.POVX.Storage.Core
{
    public interface IStorageDataProvider<T>
    {
        Task<bool> Insert(T entity);
        Task<bool> Update(T entity);
        Task<bool> Remove(T entity);
        Task<IList<T>> GetAllAsync();
        IList<T> GetAll();
        Task<IList<T>> FindAll(Expression<Func<T, bool>> predicate);
        Task<T> FindOne(Expression<Func<T,bool>> predicate);
        void ClearAll();
    }
}
