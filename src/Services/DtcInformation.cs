/*
 * Plain record of a bus route number with its origin and destination, carrying both Id and _id.
 */
using SQLite;

namespace RailApp.Services
{
 public   class DtcInformation
    {

        public int Id { get; set; }
        public int _id { get; set; }
        public string dtcBusRouteNo { get; set; }
        public string originatingFrom { get; set; }
        public string destination { get; set; }
    }
}
