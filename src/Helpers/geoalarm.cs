/*
 * A station alarm as the geofence service takes it: the circle around the station (distance in
 * km) and the alarm id, which is the AlarmInfo row id.
 */
namespace RailApp.Helpers
{
	public class geoalarm
	{
		public long id { get; set; }
		public double latitude { get; set; }
		public double longitude { get; set; }
		public int distance { get; set; }
		public string from_station { get; set; }
		public string to_station { get; set; }
	}
}
