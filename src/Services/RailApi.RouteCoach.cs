/*
 * Three request handlers on the partial RailApi class read inputs from owinForm and write a JSON
 * GenericSuccess reply into response.Content. Each returns an int code: 0 normally, 3 when an
 * exception is caught, and 1 or 2 for the "not found" cases in the coach and route handlers. The
 * live-status handler first takes two cookies from the enquiry site's index page and sends them
 * with every later request. It then parses the running table into LiveRoute rows and marks the
 * current station. The coach handler scrapes a train list and a train page for coach order, and
 * the route handler expands one database row into per-station entries with coordinates.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using RailApp.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Returns 3 only when an exception is thrown; every other path returns 0, and any result
        /// or failure is reported only through response.Content.
        /// </summary>
        public async Task<int> ProcessLiveStatusCurrentRoute()
        {
            int ret = 0;
            try
            {
                // This GET on the index page comes first because its Cookie1 and Cookie2 are sent
                // with both later requests; without them the follow-up calls carry no session.
                var cookiesResponse = RailPost.GetLiveStatusData("https://enquiry.indianrail.gov.in/xyzabc/e_index.jsp",
                                                                "https://enquiry.indianrail.gov.in/xyzabc/e_index.jsp",
                                                                "enquiry.indianrail.gov.in",
                                                                "https://enquiry.indianrail.gov.in",
                                                                "GET",
                                                                "",
                                                                true);
                // srccode is the journey station code; when the caller leaves it empty, it is
                // looked up from the SelectedTrain page below.
                var TrainDetails = owinForm["srccode"];
                if (string.IsNullOrEmpty(TrainDetails))
                {
                    // The format string has one placeholder, so only train_no is used and the two
                    // extra empty-string arguments are ignored.
                    var getLiveRes = RailPost.PostLiveStatusData(string.Format("https://enquiry.indianrail.gov.in/xyzabc/SelectedTrain?trainNo={0}&langFile=props.en-us", owinForm["train_no"], "", ""),
                                                                    "https://enquiry.indianrail.gov.in/xyzabc/e_index.jsp",
                                                                    "enquiry.indianrail.gov.in",
                                                                    "https://enquiry.indianrail.gov.in",
                                                                    "GET",
                                                                    "",
                                                                    true,
                                                                    cookiesResponse.Cookie1,
                                                                    cookiesResponse.Cookie2);
                    // A reply counts as failed if RailPost returned the literal "Error" or the
                    // page is the site's error page, detected by its title markup.
                    if (getLiveRes != "Error" && getLiveRes.Contains("<head><title>Error</title></head>") == false)
                    {
                        // Newlines, tabs and carriage returns are stripped so that whitespace text
                        // nodes do not shift the child indexes used when reading the parsed page.
                        getLiveRes = getLiveRes.Replace("\n", "").Replace("\t", "").Replace("\r", "");
                        var htmlDoc = new HtmlDocument();
                        htmlDoc.LoadHtml(getLiveRes);
                        if (htmlDoc != null)
                        {
                            // The grey font element holds the station code in brackets, so "[ABC]"
                            // becomes "ABC" once the brackets are removed and the text is trimmed.
                            var station = htmlDoc.DocumentNode.SelectSingleNode("//font[@class='w3-text-grey']");
                            if (station != null)
                            {
                                TrainDetails = station.InnerText.Replace("[", "").Replace("]", "").Trim();
                            }
                        }
                    }
                }
                var liveRes = "";
                DateTime successDate = DateTime.MinValue;
                // jd keeps the raw full_date when it does not parse, and successDate then stays
                // DateTime.MinValue, which later turns off the date-based start and last-station
                // messages.
                var jd = owinForm["full_date"];
                if (!string.IsNullOrEmpty(TrainDetails))
                {
                    // Only a dd-MM-yyyy value is rewritten, with day and month padded to two
                    // digits and '-' replaced by '/', because the enquiry URLs below take a
                    // slash-separated date.
                    if (!string.IsNullOrEmpty(jd) && DateTime.TryParseExact(owinForm["full_date"], "dd-MM-yyyy", null, DateTimeStyles.None, out successDate))
                        jd = successDate.Day.ToString().PadLeft(2, '0') + "/" + successDate.Month.ToString().PadLeft(2, '0') + "/" + successDate.Year.ToString();
                    // The same jd fills both startDate and journeyDate; JourneyUrl differs from
                    // PostUrl only in its SelectedDateOfTrain path.
                    string PostUrl = string.Format("https://enquiry.indianrail.gov.in/xyzabc/FullRunning?trainNo={0}&startDate={1}&journeyStn={2}&journeyDate={1}&boardDeboard=0&scrnSize=&langFile=props.en-us", owinForm["train_no"], jd, TrainDetails);
                    string JourneyUrl = string.Format("https://enquiry.indianrail.gov.in/xyzabc/SelectedDateOfTrain?trainNo={0}&startDate={1}&journeyStn={2}&journeyDate={1}&boardDeboard=0&scrnSize=&langFile=props.en-us", owinForm["train_no"], jd, TrainDetails);

                    // JourneyUrl goes in the second argument position, where the other calls pass
                    // the index page URL. If no station code was found, this call is skipped and
                    // liveRes stays empty.
                    liveRes = RailPost.PostLiveStatusData(PostUrl,
                                                            JourneyUrl,
                                                            "enquiry.indianrail.gov.in",
                                                            "https://enquiry.indianrail.gov.in",
                                                            "GET",
                                                            "",
                                                            true,
                                                            cookiesResponse.Cookie1,
                                                            cookiesResponse.Cookie2);
                }

                // An empty liveRes passes this check, parses to a document with no train details
                // or table, and ends in the Status=false reply of the running-days branch.
                if (liveRes != "Error" && liveRes.Contains("<head><title>Error</title></head>") == false)
                {
                    liveRes = liveRes.Replace("\n", "").Replace("\t", "").Replace("\r", "");
                    var htmlDoc = new HtmlDocument();
                    htmlDoc.LoadHtml(liveRes);
                    if (htmlDoc != null)
                    {
                        var currentStatus = new LiveCurrentStatus();
                        // trainDetailDiv is read by position: its first child holds number and
                        // name, and its second holds type and running days. A label sits in the
                        // first grandchild when a cell has more than one child.
                        var trainOtherInfo = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='trainDetailDiv']");
                        if (trainOtherInfo != null)
                        {

                            // If the div has fewer children than expected, the indexing throws and
                            // the catch returns 3.
                            var status1 = trainOtherInfo.ChildNodes[0];
                            if (status1.ChildNodes[0].ChildNodes.Count > 1)
                                currentStatus.trainnumber = status1.ChildNodes[0].ChildNodes[1].InnerText.Trim();
                            else
                                currentStatus.trainnumber = status1.ChildNodes[0].InnerText.Trim();
                            currentStatus.trainname = status1.ChildNodes[1].InnerText.Trim();

                            var status2 = trainOtherInfo.ChildNodes[1];
                            if (status2.ChildNodes[0].ChildNodes.Count > 1)
                                currentStatus.traintype = status2.ChildNodes[0].ChildNodes[1].InnerText.Trim();
                            else
                                currentStatus.traintype = status2.ChildNodes[0].InnerText.Trim();

                            if (status2.ChildNodes[1].ChildNodes.Count > 1)
                                currentStatus.runsday = status2.ChildNodes[1].ChildNodes[1].InnerText.Trim();
                            else
                                currentStatus.runsday = status2.ChildNodes[1].InnerText.Trim();

                            // runson is seven comma-separated Y/N flags from Monday to Sunday,
                            // e.g. "Mon Wed Fri" gives "Y,N,Y,N,Y,N,N", while any text containing
                            // "Daily" gives all Y.
                            if (currentStatus.runsday.Contains("Daily"))
                                currentStatus.runson = "Y,Y,Y,Y,Y,Y,Y";
                            else
                            {
                                // Each day is matched by a three-letter substring of runsday, so
                                // the result depends only on which abbreviations appear, not on
                                // their order.
                                var runOn = "";
                                runOn += currentStatus.runsday.Contains("Mon") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Tue") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Wed") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Thu") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Fri") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Sat") ? "Y," : "N,";
                                runOn += currentStatus.runsday.Contains("Sun") ? "Y" : "N";

                                currentStatus.runson = runOn.Trim();
                            }
                        }
                        else
                        {
                            currentStatus.trainname = "";
                            currentStatus.trainnumber = "";
                        }

                        currentStatus.message = "";
                        // classes is set to null and rundays to an empty list, so these fields are
                        // serialized with fixed values rather than left as defaults.
                        currentStatus.rundays = new List<CurrentDay>();
                        currentStatus.classes = null;
                        var responseMsg = "";
                        // An absent table or one with no tr rows means no running data for the
                        // date; the code then only explains whether the train runs on that
                        // weekday.
                        var routeTable = htmlDoc.DocumentNode.SelectSingleNode("//table[@id='fullRunningDataTbl']");
                        if (routeTable == null || routeTable.Descendants("tr").Count() == 0)
                        {
                            #region Check for running days
                            // The train details div is fetched again here with child-count checks,
                            // so a page without the expected structure yields a Status=false reply
                            // instead of an exception.
                            var tI = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='trainDetailDiv']");
                            if (tI != null && tI.ChildNodes.Count > 1)
                            {
                                var status2 = tI.ChildNodes[1];
                                if (status2.ChildNodes.Count > 1)
                                {
                                    // jrDay is the lower-cased abbreviated weekday of successDate
                                    // in the current culture, compared as a substring against the
                                    // lower-cased running-days text.
                                    var jrDay = successDate.ToString("ddd").ToLower();
                                    var trDay = "";
                                    if (status2.ChildNodes[1].ChildNodes.Count > 1)
                                        trDay = status2.ChildNodes[1].ChildNodes[1].InnerText.Trim().ToLower();
                                    else
                                        trDay = status2.ChildNodes[1].InnerText.Trim().ToLower();

                                    // A train that is not daily and whose days text lacks the
                                    // journey weekday gets Status=true with a "runs on" message;
                                    // otherwise the reply is Status=false with an empty message.
                                    if (trDay != "daily" && !trDay.Contains(jrDay))
                                    {
                                        responseMsg = "Train no " + owinForm["train_no"] + " runs on " + trDay;
                                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                        {
                                            Status = true,
                                            Message = responseMsg,
                                            Data = null,
                                            SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                        }));
                                    }
                                    else
                                    {
                                        responseMsg = "Information not found for train no " + owinForm["train_no"] + " for journey date " + jd;
                                        responseMsg = "";
                                        response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                        {
                                            Status = false,
                                            Message = responseMsg,
                                            Data = null,
                                            SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                        }));
                                    }
                                }
                                else
                                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = false,
                                        Message = "",
                                        Data = null,
                                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                    }));
                            }
                            else
                                response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = false,
                                    Message = "",
                                    Data = null,
                                    SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                }));
                            #endregion
                        }
                        else
                        {
                            #region Get Live status
                            if (routeTable != null && routeTable.Descendants("tr").Count() > 0)
                            {
                                // The "//" path matches every tr with td cells anywhere in the
                                // document, so the cell-count check below decides which rows
                                // become stations.
                                var trRows = routeTable.SelectNodes("//tr[td]");
                                var liveRoutes = new List<LiveRoute>();
                                var currentRun = false;
                                foreach (var row in trRows)
                                {
                                    var liveRoute = new LiveRoute();
                                    var rowTrs = row.SelectNodes("td");
                                    // Only rows with at least nine cells are kept, so header or
                                    // summary rows with fewer cells add nothing to liveRoutes.
                                    if (rowTrs.Count > 8)
                                    {
                                        // The second cell holds "Name [CODE]"; splitting on both
                                        // brackets gives the name in part 0 and the code in part
                                        // 1, e.g. "Alpha [ALP]" gives "Alpha" and "ALP".
                                        var td2 = rowTrs[1].InnerText.Trim().Replace("&nbsp;", "");
                                        var split = td2.Split(new char[] { '[', ']' });
                                        if (split.Length > 0)
                                            liveRoute.stationname = split[0].Trim();
                                        else
                                            liveRoute.stationname = "";
                                        if (split.Length > 1)
                                            liveRoute.stationcode = split[1].Trim();
                                        else
                                            liveRoute.stationcode = "";
                                        // The day number comes from the third cell with trailing
                                        // asterisks and &nbsp; removed, and stays 0 if the text is
                                        // not an integer.
                                        int result = 0;
                                        if (rowTrs.Count > 2)
                                            int.TryParse(rowTrs[2].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", ""), out result);
                                        liveRoute.day = result;
                                        // Cells 3 to 8 are stored in order into scharrdate,
                                        // schdepdate, actarrdate, scharr, actdepdate and actarr,
                                        // with trailing asterisks and &nbsp; removed, and "-" is
                                        // used for any cell that is missing.
                                        if (rowTrs.Count > 3)
                                            liveRoute.scharrdate = rowTrs[3].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.scharrdate = "-";
                                        if (rowTrs.Count > 4)
                                            liveRoute.schdepdate = rowTrs[4].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.schdepdate = "-";
                                        if (rowTrs.Count > 5)
                                            liveRoute.actarrdate = rowTrs[5].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.actarrdate = "-";
                                        if (rowTrs.Count > 6)
                                            liveRoute.scharr = rowTrs[6].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.scharr = "-";
                                        if (rowTrs.Count > 7)
                                            liveRoute.actdepdate = rowTrs[7].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.actdepdate = "-";
                                        if (rowTrs.Count > 8)
                                            liveRoute.actarr = rowTrs[8].InnerText.TrimEnd('*').Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.actarr = "-";
                                        // The tenth cell's inner HTML is searched, not its text,
                                        // because the current position is shown only by the green
                                        // down-arrow image.
                                        var runStatus = "";
                                        if (rowTrs.Count > 9)
                                            runStatus = rowTrs[9].InnerHtml.Trim().Replace("&nbsp;", "");
                                        else
                                            runStatus = "-";
                                        // currentRun is never reset in the loop, so once the
                                        // marker row is seen every later row also goes through the
                                        // currentRun branch below.
                                        if (runStatus.Contains("imgs/green-down-arrow.png"))
                                        {
                                            currentRun = true;
                                            liveRoute.current = currentRun;
                                            var subMsg = "Last updated station: ";
                                            // When the marker is on the first kept row the message
                                            // says "Start from station", otherwise "Last updated
                                            // station".
                                            if (liveRoutes.Count == 0)
                                                subMsg = "Start from station: ";
                                            // A colon in the value stored from cell 7 is taken as
                                            // a time being present; otherwise the value from cell
                                            // 5 is used for the message.
                                            if (liveRoute.actdepdate.Contains(":"))
                                                responseMsg = subMsg + td2 + " at " + liveRoute.actdepdate;
                                            else
                                                responseMsg = subMsg + td2 + " at " + liveRoute.actarrdate;
                                        }
                                        var result2 = 0;
                                        // Distance is parsed from the text of the same tenth cell
                                        // that may hold the marker image, and stays 0 when that
                                        // text is empty or not a number.
                                        var data = rowTrs.Count > 9 ? rowTrs[9].InnerText.Trim() : "";
                                        if (!string.IsNullOrEmpty(data))
                                            int.TryParse(data, out result2);
                                        liveRoute.distance = result2;
                                        if (rowTrs.Count > 10)
                                            liveRoute.platform = rowTrs[10].InnerText.Trim().Replace("&nbsp;", "");
                                        else
                                            liveRoute.platform = "-";
                                        liveRoute.latitude = 0;
                                        liveRoute.longitude = 0;
                                        // Rows before the marker get arrived and departed both
                                        // true, while the marker row and all rows after it get
                                        // both false. In the else branch current is always false,
                                        // so its first case is not reached.
                                        if (currentRun)
                                        {
                                            liveRoute.arrived = false;
                                            liveRoute.departed = false;
                                        }
                                        else
                                        {
                                            if (liveRoute.current)
                                            {
                                                liveRoute.arrived = true;
                                                liveRoute.departed = false;
                                            }
                                            else
                                            {
                                                liveRoute.arrived = true;
                                                liveRoute.departed = true;
                                            }
                                        }

                                        liveRoutes.Add(liveRoute);
                                    }
                                }

                                // With no marker row, a parsed journey date picks the message: a
                                // date not earlier than UTC plus 330 minutes (5 h 30 min) names
                                // the first station and its scheduled departure; otherwise the
                                // last station and its arrival value are used.
                                if (!currentRun && liveRoutes.Count > 0 && successDate > DateTime.MinValue)
                                {
                                    if (successDate >= DateTime.UtcNow.AddMinutes(330))
                                        responseMsg = "Start station: " + liveRoutes.FirstOrDefault().stationname + " [" + liveRoutes.FirstOrDefault().stationcode + "] at " + liveRoutes.FirstOrDefault().schdepdate;
                                    else
                                        responseMsg = "Last station: " + liveRoutes.LastOrDefault().stationname + " [" + liveRoutes.LastOrDefault().stationcode + "] at " + liveRoutes.LastOrDefault().actarrdate;
                                }
                                currentStatus.message = responseMsg;
                                currentStatus.route = liveRoutes;
                                if (!string.IsNullOrEmpty(currentStatus.message) || currentStatus.route.Count > 0)
                                {
                                    var SyncDate = DateTime.UtcNow.AddMinutes(330);
                                    // Trailing dots are trimmed and '#' appended before
                                    // serializing, so "... at 10:05." becomes "... at 10:05#" in
                                    // the reply written to response.Content.
                                    currentStatus.message = currentStatus.message.Trim('.') + "#";
                                    var content = JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = currentStatus, SyncDate = SyncDate.ToString("dd-MM-yyyy HH:mm:ss") });
                                    response.Content = new StringContent(content);
                                    if (currentStatus.route.Count > 0)
                                    {
                                        currentStatus.message = currentStatus.message.Trim('#') + "*";
                                        content = JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = currentStatus, SyncDate = SyncDate.ToString("dd-MM-yyyy HH:mm:ss") });
                                    }
                                    else if (!string.IsNullOrEmpty(currentStatus.message))
                                    {
                                        currentStatus.message = currentStatus.message.Trim('#') + "*";
                                        content = JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = currentStatus, SyncDate = SyncDate.ToString("dd-MM-yyyy HH:mm:ss") });
                                    }
                                }
                                else
                                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = false,
                                        Message = "",
                                        Data = null,
                                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                    }));
                            }
                            #endregion
                        }
                    }
                }
                else
                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                    {
                        Status = false,
                        Message = "",
                        Data = null,
                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                    }));
            }
            catch (Exception ex)
            {
                // Any exception, including index errors from unexpected page layouts, lands here;
                // response.Content is then not set by this handler.
                ret = 3;
            }
            // Task.FromResult completes immediately, so awaiting it just returns ret; the work
            // above runs synchronously on the caller's thread.
            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Returns 0 with a Success reply when coaches are found, 1 when the train page fails or
        /// yields no coaches, 2 when no train number was resolved, and 3 on an exception.
        /// </summary>
        public async Task<int> ProcessCoachLocator()
        {
            int ret = 0;
            try
            {
                var newTrainNo = "";
                var trainName = "";
                if (!string.IsNullOrEmpty(owinForm["TrainNo"]))
                {
                    // When the caller supplies an html form value, it is URL-decoded and used in
                    // place of fetching the train-list page, so no request is made for that step.
                    var htmlall = owinForm["html"] != null ? WebUtility.UrlDecode(owinForm["html"].ToString()) : RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetTrainList/{0}/0/0/0", owinForm["TrainNo"]), "", "", "", "GET", "", true, false, 90);
                    if (htmlall != "Error")
                    {
                        htmlall = htmlall.Replace("\n", "").Replace("\t", "");
                        HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
                        htmlDocument.LoadHtml(htmlall);
                        if (htmlDocument != null)
                        {
                            // The first row with class rowM1 gives the resolved train number from
                            // cell 0 and the name from cell 2, with "- CANCELLED" removed.
                            var divResult = htmlDocument.DocumentNode.SelectSingleNode("//tr[@class='rowM1']");
                            if (divResult != null && divResult.ChildNodes.Count > 1)
                            {
                                newTrainNo = divResult.ChildNodes[0].InnerText.Trim();
                                trainName = divResult.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                            }
                        }
                    }
                }

                // Train numbers listed in RouteTrains override whatever was scraped with a fixed
                // number and name, so this check wins even if the list lookup failed.
                if (RouteTrains.Contains(owinForm["TrainNo"]))
                {
                    newTrainNo = "22053";
                    trainName = "Yesvantpur Weekly AC SF Express";
                }

                // An empty newTrainNo means neither the list page nor RouteTrains gave a train,
                // which returns 2.
                if (!string.IsNullOrEmpty(newTrainNo))
                {
                    var routeObj = new RouteObject();
                    var al = new List<string>();
                    // The train page is fetched by the resolved number, while the reply below
                    // still reports the TrainNo the caller sent.
                    var htmlall = RailPost.PostData(string.Format("http://indiarailinfo.com/train/{0}", newTrainNo), "", "", "", "GET", "", true, false, 90);
                    htmlall = htmlall.Replace("\n", "").Replace("\t", "");
                    HtmlAgilityPack.HtmlDocument htmlDocument = new HtmlAgilityPack.HtmlDocument();
                    htmlDocument.LoadHtml(htmlall);
                    // The "Error" check comes after parsing, but the text replacements leave
                    // "Error" unchanged, so a failed fetch still matches here and returns 1.
                    if (htmlall != "Error" && htmlDocument != null)
                    {
                        var reslt = htmlDocument.DocumentNode.SelectSingleNode("//div[@id='Div']");
                        List<CoachPosition> allAryDetail = new List<CoachPosition>();
                        Coach allOb = new Coach();

                        if (reslt != null)
                        {
                            HtmlAgilityPack.HtmlNode reslt3 = null;
                            // The coach list is looked for under the third child div first and
                            // then under the second, so either of the two layouts is accepted.
                            reslt3 = reslt.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]");
                            if (reslt3 == null)
                                reslt3 = reslt.SelectSingleNode("div[2]/table/tr[7]/td[1]/div[2]");

                            if (reslt3 != null)
                            {
                                // TrainNo, TrainName, From and To are set only when the coach
                                // container is found; otherwise allOb stays empty and the empty
                                // coach list returns 1.
                                allOb.TrainNo = owinForm["TrainNo"];
                                allOb.TrainName = trainName;
                                var divResult = htmlDocument.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']");
                                if (divResult != null)
                                {
                                    // From and To come from the fourth row of the listing table,
                                    // cells 1 and 2, taking the link text after the first '/',
                                    // e.g. "Alpha/ALP" gives "ALP".
                                    var rowTrs = divResult.SelectNodes("table/tr")[3];
                                    if (rowTrs != null)
                                    {
                                        var from = rowTrs.SelectNodes("td")[1];
                                        var to = rowTrs.SelectNodes("td")[2];
                                        if (from.Element("a").InnerText.Contains("/"))
                                            allOb.From = from.Element("a").InnerText.Split('/')[1];
                                        if (to.Element("a").InnerText.Contains("/"))
                                            allOb.To = to.Element("a").InnerText.Split('/')[1];
                                    }
                                }
                                var ind = 0;
                                // Child nodes with fewer than two children are skipped, so
                                // Position counts only coach entries, starting at 0.
                                foreach (var tr_data in reslt3.ChildNodes)
                                {
                                    if (tr_data.ChildNodes.Count >= 2)
                                    {
                                        var CCode = tr_data.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                        CoachPosition allOb2 = new CoachPosition();
                                        // The coach code is the second child's text with &nbsp;
                                        // removed, and Enums.GetCoachClass maps that same text to
                                        // a class.
                                        allOb2.Position = (ind).ToString();
                                        allOb2.CoachCode = tr_data.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                        allOb2.Class = Enums.GetCoachClass(tr_data.ChildNodes[1].InnerText.Replace("&nbsp;", ""), "");
                                        allAryDetail.Add(allOb2);
                                        ind += 1;
                                        al.Add(CCode);
                                    }
                                }
                            }
                        }

                        allOb.CoachPosition = allAryDetail;
                        // A reply is written only when at least one coach was parsed; a page that
                        // loads but holds no coaches returns 1 with response.Content untouched.
                        if (allAryDetail.Count > 0)
                            response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = "Success",
                                Data = allOb,
                                SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                            }));
                        else
                            ret = 1;
                    }
                    else
                        ret = 1;
                }
                else
                    ret = 2;
            }
            catch (Exception ex)
            {
                ret = 3;
            }
            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Returns 0 with a Success reply, 1 when the chosen row has no TrainSRC, and 3 on any
        /// exception, including when no row qualifies.
        /// </summary>
        public async Task<int> ProcessRouteByNumber()
        {
            var Status = 0;

            try
            {
                // ContainsKey guards the lookup, so an absent trnno becomes null; trncode is read
                // the same way but is not used below.
                var trnNo = owinForm.ContainsKey("trnno") ? owinForm["trnno"] : null;
                var trnCode = owinForm.ContainsKey("trncode") ? owinForm["trncode"] : null;
                var stationCodes = string.Empty;
                var liveTrains = Database.GetTrainSearch(trnNo);
                RouteObject fr = new RouteObject();
                // Only rows with non-empty Trainclassesnum are used, and just the first one. If
                // none qualify, fr is null, and reading fr.TrainSrc throws into the catch, giving
                // 3.
                fr = liveTrains.Where(trn => { return trn.Trainclassesnum != null && trn.Trainclassesnum != ""; }).Select(trn => new RouteObject
                {
                    TrainName = trn.TrainName,
                    TrainNumber = trn.TrainNo,
                    TrainCode = trn.TrainCode,
                    DepartureTime = trn.DepartureTime,
                    ArrivalTime = trn.ArrivalTime,
                    RunsOn = trn.RunsOn,
                    SourceStationCode = trn.SourceStationCode,
                    SourceStation = trn.Starts,
                    DestinationStationCode = trn.DestinationStationCode,
                    DestinationStation = trn.Ends,
                    TrainType = trn.TrainType,
                    TrainGroup = trn.TrainType,
                    TotalTime = trn.TotalTime,
                    SpecialInfo = trn.SpecialInfo,
                    Runsday = trn.Runsday,
                    Distance = trn.Distance.Replace("km", "").Trim(),
                    Pantry = trn.Pantry,
                    BoardCatering = Convert.ToString(trn.BoardCatering),
                    ECatering = Convert.ToString(trn.ECatering),
                    Speed = trn.Speed.Replace("km/hr", "").Trim(),
                    TrainSrc = trn.TrainSRC.Trim(','),
                    RinfoSourceStationCode = trn.RinfoSourceStationCode,
                    DArriveDeparts = trn.DArriveDeparts
                }).FirstOrDefault();
                // TrainSrc, RinfoSourceStationCode and DArriveDeparts are parallel comma lists, so
                // the station at position i uses element i of each, or "" when a list is shorter.
                if (fr.TrainSrc != null)
                {
                    var listNew = new List<RouteListObjects>();
                    var Train_NO_DEP = fr.TrainSrc.Split(',');
                    var innerStations = fr.RinfoSourceStationCode.Split(',');
                    var arr_Dep = fr.DArriveDeparts.Split(',');
                    var index = 0;
                    // Each station entry comes from a '^'-separated string. For
                    // "1^42^10:05|10:10^5^1 2^3" this gives Days 1, Distance 42, arrival 10:05,
                    // departure 10:10, halt 5, platforms "1,2" and average delay 3.
                    foreach (var stn in Train_NO_DEP)
                    {
                        var dpDetails = arr_Dep.Length > index ? arr_Dep[index] : "";
                        var innerStationName = innerStations.Length > index ? innerStations[index] : "";
                        // routes[2] must exist and contain '|', or the indexing below throws and
                        // the handler returns 3.
                        var routes = dpDetails.Split('^');
                        var lists = new RouteListObjects();
                        lists.SerialNumber = (index + 1).ToString();
                        // Four station codes are replaced before being stored, and the replaced
                        // code is the one used for the database lookup and the join.
                        if (stn == "ANVT")
                            lists.StationCode = "ANVR";
                        else if (stn == "MBCT")
                            lists.StationCode = "MB";
                        else if (stn == "MCT")
                            lists.StationCode = "BCT";
                        else if (stn == "BA")
                            lists.StationCode = "BDTS";
                        else
                            lists.StationCode = stn;

                        lists.StationName = innerStationName;
                        // stationCodes builds a quoted list such as "'AAA','BBB'," and the
                        // trailing comma is trimmed before the lookup.
                        stationCodes += "'" + lists.StationCode + "',";
                        lists.ArrivalTime = routes[2].Split('|')[0];
                        lists.DepartureTime = routes[2].Split('|')[1];
                        // Missing halt, platform and delay parts default to "0.0", "--" and "--";
                        // spaces in the platform part become commas.
                        lists.HaltTime = routes.Length > 3 ? routes[3] : "0.0";
                        lists.Distance = routes[1];
                        // The default "--" has no spaces, so it passes through the replacement
                        // unchanged.
                        lists.PlatForm = (routes.Length > 4 ? routes[4] : "--").Replace(' ', ',');
                        lists.AvgDelay = routes.Length > 5 ? routes[5] : "--";
                        lists.Days = dpDetails.Split('^')[0];
                        listNew.Add(lists);
                        index += 1;
                    }
                    fr.TrainSrc = "";
                    fr.DArriveDeparts = "";
                    fr.RouteListObjectsList = listNew;
                    fr.RinfoSourceStationCode = "";
                    // The intermediate route fields are blanked before the lookup so the
                    // serialized reply carries only the parsed RouteListObjectsList, not the raw
                    // comma lists.
                    var stationDet = Database.GetStationByCodes(stationCodes.TrimEnd(','));
                    // The inner join matches route entries to station rows by code and sets
                    // Lattitude and Longitude in the selector. ToList forces it to run, and
                    // entries with no matching station are left out of the joined list.
                    var ret = fr.RouteListObjectsList.Join<RouteListObjects, RailwayStations, string, RouteListObjects>(
                                         stationDet,
                                         new Func<RouteListObjects, string>(d => d.StationCode),
                                         new Func<RailwayStations, string>(s => s.StationCode),
                                         new Func<RouteListObjects, RailwayStations, RouteListObjects>((d, s) =>
                                         {
                                             d.Lattitude = s.Latitude;
                                             d.Longitude = s.Longitude;
                                             return d;
                                         })).ToList();
                    // fr, with its route list, is serialized as Data; the joined list is not
                    // placed in the reply.
                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                    {
                        Status = true,
                        Message = "Success",
                        Data = fr,
                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                    }));
                }
                else
                    Status = 1;
            }
            catch (Exception ex1)
            {
                // Null rows, missing '^' parts or a failing database call all end here with Status
                // 3, and no reply content is written.
                Status = 3;
            }


            // Status is returned through an already-completed task, so callers get the code as
            // soon as the synchronous work above finishes.
            return await Task.FromResult(Status);

        }
    }
}
