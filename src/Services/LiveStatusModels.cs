/*
 * Running-status and station-status shapes. lvresult is one parsed row of the running table;
 * LiveStatus (RestServices) carries the label/value pairs sent back for it. LiveCurrentStatus,
 * LiveRoute and CurrentDay are what RailApi writes for the current-route mode, and the
 * LiveStatusRunning* types are the app's reading of that same JSON, derived from them so that both
 * sides keep one member list. LiveStatusPost is the request the app sends for it.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class lvresult
    {
        public string Station { get; set; }
        public string SchArr { get; set; }
        public string SchDept { get; set; }
        public string ActArr { get; set; }
        public string ArrStatus { get; set; }
        public string ActDept { get; set; }
        public string DeptStatus { get; set; }
        public string CurrentLocation { get; set; }
        public string Platform { get; set; }
    }

    public class StationStatus
    {
        public string TrainNumber { get; set; }
        public string TrainName { get; set; }
        public string SrcDstn { get; set; }
        public string SchArr { get; set; }
        public string ExpArr { get; set; }
        public string ArrDelay { get; set; }
        public string SchDep { get; set; }
        public string ExpDep { get; set; }
        public string DepDelay { get; set; }
    }

    public class LiveStatus_Route
    {
        public string RunsOn { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class LiveCurrentStatus
    {
        public string trainnumber { get; set; }
        public string trainname { get; set; }
        public string traintype { get; set; }
        public string runsday { get; set; }
        public string runson { get; set; }
        public string message { get; set; }
        public List<CurrentDay> rundays { get; set; }
        public object classes { get; set; }
        public List<LiveRoute> route { get; set; }
    }

    public class LiveRoute
    {
        public string stationname { get; set; }
        public string stationcode { get; set; }
        public int day { get; set; }
        public string scharrdate { get; set; }
        public string schdepdate { get; set; }
        public string actarrdate { get; set; }
        public string scharr { get; set; }
        public string actdepdate { get; set; }
        public string actarr { get; set; }
        public bool current { get; set; }
        public bool arrived { get; set; }
        public bool departed { get; set; }
        public int distance { get; set; }
        public string platform { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    public class CurrentDay
    {
        public string code { get; set; }
    }

    public class LiveStatusPost
    {
        public string train_no { get; set; }
        public string full_date { get; set; }
        /// <summary>
        /// Sent on as the journey station code (srccode).
        /// </summary>
        public string mode { get; set; }
    }

    public class LiveStatusRunningRoot
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public LiveStatusRunningData Data { get; set; }
    }

    public class LiveStatusRunningData : LiveCurrentStatus
    {
        public new List<LiveStatusRunday> rundays { get; set; }
        public new List<LiveStatusRunningRoute> route { get; set; }
    }

    public class LiveStatusRunningRoute : LiveRoute
    {
        public string halt { get; set; }
    }

    public class LiveStatusRunday : CurrentDay
    {
    }
}
