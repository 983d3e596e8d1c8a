/*
 * Stand-ins for the two cab providers (Uber: api.uber.com /v1.2/products, /v1.2/estimates/time; Ola:
 * devapi.olacabs.com /v1/products): the products near a point and their ETAs, computed from the distance to the
 * data set's cabs of that provider (20 km/h in town, within 5 km).
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Servers
{
	public class CabServers
	{
		public const string UberHost = "api.uber.com";
		public const string OlaHost = "devapi.olacabs.com";
		const double ReachKm = 5, SpeedKmh = 20;
		readonly DataSet data;
		public CabServers(DataSet data) { this.data = data; }

		static string Json(object value) => JsonConvert.SerializeObject(value, Formatting.None);

		static bool Point(string latText, string lonText, out double lat, out double lon)
		{
			lon = 0;
			return double.TryParse(latText, NumberStyles.Float, CultureInfo.InvariantCulture, out lat) && double.TryParse(lonText, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
		}

		/// <summary>Each product of the provider with its nearest cab: (product, km, eta minutes); eta -1 when none within reach.</summary>
		(CabProduct Product, double Km, int Eta)[] Near(string provider, double lat, double lon)
			=> data.Cabs.Where(c => c.Provider == provider).Select(c =>
			{
				double km = c.Positions.Count == 0 ? double.MaxValue : c.Positions.Min(p => DataSet.Km(lat, lon, p[0], p[1]));
				int eta = km <= ReachKm ? (int)Math.Ceiling(km / SpeedKmh * 60) + 1 : -1;
				return (c, km, eta);
			}).ToArray();

		string Image(CabProduct c) => "https://" + (c.Provider == "Uber" ? UberHost : OlaHost) + "/images/" + c.Id + ".png";

		public Task<Response> HandleUber(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			Response response = null;
			if (path.EndsWith("/products"))
			{
				if (!Point(r.Q("latitude"), r.Q("longitude"), out double lat, out double lon)) response = Response.Json(Json(new { code = "invalid", message = "latitude and longitude are required" }));
				else response = Response.Json(Json(new
				{
					products = Near("Uber", lat, lon).Where(x => x.Eta >= 0).OrderBy(x => x.Eta).Select(x => new
					{
						product_id = x.Product.Id, display_name = x.Product.Name, description = x.Product.Name + " for up to " + x.Product.Capacity,
						capacity = x.Product.Capacity, image = Image(x.Product), eta = x.Eta,
						price_details = new { @base = x.Product.Base, cost_per_distance = x.Product.PerKm, distance_unit = "km", currency_code = "INR" },
					}),
				}));
			}
			else if (path.EndsWith("/estimates/time"))
			{
				if (!Point(r.Q("start_latitude"), r.Q("start_longitude"), out double lat, out double lon)) response = Response.Json(Json(new { code = "invalid", message = "start_latitude and start_longitude are required" }));
				else response = Response.Json(Json(new
				{
					times = Near("Uber", lat, lon).Where(x => x.Eta >= 0).OrderBy(x => x.Eta).Select(x => new
					{
						product_id = x.Product.Id, display_name = x.Product.Name, localized_display_name = x.Product.Name, estimate = x.Eta * 60,
					}),
				}));
			}
			else if (path.StartsWith("/images/")) response = Response.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\"/>", "image/svg+xml");
			return Task.FromResult(response);
		}

		public Task<Response> HandleOla(Request r)
		{
			string path = r.Path.ToLowerInvariant();
			Response response = null;
			if (path.EndsWith("/products"))
			{
				if (!Point(r.Q("pickup_lat"), r.Q("pickup_lng"), out double lat, out double lon))
				{
					response = Response.Json(Json(new { code = "INVALID_REQUEST", message = "pickup_lat and pickup_lng are required" }));
				}
				else
				{
					string only = r.Q("category");
					var near = Near("Ola", lat, lon).Where(x => only.Length == 0 || x.Product.Id == only).OrderBy(x => x.Eta < 0 ? int.MaxValue : x.Eta).ToArray();
					bool any = near.Any(x => x.Eta >= 0);
					response = Response.Json(Json(new
					{
						categories = near.Select(x => new
						{
							id = x.Product.Id, display_name = x.Product.Name, currency = "INR", distance_unit = "kilometre", time_unit = "minute",
							eta = x.Eta, distance = x.Eta < 0 ? "-1" : Math.Round(x.Km, 2).ToString(CultureInfo.InvariantCulture), image = Image(x.Product),
							fare_breakup = new[] { new { type = "flat_rate", minimum_distance = 0, minimum_time = 0, base_fare = x.Product.Base, cost_per_distance = x.Product.PerKm } },
						}),
						code = any ? "OK" : "NO_CABS_AVAILABLE",
						message = any ? "Cabs available" : "No cabs available near this place",
					}));
				}
			}
			else if (path.StartsWith("/images/")) response = Response.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\"/>", "image/svg+xml");
			return Task.FromResult(response);
		}
	}
}
