/*
 * The reply envelopes every RailApi handler and several Process branches serialize: Status,
 * Message and SyncDate ("dd-MM-yyyy HH:mm:ss", UTC plus 330 minutes), with the payload in Data
 * (left out when there is none).
 * GenericResult is the station-status form, which adds a Result line and types Data as the list of
 * station rows.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RailApp.Services
{
    public class GenericSuccess
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public object Data { get; set; }
        public string Result { get; set; }
        public string SyncDate { get; set; }
    }

    public class GenericFailure
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string SyncDate { get; set; }
    }

    public class GenericResult
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Result { get; set; }
        public List<StationStatus> Data { get; set; }
        public string SyncDate { get; set; }
    }
}
