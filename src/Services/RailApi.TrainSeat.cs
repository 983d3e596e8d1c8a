/*
 * Looks up seat status, and for the train-list form also fares, then writes a JSON success
 * envelope into response.Content and returns a status code: 0 when content was written, 1 for an
 * empty availability reply, 2 for an "Error" reply and 3 for any exception. When owinForm carries
 * "trainopt", it first fetches the train listing between the two stations to collect per-class
 * fares. It then sends the availability keys in chunks of 50 trains and merges the replies into
 * TrainSeatStatus objects. Otherwise it checks the classes of a single train taken from
 * "classopt".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Services
{
	public partial class RailApi
	{
		public async Task<int> ProcessTrainSeat()
		{
			var result = 0;
			try
			{
				string[] splitArray = null;
				var jsonKey = "";
				// Fare data parsed from the listing, keyed by train number, later joined to the
				// requested trains.
				List<TrainSeatStatus> trainData = null;
				List<Train> jsonTrain = new List<Train>();

				//Fetch Train Classes
				if (this.owinForm["trainopt"] != null)
				{
					trainData = new List<TrainSeatStatus>();
					if (!string.IsNullOrEmpty(this.owinForm["src_stncode"]) && !string.IsNullOrEmpty(this.owinForm["dstn_stncode"]))
					{
						var jsonResponse = RailPost.PostData(string.Format("http://erail.in/rail/getTrains.aspx?Station_From={0}&Station_To={1}&DataSource=0&Language=0&Cache=true", this.owinForm["src_stncode"], this.owinForm["dstn_stncode"]),
								"http://erail.in/", "erail.in", "", "GET", "", isClientCheck: true);
						if (jsonResponse != null)
						{
							// A reply of "Error", an empty reply or a no-direct-trains message
							// leaves jsonTrain empty, so every class later gets an empty fare.
							if (!(jsonResponse == "Error" || jsonResponse == "" || jsonResponse.Contains("No direct trains found")))
							{
								//Split By Train
								string[] jsonTransArray = jsonResponse.Split('^');
								// Starts at 1 because the text before the first '^' is not a train
								// record.
								for (int i = 1; i < jsonTransArray.Count(); i++)
								{
									List<ClassnFare> classList = new List<ClassnFare>();
									//Split By Property
									string[] jsonPropArray = jsonTransArray[i].Split('~');
									// Field 21 is a string of '1'/'0' flags, one per class index;
									// field 41 holds ':'-separated fare groups whose first comma
									// part is the fare.
									string cls = jsonPropArray[21];
									string[] classlists = jsonPropArray[41].Split(':');

									var train = new Train();
									for (int j = 0; j < cls.Length; j++)
									{
										var pos = cls[j];
										// Only flag positions 0 to 12 are read, matching the
										// RailClass values passed to GetDescription.
										if (pos.ToString() == "1" && j <= 12)
										{
											var value = Enums.GetDescription((Enums.RailClass)j);
											if (!string.IsNullOrEmpty(value))
											{
												var x = 0;
												// Maps the flag index to a fare group: index 4 reads
												// group 5, index 7 gets x = 0 and is skipped, and
												// every other index reads group j + 2, e.g. index 0
												// reads group 2.
												if (new List<int>() { 0, 1, 2, 3, 5, 6, 8, 9, 10, 11, 12 }.Contains(j))
													x = j + 2;
												else if (j == 4)
													x = j + 1;

												if (x > 0)
												{
													var fare = new ClassnFare();
													// A missing fare group or a zero fare both end up as
													// "N/A".
													if (x < classlists.Length) {
														fare.Fare = classlists[x].Split(',') [0];}
													else {fare.Fare = "0";}
													
													if (fare.Fare == "0") { fare.Fare = "N/A"; }
													fare.TrainAvailableClasses = value;
													classList.Add(fare);
												}
											}
										}
									}
									train.TrainNumber = jsonPropArray[0];
									train.ClassList = classList;
									jsonTrain.Add(train);
								}
							}
						}
					}

					// Each entry is "train_src_dest_day_month_classes", with the classes joined by
					// '^'; entries with fewer than six '_' fields are ignored.
					var trainArray = this.owinForm["trainopt"].Split('~');
					if (trainArray != null && trainArray.Count() > 0)
					{
						// Splits the entries into groups of 50 by index / 50, e.g. 120 entries
						// give groups of 50, 50 and 20, and each group is sent in one availability
						// request.
						var processedClassList = trainArray.Select((x, i) => new { Index = i, Value = x })
						.GroupBy(x => x.Index / 50).Select(x => x.Select(v => v.Value).ToList()).ToList(); //CHUNKING
						if (processedClassList.Count > 0)
						{
							foreach (var cList in processedClassList)
							{
								foreach (var clist in cList)
								{
									var jdata = clist.Split('_');
									if (jdata != null && jdata.Length > 5)
									{
										var trn_no = jdata[0];
										var src = jdata[1];
										var dest = jdata[2];
										var day = jdata[3];
										var month = jdata[4];
										splitArray = jdata[5].Split('^');

										var tdata = new TrainSeatStatus();
										tdata.TrainNumber = trn_no;
										tdata.TrainSeat = new List<TrainSeatClass>();
										// Fares are attached only when both station codes were
										// given, since jsonTrain is filled only in that case.
										var trawTrain = jsonTrain.FirstOrDefault(x => x.TrainNumber == trn_no);
										foreach (var z in splitArray)
										{
											// Builds one key per class,
											// "train_src_dest_class_GN_day-month", joined by '~';
											// jsonKey accumulates over the whole chunk.
											jsonKey = jsonKey + (!string.IsNullOrEmpty(jsonKey) ? "~" : "") + trn_no + "_" + src + "_" + dest + "_" + z + "_GN_" + day + "-" + month;

											var fare = string.Empty;
											if (trawTrain != null && !string.IsNullOrEmpty(this.owinForm["src_stncode"]) && !string.IsNullOrEmpty(this.owinForm["dstn_stncode"]))
											{
												var f = trawTrain.ClassList.FirstOrDefault(x => x.TrainAvailableClasses == z);
												if (f != null)
													fare = f.Fare;
											}
											// Every class starts as "N/A" so that classes missing
											// from the reply keep a defined status.
											tdata.TrainSeat.Add(new TrainSeatClass() { Class = z, Seat = "N/A", Fare = fare });
										}
										trainData.Add(tdata);
									}
								}

								var jSonClassResponse = RailPost.PostData(string.Format("http://203.0.113.10/AVL_Request?Key={0}", jsonKey),
										"", "203.0.113.10", "", "GET", "", isClientCheck: true);

								if (jSonClassResponse != "Error" && jSonClassResponse != "")
								{
									jsonKey = "";
									//Split By Train
									string[] jsonResponseArray = jSonClassResponse.Split('~');
									// The reply is split by '~', and index 0 is skipped as a
									// header; each record is split by '^' into the echoed key and
									// the status text.
									if (jsonResponseArray != null && jsonResponseArray.Length > 2)
									{
										for (int i = 1; i <= jsonResponseArray.Length - 1; i++)
										{
											string[] propertyData = jsonResponseArray[i].Split('^');
											if (propertyData != null && propertyData.Length > 2)
											{
												var trainDetail = propertyData[0];
												var trainNumber = trainDetail.Split('_')[0];
												var avlSeat = propertyData[1];

												if (trainData != null)
												{
													TrainSeatStatus seat = trainData.Where(x => x.TrainNumber == trainNumber).FirstOrDefault();
													if (seat != null)
													{
														// A departed train marks all of its classes "TD",
														// and the check below stops later records for the
														// same train from overwriting that.
														if (avlSeat.Contains("TRAINDEPARTED"))
														{
															foreach (var t in seat.TrainSeat)
															{
																t.Seat = "TD";
															}
														}
														else
														{
															// Picks the first requested class whose code appears
															// in the class field of the echoed key.
															var actSeat = seat.TrainSeat.Where(x => trainDetail.Contains("_" + x.Class + "_GN_")).FirstOrDefault();
															if (actSeat != null && actSeat.Seat != "TD")
															{
																if (avlSeat.ToUpper() == "NOTAVAILABLE" || avlSeat.ToUpper() == "NOT AVAILABLE")
																	actSeat.Seat = "NA";
																else if (avlSeat.ToUpper() == "CHARTINGDONE")
																	actSeat.Seat = "CD";
																else if (avlSeat.ToUpper() == "CLASSNOTEXIST" || avlSeat.ToUpper() == "NOT NULL")
																	actSeat.Seat = "N/A";
																else if(avlSeat.Contains("AVAILABLE")) {														   
															   		// Strips the word, so "AVAILABLE12" becomes "12";
															   		// any other text, such as a waitlist status, is
															   		// stored unchanged below.
															   		actSeat.Seat = avlSeat.Replace("AVAILABLE", "");
															    } else {
																	actSeat.Seat = avlSeat;
																}

															}
														}
													}
												}
											}
										}
									}
								}
								// Cleared after every chunk so the next request carries only that
								// chunk's keys.
								jsonKey = "";
							}
						}
					}

					if (trainData != null) {
						// SyncDate is UTC shifted forward by 330 minutes (5 h 30 min), formatted
						// day first.
						response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = trainData, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
					}
					else
						result = 1;
				}
				else
				{
					// Holds one status per class, index-aligned with splitArray and starting as
					// "N/A".
					List<string> lst = new List<string>();
					splitArray = this.owinForm["classopt"].Split('^');
					foreach (var j in splitArray)
					{
						jsonKey = jsonKey + (!string.IsNullOrEmpty(jsonKey) ? "~" : "") + this.owinForm["trn_no"] + "_" + this.owinForm["src_stncode"] + "_" + this.owinForm["dstn_stncode"] + "_" + j + "_GN_" + this.owinForm["day"] + "-" + this.owinForm["month"];
						lst.Add("N/A");
					}

					var jsonResponse = RailPost.PostData(string.Format("http://203.0.113.10/AVL_Request?Key={0}", jsonKey),
							"", "203.0.113.10", "", "GET", "", isClientCheck: true);

					if (jsonResponse != "Error")
					{
						if (jsonResponse != "")
						{
							//Split By Train
							string[] jsonResponseArray = jsonResponse.Split('~');
							if (jsonResponseArray != null && jsonResponseArray.Length > 2)
							{
								for (int i = 1; i <= jsonResponseArray.Length - 1; i++)
								{
									string[] propertyData = jsonResponseArray[i].Split('^');
									if (propertyData != null && propertyData.Length > 2)
									{
										var trainDetail = propertyData[0];
										var trainNumber = trainDetail.Split('_')[0];
										var avlSeat = propertyData[1];

										if (avlSeat.Contains("TRAINDEPARTED"))
										{
											// Marks every class, since a departure applies to the
											// whole train.
											for (int chk = 0; chk <= splitArray.Length - 1; chk++)
											{
												lst[chk] = "TD";
											}
										}
										else
										{
											// Same match as the multi-train path, giving the index
											// of the first class code that appears in the class
											// field of the echoed key.
											var classIndexId = splitArray.ToList().FindIndex(x => trainDetail.Contains("_" + x + "_GN_"));
											if (classIndexId >= 0)
											{
												if (lst[classIndexId] != "TD")
												{
													if (avlSeat.ToUpper() == "NOTAVAILABLE" || avlSeat.ToUpper() == "NOT AVAILABLE")
														lst[classIndexId] = "NA";
													else if (avlSeat.ToUpper() == "CHARTINGDONE")
														lst[classIndexId] = "CD";
													else if (avlSeat.ToUpper() == "CLASSNOTEXIST" || avlSeat.ToUpper() == "NOT NULL")
														lst[classIndexId] = "N/A";
													else if(avlSeat.Contains("AVAILABLE")) {
													  	lst[classIndexId] = avlSeat.Replace("AVAILABLE", "");
												    } 
												    else {
														lst[classIndexId] = avlSeat;
													}
												}
											}
										}
									}
								}
							}

							
							// Several classes are returned as a list, while a single class is
							// returned as a plain string.
							if (lst.Count > 1) {
								response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = lst, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
							} else {
								response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = lst[0].ToString(), SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
							}
						}
						else
							result = 1;
					}
					else
						result = 2;
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a missing form field or a record with fewer fields than
				// expected, maps to code 3 and leaves response.Content unset.
				result = 3; //Exception
			}

			// The work above runs synchronously, and the code is wrapped in a completed task.
			return await Task.FromResult(result);
		}

		private static string FirstLetterCapitalize(string s)
		{
			string[] words = s.Split(' ');
			for (int i = 0; i < words.Length; i++)
			{
				// Uppercases only the first character of each space-separated word; every word
				// must be non-empty, because First() needs a character, so "a  b" with two spaces
				// would not pass.
				words[i] = (words[i].First().ToString().ToUpper() + words[i].Substring(1));
			}
			return string.Join(" ", words);
		}
	}
}
