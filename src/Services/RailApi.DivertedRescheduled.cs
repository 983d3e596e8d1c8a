/*
 * Reads train tables from enquiry pages, either fetched with RailPost.PostData or taken
 * URL-decoded from the "html" form field, and turns them into model objects wrapped in a
 * GenericSuccess that is serialized to JSON in response.Content. Every method follows the same
 * path: it gets a string, rejects the "Error" sentinel or an error page, normalises whitespace so
 * that HtmlAgilityPack child indexes line up with table cells, reads cells by fixed position, and
 * then serializes. The methods share owinForm for input and response for output. Each returns an
 * int code: 0 when it reaches the end normally, 1 when the document or table is absent, 2 when
 * fetching fails, 3 on any exception and 4 when the station page yields nothing. The diverted and
 * rescheduled readers build a five-day picker around today and keep only the rows whose start date
 * equals the requested "date".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using RailApp.Helpers;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Parses a live station board into StationStatus rows, one per train, each with scheduled,
        /// expected and delay columns. It returns 0 once response.Content holds JSON for the trains
        /// found or for a page message. It returns 4, with a Status=false JSON body, when the page
        /// shows neither; 1 or 2 when the document or page is unusable; and 3 on any exception. An
        /// exception discards the whole result, including rows parsed before the failure.
        /// </summary>
        public async Task<int> ProcessStationStatus_Old()
        {
            // Status stays 0 unless a failure branch below sets it, so 0 means success only if no
            // later step overwrites it.
            int intStatus = 0;
            try
            {
                string strPostData = "";
                // The station value from owinForm is placed after the "STATION- " prefix verbatim:
                // string.Format does no URL encoding, so characters such as '&' or '=' in the
                // value would split the form body.
                strPostData = string.Format("jFromStationInput=STATION- {0}&jToStationInput=&nHr=4&jStnName=&jStation=", owinForm["jFromStationInput"]);

                // A non-empty "html" form field takes priority over the network request, so
                // callers can supply a page they fetched themselves; that text is URL-decoded
                // before parsing.
                string strResponse = string.IsNullOrEmpty(owinForm["html"]) ? RailPost.PostData("http://enquiry.indianrail.gov.in/mntes/q?opt=LiveStation&subOpt=show", "http://enquiry.indianrail.gov.in/mntes/q?opt=LiveStation&subOpt=show", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in", "POST", strPostData, true, false, 90) : WebUtility.UrlDecode(owinForm["html"].ToString());

                // The literal "Error" is compared as a whole string, while the error page is
                // detected by its exact head markup; any other error page layout goes on to
                // parsing.
                if (strResponse != "Error" && !strResponse.Contains("<head><title>Error</title></head>"))
                {
                    // Stripping newlines, tabs and carriage returns keeps whitespace-only text
                    // nodes out of the tree, so ChildNodes[n] below points at the nth cell rather
                    // than at indentation text between cells.
                    strResponse = strResponse.Replace("\n", "").Replace("\t", "").Replace("\r", "");

                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(strResponse);

                    if (doc != null)
                    {
                        List<StationStatus> lstStationStatus = new List<StationStatus>();
                        // The divMessageText cell gives a fallback message; if the train table
                        // exists, its first row replaces this text.
                        HtmlNode MessageNode = doc.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");
                        string strMessage = "";
                        if (MessageNode != null && !string.IsNullOrEmpty(MessageNode.InnerText))
                        {
                            strMessage = MessageNode.InnerText;
                        }
                        // SelectSingleNode returns the first table anywhere in the document whose
                        // full text contains the column label, so an outer layout table that wraps
                        // the real one can match first.
                        HtmlNode myNode = doc.DocumentNode.SelectSingleNode("//table[contains(.,'Train [SRC-DSTN]')]");
                        if (myNode != null && myNode.Descendants("tr").Count() > 0)
                        {
                            int intRowCount = 0;
                            foreach (HtmlNode child in myNode.Descendants("tr"))
                            {
                                intRowCount++;

                                // Row 1 is the table caption, and its first child's text becomes
                                // the message that is returned as Result.
                                if (intRowCount == 1)
                                {
                                    if (child.ChildNodes.Count > 0)
                                    {
                                        strMessage = child.ChildNodes[0].InnerText;
                                    }
                                }

                                // Rows 1 and 2 (caption and column headers) are skipped, and data
                                // rows need at least four children because indexes 0 to 3 are
                                // always read.
                                if (intRowCount > 2)
                                {
                                    if (child.ChildNodes.Count > 3)
                                    {
                                        StationStatus clsStationStatus = new StationStatus();

                                        // With six or more children the train cell sits at index 1
                                        // and the time cells at 2 to 4; shorter rows shift every
                                        // index down by one.
                                        if (child.ChildNodes.Count >= 6)
                                        {
                                            // The train cell holds three parts separated by the
                                            // literal "&nbsp;" entity, which InnerText leaves
                                            // undecoded; for example
                                            // "12345&nbsp;AAA-BBB&nbsp;NAME" gives number "12345",
                                            // SrcDstn "AAA-BBB" and name "NAME". Fewer than two
                                            // separators make index [1] or [2] throw, ending the
                                            // call with status 3.
                                            clsStationStatus.TrainNumber = child.ChildNodes[1].InnerText.Replace("&nbsp;", "#").Split('#')[0];
                                            clsStationStatus.SrcDstn = child.ChildNodes[1].InnerText.Replace("&nbsp;", "#").Split('#')[1];
                                            clsStationStatus.TrainName = child.ChildNodes[1].InnerText.Replace("&nbsp;", "#").Split('#')[2];

                                            // Each time cell is read in four cases: exactly
                                            // "SRCDSTN" fills both halves with markers; "SRC" with
                                            // no &nbsp; means the train starts here, so "SRC10:15"
                                            // gives arrival "SRC" and departure "10:15"; "DSTN"
                                            // with no &nbsp; means it ends here, so "10:05DSTN"
                                            // gives arrival "10:05"; otherwise the cell holds two
                                            // values.
                                            if (child.ChildNodes[2].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.SchArr = "SRC";
                                                clsStationStatus.SchDep = "DSTN";
                                            }
                                            else if (child.ChildNodes[2].InnerText.Contains("SRC") && !child.ChildNodes[2].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.SchArr = "SRC";
                                                clsStationStatus.SchDep = child.ChildNodes[2].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[2].InnerText.Contains("DSTN") && !child.ChildNodes[2].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.SchArr = child.ChildNodes[2].InnerText.Replace("DSTN", "");
                                                clsStationStatus.SchDep = "DSTN";
                                            }
                                            else
                                            {
                                                // In the two-value case "&nbsp;" becomes a space and
                                                // the text is split on it, so "10:05&nbsp;10:20"
                                                // gives "10:05" and "10:20"; a cell with neither
                                                // separator nor marker has no [1] element and
                                                // throws.
                                                clsStationStatus.SchArr = child.ChildNodes[2].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.SchDep = child.ChildNodes[2].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }

                                            // The expected-time cell at index 3 follows the same
                                            // four cases, filling ExpArr and ExpDep.
                                            if (child.ChildNodes[3].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.ExpArr = "SRC";
                                                clsStationStatus.ExpDep = "DSTN";
                                            }
                                            else if (child.ChildNodes[3].InnerText.Contains("SRC") && !child.ChildNodes[3].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ExpArr = "SRC";
                                                clsStationStatus.ExpDep = child.ChildNodes[3].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[3].InnerText.Contains("DSTN") && !child.ChildNodes[3].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ExpArr = child.ChildNodes[3].InnerText.Replace("DSTN", "");
                                                clsStationStatus.ExpDep = "DSTN";
                                            }
                                            else
                                            {
                                                clsStationStatus.ExpArr = child.ChildNodes[3].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.ExpDep = child.ChildNodes[3].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }


                                            // The delay cell uses the same rules, so a train that
                                            // starts or ends here carries the "SRC" or "DSTN"
                                            // marker in place of a delay value.
                                            if (child.ChildNodes[4].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.ArrDelay = "SRC";
                                                clsStationStatus.DepDelay = "DSTN";
                                            }
                                            else if (child.ChildNodes[4].InnerText.Contains("SRC") && !child.ChildNodes[4].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ArrDelay = "SRC";
                                                clsStationStatus.DepDelay = child.ChildNodes[4].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[4].InnerText.Contains("DSTN") && !child.ChildNodes[4].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ArrDelay = child.ChildNodes[4].InnerText.Replace("DSTN", "");
                                                clsStationStatus.DepDelay = "DSTN";
                                            }
                                            else
                                            {
                                                clsStationStatus.ArrDelay = child.ChildNodes[4].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.DepDelay = child.ChildNodes[4].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }
                                        }
                                        else
                                        {
                                            // Same parsing for rows with four or five children:
                                            // train cell at 0, scheduled at 1, expected at 2,
                                            // delay at 3.
                                            clsStationStatus.TrainNumber = child.ChildNodes[0].InnerText.Replace("&nbsp;", "#").Split('#')[0];
                                            clsStationStatus.SrcDstn = child.ChildNodes[0].InnerText.Replace("&nbsp;", "#").Split('#')[1];
                                            clsStationStatus.TrainName = child.ChildNodes[0].InnerText.Replace("&nbsp;", "#").Split('#')[2];

                                            if (child.ChildNodes[1].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.SchArr = "SRC";
                                                clsStationStatus.SchDep = "DSTN";
                                            }
                                            else if (child.ChildNodes[1].InnerText.Contains("SRC") && !child.ChildNodes[1].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.SchArr = "SRC";
                                                clsStationStatus.SchDep = child.ChildNodes[1].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[1].InnerText.Contains("DSTN") && !child.ChildNodes[1].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.SchArr = child.ChildNodes[1].InnerText.Replace("DSTN", "");
                                                clsStationStatus.SchDep = "DSTN";
                                            }
                                            else
                                            {
                                                clsStationStatus.SchArr = child.ChildNodes[1].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.SchDep = child.ChildNodes[1].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }

                                            if (child.ChildNodes[2].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.ExpArr = "SRC";
                                                clsStationStatus.ExpDep = "DSTN";
                                            }
                                            else if (child.ChildNodes[2].InnerText.Contains("SRC") && !child.ChildNodes[2].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ExpArr = "SRC";
                                                clsStationStatus.ExpDep = child.ChildNodes[2].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[2].InnerText.Contains("DSTN") && !child.ChildNodes[2].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ExpArr = child.ChildNodes[2].InnerText.Replace("DSTN", "");
                                                clsStationStatus.ExpDep = "DSTN";
                                            }
                                            else
                                            {
                                                clsStationStatus.ExpArr = child.ChildNodes[2].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.ExpDep = child.ChildNodes[2].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }


                                            if (child.ChildNodes[3].InnerText == "SRCDSTN")
                                            {
                                                clsStationStatus.ArrDelay = "SRC";
                                                clsStationStatus.DepDelay = "DSTN";
                                            }
                                            else if (child.ChildNodes[3].InnerText.Contains("SRC") && !child.ChildNodes[3].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ArrDelay = "SRC";
                                                clsStationStatus.DepDelay = child.ChildNodes[3].InnerText.Replace("SRC", "");
                                            }
                                            else if (child.ChildNodes[3].InnerText.Contains("DSTN") && !child.ChildNodes[3].InnerText.Contains("&nbsp;"))
                                            {
                                                clsStationStatus.ArrDelay = child.ChildNodes[3].InnerText.Replace("DSTN", "");
                                                clsStationStatus.DepDelay = "DSTN";
                                            }
                                            else
                                            {
                                                clsStationStatus.ArrDelay = child.ChildNodes[3].InnerText.Replace("&nbsp;", " ").Split(' ')[0];
                                                clsStationStatus.DepDelay = child.ChildNodes[3].InnerText.Replace("&nbsp;", " ").Split(' ')[1];
                                            }
                                        }

                                        // A row is added only after all its cells parse; any
                                        // failing Split throws before this point.
                                        lstStationStatus.Add(clsStationStatus);

                                    }
                                }

                            }
                        }

                        // A page message alone is enough for a success reply even with no trains;
                        // Data is then null rather than an empty list.
                        if (lstStationStatus.Count > 0 || !string.IsNullOrEmpty(strMessage))
                        {
                            // SyncDate is UTC shifted forward by 330 minutes (5 h 30 m), formatted
                            // day-first with a 24-hour clock.
                            DateTime indTime = DateTime.UtcNow.AddMinutes(330);
                            var Model = new GenericSuccess
                            {
                                Status = true,
                                Message = "Success",
                                Result = strMessage,
                                Data = lstStationStatus.Count > 0 ? lstStationStatus: null,
                                SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                            };
                            // The first serialization is what goes into response.Content, so the
                            // Result sent is the message as read from the page.
                            string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                            response.Content = new StringContent(strJson);

                            // The rebuilt model appends "*" after trimming dots, so "No trains."
                            // becomes "No trains*"; this only changes the local strJson.
                            if (!string.IsNullOrEmpty(strMessage) && strMessage != "Success")
                            {
                                strMessage = strMessage.Trim('.') + "*";
                                Model = new GenericSuccess
                                {
                                    Status = true,
                                    Message = "Success",
                                    Result = strMessage,
                                    Data = lstStationStatus.Count > 0 ? lstStationStatus: null,
                                    SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                };
                                strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                            }
                        }
                        else
                        {
                            // Code 4 means the page parsed but had neither rows nor a message; the
                            // body still carries a JSON reply with Status=false.
                            intStatus = 4;
                            response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericSuccess { Status = false, Message = "This service is currently unavailable. We are working on the fix and it will be restored in a few days. Sorry for any inconvenience caused.", SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                        }
                    }
                    else
                    {
                        // HtmlDocument was created just above, so this branch is not reached by
                        // the shown code path.
                        intStatus = 1;
                    }
                }
                else
                {
                    // Code 2: the fetch returned the "Error" sentinel or the error page.
                    intStatus = 2;
                }
            }
            catch (Exception ex)
            {
                // Code 3 covers every exception, including network failures, index errors from
                // short rows or cells, and null form values; response.Content is left as it was.
                intStatus = 3;
            }
            // No call in the body is awaited, so the work runs synchronously on the caller's
            // thread and this returns an already-completed task.
            return await Task.FromResult(intStatus);
        }

        /// <summary>
        /// Fetches the diverted-trains page and returns a Cancelled model. It holds the five-day
        /// picker and the rows of the partial table whose start date equals owinForm["date"], plus
        /// a count message. It returns 1 when that table is absent, in which case response.Content
        /// is not set.
        /// </summary>
        public async Task<int> ProcessDiverted()
        {
            int intStatus = 0;
            try
            {
                // This is a GET with an empty body; no form value reaches the request, so date
                // filtering is done locally after parsing.
                string strResponse = RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/DivertedTrains?scrnSize=&langFile=props.hi-in", "", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in", "GET", "", true, false, 90);

                if (strResponse != "Error" && !strResponse.Contains("<head><title>Error</title></head>"))
                {
                    // The regex removes whitespace on both sides of every tag, so "<td> 12345
                    // </td>" becomes "<td>12345</td>"; this keeps ChildNodes indexes aligned with
                    // cells and trims cell text. Whitespace inside text between words is kept.
                    strResponse = System.Text.RegularExpressions.Regex.Replace(strResponse, @"\s*(<[^>]+>)\s*", "$1", System.Text.RegularExpressions.RegexOptions.Singleline);
                    // Renaming option elements takes them out of HtmlAgilityPack's special
                    // handling of option, so their text stays inside the node. The replace is a
                    // plain substring change, so any "option" in attributes or text is renamed
                    // too.
                    strResponse = strResponse.Replace("option", "my_option");
                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(strResponse);

                    if (doc != null)
                    {
                        // Cancelled is reused as the container for diverted trains; CancledFrom
                        // and CancledTo receive the diversion columns.
                        Cancelled clsCancelled = new Cancelled();

                        List<DropDownValue> lstDropDownValue = new List<DropDownValue>();
                        DropDownValue DateDay;

                        // The picker always has five entries, from two days before to two days
                        // after DateTime.Now. It uses device-local time, not the shifted SyncDate
                        // time, and month abbreviations follow the current culture.
                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(-2).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(-2).ToString("dd-MMM-yyyy");
                        // An entry is selected only when its "dd-MMM-yyyy" text equals the form
                        // date exactly, case-sensitive; a date outside the window or in another
                        // format leaves all five unselected.
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(-1).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(1).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(1).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(2).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(2).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        clsCancelled.DropDownData = lstDropDownValue;

                        #region - - - - TRAIN DATA - - - -

                        // Message starts empty and is always replaced by the count below once the
                        // table is found.
                        clsCancelled.Message = "";
                        List<CancelledTrainObject> lstCancelTrain = new List<CancelledTrainObject>();
                        // The table id mentions cancelled trains, but this method reads it from
                        // the diverted-trains page.
                        HtmlNode PartialTable = doc.DocumentNode.SelectSingleNode("//table[@id='partialCncldTrnsTblId']");
                        if (PartialTable != null && PartialTable.Descendants("tr").Count() > 0)
                        {
                            foreach (HtmlNode child in PartialTable.Descendants("tr"))
                            {
                                // Only rows with at least nine children are read, which skips
                                // header and spacer rows; index 0 is never read.
                                if (child.ChildNodes.Count > 8)
                                {
                                    CancelledTrainObject clsCancelledTrainObject = new CancelledTrainObject();

                                    clsCancelledTrainObject.TrainNumber = child.ChildNodes[1].InnerText.Trim();
                                    clsCancelledTrainObject.TrainName = child.ChildNodes[2].InnerText.Trim();
                                    // The date cell may wrap its text in a child element; the
                                    // first child's text is used when present, otherwise the
                                    // cell's own text.
                                    if (child.ChildNodes[3].ChildNodes.Count > 0)
                                    {
                                        // The cell's day and month are joined with "-" and the
                                        // requested date's year is appended, so "5 Mar" becomes
                                        // "5-Mar-" plus the year of owinForm["date"]. The year
                                        // comes from the request, whatever the row says.
                                        clsCancelledTrainObject.Time = child.ChildNodes[3].ChildNodes[0].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    else
                                    {
                                        clsCancelledTrainObject.Time = child.ChildNodes[3].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    clsCancelledTrainObject.TrainType = child.ChildNodes[4].InnerText;
                                    clsCancelledTrainObject.Source = child.ChildNodes[5].InnerText.Trim();
                                    clsCancelledTrainObject.Destination = child.ChildNodes[6].InnerText.Trim();
                                    clsCancelledTrainObject.CancledFrom = child.ChildNodes[7].InnerText.Trim();
                                    clsCancelledTrainObject.CancledTo = child.ChildNodes[8].InnerText.Trim();

                                    // The form date loses leading zeros so that "05-Mar-…" becomes
                                    // "5-Mar-…" and can match a cell whose day has no zero. A null
                                    // "date" throws here and ends the call with code 3, but only
                                    // if some row qualifies.
                                    if(clsCancelledTrainObject.Time == owinForm["date"].TrimStart('0'))
                                    {
                                        lstCancelTrain.Add(clsCancelledTrainObject);
                                    }
                                }
                            }
                            // Rows outside the chosen date are dropped; a table with no matches
                            // still succeeds with an empty list and a count of 0.
                            clsCancelled.TrainList = lstCancelTrain;
                            clsCancelled.Message = clsCancelled.TrainList.Count.ToString() + " trains diverted";

                            #region - - - - - SUCCESS - - - - -

                            if (clsCancelled != null)
                            {
                                // Same 330-minute shift as the other replies.
                                DateTime indTime = DateTime.UtcNow.AddMinutes(330);

                                if (!string.IsNullOrEmpty(clsCancelled.Message))
                                {
                                    // The message has no dots to trim, so "3 trains diverted"
                                    // becomes "3 trains diverted#".
                                    clsCancelled.Message = clsCancelled.Message.Trim('.') + "#";
                                }

                                // Data references clsCancelled itself, so changes to it after
                                // serialization do not alter JSON that is already built.
                                var Model = new GenericSuccess
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = clsCancelled,
                                    SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                };

                                // This serialization, carrying the "#" form of the message, is the
                                // one stored in response.Content.
                                string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                                response.Content = new StringContent(strJson);
                                // Turns "3 trains diverted#" into "3 trains diverted*" on the same
                                // object, and the result is serialized into the local strJson
                                // only.
                                if (!string.IsNullOrEmpty(clsCancelled.Message))
                                {
                                    clsCancelled.Message = clsCancelled.Message.Trim('#') + "*";
                                    Model = new GenericSuccess
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = clsCancelled,
                                        SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                    };
                                    strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                                }
                            }
                            else
                            {
                                intStatus = 1;
                            }

                            #endregion
                        }
                        else
                        {
                            // Code 1 here means the page came back but had no partial table or no
                            // rows, and no JSON reply is written.
                            intStatus = 1;
                        }
                        #endregion - - - - - - - -
                    }
                    else
                    {
                        // HtmlDocument was created just above, so this branch is not reached by
                        // the shown code path.
                        intStatus = 1;
                    }
                }
                else
                {
                    // Code 2: the fetch returned the "Error" sentinel or the error page.
                    intStatus = 2;
                }
            }
            catch (Exception ex)
            {
                // Code 3 covers any exception from fetching, indexing or the date comparison;
                // response.Content is left unset.
                intStatus = 3;
            }
            // No call in the body is awaited, so this returns an already-completed task.
            return await Task.FromResult(intStatus);
        }

        /// <summary>
        /// Parses a diverted-trains page supplied only through the "html" form field. It takes the
        /// picker from the page's own select element and keeps every data row of the first table
        /// mentioning "[SRC-DSTN]" without date filtering. Without that field it returns code 2.
        /// </summary>
        public async Task<int> ProcessDiverted_Old()
        {
            int intStatus = 0;
            try
            {
                string strPostData = "";
                strPostData = string.Format("excpDate={0}&excpDateType={0}&excpType=ED", owinForm["date"]);

                // With no "html" field the sentinel "Error" is used, so the check below fails and
                // the method returns 2 without any network call.
                string strResponse = string.IsNullOrEmpty(owinForm["html"]) ? "Error" : WebUtility.UrlDecode(owinForm["html"].ToString());

                if (strResponse != "Error" && !strResponse.Contains("<head><title>Error</title></head>"))
                {
                    // Same whitespace collapsing and option renaming as in ProcessDiverted, for
                    // the same index and parsing reasons.
                    strResponse = System.Text.RegularExpressions.Regex.Replace(strResponse, @"\s*(<[^>]+>)\s*", "$1", System.Text.RegularExpressions.RegexOptions.Singleline);
                    strResponse = strResponse.Replace("option", "my_option");
                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(strResponse);

                    if (doc != null)
                    {
                        Cancelled clsCancelled = new Cancelled();
                        List<CancelledTrainObject> lstCancelledTrainObject = new List<CancelledTrainObject>();
                        // The divMessageText cell sets an initial message; the table caption below
                        // overwrites it when the table exists.
                        HtmlNode MessageNode = doc.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");
                        if (MessageNode != null && !string.IsNullOrEmpty(MessageNode.InnerText))
                        {
                            clsCancelled.Message = MessageNode.InnerText;
                        }
                        // The first select whose class attribute contains "form-control" supplies
                        // the dates; if none is found, DropDownData stays at its default.
                        HtmlNode DropDownNode = doc.DocumentNode.SelectSingleNode("//select[contains(@class,'form-control')]");
                        if (DropDownNode != null && DropDownNode.Descendants("my_option").Count() > 0)
                        {
                            int intCount = 0;
                            List<DropDownValue> lstDropDownValue = new List<DropDownValue>();
                            foreach (HtmlNode child in DropDownNode.Descendants("my_option"))
                            {
                                // Only the first three options become picker entries, but the loop
                                // still walks every option.
                                if (intCount < 3)
                                {
                                    DropDownValue clsDropDownValue = new DropDownValue();
                                    clsDropDownValue.halfdate = child.InnerText;
                                    // The option's value attribute is read without a null check,
                                    // so an option with no value throws and ends the call with
                                    // code 3.
                                    clsDropDownValue.fulldate = child.Attributes["value"].Value;
                                    // Selection depends only on the attribute being present,
                                    // whatever its value.
                                    clsDropDownValue.selected = (child.Attributes["selected"] != null) ? true : false;

                                    lstDropDownValue.Add(clsDropDownValue);
                                }
                                intCount = intCount + 1;
                            }
                            clsCancelled.DropDownData = lstDropDownValue;
                        }
                        // The first table whose text contains "[SRC-DSTN]" holds the trains; the
                        // match may be an outer table that wraps it.
                        HtmlNode myNode = doc.DocumentNode.SelectSingleNode("//table[contains(.,'[SRC-DSTN]')]");
                        if (myNode != null && myNode.Descendants("tr").Count() > 0)
                        {
                            int intRowCount = 0;
                            foreach (HtmlNode child in myNode.Descendants("tr"))
                            {
                                intRowCount++;

                                // The caption cell's text up to the first '[' becomes the message,
                                // so "Diverted Trains [SRC-DSTN]" gives "Diverted Trains ".
                                if (intRowCount == 1)
                                {
                                    HtmlNode TempHtmlNode = child.SelectSingleNode("td");
                                    if (TempHtmlNode != null)
                                    {
                                        clsCancelled.Message = TempHtmlNode.InnerText.Split('[')[0];
                                    }
                                }

                                // Rows 1 to 3 are caption and headers; data starts at row 4.
                                if (intRowCount > 3)
                                {
                                    if (child.ChildNodes.Count >= 3)
                                    {
                                        CancelledTrainObject clsCancelledTrainObject = new CancelledTrainObject();

                                        // The first cell is split on the literal "&nbsp;" with
                                        // empty parts removed. For example, "12345
                                        // [NAME]&nbsp;AAA-BBB" gives "12345 [NAME]" and "AAA-BBB",
                                        // yielding number "12345", name "NAME", source "AAA" and
                                        // destination "BBB".
                                        string[] strTrainDesc = child.ChildNodes[0].InnerText.Split(new string[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);

                                        clsCancelledTrainObject.TrainNumber = strTrainDesc[0].Split('[')[0].Trim();
                                        clsCancelledTrainObject.TrainName = strTrainDesc[0].Split('[')[1].Trim(']');
                                        clsCancelledTrainObject.Source = strTrainDesc[1].Split('-')[0].Trim();
                                        clsCancelledTrainObject.Destination = strTrainDesc[1].Split('-')[1].Trim();
                                        clsCancelledTrainObject.TrainType = child.ChildNodes[1].InnerText.Trim();
                                        clsCancelledTrainObject.Time = child.ChildNodes[2].InnerText.Trim();

                                        // The diversion cell is split at each ']' and the bracket
                                        // is restored, so "X [A] Y [B]" gives CancledFrom "X [A]"
                                        // and CancledTo "Y [B]"; a cell with no ']' throws on
                                        // index [1].
                                        string[] strDivDetails = child.ChildNodes[3].InnerText.Trim().Split(']');

                                        clsCancelledTrainObject.CancledFrom = strDivDetails[0].Trim() + "]";
                                        clsCancelledTrainObject.CancledTo = strDivDetails[1].Trim() + "]";

                                        if (clsCancelledTrainObject != null)
                                        {
                                            lstCancelledTrainObject.Add(clsCancelledTrainObject);
                                        }
                                    }
                                }
                            }
                        }

                        // Assigned even when no table was found, so TrainList is an empty list
                        // rather than null.
                        clsCancelled.TrainList = lstCancelledTrainObject;

                        #region - - - - - SUCCESS - - - - -

                        if (clsCancelled != null)
                        {
                            DateTime indTime = DateTime.UtcNow.AddMinutes(330);

                            var Model = new GenericSuccess
                            {
                                Status = true,
                                Message = "Success",
                                Data = clsCancelled,
                                SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                            };
                            string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                            response.Content = new StringContent(strJson);
                            // Only the "*" form built here differs from the stored JSON, whose
                            // message is the raw caption text.
                            if (!string.IsNullOrEmpty(clsCancelled.Message))
                            {
                                clsCancelled.Message = clsCancelled.Message.Trim('.') + "*";
                                Model = new GenericSuccess
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = clsCancelled,
                                    SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                };
                                strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                            }
                        }
                        else
                        {
                            intStatus = 1;
                        }

                        #endregion
                    }
                    else
                    {
                        intStatus = 1;
                    }
                }
                else
                {
                    intStatus = 2;
                }
            }
            catch (Exception ex)
            {
                intStatus = 3;
            }
            return await Task.FromResult(intStatus);
        }

        /// <summary>
        /// Fetches the rescheduled-trains page and returns a Rescheduled model. It holds the same
        /// five-day picker and the partial-table rows whose start date equals owinForm["date"],
        /// plus a count message. The flow, return codes and message suffixes match ProcessDiverted.
        /// </summary>
        public async Task<int> ProcessRescheduled()
        {
            int intStatus = 0;
            try
            {
                string strResponse = RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/RescheduledTrains?scrnSize=&langFile=props.hi-in", "", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in", "GET", "", true, false, 90);

                if (strResponse != "Error" && !strResponse.Contains("<head><title>Error</title></head>"))
                {
                    // Same whitespace collapsing and option renaming as in ProcessDiverted,
                    // keeping cell indexes aligned.
                    strResponse = System.Text.RegularExpressions.Regex.Replace(strResponse, @"\s*(<[^>]+>)\s*", "$1", System.Text.RegularExpressions.RegexOptions.Singleline);
                    strResponse = strResponse.Replace("option", "my_option");
                    HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(strResponse);

                    if (doc != null)
                    {
                        // Rescheduled mirrors Cancelled, with StartDate, ResDate and Delay in
                        // place of the diversion columns.
                        Rescheduled clsRescheduled = new Rescheduled();

                        List<DropDownValue> lstDropDownValue = new List<DropDownValue>();
                        DropDownValue DateDay;

                        // The picker is built as in ProcessDiverted: five days around
                        // DateTime.Now, with an exact-string match on the form date deciding which
                        // entry is selected.
                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(-2).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(-2).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(-1).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(1).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(1).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        DateDay = new DropDownValue();
                        DateDay.halfdate = DateTime.Now.AddDays(2).ToString("dd-MMM");
                        DateDay.fulldate = DateTime.Now.AddDays(2).ToString("dd-MMM-yyyy");
                        if (DateDay.fulldate == owinForm["date"])
                        {
                            DateDay.selected = true;
                        }
                        lstDropDownValue.Add(DateDay);

                        clsRescheduled.DropDownData = lstDropDownValue;

                        #region - - - - TRAIN DATA - - - -

                        clsRescheduled.Message = "";
                        List<RescheduledObject> lstRescheduledTrain = new List<RescheduledObject>();
                        // The table id is the same one ProcessDiverted reads, here taken from the
                        // rescheduled-trains page.
                        HtmlNode PartialTable = doc.DocumentNode.SelectSingleNode("//table[@id='partialCncldTrnsTblId']");
                        if (PartialTable != null && PartialTable.Descendants("tr").Count() > 0)
                        {
                            foreach (HtmlNode child in PartialTable.Descendants("tr"))
                            {
                                // Rows need at least nine children, and index 0 is skipped as in
                                // ProcessDiverted.
                                if (child.ChildNodes.Count > 8)
                                {
                                    RescheduledObject clsRescheduledObject = new RescheduledObject();
                                    // These text fields are not trimmed here; the tag-whitespace
                                    // regex has already removed padding next to tags.
                                    clsRescheduledObject.TrainNumber = child.ChildNodes[1].InnerText;
                                    clsRescheduledObject.TrainName = child.ChildNodes[2].InnerText;

                                    if (child.ChildNodes[3].ChildNodes.Count > 0)
                                    {
                                        // The date is built as in ProcessDiverted: "5 Mar" becomes
                                        // "5-Mar-" plus the requested date's year.
                                        clsRescheduledObject.StartDate = child.ChildNodes[3].ChildNodes[0].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    else
                                    {
                                        clsRescheduledObject.StartDate = child.ChildNodes[3].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    clsRescheduledObject.Type = child.ChildNodes[4].InnerText;
                                    clsRescheduledObject.Source = child.ChildNodes[5].InnerText;
                                    clsRescheduledObject.Destination = child.ChildNodes[6].InnerText;
                                    // ResDate and Delay are copied as raw text with no parsing or
                                    // format check.
                                    clsRescheduledObject.ResDate = child.ChildNodes[7].InnerText;
                                    clsRescheduledObject.Delay = child.ChildNodes[8].InnerText;

                                    // Leading zeros are stripped from the form date to match the
                                    // cell's day format; a null "date" throws here once any row
                                    // qualifies, giving code 3.
                                    if(clsRescheduledObject.StartDate == owinForm["date"].TrimStart('0'))
                                    {
                                        lstRescheduledTrain.Add(clsRescheduledObject);
                                    }
                                }
                            }
                            clsRescheduled.TrainList = lstRescheduledTrain;
                            // The count covers only the rows that matched the requested date.
                            clsRescheduled.Message = clsRescheduled.TrainList.Count.ToString() + " trains rescheduled";

                            #region - - - - - SUCCESS - - - - -

                            if (clsRescheduled != null)
                            {
                                DateTime indTime = DateTime.UtcNow.AddMinutes(330);

                                if (!string.IsNullOrEmpty(clsRescheduled.Message))
                                {
                                    // For example, "2 trains rescheduled" becomes "2 trains
                                    // rescheduled#" before the first serialization.
                                    clsRescheduled.Message = clsRescheduled.Message.Trim('.') + "#";
                                }

                                var Model = new GenericSuccess
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = clsRescheduled,
                                    SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                };

                                string strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                                // This JSON, with the "#" message, is what response.Content holds.
                                response.Content = new StringContent(strJson);
                                if (!string.IsNullOrEmpty(clsRescheduled.Message))
                                {
                                    // The "#" is swapped for "*" on the shared object, and the
                                    // result is serialized only into the local strJson.
                                    clsRescheduled.Message = clsRescheduled.Message.Trim('#') + "*";
                                    Model = new GenericSuccess
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = clsRescheduled,
                                        SyncDate = indTime.ToString("dd-MM-yyyy HH:mm:ss")
                                    };
                                    strJson = Newtonsoft.Json.JsonConvert.SerializeObject(Model);
                                }
                            }
                            else
                            {
                                intStatus = 1;
                            }

                            #endregion
                        }
                        else
                        {
                            // Code 1: no partial table or no rows on the page, and no reply body
                            // is written.
                            intStatus = 1;
                        }
                        #endregion - - - - - - - -
                    }
                    else
                    {
                        intStatus = 1;
                    }
                }
                else
                {
                    // Code 2: the fetch returned the "Error" sentinel or the error page.
                    intStatus = 2;
                }
            }
            catch (Exception ex)
            {
                // Code 3 for any exception; parsing stops at the first bad row, and nothing is
                // written unless serialization already happened.
                intStatus = 3;
            }
            // No call in the body is awaited, so this returns an already-completed task.
            return await Task.FromResult(intStatus);
        }
    }
}
