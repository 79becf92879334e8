/*
 * Generic SQLite-backed store. Each instance opens its own connection through the dependency
 * service and ensures a table for T exists. It then offers basic reads, inserts, updates and
 * deletes. Subclasses reach the same connection through the protected Connection property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoNo.Core.Extensions;
using Xamarin.Forms;
using SynoNo.Core.Models;
using SQLite;

namespace SynoNo.Data {

    public abstract class SqlStore<T> : IGenericStore<T>
        where T: new()
    {
        protected SqlStore()
        {
            // The connection must be assigned before Init runs, because creating the table uses
            // it.
            Connection = DependencyService.Get<IConnectionManager>().NewConnection();
            Init();
        }

        public T FirstOrDefault()
        {
            return this.Table.FirstOrDefault();
        }

        public T FirstOrDefault(System.Linq.Expressions.Expression<Func<T, bool>> filter)
        {
            return this.Table.FirstOrDefault(filter);
        }

        public IEnumerable<T> Query(Func<T, bool> filter)
        {
            // Takes a plain delegate rather than an expression, so every row is read and then
            // filtered in memory, not in SQL.
            return this.Table.Where(filter);
        }

        public bool Any()
        {
            return this.Table.Any();
        }

        public void Update(T item) {
            Connection.Update(item);
        }

        /// <summary>
        /// Builds a fresh query on the connection each time it is read.
        /// </summary>
        public TableQuery<T> Table
        {
            get
            {
                return Connection.Table<T>();
            }
        }
        protected SQLiteConnection Connection { get; set; }
        private void Init()
        {
            Connection.CreateTable<T>();
        }
        public void DeleteAll()
        {
            Connection.DeleteAll<T>();
        }
        public void Delete(T item)
        {
            Connection.Delete(item);
        }
        public void Add(T item) {
            Connection.Insert(item);
        }
        public ICollection<T> All() {
            // Materialises every row of the table into a list.
            return Connection.Table<T>().ToList<T>();
        }

        public void AddRange(ICollection<T> items)
        {
            Connection.InsertAll(items);
        }
    }
}
