/*
 * Declares a static Measure method that takes a message; its body performs no work.
 */
namespace SynoNo.Helpers
{
    public class DebugHelper
    {
        public static void Measure(string message)
        {
        }
    }
}
