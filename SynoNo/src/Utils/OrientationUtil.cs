/*
 * Holds two static rotation methods, both with empty bodies.
 */
namespace SynoNo.Utils
{
    public class OrientationUtil
    {
        public static void EnableRotation() {}
        public static void DisableRotation() {}
    }
}
