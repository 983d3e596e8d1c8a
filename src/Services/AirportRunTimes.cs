/*
 * Plain record of an Id and station_id with six string values whose numeric suffixes match those
 * in AirportFares and DelhiMetroFare.
 */
using SQLite;

namespace RailApp.Services
{
  public  class AirportRunTimes
    {
        public int Id { get; set; }
        public int station_id { get; set; }
        public string art301 { get; set; }
        public string art401 { get; set; }
        public string art402 { get; set; }
        public string art403 { get; set; }
        public string art404 { get; set; }
        public string art212 { get; set; }
    }
}
