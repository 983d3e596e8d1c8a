/*
 * The settings sync and the small helpers of Process.Data. MainSync posts the device to the
 * backend's mainsync endpoint, stores every setting of the reply in Application.Current.Properties,
 * stamps LocalServerdate and hands the reply's counter list to Database.StartSync. CheckSync asks
 * the checksync endpoint whether an update or a mode is pending and flags WithUpdate and WithMode,
 * which the SyncCheck mode then reads. UpdateToken sends the push token to the backend. A failed
 * post changes nothing.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RailApp.Services;

namespace RailApp.Helpers
{
	public partial class Process
	{
		/// <summary>
		/// Mode numbers of the metro history screen.
		/// </summary>
		public enum CallAction
		{
			GET_METRO_HISTORY = 211,
			DELETE_BY_ID = 248
		}

		/// <summary>
		/// The backend address the sync starts from, before siteUrlValue is known.
		/// </summary>
		const string syncUrlValue = "http://api.raillinks.example/api/rail3x/";

		public static string Data(int mode)
		{
			return Data(mode, "");
		}

		public static void MainSync()
		{
			try
			{
				DateTime syncDate;
				var request = SyncRequest(out syncDate);
				string reply = RailPost.PostData(syncUrlValue + "mainsync", "", "", "", "POST", JsonConvert.SerializeObject(request), false, true, SyncTimeout());
				if (string.IsNullOrEmpty(reply) || reply == "Error")
				{
					return;
				}
				// ServerDate may come as ISO text or in the app's own dd-MM-yyyy HH:mm:ss form.
				var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, DateFormatString = "dd-MM-yyyy HH:mm:ss" };
				var root = JsonConvert.DeserializeObject<JObject>(reply, settings);
				if (root == null || root["Status"] == null || !root["Status"].Value<bool>() || !(root["Data"] is JObject data))
				{
					return;
				}
				lock (Application.Current.locker)
				{
					if (data["Settings"] is JObject values)
					{
						foreach (var item in values.Properties())
						{
							Application.Current.Properties[item.Name] = item.Value.Type == JTokenType.String ? item.Value.Value<string>() : item.Value.ToString(Formatting.None);
						}
					}
					Application.Current.Properties["LocalServerdate"] = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
				}
				if (data["Sync"] is JObject sync)
				{
					var response = sync.ToObject<ResponseWrapper>(JsonSerializer.Create(settings));
					Database.StartSync(request.DeviceId, request.DeviceType, false, response, syncDate);
				}
				Application.Current.SavePropertiesAsync();
			}
			catch (Exception ex)
			{
				NativeHelper.LogException("MainSync", ex);
			}
		}

		public static void CheckSync()
		{
			try
			{
				DateTime syncDate;
				var request = SyncRequest(out syncDate);
				string reply = RailPost.PostData(syncUrlValue + "checksync", "", "", "", "POST", JsonConvert.SerializeObject(request), false, true, SyncTimeout());
				if (string.IsNullOrEmpty(reply) || reply == "Error")
				{
					return;
				}
				var root = JObject.Parse(reply);
				if (root["Status"] == null || !root["Status"].Value<bool>() || !(root["Data"] is JObject data))
				{
					return;
				}
				// "0" or nothing means no update and no mode; a flag already set stays until a
				// sync clears it.
				string withUpdate = data["WithUpdate"] != null ? data["WithUpdate"].ToString() : "";
				string withMode = data["WithMode"] != null ? data["WithMode"].ToString() : "";
				lock (Application.Current.locker)
				{
					if (withUpdate == "1")
					{
						Application.Current.Properties["WithUpdate"] = "1";
					}
					if (!string.IsNullOrEmpty(withMode) && withMode != "0")
					{
						Application.Current.Properties["WithMode"] = withMode;
					}
				}
				Application.Current.SavePropertiesAsync();
			}
			catch (Exception ex)
			{
				NativeHelper.LogException("CheckSync", ex);
			}
		}

		/// <summary>
		/// The device and the date of the data it holds, which is RailServerdate, or
		/// DateTime.MinValue when the device has none yet.
		/// </summary>
		static RequestWrapper SyncRequest(out DateTime syncDate)
		{
			syncDate = DateTime.MinValue;
			if (Application.Current.Properties.ContainsKey("RailServerdate"))
			{
				string railServerdate = Application.Current.Properties["RailServerdate"].ToString();
				if (!DateTime.TryParseExact(railServerdate, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out syncDate))
				{
					DateTime.TryParse(railServerdate, out syncDate);
				}
			}
			var request = new RequestWrapper();
			request.DeviceId = Application.Current.Properties.ContainsKey("deviceIdValue") ? Application.Current.Properties["deviceIdValue"].ToString() : "";
			request.DeviceType = SyncDeviceType();
			if (syncDate != DateTime.MinValue)
			{
				request.SyncDate = syncDate;
			}
			return request;
		}

		static int SyncDeviceType()
		{
			string platform = Application.Current.Properties.ContainsKey("platformValue") ? Application.Current.Properties["platformValue"].ToString() : "";
			return platform == "Window" ? 3 : (platform == "iOS" ? 2 : (platform == "Android" ? 1 : 0));
		}

		static int SyncTimeout()
		{
			int timeout = 90;
			if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
			{
				int.TryParse(Application.Current.Properties["GlobalTimeout"].ToString(), out timeout);
			}
			return timeout > 0 ? timeout : 90;
		}

		/// <summary>
		/// Sends the push token with the device to the backend's updatetoken endpoint. Nothing is
		/// sent before the first sync has stored siteUrlValue.
		/// </summary>
		public static void UpdateToken(string token)
		{
			try
			{
				if (Application.Current != null && Application.Current.Properties.ContainsKey("siteUrlValue"))
				{
					var wrapper = new MainWrapper();
					wrapper.DeviceId = Application.Current.Properties.ContainsKey("deviceIdValue") ? Application.Current.Properties["deviceIdValue"].ToString() : "";
					wrapper.DeviceType = SyncDeviceType();
					wrapper.Token = token;
					RailPost.PostData(Application.Current.Properties["siteUrlValue"].ToString() + "updatetoken", "", "", "", "POST", JsonConvert.SerializeObject(wrapper), false, true, SyncTimeout());
				}
			}
			catch (Exception ex)
			{
				NativeHelper.LogException("updatetoken", ex);
			}
		}

		/// <summary>
		/// The reply RailApi wrote, or "" when it wrote none.
		/// </summary>
		public static string ContentToString(HttpContent content)
		{
			return content == null ? "" : content.ReadAsStringAsync().Result;
		}

		/// <summary>
		/// True when point lies in the box that start and end span, edges included.
		/// </summary>
		public static bool GeoWithin(GeoLocation point, GeoLocation start, GeoLocation end)
		{
			if (point == null || start == null || end == null)
			{
				return false;
			}
			return point.Latitude >= Math.Min(start.Latitude, end.Latitude) && point.Latitude <= Math.Max(start.Latitude, end.Latitude)
				&& point.Longitude >= Math.Min(start.Longitude, end.Longitude) && point.Longitude <= Math.Max(start.Longitude, end.Longitude);
		}

		/// <summary>
		/// Distance in km between two points.
		/// </summary>
		public static double FindNearestLocation(double lat1, double lon1, double lat2, double lon2)
		{
			return SqlOperation.GeoCodeCalc.CalcDistance(lat1, lon1, lat2, lon2, SqlOperation.GeoCodeCalcMeasurement.Kilometers);
		}
	}
}
