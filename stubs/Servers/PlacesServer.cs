/*
 * Stand-in for Google Places (maps.googleapis.com /maps/api/place/nearbysearch|details|autocomplete/json): places
 * of the data set (and its railway stations as train_station places), nearest first within the radius.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Servers
{
	public class PlacesServer
	{
		const string IconBase = "https://maps.googleapis.com/maps/api/place/icons/";
		readonly DataSet data;
		public PlacesServer(DataSet data) { this.data = data; }

		/// <summary>The data set's places plus one train_station place per railway station.</summary>
		IEnumerable<Place> All => data.Places.Concat(data.Stations.Select(s => new Place
		{
			Id = "st-" + s.Code, Name = s.Name + " Railway Station", Vicinity = s.Name + ", " + s.State, Phone = "139", Website = "",
			Types = new List<string> { "train_station", "transit_station" }, Lat = s.Lat, Lon = s.Lon, Rating = 4.0,
		}));

		static string Json(object value) => JsonConvert.SerializeObject(value, Formatting.None);
		static object Location(Place p) => new { location = new { lat = p.Lat, lng = p.Lon } };

		public Task<Response> Handle(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			Response response = null;
			if (path == "/maps/api/place/nearbysearch/json") response = Nearby(r.Q("location"), r.Q("radius"), r.Q("types").Length > 0 ? r.Q("types") : r.Q("type"), r.Q("keyword"));
			else if (path == "/maps/api/place/details/json") response = Details(r.Q("placeid").Length > 0 ? r.Q("placeid") : r.Q("place_id"));
			else if (path == "/maps/api/place/autocomplete/json") response = Autocomplete(r.Q("input"));
			else if (path.StartsWith("/maps/api/place/icons/")) response = Response.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\"/>", "image/svg+xml");
			return Task.FromResult(response);
		}

		Response Nearby(string location, string radiusText, string types, string keyword)
		{
			var ll = location.Split(',');
			if (ll.Length != 2 || !double.TryParse(ll[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) || !double.TryParse(ll[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
			{
				return Response.Json(Json(new { status = "INVALID_REQUEST", results = new object[0] }));
			}
			double radius = double.TryParse(radiusText, NumberStyles.Float, CultureInfo.InvariantCulture, out var rr) ? rr : 5000;
			var wanted = types.Split('|', StringSplitOptions.RemoveEmptyEntries);
			var results = All.Select(p => (p, m: DataSet.Km(lat, lon, p.Lat, p.Lon) * 1000))
				.Where(x => x.m <= radius && (wanted.Length == 0 || x.p.Types.Intersect(wanted, StringComparer.OrdinalIgnoreCase).Any())
					&& (string.IsNullOrEmpty(keyword) || x.p.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0))
				.OrderBy(x => x.m)
				.Select(x => new { geometry = Location(x.p), icon = IconBase + x.p.Types[0] + ".png", name = x.p.Name, place_id = x.p.Id, rating = x.p.Rating, types = x.p.Types, vicinity = x.p.Vicinity })
				.ToList();
			return Response.Json(Json(new { html_attributions = new object[0], status = results.Count > 0 ? "OK" : "ZERO_RESULTS", results }));
		}

		Response Details(string id)
		{
			var p = All.FirstOrDefault(x => x.Id == id);
			if (p == null) return Response.Json(Json(new { status = "NOT_FOUND" }));
			string intl = string.IsNullOrEmpty(p.Phone) ? "" : "+91 " + p.Phone.TrimStart('0');
			return Response.Json(Json(new
			{
				html_attributions = new object[0],
				status = "OK",
				result = new
				{
					geometry = Location(p), icon = IconBase + p.Types[0] + ".png", name = p.Name, place_id = p.Id, rating = p.Rating, types = p.Types,
					vicinity = p.Vicinity, formatted_address = p.Vicinity + ", India", formatted_phone_number = p.Phone, international_phone_number = intl, website = p.Website,
				},
			}));
		}

		Response Autocomplete(string input)
		{
			input = (input ?? "").Trim();
			var predictions = All.Where(p => input.Length > 0 && (p.Name.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0 || p.Vicinity.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0))
				.OrderBy(p => p.Name.StartsWith(input, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(p => p.Name).Take(5)
				.Select(p => new { description = p.Name + ", " + p.Vicinity, place_id = p.Id, types = p.Types }).ToList();
			return Response.Json(Json(new { status = predictions.Count > 0 ? "OK" : "ZERO_RESULTS", predictions }));
		}
	}
}
