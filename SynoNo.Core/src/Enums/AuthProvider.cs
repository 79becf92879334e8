/*
 * Sign-in providers, with None as the default value.
 */
namespace SynoNo.Core.Enums
{
    public enum AuthProvider
    {
        None, Google, Facebook, Sporty
    }
}
