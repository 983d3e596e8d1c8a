/*
 * The parts of Process that reach outside the settings sync: the cab providers near a point, a PNR
 * status handed over by a push message, and the screen a deep link or a notification asks for.
 */
using System;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RailApp.Droid;
using RailApp.Services;

namespace RailApp.Helpers
{
	public partial class Process
	{
		/// <summary>
		/// Asks one provider ("Ola" or "Uber") for its cab types near the point and their waiting
		/// times. Ola answers categories, code and message; Uber answers products, whose times come
		/// from its time estimates. Returns null when the provider does not answer.
		/// </summary>
		public static CabResult ProcessCabLocation(string provider, double latitude, double longitude)
		{
			try
			{
				string lat = latitude.ToString(CultureInfo.InvariantCulture);
				string lon = longitude.ToString(CultureInfo.InvariantCulture);
				if (provider == "Ola")
				{
					string reply = RailPost.PostData("https://devapi.olacabs.com/v1/products?pickup_lat=" + lat + "&pickup_lng=" + lon);
					return reply == "Error" || string.IsNullOrEmpty(reply) ? null : JsonConvert.DeserializeObject<CabResult>(reply);
				}
				string products = RailPost.PostData("https://api.uber.com/v1.2/products?latitude=" + lat + "&longitude=" + lon);
				if (products == "Error" || string.IsNullOrEmpty(products))
				{
					return null;
				}
				var result = JsonConvert.DeserializeObject<CabResult>(products);
				string times = RailPost.PostData("https://api.uber.com/v1.2/estimates/time?start_latitude=" + lat + "&start_longitude=" + lon);
				if (result.products != null && times != "Error" && !string.IsNullOrEmpty(times))
				{
					var estimates = JObject.Parse(times)["times"] as JArray;
					foreach (var product in result.products)
					{
						foreach (var estimate in estimates ?? new JArray())
						{
							if ((string)estimate["display_name"] == product.display_name)
							{
								product.eta = (int)Math.Ceiling((double)estimate["estimate"] / 60);
							}
						}
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				NativeHelper.LogException("cablocation", ex);
				return null;
			}
		}

		/// <summary>
		/// Takes a PNR status that came without the user asking (a push message, or the test
		/// booking), keeps it with the saved PNRs unless it is a test, and tells the user through a
		/// notification that opens the PNR.
		/// </summary>
		public static void ProcessPnrStatus(string pnr, string pnrStatusJson, bool isTest)
		{
			try
			{
				var pnrStatus = JsonConvert.DeserializeObject<RestPnrStatus>(pnrStatusJson);
				if (!isTest)
				{
					Data((int)RequestMode.SavePnr, pnrStatusJson);
				}
				string current = "";
				if (pnrStatus.StatusList != null)
				{
					foreach (var status in pnrStatus.StatusList)
					{
						current += (current.Length > 0 ? ", " : "") + status.Status.Trim();
					}
				}
				NativeHelper.LocalSchedule(DateTime.Now, "PNR " + pnr + " " + pnrStatus.TrainName, "Current status: " + current, "pnrnumber", pnr);
			}
			catch (Exception ex)
			{
				NativeHelper.LogException("pnrstatus", ex);
			}
		}

		/// <summary>
		/// Opens the screen a deep link or a notification names: "4" metro, "5" PNR status, "6" train
		/// enquiry, "7" fare enquiry, "8" seat availability.
		/// </summary>
		public static void ProcessPushStatus(string component)
		{
			Android.Support.V4.App.Fragment fragment = null;
			switch (component)
			{
				case "4": fragment = Droid.Fragments.Metro.MetroMainFragment.newInstance(null); break;
				case "5": fragment = Droid.Fragments.PNR.PNR.newInstance(null); break;
				case "6": fragment = Droid.Fragments.SearchTrains.FindTrain.newInstance(null); break;
				case "7": fragment = Droid.Fragments.FareEnquiry.FareEnquiryMain.newInstance(null); break;
				case "8": fragment = Droid.Fragments.SeatAvailability.Availability.newInstance(null); break;
			}
			if (fragment != null && MainActivity.Current != null)
			{
				MainActivity.Current.RunOnUiThread(() => MainActivity.bringFragment(MainActivity.Current, fragment, true));
			}
		}
	}
}
