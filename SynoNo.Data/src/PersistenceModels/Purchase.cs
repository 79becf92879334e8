/*
 * SQLite row recording one purchase transaction: product, token, state and renewal flag. Its local
 * auto-increment Id is separate from PurchaseId.
 */
using System;
using SynoNo.Core.Models;
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class Purchase : BindableModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string PurchaseId { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public string State { get; set; }
        public string PurchaseToken { get; set; }
        public string ProductId { get; set; }
        public string ConsumptionState { get; set; }
        public bool AutoRenewing { get; set; }
    }
}
