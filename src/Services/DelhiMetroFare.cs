/*
 * Holds six integer fares under the same numeric names as AirportFares, but with no Id.
 */
using SQLite;

namespace RailApp.Services
{
   public class DelhiMetroFare
    {

        public int _212 { get; set; }
        public int _404 { get; set; }
        public int _403 { get; set; }
        public int _402 { get; set; }
        public int _401 { get; set; }
        public int _301 { get; set; }
    }
}
