/*
 * Common store contract for one persisted type: add, update, delete, query with a predicate, and
 * first-item lookup. The new() constraint allows stores to create instances.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SynoNo.Data
{
    public interface IGenericStore<T> where T: new()
    {
        void DeleteAll();
        void Delete(T item);
        void Add(T item);
        ICollection<T> All();
        void AddRange(ICollection<T> items);
        void Update(T item);
        IEnumerable<T> Query(Func<T, bool> filter);
        T FirstOrDefault();
        T FirstOrDefault(Expression<Func<T, bool>> filter);
        bool Any();
    }
}
