/*
 * Train, route, coach, seat and platform shapes that RailApi fills from the local train tables or
 * scraped pages, and the train-search request and reply that Process.Data passes on. Where the app
 * already reads the same JSON through a type of its own (searchTrainResponse, RouteData,
 * RouteListObjectsList), the RailApi type derives from it, so both sides share one member list.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class Train : searchTrainResponse
    {
        /// <summary>
        /// The running days of the train's origin, kept before RunsOn is shifted to the day the
        /// train reaches the searched station.
        /// </summary>
        public string RunsOnRoute { get; set; }
    }

    public class TrainDetail
    {
        public string TrainNo { get; set; }
        public string TrainName { get; set; }
    }

    public class SearchTrain
    {
        public string TrainNo { get; set; }
        public string TrainName { get; set; }
        public string TrainType { get; set; }
        public string SrcDes { get; set; }
    }

    public class SearchRouteScheduleTrainsObject
    {
        public string TrainNumber { get; set; }
        public string TrainName { get; set; }
        public string SourceStation { get; set; }
        public string DepartureTime { get; set; }
        public string DestinationStation { get; set; }
        public string ArrivalTime { get; set; }
    }

    public class RouteObject : RouteData
    {
        public new string Coaches { get; set; }
        public new List<RouteListObjects> RouteListObjectsList { get; set; }
    }

    public class RouteListObjects : RouteListObjectsList
    {
    }

    public class Coach
    {
        public string TrainNo { get; set; }
        public string TrainName { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public List<CoachPosition> CoachPosition { get; set; }
    }

    public class CoachPosition
    {
        public string Position { get; set; }
        public string CoachCode { get; set; }
        public string Class { get; set; }
    }

    public class TrainSeatStatus
    {
        public string TrainNumber { get; set; }
        public List<TrainSeatClass> TrainSeat { get; set; }
    }

    public class TrainSeatClass
    {
        public string Class { get; set; }
        public string Seat { get; set; }
        public string Fare { get; set; }
    }

    public class TrainSeatData
    {
        public string Source { get; set; }
        public string Destination { get; set; }
        public string TrainOpt { get; set; }
    }

    public class FindTrainInfo
    {
        public string trnno { get; set; }
        public string trnname { get; set; }
        public string src_stncode { get; set; }
        public string dstn_stncode { get; set; }
        public string classopt { get; set; }
        public string train_class { get; set; }
        public string day { get; set; }
        public string month { get; set; }
        public string year { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }

    public class ResultData
    {
        public object Data { get; set; }
    }

    public class ResultDataResult
    {
        public object Data { get; set; }
    }

    public class PlatForm
    {
        public string TrainNo { get; set; }
        public string TrainName { get; set; }
        public string PlatFormNo { get; set; }
    }

    public class PlatformInfo
    {
        public string train_number { get; set; }
        public string boarding_platform { get; set; }
        public string SourcePlatformInfo { get; set; }
        public string DestinationPlatformInfo { get; set; }
        public string CoachPosition { get; set; }
    }
}
