/*
 * Cancelled, diverted and rescheduled train replies as RailApi writes them. The rows and date
 * choices derive from the types the app reads the same JSON into (DivertedTrainList, TrainList,
 * DropDownData). CancelledTrainData is the date and type the app asks for.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class Cancelled
    {
        public string Message { get; set; }
        public List<CancelledTrainObject> TrainList { get; set; }
        public List<DropDownValue> DropDownData { get; set; }
    }

    public class Rescheduled
    {
        public string Message { get; set; }
        public List<RescheduledObject> TrainList { get; set; }
        public List<DropDownValue> DropDownData { get; set; }
    }

    public class CancelledTrainObject : DivertedTrainList
    {
    }

    public class RescheduledObject : TrainList
    {
    }

    public class DropDownValue : DropDownData
    {
    }

    public class CancelledTrainData
    {
        public string Date { get; set; }
        public string Type { get; set; }
    }
}
