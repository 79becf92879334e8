/*
 * Declares one operation that dismisses the on-screen keyboard.
 */
namespace SynoNo.Core.Abstractions
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
