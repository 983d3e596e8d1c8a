/*
 * Reply and bundle models of the train-search, fare and seat screens. Most of them are the
 * screens' names for types that already exist, so they derive from those: SearchTrainData is a
 * Train row, FareResponse a FareStatus row, TrainSeatClassData a TrainSeatStatus, and SeatDataAR
 * and SeatCalData read the Data of a seat reply (an AvailabilityObject), which seat history keeps.
 * Where the screens bind a member with another type than the twin has, it is redeclared here.
 */
using System.Collections.Generic;
using RailApp.Helpers;

namespace RailApp.Services
{
    /// <summary>
    /// The findtrain reply (mode 160) and the "findtrainresult" bundle string.
    /// </summary>
    public class SearchTrainMain
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<SearchTrainData> Data { get; set; }
    }

    public class SearchTrainData : Train
    {
        public new List<SearchTrainClassList> ClassList { get; set; }
    }

    /// <summary>
    /// The search that produced a result list, passed as "findTrainParams".
    /// </summary>
    public class FindTrainParameter
    {
        public string TrainNo { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
    }

    /// <summary>
    /// A fare calendar row as returned by modes 901 and 902. The screens pass Id on as an int.
    /// </summary>
    public class FareResponse : FareStatus
    {
        public new int Id { get; set; }
    }

    /// <summary>
    /// The mode 902 reply; DataDisp.fare holds the fare reply (FareRootObject JSON).
    /// </summary>
    public class FindFareRoot
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public FareResponse DataDisp { get; set; }
    }

    /// <summary>
    /// The Data of a fare reply, also stored as the data of a fare history record.
    /// </summary>
    public class FareData
    {
        public string TrainNumber { get; set; }
        public string QuotaCode { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string Distance { get; set; }
        public List<FareList> List { get; set; }
    }

    public class FareList
    {
        public string LeftPart { get; set; }
        public string RightPart { get; set; }
    }

    /// <summary>
    /// The train_seat reply (mode 155).
    /// </summary>
    public class SeatClassRootObject
    {
        public bool Status { get; set; }
        public List<TrainSeatClassData> Data { get; set; }
    }

    public class TrainSeatClassData : TrainSeatStatus
    {
    }

    public class SeatDataAR : AvailabilityObject
    {
    }

    public class SeatCalData : AvailabilityObject
    {
        public new List<SeatAvailabilityListObject> availabilityListObjects { get; set; }
    }
}
