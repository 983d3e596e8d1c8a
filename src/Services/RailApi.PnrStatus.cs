/*
 * The PNR, station-list and store-version handlers of RailApi, and the small text helpers the
 * train-search and booking parsers share. ProcessPnrStatus reads the booking page (the html field,
 * or the page fetched again when it came as "Empty" or "Error"), turns its journey and passenger
 * tables into a RestPnrStatus and enriches it with GetPnrDatarailinfo, which falls back to
 * GetPnrData. Without a page it answers from the saved record the app sent as json, or from the
 * cached result. As in the other handlers, 0 means a reply was written, 1 that the page held
 * nothing usable, 2 an error page or no input, and 3 an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;

namespace RailApp.Services
{
    public partial class RailApi
    {
        public async Task<PnrStatusResult> ProcessPnrStatus(DateTime dtAccess, string lastRefreshed, string lastResponse, int isAuto, string html, SearchResult cached)
        {
            PnrStatusResult ret = new PnrStatusResult() { Flag = 0, Message = html, Result = cached };
            try
            {
                string pnrNumber = owinForm["PnrNumber"].Trim();
                RestPnrStatus pnr = null;
                string message = null;

                string page = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(owinForm["html"]) : "Error";
                // As for fares and seats, a page sent as "Empty" or "Error" is fetched here.
                if (page == "\"Empty\"" || page == "Empty" || page == "\"Error\"" || page == "Error")
                {
                    page = RailPost.PostData("http://www.indianrail.gov.in/cgi_bin/inet_pnstat_cgi.cgi", "http://www.indianrail.gov.in/pnr_Enq.html",
                        "www.indianrail.gov.in", "http://www.indianrail.gov.in", "POST",
                        "lccp_pnrno1=" + pnrNumber + "&lccp_cap_value=24357&lccp_capinp_value=24357&submit=Please+Wait...");
                }
                if (!string.IsNullOrEmpty(page) && page != "Error" && !page.Contains("<head><title>Error</title></head>"))
                {
                    ret.Message = page;
                    pnr = ReadBookingPage(page, pnrNumber, out message);
                    if (pnr != null)
                    {
                        GetPnrDatarailinfo(pnr);
                        pnr.LastRefreshed = dtAccess.ToString("ddd dd MMM, yyyy HH:mm", new CultureInfo("en-US"));
                    }
                }
                // Without a readable page, the record the app saved earlier or the cached result
                // is sent back as it stands.
                if (pnr == null && message == null)
                {
                    if (!string.IsNullOrEmpty(owinForm["json"]))
                    {
                        pnr = JsonConvert.DeserializeObject<RestPnrStatus>(owinForm["json"]);
                    }
                    else if (cached != null)
                    {
                        pnr = JsonConvert.DeserializeObject<RestPnrStatus>(JsonConvert.SerializeObject(cached));
                        pnr.LastRefreshed = lastRefreshed;
                        ret.Message = lastResponse;
                    }
                }

                if (pnr != null)
                {
                    pnr.Pnr = string.IsNullOrEmpty(pnr.Pnr) ? pnrNumber : pnr.Pnr;
                    pnr.IsAuto = isAuto > 0 ? 1 : (pnr.IsAuto ?? 0);
                    if (pnr.StatusList != null && pnr.StatusList.Count > 0)
                    {
                        pnr.BookingStatus = string.Join("\n", pnr.StatusList.Select(x => x.BookingStatus)).Trim('\n');
                        pnr.Status = string.Join("\n", pnr.StatusList.Select(x => x.Status)).Trim('\n');
                        pnr.Detail = string.Join("\n", pnr.StatusList.Select(x => x.Detail)).Trim('\n');
                    }
                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                    {
                        Status = true,
                        Message = "Success",
                        Data = pnr,
                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                    }));
                    ret.Result = pnr;
                }
                else if (!string.IsNullOrEmpty(message))
                {
                    // The site's own message, such as an invalid or flushed PNR, with no Data.
                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                    {
                        Status = true,
                        Message = message,
                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                    }));
                }
                else
                {
                    ret.Flag = message == null ? 2 : 1;
                }
            }
            catch (Exception ex)
            {
                ret.Flag = 3;
            }
            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Reads the booking page: the first table_border table's second row holds train number,
        /// name, boarding date ("d- M-yyyy"), from, to, reserved upto, boarding point and class;
        /// the second table holds one "Passenger n" row per traveller (booking status, current
        /// status) and the "Charting Status" and fare rows. Without the tables, the first h2 text
        /// comes back as message ("" when there is none) and the result is null.
        /// </summary>
        RestPnrStatus ReadBookingPage(string page, string pnrNumber, out string message)
        {
            message = null;
            page = Regex.Replace(page, @"\s*(<[^>]+>)\s*", @"$1", RegexOptions.Singleline);
            page = page.Replace("<TR><TR>", "</TR><TR>");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(page);
            var tables = doc.DocumentNode.SelectNodes("//table[@class='table_border']");
            HtmlNode journey = tables != null && tables.Count > 1 ? tables[0].Descendants("tr").Skip(1).FirstOrDefault(x => x.Elements("td").Count() > 7) : null;
            if (journey == null)
            {
                HtmlNode node = doc.DocumentNode.SelectSingleNode("//h2");
                message = node != null ? node.InnerText.Trim() : "";
                return null;
            }
            var cells = journey.Elements("td").Select(x => WebUtility.HtmlDecode(x.InnerText).Trim()).ToList();
            RestPnrStatus pnr = new RestPnrStatus();
            pnr.Pnr = pnrNumber;
            pnr.Number = cells[0].TrimStart('*').Trim();
            pnr.TrainName = cells[1];
            DateTime date;
            pnr.Date = DateTime.TryParseExact(cells[2].Replace(" ", ""), "d-M-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date.ToString("dd-MM-yyyy") : cells[2];
            // The traveller boards at the boarding point and leaves at the reserved-upto station.
            pnr.FromStation = !string.IsNullOrEmpty(cells[6]) ? cells[6] : cells[3];
            pnr.ToStation = !string.IsNullOrEmpty(cells[5]) ? cells[5] : cells[4];
            pnr.Classs = cells[7].Replace(" ", "");
            pnr.StatusList = new List<CurrentStatus>();
            foreach (HtmlNode row in tables[1].Descendants("tr"))
            {
                var tds = row.Elements("td").Select(x => WebUtility.HtmlDecode(x.InnerText).Trim()).ToList();
                if (tds.Count < 2)
                    continue;
                if (tds[0].StartsWith("Passenger", StringComparison.OrdinalIgnoreCase) && tds.Count > 2)
                {
                    pnr.StatusList.Add(new CurrentStatus()
                    {
                        BookingStatus = Regex.Replace(tds[1], @"\s*,\s*", ","),
                        Status = Regex.Replace(tds[2], @"\s*,\s*", ","),
                        Detail = ""
                    });
                }
                else if (tds[0].IndexOf("Charting", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    pnr.ChartPrepair = tds[1];
                }
                else if (tds[0].IndexOf("Fare", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    pnr.TotalFare = Regex.Match(tds[1], @"\d+(\.\d+)?").Value;
                }
            }
            return pnr;
        }

        /// <summary>
        /// Answers the stations of the local table.
        /// </summary>
        public async Task<int> ProcessStationList()
        {
            int ret = 0;
            try
            {
                var stations = Database.RailwayStationList();
                if (stations != null && stations.Count > 0)
                {
                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                    {
                        Status = true,
                        Message = "Success",
                        Data = stations,
                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                    }));
                }
                else
                    ret = 1;
            }
            catch (Exception ex)
            {
                ret = 3;
            }
            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Reads the app's store page for the current version (the softwareVersion item) and the
        /// release notes (one recent-change item per line), and writes them as UpdateText. Each
        /// note ends with a '.', which the home screen turns into a line break.
        /// </summary>
        public int ProcessGetVersionNum()
        {
            int ret = 0;
            try
            {
                string page = RailPost.PostData(Constants.AndroidAppUrl, "", "", "", "GET", "", true, false, 90);
                if (string.IsNullOrEmpty(page) || page == "Error" || page.Contains("<head><title>Error</title></head>"))
                    return 2;
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(page);
                var version = doc.DocumentNode.SelectSingleNode("//*[@itemprop='softwareVersion']");
                var changes = doc.DocumentNode.SelectNodes("//*[@class='recent-change']");
                UpdateText update = new UpdateText();
                update.VerisonNum = version != null ? WebUtility.HtmlDecode(version.InnerText).Trim() : "";
                update.WhatNew = "";
                if (changes != null)
                {
                    foreach (var change in changes)
                    {
                        string text = WebUtility.HtmlDecode(change.InnerText).Trim();
                        if (!string.IsNullOrEmpty(text))
                            update.WhatNew += text.TrimEnd('.') + ".";
                    }
                }
                update.Status = !string.IsNullOrEmpty(update.VerisonNum);
                response.Content = new StringContent(JsonConvert.SerializeObject(update));
            }
            catch (Exception ex)
            {
                ret = 3;
            }
            return ret;
        }

        int GetStnIndex(string src, string match)
        {
            return Database.GetStnIndex(src, match);
        }

        /// <summary>
        /// The entry for the 1-based stop index in a DArriveDeparts list
        /// ("day^distance^arrival|departure^halt^platform" per stop), or "" when out of range.
        /// </summary>
        string GetValue(string arriveDeparts, int index)
        {
            if (string.IsNullOrEmpty(arriveDeparts) || index < 1)
                return "";
            var stops = arriveDeparts.Split(',');
            return stops.Length >= index ? stops[index - 1] : "";
        }

        /// <summary>
        /// Moves each running-day flag n days later, so "Y,N,N,N,N,N,N," shifted by 1 gives
        /// "N,Y,N,N,N,N,N" (without the trailing comma).
        /// </summary>
        string shiftRight(string runsOn, int n)
        {
            var days = runsOn.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (days.Length == 0)
                return runsOn;
            var shifted = new string[days.Length];
            for (int i = 0; i < days.Length; i++)
            {
                shifted[(i + n) % days.Length] = days[i];
            }
            return string.Join(",", shifted);
        }

        /// <summary>
        /// Travel time as "h.mm" from the departure time, the arrival time and the number of days
        /// between the two stops: departing 22:10 and arriving 06:40 a day later gives "8.30".
        /// </summary>
        string calc_traveltime(string runsday, int days, string arrival, string departure)
        {
            TimeSpan arr = TimeSpan.Parse(arrival.Replace('.', ':'), CultureInfo.InvariantCulture);
            TimeSpan dep = TimeSpan.Parse(departure.Replace('.', ':'), CultureInfo.InvariantCulture);
            int minutes = (int)(TimeSpan.FromDays(days) + arr - dep).TotalMinutes;
            if (minutes < 0)
                minutes += 24 * 60;
            return (minutes / 60).ToString() + "." + (minutes % 60).ToString("00");
        }

        /// <summary>
        /// A coach label as the rake lists it, made comparable with the coach of a booking status:
        /// entities and spaces removed, upper case ("b 1&amp;nbsp;" gives "B1").
        /// </summary>
        string ReplaceCoach(string coach)
        {
            return (coach ?? "").Replace("&nbsp;", "").Replace(" ", "").Trim().ToUpper();
        }

        /// <summary>
        /// The text between the first begin and the next end after it, with either marker kept when
        /// asked; "" when either is missing.
        /// </summary>
        string GetStringInBetween(string begin, string end, string source, bool includeBegin, bool includeEnd)
        {
            if (string.IsNullOrEmpty(source))
                return "";
            int start = source.IndexOf(begin);
            if (start < 0)
                return "";
            start += begin.Length;
            int stop = source.IndexOf(end, start);
            if (stop < 0)
                return "";
            string between = source.Substring(start, stop - start);
            return (includeBegin ? begin : "") + between + (includeEnd ? end : "");
        }
    }
}
