/*
 * The app's settings store. Properties holds every setting by key; the constructor loads the
 * values saved last time from a JSON file in the app data folder (Environment.SpecialFolder.
 * Personal), and SavePropertiesAsync writes the current values back in the background. locker is
 * held by code that changes several keys together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RailApp.Helpers
{
	public class Application
	{
		public static Application Current { get; set; }

		public ConcurrentDictionary<string, object> Properties { get; private set; }

		public object locker = new object();

		static readonly object fileLock = new object();

		static string PropertiesPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "Properties.json"); }
		}

		public Application()
		{
			Properties = new ConcurrentDictionary<string, object>();
			try
			{
				if (File.Exists(PropertiesPath))
				{
					// Dates stay text, as they were stored.
					var saved = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesPath),
						new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
					if (saved != null)
					{
						foreach (var item in saved)
						{
							Properties.TryAdd(item.Key, item.Value);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}

		public Task SavePropertiesAsync()
		{
			return Task.Run(() =>
			{
				lock (fileLock)
				{
					// Read inside the lock, so the save that runs last writes the newest values.
					var values = Properties.ToArray().ToDictionary(x => x.Key, x => x.Value);
					string path = PropertiesPath;
					File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(values));
					File.Move(path + ".tmp", path, true);
				}
			});
		}
	}
}
