/*
 * Fare and seat-availability shapes. FareEnquiryData is the request the app builds for both
 * enquiries. FareEnquiryResultModel and AvailabilityObject are what RailApi reads off the fare and
 * availability pages; FareRootObject, SeatAvailRoot and SeatCalendarData are the app's reading of
 * those replies. Where the app reads a RailApi shape through a type of its own (FareData, FareList,
 * SeatAvailabilityListObject), one side derives from the other so both keep one member list.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class FareEnquiryData
    {
        public long FareDataId { get; set; }
        public string train_no { get; set; }
        public string day { get; set; }
        public string month { get; set; }
        public string year { get; set; }
        public string quota { get; set; }
        public string from_station { get; set; }
        public string to_station { get; set; }
        public string classes { get; set; }
        public string age { get; set; }
        public string conc { get; set; }
        public string coach { get; set; }
        public string runsday { get; set; }
    }

    public class FareEnquiryResultModel : FareData
    {
        public new List<FareEnquiryResultListModel> List { get; set; }
    }

    public class FareEnquiryResultListModel : FareList
    {
    }

    public class FareRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public FareData Data { get; set; }
        public string SyncDate { get; set; }
    }

    public class AvailabilityObject
    {
        public string TrainNumber { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string TrainQuota { get; set; }
        public string ClassOne { get; set; }
        public string ClassTwo { get; set; }
        public List<AvailabilityListObject> availabilityListObjects { get; set; }
    }

    public class AvailabilityListObject
    {
        public string TrainSerialNumber { get; set; }
        public string TrainDateOfDeparture { get; set; }
        public string TrainStatus { get; set; }
        public string SecondTrainStatus { get; set; }
    }

    public class SeatAvailabilityListObject : AvailabilityListObject
    {
    }

    public class SeatAvailRoot
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public SeatCalData Data { get; set; }
        public string SyncDate { get; set; }
    }

    public class SeatCalendarData : SeatAvailRoot
    {
    }
}
