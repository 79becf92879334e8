/*
 * Event data for a picked team: its name and an id that may be absent.
 */
using System;

namespace SynoNo.Core.EventArgs.Team
{
    public class TeamsPickedArgs : System.EventArgs
    {
        public string TeamName { get; set; }
        public int? Id { get; set; }
    }
}
