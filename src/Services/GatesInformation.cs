/*
 * Plain record linking a gate number to a towards string, keyed by Id and _id.
 */
using SQLite;

namespace RailApp.Services
{
   public class GatesInformation
    {
        public int Id { get; set; }
        public int _id { get; set; }
        public string gateNumber { get; set; }
        public string towards { get; set; }
    }
}
