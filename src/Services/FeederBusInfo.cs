/*
 * Plain record of a bus route: route number, from and to addresses, a via string, and both Id and
 * _id.
 */
using SQLite;

namespace RailApp.Services
{
  public  class FeederBusInfo
    {
        public int Id { get; set; }
        public int _id { get; set; }
        public string fromAddress { get; set; }
        public string toAddress { get; set; }
        public string routeNo { get; set; }
        public string via { get; set; }
    }
}
