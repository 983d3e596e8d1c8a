/*
 * Builds JSON answers for the app's live-train and live-station screens by scraping the rail
 * enquiry site's HTML with HtmlAgilityPack. Each method reads its inputs from the owinForm fields,
 * fetches or decodes a page, strips line breaks and tabs, finds a data table by id and maps its
 * cells into LiveStatus or StationStatus rows. The result is stored in response.Content as a
 * GenericSuccess or GenericResult, with a sync stamp of UTC plus 330 minutes (5 h 30 m). The
 * returned int is a status code: 0 when content was produced, 1 when a page parsed but gave
 * nothing usable, 2 when the input page was an error page, 3 on any exception and 4 when a station
 * has no trains.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Renderscripts;
using Android.Runtime;
using Android.Util;
using HtmlAgilityPack;
using Java.Interop;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Makes two requests in order: the first page gives the station code the running table is
        /// keyed on, and the second uses it to fetch the full running table. It then picks the row
        /// for the user's source station and the row for the train's last known position. If no row
        /// matches owinForm["srccode"], liveStatus stays empty and the method returns 1 without
        /// touching response.Content.
        /// </summary>
        public async Task<int> ProcessLiveStatus()
        {
            int returnValue = 0;
            try
            {
                // The date arrives as dd-MMM-yyyy but the running request wants dd/MM/yyyy. For
                // example, "07-Jan-2021"-style text parses and is reformatted with slashes. If
                // parsing fails, dt keeps the raw form text. The invariant culture is used so the
                // English month abbreviation matches whatever the device culture is.
                string dt = owinForm["full_date"];
                if (!string.IsNullOrEmpty(dt))
                {
                    DateTime dtval = DateTime.MinValue;
                    if (DateTime.TryParseExact(owinForm["full_date"], "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtval))
                    {
                        dt = dtval.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                }

                string _pdata = string.Format("trainNo={0}&jStation={1}#false&arrDepFlag=A&jDate={2}&jDateMap={2}&jDateDay={3}", owinForm["trnno"], owinForm["srccode"], owinForm["full_date"], owinForm["week_day"]);
                string st_track_station = "";
                // PostData is treated as returning the literal "Error" on failure. A page whose
                // head title is Error is rejected the same way. In either case st_track_station
                // stays empty.
                string responseContent = RailApp.Helpers.RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/" + string.Format("SelectedTrain?trainNo={0}&langFile=props.en-us", owinForm["trnno"]), "");
                if (responseContent != "Error" && !responseContent.Contains("<head><title>Error</title></head>"))
                {
                    // Removing newlines, tabs and carriage returns before loading keeps cell
                    // InnerText free of layout whitespace, so the later Trim and equality checks
                    // compare clean values.
                    responseContent = responseContent.Replace("\n", "").Replace("\t", "").Replace("\r", "");
                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(responseContent);
                    if (htmlDocument != null)
                    {
                        // The station code is taken from the first grey font element. Its text is
                        // in brackets, so "[ABC]" becomes "ABC".
                        var divb = htmlDocument.DocumentNode.SelectSingleNode("//font[@class='w3-text-grey']");
                        if (divb != null)
                        {
                            st_track_station = divb.InnerText.Replace("[", "").Replace("]", "").Trim();
                        }
                    }
                }

                string st_response = "";
                // When no station code was found, the second request is skipped and st_response
                // stays "". That empty string passes the error check below, parses to a document
                // without the running table, and leads to the "Information not found" message.
                if (!string.IsNullOrEmpty(st_track_station))
                {
                    st_response = RailApp.Helpers.RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/" + string.Format("FullRunning?trainNo={0}&startDate={1}&journeyStn={2}&journeyDate={1}&boardDeboard=0&scrnSize=&langFile=props.en-us", owinForm["trnno"], dt, st_track_station), "");
                }

                if (st_response != "Error" && !st_response.Contains("<head><title>Error</title></head>"))
                {
                    st_response = st_response.Replace("\n", "").Replace("\t", "").Replace("\r", "");
                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(st_response);
                    if (htmlDocument != null)
                    {
                        List<LiveStatus> liveStatus = new List<LiveStatus>();

                        string info = "";
                        var table = htmlDocument.DocumentNode.SelectSingleNode("//table[@id='fullRunningDataTbl']");
                        // A missing table or one with no rows produces a Status true message with
                        // null Data. Because info is then non-empty, the later block is skipped
                        // and the method returns 0.
                        if (table == null || (table.Descendants("tr").Count() == 0))
                        {
                            info = "Information not found for train no " + owinForm["trnno"];
                            response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess
                            {
                                Status = true,
                                Message = info,
                                Data = null,
                                SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                            }));
                        }
                        else if (table != null && table.Descendants("tr").Count() > 0)
                        {
                            List<lvresult> all = new List<lvresult>();

                            // Every row in the whole document that has td cells is visited, not
                            // only rows of the running table. The cell-count test below filters
                            // out rows from other tables.
                            foreach (var tr in htmlDocument.DocumentNode.SelectNodes("//tr[td]"))
                            {
                                lvresult res = new lvresult();
                                var tds = tr.SelectNodes("td");
                                // Only rows with at least nine cells are mapped, so indexes up to
                                // 8 always exist here. Only the location (9) and platform (10)
                                // cells can fall back to "-". The '*' trimmed from time and status
                                // cells is a marker on the page's values.
                                if (tds.Count > 8)
                                {
                                    if (tds.Count > 1)
                                        res.Station = tds[1].InnerText.Trim().Replace("&nbsp;", "");
                                    else
                                        res.Station = "";

                                    if (tds.Count > 3)
                                        res.SchArr = tds[3].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.SchArr = "-";


                                    if (tds.Count > 4)
                                        res.SchDept = tds[4].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.SchDept = "-";

                                    if (tds.Count > 5)
                                        res.ActArr = tds[5].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.ActArr = "-";

                                    if (tds.Count > 6)
                                        res.ArrStatus = tds[6].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.ArrStatus = "-";


                                    if (tds.Count > 7)
                                        res.ActDept = tds[7].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.ActDept = "-";

                                    if (tds.Count > 8)
                                        res.DeptStatus = tds[8].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                    else
                                        res.DeptStatus = "-";

                                    // The location cell keeps its InnerHtml rather than its text,
                                    // because the position marker is an image. The later search
                                    // for the green down-arrow file name needs the img tag.
                                    if (tds.Count > 9)
                                        res.CurrentLocation = tds[9].InnerHtml.Trim().Replace("&nbsp;", "");
                                    else
                                        res.CurrentLocation = "-";

                                    if (tds.Count > 10)
                                        res.Platform = tds[10].InnerText.Trim().Replace("&nbsp;", "");
                                    else
                                        res.Platform = "-";

                                    // Rows with an empty station cell are dropped. This keeps the
                                    // list aligned with real stops and keeps the source lookup
                                    // below from matching blanks.
                                    if (res.Station != "")
                                        all.Add(res);
                                }
                            }

                            // Station cells look like "Name [CODE]". Splitting on both brackets
                            // gives ["Name ", "CODE", ""], so index 1 is the code. A cell without
                            // brackets is compared whole. The first row whose code equals
                            // owinForm["srccode"] is the user's station.
                            var source = all.FirstOrDefault(x => {
                                string st_split = (x.Station.Contains("[") ? x.Station.Split('[', ']')[1] : x.Station);
                                return st_split == owinForm["srccode"];
                            });
                            // The train's current position is the first row whose location HTML
                            // holds the green down-arrow image. lastlooking is the final stop, or
                            // null when no rows were collected.
                            var lastgreenlooks = all.FirstOrDefault(x => x.CurrentLocation.Contains("imgs/green-down-arrow.png"));
                            var lastlooking = all.LastOrDefault();

                            bool lastchecks = false;
                            // With no green arrow, the last stop stands in as the position.
                            // lastchecks is also true when the arrow is on the last row, meaning
                            // the train is at or has reached its final stop.
                            if (lastgreenlooks == null)
                                lastgreenlooks = lastlooking;
                            if (lastgreenlooks == lastlooking)
                                lastchecks = true;
                            

                            if (source != null)
                            {
                                LiveStatus add = null;
                                // Each non-empty value from the source row becomes one label/value
                                // pair. colorpart -1 is the plain colour, 1 marks text containing
                                // "late", and 10 marks the last-location entry.
                                if (!string.IsNullOrEmpty(source.ActArr))
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "Actual Arr";
                                    add.Rightpart = source.ActArr;
                                    add.colorpart = -1;
                                    liveStatus.Add(add);
                                }

                                if (!string.IsNullOrEmpty(source.ActDept))
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "Actual Dept";
                                    add.Rightpart = source.ActDept;
                                    add.colorpart = -1;
                                    liveStatus.Add(add);
                                }

                                if (!string.IsNullOrEmpty(source.ArrStatus))
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "Arr Status";
                                    add.Rightpart = source.ArrStatus;
                                    // Status cells holding a duration are prefixed, so "15 min"
                                    // becomes "Delay by 15 min". A cell containing "RT" is
                                    // replaced by "Right Time". The "late" test runs on the
                                    // rewritten text.
                                    if (add.Rightpart.Contains(" min") || add.Rightpart.Contains(" hrs"))
                                        add.Rightpart = "Delay by " + add.Rightpart;
                                    else if (add.Rightpart.Contains("RT"))
                                        add.Rightpart = "Right Time";
                                    add.colorpart = -1;
                                    if (add.Rightpart.Contains("late")) add.colorpart = 1;
                                    liveStatus.Add(add);
                                }

                                if (!string.IsNullOrEmpty(source.DeptStatus))
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "Dept Status";
                                    add.Rightpart = source.DeptStatus;
                                    if (add.Rightpart.Contains(" min") || add.Rightpart.Contains(" hrs"))
                                        add.Rightpart = "Delay by " + add.Rightpart;
                                    else if (add.Rightpart.Contains("RT"))
                                        add.Rightpart = "Right Time";
                                    add.colorpart = -1;
                                    if (add.Rightpart.Contains("late")) add.colorpart = 1;
                                    liveStatus.Add(add);
                                }

                                // The platform entry is added without setting colorpart, so it
                                // keeps whatever default LiveStatus gives it.
                                if (!string.IsNullOrEmpty(source.Platform))
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "PF";
                                    add.Rightpart = source.Platform;
                                    liveStatus.Add(add);
                                }

                                // lastgreenlooks is non-null whenever any row exists, so this
                                // entry is added whenever a source row was found.
                                if (lastgreenlooks != null)
                                {
                                    add = new LiveStatus();
                                    add.Leftpart = "Last Location";
                                    // Before the final stop, the departure time from the marked
                                    // station is shown. At the final stop, or when no departure
                                    // time is recorded, the arrival time is used instead, e.g.
                                    // "Name [CODE] 10:05".
                                    if (!lastchecks && !string.IsNullOrEmpty(lastgreenlooks.ActDept)) add.Rightpart = lastgreenlooks.Station + " " + lastgreenlooks.ActDept;
                                    else add.Rightpart = lastgreenlooks.Station + " " + lastgreenlooks.ActArr;
                                    add.colorpart = 10;
                                    liveStatus.Add(add);
                                }
                            }

                            // info is always empty on this branch, so the decision rests only on
                            // liveStatus. An unmatched source station gives an empty list and
                            // return code 1.
                            if (!string.IsNullOrEmpty(info) || liveStatus.Count > 0)
                            {
                                // Adding 330 minutes to UTC gives the 5 h 30 m offset used for
                                // every SyncDate in this class. The same instant is reused for all
                                // serializations below.
                                DateTime synctime = DateTime.UtcNow.AddMinutes(330);

                                // The first entry's value gets a '#' suffix after trailing dots
                                // are trimmed, so "12:30." becomes "12:30#". The info branch
                                // cannot run here because info is empty.
                                if (liveStatus.Count > 0) liveStatus[0].Rightpart = liveStatus[0].Rightpart.Trim('.') + "#";
                                else if (!string.IsNullOrEmpty(info) && info != "Success") info = info.Trim('.') + "*";

                                string resp = JsonConvert.SerializeObject(new GenericSuccess
                                {
                                    Status = true,
                                    Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                    Data = liveStatus,
                                    SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                // response.Content receives the payload where the first value ends
                                // in '#'.
                                response.Content = new StringContent(resp);

                                if (liveStatus.Count > 0)
                                {
                                    // The '#' is swapped for '*' and the list is serialized again
                                    // into resp. The same list object is mutated, so the suffix
                                    // change also affects any later use of liveStatus.
                                    liveStatus[0].Rightpart = liveStatus[0].Rightpart.Trim('#') + "*";
                                    resp = JsonConvert.SerializeObject(new GenericSuccess
                                    {
                                        Status = true,
                                        Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                        Data = liveStatus,
                                        SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(info) && info != "Success") {
                                        info = info.Trim('#') + "*";

                                        resp = JsonConvert.SerializeObject(new GenericSuccess
                                        {
                                            Status = true,
                                            Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                            Data = liveStatus,
                                            SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the table had rows but no source station matched,
                                // so no entries were built.
                                returnValue = 1;
                            }
                        }
                        else
                        {
                            returnValue = 1;
                        }
                    }
                    else
                    {
                        returnValue = 2;
                    }
                }
                else
                {
                    returnValue = 2;
                }
            }
            catch (Exception ex)
            {
                // Any exception maps to 3, for example from a failed request or a row whose
                // SelectNodes("td") yields no cells. In that case response.Content is whatever it
                // held before.
                returnValue = 3;
            }

            return await Task.FromResult(returnValue);
        }

        /// <summary>
        /// Works like ProcessLiveStatus but makes no requests. The page HTML comes URL-encoded in
        /// the "html" form field, and the data is a two-column label/value table rather than the
        /// running table.
        /// </summary>
        public async Task<int> ProcessLiveStatus_Old()
        {
            int returnValue = 0;
            try
            {
                string _pdata = string.Format("trainNo={0}&jStation={1}#false&arrDepFlag=A&jDate={2}&jDateMap={2}&jDateDay={3}", owinForm["trnno"], owinForm["srccode"], owinForm["full_date"], owinForm["week_day"]);
                // A missing or empty "html" field is mapped to "Error". This sends it to return
                // code 2 alongside pages titled Error.
                string _response = (!string.IsNullOrEmpty(owinForm["html"]) ? System.Net.WebUtility.UrlDecode((owinForm["html"]).ToString()) : "Error");
                if (_response != "Error" && !_response.Contains("<head><title>Error</title></head>"))
                {
                    // Stripping newlines and tabs removes most whitespace text nodes between tags.
                    // This helps ChildNodes[0] and ChildNodes[1] below land on the label and value
                    // cells.
                    _response = _response.Replace("\n", "").Replace("\t", "").Replace("\r", "");

                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(_response);
                    if (htmlDocument != null)
                    {
                        List<LiveStatus> liveStatus = new List<LiveStatus>();

                        // The page's message cell, if present and non-empty, becomes the JSON
                        // Message instead of "Success".
                        var divMessage = htmlDocument.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");

                        string info = "";
                        if (divMessage != null && !string.IsNullOrEmpty(divMessage.InnerText))
                        {
                            info = divMessage.InnerText;
                        }

                        // ResTab rows are label/value pairs. A missing table leaves liveStatus
                        // empty, so only a message from divMessageText can still produce a
                        // response.
                        var table = htmlDocument.DocumentNode.SelectSingleNode("//table[@id='ResTab']");
                        if (table != null && table.Descendants("tr").Count() > 0)
                        {
                            foreach (HtmlNode htl in table.Descendants("tr"))
                            {
                                // Rows with one child node cannot hold a pair and are skipped.
                                if (htl.ChildNodes.Count > 1)
                                {
                                    var left = htl.ChildNodes[0].InnerText;
                                    // Identity rows (train name, journey station, date and
                                    // scheduled times) are dropped, so only live fields such as
                                    // delays and last location are returned.
                                    if (left != "Train Name" && left != "Journey Station" && left != "Journey Date" && left != "Scheduled Arrival" && left != "Scheduled Departure")
                                    {
                                        LiveStatus add = new LiveStatus();
                                        add.Leftpart = left;
                                        add.Rightpart = htl.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                        add.colorpart = -1;
                                        // Only rows whose label mentions Delay are coloured by
                                        // their value: "Delayed by" gives 1 and "No Delay" gives
                                        // 0. Any other value keeps -1.
                                        if (add.Leftpart.Contains("Delay"))
                                        {
                                            if (add.Rightpart.Contains("Delayed by"))
                                            {
                                                add.colorpart = 1;
                                            }
                                            else if (add.Rightpart.Contains("No Delay"))
                                            {
                                                add.colorpart = 0;
                                            }
                                        }
                                        // The last-location row gets colour 10, the same marker
                                        // ProcessLiveStatus uses for its position entry.
                                        if (add.Leftpart.Contains("Last Location"))
                                        {
                                            add.colorpart = 10;
                                        }
                                        liveStatus.Add(add);
                                    }
                                }
                            }
                        }

                        // A response is built when there are rows or a page message. With neither,
                        // the method returns 1.
                        if (!string.IsNullOrEmpty(info) || liveStatus.Count > 0)
                        {
                            DateTime synctime = DateTime.UtcNow.AddMinutes(330);

                            string resp = JsonConvert.SerializeObject(new GenericSuccess
                            {
                                Status = true,
                                Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                Data = liveStatus,
                                SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            // response.Content holds the unmarked first value. The '*'-suffixed
                            // variants below go only into resp.
                            response.Content = new StringContent(resp);

                            if (liveStatus.Count > 0)
                            {
                                // Unlike ProcessLiveStatus, no '#' stage is used here, and
                                // trailing dots are not trimmed before the '*'.
                                liveStatus[0].Rightpart = liveStatus[0].Rightpart + "*";
                                resp = JsonConvert.SerializeObject(new GenericSuccess
                                {
                                    Status = true,
                                    Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                    Data = liveStatus,
                                    SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(info) && info != "Success")
                                {
                                    info = info.Trim('.') + "*";
                                    resp = JsonConvert.SerializeObject(new GenericSuccess
                                    {
                                        Status = true,
                                        Message = !string.IsNullOrEmpty(info) ? info : "Success",
                                        Data = liveStatus,
                                        SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                            }
                        }
                        else
                        {
                            // Reached when the page had neither a message nor any live rows.
                            returnValue = 1;
                        }
                    }
                    else
                    {
                        returnValue = 1;
                    }
                }
                else
                {
                    // The "html" field was empty or held an error page.
                    returnValue = 2;
                }
            }
            catch (Exception ex)
            {
                returnValue = 3;
            }

            return await Task.FromResult(returnValue);
        }

        /// <summary>
        /// Fetches trains due at the station in owinForm["jFromStationInput"] within the next four
        /// hours. The page only shows expected times plus delays, so each row's scheduled arrival
        /// and departure are rebuilt by subtracting the delay. Any parse failure in that arithmetic
        /// aborts the whole call with code 3.
        /// </summary>
        public async Task<int> ProcessStationStatus()
        {
            int returnValue = 0;
            try
            {
                // This overload also passes a host and an origin value to PostData. Both are taken
                // from the enquiry site.
                string _response = RailApp.Helpers.RailPost.PostData(string.Format("https://enquiry.indianrail.gov.in/xyzabc/" + "LiveStation?stnCode={0}&toStnCode=&withinHrs=4&trainType=ALL&scrnSize=&langFile=props.en-us", owinForm["jFromStationInput"]), "", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in");
                if (_response != "Error" && !_response.Contains("<head><title>Error</title></head>"))
                {
                    _response = _response.Replace("\n", "").Replace("\t", "").Replace("\r", "");

                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(_response);
                    if (htmlDocument != null)
                    {
                        List<StationStatus> all = new List<StationStatus>();

                        string info = "";
                        // If the table is absent, the next line throws and the method returns 3.
                        // thr is not read afterwards.
                        var table = htmlDocument.DocumentNode.SelectSingleNode("//table[@id='liveStnTrnsDataTbl']");
                        var thr = table.SelectNodes("//tr/th");

                        // iii counts every td row in the document. The first three are skipped as
                        // non-train rows, and the rest must have at least nine cells.
                        int iii = 0;
                        foreach (var tr in htmlDocument.DocumentNode.SelectNodes("//tr[td]"))
                        {
                            iii++;

                            StationStatus status = new StationStatus();
                            var tds = tr.SelectNodes("td");
                            if (iii > 3 && tds.Count > 8)
                            {
                                status.TrainNumber = tds[1].InnerText.Trim();
                                status.TrainName = tds[2].InnerText.Trim();
                                // Source and destination cells are joined with a slash, e.g. "AAA"
                                // and "BBB" give "AAA/BBB".
                                status.SrcDstn = tds[3].InnerText.Trim() + "/" + tds[4].InnerText.Trim();

                                status.SchArr = tds[5].InnerText.Trim();

                                // Column 5 is the expected time, so ExpArr and the starting SchArr
                                // are the same text. SchArr is then adjusted by the delay in
                                // column 6.
                                status.ExpArr = tds[5].InnerText.Trim();
                                status.ArrDelay = tds[6].InnerText.Trim();

                                // A train starting here shows "Source" instead of a time, and "RT"
                                // means no delay. In both cases the cell is kept as the scheduled
                                // value with no arithmetic.
                                if (tds[5].InnerText.Trim() == "Source" || tds[6].InnerText.Trim() == "RT")
                                {
                                    status.SchArr = tds[5].InnerText.Trim();
                                }
                                else
                                {
                                    // The " hrs" suffix is removed and the value is left-padded to
                                    // five characters, so "9:40 hrs" becomes "09:40" and parses as
                                    // HH:mm on today's date. Text that is not a time, such as a
                                    // blank cell, throws and ends the call with 3.
                                    DateTime arr_time = DateTime.ParseExact(status.SchArr.Replace("hrs","").Trim().PadLeft(5,'0'), "HH:mm", null);
                                    int hr = 0;
                                    int min = 0;
                                    // Three delay forms are read. "1:20 hrs" gives hr 1 and min
                                    // 20; "2 hrs" gives hr 2; "25 min" gives min 25. Any other
                                    // text leaves both at zero, and the expected time is kept.
                                    if(status.ArrDelay.Contains("hrs") && status.ArrDelay.Contains(":"))
                                    {
                                        string[] spv = status.ArrDelay.Split(':');
                                        hr = Convert.ToInt32(spv[0]);
                                        min = Convert.ToInt32(spv[1].Split(' ')[0]);
                                    }
                                    else if(status.ArrDelay.Contains("hrs"))
                                    {
                                        hr = Convert.ToInt32(status.ArrDelay.Split(' ')[0]);
                                    }
                                    else if (status.ArrDelay.Contains("min"))
                                    {
                                        min = Convert.ToInt32(status.ArrDelay.Split(' ')[0]);
                                    }

                                    // Subtracting the delay from the expected time gives the
                                    // scheduled time. For example, 09:40 minus 1 h 20 m is 08:20.
                                    // Because only HH:mm is written out, crossing midnight wraps:
                                    // 00:10 minus 25 min gives 23:45.
                                    DateTime checkTime = arr_time.AddHours(-hr);
                                    DateTime calculatedTime = checkTime.AddMinutes(-min);
                                    status.SchArr = calculatedTime.ToString("HH:mm");
                                }

                                // Departure columns 7 and 8 follow the same pattern as arrival,
                                // with "Destination" in place of "Source" for trains ending here.
                                status.ExpDep = tds[7].InnerText.Trim();
                                status.DepDelay = tds[8].InnerText.Trim();

                                status.SchDep = tds[7].InnerText.Trim();
                                if (tds[7].InnerText.Trim() == "Destination" || tds[8].InnerText.Trim() == "RT")
                                {
                                    status.SchDep = tds[7].InnerText.Trim();
                                }
                                else
                                {
                                    // Same parse and subtraction as for arrival. For example,
                                    // "18:05 hrs" with delay "45 min" gives a scheduled departure
                                    // of 17:20.
                                    DateTime dept_time = DateTime.ParseExact(status.SchDep.Replace("hrs", "").Trim().PadLeft(5, '0'), "HH:mm", null);
                                    int hr = 0;
                                    int min = 0;
                                    if (status.DepDelay.Contains("hrs") && status.DepDelay.Contains(":"))
                                    {
                                        string[] spv = status.DepDelay.Split(':');
                                        hr = Convert.ToInt32(spv[0]);
                                        min = Convert.ToInt32(spv[1].Split(' ')[0]);
                                    }
                                    else if (status.DepDelay.Contains("hrs"))
                                    {
                                        hr = Convert.ToInt32(status.DepDelay.Split(' ')[0]);
                                    }
                                    else if (status.DepDelay.Contains("min"))
                                    {
                                        min = Convert.ToInt32(status.DepDelay.Split(' ')[0]);
                                    }

                                    DateTime checkTime = dept_time.AddHours(-hr);
                                    DateTime calculatedTime = checkTime.AddMinutes(-min);
                                    status.SchDep = calculatedTime.ToString("HH:mm");
                                }

                                all.Add(status);
                            }
                        }

                        // info is still empty here, so a result is produced only when at least one
                        // train row was built. Otherwise the method returns 4 with an unavailable
                        // message.
                        if (all.Count > 0 || !string.IsNullOrEmpty(info))
                        {
                            // The count line always ends with '#', e.g. five rows give "Total 5
                            // trains found#". It travels in Result while Message stays "Success".
                            info = "Total " + all.Count.ToString() + " trains found";
                            if (!string.IsNullOrEmpty(info) && info != "Success")
                            {
                                info = info.Trim('.') + "#";
                            }

                            DateTime synctime = DateTime.UtcNow.AddMinutes(330);

                            // An empty list is sent as null Data. In practice this branch only
                            // runs with a non-empty list. response.Content gets the '#' version,
                            // and the '*' version below goes only into resp.
                            string resp = JsonConvert.SerializeObject(new GenericResult
                            {
                                Status = true,
                                Message = "Success",
                                Result = info,
                                Data = all.Count > 0 ? all : null,
                                SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            response.Content = new StringContent(resp);

                            if (!string.IsNullOrEmpty(info) && info != "Success")
                            {
                                info = info.Trim('#') + "*";
                                resp = JsonConvert.SerializeObject(new GenericResult
                                {
                                    Status = true,
                                    Message = "Success",
                                    Result = info,
                                    Data = all.Count > 0 ? all : null,
                                    SyncDate = synctime.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                        }
                        else
                        {
                            // Status false tells the client the station lookup failed even though
                            // the page itself loaded. Data is left unset.
                            returnValue = 4;

                            response.Content = new StringContent(JsonConvert.SerializeObject(new GenericResult
                            {
                                Status = false,
                                Message = "This service is currently unavailable. We are working on the fix and it will be restored in a few days. Sorry for any inconvenience caused.",
                                SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                            }));
                        }
                    }
                    else
                    {
                        returnValue = 1;
                    }
                }
                else
                {
                    returnValue = 2;
                }
            }
            catch (Exception ex)
            {
                // Covers request failures, a missing table or rows, and unparsable times or delay
                // numbers from the cells above.
                returnValue = 3;
            }

            return await Task.FromResult(returnValue);
        }
    }
}
