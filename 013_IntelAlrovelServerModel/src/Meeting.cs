using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Meeting state plus a lightweight list of its devices.
    /// </summary>
    public class Meeting
    {
        public string MeetingId { get; set; } 

        public Int64 Timestamp { get; set; } 

        //Status of the meeting
        public int MeetingStatusId { get; set; }

        //list of stripped down device model of just an id & property
        public List<Dictionary<string, object>> MeetingDevices { get; set; } 
    }
}
