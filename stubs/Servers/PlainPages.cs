/*
 * Stand-in for the plain web pages the app's own HTTP code requests: www.google.com (the connectivity probe) and the
 * store page apps.example, with the version the app compares.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Servers
{
	public class PlainPages
	{
		public static readonly string[] Hosts = { "www.google.com", "apps.example" };

		readonly DataSet data;
		public PlainPages(DataSet data) { this.data = data; }

		public Task<Response> Handle(Request r)
		{
			Response response;
			if (r.Host.ToLowerInvariant() == "www.google.com")
			{
				response = Response.Html(Html.Page("Google", "<h1>Google</h1><form action=\"/search\"><input name=\"q\"></form>"));
			}
			else
			{
				var v = data.Versions.Last();
				string changes = string.Concat(v.WhatNew.Split('.', StringSplitOptions.RemoveEmptyEntries).Select(c => "<div class=\"recent-change\">" + Html.E(c.Trim()) + "</div>"));
				response = Response.Html(Html.Page("RailLinks app", "<h1>RailLinks</h1><div itemprop=\"softwareVersion\"> " + Html.E(v.Version) + " </div><h2>What's new</h2>" + changes));
			}
			return Task.FromResult(response);
		}
	}
}
