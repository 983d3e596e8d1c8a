/*
 * Plain record for one attraction: name, image file, nearby station, category, latitude and
 * longitude, text content, address, and a distance value supplied by callers.
 */
namespace RailApp.Services
{
  public  class Attractions
    {
        public int _id { get; set; }
        public string name { get; set; }
        public string imageFile { get; set; }
        public string nearByStation { get; set; }
        public string categoryType { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string content { get; set; }
        public double distance { get; set; }
        public string Address { get; set; }

    }
}
