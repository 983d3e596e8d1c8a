/*
 * Handles every request from the app's screens through one static entry point: an integer mode
 * picks a branch, and a string payload, usually JSON, carries the input. Each branch leaves its
 * answer in one string, usually JSON, and that string is returned, or the empty string when
 * nothing was produced. Branches read their settings from the shared
 * Application.Current.Properties store, which the sync modes fill and refresh: the backend
 * address, timeouts, retry counts and scraping switches. Online lookups for booking status, fares,
 * seats, live running and exceptional trains can first fetch a railway page, URL-encode it, and
 * then forward it to the backend or parse it through RailApi, caching results in the local
 * Database. Most other branches are thin wrappers over Database and NativeHelper, and most network
 * branches end by logging the request and reply through NativeHelper.LogFireAnalytics.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using Newtonsoft.Json;
using RailApp.Services;
using static RailApp.Services.Enums;

namespace RailApp.Helpers
{
	public partial class Process
	{

		/// <summary>
		/// Dispatches one request. mode is compared with RequestMode members cast to int, so a
		/// value that matches no branch falls through and returns the empty string. Exceptions
		/// inside a branch are logged and swallowed, so callers get whatever grabbed held when the
		/// failure happened, often the empty string. The method is synchronous: RailApi tasks are
		/// waited on with .Result, so the calling thread is blocked for the whole page fetch,
		/// retries and backend call. The holiday live-status modes call this method again with
		/// TrainRoute to get route data.
		/// </summary>
		public static string Data(int mode, string data)
		{

			// The single reply for every branch. Each branch writes into it, and it is returned at
			// the end; FetchFare with an empty history is the only branch that returns early.
			string grabbed = "";
            // Defaults used when the matching setting keys are absent. timeout 90 is passed to
            // RailPost.PostData, and retry 1 means one attempt in each page-fetch loop. cycle,
            // trainScrapping and mntesScrapping at 1 leave the page fetch switched on. A branch
            // often overwrites timeout twice, first with a lookup-specific value and then with
            // GlobalTimeout, so a later call in the same branch uses the last value read.
            int timeout = 90;
            int retry = 1;
            int cycle = 1;
            int trainScrapping = 1;
		    int mntesScrapping = 1;
		    // Read once for the analytics calls. A missing key gives the empty string instead of
		    // an exception, unlike most indexer reads further down.
		    var osVersionValue = Application.Current.Properties.ContainsKey("osVersionValue") ? Application.Current.Properties["osVersionValue"].ToString() : "";
            var appVersionValue = Application.Current.Properties.ContainsKey("appVersionValue") ? Application.Current.Properties["appVersionValue"].ToString() : "";

		    // A settings store that has entries but no backend address triggers a full MainSync
		    // before any other mode, so the siteUrlValue reads below find a value. An empty store
		    // skips this step. SyncCheck and Init are excluded because they run their own sync
		    // logic.
		    if (mode != (int)RequestMode.SyncCheck && mode != (int)RequestMode.Init &&
		        Application.Current.Properties.Count > 0 &&
		        !Application.Current.Properties.ContainsKey("siteUrlValue"))
		    {
		        MainSync();
		    }


            // Returns one of three strings. "1" means an update is flagged or the backend address
            // is still missing, "0" means no sync is needed or the check failed, and "2" means the
            // stored server date is older than the allowed window.
            if (mode == (int)RequestMode.SyncCheck)
			{
				try
				{
				    // CheckSync runs first, so the WithUpdate, siteUrlValue and WithMode keys
				    // tested below reflect its outcome.
				    CheckSync();
					if (Application.Current.Properties.ContainsKey("WithUpdate") ||
						!Application.Current.Properties.ContainsKey("siteUrlValue"))
					{
						// WithToken ends up as "1" either way. An existing key is overwritten
						// through the indexer and a new one is added with TryAdd, because the
						// store is a concurrent dictionary.
						if (Application.Current.Properties.ContainsKey("WithToken"))
						{
							Application.Current.Properties["WithToken"] = "1";
						}
						else
						{
							Application.Current.Properties.TryAdd("WithToken", "1");
						}
						grabbed = "1";
					}
					else if (Application.Current.Properties.ContainsKey("WithMode"))
					{
						grabbed = "0";
					}
					else
					{
						// date1 stays at DateTime.MinValue when LocalServerdate is absent, but the
						// second condition of the test below already returns "0" in that case.
						DateTime date1 = DateTime.MinValue;
						if (Application.Current.Properties.ContainsKey("LocalServerdate"))
						{
							// The stored server date is expected as dd-MM-yyyy HH:mm:ss. Any other
							// text falls back to DateTime.Parse with the current culture, which
							// throws on unreadable text; the catch then answers "0".
							if (!DateTime.TryParseExact(Application.Current.Properties["LocalServerdate"].ToString(), "dd-MM-yyyy HH:mm:ss", null, DateTimeStyles.None, out date1))
							{
								date1 = DateTime.Parse(Application.Current.Properties["LocalServerdate"].ToString());
							}
						}
						// Allowed age of the last sync, in minutes. It is 70 by default; otherwise
						// SyncTime is taken as hours, converted to minutes, plus ten. Example:
						// SyncTime 2 gives 2 * 60 + 10 = 130.
						var iDiffMin = 70;
						if (Application.Current.Properties.ContainsKey("SyncTime"))
						{
							iDiffMin = (System.Convert.ToInt32(Application.Current.Properties["SyncTime"].ToString()) * 60) + 10;
						}
						// Now is taken as UTC plus 330 minutes (5 h 30 min), the same offset used
						// for every timestamp this method writes, so it lines up with the stored
						// server date. The absolute value treats a future stored date the same as
						// a past one. Example: stored 10:00, now 11:30 and a window of 70 gives a
						// gap of 90 minutes, which is not under 70, so "2" is returned.
						if (System.Math.Abs((DateTime.UtcNow.AddMinutes(330) - date1).TotalMinutes) < iDiffMin || !Application.Current.Properties.ContainsKey("LocalServerdate"))
						{
							grabbed = "0";
						}
						else
						{
							grabbed = "2";
						}
					}
				}
				catch (System.Exception ex)
				{
                    // Any failure here, including a non-numeric SyncTime, reports "0", so a broken
                    // setting never asks for a sync.
                    NativeHelper.LogException("CallSync", ex);
					grabbed = "0";
				}
			}
			else if (mode == (int)RequestMode.Init)
			{
				try
				{
				    // "1" and "2" are the two SyncCheck answers that ask for a sync. Passing
				    // either one here runs MainSync before the settings are copied, so the reply
				    // holds freshly synced values.
				    if (data == "1" || data == "2")
					{
				        MainSync();
					}


				    // Snapshot of the settings store sent back to the UI as JSON. Each field is
				    // copied only when its key exists, so absent keys keep the wrapper's own
				    // defaults.
				    var hProcessWrapper = new DataWrapper();
					// With an empty store, the reply is a serialized empty string instead of an
					// object, so callers must handle both shapes.
					if (Application.Current.Properties.Count > 0)
					{
						// Identity, endpoint and scraping fields are copied as plain strings. The
						// numeric fields further down are parsed.
						if (Application.Current.Properties.ContainsKey("deviceIdValue"))
						{
						    hProcessWrapper.deviceIdValue = Application.Current.Properties["deviceIdValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("platformValue"))
						{
						    hProcessWrapper.platformValue = Application.Current.Properties["platformValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("modelValue"))
						{
						    hProcessWrapper.modelValue = Application.Current.Properties["modelValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("osVersionValue"))
						{
						    hProcessWrapper.osVersionValue = Application.Current.Properties["osVersionValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("appVersionValue"))
						{
						    hProcessWrapper.appVersionValue = Application.Current.Properties["appVersionValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("siteUrlValue"))
						{
						    hProcessWrapper.siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("storeapp_version"))
						{
						    hProcessWrapper.storeapp_version = Application.Current.Properties["storeapp_version"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("complaintUrl"))
						{
						    hProcessWrapper.complaintUrl = Application.Current.Properties["complaintUrl"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("complaintTrackUrl"))
						{
						    hProcessWrapper.complaintTrackUrl = Application.Current.Properties["complaintTrackUrl"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("scrappingValue"))
						{
						    hProcessWrapper.scrappingValue = Application.Current.Properties["scrappingValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("cric_siteurlValue"))
						{
						    hProcessWrapper.cric_siteurlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("metro_siteurlValue"))
						{
						    hProcessWrapper.metro_siteurlValue = Application.Current.Properties["metro_siteurlValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("RailServerdate"))
						{
						    hProcessWrapper.RailServerdate = Application.Current.Properties["RailServerdate"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("ARPValue"))
						{
						    hProcessWrapper.ARPValue = Application.Current.Properties["ARPValue"].ToString();
						}
						// The WithMode value is exposed as CurrentMode in this one reply. The lock
						// block below removes the key afterwards, so the mode is reported only
						// once.
						if (Application.Current.Properties.ContainsKey("WithMode"))
						{
							hProcessWrapper.CurrentMode = Application.Current.Properties["WithMode"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("RailScrapping"))
						{
						    hProcessWrapper.RailScrapping = Application.Current.Properties["RailScrapping"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("TrainScrapping"))
						{
						    hProcessWrapper.TrainScrapping = Application.Current.Properties["TrainScrapping"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
						    hProcessWrapper.MntesScrapping = Application.Current.Properties["MntesScrapping"].ToString();
						}
						// Numeric settings go through int.Parse. A non-numeric stored value
						// throws, is logged as InitialSync and leaves grabbed empty, so the UI
						// then gets no settings at all.
						if (Application.Current.Properties.ContainsKey("AdStart"))
						{
						    hProcessWrapper.AdStart = int.Parse(Application.Current.Properties["AdStart"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("AdIncrement"))
						{
						    hProcessWrapper.AdIncrement = int.Parse(Application.Current.Properties["AdIncrement"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("ConcessionCheck"))
						{
						    hProcessWrapper.ConcessionCheck = int.Parse(Application.Current.Properties["ConcessionCheck"].ToString());
						}
						// These two URL settings fall back to the empty string instead of keeping
						// the wrapper default, so the UI always sees them as strings.
						if (Application.Current.Properties.ContainsKey("PushEnableUrl"))
						{
						    hProcessWrapper.PushEnableUrl = Application.Current.Properties["PushEnableUrl"].ToString();
						}
						else
						{
							hProcessWrapper.PushEnableUrl = "";
						}
						if (Application.Current.Properties.ContainsKey("ApiCaptchaUrl"))
						{
						    hProcessWrapper.ApiCaptchaUrl = Application.Current.Properties["ApiCaptchaUrl"].ToString();
						}
						else
						{
							hProcessWrapper.ApiCaptchaUrl = "";
						}
						// Setting keys and wrapper fields are named differently from here on:
						// GlobalTimeout fills globalTimeout, GlobalRetry fills retry, and the rest
						// follow the same lower-camel pattern.
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							hProcessWrapper.globalTimeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("GlobalRetry"))
						{
							hProcessWrapper.retry = int.Parse(Application.Current.Properties["GlobalRetry"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("ReviewRetry"))
						{
							hProcessWrapper.reviewRetry = int.Parse(Application.Current.Properties["ReviewRetry"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("PnrTimeout"))
						{
							hProcessWrapper.pnrTimeout = int.Parse(Application.Current.Properties["PnrTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("PnrRetry"))
						{
							hProcessWrapper.pnrRetry = int.Parse(Application.Current.Properties["PnrRetry"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("SeatTimeout"))
						{
							hProcessWrapper.seatTimeout = int.Parse(Application.Current.Properties["SeatTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("SeatRetry"))
						{
							hProcessWrapper.seatRetry = int.Parse(Application.Current.Properties["SeatRetry"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("FareTimeout"))
						{
							hProcessWrapper.fareTimeout = int.Parse(Application.Current.Properties["FareTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("FareRetry"))
						{
							hProcessWrapper.fareRetry = int.Parse(Application.Current.Properties["FareRetry"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("LivestatusTimeout"))
						{
							hProcessWrapper.livestatusTimeout = int.Parse(Application.Current.Properties["LivestatusTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("LivestatusRetry"))
						{
							hProcessWrapper.livestatusRetry = int.Parse(Application.Current.Properties["LivestatusRetry"].ToString());
						}
						grabbed = JsonConvert.SerializeObject(hProcessWrapper);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(string.Empty);
					}
					// The removal runs under the shared Application.Current.locker. The removed
					// value is discarded, and a missing key only makes TryRemove return false.
					lock (Application.Current.locker)
					{
						object val = "";
						var removed = Application.Current.Properties.TryRemove("WithMode", out val);
					}
					// Persists the removal. The returned task is not awaited, so saving may still
					// be running when the method returns.
					Application.Current.SavePropertiesAsync();
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("InitialSync", ex);
				}
			}
			else if (mode == (int)RequestMode.Pnr || mode == (int)RequestMode.GetPnr || mode == (int)RequestMode.SaveAutoPnr ||
			    mode == (int)RequestMode.SaveAutoCancelPnr)
			{
				// Booking-status lookup shared by four modes. Flow: optionally fetch the railway
				// page with retries, wrap it with device details in a mode=pnrstatus request, send
				// that to the backend or parse it locally through RailApi, then fill missing
				// journey fields from the local Database and save the result as a pnrstatus row.
				try
				{
					if (NativeHelper.HasConnection())
					{
						if (Application.Current.Properties.ContainsKey("RailScrapping"))
						{
							// RailScrapping switches the on-device page fetch for booking, fare
							// and seat lookups. 0 or a negative value skips the fetch and leaves
							// content null, so the backend is asked without page HTML.
							cycle = System.Convert.ToInt32(Application.Current.Properties["RailScrapping"].ToString());
						}
						// platformValue and deviceIdValue are read with the indexer. A store
						// without them throws here, and the outer catch logs it and returns the
						// empty string.
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						// Platform name to numeric device type: Window 3, iOS 2, Android 1,
						// anything else 0. Every branch that talks to the backend repeats this
						// mapping.
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						// Both push tokens default to the empty string when the device has not
						// stored them yet.
						var registrationToken = Application.Current.Properties.ContainsKey("RegistrationToken") ? Application.Current.Properties["RegistrationToken"].ToString() : string.Empty;
						var apnsDeviceToken = Application.Current.Properties.ContainsKey("APNSDeviceToken") ? Application.Current.Properties["APNSDeviceToken"].ToString() : string.Empty;
						// The dotted app version becomes an integer by dropping the dots, so 1.2.3
						// becomes 123. This is the number compared with a URL record's
						// LocalParsing below. A missing key gives 0, and a version with a
						// non-digit part throws.
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						string content = null;
						// Stays 0 unless a stored URL record sets it, and 0 always sends the
						// request to the backend.
						int ? localParsing = 0;
						var PnrDataValue = "";
						if (cycle > 0)
						{
							var pnrUrlValue = "";
							if (Application.Current.Properties.ContainsKey("pnrUrlValue"))
							{
								pnrUrlValue = Application.Current.Properties["pnrUrlValue"].ToString();
							}
							// Built-in request defaults: POST to the railway enquiry site with
							// matching Referer, Host and Origin headers and a fixed form body. A
							// stored RailwayUrl record for this lookup replaces every one of them,
							// so the target and body can change without an app update.
							var referer = "http://www.indianrail.gov.in/";
							var host = "www.indianrail.gov.in";
							var origin = "http://www.indianrail.gov.in";
							var method = "POST";
							PnrDataValue = string.Format("lccp_pnrno1={0}&lccp_cap_value={1}&lccp_capinp_value={2}&submit={3}", data, "24357", "24357", "Please Wait...");
							// URL records are looked up by the enum member's name as a string, so
							// RailwayUrls.PnrUrl finds the record stored under PnrUrl.
							var urlTypeValue = RailwayUrls.PnrUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								// The record's Url and Data are format strings in which {0}
								// receives the booking number. A template that uses a higher
								// placeholder throws FormatException into the outer catch.
								pnrUrlValue = string.Format(railwayUrlValue.Url, data);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								PnrDataValue = string.Format(railwayUrlValue.Data, data);
							}
							// PnrTimeout and PnrRetry govern only the page fetch. The backend call
							// later switches to GlobalTimeout when that key exists.
							if (Application.Current.Properties.ContainsKey("PnrTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["PnrTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("PnrRetry"))
							{
								retry = int.Parse(Application.Current.Properties["PnrRetry"].ToString());
							}
							// Retry loop that stops at the first reply that is not null, not empty
							// and not the literal Error. Example: retry 3 with two failed attempts
							// keeps the third reply. If every attempt fails, content holds the
							// last failure.
							for (int i = 0; i < retry; i++)
							{
								// A URL containing /emptyresponse skips the network and uses the
								// text Empty, which counts as success and ends the loop on the
								// first pass.
								if (pnrUrlValue.Contains("/emptyresponse"))
								{
									content = "Empty";
								}
								else
								{
									content = RailPost.PostData(pnrUrlValue, referer, host, origin, method, PnrDataValue, false, false, timeout);
								}
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							// The page is URL-encoded because it becomes the value of the html
							// field in a form body. Encoding also keeps & and = out of it, which
							// the dictionary split for RailApi depends on. UrlEncode returns null
							// for null, so a skipped fetch stays null.
							content = WebUtility.UrlEncode(content);
						}
						// siteUrlValue is the app backend address that receives every forwarded
						// request in this branch. It is read with the indexer, so it must exist.
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (string.IsNullOrEmpty(PnrDataValue))
						{
							PnrDataValue = "local=1";
						}
						// The backend request: mode=pnrstatus with device id, device type, app
						// version and both tokens, plus the encoded page in html. When no fetch
						// happened, content is null and string.Format writes nothing for it, so
						// html is sent empty.
						PnrDataValue = string.Format("mode=pnrstatus&PnrNumber={0}&DeviceId={1}&DeviceType={2}&DeviceVersion={3}&DeviceToken={4}&GcmToken={5}&html={6}", data, deviceIdValueString, deviceTypeInt, appVersionValue, registrationToken, apnsDeviceToken, content);
						if (string.IsNullOrEmpty(content) || content == "Error")
						{
							if (mode == (int)RequestMode.SaveAutoPnr)
							{
								grabbed = "Error";
							}
							else
							{
								// Without a usable page, modes other than SaveAutoPnr rebuild the
								// body from the locally saved row for this booking. With a row, it
								// is converted to the RestPnrStatus shape and sent as json with
								// PnrData=1. Without one, only PnrData=1 and the device fields go
								// out. This body carries no html, DeviceVersion or GcmToken.
								var aPnrStatus = Database.PnrStatusByNumber(data);
								if (aPnrStatus != null)
								{
									var PnrRecord = new RestPnrStatus();
									// Numeric columns of the stored row are turned back into
									// strings for the REST shape.
									PnrRecord.Pnr = aPnrStatus.Pnr.ToString();
									PnrRecord.Number = aPnrStatus.Number.ToString();
									PnrRecord.Pantry = aPnrStatus.Pantry.ToString();
									PnrRecord.IsAuto = Convert.ToInt32(aPnrStatus.IsAuto);
									PnrRecord.TrainName = aPnrStatus.TrainName;
									PnrRecord.Date = aPnrStatus.Date;
									PnrRecord.FromStation = aPnrStatus.FromStation;
									PnrRecord.ToStation = aPnrStatus.ToStation;
									PnrRecord.Classs = aPnrStatus.Classs;
									PnrRecord.ClassName = aPnrStatus.ClassName;
									PnrRecord.ChartPrepair = aPnrStatus.ChartPrepair;
									// Boarding and destination codes are taken from the row's
									// FromStation and ToStation, and the boarding date from its
									// journey Date.
									PnrRecord.BoardingCode = aPnrStatus.FromStation;
									PnrRecord.BoardingName = aPnrStatus.BoardingName;
									PnrRecord.BoardingDate = aPnrStatus.Date;
									PnrRecord.BoardingTime = aPnrStatus.BoardingTime;
									PnrRecord.DepartureHaltTime = aPnrStatus.DepartureHaltTime;
									PnrRecord.DeparturePlatform = aPnrStatus.DeparturePlatform;
									PnrRecord.DestinationCode = aPnrStatus.ToStation;
									PnrRecord.DestinationName = aPnrStatus.DestinationName;
									PnrRecord.ArrivalDate = aPnrStatus.ArrivalDate;
									PnrRecord.ArrivalTime = aPnrStatus.ArrivalTime;
									PnrRecord.ArrivalHaltTime = aPnrStatus.ArrivalHaltTime;
									PnrRecord.ArrivalPlatform = aPnrStatus.ArrivalPlatform;
									PnrRecord.CoachPosition = aPnrStatus.CoachPosition;
									PnrRecord.TotalFare = aPnrStatus.TotalFare;
									PnrRecord.TrainType = aPnrStatus.TrainType;
									PnrRecord.TravelDistance = aPnrStatus.TravelDistance;
									PnrRecord.Status = aPnrStatus.Status;
									PnrRecord.BookingStatus = aPnrStatus.BookingStatus;
									PnrRecord.Detail = aPnrStatus.Detail;
									PnrRecord.LastRefreshed = aPnrStatus.LastRefreshed;
									PnrRecord.SeatDetail = aPnrStatus.SeatDetail;
									// StatusList is stored as a JSON string and is deserialized
									// back into the list. An empty column leaves the list unset.
									if (!string.IsNullOrEmpty(aPnrStatus.StatusList))
									{
										PnrRecord.StatusList = JsonConvert.DeserializeObject<List<CurrentStatus>>(aPnrStatus.StatusList);
									}
									var aPnrRecord = JsonConvert.SerializeObject(PnrRecord);
									// {4} holds the mode name and {5} the registration token, so
									// the arguments are not in placeholder order. The json value
									// is placed into the form body as it is, not URL-encoded.
									PnrDataValue = string.Format("mode={4}&PnrNumber={0}&PnrData=1&DeviceId={1}&DeviceType={2}&json={3}&DeviceToken={5}", data, deviceIdValueString, deviceTypeInt, aPnrRecord, "pnrstatus", registrationToken);
								}
								else
								{
									PnrDataValue = string.Format("mode={3}&PnrNumber={0}&PnrData=1&DeviceId={1}&DeviceType={2}&DeviceToken={4}", data, deviceIdValueString, deviceTypeInt, "pnrstatus", registrationToken);
								}
							}
						}
						// IsAuto tells the backend which kind of request this is: 1 for GetPnr, 2
						// for SaveAutoPnr, and absent for Pnr and SaveAutoCancelPnr.
						if (mode == (int)RequestMode.GetPnr)
						{
							PnrDataValue += "&IsAuto=1";
						}
						else if (mode == (int)RequestMode.SaveAutoPnr)
						{
							PnrDataValue += "&IsAuto=2";
						}

						// From here the backend call uses GlobalTimeout when set, otherwise
						// whatever timeout the page fetch last used.
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						var apiCaptchaUrl = "";
						if (Application.Current.Properties.ContainsKey("ApiCaptchaUrl"))
						{
							apiCaptchaUrl = Application.Current.Properties["ApiCaptchaUrl"].ToString();
						}
						// Chooses the parser. The backend handles the request unless the URL
						// record allows local parsing for this build and there is page content and
						// a captcha service address. localParsing acts as the lowest app version
						// code allowed to parse locally. Example: with the value 120 and app code
						// 123 the request goes to RailApi; with 130 it goes to the backend; with 0
						// it always goes to the backend.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content) || string.IsNullOrEmpty(apiCaptchaUrl))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", PnrDataValue, false, false, timeout);
						}
						else
						{
							// The form body becomes a dictionary for RailApi by splitting on & and
							// then on =. Every pair must contain an = and every key must be
							// unique, since a missing value throws on a[1] and ToDictionary throws
							// on a repeated key.
							var pnrStatusDataDictionary = PnrDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							// Every RailApi request built this way also carries langcode=en.
							pnrStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(pnrStatusDataDictionary);
							railApi.apiCaptchaUrl = apiCaptchaUrl;
							// .Result blocks until RailApi finishes. The response Content is
							// turned into the reply string by ContentToString.
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						try
						{
							// The reply is cached only when it is neither empty nor Error and
							// parses as a PnrRootObject with Data. A reply that is not JSON throws
							// into the inner catch, which logs it and leaves grabbed as the server
							// sent it.
							if (grabbed != "" && grabbed != "Error")
							{
								var pnrDataRoot = JsonConvert.DeserializeObject<PnrRootObject>(grabbed);
								if (pnrDataRoot.Data != null)
								{
									var pnrData = pnrDataRoot.Data;
									// If boarding date, arrival date or arrival platform is
									// missing, the journey details are looked up in the local
									// Database by train number, date, class, stations and status
									// list, and the reply is re-serialized with them.
									if (string.IsNullOrEmpty(pnrData.BoardingDate) || string.IsNullOrEmpty(pnrData.ArrivalDate) || string.IsNullOrEmpty(pnrData.ArrivalPlatform))
									{
										var searchResult = Database.GetPnrDetail(pnrData.Number, pnrData.Date, pnrData.Classs, pnrData.FromStation, pnrData.ToStation, pnrData.StatusList);
										if (searchResult != null)
										{
											// Each field falls back when the lookup lacks it:
											// boarding and destination codes to the plain
											// stations, boarding date to the journey date, coach
											// position to N/A, pantry to -1, and the rest to empty
											// strings. These values replace whatever the server
											// sent for the same fields.
											pnrData.BoardingCode = string.IsNullOrEmpty(searchResult.BoardingCode) ? searchResult.FromStation : searchResult.BoardingCode;
											pnrData.BoardingName = string.IsNullOrEmpty(searchResult.BoardingName) ? string.Empty : searchResult.BoardingName;
											pnrData.BoardingDate = string.IsNullOrEmpty(searchResult.BoardingDate) ? pnrData.Date : searchResult.BoardingDate;
											pnrData.BoardingTime = string.IsNullOrEmpty(searchResult.BoardingTime) ? string.Empty : searchResult.BoardingTime;
											pnrData.DeparturePlatform = string.IsNullOrEmpty(searchResult.DeparturePlatform) ? string.Empty : searchResult.DeparturePlatform;
											pnrData.DepartureHaltTime = string.IsNullOrEmpty(searchResult.DepartureHaltTime) ? string.Empty : searchResult.DepartureHaltTime;
											pnrData.DestinationCode = string.IsNullOrEmpty(searchResult.DestinationCode) ? searchResult.ToStation : searchResult.DestinationCode;
											pnrData.DestinationName = string.IsNullOrEmpty(searchResult.DestinationName) ? string.Empty : searchResult.DestinationName;
											pnrData.ArrivalDate = string.IsNullOrEmpty(searchResult.ArrivalDate) ? string.Empty : searchResult.ArrivalDate;
											pnrData.ArrivalTime = string.IsNullOrEmpty(searchResult.ArrivalTime) ? string.Empty : searchResult.ArrivalTime;
											pnrData.ArrivalPlatform = string.IsNullOrEmpty(searchResult.ArrivalPlatform) ? string.Empty : searchResult.ArrivalPlatform;
											pnrData.ArrivalHaltTime = string.IsNullOrEmpty(searchResult.ArrivalHaltTime) ? string.Empty : searchResult.ArrivalHaltTime;
											pnrData.CoachPosition = string.IsNullOrEmpty(searchResult.CoachPosition) ? "N/A" : searchResult.CoachPosition;
											pnrData.Pantry = string.IsNullOrEmpty(searchResult.Pantry) ? "-1" : searchResult.Pantry;
											pnrData.TrainType = string.IsNullOrEmpty(searchResult.TrainType) ? string.Empty : searchResult.TrainType;
											pnrData.TravelDistance = string.IsNullOrEmpty(searchResult.TravelDistance) ? string.Empty : searchResult.TravelDistance;
											// Alarm times are built after the fields above are
											// replaced, so they carry the looked-up boarding and
											// arrival times.
											pnrData.Time = new TimeForAlarm()
											{
												SourceTime = pnrData.BoardingTime,
												DestinationTime = pnrData.ArrivalTime
											};
										}

										// Re-serialized even when the lookup found nothing, so the
										// returned JSON matches the object that is saved below.
										grabbed = JsonConvert.SerializeObject(pnrDataRoot);
									}
									// Converts the reply into the local pnrstatus row. Pnr, Number
									// and Pantry become long through Convert.ToInt64, which throws
									// on non-numeric text; the inner catch then logs and nothing
									// is saved.
									var PnrRecord = new pnrstatus();
									PnrRecord.Pnr = Convert.ToInt64(pnrData.Pnr);
									PnrRecord.Number = Convert.ToInt64(pnrData.Number);
									PnrRecord.Pantry = Convert.ToInt64(pnrData.Pantry);
									PnrRecord.TrainName = pnrData.TrainName;
									// Journey dates arrive as dd-MM-yyyy and are stored as dd MMM,
									// yyyy with en-US month names. The FetchPnr branch parses this
									// stored form back into a DateTime.
									PnrRecord.Date = DateTime.ParseExact(pnrData.Date, "dd-MM-yyyy", null).ToString("dd MMM, yyyy", new CultureInfo("en-US"));
									PnrRecord.ChartPrepair = pnrData.ChartPrepair;
									PnrRecord.Classs = pnrData.Classs;
									PnrRecord.BoardingName = pnrData.BoardingName;
									PnrRecord.DestinationName = pnrData.DestinationName;
									PnrRecord.BoardingTime = pnrData.BoardingTime;
									PnrRecord.ArrivalTime = pnrData.ArrivalTime;
									PnrRecord.FromStation = pnrData.FromStation;
									PnrRecord.ToStation = pnrData.ToStation;
									PnrRecord.DeparturePlatform = pnrData.DeparturePlatform;
									PnrRecord.ArrivalPlatform = pnrData.ArrivalPlatform;
									PnrRecord.TotalFare = pnrData.TotalFare;
									PnrRecord.DepartureHaltTime = pnrData.DepartureHaltTime;
									PnrRecord.ArrivalHaltTime = pnrData.ArrivalHaltTime;
									// An arrival date that already contains a comma is kept as it
									// is. Any other non-empty value is converted from dd-MM-yyyy,
									// and an empty value leaves the column unset.
									if (!string.IsNullOrEmpty(pnrData.ArrivalDate) && pnrData.ArrivalDate.Contains(','))
									{
									    PnrRecord.ArrivalDate = pnrData.ArrivalDate;
									}
									else if (!string.IsNullOrEmpty(pnrData.ArrivalDate))
									{
									    PnrRecord.ArrivalDate = DateTime.ParseExact(pnrData.ArrivalDate, "dd-MM-yyyy", null).ToString("dd MMM, yyyy", new CultureInfo("en-US"));
									}
									PnrRecord.TravelDistance = pnrData.TravelDistance;
									PnrRecord.CoachPosition = pnrData.CoachPosition;
									PnrRecord.TrainType = pnrData.TrainType;
									PnrRecord.ClassName = pnrData.ClassName;
									PnrRecord.SeatDetail = pnrData.SeatDetail;
									var bookingStatusString = "";
									var statusString = "";
									var detailString = "";
									// Passenger statuses are stored twice: the full list as JSON,
									// and three newline-joined summaries of booking status,
									// current status and detail with the trailing newline trimmed.
									// Example: two passengers with booking statuses A and B give
									// A, a newline, then B.
									if (pnrData.StatusList != null && pnrData.StatusList.Count > 0)
									{
										PnrRecord.StatusList = JsonConvert.SerializeObject(pnrData.StatusList);
										foreach (var cStatus in pnrData.StatusList)
										{
											bookingStatusString += cStatus.BookingStatus + "\n";
											statusString += cStatus.Status + "\n";
											detailString += cStatus.Detail + "\n";
										}
										bookingStatusString = bookingStatusString.Trim('\n');
										statusString = statusString.Trim('\n');
										detailString = detailString.Trim('\n');
									}
									PnrRecord.BookingStatus = bookingStatusString;
									PnrRecord.Status = statusString;
									PnrRecord.Detail = detailString;

									if (mode == (int)RequestMode.SaveMarkedPnr)
									{
										PnrRecord.IsAuto = 1;
									}
									else
									{
										// A reply without IsAuto saves 0.
										PnrRecord.IsAuto = pnrData.IsAuto.HasValue ? pnrData.IsAuto.Value : 0;
									}
									// Calendar event id, dest and AutoTracking are reset on every
									// save made through this path.
									PnrRecord.CalendarEventId = 0;
									PnrRecord.dest = "";
									PnrRecord.AutoTracking = "";

									// Without a server timestamp, the refresh time is stamped from
									// the device clock as UTC plus 330 minutes, in the format ddd
									// dd MMM, yyyy HH:mm.
									if (string.IsNullOrEmpty(pnrData.LastRefreshed))
									{
										PnrRecord.LastRefreshed = DateTime.UtcNow.AddMinutes(330).ToString("ddd dd MMM, yyyy HH:mm");
									}
									else
									{
										PnrRecord.LastRefreshed = pnrData.LastRefreshed;
									}
									// The caller receives the server or enriched JSON, not this
									// row; the row only feeds later FetchPnr calls and the offline
									// fallback above.
									Database.SavePnrStatus(PnrRecord);

								}
							}
							if (mode == (int)RequestMode.SaveMarkedPnr && NativeHelper.HasConnection())
							{
								var pnrWrapperValue = new RestPnrWrapper();
								pnrWrapperValue.PNR = data;
								pnrWrapperValue.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
								if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
								{
									timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
								}
								grabbed = RailPost.PostData(siteUrlValue + "updatepnr", "", "", "", "POST", PnrDataValue, false, true, timeout);
								NativeHelper.LogFireAnalytics(mode.ToString(), "updatepnr", osVersionValue, appVersionValue, string.Format("{0}={1}", "PNR", pnrWrapperValue.PNR), grabbed);
							}
						}
						catch (System.Exception ex)
						{
							// Caching failures are logged with the booking number and the raw
							// reply and then ignored, so the reply still reaches the caller.
							NativeHelper.LogException("updatepnr-->" + data + " --> " + grabbed, ex);
						}
						// Logged for every online lookup, failed ones included, together with the
						// raw reply.
						NativeHelper.LogFireAnalytics(mode.ToString(), "pnrstatus", osVersionValue, appVersionValue, string.Format("{0}={1}", "PnrNumber", data), grabbed);
					}
					else
					{
						// Offline reply: a GenericFailure with a user message and a SyncDate
						// stamped as dd-MM-yyyy HH:mm:ss in UTC plus 330 minutes. Most online
						// branches return this same object when HasConnection is false.
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    // Errors outside the caching step, such as a missing setting key, leave
                    // grabbed as it stood at that moment, usually empty.
                    NativeHelper.LogException("Process pnrstatus-->" + data, ex);
				}
			}
			else if (mode == (int)RequestMode.FetchPnr || mode == (int)RequestMode.SaveAutoFetchPnr)
			{
				List<pnrstatus> clientPnrList = null;
				// Lists every saved booking. Each pnrstatus row is converted to the RestPnrStatus
				// shape and wrapped with UI flags and a departure date.
				try
				{
					// A null or empty list falls to the message reply below instead of an empty
					// array.
					clientPnrList = Database.PnrStatusList();
					if (clientPnrList != null && clientPnrList.Count > 0)
					{
						var restPnrList = new List<RestPnrFetch>();
						foreach (pnrstatus client_PNRRecord in clientPnrList)
						{
							var PnrRecord = new RestPnrStatus();
							PnrRecord.Pnr = client_PNRRecord.Pnr.ToString();
							PnrRecord.Number = client_PNRRecord.Number.ToString();
							PnrRecord.Pantry = client_PNRRecord.Pantry.ToString();
							PnrRecord.IsAuto = Convert.ToInt32(client_PNRRecord.IsAuto);
							PnrRecord.TrainName = client_PNRRecord.TrainName;
							PnrRecord.Date = client_PNRRecord.Date;
							PnrRecord.FromStation = client_PNRRecord.FromStation;
							PnrRecord.ToStation = client_PNRRecord.ToStation;
							PnrRecord.Classs = client_PNRRecord.Classs;
							PnrRecord.ClassName = client_PNRRecord.ClassName;
							PnrRecord.ChartPrepair = client_PNRRecord.ChartPrepair;
							PnrRecord.BoardingCode = client_PNRRecord.FromStation;
							PnrRecord.BoardingName = client_PNRRecord.BoardingName;
							PnrRecord.BoardingDate = client_PNRRecord.Date;
							PnrRecord.BoardingTime = client_PNRRecord.BoardingTime;
							PnrRecord.DepartureHaltTime = client_PNRRecord.DepartureHaltTime;
							PnrRecord.DeparturePlatform = client_PNRRecord.DeparturePlatform;
							PnrRecord.DestinationCode = client_PNRRecord.ToStation;
							PnrRecord.DestinationName = client_PNRRecord.DestinationName;
							PnrRecord.ArrivalDate = client_PNRRecord.ArrivalDate;
							PnrRecord.ArrivalTime = client_PNRRecord.ArrivalTime;
							PnrRecord.ArrivalHaltTime = client_PNRRecord.ArrivalHaltTime;
							PnrRecord.ArrivalPlatform = client_PNRRecord.ArrivalPlatform;
							PnrRecord.CoachPosition = client_PNRRecord.CoachPosition;
							PnrRecord.TotalFare = client_PNRRecord.TotalFare;
							PnrRecord.TrainType = client_PNRRecord.TrainType;
							PnrRecord.TravelDistance = client_PNRRecord.TravelDistance;
							PnrRecord.Status = client_PNRRecord.Status;
							PnrRecord.BookingStatus = client_PNRRecord.BookingStatus;
							PnrRecord.Detail = client_PNRRecord.Detail;
							PnrRecord.LastRefreshed = client_PNRRecord.LastRefreshed;
							PnrRecord.SeatDetail = client_PNRRecord.SeatDetail;
							// hasStatus tells the caller whether per-passenger statuses were
							// stored for this booking.
							var hasStatuslist = false;
							if (!string.IsNullOrEmpty(client_PNRRecord.StatusList))
							{
								PnrRecord.StatusList = JsonConvert.DeserializeObject<List<CurrentStatus>>(client_PNRRecord.StatusList);
								hasStatuslist = true;
							}
							var restPnrFetch = new RestPnrFetch();
							restPnrFetch.Data = PnrRecord;
							restPnrFetch.showinfo = false;
							restPnrFetch.showcoach = false;
							restPnrFetch.hasStatus = hasStatuslist;
							//Issue due to js who return the same date time format as server
							var jsDate = client_PNRRecord.Date + " " + client_PNRRecord.BoardingTime;
							DateTime checkDate = DateTime.MinValue;
							if (DateTime.TryParseExact(jsDate, "dd MMM, yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out checkDate))
							{
								restPnrFetch.date = DateTime.ParseExact(jsDate, "dd MMM, yyyy HH:mm", CultureInfo.InvariantCulture);
							}
							if (DateTime.TryParseExact(jsDate, "dd-MM-yyyy HH:mm", null, DateTimeStyles.None, out checkDate))
							{
								restPnrFetch.date = DateTime.ParseExact(jsDate, "dd-MM-yyyy HH:mm", null);
							}
							restPnrList.Add(restPnrFetch);
						}
						// An empty table yields a JSON string message instead of a list, so
						// callers must check which shape came back.
						grabbed = JsonConvert.SerializeObject(restPnrList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No saved PNR available.");
					}
				}
				catch (System.Exception ex)
				{
                    // The whole list is serialized into the log message so the failing row can be
                    // found.
                    NativeHelper.LogException("Fetch_PNR -->" + JsonConvert.SerializeObject(clientPnrList), ex);
				}
			}
			else if (mode == (int)RequestMode.SavePnr || mode == (int)RequestMode.SaveMarkedPnr)
			{
				RestPnrStatus clientPNR = null;
				// Saves a booking supplied by the UI as RestPnrStatus JSON, using the same field
				// mapping as the online lookup. SaveMarkedPnr also forces IsAuto to 1 and reports
				// the booking to the backend.
				try
				{
					// A null payload gives a null clientPNR, and the first field access throws
					// into the catch before anything is saved.
					clientPNR = JsonConvert.DeserializeObject<RestPnrStatus>(data);
					pnrstatus PnrRecord = new pnrstatus();
					PnrRecord.Pnr = Convert.ToInt64(clientPNR.Pnr);
					PnrRecord.Number = Convert.ToInt64(clientPNR.Number);
					PnrRecord.Pantry = Convert.ToInt64(clientPNR.Pantry);
					PnrRecord.TrainName = clientPNR.TrainName;
					// The journey date must be dd-MM-yyyy. Any other format throws and nothing is
					// saved.
					PnrRecord.Date = DateTime.ParseExact(clientPNR.Date, "dd-MM-yyyy", null).ToString("dd MMM, yyyy", new CultureInfo("en-US"));
					PnrRecord.ChartPrepair = clientPNR.ChartPrepair;
					PnrRecord.Classs = clientPNR.Classs;
					PnrRecord.BoardingName = clientPNR.BoardingName;
					PnrRecord.DestinationName = clientPNR.DestinationName;
					PnrRecord.BoardingTime = clientPNR.BoardingTime;
					PnrRecord.ArrivalTime = clientPNR.ArrivalTime;
					PnrRecord.FromStation = clientPNR.FromStation;
					PnrRecord.ToStation = clientPNR.ToStation;
					PnrRecord.DeparturePlatform = clientPNR.DeparturePlatform;
					PnrRecord.ArrivalPlatform = clientPNR.ArrivalPlatform;
					PnrRecord.TotalFare = clientPNR.TotalFare;
					PnrRecord.DepartureHaltTime = clientPNR.DepartureHaltTime;
					PnrRecord.ArrivalHaltTime = clientPNR.ArrivalHaltTime;
					if (!string.IsNullOrEmpty(clientPNR.ArrivalDate) && clientPNR.ArrivalDate.Contains(','))
					{
					    PnrRecord.ArrivalDate = clientPNR.ArrivalDate;
					}
					else if (!string.IsNullOrEmpty(clientPNR.ArrivalDate))
					{
					    PnrRecord.ArrivalDate = DateTime.ParseExact(clientPNR.ArrivalDate, "dd-MM-yyyy", null).ToString("dd MMM, yyyy", new CultureInfo("en-US"));
					}
					PnrRecord.TravelDistance = clientPNR.TravelDistance;
					PnrRecord.CoachPosition = clientPNR.CoachPosition;
					PnrRecord.TrainType = clientPNR.TrainType;
					PnrRecord.ClassName = clientPNR.ClassName;
					PnrRecord.SeatDetail = clientPNR.SeatDetail;
					var bookingStatusString = "";
					var statusString = "";
					var detailString = "";
					if (clientPNR.StatusList != null && clientPNR.StatusList.Count > 0)
					{
						PnrRecord.StatusList = JsonConvert.SerializeObject(clientPNR.StatusList);
						foreach (var cStatus in clientPNR.StatusList)
						{
							bookingStatusString += cStatus.BookingStatus + "\n";
							statusString += cStatus.Status + "\n";
							detailString += cStatus.Detail + "\n";
						}
						bookingStatusString = bookingStatusString.Trim('\n');
						statusString = statusString.Trim('\n');
						detailString = detailString.Trim('\n');
					}
					PnrRecord.BookingStatus = bookingStatusString;
					PnrRecord.Status = statusString;
					PnrRecord.Detail = detailString;

					// SaveMarkedPnr always stores IsAuto 1. Plain SavePnr keeps the caller's
					// value, or 0 when it is absent.
					if (mode == (int)RequestMode.SaveMarkedPnr)
					{
						PnrRecord.IsAuto = 1;
					}
					else
					{
						PnrRecord.IsAuto = clientPNR.IsAuto.HasValue ? clientPNR.IsAuto.Value : 0;
					}
					PnrRecord.CalendarEventId = 0;
					PnrRecord.dest = "";
					PnrRecord.AutoTracking = "";

					if (string.IsNullOrEmpty(clientPNR.LastRefreshed))
					{
						PnrRecord.LastRefreshed = DateTime.UtcNow.AddMinutes(330).ToString("ddd dd MMM, yyyy HH:mm");
					}
					else
					{
						PnrRecord.LastRefreshed = clientPNR.LastRefreshed;
					}
					// The local save happens before any network call, so it survives a failed
					// backend post.
					Database.SavePnrStatus(PnrRecord);
					// Only SaveMarkedPnr notifies the backend, and only when online; the local
					// save above has already happened either way.
					if (mode == (int)RequestMode.SaveMarkedPnr && NativeHelper.HasConnection())
					{
						var pnrWrapperValue = new RestPnrWrapper();
						pnrWrapperValue.PNR = PnrRecord.Pnr.ToString();
						pnrWrapperValue.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
						// This body is the wrapper serialized as JSON, posted to the backend
						// address plus updatepnr. The second boolean passed to PostData is true
						// here, as for the other JSON posts.
						string postData = JsonConvert.SerializeObject(pnrWrapperValue);
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "updatepnr", "", "", "", "POST", postData, false, true, timeout);
						// Analytics records the booking number together with the backend reply.
						NativeHelper.LogFireAnalytics(mode.ToString(), "updatepnr", osVersionValue, appVersionValue, string.Format("{0}={1}", "PNR", pnrWrapperValue.PNR), grabbed);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("update_save_PNR-->" + clientPNR, ex);
				}
			}
			else if (mode == (int)RequestMode.DeletePnr)
			{

				try
				{
					// Deletion happens only when online. Offline, the local row is kept and a
					// toast is shown, and the reply stays empty.
					if (NativeHelper.HasConnection())
					{
						// data must be a number. Convert.ToInt64 throws on anything else, and the
						// catch logs deletepnr without touching the database.
						long tempPNR = Convert.ToInt64(data);
						// The local row is removed before the backend call, so a failed post still
						// leaves it deleted on the device.
						Database.DeletePnrStatus(tempPNR);

						var pnrWrapperValue = new RestPnrWrapper();
						pnrWrapperValue.PNR = tempPNR.ToString();
						pnrWrapperValue.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
						// The backend receives the number and device id as a JSON wrapper at
						// deletepnr.
						string postData = JsonConvert.SerializeObject(pnrWrapperValue);
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "deletepnr", "", "", "", "POST", postData, false, true, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "deletepnr", osVersionValue, appVersionValue, string.Format("{0}={1}", "PNR", tempPNR), grabbed);
					}
					else
					{
						NativeHelper.ShowToast("Seems like there is a problem with your internet connection. Please try later.");
					}

				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deletepnr", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAuto)
			{

				try
				{
					if (NativeHelper.HasConnection())
					{
						// data is a caret-separated list of booking numbers; for example, 123^456^
						// deletes 123 and 456. Empty pieces, such as the one after a trailing
						// caret, are skipped. A non-numeric piece throws part-way through, and the
						// deletions made before it stay done.
						foreach (string temp in data.Split('^'))
						{
							if (!string.IsNullOrEmpty(temp))
							{
								Database.DeletePnrStatus(Convert.ToInt64(temp));
							}
						}
						var pnrWrapperValue = new RestPnrWrapper();
						// The backend gets the whole caret list unchanged in one deletepnr call.
						pnrWrapperValue.PNR = data;
						pnrWrapperValue.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
						string postData = JsonConvert.SerializeObject(pnrWrapperValue);
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "deletepnr", "", "", "", "POST", postData, false, true, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "deleteallpnr", osVersionValue, appVersionValue, string.Format("{0}={1}", "PNR", data), grabbed);
					}
					else
					{
						NativeHelper.ShowToast("Seems like there is a problem with your internet connection. Please try later.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deleteallpnr", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchClass)
			{
				try
				{
					// Returns the stored class list as JSON, or leaves the reply empty when the
					// table is empty.
					var railwayClassList = Database.RailwayInfoModeList();
					if (railwayClassList != null && railwayClassList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(railwayClassList);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_CLS", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchTrainNo || mode == (int)RequestMode.SearchFilterTrain || mode == (int)RequestMode.SearchTrainFilterDay ||
			    mode == (int)RequestMode.SearchTrainFilterClass || mode == (int)RequestMode.SearchTrainFilterRunday)
			{
				try
				{
					// Five search and filter modes share one lookup: all filter the local train
					// list by the text in data, and an empty result leaves the reply empty.
					var trainList = Database.GetTrainList(data);
					if (trainList != null && trainList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(trainList);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("search_Train_Filter", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchSource || mode == (int)RequestMode.FetchTo)
			{
				try
				{
					// The query text is lowered before the lookup.
					var stationList = Database.RailwayStationList(data.ToLower());
					if (stationList != null && stationList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(stationList);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Source", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchSourceStationFromFile || mode == (int)RequestMode.FetchSourceStation)
			{
				try
				{
					// Both modes return the station list that NativeHelper.FileList builds for the
					// getstations key. data is ignored.
					grabbed = NativeHelper.FileList("getstations");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_SourceStation", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchSearchTrain)
			{
				try
				{
					// Search history is returned as a list, or as a JSON string message when there
					// is none.
					var trainList = Database.SearchTrainHistoryList();
					if (trainList != null && trainList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(trainList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Train", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveSearchTrain)
			{
				try
				{
					// A null payload throws on ToString and is logged as save_Train.
					var trainRecord = JsonConvert.DeserializeObject<SearchTrainHistory>(data.ToString());
					Database.SaveSearchTrainHistory(trainRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Train", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteSearchTrain)
			{
				try
				{
					// Only positive ids are deleted. 0 and negative ids are ignored, and
					// non-numeric text throws into the catch.
					var trainRecord = int.Parse(data.ToString());
					if (trainRecord > 0)
					{
						Database.DeleteSearchTrainHistory(trainRecord);
					}

				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Train", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllAll)
			{
				try
				{
					// Clears three history tables in order. If one throws, the later ones are not
					// cleared and no reply is set.
					Database.DeleteAllSearchTrainHistory();
					Database.DeleteAllFareHistory();
					Database.DeleteAllSeatHistory();
					grabbed = JsonConvert.SerializeObject("No records available.");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("DeleteAll", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllSearchTrain)
			{
				try
				{
					Database.DeleteAllSearchTrainHistory();
					grabbed = JsonConvert.SerializeObject("No records available.");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deleteAll_Train", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllFare)
			{
				try
				{
					Database.DeleteAllFareHistory();
					grabbed = JsonConvert.SerializeObject("No records available.");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deleteAll_Fare", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllSeat)
			{
				try
				{
					Database.DeleteAllSeatHistory();
					grabbed = JsonConvert.SerializeObject("No records available.");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deleteAll_Seat", ex);
				}
			}
			else if (mode == (int)RequestMode.SearchFromStation || mode == (int)RequestMode.SearchToStation || mode == (int)RequestMode.FetchStationCode)
			{
				try
				{
					// All three modes resolve data to a station code and return it as plain text,
					// not as JSON.
					grabbed = Database.GetStationCode(data); ;
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("searchFromstation", ex);
				}
			}
			else if (mode == (int)RequestMode.InsertFareCache)
			{
				try
				{
					// Caches a fare result keyed by the train number, quota, source and
					// destination taken from the record itself, and returns SaveFareData's result
					// as JSON.
					var fareStatusRecord = JsonConvert.DeserializeObject<FareStatus>(data.ToString());
					if (data != null)
					{
					    grabbed = JsonConvert.SerializeObject(Database.SaveFareData(fareStatusRecord.TrainNumber, fareStatusRecord.Quota, fareStatusRecord.Source, fareStatusRecord.Destination, fareStatusRecord));
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("searchFromstation", ex);
				}
			}
			else if (mode == (int)RequestMode.InsertFareData)
			{
				try
				{
					if (!string.IsNullOrEmpty(data))
					{
						var fareStatusRecord = JsonConvert.DeserializeObject<FareStatus>(data);
						// Saves the record with empty key values and leaves the reply empty.
						Database.SaveFareData("", "", "", "", fareStatusRecord);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("searchFromstation", ex);
				}
			}
			else if (mode == (int)RequestMode.Fare || mode == (int)RequestMode.GetAndUpdateFare)
			{
				// Fare enquiry for one train, station pair, class, quota and passenger. It follows
				// the booking lookup: optional page fetch with FareTimeout and FareRetry, then the
				// backend or local parsing, then caching a history row. GetAndUpdateFare also
				// updates an existing cached fare and returns that instead of the server reply.
				try
				{
					if (NativeHelper.HasConnection())
					{
						var fareDataRecord = JsonConvert.DeserializeObject<FareEnquiryData>(data);
						int iFareConc = 0;

						// The caller's own age and concession are kept for the backend request,
						// while the copies in the record may be replaced below for the page fetch.
						var fareAge = fareDataRecord.age;
						var fareConcession = fareDataRecord.conc;
						// ConcessionCheck decides what the page fetch sends. 0 keeps age and
						// concession as given. Any other value replaces the concession code, and
						// the age is kept only when ConcessionCheck is -1, or when it is 1 and the
						// age is under 30; otherwise 30 is sent. Example: ConcessionCheck 1 with
						// age 45 sends 30, and with age 25 sends 25. The age is parsed only when
						// ConcessionCheck is 1, so only then does a non-numeric age throw.
						iFareConc = Application.Current.Properties.ContainsKey("ConcessionCheck") ? int.Parse(Application.Current.Properties["ConcessionCheck"].ToString()) : 0;
						fareDataRecord.conc = iFareConc == 0 ? fareDataRecord.conc : "ZZZZZZ";
						fareDataRecord.age = iFareConc == 0 ? fareDataRecord.age : (iFareConc == 1 && int.Parse(fareDataRecord.age) < 30 ? fareDataRecord.age : iFareConc == -1 ? fareDataRecord.age : "30");
						if (Application.Current.Properties.ContainsKey("RailScrapping"))
						{
							cycle = System.Convert.ToInt32(Application.Current.Properties["RailScrapping"].ToString());
						}



						// These settings are read with the indexer, so a missing deviceIdValue or
						// platformValue throws into the catch before any request goes out.
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var FareDataValue = "";
						var localParsing = 0;
						string content = null;
						if (cycle > 0)
						{
							var fareUrlValue = "";
							if (Application.Current.Properties.ContainsKey("fareUrlValue"))
							{
								fareUrlValue = Application.Current.Properties["fareUrlValue"].ToString();
							}
							var referer = "http://www.indianrail.gov.in/";
							var host = "www.indianrail.gov.in";
							var origin = "http://www.indianrail.gov.in";
							var method = "POST";
							// The default form uses placeholders in the order train, day, month,
							// quota, source, destination, class, age, concession. A stored FareUrl
							// record's Url and Data templates receive the same nine arguments in
							// the same order.
							FareDataValue = string.Format("lccp_trnno={0}&lccp_day={1}&lccp_month={2}&lccp_frclass1={3}&lccp_srccode={4}&lccp_dstncode={5}&lccp_classopt={6}&lccp_age={7}&lccp_conc={8}&lccp_enrtcode=NONE&lccp_viacode=NONE&lccp_frclass2=ZZ&lccp_frclass3=ZZ&lccp_frclass4=ZZ&lccp_frclass5=ZZ&lccp_frclass6=ZZ&lccp_frclass7=ZZ&lccp_disp_avl_flg=1&getIt=Get Fare", fareDataRecord.train_no, fareDataRecord.day, fareDataRecord.month, fareDataRecord.quota,
							                               fareDataRecord.from_station, fareDataRecord.to_station, fareDataRecord.classes, fareDataRecord.age, fareDataRecord.conc);

							var urlTypeValue = RailwayUrls.FareUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								fareUrlValue = string.Format(railwayUrlValue.Url, fareDataRecord.train_no, fareDataRecord.day, fareDataRecord.month, fareDataRecord.quota,
								                                    fareDataRecord.from_station, fareDataRecord.to_station, fareDataRecord.classes, fareDataRecord.age, fareDataRecord.conc);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								FareDataValue = string.Format(railwayUrlValue.Data, fareDataRecord.train_no, fareDataRecord.day, fareDataRecord.month, fareDataRecord.quota,
								                                    fareDataRecord.from_station, fareDataRecord.to_station, fareDataRecord.classes, fareDataRecord.age, fareDataRecord.conc);
							}
							if (Application.Current.Properties.ContainsKey("FareTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["FareTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("FareRetry"))
							{
								retry = int.Parse(Application.Current.Properties["FareRetry"].ToString());
							}
							// Same retry and /emptyresponse rules as the booking fetch, bounded by
							// FareRetry.
							for (int i = 0; i < retry; i++)
							{
								if (fareUrlValue.Contains("/emptyresponse"))
								{
									content = "Empty";
								}
								else
								{
									content = RailPost.PostData(fareUrlValue, referer, host, origin, method, FareDataValue, false, false, timeout);
								}
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							// Encoded so the page can sit inside the form body as the html value.
							content = WebUtility.UrlEncode(content);
						}
						if (string.IsNullOrEmpty(FareDataValue))
						{
							FareDataValue = "local=1";
						}
						// Backend fare request. {10}, the class, fills both classopt and frclass1;
						// {5} and {6} are the caller's original age and concession. {2} splices
						// the whole page-fetch form, or local=1 when nothing was fetched, into the
						// body as extra fields before html.
						FareDataValue = string.Format("mode={4}&srccode={7}&dstncode={8}&classopt={10}&quota={11}&trnno={9}&frclass1={10}&day={12}&month={13}&age={5}&conc={6}&deviceid={0}&devicetype={1}&{2}&html={3}", deviceIdValueString, deviceTypeInt, FareDataValue, content, "fareenq",
						                                   fareAge, fareConcession, fareDataRecord.from_station, fareDataRecord.to_station, 
						                                   fareDataRecord.train_no, fareDataRecord.classes, fareDataRecord.quota, fareDataRecord.day, fareDataRecord.month);
						// The year is appended only when given. Without it, the history date below
						// uses the current local year.
						if (!string.IsNullOrEmpty(fareDataRecord.year))
						{
							FareDataValue += string.Format("&year={0}", fareDataRecord.year);
						}
						// The backend address is read with the indexer, so a missing value throws
						// here after the page fetch has run.
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();

						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						var apiCaptchaUrl = "";
						if (Application.Current.Properties.ContainsKey("ApiCaptchaUrl"))
						{
							apiCaptchaUrl = Application.Current.Properties["ApiCaptchaUrl"].ToString();
						}
						// Same parser rule as the booking lookup: the backend, unless local
						// parsing is allowed for this build and both page content and a captcha
						// address exist.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content) || string.IsNullOrEmpty(apiCaptchaUrl))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", FareDataValue, false, false, timeout);
						}
						else
						{
							var fareStatusDataDictionary = FareDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							fareStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(fareStatusDataDictionary);
							railApi.apiCaptchaUrl = apiCaptchaUrl;
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// Only a reply that is neither Error nor empty is parsed. Text that is not
						// FareRootObject JSON throws to the outer catch, which logs it, and the
						// raw reply is returned.
						if (grabbed != "Error" && grabbed != "")
						{
							var fareRootObjects = JsonConvert.DeserializeObject<FareRootObject>(grabbed);
							//If not NULL
							if (fareRootObjects.Data != null)
							{
								// GetAndUpdateFare replaces the reply with the updated cached
								// record in an envelope whose Status is the string true and whose
								// DataDisp holds the record. Its callers see the cache row rather
								// than the server reply.
								if (mode == (int)RequestMode.GetAndUpdateFare)
								{
									FareStatus fare_data_2 = Database.UpdateFareData(fareDataRecord.FareDataId, fareDataRecord.classes, grabbed, fareRootObjects);
									grabbed = "{ \"Status\":\"true\",\"DataDisp\":" + JsonConvert.SerializeObject(fare_data_2) + "}";
								}
								// Every successful fare also becomes a history row. quota keeps
								// the text before the first space of QuotaCode, so GN General
								// gives GN.
								var saveFareEnquiryHistoryRecord = new FareEnquiryHistroy();
								saveFareEnquiryHistoryRecord.train = fareRootObjects.Data.TrainNumber;
								saveFareEnquiryHistoryRecord.from_code = fareDataRecord.from_station;
								saveFareEnquiryHistoryRecord.to_code = fareDataRecord.to_station;
								saveFareEnquiryHistoryRecord.data = JsonConvert.SerializeObject(fareRootObjects.Data);
								saveFareEnquiryHistoryRecord.quota = fareRootObjects.Data.QuotaCode.Split(' ')[0];
								saveFareEnquiryHistoryRecord.classopt = fareDataRecord.classes;
								// The total is the right-hand text of the last line of the fare
								// breakdown, so List must hold at least one entry or the index
								// throws.
								saveFareEnquiryHistoryRecord.totalfare = fareRootObjects.Data.List[fareRootObjects.Data.List.Count - 1].RightPart;
								saveFareEnquiryHistoryRecord.coach = fareDataRecord.coach;
								saveFareEnquiryHistoryRecord.runsday = fareDataRecord.runsday;
								// The history date is built from day, month and year as d/M/yyyy,
								// using the current local year when none was given, and is stored
								// as ddd dd MMM, yyyy. An impossible date such as day 31 of month
								// 2 fails the parse and is stored as Date not Selected, as is a
								// missing day or month.
								var validDate = false;
								if (!string.IsNullOrEmpty(fareDataRecord.day) && !string.IsNullOrEmpty(fareDataRecord.month))
								{
									DateTime date1 = DateTime.MinValue;
									validDate = DateTime.TryParseExact(fareDataRecord.day + "/" + fareDataRecord.month + "/" + (string.IsNullOrEmpty(fareDataRecord.year) ? DateTime.Now.Year.ToString() : fareDataRecord.year), "d/M/yyyy", null, DateTimeStyles.None, out date1);
									if (validDate)
									{
										saveFareEnquiryHistoryRecord.date = date1.ToString("ddd dd MMM, yyyy");
									}
								}
								if (!validDate)
								{
									saveFareEnquiryHistoryRecord.date = "Date not Selected";
								}
								// The history row is saved for both fare modes, after any cache
								// update.
								Database.SaveFareEnquiryHistory(saveFareEnquiryHistoryRecord);
							}
							// Analytics records the age and concession sent to the page fetch,
							// which differ from what the user entered when ConcessionCheck is set.
							NativeHelper.LogFireAnalytics(mode.ToString(), "fareenq", osVersionValue, appVersionValue, string.Format("{0}={1}&{2}={3}&{4}={5}&{6}={7}&{8}={9}&{10}={11}&{12}={13}", "srccode",
							                                                                                                     fareDataRecord.from_station, "dstncode", fareDataRecord.to_station, "trnno", fareDataRecord.train_no,
							                                                                                                     "classopt", fareDataRecord.classes, "quota", fareDataRecord.quota, "age", fareDataRecord.age,
							                                                                                                     "conc", fareDataRecord.conc), grabbed);
						}
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fareenq-->" + grabbed, ex);
				}
			}
			else if (mode == (int)RequestMode.FetchFare)
			{
				try
				{
					// Saved fare enquiries, newest form of each as stored by
					// SaveFareEnquiryHistory.
					var fareEnquiryHistoryList = Database.FareEnquiryHistoryList();
					if (fareEnquiryHistoryList != null && fareEnquiryHistoryList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(fareEnquiryHistoryList);
					}
					else
					{
						// Empty history returns a JSON string message at once; this is the only
						// early return in the method.
						return JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Fare", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveFare)
			{
				try
				{
					var saveFareEnquiryHistoryRecord = JsonConvert.DeserializeObject<FareEnquiryHistroy>(data);
					// The payload must already be a FareEnquiryHistroy record; no fields are
					// derived here.
					Database.SaveFareEnquiryHistory(saveFareEnquiryHistoryRecord);

				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Fare", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteFare)
			{
				try
				{
					// Same positive-id guard as the other delete modes; non-numeric text throws
					// into the catch.
					var fareEnquiryHistoryID = int.Parse(data.ToString());
					if (fareEnquiryHistoryID > 0)
					{
					    Database.DeleteFareEnquiryHistory(fareEnquiryHistoryID);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Fare", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchSeat)
			{
				try
				{
					// Saved seat lookups as a list, or a JSON message when there are none.
					var seatAvailabilityList = Database.SeatAvailabilityList();
					if (seatAvailabilityList != null && seatAvailabilityList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(seatAvailabilityList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Seat", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveSeat || mode == (int)RequestMode.InsertSeatData)
			{
				try
				{
					// SaveSeat and InsertSeatData store the payload in the same way and leave the
					// reply empty.
					var seatAvailabilityRecord = JsonConvert.DeserializeObject<SeatAvailability>(data.ToString());
					Database.SaveSeatAvailability(seatAvailabilityRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Seat", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteSeat)
			{
				try
				{
					// Non-positive ids are ignored; non-numeric text throws and is logged as
					// delete_Seat.
					var seatAvailabilityId = int.Parse(data);
					if (seatAvailabilityId > 0)
					{
						Database.DeleteSeatAvailability(seatAvailabilityId);
					}

				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Seat", ex);
				}
			}
			else if (mode == (int)RequestMode.SeatAvailability || mode == (int)RequestMode.Seat_Avail_Recache || mode == (int)RequestMode.SeatAvailabilityTab ||
			    mode == (int)RequestMode.GetAndUpdateSeatAvailability || mode == (int)RequestMode.SeatAvailabilityFare || mode == (int)RequestMode.SeatAvailabilityCalendar)
			{
				// Seat availability lookup for six modes. It follows the fare flow with
				// SeatTimeout and SeatRetry and caches a SeatAvailability history row when the
				// reply parses. SeatAvailabilityCalendar also stores per-date availability and
				// returns that stored list instead of the server reply.
				try
				{
					if (NativeHelper.HasConnection())
					{
						// The payload reuses the fare enquiry shape, but its age and concession
						// are never read in this branch.
						var seatDataRecord = JsonConvert.DeserializeObject<FareEnquiryData>(data);
						if (Application.Current.Properties.ContainsKey("RailScrapping"))
						{
							cycle = System.Convert.ToInt32(Application.Current.Properties["RailScrapping"].ToString());
						}
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var SeatDataValue = "";
						var localParsing = 0;
						string content = null;
						if (cycle > 0)
						{
							var seatUrlValue = "";
							if (Application.Current.Properties.ContainsKey("seatUrlValue"))
							{
								seatUrlValue = Application.Current.Properties["seatUrlValue"].ToString();
							}
							var referer = "http://www.indianrail.gov.in/";
							var host = "www.indianrail.gov.in";
							var origin = "http://www.indianrail.gov.in";
							var method = "POST";
							// Default form placeholders are train, day, month, source,
							// destination, class and quota. A stored SeatUrl record's templates
							// get the same seven arguments in that order.
							SeatDataValue = string.Format("lccp_trnno={0}&lccp_day={1}&lccp_month={2}&lccp_srccode={3}&lccp_dstncode={4}&lccp_classopt=ZZ&lccp_class1={5}&lccp_quota={6}&lccp_class2=ZZ&lccp_class3=ZZ&lccp_class4=ZZ&lccp_class5=ZZ&lccp_class6=ZZ&lccp_class7=ZZ&submit=Please Wait...", seatDataRecord.train_no, seatDataRecord.day, seatDataRecord.month,
							                               seatDataRecord.from_station, seatDataRecord.to_station, seatDataRecord.classes, seatDataRecord.quota);
							var urlTypeValue = RailwayUrls.SeatUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								seatUrlValue = string.Format(railwayUrlValue.Url, seatDataRecord.train_no, seatDataRecord.day, seatDataRecord.month,
								                                    seatDataRecord.from_station, seatDataRecord.to_station, seatDataRecord.classes, seatDataRecord.quota);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								SeatDataValue = string.Format(railwayUrlValue.Data, seatDataRecord.train_no, seatDataRecord.day, seatDataRecord.month,
								                                    seatDataRecord.from_station, seatDataRecord.to_station, seatDataRecord.classes, seatDataRecord.quota);
							}
							if (Application.Current.Properties.ContainsKey("SeatTimeout"))
							{
								// SeatTimeout and SeatRetry apply only to the page fetch;
								// GlobalTimeout takes over for the backend call.
								timeout = int.Parse(Application.Current.Properties["SeatTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("SeatRetry"))
							{
								retry = int.Parse(Application.Current.Properties["SeatRetry"].ToString());
							}
							for (int i = 0; i < retry; i++)
							{
								// The /emptyresponse URL gives the text Empty without a network
								// call, as in the other lookups.
								if (seatUrlValue.Contains("/emptyresponse"))
								{
									content = "Empty";
								}
								else
								{
									content = RailPost.PostData(seatUrlValue, referer, host, origin, method, SeatDataValue, false, false, timeout);
								}
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							// Encoded for the html form value; null stays null.
							content = WebUtility.UrlEncode(content);
						}

						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (string.IsNullOrEmpty(SeatDataValue))
						{
							SeatDataValue = "local=1";
						}
						// Backend seat request. {9}, the class, fills both classopt and frclass1,
						// and age and concession are sent as the fixed values 24 and NONE.
						SeatDataValue = string.Format("mode={4}&srccode={5}&dstncode={6}&classopt={9}&quota={8}&trnno={7}&frclass1={9}&day={10}&month={11}&age=24&conc=NONE&deviceid={0}&devicetype={1}&{2}&html={3}", deviceIdValueString, deviceTypeInt, SeatDataValue, content, "seatavailability",
						                                   seatDataRecord.from_station, seatDataRecord.to_station, seatDataRecord.train_no, seatDataRecord.quota,
						                                   seatDataRecord.classes, seatDataRecord.day, seatDataRecord.month);
						if (!string.IsNullOrEmpty(seatDataRecord.year))
						{
							SeatDataValue += string.Format("&year={0}", seatDataRecord.year);
						}
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						var apiCaptchaUrl = "";
						if (Application.Current.Properties.ContainsKey("ApiCaptchaUrl"))
						{
							apiCaptchaUrl = Application.Current.Properties["ApiCaptchaUrl"].ToString();
						}
						// Same parser rule as the booking and fare lookups.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content) || string.IsNullOrEmpty(apiCaptchaUrl))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", SeatDataValue, false, false, timeout);
						}
						else
						{
							var seatStatusDataDictionary = SeatDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							seatStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(seatStatusDataDictionary);
							railApi.apiCaptchaUrl = apiCaptchaUrl;
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// A reply containing <main is an HTML page rather than JSON and is not
						// parsed, so that case does not throw.
						if (grabbed != "" && grabbed != "Error" && !grabbed.Contains("<main"))
						{
							// Text that is not SeatAvailRoot JSON throws to the outer catch, which
							// logs the payload with the reply.
							var seatRootObject = JsonConvert.DeserializeObject<SeatAvailRoot>(grabbed);
							if (seatRootObject.Data != null)
							{
								var saveSeatAvailabilityRecord = new SeatAvailability();
								saveSeatAvailabilityRecord.train_number = seatDataRecord.train_no;
								saveSeatAvailabilityRecord.from_code = seatDataRecord.from_station;
								saveSeatAvailabilityRecord.to_code = seatDataRecord.to_station;
								saveSeatAvailabilityRecord.quota = seatDataRecord.quota;
								// The stored class is the one the server reports in ClassOne, not
								// the one requested.
								saveSeatAvailabilityRecord.classopt = seatRootObject.Data.ClassOne;
								saveSeatAvailabilityRecord.coach = seatDataRecord.coach;
								saveSeatAvailabilityRecord.train_runsday = seatDataRecord.runsday;
								var validDate = false;
								if (!string.IsNullOrEmpty(seatDataRecord.day) && !string.IsNullOrEmpty(seatDataRecord.month))
								{
									DateTime date1 = DateTime.MinValue;
									validDate = DateTime.TryParseExact(seatDataRecord.day + "/" + seatDataRecord.month + "/" + (string.IsNullOrEmpty(seatDataRecord.year) ? DateTime.Now.Year.ToString() : seatDataRecord.year), "d/M/yyyy", null, DateTimeStyles.None, out date1);
									if (validDate)
									{
										saveSeatAvailabilityRecord.date = date1.ToString("ddd dd MMM, yyyy");
									}
								}
								if (!validDate)
								{
									saveSeatAvailabilityRecord.date = "Date not Selected";
								}
								// The server's Data is stored whole as JSON so the history entry
								// can be shown again without a new lookup.
								saveSeatAvailabilityRecord.data = JsonConvert.SerializeObject(seatRootObject.Data);
								Database.SaveSeatAvailability(saveSeatAvailabilityRecord);
							}
						}
						// The calendar mode parses the same reply again as SeatCalendarData, after
						// NativeHelper.IsJson confirms it is JSON. Its per-date list is saved
						// under train, quota and stations with both class fields, and the saved
						// list replaces the reply only when it is non-empty.
						if (mode == (int)RequestMode.SeatAvailabilityCalendar && !string.IsNullOrEmpty(grabbed) && grabbed != "Error" && NativeHelper.IsJson(grabbed))
						{
							var seatDataRoot = JsonConvert.DeserializeObject<SeatCalendarData>(grabbed);
							if (seatDataRoot != null && seatDataRoot.Data != null && seatDataRoot.Data.availabilityListObjects != null && seatDataRoot.Data.availabilityListObjects.Count > 0)
							{
								List<SeatAvailabilityListObject> seatLObjects = seatDataRoot.Data.availabilityListObjects;
								var ClassOne = seatDataRoot.Data.ClassOne;
								var ClassTwo = seatDataRoot.Data.ClassTwo;
								var seatList = Database.SaveSeatAvailData(seatDataRecord.train_no, seatDataRecord.quota, seatDataRecord.from_station, seatDataRecord.to_station, ClassOne, ClassTwo, seatLObjects);
								if (seatList != null && seatList.Count > 0)
								{
									grabbed = JsonConvert.SerializeObject(seatList);
								}
							}
						}
						NativeHelper.LogFireAnalytics(mode.ToString(), "seatavailability", osVersionValue, appVersionValue,
						                               string.Format("{0}={1}&{2}={3}&{4}={5}&{6}={7}&{8}={9}", "srccode", seatDataRecord.from_station,
						                                                  "dstncode", seatDataRecord.to_station, "trnno", seatDataRecord.train_no,
						                                                  "classopt", seatDataRecord.classes, "quota", seatDataRecord.quota), grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("seatavailability-->" + data + " --> " + grabbed, ex);
				}
			}
			else if (mode == (int)RequestMode.SeatAvailabilityFetch)
			{
				var seatDataRecord = JsonConvert.DeserializeObject<FareEnquiryData>(data);
				// Reads cached calendar availability for the same four keys with no network call.
				// This branch has no try block, so bad JSON or a null payload throws to the
				// caller.
				var seatStatusList = Database.SeatAvailCalList(seatDataRecord.train_no, seatDataRecord.quota, seatDataRecord.from_station, seatDataRecord.to_station);
				if (seatStatusList != null && seatStatusList.Count > 0)
				{
					grabbed = JsonConvert.SerializeObject(seatStatusList);
				}
			}
			else if (mode == (int)RequestMode.FetchRoute)
			{
				try
				{
					// Saved routes, or a JSON message when there are none.
					var routeList = Database.RouteHistoryList();
					if (routeList != null && routeList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(routeList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No saved routes/schedules available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Route", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveRoute)
			{
				try
				{
					// The payload must be a RouteHistory record and is saved without changes.
					var saveRouteHistoryRecord = JsonConvert.DeserializeObject<RouteHistory>(data);
					Database.SaveRouteHistory(saveRouteHistoryRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Route", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteRoute)
			{
				try
				{
					// The record to delete is matched by Database.DeleteRouteHistory from the
					// deserialized payload.
					RouteHistory deleteRouteHistoryRecord = JsonConvert.DeserializeObject<RouteHistory>(data);
					Database.DeleteRouteHistory(deleteRouteHistoryRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Route", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllRoute)
			{
				try
				{
					// Clears all saved routes and leaves the reply empty.
					Database.DeleteAllRouteHistory();
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_All_route", ex);
				}
			}
			else if (mode == (int)RequestMode.GetTrainRoute || mode == (int)RequestMode.LiveStatus || mode == (int)RequestMode.LiveStatusTrack || mode == (int)RequestMode.TrainScheduleTab)
			{
				try
				{
					// Four modes look up a cached route by train number. When none is cached, the
					// input number itself is returned as a JSON string.
					var getRouteHistoryRecord = Database.RouteHistoryByNumber(data);
					if (getRouteHistoryRecord != null)
					{
						grabbed = JsonConvert.SerializeObject(getRouteHistoryRecord);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(data);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("train_Route", ex);
				}
			}
			else if (mode == (int)RequestMode.LoadAlarm)
			{
				try
				{
					// Scheduled alarms from the local table, or a message when there are none.
					var loadAlarms = Database.AlarmList();
					if (loadAlarms != null && loadAlarms.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(loadAlarms);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No alarms set.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Alarm", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveAlarm)
			{
				try
				{
					var saveAlarmRecord = JsonConvert.DeserializeObject<alarm>(data);
					// alarm_time must be ddd dd MMM, yyyy HH:mm in invariant culture. It is parsed
					// before saving, so a bad time throws and nothing is saved or scheduled.
					DateTime createDateTimeValue = DateTime.ParseExact(saveAlarmRecord.alarm_time, "ddd dd MMM, yyyy HH:mm", CultureInfo.InvariantCulture);
					// The id returned by SaveAlarm is put on the record before scheduling, so the
					// native alarm carries the same id that DeleteAlarm passes when cancelling.
					var numberkeyValueEventId = Database.SaveAlarm(saveAlarmRecord);
					saveAlarmRecord.id = numberkeyValueEventId;
					NativeHelper.SetAlarm(createDateTimeValue, saveAlarmRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Alarm", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAlarm)
			{
				try
				{
					alarm deleteAlarmRecord = JsonConvert.DeserializeObject<alarm>(data);
					if (deleteAlarmRecord != null)
					{
						// DeleteAlarm returns the id of the removed row. That id is set on the
						// record, and the native side cancels the alarm from a one-element list.
						var numberkeyValueEventId = Database.DeleteAlarm(deleteAlarmRecord);
						List<alarm> deleteList = new List<alarm>();
						deleteAlarmRecord.id = numberkeyValueEventId;
						deleteList.Add(deleteAlarmRecord);
						NativeHelper.DeleteAlarm(deleteList);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Alarm", ex);
				}
			}
			else if (mode == (int)RequestMode.GetStationStatus)
			{
				// Trains at a station. When MntesScrapping is positive, the running-trains page
				// for the station is fetched with GlobalTimeout and GlobalRetry. The result is
				// forwarded as mode=stationstatus or parsed with RailApi.
				try
				{
					if (NativeHelper.HasConnection())
					{
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var stationDataValue = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							// MntesScrapping switches the page fetch for the live-running family
							// of requests, separately from RailScrapping, which covers booking,
							// fare and seat lookups.
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var stationUrlValue = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=TrainsAtStationC";
							var referer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=TrainsAtStationC";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							// A display name containing - All Stations is replaced by its station
							// code when Database.GetStationCode finds one; otherwise the original
							// text is sent.
							if (data.Contains("- All Stations"))
							{
								var StationCode = Database.GetStationCode(data);
								if (!string.IsNullOrEmpty(StationCode))
								{
									data = StationCode;
								}
							}
							// The default form carries the station in jFromStationInput after a
							// dash and a space. A stored LiveStatusUrl record's templates receive
							// only the station.
							stationDataValue = string.Format("action=TrainRunning&subAction=TrainsAtStationC&jFromStationInput=- {0}&jToStationInput=&nHr=4&jStnName=&jStation=", data);
							var urlTypeValue = RailwayUrls.LiveStatusUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								stationUrlValue = string.Format(railwayUrlValue.Url, data);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								stationDataValue = string.Format(railwayUrlValue.Data, data);
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("GlobalRetry"))
							{
								retry = int.Parse(Application.Current.Properties["GlobalRetry"].ToString());
							}
							// There is no /emptyresponse shortcut in this loop; every attempt is a
							// real request.
							for (int i = 0; i < retry; i++)
							{
								content = RailPost.PostData(stationUrlValue, referer, host, origin, method, stationDataValue, false, false, timeout);
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// The backend form carries the station, device fields and the encoded
						// page. Its timeout is whatever was last read, which is still 90 when
						// scraping is off and GlobalTimeout is never read.
						stationDataValue = string.Format("mode=stationstatus&jFromStationInput={0}&deviceid={1}&devicetype={2}&html={3}", data, deviceIdValueString, deviceTypeInt, content);

						// No captcha address is needed on this path; local parsing depends only on
						// the version rule and page content.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", stationDataValue, false, false, timeout);
						}
						else
						{
							var stationStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							stationStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(stationStatusDataDictionary);
							// RailApi is used here without apiCaptchaUrl being set.
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// Logged with the resolved station code when the display name was replaced
						// above.
						NativeHelper.LogFireAnalytics(mode.ToString(), "stationstatus", osVersionValue, appVersionValue, string.Format("{0}={1}", "jFromStationInput", data), grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("stationstatus", ex);
				}
			}
			else if (mode == (int)RequestMode.SearchStation)
			{
				try
				{
					// Saved live-status searches, or a message when there are none.
					var liveStatusHistoryList = Database.LiveStatusHistoryList();
					if (liveStatusHistoryList != null && liveStatusHistoryList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(liveStatusHistoryList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_liveStatus", ex);
				}
			}
			else if (mode == (int)RequestMode.LiveStatusEx || mode == (int)RequestMode.SearchTrain)
			{
				// Live running status for one train and date. The train's running page is tried
				// first, with LivestatusTimeout and LivestatusRetry, and sent as mode=livestatus.
				// If that reply contains Status":false, the train's station list is fetched and
				// sent as mode=livestatus_trainroute, and that reply is returned instead.
				try
				{
					if (NativeHelper.HasConnection())
					{
						// The payload gives train number, source code, full date and week day, and
						// all of them are reused by both requests.
						var liveStatusRecord = JsonConvert.DeserializeObject<LiveStatusSearch>(data);
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var stationDataValue = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var stationUrlValue = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=ShowRunC";
							var referer = "http://www.indianrail.gov.in/";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							// The default form sends trainNo, jStation with a #false suffix, jDate
							// and jDateDay. A stored LiveTrainStatusUrl record's templates get
							// train, source, full date and week day in that order.
							stationDataValue = string.Format("trainNo={0}&jStation={1}#false&arrDepFlag=A&jDate={2}&jDateDay={3}", liveStatusRecord.trnno, liveStatusRecord.srccode, liveStatusRecord.full_date, liveStatusRecord.week_day);
							var urlTypeValue = RailwayUrls.LiveTrainStatusUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								stationUrlValue = string.Format(railwayUrlValue.Url, liveStatusRecord.trnno, liveStatusRecord.srccode, liveStatusRecord.full_date, liveStatusRecord.week_day);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								stationDataValue = string.Format(railwayUrlValue.Data, liveStatusRecord.trnno, liveStatusRecord.srccode, liveStatusRecord.full_date, liveStatusRecord.week_day);
							}
							if (Application.Current.Properties.ContainsKey("LivestatusTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["LivestatusTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("LivestatusRetry"))
							{
								retry = int.Parse(Application.Current.Properties["LivestatusRetry"].ToString());
							}
							for (int i = 0; i < retry; i++)
							{
								content = RailPost.PostData(stationUrlValue, referer, host, origin, method, stationDataValue, false, false, timeout);
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							// Encoded so the page fits into the html form value; null stays null.
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						stationDataValue = string.Format("mode=livestatus&trnno={0}&srccode={1}&full_date={2}&week_day={3}&deviceid={4}&devicetype={5}&html={6}", liveStatusRecord.trnno, liveStatusRecord.srccode, liveStatusRecord.full_date, liveStatusRecord.week_day,
						                                      deviceIdValueString, deviceTypeInt, content);

						// The backend call switches to GlobalTimeout after the page fetch used
						// LivestatusTimeout.
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", stationDataValue, false, false, timeout);
						}
						else
						{
							var liveStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							liveStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(liveStatusDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// The fallback is chosen by a plain text match on Status":false, written
						// exactly without spaces.
						if (grabbed.Contains("Status\":false"))
						{
							// The setting is read again, so the second fetch follows the current
							// MntesScrapping value.
							if (Application.Current.Properties.ContainsKey("MntesScrapping"))
							{
								mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
							}
							if (mntesScrapping > 0)
							{
								var trainRouteUrl = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=FindStationList";
								var trainRouteReferer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=FindStationList";
								var trainRouteHost = "enquiry.indianrail.gov.in";
								var trainRouteOrigin = "http://enquiry.indianrail.gov.in";
								var method = "POST";

								// Route lookup form with the station left blank. A stored
								// LiveTrainRouteStatusUrl record receives train, full date and
								// week day.
								stationDataValue = "trainNo=" + liveStatusRecord.trnno + "&jDate=" + liveStatusRecord.full_date + "&jDateDay=" + liveStatusRecord.week_day + "&jStation=";

								var urlTypeValue = RailwayUrls.LiveTrainRouteStatusUrl;
								var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
								if (railwayUrlValue != null)
								{
									trainRouteUrl = string.Format(railwayUrlValue.Url, liveStatusRecord.trnno, liveStatusRecord.full_date, liveStatusRecord.week_day);
									trainRouteReferer = railwayUrlValue.Referer;
									trainRouteHost = railwayUrlValue.Host;
									trainRouteOrigin = railwayUrlValue.Origin;
									method = railwayUrlValue.Method;
									// With a route record, its LocalParsing replaces the value
									// from the first record; otherwise the first value stays in
									// force for the choice below.
									localParsing = railwayUrlValue.LocalParsing;
									stationDataValue = string.Format(railwayUrlValue.Data, liveStatusRecord.trnno, liveStatusRecord.full_date, liveStatusRecord.week_day);
								}
								if (Application.Current.Properties.ContainsKey("LivestatusTimeout"))
								{
									timeout = int.Parse(Application.Current.Properties["LivestatusTimeout"].ToString());
								}
								// A single attempt, without the retry loop used for the first
								// fetch.
								content = RailPost.PostData(trainRouteUrl, trainRouteReferer, trainRouteHost, trainRouteOrigin, method, stationDataValue, false, false, timeout);
								content = WebUtility.UrlEncode(content);
							}
							var siteUrlValue2 = Application.Current.Properties["siteUrlValue"].ToString();
							// This request names its fields train_no and day instead of trnno and
							// week_day.
							stationDataValue = string.Format("mode=livestatus_trainroute&train_no={0}&srccode={1}&full_date={2}&day={3}&deviceid={4}&devicetype={5}&html={6}", liveStatusRecord.trnno, liveStatusRecord.srccode, liveStatusRecord.full_date, liveStatusRecord.week_day, deviceIdValueString, deviceTypeInt, content);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// Same parser rule as the first request, using the possibly updated
							// localParsing and the new content.
							if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
							{
								grabbed = RailPost.PostData(siteUrlValue2, "", "", "", "POST", stationDataValue, false, false, timeout);
							}
							else
							{
								var liveStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
								liveStatusDataDictionary.Add("langcode", "en");
								var railApi = new RailApi(liveStatusDataDictionary);
								var railApiResponse = railApi.ProcessRequest().Result;
								grabbed = ContentToString(railApiResponse.Content);
							}
							// Analytics is named after whichever request produced the final reply.
							NativeHelper.LogFireAnalytics(mode.ToString(), "livestatus_trainroute", osVersionValue, appVersionValue,
							                               string.Format("{0}={1}&{2}={3}&{4}={5}&{6}={7}", "train_no", liveStatusRecord.trnno, "srccode",
							                                                  liveStatusRecord.srccode, "full_date", liveStatusRecord.full_date, "day", liveStatusRecord.week_day), grabbed);
						}
						else
						{
							NativeHelper.LogFireAnalytics(mode.ToString(), "livestatus", osVersionValue, appVersionValue,
							                               string.Format("{0}={1}&{2}={3}&{4}={5}&{6}={7}", "train_no", liveStatusRecord.trnno, "srccode",
							                                                  liveStatusRecord.srccode, "full_date", liveStatusRecord.full_date, "day", liveStatusRecord.week_day), grabbed);
						}
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    // Unlike most branches, a failure here is answered with the offline
                    // GenericFailure, so the caller always gets JSON, even when parsing or the
                    // network throws.
                    NativeHelper.LogException("livestatus", ex);
					var noInternetFailure = new GenericFailure()
					{
						Status = false,
						Message = "Seems like there is a problem with your internet connection. Please try later."
					};
					noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
					grabbed = JsonConvert.SerializeObject(noInternetFailure);
				}
			}
			else if (mode == (int)RequestMode.GetCancel || mode == (int)RequestMode.GetCancelTab)
			{
				// Cancelled trains for a date and cancellation type, fetched with GlobalTimeout
				// and GlobalRetry and sent as mode=canceledtrain. GetCancelTab marks its analytics
				// event with isAuto true.
				try
				{
					if (NativeHelper.HasConnection())
					{
						var canceledTrainDataRecord = JsonConvert.DeserializeObject<CancelledTrainData>(data);
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var cancelDataValue = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var cancelUrlValue = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var referer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							// Date and type are each sent twice in the default form: the date as
							// excpDate and excpDateType, the type as cancelType and excpType. A
							// stored CancelTrainUrl record gets the same four arguments.
							cancelDataValue = string.Format("excpDate={0}&cancelType={1}&excpDateType={2}&excpType={3}", canceledTrainDataRecord.Date, canceledTrainDataRecord.Type, canceledTrainDataRecord.Date, canceledTrainDataRecord.Type);
							var urlTypeValue = RailwayUrls.CancelTrainUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								cancelUrlValue = string.Format(railwayUrlValue.Url, canceledTrainDataRecord.Date, canceledTrainDataRecord.Type, canceledTrainDataRecord.Date, canceledTrainDataRecord.Type);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								cancelDataValue = string.Format(railwayUrlValue.Data, canceledTrainDataRecord.Date, canceledTrainDataRecord.Type, canceledTrainDataRecord.Date, canceledTrainDataRecord.Type);
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("GlobalRetry"))
							{
								retry = int.Parse(Application.Current.Properties["GlobalRetry"].ToString());
							}
							for (int i = 0; i < retry; i++)
							{
								// Retried up to GlobalRetry times until a reply is neither empty
								// nor Error.
								content = RailPost.PostData(cancelUrlValue, referer, host, origin, method, cancelDataValue, false, false, timeout);
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// The backend request carries type and date from the payload plus the
						// encoded page. When scraping is off, the timeout is still the default 90,
						// because GlobalTimeout is read only inside the fetch block.
						cancelDataValue = string.Format("mode=canceledtrain&type={0}&date={1}&deviceid={2}&devicetype={3}&html={4}", canceledTrainDataRecord.Type, canceledTrainDataRecord.Date, deviceIdValueString, deviceTypeInt, content);
						// Same parser rule, without the captcha address condition.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", cancelDataValue, false, false, timeout);
						}
						else
						{
							var cancelTrainDataDictionary = cancelDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							cancelTrainDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(cancelTrainDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						var isAuto = false;
						if (mode == (int)RequestMode.GetCancelTab)
						{
							isAuto = true;
						}
						// isAuto is true only for GetCancelTab.
						NativeHelper.LogFireAnalytics(mode.ToString(), "canceledtrain", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", canceledTrainDataRecord.Type), grabbed, isAuto);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("canceledtrain", ex);
				}
			}
			else if (mode == (int)RequestMode.GetReschedule)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// Same payload shape as the cancelled list, but only Date is used.
						var canceledTrainDataRecord = JsonConvert.DeserializeObject<CancelledTrainData>(data);
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var rescheduleDataValue = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var rescheduledTrainUrl = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var referer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							// The list type is fixed at ER in the page form and in the backend
							// request.
							rescheduleDataValue = string.Format("excpDate=ER&excpDateType={0}&excpType=ER", canceledTrainDataRecord.Date);
							var urlTypeValue = RailwayUrls.RescheduledTrainUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								// A stored RescheduledTrainUrl record receives only the date.
								rescheduledTrainUrl = string.Format(railwayUrlValue.Url, canceledTrainDataRecord.Date);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								rescheduleDataValue = string.Format(railwayUrlValue.Data, canceledTrainDataRecord.Date);
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("GlobalRetry"))
							{
								retry = int.Parse(Application.Current.Properties["GlobalRetry"].ToString());
							}
							for (int i = 0; i < retry; i++)
							{
								content = RailPost.PostData(rescheduledTrainUrl, referer, host, origin, method, rescheduleDataValue, false, false, timeout);
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// The backend request carries the fixed type ER, the date, the device
						// fields and the page.
						rescheduleDataValue = string.Format("mode=rescheduled&type=ER&date={0}&deviceid={1}&devicetype={2}&html={3}", canceledTrainDataRecord.Date, deviceIdValueString, deviceTypeInt, content);
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", rescheduleDataValue, false, false, timeout);
						}
						else
						{
							var rescheduleDataDictionary = rescheduleDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							rescheduleDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(rescheduleDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// Analytics records the fixed type ER rather than anything from the
						// payload.
						NativeHelper.LogFireAnalytics(mode.ToString(), "rescheduled", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "ER"), grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("rescheduled", ex);
				}
			}
			else if (mode == (int)RequestMode.GetDiverted)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// Diverted trains, with the same flow as the rescheduled list and the
						// fixed type ED.
						var canceledTrainDataRecord = JsonConvert.DeserializeObject<CancelledTrainData>(data);
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var divertedDataValue = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var divertedTrainUrl = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var referer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=ExcpTrains&subAction=show";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							divertedDataValue = string.Format("excpDate=ED&excpDateType={0}&excpType=ED", canceledTrainDataRecord.Date);
							var urlTypeValue = RailwayUrls.DivertedTrainUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								// A stored DivertedTrainUrl record receives the payload type as
								// {0} and the date as {1}, while the default form uses only the
								// date.
								divertedTrainUrl = string.Format(railwayUrlValue.Url, canceledTrainDataRecord.Type, canceledTrainDataRecord.Date);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								divertedDataValue = string.Format(railwayUrlValue.Data, canceledTrainDataRecord.Type, canceledTrainDataRecord.Date);
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("GlobalRetry"))
							{
								retry = int.Parse(Application.Current.Properties["GlobalRetry"].ToString());
							}
							for (int i = 0; i < retry; i++)
							{
								content = RailPost.PostData(divertedTrainUrl, referer, host, origin, method, divertedDataValue, false, false, timeout);
								if (!string.IsNullOrEmpty(content) && content != "Error")
								{
									break;
								}
							}
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// Placeholder {0} is not used in this format, so the payload type is never
						// sent; the request always says type=ED.
						divertedDataValue = string.Format("mode=diverted&type=ED&date={1}&deviceid={2}&devicetype={3}&html={4}", canceledTrainDataRecord.Type, canceledTrainDataRecord.Date, deviceIdValueString, deviceTypeInt, content);
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", divertedDataValue, false, false, timeout);
						}
						else
						{
							var divertedDataDictionary = divertedDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							divertedDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(divertedDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						// Logged with isAuto false and the fixed type ED.
						NativeHelper.LogFireAnalytics(mode.ToString(), "diverted", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "ED"), grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("diverted", ex);
				}
			}
			else if (mode == (int)RequestMode.FilterTrain || mode == (int)RequestMode.FilterTrainRoute || mode == (int)RequestMode.FilterTrainLiveStatus)
			{
				// Train search by number or name text for three modes. One page fetch without
				// retries, then mode=filtertrain to the backend or RailApi.
				try
				{
					if (NativeHelper.HasConnection())
					{
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var deviceIdValueString = Application.Current.Properties["deviceIdValue"].ToString();
						int appVersionValueCode = Application.Current.Properties.ContainsKey("appVersionValue") ? int.Parse(Application.Current.Properties["appVersionValue"].ToString().Replace(".", "")) : 0;
						var filterData = "";
						var localParsing = 0;
						string content = null;
						if (Application.Current.Properties.ContainsKey("MntesScrapping"))
						{
							mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
						}
						if (mntesScrapping > 0)
						{
							var filterUrlValue = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=FindTrain";
							var referer = "http://enquiry.indianrail.gov.in/mntes/MntesServlet?action=TrainRunning&subAction=FindTrain";
							var host = "enquiry.indianrail.gov.in";
							var origin = "http://enquiry.indianrail.gov.in";
							var method = "POST";
							// The default form carries only the typed text as trainNo; a stored
							// FilterTrainUrl record receives the same single argument.
							filterData = string.Format("trainNo={0}", data);
							var urlTypeValue = RailwayUrls.FilterTrainUrl;
							var railwayUrlValue = Database.FetchRailwayUrlData(urlTypeValue.ToString());
							if (railwayUrlValue != null)
							{
								filterUrlValue = string.Format(railwayUrlValue.Url, data);
								referer = railwayUrlValue.Referer;
								host = railwayUrlValue.Host;
								origin = railwayUrlValue.Origin;
								method = railwayUrlValue.Method;
								localParsing = railwayUrlValue.LocalParsing;
								filterData = string.Format(railwayUrlValue.Data, data);
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// A single attempt; a failed fetch leaves Error or empty text in
							// content, which is then forwarded as it is.
							content = RailPost.PostData(filterUrlValue, referer, host, origin, method, filterData, false, false, timeout);
							content = WebUtility.UrlEncode(content);
						}
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						filterData = string.Format("mode=filtertrain&trnno={0}&deviceid={1}&devicetype={2}&html={3}", data, deviceIdValueString, deviceTypeInt, content);
						// Same parser rule as the other live-running requests.
						if (localParsing == 0 || localParsing > appVersionValueCode || string.IsNullOrEmpty(content))
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", filterData, false, false, timeout);
						}
						else
						{
							var filterDataDictionary = filterData.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							filterDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(filterDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						NativeHelper.LogFireAnalytics(mode.ToString(), "filtertrain", osVersionValue, appVersionValue, string.Format("{0}={1}", "trnno", data), grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("filtertrain", ex);
				}
			}
			else if (mode == (int)RequestMode.LiveStatusTrain)
			{
				try
				{
					// Local train list filtered by data. A null list from GetTrainList throws
					// inside ToList and is logged.
					grabbed = JsonConvert.SerializeObject(Database.GetTrainList(data).ToList<Rail_TrainList>());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("liveStatus_trainfilter", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveLiveStatusEx || mode == (int)RequestMode.SaveLiveStatus)
			{
				try
				{
					var saveLiveStatusRecord = JsonConvert.DeserializeObject<LiveStatusHistory>(data);
					// The payload must be a LiveStatusHistory record; both modes save it the same
					// way.
					Database.SaveLiveStatusHistory(saveLiveStatusRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_liveStatus", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteLiveStatus)
			{
				try
				{
					var deleteLiveStatusHistoryRecord = JsonConvert.DeserializeObject<LiveStatusHistory>(data);
					// A payload of the JSON literal null deserializes to null and is skipped
					// without error.
					if (deleteLiveStatusHistoryRecord != null)
					{
						Database.DeleteLiveStatusHistory(deleteLiveStatusHistoryRecord);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_liveStatus", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllLiveStatus)
			{
				try
				{
					// Clears all saved live-status searches and leaves the reply empty.
					Database.DeleteAllLiveStatusHistory();
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_all_liveStatus", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchCoachLocator)
			{
				try
				{
					// Saved coach layouts, or a message when there are none.
					var coachLocatorModelList = Database.CoachLocatorModelList();
					if (coachLocatorModelList != null && coachLocatorModelList.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(coachLocatorModelList);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Coach", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveCoachLocator)
			{
				try
				{
					var saveCoachLocatorModelRecord = JsonConvert.DeserializeObject<CoachLocatorModel>(data);
					// The payload is saved as a CoachLocatorModel without changes.
					Database.SaveCoachLocatorModel(saveCoachLocatorModelRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Coach", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteCoachLocator)
			{
				try
				{
					// Despite its name, this variable holds a CoachLocatorModel.
					var deleteLiveStatusHistoryRecord = JsonConvert.DeserializeObject<CoachLocatorModel>(data);
					if (deleteLiveStatusHistoryRecord != null)
					{
						Database.DeleteCoachLocatorModel(deleteLiveStatusHistoryRecord);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_Coach", ex);
				}
			}
			else if (mode == (int)RequestMode.Calendar)
			{
				try
				{
					// Creates a device calendar event from the payload's start date, title, detail
					// and location; the reply stays empty.
					var pnrCalendarData = JsonConvert.DeserializeObject<PnrCalendarData>(data);
					NativeHelper.CreatEvent(pnrCalendarData.StartDate, pnrCalendarData.Title, pnrCalendarData.Detail, pnrCalendarData.Location);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("create_Calendar", ex);
				}
			}
			else if (mode == (int)RequestMode.Sharing)
			{
				try
				{
					var shareDataRecord = JsonConvert.DeserializeObject<ShareData>(data);
					// Hands the payload to the native share sheet; the reply stays empty.
					NativeHelper.ShareText(shareDataRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("share", ex);
				}
			}
			else if (mode == (int)RequestMode.Message)
			{
				try
				{
					// data is shown as a toast exactly as given.
					NativeHelper.ShowToast(data);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("Toast_MSG", ex);
				}
			}
			else if (mode == (int)RequestMode.InitMessage)
			{
				try
				{
					// The false argument is passed to NativeHelper.InitToast with the message
					// text.
					NativeHelper.InitToast(data, false);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("InitToast", ex);
				}
			}
			else if (mode == (int)RequestMode.AdPush)
			{
				try
				{
					// data is passed to NativeHelper.LoadFullAd unchanged.
					NativeHelper.LoadFullAd(data);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("full_ad", ex);
				}
			}
			else if (mode == (int)RequestMode.Connection)
			{
				try
				{
					// Connectivity serialized as the JSON literal true or false.
					grabbed = JsonConvert.SerializeObject(NativeHelper.HasConnection());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("check_connection", ex);
				}
			}
			else if (mode == (int)RequestMode.PhoneCall)
			{
				try
				{
					// data is handed to NativeHelper.PhoneCall unchanged.
					NativeHelper.PhoneCall(data);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("Phone_call", ex);
				}
			}
			else if (mode == (int)RequestMode.LocalNotify)
			{
				try
				{
					DateTime localScheduleTime = DateTime.Now;
					// Schedules a local notification 45 seconds from now, with data as its first
					// text and a fixed test text as the second.
					NativeHelper.LocalSchedule(localScheduleTime.AddSeconds(45), data, "This is Test", "", "");
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("Local_notification", ex);
				}
			}
			else if (mode == (int)RequestMode.GetMetroRoute)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// metro_siteurlValue is read with the indexer, so metro requests fail into
						// the catch until that setting exists.
						var siteUrlValue = Application.Current.Properties["metro_siteurlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						var metroRequest = JsonConvert.DeserializeObject<MetroSearchHistory>(data);
						// Station names go into the query string exactly as given, without URL
						// encoding.
						var StationPostdata = "metrotype=" + metroRequest.MetroType + "&source_station=" + metroRequest.StationFrom + "&destination_station=" + metroRequest.StationTo;
						// Metro routes use their own backend address and a GET to getroute with
						// the query appended; the body is empty.
						grabbed = RailPost.PostData(siteUrlValue + "getroute" + "?" + StationPostdata, "", "", "", "GET", "", false, true, timeout);
						if (grabbed != "Error" && grabbed != "")
						{
							// Text that is not MetroRootObject JSON throws into the catch, which
							// logs the raw reply.
							var metroRootObject = JsonConvert.DeserializeObject<MetroRootObject>(grabbed);
							if (metroRootObject.Data != null)
							{
								// Position matching runs only when a location is known with
								// positive latitude and longitude and there is at least one route
								// option. Each stop is then paired with a segment, and the device
								// is tested against it.
								if (NativeHelper.geoLocation != null && NativeHelper.geoLocation.Latitude > 0 && NativeHelper.geoLocation.Longitude > 0 && metroRootObject.Data.Count > 0)
								{
									var bUpate = false;
									foreach (var metro in metroRootObject.Data)
									{
										for (int i = 0; i < metro.Route.Count; i++)
										{
											GeoLocation tempStartGeoLocation = null;
											GeoLocation tempEndGeoLocation = null;
											// Segment for stop i: for an interior stop, from the
											// previous stop to this one; for the first stop, from
											// a point 0.005 degrees lower in both latitude and
											// longitude up to the stop; for the last stop, from
											// the stop to a point 0.005 degrees higher in both.
											if (i > 0 && i < metro.Route.Count - 1)
											{
												tempStartGeoLocation = new GeoLocation() { Latitude = metro.Route[i - 1].Latitude, Longitude = metro.Route[i - 1].Longitude, Address = metro.Route[i - 1].StopName };
												tempEndGeoLocation = new GeoLocation() { Latitude = metro.Route[i].Latitude, Longitude = metro.Route[i].Longitude, Address = metro.Route[i].StopName };
											}
											else if (i == 0)
											{
												tempStartGeoLocation = new GeoLocation() { Latitude = metro.Route[i].Latitude - 0.005, Longitude = metro.Route[i].Longitude - 0.005, Address = metro.Route[i].StopName };
												tempEndGeoLocation = new GeoLocation() { Latitude = metro.Route[i].Latitude, Longitude = metro.Route[i].Longitude, Address = metro.Route[i].StopName };
											}
											else
											{
												tempStartGeoLocation = new GeoLocation() { Latitude = metro.Route[i].Latitude, Longitude = metro.Route[i].Longitude, Address = metro.Route[i].StopName };
												tempEndGeoLocation = new GeoLocation() { Latitude = metro.Route[i].Latitude + 0.005, Longitude = metro.Route[i].Longitude + 0.005, Address = metro.Route[i].StopName };
											}
											// GeoWithin decides whether the device lies within the
											// segment. On every match the current position and the
											// segment's end stop names are written to that route
											// option, so a later match in the loop overwrites an
											// earlier one.
											if (GeoWithin(NativeHelper.geoLocation, tempStartGeoLocation, tempEndGeoLocation))
											{
												bUpate = true;
												metro.CurrLatitude = NativeHelper.geoLocation.Latitude;
												metro.CurrLongitude = NativeHelper.geoLocation.Longitude;
												metro.CurrStartStop = tempStartGeoLocation.Address;
												metro.CurrEndStop = tempEndGeoLocation.Address;
											}
										}
									}
									// The reply is re-serialized only when some segment matched;
									// otherwise the server text is returned unchanged.
									if (bUpate)
									{
										grabbed = JsonConvert.SerializeObject(metroRootObject);
									}
								}
								// Every successful route is saved as history under the first and
								// last stop of the first option, with all options stored as JSON.
								// Data must hold at least one option with at least one stop, or
								// the index throws.
								Database.SaveMetroRoute(new MetroSearchHistory() { MetroType = metroRequest.MetroType, StationFrom = metroRootObject.Data[0].Route[0].StopName, StationTo = metroRootObject.Data[0].Route[metroRootObject.Data[0].Route.Count - 1].StopName, StationRoute = JsonConvert.SerializeObject(metroRootObject.Data) });
							}
							// Analytics records the raw query string as the request.
							NativeHelper.LogFireAnalytics(mode.ToString(), "getmetroroute", osVersionValue, appVersionValue, StationPostdata, grabbed);
						}
						else
						{
							// A failed or empty reply shows a toast and returns the raw reply,
							// which is Error or empty.
							NativeHelper.ShowToast("Some error Occured. Please try later.");
						}
					}
					else
					{
						NativeHelper.ShowToast("Seems like there is a problem with your internet connection. Please try later.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("getmetroroute-->" + grabbed, ex);
				}
			}
			else if (mode == (int)RequestMode.SaveMetroRoute)
			{
				try
				{
					var MetroSearchHistoryRecord = JsonConvert.DeserializeObject<MetroSearchHistory>(data);
					// Saves the payload as metro history without changes.
					Database.SaveMetroRoute(MetroSearchHistoryRecord);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("SaveMetroRoute", ex);
				}
			}
			else if (mode == (int)RequestMode.LoadMetroHistory)
			{
				try
				{
					// An empty payload passes 0 to GetMetroHistory; otherwise data must be an
					// integer, or the conversion throws.
					var metroHistoryData = Database.GetMetroHistory((!string.IsNullOrEmpty(data) ? System.Convert.ToInt32(data) : 0));
					if (metroHistoryData != null && metroHistoryData.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(metroHistoryData);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No records available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("LoadMetroHistory", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteMetro)
			{
				try
				{
					// Only positive route ids are deleted; non-numeric text throws into the catch.
					var iMetroRouteId = int.Parse(data);
					if (iMetroRouteId > 0)
					{
						Database.DeleteMetroRoute(iMetroRouteId);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_MetroRoute", ex);
				}
			}
			else if (mode == (int)RequestMode.LoadGeoLocation)
			{
				try
				{
					// When no location is known yet, the permission check is started and a JSON
					// message is returned in place of coordinates.
					if (NativeHelper.geoLocation != null)
					{
						grabbed = JsonConvert.SerializeObject(NativeHelper.geoLocation);
					}
					else
					{
						NativeHelper.CheckPermission();
						grabbed = JsonConvert.SerializeObject("GeoLocation is not available.");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("LoadGeoLocation", ex);
				}
			}
			else if (mode == (int)RequestMode.LiveStockAlert)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						if (NativeHelper.geoLocation != null)
						{
							GeoLocation geoData = NativeHelper.geoLocation;
							// The coordinates are formatted with the current culture's number
							// format, and the counter from data is added as is.
							string liveData = string.Format("{0}={1}&{2}={3}&{4}={5}",
								"Latitude", geoData.Latitude, "Longitude", geoData.Longitude, "Counter", data);
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// Posted as a form body to a fixed endpoint under the backend address,
							// with GlobalTimeout when set.
							grabbed = RailPost.PostData(siteUrlValue + "instagramlatlong", "", "", "", "POST", liveData, false, false, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "instagramlatlong", osVersionValue, appVersionValue, string.Format("{0}={1}", "Counter", data), grabbed);

						}
						else
						{
							NativeHelper.CheckPermission();
							// No location: the permission check is started and a failure without
							// SyncDate is returned.
							grabbed = JsonConvert.SerializeObject(new GenericFailure()
							{
								Status = false,
								Message = "GeoLocation is not available."
							});
						}
					}
					else
					{
						// This offline reply has no SyncDate, unlike most other branches.
						grabbed = JsonConvert.SerializeObject(new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						});
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("instagramlatlong", ex);
				}
			}
			else if (mode == (int)RequestMode.CricFilterMovie)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// The three movie modes send data as a single form field, Query or
						// MovieId, to the cricket backend address.
						var linkHttpMessage = string.Format("{0}={1}", "Query", data);
						var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						// The endpoint name is appended directly to cric_siteurlValue, which must
						// end where a path can follow.
						grabbed = RailPost.PostData(siteUrlValue + "filtermovie", "", "", "", "POST", linkHttpMessage, false, false, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "filtermovie", osVersionValue, appVersionValue, linkHttpMessage, grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
					NativeHelper.LogException("filtermovie", ex);
				}
			}
			else if (mode == (int)RequestMode.CricNowPlaying)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						var linkHttpMessage = string.Format("{0}={1}", "Query", data);
						var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						// Same request shape as filtermovie, sent to nowplaying.
						grabbed = RailPost.PostData(siteUrlValue + "nowplaying", "", "", "", "POST", linkHttpMessage, false, false, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "nowplaying", osVersionValue, appVersionValue, linkHttpMessage, grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
					NativeHelper.LogException("nowplaying", ex);
				}
			}
			else if (mode == (int)RequestMode.CricMoviePlaces)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						var linkHttpMessage = string.Format("{0}={1}", "MovieId", data);
						var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						// MovieId carries data to moviedetails, and the analytics call here uses
						// the default isAuto value.
						grabbed = RailPost.PostData(siteUrlValue + "moviedetails", "", "", "", "POST", linkHttpMessage, false, false, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "moviedetails", osVersionValue, appVersionValue, linkHttpMessage, grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
					NativeHelper.LogException("moviedetails", ex);
				}
			}
			else if (mode == (int)RequestMode.CabLocation)
			{
				try
				{
					// Cab options near the device. data is matched case-insensitively against each
					// of two provider names, so one request can ask for both. The results are
					// merged into one CabResult: categories, code, message and times come from the
					// first provider and products from the second.
					if (NativeHelper.HasConnection())
					{
						if (NativeHelper.geoLocation != null)
						{
							var latValue = NativeHelper.geoLocation.Latitude;
							var lonValue = NativeHelper.geoLocation.Longitude;
							// The address shown comes from NativeHelper.CheckLocation for the same
							// coordinates.
							var addressValue = NativeHelper.CheckLocation(latValue, lonValue);
							CabResult olaResultData = null;
							CabResult uberResultData = null;
							if (data.ToLower().Contains("ola"))
							{
								// ProcessCabLocation returns null or a CabResult; a provider that
								// was not asked for stays null and adds nothing to the merge.
								olaResultData = ProcessCabLocation("Ola", latValue, lonValue);
							}
							if (data.ToLower().Contains("uber"))
							{
								uberResultData = ProcessCabLocation("Uber", latValue, lonValue);
							}
							var cabResultData = new CabResult();
							if (olaResultData != null)
							{
								cabResultData.categories = olaResultData.categories;
								cabResultData.code = olaResultData.code;
								cabResultData.message = olaResultData.message;
								cabResultData.times = olaResultData.times;
							}
							if (uberResultData != null)
							{
								cabResultData.products = uberResultData.products;
							}

							// Status is true whenever a location was known, even if neither
							// provider returned data.
							grabbed = JsonConvert.SerializeObject(new CabResponse
							{
								Address = addressValue,
								Data = cabResultData,
								Status = true
							});
							if (string.IsNullOrEmpty(grabbed))
							{
								grabbed = JsonConvert.SerializeObject(new GenericFailure()
								{
									Status = false,
									Message = "Cab Service is not available."
								});
							}
							// Analytics records the raw provider text from the payload.
							NativeHelper.LogFireAnalytics(mode.ToString(), "nearlocation", osVersionValue, appVersionValue, string.Format("{0}={1}", "CabType", data), grabbed);
						}
						else
						{
							NativeHelper.CheckPermission();
							grabbed = JsonConvert.SerializeObject(new GenericFailure()
							{
								Status = false,
								Message = "GeoLocation is not available."
							});
						}
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						});
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("nearlocation", ex);
				}
			}
			else if (mode == (int)RequestMode.CabStation)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// The payload names a station in Address and the providers in Type.
						CabData cabStationData = JsonConvert.DeserializeObject<CabData>(data);
						if (NativeHelper.geoLocation != null)
						{
							// Cabs are searched at the saved coordinates of the named station
							// instead of at the device. A device location is still required first,
							// and an unknown station gets the same GeoLocation message.
							var railwayStation = Database.GetLatLong(cabStationData.Address);
							if (railwayStation != null)
							{
								var olaUber = cabStationData.Type;
								var latValue = System.Convert.ToDouble(railwayStation.Latitude, CultureInfo.InvariantCulture);
								var lonValue = System.Convert.ToDouble(railwayStation.Longitude, CultureInfo.InvariantCulture);
								var addressValue = NativeHelper.CheckLocation(latValue, lonValue);
								CabResult olaResultData = null;
								CabResult uberResultData = null;
								if (olaUber.ToLower().Contains("ola"))
								{
									olaResultData = ProcessCabLocation("Ola", latValue, lonValue);
								}
								if (olaUber.ToLower().Contains("uber"))
								{
									uberResultData = ProcessCabLocation("Uber", latValue, lonValue);
								}
								var cabResultData = new CabResult();
								if (olaResultData != null)
								{
									cabResultData.categories = olaResultData.categories;
									cabResultData.code = olaResultData.code;
									cabResultData.message = olaResultData.message;
									cabResultData.times = olaResultData.times;
								}
								if (uberResultData != null)
								{
									cabResultData.products = uberResultData.products;
								}
								grabbed = JsonConvert.SerializeObject(new CabResponse
								{
									Address = addressValue,
									Data = cabResultData,
									Status = true
								});
								if (string.IsNullOrEmpty(grabbed))
								{
									grabbed = JsonConvert.SerializeObject(new GenericFailure()
									{
										Status = false,
										Message = "Cab Service is not available."
									});
								}
								// Analytics records the provider text from the payload's Type.
								NativeHelper.LogFireAnalytics(mode.ToString(), "nearstation", osVersionValue, appVersionValue, string.Format("{0}={1}", "CabType", olaUber), grabbed);
							}
							else
							{
								NativeHelper.CheckPermission();
								grabbed = JsonConvert.SerializeObject(new GenericFailure()
								{
									Status = false,
									Message = "GeoLocation is not available."
								});
							}
						}
						else
						{
							NativeHelper.CheckPermission();
							grabbed = JsonConvert.SerializeObject(new GenericFailure()
							{
								Status = false,
								Message = "GeoLocation is not available."
							});
						}
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						});
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("nearstation", ex);
				}
			}
			else if (mode == (int)RequestMode.UniqueShortNews || mode == (int)RequestMode.UniqueLongNews || mode == (int)RequestMode.UniqueSports)
			{
				try
				{
					// FetchNotification is keyed by the mode value itself, so each of the three
					// modes reads its own category.
					var FetchDataValue = Database.FetchNotification(mode);
					if (FetchDataValue != null && FetchDataValue.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(FetchDataValue);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No Data Found");
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_Notification", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveStory)
			{
				try
				{
					// Each server item is copied into AlertAnnouncementData and saved with its
					// image path. The notifications for this mode are then read back and returned.
					var notificationData = JsonConvert.DeserializeObject<List<AlertAnnouncement_ServerData>>(data);
					foreach (AlertAnnouncement_ServerData temp in notificationData)
					{
						Database.SaveNotification(new AlertAnnouncementData()
						{
							Activated = temp.Activated,
							DateTime = temp.DateTime,
							Deleted = temp.Deleted,
							_id = temp.Id,
							Image = temp.img,
							Message = temp.Message,
							Page = temp.Page,
							PushTime = temp.PushTime,
							Type = temp.Type,
							Url = temp.Url,
							txt = temp.txt

						}, temp.ImagePath);
					}
					// The read-back uses SaveStory as its key, the same way the news modes use
					// their own mode value.
					var FetchDataValue = Database.FetchNotification(mode);
					if (FetchDataValue != null && FetchDataValue.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(FetchDataValue);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject("No Data Found");
					}

				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_Notification-->" + data, ex);
				}
			}
			else if (mode == (int)RequestMode.GetSocialPages)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						// The payload gives URL, Title and Subject.
						var parsedata = JsonConvert.DeserializeObject<HTML_RequestData>(data);
						HTML_RequestData obj = new HTML_RequestData();
						// The local file name is the text after the last slash of the URL; a URL
						// ending in a slash gives an empty name.
						string local_path = parsedata.URL.Split('/').LastOrDefault();
						// The reply keeps Title and Subject and replaces URL with whatever
						// DownloadData returns for the saved file.
						obj.URL = RailPost.DownloadData(parsedata.URL, local_path);
						obj.Title = parsedata.Title;
						obj.Subject = parsedata.Subject;
						grabbed = JsonConvert.SerializeObject(obj);
						NativeHelper.LogFireAnalytics(mode.ToString(), "downloadfile", osVersionValue, appVersionValue, string.Format("{0}={1}", "Title", parsedata.Title), grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("downloadfile", ex);
				}

			}
			else if (mode == (int)RequestMode.SavePnrTestData)
			{
				try
				{
					// Builds a fixed sample booking and hands it to ProcessPnrStatus with the
					// third argument true; the reply stays empty.
					RestPnrStatus PnrRecord = new RestPnrStatus();
					List<CurrentStatus> list = new List<CurrentStatus>();
					CurrentStatus currentStatus = new CurrentStatus();
					currentStatus.BookingStatus = "RAC 18,GNWL";
					currentStatus.Status = "RAC 7 ";
					currentStatus.Detail = "N / A ";
					list.Add(currentStatus);
					TimeForAlarm item = new TimeForAlarm();
					item.SourceTime = "19:15";
					item.DestinationTime = "05:35";
					PnrRecord.Time = item;
					PnrRecord.StatusList = list;
					PnrRecord.Pnr = "2549440247";
					PnrRecord.Number = "12226";
					PnrRecord.TrainName = "KAIFIYAT EXP";
					PnrRecord.Date = "02-11-2016 ";
					PnrRecord.FromStation = "DLI";
					PnrRecord.ToStation = "FD";
					PnrRecord.Classs = "SL";
					PnrRecord.ClassName = "Sleeper";
					PnrRecord.ChartPrepair = "Chart Not Prepared";
					PnrRecord.BoardingCode = "DLI";
					PnrRecord.BoardingName = "Delhi Jn";
					PnrRecord.BoardingDate = "02-11-2016";
					PnrRecord.BoardingTime = "19:15";
					PnrRecord.DepartureHaltTime = "Start";
					PnrRecord.DeparturePlatform = "16";
					PnrRecord.DestinationCode = "FD";
					PnrRecord.DestinationName = "Faizabad Jn";
					PnrRecord.ArrivalDate = "03-11-2016";
					PnrRecord.ArrivalTime = "05:35";
					PnrRecord.ArrivalHaltTime = "2 mins halt";
					PnrRecord.ArrivalPlatform = "1";
					PnrRecord.CoachPosition = "N / A";
					PnrRecord.TotalFare = "380";
					PnrRecord.TrainType = "SUPERFAST";
					PnrRecord.Pantry = "0";
					PnrRecord.TravelDistance = "643 km";

					ProcessPnrStatus("2549440247", JsonConvert.SerializeObject(PnrRecord), true);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("testing", ex);
				}
			}
			else if (mode == (int)RequestMode.MetroStation || mode == (int)RequestMode.CabMetroStation)
			{
				try
				{
					MetroSearchHistory data2 = JsonConvert.DeserializeObject<MetroSearchHistory>(data);
					// MetroType is turned into its enum member name for the lookup.
					var strMetroType = System.Enum.GetName(typeof(MetroType), data2.MetroType);
					// StationFrom is searched when present; otherwise StationTo is used.
					var loadMetroStation = Database.GetMetroStation(!string.IsNullOrEmpty(data2.StationFrom) ? data2.StationFrom : data2.StationTo, strMetroType);
					if (loadMetroStation != null && loadMetroStation.Count > 0)
					{
						// The list is serialized whether or not it has entries, so a null list
						// becomes the JSON literal null.
						grabbed = JsonConvert.SerializeObject(loadMetroStation);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(loadMetroStation);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("LoadSourceMetroStation", ex);
				}
			}
			else if (mode == (int)RequestMode.CabMetroStationList)
			{
				try
				{
					MetroSearchHistory data2 = JsonConvert.DeserializeObject<MetroSearchHistory>(data);
					// Every station of the chosen metro type, serialized as a list or as null.
					var loadMetroStation = Database.GetMetroStationList(System.Enum.GetName(typeof(MetroType), data2.MetroType));
					if (loadMetroStation != null && loadMetroStation.Count > 0)
					{
						grabbed = JsonConvert.SerializeObject(loadMetroStation);
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(loadMetroStation);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("LoadSourceMetroStation", ex);
				}
			}
			else if (mode == (int)RequestMode.CheckConnection || mode == (int)RequestMode.CheckMetroStation || mode == (int)RequestMode.CheckFareConnection)
			{
				try
				{
					// Three modes share this check; Status is the text Yes or No rather than a
					// boolean.
					CheckConnection data2 = new CheckConnection();
					if (NativeHelper.HasConnection())
					{
						data2.Status = "Yes";
					}
					else
					{
						data2.Status = "No";
					}
					grabbed = JsonConvert.SerializeObject(data2);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("search_fare", ex);
				}
			}
			else if (mode == (int)RequestMode.CheckLiveStatus)
			{
				try
				{
					// Echoes the request's No and Name beside the connectivity status.
					CheckConnection data2 = JsonConvert.DeserializeObject<CheckConnection>(data);
					CheckConnection data3 = new CheckConnection();
					if (NativeHelper.HasConnection())
					{
						data3.Status = "Yes";
					}
					else
					{
						data3.Status = "No";
					}
					data3.No = data2.No;
					data3.Name = data2.Name;
					grabbed = JsonConvert.SerializeObject(data3);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("live_status", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchPassenger || mode == (int)RequestMode.EditPassenger)
			{
				try
				{
					// An empty payload lists all passengers. Otherwise the payload is passed to
					// EditPassenger and its return value is serialized.
					if (string.IsNullOrEmpty(data))
					{
						grabbed = JsonConvert.SerializeObject(Database.PassengerList());
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(Database.EditPassenger(JsonConvert.DeserializeObject<PassengerInfo>(data)));
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_passenger", ex);
				}
			}
			else if (mode == (int)RequestMode.SavePassenger)
			{
				try
				{
					// After saving, the full updated passenger list is returned.
					Database.SavePassengerInfo(JsonConvert.DeserializeObject<PassengerInfo>(data));
					grabbed = JsonConvert.SerializeObject(Database.PassengerList());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_passenger", ex);
				}
			}
			else if (mode == (int)RequestMode.InsertPassenger)
			{
				try
				{
					// Bulk insert of a passenger list; the reply stays empty.
					Database.SavePassengerList(JsonConvert.DeserializeObject<List<PassengerInfo>>(data));
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_passengerlist", ex);
				}
			}
			else if (mode == (int)RequestMode.DeletePassenger)
			{
				try
				{
					// Non-positive ids skip the delete, but the current list is still returned.
					var tempDB = int.Parse(data);
					if (tempDB > 0)
					{
						Database.DeletePassengerInfo(tempDB);
					}
					grabbed = JsonConvert.SerializeObject(Database.PassengerList());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_passenger", ex);
				}
			}
			else if (mode == (int)RequestMode.SavePassalarm)
			{
				try
				{
					// Saves a station alarm. When the station's coordinates are known and the
					// device has a location, a geo alarm is registered with the saved id, the
					// station's coordinates and the distance from the payload.
					AlarmInfo temp = JsonConvert.DeserializeObject<AlarmInfo>(data);
					var numberkeyValueEventId = Database.SaveAlarmInfo(temp);
					var railwayStation = Database.GetLatLong(temp.StationNameAndCode);
					if (railwayStation != null && NativeHelper.geoLocation != null)
					{
						geoalarm row = new geoalarm();
						row.id = numberkeyValueEventId;
						row.latitude = System.Convert.ToDouble(railwayStation.Latitude, CultureInfo.InvariantCulture);
						row.longitude = System.Convert.ToDouble(railwayStation.Longitude, CultureInfo.InvariantCulture);
						row.distance = System.Convert.ToInt32(temp.Distance);
						// from_station is left empty, and to_station holds the station text from
						// the payload.
						row.from_station = "";
						row.to_station = temp.StationNameAndCode;
						// Registered with the current local time as its start.
						NativeHelper.SetGeoAlarm(DateTime.Now, row);
					}
					// The full alarm list is returned whether or not a geo alarm was registered.
					grabbed = JsonConvert.SerializeObject(Database.PassAlarmList());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_passalarm", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchPassAlarm || mode == (int)RequestMode.EditPassAlarm)
			{
				try
				{
					if (string.IsNullOrEmpty(data))
					{
						// An empty payload lists all station alarms; otherwise EditPassAlarm's
						// return value is serialized.
						grabbed = JsonConvert.SerializeObject(Database.PassAlarmList());
					}
					else
					{
						grabbed = JsonConvert.SerializeObject(Database.EditPassAlarm(JsonConvert.DeserializeObject<AlarmInfo>(data)));
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_passalarm", ex);
				}
			}
			else if (mode == (int)RequestMode.DeletePassAlarm)
			{
				try
				{
					var tempPA = int.Parse(data);
					if (tempPA > 0)
					{

						// DeletePassAlarm returns the geo alarms tied to the removed entry, and
						// they are cancelled natively when the list is non-null.
						List<geoalarm> deletedata = Database.DeletePassAlarm(tempPA);
						if (deletedata != null)
						{
							NativeHelper.DeleteGeoAlarm(deletedata);
						}

					}
					grabbed = JsonConvert.SerializeObject(Database.PassAlarmList());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("delete_passalarm", ex);
				}
			}
			else if (mode == (int)RequestMode.DeleteAllPassAlarm)
			{
				try
				{
					// Every stored station alarm is deleted and its geo alarms are cancelled
					// before the now-empty list is returned.
					List<geoalarm> deletedata = Database.DeleteAllPassAlarm();
					if (deletedata != null)
					{
						NativeHelper.DeleteGeoAlarm(deletedata);
					}
					grabbed = JsonConvert.SerializeObject(Database.PassAlarmList());
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("deleteall_passalarm", ex);
				}
			}
			else if (mode == (int)RequestMode.SaveUser)
			{
				try
				{
					var tempDB = JsonConvert.DeserializeObject<UserInfo>(data);
					// A blank user name deletes the stored user instead of saving. Either way the
					// payload's Selection is returned.
					if (!string.IsNullOrEmpty(tempDB.UserName))
					{
						Database.SaveUserInfo(tempDB);
					}
					else
					{
						Database.DeleteUserInfo();
					}
					grabbed = JsonConvert.SerializeObject(tempDB.Selection);
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("save_user", ex);
				}
			}
			else if (mode == (int)RequestMode.FetchUser)
			{
				try
				{
					var tempDB = Database.GetUserInfo();
					// No stored user leaves the reply empty.
					if (tempDB != null)
					{
						grabbed = JsonConvert.SerializeObject(tempDB);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("fetch_user", ex);
				}
			}
			else if (mode == (int)RequestMode.GetFeedback)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// Posts the device id and type as JSON to getfeedback.
						var feedBack = new MainWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						feedBack.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						string postData = JsonConvert.SerializeObject(feedBack);
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "getfeedback", "", "", "", "POST", postData, false, true, timeout);
						// The reply is wrapped in a GenericSuccess with Status true. Text that is
						// not RailwayFeedback JSON throws, and the raw reply is returned.
						var railwayFeedback = JsonConvert.DeserializeObject<RailwayFeedback>(grabbed);
						grabbed = JsonConvert.SerializeObject(new GenericSuccess()
						{
							Status = true,
							Message = "Success",
							Data = railwayFeedback
						});
						NativeHelper.LogFireAnalytics(mode.ToString(), "getfeedback", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "feedback"), grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("getfeedback", ex);
				}
			}
			else if (mode == (int)RequestMode.UpdateFeedback)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						// The payload supplies the feedback, and device id, type, push token and
						// app version are filled in here.
						var feedBack = JsonConvert.DeserializeObject<FeedbackWrapper>(data);
						feedBack.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						var appVersionValueString = Application.Current.Properties.ContainsKey("appVersionValue") ? Application.Current.Properties["appVersionValue"].ToString() : string.Empty;
						feedBack.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						feedBack.DeviceToken = Application.Current.Properties.ContainsKey("RegistrationToken") ? Application.Current.Properties["RegistrationToken"].ToString() : string.Empty;
						feedBack.DeviceVersion = appVersionValueString;
						string postData = JsonConvert.SerializeObject(feedBack);
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "updatefeedback", "", "", "", "POST", postData, false, true, timeout);
						// The backend must answer with the text true or false. Convert.ToBoolean
						// throws on anything else, and the raw reply is returned.
						var railwayFeedback = System.Convert.ToBoolean(grabbed);
						grabbed = JsonConvert.SerializeObject(new GenericSuccess()
						{
							Status = true,
							Message = "Success",
							Data = railwayFeedback
						});
						NativeHelper.LogFireAnalytics(mode.ToString(), "updatefeedback", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "feedback"), grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("updatefeedback", ex);
				}
			}
			else if (mode == (int)RequestMode.Gettriproute)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						pnrstatus master = JsonConvert.DeserializeObject<pnrstatus>(data);
						// Only the two station fields of the posted booking row are sent,
						// unencoded, as a form body.
						var linkHttpMessage = "FromStation=" + master.FromStation + "&ToStation=" + master.ToStation;
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						grabbed = RailPost.PostData(siteUrlValue + "gettriproute", "", "", "", "POST", linkHttpMessage, false, false, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "gettriproute", osVersionValue, appVersionValue, linkHttpMessage, grabbed);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("gettriproute", ex);
				}
			}
			else if (mode == (int)RequestMode.Triproutestations || mode == (int)RequestMode.Triproutesearch)
			{
				try
				{
					if (NativeHelper.HasConnection())
					{
						var linkHttpMessage = string.Format("{0}={1}", "FromStation", data);
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						// Both modes post the station text as FromStation to triproutesearch.
						grabbed = RailPost.PostData(Application.Current.Properties["siteUrlValue"].ToString() + "triproutesearch", "", "", "", "POST", linkHttpMessage, false, false, timeout);
						NativeHelper.LogFireAnalytics(mode.ToString(), "triproutesearch", osVersionValue, appVersionValue, linkHttpMessage, grabbed, false);
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				catch (System.Exception ex)
				{
                    NativeHelper.LogException("triproutesearch", ex);
				}
			}
			else
			{
				if (mode == (int)RequestMode.TrainSeat)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							// Posts source, destination and train option as mode=train_seat.
							// Offline, nothing is set and the empty string is returned.
							var trainSeatDataRecord = JsonConvert.DeserializeObject<TrainSeatData>(data);
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							var deviceId = Application.Current.Properties["deviceIdValue"].ToString();
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}&src_stncode={3}&dstn_stncode={4}&trainopt={5}",
							                                    "train_seat", deviceId, deviceTypeInt,
							                                    trainSeatDataRecord.Source, trainSeatDataRecord.Destination,
							                                    trainSeatDataRecord.TrainOpt);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "train_seat", osVersionValue, appVersionValue, string.Format("{0}={1}",
							                                  "trainopt", data), grabbed);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("train_seat", ex);
					}
				}
				else if (mode == (int)RequestMode.TrainRoute || mode == (int)RequestMode.TrainRouteCache)
				{
					try
					{
						// Route by train number. When TrainScrapping is positive, the request goes
						// through RailApi with no connection check; only the backend path checks
						// connectivity. The holiday live-status modes call this branch through
						// Data.
						var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						var deviceId = Application.Current.Properties["deviceIdValue"].ToString();
						var platformValueString = Application.Current.Properties["platformValue"].ToString();
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}&trnno={3}", "routebynumber",
						                                    deviceId, deviceTypeInt, data);
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						// TrainScrapping decides between RailApi and the backend for route and
						// train search only.
						if (Application.Current.Properties.ContainsKey("TrainScrapping"))
						{
							trainScrapping = System.Convert.ToInt32(Application.Current.Properties["TrainScrapping"].ToString());
						}
						if (trainScrapping > 0)
						{
							var stationDataValue = linkHttpMessage;
							// The form body is split into the RailApi dictionary under the same
							// rules as the other lookups: every pair needs an = and keys must be
							// unique.
							var stationStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							stationStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(stationStatusDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						else if (NativeHelper.HasConnection())
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
						// Logged on every path, including the offline failure.
						NativeHelper.LogFireAnalytics(mode.ToString(), "routebynumber", osVersionValue, appVersionValue, string.Format("{0}={1}",
						                                  "trnno", data), grabbed);
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("routebynumber", ex);
					}
				}
				else if (mode == (int)RequestMode.TrainCoachLocator)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							var deviceId = Application.Current.Properties["deviceIdValue"].ToString();
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							// Posts the train number as TrainNo with mode=coachlocator.
							var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}&TrainNo={3}",
							                                    "coachlocator", deviceId, deviceTypeInt, data);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "coachlocator", osVersionValue, appVersionValue,
							                               string.Format("{0}={1}", "TrainNo", data), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("coachlocator", ex);
					}
				}
				else if (mode == (int)RequestMode.PlatformLocator)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							// The payload gives the train number and boarding platform, both sent
							// as plain form fields.
							var platformInfo = JsonConvert.DeserializeObject<PlatformInfo>(data);
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							var deviceId = Application.Current.Properties["deviceIdValue"].ToString();
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}&train_number={3}&boarding_platform={4}",
							                                    "platform_locator", deviceId, deviceTypeInt,
							                                    platformInfo.train_number, platformInfo.boarding_platform);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "platformlocator", osVersionValue, appVersionValue, string.Format("{0}={1}&{2}={3}",
							                                  "train_number", platformInfo.train_number, "boarding_platform", platformInfo.boarding_platform),
							                               grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("platformlocator", ex);
					}
				}
				else if (mode == (int)RequestMode.FindTrain)
				{
					// Train search by number, by name, or by stations and class. These settings
					// are read with ContainsKey checks, so missing keys give empty values instead
					// of throwing. A usable result is also saved as search history.
					string siteUrlValue = "";
					var deviceId = "";
					var platformValueString = "";

					try
					{
						if (Application.Current.Properties.ContainsKey("siteUrlValue"))
						{
							siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("deviceIdValue"))
						{
							deviceId = Application.Current.Properties["deviceIdValue"].ToString();
						}
						if (Application.Current.Properties.ContainsKey("platformValue"))
						{
							platformValueString = Application.Current.Properties["platformValue"].ToString();
						}
						var findTrainData = JsonConvert.DeserializeObject<FindTrainInfo>(data);
						int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
						var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}", "findtrain", deviceId, deviceTypeInt);
						// Only one criterion is sent: a train number wins over a name, and
						// stations with class are used only when both are empty. Class filter,
						// date and year are appended independently.
						if (!string.IsNullOrEmpty(findTrainData.trnno))
						{
							linkHttpMessage += string.Format("&trnno={0}", findTrainData.trnno);
						}
						else if (!string.IsNullOrEmpty(findTrainData.trnname))
						{
							linkHttpMessage += string.Format("&trnname={0}", findTrainData.trnname);
						}
						else
						{
							linkHttpMessage += string.Format("&src_stncode={0}&dstn_stncode={1}&classopt={2}", findTrainData.src_stncode,
							                                 findTrainData.dstn_stncode, findTrainData.classopt);
						}
						if (!string.IsNullOrEmpty(findTrainData.train_class))
						{
							linkHttpMessage += string.Format("&train_class={0}", findTrainData.train_class);
						}
						if (!string.IsNullOrEmpty(findTrainData.day) && !string.IsNullOrEmpty(findTrainData.month))
						{
							linkHttpMessage += string.Format("&day={0}&month={1}", findTrainData.day, findTrainData.month);
						}
						if (!string.IsNullOrEmpty(findTrainData.year))
						{
							linkHttpMessage += string.Format("&year={0}", findTrainData.year);
						}
						if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
						{
							timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
						}
						if (Application.Current.Properties.ContainsKey("TrainScrapping"))
						{
							trainScrapping = System.Convert.ToInt32(Application.Current.Properties["TrainScrapping"].ToString());
						}
						// Same routing as the route lookup: RailApi when TrainScrapping is
						// positive, otherwise the backend when online, otherwise the offline
						// failure.
						if (trainScrapping > 0)
						{
							var stationDataValue = linkHttpMessage;
							var stationStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							stationStatusDataDictionary.Add("langcode", "en");
							var railApi = new RailApi(stationStatusDataDictionary);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						else if (NativeHelper.HasConnection())
						{
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
						// History saving has its own try, so a malformed reply is logged without
						// losing grabbed or the analytics call below.
						try
						{
							var findTrainContent = JsonConvert.DeserializeObject<ResultData>(grabbed);
							// A Data value that prints as [] means no trains, and nothing is
							// saved.
							if (findTrainContent.Data != null && findTrainContent.Data.ToString() != "[]")
							{
								var findTrainListObject = JsonConvert.DeserializeObject<List<FindTrainInfo>>(findTrainContent.Data.ToString());
								SearchTrainHistory saveSearchTrainHistoryRecord = new SearchTrainHistory();
								// Station names fall back to the first result's From and To when
								// the request carries none.
								if (findTrainData.From == "" || findTrainData.From == null)
								{
									saveSearchTrainHistoryRecord.SourceStation = findTrainListObject[0].From;
								}
								else
								{
									saveSearchTrainHistoryRecord.SourceStation = findTrainData.From;
								}
								saveSearchTrainHistoryRecord.SourceStationCode = findTrainData.src_stncode;
								if (findTrainData.To == "" || findTrainData.To == null)
								{
									saveSearchTrainHistoryRecord.DestinationStation = findTrainListObject[0].To;
								}
								else
								{
									saveSearchTrainHistoryRecord.DestinationStation = findTrainData.To;
								}
								saveSearchTrainHistoryRecord.DestinationStationCode = findTrainData.dstn_stncode;
								// An empty, ZZ or null class is stored as ALL CLASS.
								saveSearchTrainHistoryRecord.Class = findTrainData.classopt == "" || findTrainData.classopt == "ZZ" || findTrainData.classopt == null ? "ALL CLASS" : findTrainData.classopt;
								// The whole result is stored wrapped in a ResultDataResult.
								saveSearchTrainHistoryRecord.Result = JsonConvert.SerializeObject(new ResultDataResult() { Data = findTrainContent.Data });
								var validDate = false;
								if (!string.IsNullOrEmpty(findTrainData.day) && !string.IsNullOrEmpty(findTrainData.month))
								{
									DateTime date1 = DateTime.MinValue;
									// Same date rule as the fare history: d/M/yyyy with the
									// current local year as fallback, and Date not Selected when
									// the parse fails or the day or month is missing.
									validDate = DateTime.TryParseExact(findTrainData.day + "/" + findTrainData.month + "/" + (string.IsNullOrEmpty(findTrainData.year) ? DateTime.Now.Year.ToString() : findTrainData.year), "d/M/yyyy", null, DateTimeStyles.None, out date1);
									if (validDate)
									{
										saveSearchTrainHistoryRecord.Date = date1.ToString("ddd dd MMM, yyyy");
									}
								}
								if (!validDate)
								{
									saveSearchTrainHistoryRecord.Date = "Date not Selected";
								}
								Database.SaveSearchTrainHistory(saveSearchTrainHistoryRecord);
							}
						}
						catch (System.Exception ex)
						{
                            NativeHelper.LogException("save_Train-->" + grabbed, ex);
						}
						// The analytics key matches the criterion that was sent.
						if (!string.IsNullOrEmpty(findTrainData.trnno))
						{
							NativeHelper.LogFireAnalytics(mode.ToString(), "findtrain", osVersionValue, appVersionValue, string.Format("{0}={1}", "trnno", findTrainData.trnno), grabbed);
						}
						else if (!string.IsNullOrEmpty(findTrainData.trnname))
						{
							NativeHelper.LogFireAnalytics(mode.ToString(), "findtrain", osVersionValue, appVersionValue, string.Format("{0}={1}", "trnname", findTrainData.trnname), grabbed);
						}
						else
						{
							NativeHelper.LogFireAnalytics(mode.ToString(), "findtrain", osVersionValue, appVersionValue, string.Format("{0}={1}&{2}={3}&{4}={5}", "src_stncode", findTrainData.src_stncode,
							                                                                                                    "dstn_stncode", findTrainData.dstn_stncode, "classopt", findTrainData.classopt), grabbed);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("findtrain-->" + grabbed, ex);
					}
				}
				else if (mode == (int)RequestMode.Feedback)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							var deviceId = Application.Current.Properties["deviceIdValue"].ToString();
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							int deviceTypeInt = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							// This mode posts mode=setting with only the device id and type.
							var linkHttpMessage = string.Format("mode={0}&DeviceId={1}&DeviceType={2}", "setting", deviceId, deviceTypeInt);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, false, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "setting", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "setting"), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("setting", ex);
					}
				}
				else if (mode == (int)RequestMode.Notification)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							// The payload supplies the request, including Counter, and the device
							// id and type are filled in here. In this branch only, platform Web
							// also maps to 1.
							var updateSocial = JsonConvert.DeserializeObject<RequestWrapper>(data);
							updateSocial.DeviceId = Application.Current.Properties["deviceIdValue"].ToString();
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							updateSocial.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : (platformValueString == "Web" ? 1 : 0)));
							string postData = JsonConvert.SerializeObject(updateSocial);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue + "getnotifications", "", "", "", "POST", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getnotifications", osVersionValue, appVersionValue, string.Format("{0}={1}",
							                                  "Counter", updateSocial.Counter.HasValue ? updateSocial.Counter.Value : 0), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getnotifications", ex);
					}
				}
				else if (mode == (int)RequestMode.Social)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							// Posts the device id and type as JSON to getsocials; the reply is
							// returned as is.
							var updateSocial = new RequestWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							updateSocial.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							string postData = JsonConvert.SerializeObject(updateSocial);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue + "getsocials", "", "", "", "POST", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getsocials", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "social"), grabbed, false);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getsocials", ex);
					}
				}
				else if (mode == (int)RequestMode.Twitter)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							// Same request as the social list, sent to gettwitters.
							var updateSocial = new RequestWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							updateSocial.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							string postData = JsonConvert.SerializeObject(updateSocial);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue + "gettwitters", "", "", "", "POST", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "gettwitters", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "twitter"), grabbed, false);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("gettwitters", ex);
					}
				}
				else if (mode == (int)RequestMode.GetVersion)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							// Same request shape, sent to getversions.
							var getVersion = new RequestWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							getVersion.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							string postData = JsonConvert.SerializeObject(getVersion);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue + "getversions", "", "", "", "POST", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getversions", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "version"), grabbed, false);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getversions", ex);
					}
				}
				else if (mode == (int)RequestMode.Games)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							// Same request shape, sent to getgames.
							var getVersion = new RequestWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							getVersion.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							string postData = JsonConvert.SerializeObject(getVersion);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							grabbed = RailPost.PostData(siteUrlValue + "getgames", "", "", "", "POST", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getgames", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "games"), grabbed, false);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getgames", ex);
					}
				}
				else if (mode == (int)RequestMode.CricketNews)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
							var getVersion = new RequestWrapper() { DeviceId = Application.Current.Properties["deviceIdValue"].ToString() };
							var platformValueString = Application.Current.Properties["platformValue"].ToString();
							getVersion.DeviceType = platformValueString == "Window" ? 3 : (platformValueString == "iOS" ? 2 : (platformValueString == "Android" ? 1 : 0));
							string postData = JsonConvert.SerializeObject(getVersion);
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// Uses GET with a JSON body against the cricket address.
							grabbed = RailPost.PostData(siteUrlValue + "getcricketnews", "", "", "", "GET", postData, false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getcricketnews", osVersionValue, appVersionValue, string.Format("{0}={1}", "type", "cricketnews"), grabbed, false);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getcricketnews", ex);
					}
				}
				else if (mode == (int)RequestMode.LiveScore)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// The match id from data is appended to the query exactly as given.
							grabbed = RailPost.PostData(siteUrlValue + "getlivescore?matchId=" + data, "", "", "", "GET", "", false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getlivescore", osVersionValue, appVersionValue, string.Format("{0}={1}", "matchId", data), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getlivescore", ex);
					}
				}
				else if (mode == (int)RequestMode.Scorecard)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// Same shape as the live score request, against getscorecard.
							grabbed = RailPost.PostData(siteUrlValue + "getscorecard?matchId=" + data, "", "", "", "GET", "", false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "getscorecard", osVersionValue, appVersionValue, string.Format("{0}={1}", "matchId", data), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("getscorecard", ex);
					}
				}
				else if (mode == (int)RequestMode.UrlContent)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var siteUrlValue = Application.Current.Properties["cric_siteurlValue"].ToString();
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							// data is appended as the Url query value exactly as given.
							grabbed = RailPost.PostData(siteUrlValue + "geturlcontent?Url=" + data, "", "", "", "GET", "", false, true, timeout);
							NativeHelper.LogFireAnalytics(mode.ToString(), "geturlcontent", osVersionValue, appVersionValue, string.Format("{0}={1}", "Url", data), grabbed);
						}
						else
						{
							var noInternetFailure = new GenericFailure()
							{
								Status = false,
								Message = "Seems like there is a problem with your internet connection. Please try later."
							};
							noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
							grabbed = JsonConvert.SerializeObject(noInternetFailure);
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("geturlcontent", ex);
					}
				}
				else if (mode == (int)RequestMode.LoadBanner)
				{
					try
					{
						if (NativeHelper.HasConnection())
						{
							var ran = new System.Random();
							if (data == "")
							{
								// An empty payload gets a random index from 0 to 7 as text, since
								// Next's upper bound is exclusive. Any other payload is echoed
								// back, and offline the reply stays empty.
								data = ran.Next(0, 8).ToString();
							}
							grabbed = data;
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("Page Loading Error : ", ex);
					}
				}
				else if (mode == (int)RequestMode.SaveRecentStation)
				{
					try
					{
						// Saves the payload as a recent station search; the reply stays empty.
						Database.SaveRecentSearchStations(JsonConvert.DeserializeObject<PopularStations>(data));
					}
					catch (System.Exception ex) 
					{
                        NativeHelper.LogException("save_recent_station", ex);
					}
				}
				else if (mode == (int)RequestMode.GetRecentStation)
				{
					try
					{
						// Recent station searches, or a message when there are none.
						var recentStation = Database.RecentStationsList();
						if (recentStation != null && recentStation.Count > 0)
						{
							grabbed = JsonConvert.SerializeObject(recentStation);
						}
						else
						{
							grabbed = JsonConvert.SerializeObject("No records available.");
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("get_recent_station", ex);
					}
				}
				else if (mode == (int)RequestMode.GetPopularStation)
				{
					try
					{
						// Popular stations from the local table, or a message when there are none.
						var popularStationList = Database.PopularStationList();
						if (popularStationList != null && popularStationList.Count > 0)
						{
							grabbed = JsonConvert.SerializeObject(popularStationList);
						}
						else
						{
							grabbed = JsonConvert.SerializeObject("No records available.");
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("get_recent_station",ex);
					}
				}
				else if (mode == (int)RequestMode.SaveRecentTrain)
				{
					try
					{
						// Saves the payload as a recent train search; the reply stays empty.
						Database.SaveRecentSearchTrains(JsonConvert.DeserializeObject<PopularTrains>(data));
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("save_recent_train",ex);
					}
				}
				else if (mode == (int)RequestMode.GetRecentTrain)
				{
					try
					{
						// Recent train searches, or a message when there are none.
						var recentTrain = Database.RecentTrainList();
						if (recentTrain != null && recentTrain.Count > 0)
						{
							grabbed = JsonConvert.SerializeObject(recentTrain);
						}
						else
						{
							grabbed = JsonConvert.SerializeObject("No records available.");
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("get_recent_train",ex);
					}
				}
				else if (mode == (int)RequestMode.GetPopularTrain)
				{
					try
					{
						// Popular trains from the local table, or a message when there are none.
						var popularTrainList = Database.PopularTrainList();
						if (popularTrainList != null && popularTrainList.Count > 0)
						{
							grabbed = JsonConvert.SerializeObject(popularTrainList);
						}
						else
						{
							grabbed = JsonConvert.SerializeObject("No records available.");
						}
					}
					catch (System.Exception ex)
					{
                        NativeHelper.LogException("get_popular_train",ex);
					}
				}
				else if (mode == (int)RequestMode.HolidayLiveStatusCurrentStation)
				{
					// Live position of a train for a date, enriched with route data. The request
					// goes to the backend when MntesScrapping is 0 and through RailApi otherwise.
					if (NativeHelper.HasConnection())
					{
						try
						{
							LiveStatusRunningRoot liveStatus = null;
							var parameter = JsonConvert.DeserializeObject<LiveStatusPost>(data);
							// srccode takes the payload's mode field.
							var linkHttpMessage = string.Format("mode={0}&train_no={1}&full_date={2}&srccode={3}", "livestatus_currentroute", parameter.train_no,
								parameter.full_date, parameter.mode);
							// The backend address is optional here and falls back to the empty
							// string.
							var siteUrlValue = "";
							if (Application.Current.Properties.ContainsKey("siteUrlValue"))
							{
								siteUrlValue = Application.Current.Properties["siteUrlValue"].ToString();
							}
							if (Application.Current.Properties.ContainsKey("GlobalTimeout"))
							{
								timeout = int.Parse(Application.Current.Properties["GlobalTimeout"].ToString());
							}
							if (Application.Current.Properties.ContainsKey("MntesScrapping"))
							{
								mntesScrapping = System.Convert.ToInt32(Application.Current.Properties["MntesScrapping"].ToString());
							}
							if (mntesScrapping == 0)
							{
								grabbed = RailPost.PostData(siteUrlValue, "", "", "", "POST", linkHttpMessage, false, true, timeout);
							}
							else
							{
								var stationDataValue = linkHttpMessage;
								var stationStatusDataDictionary = stationDataValue.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
								stationStatusDataDictionary.Add("langcode", "en");
								var railApi = new RailApi(stationStatusDataDictionary);
								var railApiResponse = railApi.ProcessRequest().Result;
								grabbed = ContentToString(railApiResponse.Content);
							}
							// A reply containing <meta is treated as an HTML page and answered
							// with the offline failure, like an empty or Error reply.
							if (grabbed != "" && grabbed != "Error" && !grabbed.Contains("<meta"))
							{
								liveStatus = JsonConvert.DeserializeObject<LiveStatusRunningRoot>(grabbed);
								if (liveStatus.Status == true)
								{
									// The route comes from a call to this method in TrainRoute
									// mode. A reply that is not already a JSON array is wrapped in
									// brackets, so it always parses as a list; the reply must be
									// non-empty or the index throws.
									var responseRoute = Data((int)RequestMode.TrainRoute, parameter.train_no);
									if (responseRoute[0] != '[')
									{
										responseRoute = '[' + responseRoute + ']';
									}
									var route_data = JsonConvert.DeserializeObject<List<RouteObjects>>(responseRoute);
									// For each route station, the first live-status stop with the
									// same code and both coordinates at 0.0 gets the route's
									// coordinates. Its platform and distance are filled too when
									// they are empty or 0. Stops that already have coordinates are
									// left alone.
									if (route_data[0].Status && route_data != null && route_data[0].Data != null)
									{
										foreach (var train_route in route_data[0].Data.RouteListObjectsList)
										{
											if (liveStatus.Data != null)
											{
												var router_to_update = liveStatus.Data.route.Where(
													w => w.stationcode == train_route.StationCode && w.latitude == 0.0 && w.longitude == 0.0).
													FirstOrDefault();
												if (router_to_update != null)
												{
													router_to_update.latitude = System.Convert.ToDouble(train_route.Lattitude, CultureInfo.InvariantCulture);
													router_to_update.longitude = System.Convert.ToDouble(train_route.Longitude, CultureInfo.InvariantCulture);
													if (router_to_update.platform == "")
													{
														router_to_update.platform = train_route.PlatForm;
													}
													if (router_to_update.distance == 0)
													{
														router_to_update.distance = System.Convert.ToInt32(train_route.Distance);
													}
												}
											}
										}
									}
									// The enriched live status replaces the raw reply.
									grabbed = JsonConvert.SerializeObject(liveStatus);
								}
								else
								{
									// When the live reply reports Status false, a live status is
									// built from the route alone. Every stop is marked not arrived
									// and carries scheduled times, halt, platform, distance and
									// coordinates.
									var responseRoute = Data((int)RequestMode.TrainRoute, parameter.train_no);
									if (responseRoute[0] != '[')
									{
										responseRoute = '[' + responseRoute + ']';
									}
									var route_data = JsonConvert.DeserializeObject<List<RouteObjects>>(responseRoute);
									if (route_data[0].Status && route_data != null && route_data[0].Data != null)
									{
										LiveStatusRunningRoot firstRoute = new LiveStatusRunningRoot();
										firstRoute.Status = true;
										var i = 0;
										var CurrentData = new LiveStatusRunningData();
										CurrentData.route = new List<LiveStatusRunningRoute>();
										CurrentData.trainname = route_data[0].Data.TrainName;
										CurrentData.trainnumber = route_data[0].Data.TrainNumber;
										// runson is copied from RunsOn only when Runsday is
										// non-null.
										if (route_data[0].Data.Runsday != null)
										{
											CurrentData.runson = route_data[0].Data.RunsOn;
										}
										foreach (var train_route in route_data[0].Data.RouteListObjectsList)
										{
											var r1 = new LiveStatusRunningRoute();
											r1.scharrdate = train_route.ArrivalTime;
											r1.schdepdate = train_route.DepartureTime;
											r1.stationname = train_route.StationName;
											// Distance and coordinates are converted from the
											// route's values; non-numeric text throws into the
											// catch.
											r1.distance = System.Convert.ToInt32(train_route.Distance);
											r1.halt = train_route.HaltTime;
											r1.platform = train_route.PlatForm;
											r1.arrived = false;
											r1.latitude = System.Convert.ToDouble(train_route.Lattitude, CultureInfo.InvariantCulture);
											r1.longitude = System.Convert.ToDouble(train_route.Longitude, CultureInfo.InvariantCulture);

											CurrentData.route.Add(r1);
											i++;
										}
										firstRoute.Data = CurrentData;
										liveStatus = firstRoute;
									}
									// If the route could not be read, liveStatus still holds the
									// failed live reply and is returned as it is.
									grabbed = JsonConvert.SerializeObject(liveStatus);
								}
							}
							else
							{
								var noInternetFailure = new GenericFailure()
								{
									Status = false,
									Message = "Seems like there is a problem with your internet connection. Please try later."
								};
								noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
								grabbed = JsonConvert.SerializeObject(noInternetFailure);
							}
						}
						catch (System.Exception ex)
						{
                            NativeHelper.LogException("LiveStatusHttCall LiveStatusAsync " + grabbed, ex);
						}
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
				else if (mode == (int)RequestMode.HolidayLiveStatusTrain)
				{
					// Works out which route station the device is nearest, with no live-status
					// request. This branch has no try block, so errors reach the caller.
					var miniDistance = 0.0;
					var currentStation = 0;
					var stationDistance = 0;
					var routeResponse = Data((int)RequestMode.TrainRoute, data);
					if (!string.IsNullOrEmpty(routeResponse))
					{
						// Unlike the current-station mode, this reply is parsed as a single
						// RouteObjects, not a list.
						var routeData = JsonConvert.DeserializeObject<RouteObjects>(routeResponse);
						if (routeData != null && routeData.Status)
						{
							if (NativeHelper.geoLocation != null)
							{
								var latValue = NativeHelper.geoLocation.Latitude;
								var lonValue = NativeHelper.geoLocation.Longitude;
								// Linear search for the nearest station. The first station seeds
								// miniDistance, and any later station at an equal or smaller
								// distance replaces it, so ties go to the later one. Example:
								// distances 5, 3, 3 and 8 pick index 2 with miniDistance 3.
								foreach (var route in routeData.Data.RouteListObjectsList)
								{
									var distance = FindNearestLocation(latValue, lonValue, System.Convert.ToDouble(route.Lattitude, CultureInfo.InvariantCulture), System.Convert.ToDouble(route.Longitude, CultureInfo.InvariantCulture));
									if (currentStation == 0)
									{
										miniDistance = distance;
									}
									else if (distance <= miniDistance)
									{
										miniDistance = distance;
										stationDistance = currentStation;
									}
									currentStation++;
								}
							}
							else
							{
								NativeHelper.CheckPermission();
								grabbed = JsonConvert.SerializeObject(new GenericFailure()
								{
									Status = false,
									Message = "GeoLocation is not available."
								});
							}
							// The device counts as on the train when the distance to its nearest
							// station is at most the route's total distance, taken from the last
							// station's Distance. Example: nearest 12 on a route of 500 passes;
							// 600 would not.
							if (string.IsNullOrEmpty(grabbed) && miniDistance <= System.Convert.ToDouble(routeData.Data.RouteListObjectsList[routeData.Data.RouteListObjectsList.Count - 1].Distance))
							{
								LiveStatusRunningRoot firstRoute = new LiveStatusRunningRoot();
								firstRoute.Status = true;
								var i = 0;
								var CurrentData = new LiveStatusRunningData();
								CurrentData.route = new List<LiveStatusRunningRoute>();
								// rundays starts as an empty list here, while route is filled
								// below.
								CurrentData.rundays = new List<LiveStatusRunday>();
								CurrentData.trainname = routeData.Data.TrainName;
								CurrentData.trainnumber = routeData.Data.TrainNumber;
								if (routeData.Data.Runsday != null)
								{
									CurrentData.runson = routeData.Data.RunsOn;
								}
								foreach (var train_route in routeData.Data.RouteListObjectsList)
								{
									var r1 = new LiveStatusRunningRoute();
									r1.scharrdate = train_route.ArrivalTime;
									r1.schdepdate = train_route.DepartureTime;
									r1.stationname = train_route.StationName;
									r1.distance = System.Convert.ToInt32(train_route.Distance);
									r1.halt = train_route.HaltTime;
									r1.platform = train_route.PlatForm;
									// Stations up to and including the nearest one are marked
									// arrived, and only the nearest one is marked current.
									if (i <= stationDistance)
									{
										r1.arrived = true;
									}
									else
									{
										r1.arrived = false;
									}
									r1.latitude = System.Convert.ToDouble(train_route.Lattitude, CultureInfo.InvariantCulture);
									r1.longitude = System.Convert.ToDouble(train_route.Longitude, CultureInfo.InvariantCulture);
									if (i == stationDistance)
									{
										r1.current = true;
									}
									else
									{
										r1.current = false;
									}
									CurrentData.route.Add(r1);
									i++;
								}
								// The message is the rounded distance followed by km Away from and
								// the station name when the distance is positive, or Arrived: and
								// the name at exactly 0. Math.Round rounds halves to even, so 2.6
								// gives 3 and 2.5 gives 2.
								if (miniDistance > 0)
								{
									CurrentData.message = System.Math.Round(miniDistance) + "km Away from " + CurrentData.route[stationDistance].stationname;
								}
								else if (miniDistance == 0)
								{
									CurrentData.message = "Arrived: " + CurrentData.route[stationDistance].stationname;
								}
								firstRoute.Data = CurrentData;
								grabbed = JsonConvert.SerializeObject(firstRoute);
							}
							else if (string.IsNullOrEmpty(grabbed))
							{
								// A device farther than the whole route length gets a failure
								// saying it is not in the train.
								grabbed = JsonConvert.SerializeObject(new GenericFailure()
								{
									Status = false,
									Message = "Seems like you are not in the current train."
								});
							}
						}
					}
				}
				else if (mode == (int)RequestMode.HolidayLiveStatusCurrentStationMNTES)
				{
					if (NativeHelper.HasConnection())
					{
						try
						{
							// Sends mode=get_version through RailApi and returns its content
							// unchanged.
							var headers = string.Format("mode={0}", "get_version");
							var parsedData = headers.Split('&').Select(s => s.Split('=')).ToDictionary(a => a[0].Trim(), a => a[1].Trim());
							parsedData.Add("langcode", "en");
							var railApi = new RailApi(parsedData);
							var railApiResponse = railApi.ProcessRequest().Result;
							grabbed = ContentToString(railApiResponse.Content);
						}
						catch (System.Exception ex)
						{
                            NativeHelper.LogException("Get play store version" + grabbed, ex);
						}
					}
					else
					{
						var noInternetFailure = new GenericFailure()
						{
							Status = false,
							Message = "Seems like there is a problem with your internet connection. Please try later."
						};
						noInternetFailure.SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss");
						grabbed = JsonConvert.SerializeObject(noInternetFailure);
					}
				}
			}
			// Every branch ends here except FetchFare's empty case; modes that set nothing return
			// the empty string.
			return grabbed;
		}

	}
}
