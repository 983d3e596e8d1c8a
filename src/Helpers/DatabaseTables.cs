/*
 * Tables the Database code reads besides those of DatabaseModel: GetUrls holds the page-fetch
 * records of the sync (one per RailwayUrls name, with Url and Data as format templates), and
 * sqlite_master is SQLite's own catalogue, read to find which tables exist.
 */
using SQLite;

namespace RailApp.Helpers
{
	public class GetUrls
	{
		[PrimaryKey]
		public long Id { get; set; }
		public long Activated { get; set; }
		public long Deleted { get; set; }
		public string Name { get; set; }
		public string Url { get; set; }
		public string Referer { get; set; }
		public string Host { get; set; }
		public string Origin { get; set; }
		public string Method { get; set; }
		public string Data { get; set; }
		public int LocalParsing { get; set; }
	}

	public class sqlite_master
	{
		public string type { get; set; }
		public string name { get; set; }
	}
}
