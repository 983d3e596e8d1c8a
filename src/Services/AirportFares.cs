/*
 * Plain record holding an Id, a StationID and six integer fares named only by number, with no
 * logic.
 */
using SQLite;

namespace RailApp.Services
{
   public class AirportFares
    {
        public int Id { get; set; }
        public int StationID { get; set; }
        public int af212 { get; set; }
        public int af404 { get; set; }
        public int af403 { get; set; }
        public int af402 { get; set; }
        public int af401 { get; set; }
        public int af301 { get; set; }
    }
}
