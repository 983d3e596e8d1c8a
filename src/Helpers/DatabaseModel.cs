/*
 * Defines the record types that SQLite-net turns into local tables: one table per class and one
 * column per public property, named exactly as the property is. The classes carry no behaviour of
 * their own. Two key schemes are used. [PrimaryKey] alone leaves the caller to supply a unique Id,
 * while [PrimaryKey, AutoIncrement] lets SQLite assign it on insert. Most values, including times,
 * dates, distances, fares and lists, are held as strings, so any parsing, numeric ordering or
 * splitting into parts is left to whoever reads them. SeatStatus and FareStatus keep one text
 * column per travel class, and their SeatAvailCalId refers to another record only by value, since
 * no foreign key is declared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp;
using SQLite;
namespace RailApp.Helpers
{
	/// <summary>
	/// Railway information
	/// </summary>
	public class RailwayInfo
	{
		/// <summary>
		/// Id is the key but is not auto-assigned, so the caller must set it before inserting. The
		/// default 0 is a real value: if two objects both leave Id at 0, the second Insert fails on
		/// the unique key, while InsertOrReplace would overwrite the first row instead.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }
		/// <summary>
		/// Activated and Deleted are integer columns rather than bool, so any filtering on them
		/// compares numbers; the model fixes no range for them.
		/// </summary>
		public long Activated { get; set; }
		/// <summary>
		/// Deleted only marks a row; a row flagged here is still stored in the table until
		/// something actually removes it.
		/// </summary>
		public long Deleted { get; set; }
		/// <summary>
		/// InfoId is a text identifier separate from the numeric Id key and has no uniqueness rule,
		/// so two rows may share it.
		/// </summary>
		public string InfoId { get; set; }
		/// <summary>
		/// Mode is plain text; no attribute links it to RailwayMode, so any relation between the
		/// two tables exists only through matching values in queries.
		/// </summary>
		public string Mode { get; set; }
		/// <summary>
		/// Code and Name are free text with no length or uniqueness limit.
		/// </summary>
		public string Code { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Sequence is text, so ordering by it in SQL compares characters: '10' sorts before '9'. A
		/// numeric order needs a cast in the query or parsing by the reader.
		/// </summary>
		public string Sequence { get; set; }
		/// <summary>
		/// Type is numeric, unlike the text Mode column beside it, and the model gives its values
		/// no names.
		/// </summary>
		public long Type { get; set; }
	}

	/// <summary>
	/// Railway mode
	/// </summary>
	public class RailwayMode
	{
		/// <summary>
		/// Same key rule as RailwayInfo: Id is caller-supplied and must be unique, with 0 counting
		/// as a used value.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }
		/// <summary>
		/// Activated and Deleted mirror the integer flag columns of RailwayInfo.
		/// </summary>
		public long Activated { get; set; }
		public long Deleted { get; set; }
		/// <summary>
		/// ModeId is text and separate from the Id key, with no uniqueness rule.
		/// </summary>
		public string ModeId { get; set; }
		/// <summary>
		/// Name is free text with no uniqueness rule.
		/// </summary>
		public string Name { get; set; }
	}

	/// <summary>
	/// Railway stations
	/// </summary>
	public class RailwayStations
	{
		/// <summary>
		/// Primary Id for the database.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }
		/// <summary>
		/// Received Id.
		/// </summary>
		public long _id { get; set; }
		/// <summary>
		/// Railway station name.
		/// </summary>
		public string StationName { get; set; }
		/// <summary>
		/// Railway station code.
		/// </summary>
		public string StationCode { get; set; }
		/// <summary>
		/// Railway station name and code.
		/// </summary>
		public string StationNameAndCode { get; set; }
		/// <summary>
		/// Railway station latitude.
		/// </summary>
		public string Latitude { get; set; }
		/// <summary>
		/// Railway station longitude.
		/// </summary>
		public string Longitude { get; set; }
		/// <summary>
		/// State.
		/// </summary>
		public string State { get; set; }
		/// <summary>
		/// Zone.
		/// </summary>
		public string Zone { get; set; }
		/// <summary>
		/// Station not offered as a journey's start. Not a column of the table the first sync
		/// creates.
		/// </summary>
		[Ignore]
		public bool DisabledFrom { get; set; }
		/// <summary>
		/// Station not offered as a journey's end. Not a column either.
		/// </summary>
		[Ignore]
		public bool DisabledTo { get; set; }
	}

	/// <summary>
	/// Train Group
	/// </summary>
	public class Rail_TrainGroup
	{
		/// <summary>
		/// Primary Id for the database.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }
		/// <summary>
		/// Station code.
		/// </summary>
		public string StnCode { get; set; }
		/// <summary>
		/// Station group.
		/// </summary>
		public string StationGroup { get; set; }
	}

	/// <summary>
	/// Train list
	/// </summary>
	public class Rail_TrainList
	{
		/// <summary>
		/// Primary Id for the database.
		/// </summary>
		[PrimaryKey]		
		public long Id { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNo { get; set; }
		/// <summary>
		/// Train code.
		/// </summary>
		public string TrainCode { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Train coach.
		/// </summary>
		public string Coaches { get; set; }
		/// <summary>
		/// Train source station code.
		/// </summary>
		public string SourceStationCode { get; set; }
		/// <summary>
		/// Train source station.
		/// </summary>
		public string Starts { get; set; }
		/// <summary>
		/// Train destination station code.
		/// </summary>
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// Train destination station.
		/// </summary>
		public string Ends { get; set; }
		/// <summary>
		/// Train departure time.
		/// </summary>
		public string DepartureTime { get; set; }
		/// <summary>
		/// Train arrival time.
		/// </summary>
		public string ArrivalTime { get; set; }
		/// <summary>
		/// Train run time.
		/// </summary>
		public string TrainTime { get; set; }
		/// <summary>
		/// Train total time.
		/// </summary>
		public string TotalTime { get; set; }
		/// <summary>
		/// Days the train runs on.
		/// </summary>
		public string RunsOn { get; set; }
		/// <summary>
		/// Train running days.
		/// </summary>
		public string Runsday { get; set; }
		/// <summary>
		/// Train special information.
		/// </summary>
		public string SpecialInfo { get; set; }
		/// <summary>
		/// TrainType is free text, like most descriptive columns here; the model sets no list of
		/// allowed values.
		/// </summary>
		public string TrainType { get; set; }
		/// <summary>
		/// Pantry car.
		/// </summary>
		public string Pantry { get; set; }
		/// <summary>
		/// On-board catering.
		/// </summary>
		public string BoardCatering { get; set; }
		/// <summary>
		/// E-catering.
		/// </summary>
		public string ECatering { get; set; }
		/// <summary>
		/// Train Distance.
		/// </summary>
		public string Distance { get; set; }
		/// <summary>
		/// Train speed.
		/// </summary>
		public string Speed { get; set; }
		/// <summary>
		/// TrainSRC is stored beside SourceStationCode and RinfoSourceStationCode. Nothing in the
		/// model keeps these three columns in agreement, so each is written and read exactly as
		/// given.
		/// </summary>
		public string TrainSRC { get; set; }
		/// <summary>
		/// Source station code from the route information.
		/// </summary>
		public string RinfoSourceStationCode { get; set; }
		/// <summary>
		/// DArriveDeparts is one text column with no format set by the model, so any parts inside
		/// it are packed and split by whoever writes and reads it.
		/// </summary>
		public string DArriveDeparts { get; set; }
		/// <summary>
		/// Train classes.
		/// </summary>
		public string Trainclassesnum { get; set; }
		/// <summary>
		/// Whether it is a passenger train only.
		/// </summary>
		public bool IsOnlyPassenger { get; set; }
	}
	
	/// <summary>
	/// Metro list
	/// </summary>
	public class Rail_MetroList
	{
		/// <summary>
		/// Id is the caller-supplied key, as in RailwayStations, while _id is an ordinary column
		/// with no uniqueness rule. The flag columns mix types: IsJunction and IsUnderGround are
		/// long, while Isactive is a bool, which SQLite-net stores as 0 or 1.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }

		/// <summary>
		/// The underscore is part of the column name that SQLite-net creates from this property.
		/// </summary>
		public long _id { get; set; }
		/// <summary>
		/// Station.
		/// </summary>
		public string Station { get; set; }
		/// <summary>
		/// Code.
		/// </summary>
		public string Code { get; set; }
		/// <summary>
		/// Latitude.
		/// </summary>
		public string Latitude { get; set; }
		/// <summary>
		/// Longitude.
		/// </summary>
		public string Longitude { get; set; }
		/// <summary>
		/// Type of the metro.
		/// </summary>
		public string MetroType { get; set; }
		/// <summary>
		/// Whether it is a junction.
		/// </summary>
		public long IsJunction { get; set; }
		/// <summary>
		/// X coordinates.
		/// </summary>
		public long xCord { get; set; }
		/// <summary>
		/// Y coordinates.
		/// </summary>
		public long yCord { get; set; }
		/// <summary>
		/// Whether is an underground station.
		/// </summary>
		public long IsUnderGround { get; set; }
		/// <summary>
		/// Whether is an active station.
		/// </summary>
		public bool Isactive { get; set; }
	}

	/// <summary>
	/// Train station alarm.
	/// </summary>
	public class alarm
	{
		/// <summary>
		/// SQLite assigns id on insert and SQLite-net writes it back to the object, so an alarm has
		/// id 0 until it is inserted; later updates or deletes of that row need the assigned value.
		/// AutoIncrement also keeps SQLite from reusing ids of deleted rows. The times and the date
		/// below are text, so comparing them in SQL goes character by character: '9:30' sorts after
		/// '10:15'.
		/// </summary>
		[PrimaryKey,AutoIncrement]
		public long id { get; set; }
		/// <summary>
		/// Departure time.
		/// </summary>
		public string sourcetime { get; set; }
		/// <summary>
		/// destination time.
		/// </summary>
		public string destinationtime { get; set; }
		/// <summary>
		/// PNR number.
		/// </summary>
		public string alarmpnr { get; set; }
		/// <summary>
		///Departure Station.
		/// </summary>
		public string from_station { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string to_station { get; set; }
		/// <summary>
		/// Train date.
		/// </summary>
		public string train_date { get; set; }
		/// <summary>
		/// Code of the train departure station.
		/// </summary>
		public string from_station_code { get; set; }
		/// <summary>
		/// Code of the destination station.
		/// </summary>
		public string to_station_code { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string train_name { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string train_number { get; set; }
		/// <summary>
		/// Alarm time.
		/// </summary>
		public string alarm_time { get; set; }

	}

	/// <summary>
	/// Train ticket information.
	/// </summary>
	public class pnrstatus
	{
		/// <summary>
		/// The key is _id, assigned by SQLite on insert. Pnr is an ordinary numeric column with no
		/// uniqueness rule, so the same ticket number can appear in several rows, each with its own
		/// _id. StatusList and the other detail fields are single text columns, so any
		/// per-passenger list must be flattened to text before saving.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long _id { get; set; }
		/// <summary>
		/// PNR number.
		/// </summary>
		public long Pnr { get; set; }
		/// <summary>
		/// The number of passengers.
		/// </summary>
		public long Number { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// dest is its own column, separate from DestinationName and ToStation, and the model never
		/// derives one from another.
		/// </summary>
		public string dest { get; set; }
		/// <summary>
		/// Time of travel. 
		/// </summary>
		public string Date { get; set; }
		/// <summary>
		///Chart preparation state.
		/// </summary>
		public string ChartPrepair { get; set; }
		/// <summary>
		/// State
		/// </summary>
		public string Status { get; set; }
		/// <summary>
		/// Class.
		/// </summary>
		public string Classs { get; set; }
		/// <summary>
		/// Boarding station name.
		/// </summary>
		public string BoardingName { get; set; }
		/// <summary>
		/// Destination station name.
		/// </summary>
		public string DestinationName { get; set; }
		/// <summary>
		/// Boarding time.
		/// </summary>
		public string BoardingTime { get; set; }
		/// <summary>
		/// Arrival time.
		/// </summary>
		public string ArrivalTime { get; set; }
		/// <summary>
		/// Station from.
		/// </summary>
		public string FromStation { get; set; }
		/// <summary>
		/// Station to.
		/// </summary>
		public string ToStation { get; set; }
		/// <summary>
		/// Auto tracking.
		/// </summary>
		public string AutoTracking { get; set; }
		/// <summary>
		/// Reservation status.
		/// </summary>
		public string BookingStatus { get; set; }
		/// <summary>
		/// Starting platform.
		/// </summary>
		public string DeparturePlatform { get; set; }
		/// <summary>
		/// Arrival platform.
		/// </summary>
		public string ArrivalPlatform { get; set; }
		/// <summary>
		/// Full charge.
		/// </summary>
		public string TotalFare { get; set; }
		/// <summary>
		/// Detailed information.
		/// </summary>
		public string Detail { get; set; }
		/// <summary>
		/// Departure stop time.
		/// </summary>
		public string DepartureHaltTime { get; set; }
		/// <summary>
		/// Arrival stop time.
		/// </summary>
		public string ArrivalHaltTime { get; set; }
		/// <summary>
		/// Arrival date.
		/// </summary>
		public string ArrivalDate { get; set; }
		/// <summary>
		/// Travel distance.
		/// </summary>
		public string TravelDistance { get; set; }
		/// <summary>
		/// Pantry availability.
		/// </summary>
		public long Pantry { get; set; }
		/// <summary>
		/// Whether tracking is automatic.
		/// </summary>
		public long IsAuto { get; set; }
		/// <summary>
		/// Calendar event id.
		/// </summary>
		public long CalendarEventId { get; set; }
		/// <summary>
		/// Last refreshed.
		/// </summary>
		public string LastRefreshed { get; set; }
		/// <summary>
		/// Coach position.
		/// </summary>
		public string CoachPosition { get; set; }
		/// <summary>
		/// Train type.
		/// </summary>
		public string TrainType { get; set; }
		/// <summary>
		/// Category Name.
		/// </summary>
		public string ClassName { get; set; }
		/// <summary>
		/// Seat type .
		/// </summary>
		public string SeatDetail { get; set; }
		/// <summary>
		/// Passenger status list.
		/// </summary>
		public string StatusList { get; set; }

	}

	/// <summary>
	/// History of inquiries about trains
	/// </summary>
	public class SearchTrainHistory
	{
		/// <summary>
		/// Id is assigned by SQLite on insert. No column is unique, so nothing here stops two rows
		/// from recording the same search.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Each station is stored twice, as a name and as a code, in separate columns; no
		/// constraint ties either one to a RailwayStations row.
		/// </summary>
		public string SourceStation { get; set; }
		/// <summary>
		/// SourceStationCode is free text; no length or case rule is applied to it.
		/// </summary>
		public string SourceStationCode { get; set; }
		public string DestinationStation { get; set; }
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// Class is free text, kept as given.
		/// </summary>
		public string Class { get; set; }
		/// <summary>
		/// Date is text, so ordering by it in SQL follows characters, not the calendar: with
		/// day-first text, '02-03' sorts before '15-01' even though January comes first.
		/// </summary>
		public string Date { get; set; }
		/// <summary>
		/// Result is a single text column, so a whole result set must be turned into one string to
		/// be saved here and parsed back when read.
		/// </summary>
		public string Result { get; set; }
	}
	/// <summary>
	/// Train ticket price query history.
	/// </summary>
	public class FareEnquiryHistroy
	{
		/// <summary>
		/// Id is assigned by SQLite on insert, and any value set on it beforehand is not used. The
		/// other columns are lower-case text; totalfare is text too, so summing or comparing fares
		/// needs conversion by the reader.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Train searched.
		/// </summary>
		public string train { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string from_code { get; set; }
		/// <summary>
		/// Destination code.
		/// </summary>
		public string to_code { get; set; }
		/// <summary>
		/// Other information.
		/// </summary>
		public string data { get; set; }
		/// <summary>
		/// Quota.
		/// </summary>
		public string quota { get; set; }
		/// <summary>
		/// Option.
		/// </summary>
		public string classopt { get; set; }
		/// <summary>
		///Totalfare.
		/// </summary>
		public string totalfare { get; set; }
		/// <summary>
		/// Runsday.
		/// </summary>
		public string runsday { get; set; }
		/// <summary>
		/// Coach.
		/// </summary>
		public string coach { get; set; }
		/// <summary>
		/// Search date.
		/// </summary>
		public string date { get; set; }
	}
	/// <summary>
	/// Seat availability.
	/// </summary>
	public class SeatAvailability
	{
		/// <summary>
		/// Id is auto-assigned as in the other history tables. The columns that describe a query
		/// (train_number, from_code, to_code, classopt, quota, date) carry no composite unique
		/// constraint, so identical queries can be stored as separate rows.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		///  Destination station code.
		/// </summary>
		public string to_code { get; set; }
		/// <summary>
		/// Train day of operation.
		/// </summary>
		public string train_runsday { get; set; }
		/// <summary>
		/// Class option.
		/// </summary>
		public string classopt { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string from_code { get; set; }
		/// <summary>
		/// Quota.
		/// </summary>
		public string quota { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string train_number { get; set; }
		/// <summary>
		/// Coach.
		/// </summary>
		public string coach { get; set; }
		/// <summary>
		/// Travel date.
		/// </summary>
		public string date { get; set; }
		/// <summary>
		/// Other information.
		/// </summary>
		public string data { get; set; }
	}
	/// <summary>
	/// Original query route information history.
	/// </summary>
	public class RouteHistory
	{
		/// <summary>
		/// Id is auto-assigned. RouteListObjectList is one text column, so a route's stop list must
		/// be turned into a single string to be stored. Pantry, ECatering and BoardCatering are
		/// text here, while pnrstatus and SearchedTrainsWithDetails hold Pantry as a long, so
		/// copying between them needs a conversion.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNumber { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Departure stations.
		/// </summary>
		public string SourceStation { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string DestinationStation { get; set; }
		/// <summary>
		/// List information.
		/// </summary>
		public string RouteListObjectList { get; set; }
		/// <summary>
		/// Train operating day.
		/// </summary>
		public string RunsOn { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string SourceStationCode { get; set; }
		/// <summary>
		/// Destination station code.
		/// </summary>
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// E-catering.
		/// </summary>
		public string ECatering { get; set; }
		/// <summary>
		/// On-board catering.
		/// </summary>
		public string BoardCatering { get; set; }
		/// <summary>
		/// Pantry car.
		/// </summary>
		public string Pantry { get; set; }
	}
	/// <summary>
	/// Live status history.
	/// </summary>
	public class LiveStatusHistory
	{
		/// <summary>
		/// Id is auto-assigned. This table repeats most RouteHistory columns but names its list
		/// column RouteListObjectsList, with an extra s, so code copying between the two cannot
		/// rely on matching names.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Departure station.
		/// </summary>
		public string SourceStation { get; set; }
		/// <summary>
		/// List information object.
		/// </summary>
		public string RouteListObjectsList { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string SourceStationCode { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string DestinationStation { get; set; }
		/// <summary>
		/// Destination station code.
		/// </summary>
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNumber { get; set; }
	}
	/// <summary>
	/// Live status search.
	/// </summary>
	public class LiveStatusSearch
	{
		/// <summary>
		/// Train number.
		/// </summary>
		public string trnno { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string srccode { get; set; }
		/// <summary>
		/// Full date.
		/// </summary>
		public string full_date { get; set; }
		/// <summary>
		/// Week day.
		/// </summary>
		public string week_day { get; set; }
	}
	/// <summary>
	/// Coach locator model.
	/// </summary>
	public class CoachLocatorModel
	{
		/// <summary>
		/// Id is auto-assigned. CoachList is one text column, so the coach order must be flattened
		/// to text to be saved; FromTrain and ToTrain are text as well.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Coach list.
		/// </summary>
		public string CoachList { get; set; }
		/// <summary>
		/// From.
		/// </summary>
		public string FromTrain { get; set; }
		/// <summary>
		/// To.
		/// </summary>
		public string ToTrain { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNumber { get; set; }
	}
	/// <summary>
	/// [Historical] Train searches.
	/// </summary>
	public class SearchTrains
	{
		/// <summary>
		/// Id is auto-assigned. Ancestor is a numeric column whose link to anything else, if it has
		/// one, is not declared to SQLite. The travel date is split over TravelDate, TravelDateDay,
		/// TravelDateMonth and TravelDateYear, all of them text, and nothing keeps them consistent
		/// with each other.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Ancestor.
		/// </summary>
		public long Ancestor { get; set; }
		/// <summary>
		/// Selected class.
		/// </summary>
		public string ChoosedTravelClass { get; set; }
		/// <summary>
		/// Travel date.
		/// </summary>
		public string TravelDate { get; set; }
		/// <summary>
		/// Travel day.
		/// </summary>
		public string TravelDateDay { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string DestinationStation { get; set; }
		/// <summary>
		/// Destination station code.
		/// </summary>
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// Travel month.
		/// </summary>
		public string TravelDateMonth { get; set; }
		/// <summary>
		/// Station from.
		/// </summary>
		public string SourceStation { get; set; }
		/// <summary>
		/// Station code from.
		/// </summary>
		public string SourceStationCode { get; set; }
		/// <summary>
		/// Travel class code.
		/// </summary>
		public string TravelClass { get; set; }
		/// <summary>
		/// Travel quota.
		/// </summary>
		public string TravelQuota { get; set; }
		/// <summary>
		/// Train type.
		/// </summary>
		public string TrainType { get; set; }
		/// <summary>
		/// Train type alias.
		/// </summary>
		public string TrainTypeAlias { get; set; }
		/// <summary>
		/// Class name.
		/// </summary>
		public string TravelClassName { get; set; }
		/// <summary>
		/// Quota
		/// </summary>
		public string TravelQuotaName { get; set; }
		/// <summary>
		/// Travel year.
		/// </summary>
		public string TravelDateYear { get; set; }
	}
	/// <summary>
	/// [Historical] Trains with search details
	/// </summary>
	public class SearchedTrainsWithDetails
	{
		/// <summary>
		/// Id is auto-assigned. The SearchTrains column shares its name with the SearchTrains class
		/// and is a long, but no foreign key is declared, so SQLite enforces no link between them.
		/// Pantry and IsPassengerTrain are long numbers, while Distance, Speed and the time columns
		/// are text.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Distance
		/// </summary>
		public string Distance { get; set; }
		/// <summary>
		/// Fare.
		/// </summary>
		public string FareWithClasses { get; set; }
		/// <summary>
		/// Train kitchen
		/// </summary>
		public long Pantry { get; set; }
		/// <summary>
		/// Speed
		/// </summary>
		public string Speed { get; set; }
		/// <summary>
		/// Information from ntes.
		/// </summary>
		public string AmIfromNtes { get; set; }
		/// <summary>
		/// Train arrival time
		/// </summary>
		public string TrainArrivalTime { get; set; }
		/// <summary>
		/// Train availability check.
		/// </summary>
		public string TrainCheckAvailability { get; set; }
		/// <summary>
		/// Train departure time.
		/// </summary>
		public string TrainDepartureTime { get; set; }
		/// <summary>
		/// Destination station code for train.
		/// </summary>
		public string TrainDestinationStationCode { get; set; }
		/// <summary>
		/// E rail fare.
		/// </summary>
		public string ErailFare { get; set; }
		/// <summary>
		/// Train search.
		/// </summary>
		public long SearchTrains { get; set; }
		/// <summary>
		/// Train source.
		/// </summary>
		public string TrainSource { get; set; }
		/// <summary>
		/// Is it a passenger train?
		/// </summary>
		public long IsPassengerTrain { get; set; }
		/// <summary>
		/// Train running days.
		/// </summary>
		public string TrainRunsOn { get; set; }
		/// <summary>
		/// Source station code.
		/// </summary>
		public string TrainSourceStationCode { get; set; }
		/// <summary>
		/// Train destination
		/// </summary>
		public string TrainDestination { get; set; }
		/// <summary>
		/// Check available class for train
		/// </summary>
		public string TrainAvailabilityClasses { get; set; }
		/// <summary>
		/// train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNumber { get; set; }
		/// <summary>
		/// Train travel time.
		/// </summary>
		public string TrainTravelTime { get; set; }

	}
	/// <summary>
	/// Notification notice data.
	/// </summary>
	public class AlertAnnouncementData
	{
		/// <summary>
		/// Id is the auto-assigned key, kept apart from _id. _id holds the received number with no
		/// uniqueness rule, so the same received alert can be stored more than once. This class and
		/// AlertAnnouncement_ServerData share most column names, but the image column is Image here
		/// and ImagePath there.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Received id.
		/// </summary>
		public long _id { get; set; }
		/// <summary>
		/// Activated.
		/// </summary>
		public long Activated { get; set; }
		/// <summary>
		/// Date.
		/// </summary>
		public string DateTime { get; set; }
		/// <summary>
		/// Whether to delete.
		/// </summary>
		public long Deleted { get; set; }
		/// <summary>
		/// Picture.
		/// </summary>
		public string Image { get; set; }
		/// <summary>
		/// Message.
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// Page.
		/// </summary>
		public string Page { get; set; }
		/// <summary>
		/// Push time.
		/// </summary>
		public string PushTime { get; set; }
		/// <summary>
		/// Notice Type.
		/// </summary>
		public string Type { get; set; }
		/// <summary>
		/// Url.
		/// </summary>
		public string Url { get; set; }
		
		/// <summary>
		/// txt and Img sit beside Message and Image as separate columns, and the model does not
		/// copy between them.
		/// </summary>
		public string txt { get; set; }
		/// <summary>
		/// Img is separate from Image, and the two can hold different values for the same row.
		/// </summary>
		public string Img { get; set; }
	}

	/// <summary>
	/// Server data received and saved by Notification Notice.
	/// </summary>
	public class AlertAnnouncement_ServerData
	{
		/// <summary>
		/// Same layout as AlertAnnouncementData, apart from ImagePath and the lower-case img. Id is
		/// auto-assigned and _id may repeat.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// id
		/// </summary>
		public long _id { get; set; }
		/// <summary>
		/// Activated
		/// </summary>
		public long Activated { get; set; }
		/// <summary>
		/// Date.
		/// </summary>
		public string DateTime { get; set; }
		/// <summary>
		/// Whether it is deleted
		/// </summary>
		public long Deleted { get; set; }
		/// <summary>
		/// Image path.
		/// </summary>
		public string ImagePath { get; set; }
		/// <summary>
		/// Message.
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// Page.
		/// </summary>
		public string Page { get; set; }
		/// <summary>
		/// Push time.
		/// </summary>
		public string PushTime { get; set; }
		/// <summary>
		/// Notice Type.
		/// </summary>
		public string Type { get; set; }
		/// <summary>
		/// Url.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// txt and img match AlertAnnouncementData's txt and Img only when names are compared
		/// without case, as SQLite compares column names; C# treats them as different property
		/// names.
		/// </summary>
		public string txt { get; set; }
		public string img { get; set; }
	}

	/// <summary>
	///  Subway station route inquiry history
	/// </summary>
	public class MetroSearchHistory
	{
		/// <summary>
		/// Id is auto-assigned. MetroType is an int here, while Rail_MetroList stores MetroType as
		/// text, so matching the two needs a conversion. StationRoute is a single text column, so a
		/// multi-stop route must be flattened to text to be kept.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Metro type
		/// </summary>
		public int MetroType { get; set; }
		/// <summary>
		/// Station from.
		/// </summary>
		public string StationFrom { get; set; }
		/// <summary>
		/// Station to.
		/// </summary>
		public string StationTo { get; set; }
		/// <summary>
		/// Station route.
		/// </summary>
		public string StationRoute { get; set; }
	}
	
	/// <summary>
	/// User account information.
	/// </summary>
	public class UserInfo
	{
		/// <summary>
		/// Id is auto-assigned. No uniqueness is set on UserName, so several rows may share one.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }
		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }
		/// <summary>
		/// Selection.
		/// </summary>
		public string Selection { get; set; }
	}
    
	/// <summary>
	/// Passenger Information.
	/// </summary>
	public class PassengerInfo
	{
		/// <summary>
		/// Id is auto-assigned. Age is text, and IsChecked is an int rather than a bool, so it is
		/// stored and read back as a plain number; the model fixes no allowed values for it.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Passenger name.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Age of passengers.
		/// </summary>
		public string Age { get; set; }
		/// <summary>
		/// Passenger Aadhaar number.
		/// </summary>
		public string AdharNo { get; set; }
		/// <summary>
		/// Passenger sex.
		/// </summary>
		public string Gender { get; set; }
		/// <summary>
		/// Senior citizen.
		/// </summary>
		public string Seniorcitizen { get; set; }
		/// <summary>
		/// Passenger preference.
		/// </summary>
		public string Preference { get; set; }
		/// <summary>
		/// Is it selected?
		/// </summary>
		public int IsChecked { get; set; }
	}
   	
	/// <summary>
	///  Alert information.
	/// </summary>
	public class AlarmInfo
	{
		/// <summary>
		/// Id is auto-assigned. Distance and DateTime are both text, so turning them into a number
		/// or a time is left to the reader.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Station name station code.
		/// </summary>
		public string StationNameAndCode { get; set; }
		/// <summary>
		/// distance
		/// </summary>
		public string Distance { get; set; }
		/// <summary>
		/// Date.
		/// </summary>
		public string DateTime { get; set; }
	}
   	
	/// <summary>
	/// Seat status.
	/// </summary>
	public class SeatStatus
	{
		/// <summary>
		/// Primary Id for the database (auto increment).
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// SeatAvailCalendar Id (Foreign key)
		/// </summary>
		public long SeatAvailCalId { get; set; }
		/// <summary>
		/// Inquiry date.
		/// </summary>
		public string Date { get; set; }
		/// <summary>
		/// Update date.
		/// </summary>
		public DateTime UpdateDate { get; set; }
		/// <summary>
		/// 1AC.
		/// </summary>
		public string Status1A { get; set; }
		/// <summary>
		/// 2AC.
		/// </summary>
		public string Status2A { get; set; }
		/// <summary>
		/// 3AC
		/// </summary>
		public string Status3A { get; set; }
		/// <summary>
		/// SL
		/// </summary>
		public string StatusSL { get; set; }
		/// <summary>
		/// 3E
		/// </summary>
		public string Status3E { get; set; }
		/// <summary>
		/// CC
		/// </summary>
		public string StatusCC { get; set; }
		/// <summary>
		/// FC
		/// </summary>
		public string StatusFC { get; set; }
		/// <summary>
		/// 2S
		/// </summary>
		public string Status2S { get; set; }
		/// <summary>
		/// EC
		/// </summary>
		public string StatusEC { get; set; }
		/// <summary>
		/// EA
		/// </summary>
		public string StatusEA { get; set; }
		/// <summary>
		/// EV
		/// </summary>
		public string StatusEV { get; set; }
		/// <summary>
		/// Train No
		/// </summary>
		public string TrainNumber { get; set; }
		/// <summary>
		/// Quota
		/// </summary>
		public string Quota { get; set; }
		/// <summary>
		/// Source
		/// </summary>
		public string Source { get; set; }
		/// <summary>
		/// Destination
		/// </summary>
		public string Destination { get; set; }
		/// <summary>
		/// Update time
		/// </summary>
		public string UpdateTime { get; set; }
	}
   	
	/// <summary>
	///  Fare status.
	/// </summary>
	public class FareStatus
	{
		/// <summary>
		/// Primary Id for the database (auto increment).
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// SeatAvailCalendar Id (Foreign key)
		/// </summary>
		public long SeatAvailCalId { get; set; }
		/// <summary>
		/// Inquiry date.
		/// </summary>
		public string Date { get; set; }
		/// <summary>
		/// Update date.
		/// </summary>
		public DateTime UpdateDate { get; set; }
		/// <summary>
		/// 1AC
		/// </summary>
		public string Status1A { get; set; }
		/// <summary>
		/// 2AC
		/// </summary>
		public string Status2A { get; set; }
		/// <summary>
		/// 3AC
		/// </summary>
		public string Status3A { get; set; }
		/// <summary>
		/// SL
		/// </summary>
		public string StatusSL { get; set; }
		/// <summary>
		/// 3E
		/// </summary>
		public string Status3E { get; set; }
		/// <summary>
		/// CC
		/// </summary>
		public string StatusCC { get; set; }
		/// <summary>
		/// FC
		/// </summary>
		public string StatusFC { get; set; }
		/// <summary>
		/// 2S
		/// </summary>
		public string Status2S { get; set; }
		/// <summary>
		///EC
		/// </summary>
		public string StatusEC { get; set; }
		/// <summary>
		/// EA
		/// </summary>
		public string StatusEA { get; set; }
		/// <summary>
		/// EV
		/// </summary>
		public string StatusEV { get; set; }
		/// <summary>
		/// Train number information.
		/// </summary>
		public string TrainNumber { get; set; }
		/// <summary>
		/// Quota
        /// </summary>
		public string Quota { get; set; }
		/// <summary>
		/// The departure station.
		/// </summary>
		public string Source { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string Destination { get; set; }
		/// <summary>
		/// Update time.
		/// </summary>
		public string UpdateTime { get; set; }
		/// <summary>
		/// Age.
		/// </summary>
		public string age { get; set; }
		/// <summary>
		/// Fare.
		/// </summary>
		public string fare { get; set; }
		/// <summary>
		/// 1AC fare.
		/// </summary>
		public string fare1A { get; set; }
		/// <summary>
		/// 2AC fare.
		/// </summary>
		public string fare2A { get; set; }
		/// <summary>
		/// 3AC fare.
		/// </summary>
		public string fare3A { get; set; }
		/// <summary>
		/// SL fare.
		/// </summary>
		public string fareSL { get; set; }
		/// <summary>
		/// 3E fare.
		/// </summary>
		public string fare3E { get; set; }
		/// <summary>
		/// CC fare.
		/// </summary>
		public string fareCC { get; set; }
		/// <summary>
		/// FC fare.
		/// </summary>
		public string fareFC { get; set; }
		/// <summary>
		/// 2S fare.
		/// </summary>
		public string fare2S { get; set; }
		/// <summary>
		/// EC fare.
		/// </summary>
		public string fareEC { get; set; }
		/// <summary>
		/// EA fare.
		/// </summary>
		public string fareEA { get; set; }
		/// <summary>
		/// EV fare.
		/// </summary>
		public string fareEV { get; set; }
	}
   	
	/// <summary>
	/// Bhajan category table.
	/// </summary>
	public class CategoryTable
	{
		/// <summary>
		/// Category id.
		/// </summary>
		[PrimaryKey]
		public long Category_ID { get; set; }

		/// <summary>
		/// Category name.
		/// </summary>
		public string Category_Name { get; set; }
		/// <summary>
		/// Category image.
		/// </summary>
		public string Category_Image { get; set; }
		/// <summary>
		/// Creation date.
		/// </summary>
		public string CreationDate { get; set; }
	}
	/// <summary>
	/// Bhajan list table.
	/// </summary>
	public class BhajanListTable
	{
		/// <summary>
		/// Bhajan id.
		/// </summary>
		[PrimaryKey]
		public long Bhajan_ID { get; set; }
		/// <summary>
		/// Category id.
		/// </summary>
		public long Category_ID { get; set; }
		/// <summary>
		/// Bhajan order.
		/// </summary>
		public long BhajanOrder { get; set; }
		/// <summary>
		/// Category name.
		/// </summary>
		public string CategoryName { get; set; }
		/// <summary>
		/// Bhajan title.
		/// </summary>
		public string BhajanTitle { get; set; }
		/// <summary>
		/// Bhajan description.
		/// </summary>
		public string BhajanDescription { get; set; }
		/// <summary>
		/// Bhajan icon image.
		/// </summary>
		public string BhajanIconImage { get; set; }
		/// <summary>
		/// Whether audio is available.
		/// </summary>
		public string HaveAudio { get; set; }
		/// <summary>
		/// Singer name
		/// </summary>
		public string Singer { get; set; }
		/// <summary>
		/// File name.
		/// </summary>
		public string FIleName { get; set; }
		/// <summary>
		/// File name extension
		/// </summary>
		public string FileExtension { get; set; }
		/// <summary>
		/// Bhajan duration.
		/// </summary>
		public string BhajanDuration { get; set; }
		/// <summary>
		/// File size
		/// </summary>
		public string FileSize { get; set; }
		/// <summary>
		/// Whether downloaded.
		/// </summary>
		public long IsDownloaded { get; set; }
		/// <summary>
		/// Downloaded file.
		/// </summary>
		public string FileDownloaded { get; set; }
		/// <summary>
		/// Bhajan language.
		/// </summary>
		public string BhajanLanguage { get; set; }
		/// <summary>
		/// Directory path.
		/// </summary>
		public string DirectoryPath { get; set; }
		/// <summary>
		/// Creation date.
		/// </summary>
		public string CreationDate { get; set; }
	}
	/// <summary>
	/// Popular train model.
	/// </summary>
	public class PopularTrains
	{
		/// <summary>
		/// Id is auto-assigned. IsPopular is a bool, stored by SQLite-net as 0 or 1. DateTime is a
		/// real DateTime column, unlike the text dates in most other tables, and its stored form
		/// follows the connection's date settings.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Train number.
		/// </summary>
		public string TrainNo { get; set; }
		/// <summary>
		/// Train name.
		/// </summary>
		public string TrainName { get; set; }
		/// <summary>
		/// Departure station code.
		/// </summary>
		public string SourceStationCode { get; set; }
		/// <summary>
		/// The departure station (of a train service).
		/// </summary>
		public string Starts { get; set; }
		/// <summary>
		/// Destination station code.
		/// </summary>
		public string DestinationStationCode { get; set; }
		/// <summary>
		/// Destination station.
		/// </summary>
		public string Ends { get; set; }
		/// <summary>
		/// Is it popular?
		/// </summary>
		public bool IsPopular { get; set; }
		/// <summary>
		/// Date time.
		/// </summary>
		public DateTime DateTime { get; set; }
		/// <summary>
		/// Train running days.
		/// </summary>
		public string RunsOn { get; set; }
	}
	/// <summary>
	/// Popular stations.
	/// </summary>
	public class PopularStations
	{
		/// <summary>
		/// Same key, IsPopular and DateTime columns as PopularTrains, applied to stations instead
		/// of trains.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }
		/// <summary>
		/// Station name.
		/// </summary>
		public string StationName { get; set; }
		/// <summary>
		/// Station code.
		/// </summary>
		public string StationCode { get; set; }
		/// <summary>
		/// Is it popular?
		/// </summary>
		public bool IsPopular { get; set; }
		/// <summary>
		/// Date time.
		/// </summary>
		public DateTime DateTime { get; set; }
	}
	/// <summary>
	/// Updated Dates.
	/// </summary>
	public class Updated_Dates
	{
		/// <summary>
		/// Id is an int key chosen by the caller, not auto-assigned. Writing an object whose Id
		/// already exists fails with Insert but replaces that row with InsertOrReplace.
		/// </summary>
		[PrimaryKey]
		public int Id { get; set; }
		/// <summary>
		/// Name has no uniqueness rule, so two rows with different Id values may carry the same
		/// Name.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Updated_Date is text, so comparing two such dates in SQL goes character by character
		/// rather than by time.
		/// </summary>
		public string Updated_Date { get; set; }
	}
}
