/*
 * Hands out SQLite connections, either a fresh one or the current one.
 */
using SQLite;

namespace SynoNo.Data
{
    public interface IConnectionManager
    {
        SQLiteConnection NewConnection();
        SQLiteConnection CurrentConnection();
    }
}
