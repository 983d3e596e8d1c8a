/*
 * Refreshes the stored store version and release notes. When no check date is saved yet, or the
 * saved date is earlier than today, it fetches a JSON reply and reads it as
 * UpdateText. On a successful reply that carries a version, it writes storeapp_version,
 * what_is_new and ver_update_date into Application.Current.Properties and saves them. Any
 * exception is logged and not rethrown.
 */
using Android;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Lang;
using Newtonsoft.Json;
using RailApp.Services;
using Square.Picasso;
using System;
using System.Collections.Generic;

using Uri = Android.Net.Uri;

namespace RailApp.Helpers
{
	public partial class Process
	{
		public static void setUpdateTextAsync()
		{
			#region UpdateProcessHelper

			try
			{
				if (Application.Current.Properties.ContainsKey("ver_update_date"))
				{
					// The saved date must be in dd-MM-yyyy form, parsed with the current culture;
					// any other text throws, which is caught and logged below.
					DateTime date_str = DateTime.ParseExact(Application.Current.Properties["ver_update_date"].ToString(),
						"dd-MM-yyyy", null);
					DateTime curr_date = DateTime.Now;
					// Fetch only when the saved date is earlier than today; a date read from a day
					// string is midnight, so it is compared against the start of the current day.
					if (DateTime.Compare(date_str, curr_date.Date) < 0)
					{
						var result = Data(409, "");
						// The reply is deserialized again for each field read; this branch also
						// needs non-empty release notes.
						if (JsonConvert.DeserializeObject<UpdateText>(result).Status &&
							!string.IsNullOrEmpty(JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum) &&
							!string.IsNullOrEmpty(JsonConvert.DeserializeObject<UpdateText>(result).WhatNew))
						{
							if (Application.Current.Properties.ContainsKey("storeapp_version"))
							{
								Application.Current.Properties["storeapp_version"] = JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum;
							}
							else
							{
								Application.Current.Properties.TryAdd("storeapp_version",
								JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum);
							}

							if (Application.Current.Properties.ContainsKey("what_is_new"))
							{
								Application.Current.Properties["what_is_new"] = JsonConvert.DeserializeObject<UpdateText>(result).WhatNew;
							}
							else
							{
								Application.Current.Properties.TryAdd("what_is_new",
								JsonConvert.DeserializeObject<UpdateText>(result).WhatNew);
							}

							// Saving today's date here makes the next call compare against it.
							Application.Current.Properties["ver_update_date"] = DateTime.Now.ToString("dd-MM-yyyy");
							Application.Current.SavePropertiesAsync();
						}
					}
				}
				else
				{
					var result = Data(409, "");
					// Unlike the dated branch, release notes may be empty here and are still
					// stored.
					if (JsonConvert.DeserializeObject<UpdateText>(result).Status &&
						!string.IsNullOrEmpty(JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum))
					{
						if (Application.Current.Properties.ContainsKey("storeapp_version"))
						{
							Application.Current.Properties["storeapp_version"] = JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum;
						}
						else
						{
							Application.Current.Properties.TryAdd("storeapp_version",
							JsonConvert.DeserializeObject<UpdateText>(result).VerisonNum);
						}

						if (Application.Current.Properties.ContainsKey("what_is_new"))
						{
							Application.Current.Properties["what_is_new"] = JsonConvert.DeserializeObject<UpdateText>(result).WhatNew;
						}
						else
						{
							Application.Current.Properties.TryAdd("what_is_new",
							JsonConvert.DeserializeObject<UpdateText>(result).WhatNew);
						}

						// TryAdd is enough because this branch runs only when the key is absent.
						Application.Current.Properties.TryAdd("ver_update_date",
						DateTime.Now.ToString("dd-MM-yyyy"));
						Application.Current.SavePropertiesAsync();
					}
				}
			}
			catch (System.Exception Ex)
			{
				// Failures in fetching, parsing or storing end here, so callers never see them.
				NativeHelper.LogException(nameof(setUpdateTextAsync), Ex);
			}
			#endregion
		}
	}
}
