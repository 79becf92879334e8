/*
 * Declares orientation choices and an interface through which an implementer reports which
 * orientations it supports.
 */
namespace SynoNo
{
    public enum Orientation
    {
        /// <summary>
        /// Default is 0, so an unset Orientation value reads as Default.
        /// </summary>
        Default = 0,
        Landscape = 1,
        AllButUpsideDown = 2,
        All = 3,
    }
}

namespace SynoNo.Abstractions
{
    public interface IRotate
    {
        Orientation SupportedOrientation { get; }
    }
}
