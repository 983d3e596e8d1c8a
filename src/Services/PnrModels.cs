/*
 * PNR shapes. SearchResult is the journey a booking describes, filled from the booking page and
 * then enriched with route, platform and coach data; RestPnrStatus is the same record as the app
 * and the backend exchange it, with the passenger summaries and refresh time added, and it is the
 * Data of the pnrstatus reply (PnrRootObject). PnrStatusResult is what ProcessPnrStatus hands back
 * to ProcessRequest: the status code, the page text that was read and the result to store.
 */
using System;
using System.Collections.Generic;

namespace RailApp.Services
{
    public class SearchResult
    {
        public string Pnr { get; set; }
        public string Number { get; set; }
        public string TrainName { get; set; }
        public string Date { get; set; }
        public string FromStation { get; set; }
        public string ToStation { get; set; }
        public string Classs { get; set; }
        public string ClassName { get; set; }
        public string BoardingCode { get; set; }
        public string BoardingName { get; set; }
        public string BoardingDate { get; set; }
        public string BoardingTime { get; set; }
        public string DepartureHaltTime { get; set; }
        public string DeparturePlatform { get; set; }
        public string DestinationCode { get; set; }
        public string DestinationName { get; set; }
        public string ArrivalDate { get; set; }
        public string ArrivalTime { get; set; }
        public string ArrivalHaltTime { get; set; }
        public string ArrivalPlatform { get; set; }
        public string CoachPosition { get; set; }
        public string TotalFare { get; set; }
        public string TrainType { get; set; }
        public string TravelDistance { get; set; }
        public string Pantry { get; set; }
        public List<CurrentStatus> StatusList { get; set; }
        public TimeForAlarm Time { get; set; }
    }

    public class RestPnrStatus : SearchResult
    {
        public int? IsAuto { get; set; }
        public string ChartPrepair { get; set; }
        public string Status { get; set; }
        public string BookingStatus { get; set; }
        public string Detail { get; set; }
        public string LastRefreshed { get; set; }
        public string SeatDetail { get; set; }
    }

    public class PnrRootObject : pnrRootObject
    {
    }

    public class RestPnrFetch
    {
        public RestPnrStatus Data { get; set; }
        public bool showinfo { get; set; }
        public bool showcoach { get; set; }
        public bool hasStatus { get; set; }
        public DateTime date { get; set; }
        public bool isPrevious { get; set; }
        public bool firstPreviousTrip { get; set; }
        public bool firstUpcomingTrip { get; set; }
    }

    public class PnrStatusResult
    {
        public int Flag { get; set; }
        public string Message { get; set; }
        public SearchResult Result { get; set; }
    }

    public class Berth
    {
        public int BerthPosition { get; set; }
        public string BerthName { get; set; }
    }

    public class PnrCalendarData
    {
        public DateTime StartDate { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Location { get; set; }
    }
}
