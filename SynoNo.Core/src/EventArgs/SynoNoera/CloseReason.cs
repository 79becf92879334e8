/*
 * Event data carrying a camera close action and an optional string parameter.
 */
using SynoNo.Core.Enums;

namespace SynoNo.Core.EventArgs.SynoNoera
{
    public class CloseReason : System.EventArgs
    {
        public VideoCameraCloseAction VideoCameraCloseAction { get; set; }
        public string Parameter { get; set; }
    }
}
