/*
 * Turns a dictionary of request fields into a JSON HTTP reply for one travel enquiry. The
 * constructor copies the fields into owinForm, and every handler reads from it. ProcessRequest
 * picks a handler by the "mode" field and awaits it. A handler either writes its reply into the
 * shared response itself and returns 0, or returns a code from 1 to 3 that ProcessRequest turns
 * into a localized failure message. In peak windows, only those failure replies are swapped for a
 * busy message; handler replies pass through unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RailApp.Helpers;

namespace RailApp.Services
{
	public partial class RailApi
	{
		int RailConcessionCheck;
		public string apiCaptchaUrl = "";
		/// <summary>
		/// Shared reply object: ProcessRequest recreates it on every call, and handlers assign its
		/// Content directly, so handlers must run only inside ProcessRequest.
		/// </summary>
		HttpResponseMessage response;
		OwinDictionary<string, string> owinForm;
		string[] pantryTrains = new string[] { "13237", "13239" };
		string[] RouteTrains = new string[] { "12552" };
		string[] coachTrains = new string[] { "12625" };

		/// <summary>
		/// Comma-separated "HH:mm-HH:mm" windows, each parsed with TimeSpan.Parse and compared with
		/// both ends inclusive against the UTC time of day plus 330 minutes.
		/// </summary>
		string RailPeakHour = "00:00-02:00,10:00-11:30,17:00-18:00,22:00-23:59";

		/// <summary>
		/// Copies each key/value pair, so later changes to the caller's dictionary do not reach
		/// owinForm.
		/// </summary>
		public RailApi(Dictionary<string, string> dictionary)
		{
			owinForm = new OwinDictionary<string, string>();
			foreach (KeyValuePair<string, string> pair in dictionary)
			{
				owinForm.Add(pair.Key, pair.Value);
			}
		}

		public async Task<HttpResponseMessage> ProcessRequest()
		{
			response = new HttpResponseMessage();
			if (owinForm != null && owinForm.Count() > 0)
			{
				if (!string.IsNullOrEmpty(owinForm["mode"]))
				{
					try
					{
						// A missing or empty "langcode" falls back to "en"; the value is
						// lowercased before the message choices below compare it with "en" and
						// "bn".
						string langCode = (!string.IsNullOrEmpty(owinForm["langcode"]) ? owinForm["langcode"].ToLower() : "en");

						bool ispeakhour = false;
						var niwLive = System.DateTime.UtcNow;
						var convTime = niwLive.TimeOfDay;

						// Peak check example: at 05:00 UTC, adding 330 minutes gives 10:30, which
						// falls inside "10:00-11:30", so ispeakhour becomes true and the loop
						// stops.
						string[] numl = RailPeakHour.Split(',');
						foreach (var item in numl)
						{
							string[] numx = item.Split('-');
							TimeSpan tStart = TimeSpan.Parse(numx[0]);
							TimeSpan tEnd = TimeSpan.Parse(numx[1]);
							niwLive = System.DateTime.UtcNow;
							niwLive = niwLive.AddMinutes(330);
							convTime = niwLive.TimeOfDay;
							if (convTime >= tStart && convTime <= tEnd)
							{
								ispeakhour = true;
								break;
							}
						}

						// Lowercasing and trimming the mode lets a value such as " PnrStatus"
						// match "pnrstatus".
						string mode = owinForm["mode"].ToLower().Trim();
						// Stays -1 when no case matches or a case's required fields are empty; 0
						// means a reply is already written; 1, 2 and 3 are the handlers' failure
						// codes.
						int success = -1;
						switch (mode)
						{
							case "platform_locator":
								if (!string.IsNullOrEmpty(owinForm["train_number"]) && (!string.IsNullOrEmpty(owinForm["boarding_platform"])))
								{
									success = await ProcessPlatformLocator();
								}

								break;
							case "filter_trainname":
								if (!string.IsNullOrEmpty(owinForm["train_number"]))
								{
									success = await ProcessFilterTrainName();
								}
								break;
							case "livestatus_trainroute":
								if (!string.IsNullOrEmpty(owinForm["train_no"]) && !string.IsNullOrEmpty(owinForm["full_date"]) && !string.IsNullOrEmpty(owinForm["day"]))
								{
									success = await ProcessLiveStatusTrainRoute();
								}
								break;
							case "refundcalculator":
								if (!string.IsNullOrEmpty(owinForm["full_date"]) && !string.IsNullOrEmpty(owinForm["train_time"]) && !string.IsNullOrEmpty(owinForm["passenger_no"]) && !string.IsNullOrEmpty(owinForm["class"]) && !string.IsNullOrEmpty(owinForm["amount"]))
								{
									success = await ProcessRefundCalculator();
								}
								break;
							case "stationstatus":
								if (!string.IsNullOrEmpty(owinForm["jFromStationInput"]))
								{
									success = await ProcessStationStatus();
								}
								break;
							case "coachlocator":
								if (!string.IsNullOrEmpty(owinForm["TrainNo"]))
								{
									success = await ProcessCoachLocator();
								}
								break;
							case "diverted":
								if (!string.IsNullOrEmpty(owinForm["date"]))
								{
									success = await ProcessDiverted();
								}
								break;
							case "rescheduled":
								if (!string.IsNullOrEmpty(owinForm["date"]))
								{
									success = await ProcessRescheduled();
								}
								break;
							case "canceledtrain":
								if (!string.IsNullOrEmpty(owinForm["type"]))
								{
									success = await ProcessCancelTrain();
								}
								break;
							case "filtertrain":
								if (!string.IsNullOrEmpty(owinForm["trnno"]))
								{
									success = await ProcessFilterTrain();
								}
								break;
							case "livestatus_currentroute":
								if (!string.IsNullOrEmpty(owinForm["train_no"]) && !string.IsNullOrEmpty(owinForm["full_date"]))
								{
									success = await ProcessLiveStatusCurrentRoute();
								}
								break;
							case "livestatus":
								if (!string.IsNullOrEmpty(owinForm["trnno"]) && !string.IsNullOrEmpty(owinForm["srccode"]) && !string.IsNullOrEmpty(owinForm["full_date"]) && !string.IsNullOrEmpty(owinForm["week_day"]))
								{
									success = await ProcessLiveStatus();
								}
								break;
							case "fareenq":
								if (!string.IsNullOrEmpty(owinForm["srccode"]) && !string.IsNullOrEmpty(owinForm["dstncode"]) && !string.IsNullOrEmpty(owinForm["classopt"]) && !string.IsNullOrEmpty(owinForm["frclass1"]) && !string.IsNullOrEmpty(owinForm["trnno"]) && !string.IsNullOrEmpty(owinForm["age"]) && !string.IsNullOrEmpty(owinForm["conc"]))
								{
									success = await ProcessFareEnquiry();
								}
								break;
							case "routebynumber":
								// Only the presence of a key is checked here, so a key with an
								// empty value still reaches the handler.
								if (owinForm.ContainsKey("trncode") || owinForm.ContainsKey("trnno"))
								{
									success = await ProcessRouteByNumber();
								}
								break;
							case "train_seat":
								// Passes when all six route and date fields are filled, or when
								// "trainopt" alone is filled.
								if (((!string.IsNullOrEmpty(owinForm["trn_no"])) && (!string.IsNullOrEmpty(owinForm["src_stncode"])) &&
									(!string.IsNullOrEmpty(owinForm["dstn_stncode"])) && (!string.IsNullOrEmpty(owinForm["classopt"])) && (!string.IsNullOrEmpty(owinForm["day"])) && (!string.IsNullOrEmpty(owinForm["month"]))) || (!string.IsNullOrEmpty(owinForm["trainopt"])))
								{
									success = await ProcessTrainSeat();
								}
								break;
							case "findtrain":
								if (owinForm.ContainsKey("trnno") || owinForm.ContainsKey("trnname") || (owinForm.ContainsKey("src_stncode") && owinForm.ContainsKey("dstn_stncode")))
								{
									success = await ProcessFindTrain();
								}
								break;
							case "pnrstatus":
								if (!string.IsNullOrEmpty(owinForm["PnrNumber"]))
								{
									string pnrHtml = "";
									string pnrjsonstr = "";
									string pnrErrorstr = "";

									string DeviceId = (!string.IsNullOrEmpty(owinForm["DeviceId"]) ? owinForm["DeviceId"].ToString() : "");
									// A non-numeric DeviceType makes Convert.ToInt32 throw; the
									// outer catch then returns the busy message.
									int DeviceType = (!string.IsNullOrEmpty(owinForm["DeviceType"]) ? Convert.ToInt32(owinForm["DeviceType"]) : 0);
									// Keeps only the text before the first comma, so "abc,def"
									// becomes "abc".
									if (DeviceId.Contains(","))
									{
										DeviceId = DeviceId.Substring(0, DeviceId.IndexOf(","));
									}
									// The error and JSON strings filled here through the out
									// parameters are passed to ProcessPnrStatus below.
									SearchResult pnrSuccess = RailApp.Helpers.SqlOperation.PnrResult(DeviceType, owinForm["PnrNumber"].ToString(), DeviceId, out pnrErrorstr, out pnrjsonstr);

									System.DateTime dt = System.DateTime.UtcNow;
									System.DateTime dtAccess = dt.AddMinutes(330);

									// IsAuto drives two flags passed to InsertPNR: 0 gives (false,
									// true), 1 gives (true, true), and 2 or more gives (true,
									// false).
									int intAuto = (!string.IsNullOrEmpty(owinForm["IsAuto"]) ? Convert.ToInt32(owinForm["IsAuto"]) : 0);
									string DeviceToken = (!string.IsNullOrEmpty(owinForm["DeviceToken"]) ? owinForm["DeviceToken"].ToString() : "");

									string GcmToken = (!string.IsNullOrEmpty(owinForm["GcmToken"]) ? owinForm["GcmToken"].ToString() : "");

									string DeviceVersion = (!string.IsNullOrEmpty(owinForm["DeviceVersion"]) ? owinForm["DeviceVersion"].ToString() : "");
									// For DeviceType 2, a DeviceToken longer than 75 characters is
									// moved to GcmToken, and DeviceId takes its place as
									// DeviceToken.
									if (DeviceType == 2 && DeviceToken.Length > 75)
									{
										GcmToken = DeviceToken;
										DeviceToken = DeviceId;
									}

									// When none of these inputs is present, the enquiry is skipped
									// and code 2 yields the "unable to connect" style reply.
									if ((owinForm["html"] != null || owinForm["json"] != null || pnrSuccess != null) || (!string.IsNullOrEmpty(DeviceId)))
									{
										// The returned object carries the status code, the HTML
										// text and the result, which replace the local values
										// before they are stored.
										var pnrResult = await ProcessPnrStatus(dtAccess, pnrErrorstr, pnrjsonstr, intAuto, pnrHtml, pnrSuccess);
										success = pnrResult.Flag;
										pnrHtml = pnrResult.Message;
										pnrSuccess = pnrResult.Result;
										// The record is stored only for a known device, meaning a
										// non-empty DeviceId and a positive DeviceType.
										if (!string.IsNullOrEmpty(DeviceId) && DeviceType > 0)
										{
											await RailApp.Helpers.SqlOperation.InsertPNR(owinForm["PnrNumber"].ToString(), DeviceId, DeviceToken, GcmToken, DeviceVersion, pnrHtml, intAuto > 0 ? true : false, intAuto < 2 ? true : false, DeviceType, dtAccess, pnrSuccess).ConfigureAwait(false);
										}
									}
									else
									{
										success = 2;
									}
								}
								break;
							case "findingroute":
								if (!string.IsNullOrEmpty(owinForm["trnname"]))
								{
									success = await ProcessFindingRoute();
								}
								break;
							case "seatavailability":
								if (!string.IsNullOrEmpty(owinForm["srccode"]) && !string.IsNullOrEmpty(owinForm["dstncode"]) && !string.IsNullOrEmpty(owinForm["classopt"]) && !string.IsNullOrEmpty(owinForm["quota"]) && !string.IsNullOrEmpty(owinForm["trnno"]))
								{
									success = await ProcessSeatAvailability();
								}
								break;
							case "platform":
								if (!string.IsNullOrEmpty(owinForm["pnrnumber"]))
								{
									success = await ProcessPlatform();
								}
								break;
							case "stationlist":
								success = await ProcessStationList();
								break;
							case "setting":
								success = await ProcessSetting();
								break;
							case "android":
								if (!string.IsNullOrEmpty(owinForm["from"]))
								{
									success = await ProcessDeviceEmail(true);
								}
								break;
							case "ios":
								if (!string.IsNullOrEmpty(owinForm["from"]) && !string.IsNullOrEmpty(owinForm["to"]))
								{
									success = await ProcessDeviceEmail(false);
								}
								break;
							case "check":
								if (!string.IsNullOrEmpty(owinForm["pnrnumber"]))
								{
									// Setting 0 keeps this fixed failure reply from being replaced
									// by the code mapping below.
									success = 0;
									response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
									{
										Status = false,
										Message = "Wrong PnrNumber",
										SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
									}));
								}
								break;
							case "get_version":
								// Runs synchronously, unlike the other handlers, and returns its
								// code directly.
								success = this.ProcessGetVersionNum();
								break;
							default:
								break;
						}

						// For "en" and "bn", every failure code gives the busy text. Other
						// language codes get per-code Hindi text: 1 "no information found", 2
						// "unable to connect", 3 "error, try again later".
						if (success == 1 || success == 2 || success == 3)
						{
							// Peak hours override the per-code text, but only for failures; a
							// reply a handler has already written is left untouched.
							if (ispeakhour)
							{
								response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
								{
									Status = false,
									Message = (langCode == "en" ? "#Railways server is busy. Please try later." : langCode == "bn" ? "#রেলওয়ের সার্ভার ব্যস্ত. পরে চেষ্টা করুন." : "#भारतीय रेलवे सर्वर व्यस्त है। कुछ समय के बाद फिर कोशिश करें।"),
									SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
								}));
							}
							else
							{
								if (success == 1)
								{
									response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
									{
										Status = false,
										Message = (langCode == "en" ? "#Railways server is busy. Please try later." : langCode == "bn" ? "#রেলওয়ের সার্ভার ব্যস্ত. পরে চেষ্টা করুন." : "#कोई जानकारी नहीं मिली।"),
										SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
									}));
								}
								else if (success == 2)
								{
									response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
									{
										Status = false,
										Message = (langCode == "en" ? "#Railways server is busy. Please try later." : langCode == "bn" ? "#রেলওয়ের সার্ভার ব্যস্ত. পরে চেষ্টা করুন." : "#कनेक्ट करने में असमर्थ। बाद में पुन: प्रयास करें।"),
										SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
									}));
								}
								else
								{
									response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
									{
										Status = false,
										Message = (langCode == "en" ? "#Railways server is busy. Please try later." : langCode == "bn" ? "#রেলওয়ের সার্ভার ব্যস্ত. পরে চেষ্টা করুন." : "#त्रुटि: बाद में फिर से कोशिश करें।"),
										SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
									}));
								}
							}
						}
						// An unmatched mode or missing required fields gives the "invalid request"
						// text for language codes other than "en" and "bn".
						if (success == -1)
						{
							response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
							{
								Status = false,
								Message = (langCode == "en" ? "#Railways server is busy. Please try later." : langCode == "bn" ? "#রেলওয়ের সার্ভার ব্যস্ত. পরে চেষ্টা করুন." : "#अमान्य अनुरोध...।"),
								SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
							}));
						}
					}
					catch (Exception ex)
					{
						// Any exception from time parsing, field conversion or a handler ends
						// here, with the English busy text whatever the language.
						response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
						{
							Status = false,
							Message = "#Railways server is busy. Please try later.",
							SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
						}));
					}
				}
				else
				{
					// Reached when "mode" is empty.
					response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
					{
						Status = false,
						Message = "#Railways server is busy. Please try later.",
						SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
					}));
				}
			}
			else
			{
				// Reached when owinForm is null or holds no entries.
				response.Content = new StringContent(JsonConvert.SerializeObject(new GenericFailure()
				{
					Status = false,
					Message = "#Railways server is busy. Please try later.",
					SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
				}));
			}
			// Every reply, success or failure, is labelled application/json.
			response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
			return response;
		}

		/// <summary>
		/// Returns 0 after writing a reply, 1 when the platform lookup is empty, 2 when the train
		/// number is empty, and 3 on any exception.
		/// </summary>
		public async Task<int> ProcessPlatformLocator()
		{
			int succeed = 0;
			try
			{
				// Keeps the text before the first '-', so "12345 - Name" gives "12345".
				string trainNo1 = owinForm["train_number"].Split('-')[0].Trim();
				if (!string.IsNullOrEmpty(trainNo1))
				{
					// The lookup result holds the platform and the train name joined by '^'; for
					// example, "3^Name" gives PlatFormNo "3" and TrainName "Name". A result
					// without '^' throws at index 1 and ends as code 3.
					string platFormNo1 = GetPlatFormNo(trainNo1, owinForm["boarding_platform"].Trim());
					if (!string.IsNullOrEmpty(platFormNo1))
					{
						PlatForm locator = new PlatForm();
						locator.TrainNo = trainNo1;
						locator.TrainName = platFormNo1.Split('^')[1];
						locator.PlatFormNo = platFormNo1.Split('^')[0];
						// An empty platform part still returns 0, so this Status false reply is
						// sent as written rather than being replaced by ProcessRequest.
						if (!string.IsNullOrEmpty(locator.PlatFormNo))
						{
							response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
							{
								Status = true,
								Message = "Success",
								Data = locator,
								SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
							}));
						}
						else
						{
							response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
							{
								Status = false,
								Message = "Unable to find Platform. Please try again later",
								SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
							}));
						}
					}
					else
					{
						succeed = 1;
					}
				}
				else
				{
					succeed = 2;
				}
			}
			catch (Exception ex)
			{
				succeed = 3;
			}
			// No asynchronous work happens here; the code is wrapped in a completed task to fit
			// the awaited signature.
			return await Task.FromResult(succeed);
		}

		/// <summary>
		/// Returns 0 with a list of trains, 1 when no record can be parsed, 2 when the lookup is
		/// empty, and 3 on any exception.
		/// </summary>
		public async Task<int> ProcessFilterTrainName()
		{
			int succeed = 0;
			try
			{
				string trainNo = owinForm["train_number"].Trim();
				int trainNoInt = 0;
				// Numeric input is looked up with GetTrainName; any other input is parsed as it
				// stands.
				string convTrainNoStr = int.TryParse(trainNo, out trainNoInt) ? GetTrainName(trainNo, true) : trainNo;

				if (!string.IsNullOrEmpty(convTrainNoStr))
				{
					var trainList = new List<TrainDetail>();
					// Records are separated by '^', and each record's number and name by '~'. For
					// example, "111~A^222~B" gives two entries, while a plain name with no '~'
					// gives none and ends as code 1.
					var convTrainNo = convTrainNoStr.Split('^');
					if (convTrainNo != null && convTrainNo.Length > 0)
					{
						foreach (var item in convTrainNo)
						{
							var convTrainNo1 = item.Split('~');
							// Records with fewer than two '~' parts are skipped rather than
							// failing the whole list.
							if ((convTrainNo1 != null) && (convTrainNo1.Length > 1))
							{
								var train = new TrainDetail();
								train.TrainNo = convTrainNo1[0];
								train.TrainName = convTrainNo1[1];
								trainList.Add(train);
							}
						}
					}
					if (trainList.Count > 0)
					{
						response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
						{
							Status = true,
							Message = "Success",
							Data = trainList,
							SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
						}));
					}
					else
					{
						succeed = 1;
					}
				}
				else
				{
					succeed = 2;
				}
			}
			catch (Exception ex)
			{
				succeed = 3;
			}
			return await Task.FromResult(succeed);
		}
	}
}
