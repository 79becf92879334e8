/*
 * Abstract base that stamps each new instance with its creation time in UTC.
 */
using System;

namespace SynoNo.Data.PersistenceModels
{
    public abstract class Base
    {
        protected Base()
        {
            CreateDateUtc = System.DateTime.UtcNow;
        }
        public DateTime CreateDateUtc { get; set; }
    }
}
