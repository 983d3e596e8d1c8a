/*
 * Declares plain data holders that have only auto-properties and no behaviour, so each value stays
 * as it was assigned and nothing is derived, checked or kept consistent. The types fall into three
 * groups: metro lookup rows, metro route results, and railway search, status and list responses.
 * Metro route results link to stops through a List<Station> in their Route property. Response
 * envelopes share the shape Status, Message, Data and SyncDate, and Data holds the payload type.
 * No state is shared and calls need no order, but unset lists and strings stay null and numbers
 * stay zero until a caller or deserializer fills them.
 */
using Android.Content;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace RailApp.Services
{
    /// <summary>
    /// Id and _id are two separate integers, so setting one never changes the other, and any lookup
    /// has to state which of the two it keys on.
    /// </summary>
    public class MetroLines
    {
        public int Id { get; set; }
        /// <summary>
        /// Json.NET also matches keys case-insensitively, but the underscore still keeps "_id" and
        /// "Id" bound to different properties.
        /// </summary>
        public int _id { get; set; }
        public string NAME { get; set; }
        public int STOPS { get; set; }
        public double DISTANCE { get; set; }
        public int PTIME { get; set; }
        public int NPTIME { get; set; }
        public int SPOINT { get; set; }
        public int EPOINT { get; set; }
        /// <summary>
        /// FARE holds whole numbers only. Copying a decimal fare into it needs an explicit cast,
        /// which truncates toward zero: (int)12.7m gives 12.
        /// </summary>
        public int FARE { get; set; }
        public string DIVERSION_OF { get; set; }
    }
    public class MetroStations
    {
        /// <summary>
        /// Here Id and _id are long, while most other lookup rows use int. Narrowing to int needs a
        /// cast, and in an unchecked context 2147483648L becomes -2147483648.
        /// </summary>
        public long Id { get; set; }
        public long _id { get; set; }
        public string station { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Station.Latitude and Station.Longitude are decimal, so copying these doubles across
        /// needs an explicit cast, and (decimal)double.NaN throws OverflowException.
        /// </summary>
        public double latitude { get; set; }
        public double longitude { get; set; }
        /// <summary>
        /// isJunction is an int, isUnderGround is a long and Isactive is a bool. C# has no
        /// conversion from an integer to bool, so filling Station.IsJunction from isJunction needs
        /// an explicit comparison.
        /// </summary>
        public int isJunction { get; set; }
        public long xCord { get; set; }
        public long yCord { get; set; }
        public long isUnderGround { get; set; }
        public bool Isactive { get; set; }
        public string MetroType { get; set; }
        /// <summary>
        /// When never assigned, DateUpdated stays DateTime.MinValue, so a "not yet updated" check
        /// has to compare against that value rather than against null.
        /// </summary>
        public DateTime DateUpdated { get; set; }
    }
    public class PlatformInformation
    {
        public int Id { get; set; }
        public int _id { get; set; }
        /// <summary>
        /// platformId is a string while towards and towards2 are ints, so comparing it with a
        /// numeric id needs a parse first.
        /// </summary>
        public string platformId { get; set; }
        public int towards { get; set; }
        public int towards2 { get; set; }
    }
    public class MetroRouteHistory
    {
        /// <summary>
        /// Unlike most rows here, this one has Id but no _id. The stations are held as strings, so
        /// relating them to MetroStations needs a lookup through one of its string fields.
        /// </summary>
        public int Id { get; set; }
        public string source_station { get; set; }
        public string destination_station { get; set; }
    }
    public class StationConnection
    {
        public int Id { get; set; }
        public int _id { get; set; }
        /// <summary>
        /// connection is an int, while MetroStations ids are long, so an int can always be widened
        /// to compare against them but not the other way without a cast.
        /// </summary>
        public int connection { get; set; }
        public double distance { get; set; }
        public int connection_color { get; set; }
    }
    public class StationInformation
    {
        public int Id { get; set; }
        public int _id { get; set; }
        public int isParking { get; set; }
        public int isFeeder { get; set; }
        public int isPlatForms { get; set; }
        public int isGates { get; set; }
        public int isTourist { get; set; }
        /// <summary>
        /// mobile and landline are strings, which keeps leading zeros and separators that an int
        /// would lose; "0112" parsed to int becomes 112.
        /// </summary>
        public string mobile { get; set; }
        public string landline { get; set; }
        public int isDtcBus { get; set; }


    }
    public class TrainTiming
    {
        public int Id { get; set; }
        public int _id { get; set; }
        public int towards { get; set; }
        /// <summary>
        /// time is a string, so comparing or sorting by it is lexical: "9:05" orders after "10:00"
        /// because '9' is greater than '1'.
        /// </summary>
        public string time { get; set; }
        public int isStartTime { get; set; }
    }

    /// <summary>
    /// This row has no Id property, only _id, id_line and Sequence, so it differs in shape from the
    /// neighbouring rows that carry both Id and _id.
    /// </summary>
    public class Stations_Lines
    {
        public int _id { get; set; }
        public int id_line { get; set; }
        public int Sequence { get; set; }
    }
    /// <summary>
    /// Station is the element type of every Route list in the metro result classes below, so a
    /// change to its members reaches all of them at once.
    /// </summary>
    public class Station
    {
        public long StopId { get; set; }

        public long LineId { get; set; }
        public string StopName { get; set; }

        public string LineColor { get; set; }
        public string JuncColor { get; set; }
        public string ColorCode { get; set; }
        public string JuncColorCode { get; set; }
        public string EndPoint { get; set; }
        /// <summary>
        /// JuncLineId is a long that stays 0 when unset, so zero cannot be told apart from an
        /// unassigned value.
        /// </summary>
        public long JuncLineId { get; set; }
        public decimal Distance { get; set; }
        /// <summary>
        /// Time is a string here while every result class carries time as a double, so summing stop
        /// times into a result needs parsing first.
        /// </summary>
        public string Time { get; set; }
        /// <summary>
        /// IsJunction and IsChange are bools that default to false, unlike the int and long flags
        /// on MetroStations and MetroStop.
        /// </summary>
        public bool IsJunction { get; set; }

        public bool IsChange { get; set; }

        /// <summary>
        /// Latitude and Longitude are decimal, so they copy directly to and from MetroStop but need
        /// casts from the doubles on MetroStations.
        /// </summary>
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }

    public class item
    {
        public long StartId { get; set; }
        public long EndId { get; set; }
        public long LineId { get; set; }
        public bool first { get; set; }
        /// <summary>
        /// counter is an int and wraps past int.MaxValue in an unchecked context.
        /// </summary>
        public int counter { get; set; }
    }
    /// <summary>
    /// Code is an int and Distance is a decimal, the same numeric type as Station.Distance, so the
    /// two can be added without a cast.
    /// </summary>
    public class Dist
    {

        public int Code { get; set; }
        public decimal Distance { get; set; }
    }

    /// <summary>
    /// Fare, ExtraFare and TotalFare are separate ints. Nothing here computes TotalFare from the
    /// other two, so whoever fills the object must set it, for example 20 plus 5 gives 25.
    /// </summary>
    public class result
    {

        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int Fare { get; set; }
        public int ExtraFare { get; set; }
        public int TotalFare { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        /// <summary>
        /// ConcFare appears only on this result class and on none of the other network result
        /// classes.
        /// </summary>
        public int ConcFare { get; set; }
        /// <summary>
        /// Route is null until assigned, so code that walks it must check for null or assign a list
        /// first.
        /// </summary>
        public List<Station> Route { get; set; }
    }
    /// <summary>
    /// Distance and Time are float here but decimal and string on Station. Moving a float into
    /// decimal needs an explicit cast, and IsJunction is an int here against a bool there.
    /// </summary>
    public class MetroStop
    {

        public long StopId { get; set; }
        public long LineId { get; set; }
        public string StopName { get; set; }

        public string LineColor { get; set; }
        public float Distance { get; set; }
        public float Time { get; set; }
        public int IsJunction { get; set; }
        public int Sequence { get; set; }

        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }



    /// <summary>
    /// The int fares widen to decimal without a cast, but copying TokenFare or another decimal fare
    /// back into an int needs a cast that truncates: (int)45.9m gives 45.
    /// </summary>
    public class BMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int Fare { get; set; }
        public int ExtraFare { get; set; }
        public int TotalFare { get; set; }
        public decimal TokenFare { get; set; }
        public decimal VarshikFare { get; set; }
        public decimal GroupFare { get; set; }
        public decimal FareZone10 { get; set; }
        public decimal FareZone40 { get; set; }
        public decimal FareZone50 { get; set; }
        public decimal FareZone100 { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        public List<Station> Route { get; set; }
    }
    /// <summary>
    /// The camelCase names still bind to "StopId" and "LineId" keys under Json.NET's
    /// case-insensitive matching, but they are written out in camelCase.
    /// </summary>
    public class StationJunction
    {
        public long stopId { get; set; }
        public long lineId { get; set; }
    }
    public class MetroSuccess
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public long SourceId { get; set; }
        public long DestinationId { get; set; }
        /// <summary>
        /// Data is typed object. Json.NET fills such a property with a JToken for a JSON object or
        /// array, so callers convert it, for example with ToObject&lt;T&gt;(), before using its
        /// members.
        /// </summary>
        public object Data { get; set; }
    }
    /// <summary>
    /// Class for failed response
    /// </summary>
    public class MetroFailed
    {
        /// <summary>
        /// ="false"
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// "Message describing the error that occurred"
        /// </summary>
        public string Message { get; set; }
    }

    public class Category
    {

        /// <summary>
        /// id is a string here, unlike the numeric ids on the metro rows.
        /// </summary>
        public string id { get; set; }
        public string CategoryName { get; set; }
        public string CategoryImage { get; set; }
        public string Url { get; set; }
    }


    /// <summary>
    /// Fare, ExtraFare and TotalFare stay int beside three decimal fare variants, and none of them
    /// is derived from another.
    /// </summary>
    public class JMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public decimal Distance { get; set; }
        public int Fare { get; set; }
        public int ExtraFare { get; set; }
        public int TotalFare { get; set; }
        public double time { get; set; }
        public decimal IntroductoryFare { get; set; }
        public decimal StandardOffPeakFare { get; set; }
        public decimal StandardPeakFare { get; set; }
        public List<Station> Route { get; set; }



    }

    /// <summary>
    /// The same int fare trio sits beside StandardFare and FirstClassFare as decimals, and Route
    /// follows the same null-until-set rule as the other results.
    /// </summary>
    public class CMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public decimal Distance { get; set; }
        public int Fare { get; set; }
        public int ExtraFare { get; set; }
        public int TotalFare { get; set; }
        public double time { get; set; }
        public decimal StandardFare { get; set; }
        public decimal FirstClassFare { get; set; }
        
        public List<Station> Route { get; set; }
    }
    /// <summary>
    /// Fare and TotalFare are decimal while ExtraFare stays int. Adding them promotes to decimal,
    /// so 3 plus 10.5m gives 13.5m. KOMRCresult, HMRCresult and MMRCresult have the same members
    /// but no shared base type or interface, so code written for one cannot take another without
    /// its own overload or a copy.
    /// </summary>
    public class KMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int ExtraFare { get; set; }
        public decimal TotalFare { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        public decimal Fare { get; set; }
        public List<Station> Route { get; set; }
    }
    public class KOMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int ExtraFare { get; set; }
        public decimal TotalFare { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        public decimal Fare { get; set; }
        public List<Station> Route { get; set; }
    }

    public class HMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int ExtraFare { get; set; }
        public decimal TotalFare { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        public decimal Fare { get; set; }
        public List<Station> Route { get; set; }

    }

    public class MMRCresult
    {
        public int Stops { get; set; }
        public int Junctions { get; set; }
        public int ExtraFare { get; set; }
        public decimal TotalFare { get; set; }
        public decimal Distance { get; set; }
        public double time { get; set; }
        public decimal Fare { get; set; }
        public List<Station> Route { get; set; }
    }

    /// <summary>
    /// CoachList, FromTrain and ToTrain are all strings, so any structure inside CoachList has to
    /// be parsed by its reader.
    /// </summary>
    public class NativeCoachLocatorModel
    {
        public int Id { get; set; }
        public string CoachList { get; set; }
        public string FromTrain { get; set; }
        public string ToTrain { get; set; }
        public string TrainName { get; set; }
    }
    public class NativePlatformInfoTrain
    {
        public int Id { get; set; }
        public string TrainName { get; set; }
        public string TrainNumber { get; set; }
    }

    /// <summary>
    /// No property here refers to NativePlatformInfoTrain, and none there refers to this type, so
    /// pairing the two depends on the caller.
    /// </summary>
    public class NativePlatformInfoTrainDetail
    {
        public int Id { get; set; }
        public string PlatformNumber { get; set; }
        public string NtesTrainSchedule { get; set; }
    }
    /// <summary>
    /// Date is stored whole beside DateDay, DateMonth and DateYear, and nothing keeps the four in
    /// step when one of them changes.
    /// </summary>
    public class NativeFareEnquiry
    {
        public int Id { get; set; }
        public string Age { get; set; }
        public string AgeName { get; set; }
        public string Concession { get; set; }
        public string ConcessionName { get; set; }
        public string Date { get; set; }
        public string DateDay { get; set; }
        public string DateMonth { get; set; }
        public string DateYear { get; set; }
        public string DestinationStationCode { get; set; }
        public string DestinationStationName { get; set; }
        /// <summary>
        /// SearchedTrainsWithDetails is an int, not an object reference, so reaching related data
        /// needs a separate lookup.
        /// </summary>
        public int SearchedTrainsWithDetails { get; set; }
        public string TrainRunsOn { get; set; }
        public string SourceStationCode { get; set; }
        public string SourceStationName { get; set; }
        public string TrainClass { get; set; }
        public string TrainClassName { get; set; }
        public string TrainNumber { get; set; }
        public string TrainQuota { get; set; }
        public string TrainQuotaName { get; set; }
    }
    public class NativeFareEnquiryResult
    {
        public int Id { get; set; }
        public string Destination { get; set; }
        public string Distance { get; set; }
        /// <summary>
        /// FareEnquiry is an int, while Distance is a string and has to be parsed before any
        /// arithmetic.
        /// </summary>
        public int FareEnquiry { get; set; }
        public string QuotaCode { get; set; }
        public string Source { get; set; }
        public string TrainNumber { get; set; }
    }

    public class NativeFareEnquiryResultList
    {
        public int Id { get; set; }
        public int FareEnquiryResult { get; set; }
        /// <summary>
        /// ListLeftPart and ListRightPart are independent strings that are not derived from each
        /// other or from FareEnquiryResult.
        /// </summary>
        public string ListLeftPart { get; set; }
        public string ListRightPart { get; set; }
    }
    public class NativeNtesSearchTrainsHistory
    {
        public int Id { get; set; }
        public string ArrTime { get; set; }
        public string DeptTime { get; set; }
        public string DestinationStation { get; set; }
        public string Name { get; set; }
        public int Pantry { get; set; }
        public string RunsOn { get; set; }
        public string SourceStation { get; set; }
        public string Train { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// SourceToDestination is stored separately from SourceStation and DestinationStation and
        /// is not computed from them.
        /// </summary>
        public string SourceToDestination { get; set; }
    }

    public class NativeNtesSearchedStations
    {
        public int Id { get; set; }
        public string StationCode { get; set; }
        public string StationName { get; set; }
        /// <summary>
        /// StationNameAndCode is a third stored string, so it has to be reassigned whenever
        /// StationName or StationCode changes.
        /// </summary>
        public string StationNameAndCode { get; set; }
    }

    public class NativeSearchTrains
    {
        public int Id { get; set; }
        /// <summary>
        /// SingleTrainSearch and Ancestor are ints, while every travel field below is a string,
        /// including the date parts.
        /// </summary>
        public int SingleTrainSearch { get; set; }
        public int Ancestor { get; set; }
        public string ChoosedTravelClass { get; set; }
        public string TravelDate { get; set; }
        public string TravelDateDay { get; set; }
        public string DestinationStation { get; set; }
        public string DestinationStationCode { get; set; }
        public string TravelDateMonth { get; set; }
        public string SourceStation { get; set; }
        public string SourceStationCode { get; set; }
        public string TravelClass { get; set; }
        public string TravelQuota { get; set; }
        public string TrainType { get; set; }
        public string TrainTypeAlias { get; set; }
        public string TravelClassName { get; set; }
        public string TravelQuotaName { get; set; }
        public string TravelDateYear { get; set; }
    }
    public class NativeSearchedTrainsWithDetails
    {
        public int Id { get; set; }
        public string Distance { get; set; }
        public string FareWithClasses { get; set; }
        public int Pantry { get; set; }
        public string Speed { get; set; }
        public string TrainType { get; set; }
        /// <summary>
        /// AmIfromNtes and IsPassengerTrain are int flags, while the railway response types use
        /// bools or strings for similar members, so copying across needs a conversion.
        /// </summary>
        public int AmIfromNtes { get; set; }
        public string TrainArrivalTime { get; set; }
        public string TrainCheckAvailability { get; set; }
        public string TrainDepartureTime { get; set; }
        public string TrainDestinationStationCode { get; set; }
        public string ErailFare { get; set; }
        public int SearchTrains { get; set; }
        public string TrainSource { get; set; }
        public int IsPassengerTrain { get; set; }
        public string TrainRunsOn { get; set; }
        public string TrainSourceStationCode { get; set; }
        public string TrainDestination { get; set; }
        public string TrainAvailabilityClasses { get; set; }
        public string TrainName { get; set; }
        public string TrainNumber { get; set; }
        public string TrainTravelTime { get; set; }
    }
    public class NativeSeatAvailability
    {

        public int Id { get; set; }
        public string ChoosedTravelClass { get; set; }
        public string TravelDate { get; set; }
        public string TravelDateDay { get; set; }
        public string DestinationStation { get; set; }
        public string DestinationStationCode { get; set; }
        /// <summary>
        /// SearchedTrainsWithDetails is again an int, and the date is split into day, month and
        /// year strings that nothing keeps consistent with TravelDate.
        /// </summary>
        public int SearchedTrainsWithDetails { get; set; }
        public string TravelDateMonth { get; set; }
        public string TrainRunsOn { get; set; }
        public string SourceStation { get; set; }
        public string SourceStationCode { get; set; }
        public string TravelClass { get; set; }
        public string TravelQuota { get; set; }
        public string TrainName { get; set; }
        public string TrainNumber { get; set; }
        public string TravelClassName { get; set; }
        public string TravelQuotaName { get; set; }
        public string TravelDateYear { get; set; }
    }
    /// <summary>
    /// This type has a string property named SeatAvailabilityListTop, and the Top type has one
    /// named SeatAvailabilityListBottom. Both are plain strings, not references.
    /// </summary>
    public class NativeSeatAvailabilityListBottom
    {
        public int Id { get; set; }
        public string SeatAvailabilityListTop { get; set; }
        public string TrainStatusSecond { get; set; }
        public string TrainDateOfDeparture { get; set; }
        public string TrainSerialNumber { get; set; }
        public string TrainStatusFirst { get; set; }
    }
    public class NativeSeatAvailabilityListTop
    {

        public int Id { get; set; }
        public string SeatAvailabilityListBottom { get; set; }
        public string TrainStatusSecond { get; set; }
        public string TrainDateOfDeparture { get; set; }
        public string TrainSerialNumber { get; set; }
        public string TrainStatusFirst { get; set; }
    }
    public class Nativepnrstatus
    {
        public long _id { get; set; }
        /// <summary>
        /// pnr and train_no are long, so leading zeros are lost: a train number "01234" stored here
        /// reads back as 1234.
        /// </summary>
        public long pnr { get; set; }
        public long train_no { get; set; }
        public string name { get; set; }
        public string dest { get; set; }
        public string doj { get; set; }
        public string chart_status { get; set; }
        public string seat_status { get; set; }
        public string classs { get; set; }
        public string from_station { get; set; }
        public string to_station { get; set; }
        public string boarding_time { get; set; }
        public string arrival_time { get; set; }
        public string source_station_code { get; set; }
        public string destination_station_code { get; set; }
        public string pnr_auto_tracking { get; set; }
        public string BookingStatus { get; set; }
        public string DeparturePlatform { get; set; }
        public string ArrivalPlatform { get; set; }
        public string ArrivalDate { get; set; }
        public string TravelDistance { get; set; }
        public long Pantry { get; set; }
        public long IsAuto { get; set; }
        public string TrainType { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// LastSyncTime and CalendarEventId are longs that stay 0 until set.
        /// </summary>
        public long LastSyncTime { get; set; }
        public long CalendarEventId { get; set; }
        public string CoachPosition { get; set; }
        /// <summary>
        /// StatusList is null until assigned, like the other list properties in this file.
        /// </summary>
        public List<CurrentStatus> StatusList { get; set; }

    }
    /// <summary>
    /// This type has the same three members as SearchTrainClassList at the end of the file, but the
    /// two are distinct types with no conversion between them.
    /// </summary>
    public class ClassnFare
    {

        public string TrainAvailableClasses { get; set; }
        public string Fare { get; set; }
        /// <summary>
        /// SeatAvail is object, so under Json.NET it holds a JToken or a boxed primitive, depending
        /// on the JSON value it received.
        /// </summary>
        public Object SeatAvail { get; set; }
    }
    public class searchTrainResponse
    {

        public string TrainNumber { get; set; }
        public string TrainName { get; set; }
        public string From { get; set; }
        public string DepartureTime { get; set; }
        public string To { get; set; }
        public string ArrivalTime { get; set; }
        public string TravelTime { get; set; }
        public string RunsOn { get; set; }
        public string SourceStationCode { get; set; }
        public string DestinationStationCode { get; set; }
        public string TrainAvailableClasses { get; set; }
        public string TrainCode { get; set; }
        public string TrainType { get; set; }
        public string SpecialInfo { get; set; }
        public string Runsday { get; set; }
        public string Distance { get; set; }
        public string Speed { get; set; }
        /// <summary>
        /// Pantry is a string here but an int on the Native types, so moving it between the two
        /// needs parsing.
        /// </summary>
        public string Pantry { get; set; }
        public string BoardCatering { get; set; }
        public string ECatering { get; set; }
        public string Day { get; set; }
        public string Day1 { get; set; }
        /// <summary>
        /// Boolean and bool are the same type, so IsOnlyPassenger defaults to false like any bool.
        /// </summary>
        public Boolean IsOnlyPassenger { get; set; }
        public string FareFinder { get; set; }
        public string Trainclassesnum { get; set; }
        public string RinfoSourceStationCode { get; set; }
        public List<ClassnFare> ClassList { get; set; }
    }

    public class LiveStatusResponse
    {
        public int Id { get; set; }
        public string TrainNo { get; set; }
        public string TrainCode { get; set; }
        public string TrainName { get; set; }
        public string Coaches { get; set; }
        public string SourceStationCode { get; set; }
        public string Starts { get; set; }
        public string DestinationStationCode { get; set; }
        public string Ends { get; set; }
        public string DepartureTime { get; set; }
        public string ArrivalTime { get; set; }
        /// <summary>
        /// TrainTime is object and follows the same JToken rule as the other object-typed members.
        /// </summary>
        public Object TrainTime { get; set; }
        public string TotalTime { get; set; }
        public string RunsOn { get; set; }
        public string Runsday { get; set; }
        public string SpecialInfo { get; set; }
        public string TrainType { get; set; }
        public string Pantry { get; set; }
        public string BoardCatering { get; set; }
        public string ECatering { get; set; }
        public string Distance { get; set; }
        public string Speed { get; set; }
        public string TrainSRC { get; set; }
        public string RinfoSourceStationCode { get; set; }
        public string DArriveDeparts { get; set; }
        public string Trainclassesnum { get; set; }
        public Boolean IsOnlyPassenger { get; set; }

    }
    public class LiveStatus
    {
        public string Leftpart { get; set; }
        public string Rightpart { get; set; }
        /// <summary>
        /// colorpart is an int, and neither this type nor its users' shape limits its range.
        /// </summary>
        public int colorpart { get; set; }

    }

    /// <summary>
    /// liveStatusInternetCustonCell and liveStatusGpsCustonCell declare identical members but are
    /// separate types, so a list of one cannot hold the other.
    /// </summary>
    public class liveStatusInternetCustonCell
    {
        public string title { get; set; }
        public string arr { get; set; }
        public string dep { get; set; }
        public string halt { get; set; }
        public string trno { get; set; }
        public string trsrc { get; set; }
    }

    public class liveStatusGpsCustonCell
    {
        public string title { get; set; }
        public string arr { get; set; }
        public string dep { get; set; }
        public string halt { get; set; }
        public string trno { get; set; }
        public string trsrc { get; set; }
    }


    public class CurrentStatus
    {
        public string BookingStatus { get; set; }
        public string Status { get; set; }
        public string Detail { get; set; }

    }
    public class TimeForAlarm
    {
        public string SourceTime { get; set; }
        public string DestinationTime { get; set; }
    }
    /// <summary>
    /// The envelope holds Status, Message, Data and SyncDate. SyncDate is a string, so it is not
    /// parsed as a date when bound.
    /// </summary>
    public class pnrRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public RestPnrStatus Data { get; set; }
        public string SyncDate { get; set; }
    }
    /// <summary>
    /// This type has the same members as RouteListObjectsList. Under Json.NET, Lattitude binds only
    /// to a key with that exact spelling, ignoring case.
    /// </summary>
    public class livestatusRouteList
    {
        public string StationName { get; set; }
        public string StationCode { get; set; }
        public string SerialNumber { get; set; }
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public string HaltTime { get; set; }
        public string Distance { get; set; }
        public string PlatForm { get; set; }
        public string AvgDelay { get; set; }
        public string Days { get; set; }
        public string Longitude { get; set; }
        public string Lattitude { get; set; }
    }
    public class shareDialog
    {
        /// <summary>
        /// image is an int, not a path or a string.
        /// </summary>
        public int image { get; set; }
        public string msg { get; set; }
    }

    public class RouteListObjectsList
    {
        public string StationName { get; set; }
        public string StationCode { get; set; }
        public string SerialNumber { get; set; }
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public string HaltTime { get; set; }
        public string Distance { get; set; }
        public string PlatForm { get; set; }
        public string AvgDelay { get; set; }
        public string Days { get; set; }
        public string Longitude { get; set; }
        public string Lattitude { get; set; }
    }

    /// <summary>
    /// Several members are typed object (PrimaryKey, Coaches, CoachesNew and ArrDepart) and need
    /// converting before use. The route list is null until set.
    /// </summary>
    public class RouteData
    {
        public List<RouteListObjectsList> RouteListObjectsList { get; set; }
        public string TrainName { get; set; }
        public string TrainNumber { get; set; }
        public string TrainType { get; set; }
        public string TrainGroup { get; set; }
        public string SpecialInfo { get; set; }
        public string RunsOn { get; set; }
        public Object PrimaryKey { get; set; }
        public string SourceStation { get; set; }
        public string SourceStationCode { get; set; }
        public string DestinationStation { get; set; }
        public string DestinationStationCode { get; set; }
        public string DepartureTime { get; set; }
        public string ArrivalTime { get; set; }
        public string TotalTime { get; set; }
        public string Distance { get; set; }
        public string Speed { get; set; }
        public string Pantry { get; set; }
        public string BoardCatering { get; set; }
        public string ECatering { get; set; }
        public Object Coaches { get; set; }
        public Object CoachesNew { get; set; }
        public string Runsday { get; set; }
        public string TrainCode { get; set; }
        public string TrainSrc { get; set; }
        public Object ArrDepart { get; set; }
        public string DArriveDeparts { get; set; }
        public string RinfoSourceStationCode { get; set; }
    }

    /// <summary>
    /// This envelope follows the shared shape, and Data is null when the response carries none.
    /// </summary>
    public class RouteObjects
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public RouteData Data { get; set; }
        public string SyncDate { get; set; }
    }
    public class RailwaysItem
    {
        public string ItemTitle { get; set; }
        public string ItemSubTitle { get; set; }
        public string ItemDescription { get; set; }
        public int ItemImage { get; set; }
        public int ItemGridImage { get; set; }
        /// <summary>
        /// Disp defaults to false for any item built without setting it.
        /// </summary>
        public bool Disp { get; set; }
    }

    #region "CancelledTrains"
    public class TrainList
    {
        public string TrainNumber { get; set; }
        public string TrainName { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string Type { get; set; }
        public string StartDate { get; set; }
        public string ResDate { get; set; }
        public string Delay { get; set; }
    }

    /// <summary>
    /// selected is a plain bool on each entry, and nothing here limits how many entries in a list
    /// are marked true.
    /// </summary>
    public class DropDownData
    {
        public string halfdate { get; set; }
        public string fulldate { get; set; }
        public bool selected { get; set; }
    }

    /// <summary>
    /// TrainList and DropDownData are separate lists that are null until assigned, and their
    /// lengths are not tied to each other.
    /// </summary>
    public class ResData
    {
        public string Message { get; set; }
        public List<TrainList> TrainList { get; set; }
        public List<DropDownData> DropDownData { get; set; }
    }

    public class ResObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public ResData Data { get; set; }
        public string SyncDate { get; set; }
    }
    #endregion End "CancelledTrains"

    #region "DivertedTrains"
    /// <summary>
    /// CancledFrom, CancledTo and Time are free strings, and no parsing or ordering is applied to
    /// them.
    /// </summary>
    public class DivertedTrainList
    {
        public string TrainNumber { get; set; }
        public string TrainName { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string TrainType { get; set; }
        public string CancledFrom { get; set; }
        public string CancledTo { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// DivertedDropDownData matches DropDownData member for member but is a distinct type, so the
    /// two lists cannot be mixed.
    /// </summary>
    public class DivertedDropDownData
    {
        public string halfdate { get; set; }
        public string fulldate { get; set; }
        public bool selected { get; set; }
    }

    public class DivertedData
    {
        public string Message { get; set; }
        public List<DivertedTrainList> TrainList { get; set; }
        public List<DivertedDropDownData> DropDownData { get; set; }
    }

    /// <summary>
    /// This envelope has the same shape as ResObject and wraps DivertedData in place of ResData.
    /// </summary>
    public class DivertedRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public DivertedData Data { get; set; }
        public string SyncDate { get; set; }
    }
    #endregion End "DivertedTrains"
    public class SearchTrainClassList
    {
        public string TrainAvailableClasses { get; set; }
        public string Fare { get; set; }
        /// <summary>
        /// SeatAvail is object here too and takes a JToken or a primitive when filled by Json.NET.
        /// </summary>
        public Object SeatAvail { get; set; }
    }
}
