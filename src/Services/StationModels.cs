/*
 * Reply models of the live station, platform locator and coach locator screens. LiveStation is
 * the screens' name for a StationStatus row, and the platform and coach replies carry the PlatForm
 * and Coach objects that RailApi builds.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    /// <summary>
    /// The stationstatus reply (mode 73). Result is the count text, such as "Total 5 trains found".
    /// </summary>
    public class LiveStationRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Result { get; set; }
        public List<LiveStation> Data { get; set; }
    }

    public class LiveStation : StationStatus
    {
    }

    /// <summary>
    /// The platform_locator reply; a Message other than "Success" means no platform was found.
    /// </summary>
    public class PlatformRootObject
    {
        public string Message { get; set; }
        public PlatForm Data { get; set; }
    }
}

namespace RailApp.Services.Models
{
    /// <summary>
    /// The coachlocator reply, also passed on as "coach_result".
    /// </summary>
    public class CoachLocatorRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public Coach Data { get; set; }
    }
}
