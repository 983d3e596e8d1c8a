/*
 * Records of the reference-data sync. The bundled asset lists (geturls, getrailwaymode,
 * getrailwayinfo, getstations, gettraingroup, gettrains, getmetros) and the sync counter endpoints
 * hold JSON arrays of these Rest* records; Database saves them into the local tables. Each record
 * is its table row plus the Activated and Deleted flags (Isactive for metro stations) and the
 * DateUpdated stamp that moves the counter forward. RailData names the counter endpoints and
 * ResponseWrapper carries them with the base address and the server date.
 */
using System;
using RailApp.Helpers;

namespace RailApp.Services
{
    public class RestUrls
    {
        public long Id { get; set; }
        public bool Activated { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateUpdated { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Referer { get; set; }
        public string Host { get; set; }
        public string Origin { get; set; }
        public string Method { get; set; }
        public string Data { get; set; }
        public int LocalParsing { get; set; }
    }

    public class RestRailwayMode
    {
        public long Id { get; set; }
        public bool Activated { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateUpdated { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Also the row of the RailwayInfo and RailwayMode join, where ModeName is the mode's name.
    /// </summary>
    public class RestRailwayInfo
    {
        public long Id { get; set; }
        public bool Activated { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateUpdated { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Mode { get; set; }
        public string Sequence { get; set; }
        public long Type { get; set; }
        public string ModeName { get; set; }
    }

    public class RestRailwayStations : RailwayStations
    {
        public bool Activated { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateUpdated { get; set; }
    }

    public class RestTrainGroup : Rail_TrainGroup
    {
    }

    public class RestTrainList : Rail_TrainList
    {
        public bool Activated { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateUpdated { get; set; }
    }

    public class RestMetroList : Rail_MetroList
    {
        public DateTime DateUpdated { get; set; }
    }

    /// <summary>
    /// One row of PRAGMA table_info.
    /// </summary>
    public class RestColumn
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Endpoint suffixes of the sync counters; an empty suffix skips that list.
    /// </summary>
    public class RailData
    {
        public string UrlCounter { get; set; }
        public string ModeCounter { get; set; }
        public string InfoCounter { get; set; }
        public string StationCounter { get; set; }
        public string TrainCounter { get; set; }
        public string MetroCounter { get; set; }
        public int Timeout { get; set; }
    }

    /// <summary>
    /// Url is the base the counter suffixes are added to; Response holds the RailData JSON.
    /// </summary>
    public class ResponseWrapper
    {
        public string Url { get; set; }
        public object Response { get; set; }
        public DateTime ServerDate { get; set; }
    }
}
