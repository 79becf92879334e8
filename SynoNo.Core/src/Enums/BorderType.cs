/*
 * Which edges get a border: All or Bottom.
 */
namespace SynoNo.Core.Enums
{
    public enum BorderType
    {
        All, Bottom
    }
}
