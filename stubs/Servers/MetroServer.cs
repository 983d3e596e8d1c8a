/*
 * Stand-in for the metro backend (metro_siteurlValue = http://metro.raillinks.example/api/): getroute computes the
 * quickest route between two stations of a city from the data set's line data (stops, interchanges, distance,
 * time and a distance-slab fare).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Servers
{
	public class MetroServer
	{
		public const string HostName = "metro.raillinks.example";
		const double ChangeMinutes = 5;
		readonly DataSet data;
		public MetroServer(DataSet data) { this.data = data; }

		static Response Fail(string message) => Response.Json(JsonConvert.SerializeObject(new { Status = false, Message = message, Data = (object)null }));

		public Task<Response> Handle(Request r)
		{
			if (!r.Path.Equals("/api/getroute", StringComparison.OrdinalIgnoreCase)) return Task.FromResult<Response>(null);
			int.TryParse(r.Q("metrotype"), out int type);
			return Task.FromResult(Route(type, r.Q("source_station").Trim(), r.Q("destination_station").Trim()));
		}

		/// <summary>A node: one station on one line.</summary>
		record Node(MetroLine Line, int Index);

		static string Name(MetroLine line, int i) => (string)line.Stations[i][0];

		Response Route(int type, string from, string to)
		{
			var city = data.Metro.FirstOrDefault(c => c.Type == type);
			if (city == null) return Fail("Metro routes are not available for this city yet");
			var nodes = city.Lines.SelectMany(l => Enumerable.Range(0, l.Stations.Count).Select(i => new Node(l, i))).ToList();
			bool Is(Node n, string name) => Name(n.Line, n.Index).Equals(name, StringComparison.OrdinalIgnoreCase);
			if (!nodes.Any(n => Is(n, from)) || !nodes.Any(n => Is(n, to))) return Fail("Station not found");
			if (from.Equals(to, StringComparison.OrdinalIgnoreCase)) return Fail("Source and destination stations are the same");

			// Dijkstra over (line, station) nodes: ride to the neighbour on the same line, or change line at the same station.
			var dist = nodes.ToDictionary(n => n, n => double.MaxValue);
			var prev = new Dictionary<Node, Node>();
			var open = new HashSet<Node>(nodes);
			foreach (var n in nodes.Where(n => Is(n, from))) dist[n] = 0;
			while (open.Count > 0)
			{
				var u = open.OrderBy(n => dist[n]).First();
				open.Remove(u);
				if (dist[u] == double.MaxValue) break;
				var next = new List<(Node, double)>();
				if (u.Index > 0) next.Add((new Node(u.Line, u.Index - 1), u.Line.Minutes));
				if (u.Index < u.Line.Stations.Count - 1) next.Add((new Node(u.Line, u.Index + 1), u.Line.Minutes));
				foreach (var n in nodes.Where(n => n.Line != u.Line && Is(n, Name(u.Line, u.Index)))) next.Add((n, ChangeMinutes));
				foreach (var (v, cost) in next)
				{
					if (dist[u] + cost < dist[v]) { dist[v] = dist[u] + cost; prev[v] = u; }
				}
			}
			var end = nodes.Where(n => Is(n, to)).OrderBy(n => dist[n]).First();
			var path = new List<Node>();
			for (var n = end; n != null; n = prev.TryGetValue(n, out var p) ? p : null) path.Insert(0, n);
			// A change at the start or end (the same station on two lines) is not a ride.
			while (path.Count > 1 && Name(path[0].Line, path[0].Index) == Name(path[1].Line, path[1].Index)) path.RemoveAt(0);
			while (path.Count > 1 && Name(path[^1].Line, path[^1].Index) == Name(path[^2].Line, path[^2].Index)) path.RemoveAt(path.Count - 1);

			var route = new List<object>();
			double km = 0, minutes = 0;
			int stops = 0, changes = 0;
			for (int i = 0; i < path.Count; i++)
			{
				var n = path[i];
				bool change = i + 1 < path.Count && path[i + 1].Line != n.Line;
				if (i > 0 && path[i - 1].Line != n.Line) continue;
				double segKm = 0;
				if (i > 0)
				{
					int a = Math.Max(path[i - 1].Index, n.Index);
					segKm = (double)n.Line.Stations[a][4];
					km += segKm;
					minutes += n.Line.Minutes;
					stops++;
				}
				if (change) { changes++; minutes += ChangeMinutes; }
				MetroLine dirLine;
				int fromIdx, toIdx;
				if (change && i + 2 < path.Count) { dirLine = path[i + 1].Line; fromIdx = path[i + 1].Index; toIdx = path[i + 2].Index; }
				else if (i + 1 < path.Count) { dirLine = n.Line; fromIdx = n.Index; toIdx = path[i + 1].Index; }
				else { dirLine = n.Line; fromIdx = path[i - 1].Index; toIdx = n.Index; }
				// The terminal of the line in the direction of travel.
				string endPoint = Name(dirLine, toIdx >= fromIdx ? dirLine.Stations.Count - 1 : 0);
				var station = n.Line.Stations[n.Index];
				// The other line at a junction: the one changed to, else another line through the station.
				var other = change ? path[i + 1].Line : city.Lines.FirstOrDefault(l => l != n.Line && l.Stations.Any(s => (string)s[0] == Name(n.Line, n.Index)));
				route.Add(new
				{
					StopId = (long)(DataSet.Hash(Name(n.Line, n.Index)) % 100000), LineId = (long)n.Line.Id, StopName = Name(n.Line, n.Index),
					LineColor = n.Line.Color, JuncColor = other?.Color ?? "", ColorCode = n.Line.ColorCode, JuncColorCode = other?.ColorCode ?? "",
					EndPoint = endPoint, JuncLineId = other != null ? (long)other.Id : 0L, Distance = Math.Round((decimal)segKm, 1), Time = Math.Round(i == 0 ? 0 : n.Line.Minutes, 1).ToString(CultureInfo.InvariantCulture),
					IsJunction = city.Lines.Count(l => l.Stations.Any(s => (string)s[0] == Name(n.Line, n.Index))) > 1, IsChange = change,
					Latitude = (double)station[2], Longitude = (double)station[3],
				});
			}
			int fare = (int)(Math.Ceiling(km * city.FarePerKm / 10.0) * 10);
			fare = Math.Min(city.MaxFare, Math.Max(city.MinFare, fare));
			var result = new
			{
				Stops = stops, Junctions = changes, Fare = fare, ExtraFare = 0, TotalFare = fare, ConcFare = (int)Math.Round(fare * 0.9),
				Distance = Math.Round((decimal)km, 1), time = Math.Round(minutes, 1), Route = route,
			};
			return Response.Json(JsonConvert.SerializeObject(new { Status = true, Message = "Success", SourceId = 0, DestinationId = 0, Data = new[] { result } }));
		}
	}
}
