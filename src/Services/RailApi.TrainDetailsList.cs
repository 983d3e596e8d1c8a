/*
 * Scrapes public railway web pages into lists of Train objects and writes them as a JSON success
 * payload to response.Content, returning an int result code: 0 by default and 3 when any exception
 * is caught. GetTrainDetailsList resolves one train number from the form, then for each listed row
 * fetches that train's page and its reservation-enquiry page and fills catering flags, route,
 * times, running days, class fares and limited-run text. GetTrainBetweenStations reads one search
 * results table for two station codes and, per row, fetches a caret- and tilde-delimited record
 * from a second site to fill running days, pantry, dates and fares. Both depend on owinForm,
 * response, pantryTrains and RailPost being ready before the call, and both locate cells by fixed
 * positions in the fetched markup.
 */
using Android.Net;
using Android.OS;
using HtmlAgilityPack;
using Java.Security;
using Java.Security.Cert;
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
        /// This method get all train list of particular trainno or train name parameter optional.
        /// </summary>
        public async Task<int> GetTrainDetailsList()
        {
            // Stays 0 whenever no train number resolves, a fetch returns "Error" or no rows match;
            // only the catch block changes it, to 3.
            int resultCode = 0;
            string trainNumber = null, trainName = null;
            try
            {
                // A train number from "trnno" wins; the name in "trnname" is looked up through
                // SqlOperation only when no number was given.
                string trainNo = !string.IsNullOrEmpty(owinForm["trnno"]) ? owinForm["trnno"].ToString() : null;
                if (trainNo == null && !string.IsNullOrEmpty(owinForm["trnname"]))
                {
                    trainNo = SqlOperation.SelectTrainNumber(owinForm["trnname"].ToString());
                }
                if (!string.IsNullOrEmpty(trainNo))
                {

                    // A caller can supply the listing markup URL-encoded in the "html" field, and
                    // then no fetch is made; otherwise the list page is fetched for the resolved
                    // number.
                    string htmlString = owinForm["html"] != null ? WebUtility.UrlDecode(owinForm["html"].ToString()) : RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetTrainList/{0}/0/0/0", trainNo));

                    // "Error" is the string compared against to detect a failed fetch; in that
                    // case nothing is written to response and the code stays 0.
                    if (htmlString != "Error")
                    {
                        // Newlines and tabs are stripped before parsing so that whitespace text
                        // nodes do not shift the ChildNodes positions used below.
                        htmlString = htmlString.Replace("\n", "").Replace("\t", "");



                        var doc = new HtmlDocument();
                        doc.LoadHtml(htmlString);
                        if (doc != null)
                        {
                            var trainList = new List<Train>();
                            // Each listed train is a tr with class rowM1; when none are found no
                            // response content is set.
                            HtmlNodeCollection rows_coll = doc.DocumentNode.SelectNodes("//tr[@class='rowM1']");

                            if (rows_coll != null && rows_coll.Count > 0)
                            {
                                foreach (HtmlNode row in rows_coll)
                                {

                                    // Cell positions are fixed: child 0 holds the number, child 2
                                    // the name, whose "- CANCELLED" suffix is removed.
                                    trainNumber = row.ChildNodes[0].InnerText.Trim();
                                    trainName = row.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                                    if (trainNumber != null)
                                    {
                                        Train _Train = new Train();
                                        var detailTexts = new List<string>();

                                        // One extra page fetch per listed row, done synchronously
                                        // inside the loop.
                                        string trainPageHtml = RailPost.PostData(string.Format("http://indiarailinfo.com/train/{0}", trainNumber));
                                        trainPageHtml = trainPageHtml.Replace("\n", "").Replace("\t", "");

                                        var trainPageDoc = new HtmlDocument();
                                        trainPageDoc.LoadHtml(trainPageHtml);
                                        // When the train page fetch fails, the step is skipped and
                                        // the Train is still added to the list with none of its
                                        // fields set.
                                        if (trainPageHtml != "Error" && trainPageDoc != null)
                                        {


                                            // The page lays its details out under div id "Div";
                                            // some pages have one fewer inner div, so each lookup
                                            // tries div[3] first and falls back to div[2].
                                            var bdrtable = trainPageDoc.DocumentNode.SelectSingleNode("//div[@id='Div']");
                                            HtmlNode tbl = null;
                                            if (bdrtable.SelectSingleNode("div[3]/table/tr[4]/td[1]") != null)
                                            {
                                                tbl = bdrtable.SelectSingleNode("div[3]/table/tr[4]/td[1]");
                                            }
                                            else
                                            {
                                                // No Div inside id="Div"
                                                tbl = bdrtable.SelectSingleNode("div[2]/table/tr[4]/td[1]");
                                            }

                                            // Each catering flag is "1" only when the cell text
                                            // holds the encoded check mark followed by a
                                            // non-breaking space and the exact label, otherwise
                                            // "0".
                                            _Train.Pantry = tbl.InnerText.Contains("&#10003;&nbsp;Pantry Car") ? "1" : "0";
                                            //Pantry On-board Catering
                                            _Train.BoardCatering = tbl.InnerText.Contains("&#10003;&nbsp;On-board Catering") ? "1" : "0";
                                            //Pantry E-Catering
                                            _Train.ECatering = tbl.InnerText.Contains("&#10003;&nbsp;E-Catering") ? "1" : "0";


                                            // Same div[3]/div[2] fallback, this time for the block
                                            // whose children are read one by one below.
                                            HtmlNode distable = null;
                                            if (bdrtable.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]") != null)
                                            {
                                                distable = bdrtable.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]");
                                            }
                                            else
                                            {
                                                // No Div inside id="Div"
                                                distable = bdrtable.SelectSingleNode("div[2]/table/tr[7]/td[1]/div[2]");
                                            }

                                            foreach (var nodediv in distable.ChildNodes)
                                            {
                                                // Only children with at least two child nodes
                                                // contribute; their second child's text, with &nbsp;
                                                // removed, goes into detailTexts.
                                                if (nodediv.ChildNodes.Count >= 2)
                                                {
                                                    var detailText = nodediv.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                                    detailTexts.Add(detailText);
                                                }
                                            }

                                            // TrainNumber is set from the resolved request number,
                                            // while TrainName comes from the current row.
                                            _Train.TrainNumber = trainNo;
                                            _Train.TrainName = trainName;

                                            #region Other detail

                                            var traindata = trainPageDoc.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']");
                                            // The second row's first cell is split on four encoded
                                            // spaces; parts 0, 2 and 3 are later read as "label:
                                            // value" for travel time, distance and speed.
                                            var table = traindata.SelectNodes("table/tr")[1].ChildNodes[0].InnerText.Split(new string[] { "&nbsp;&nbsp;&nbsp;&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                            // The fourth row holds the type, the source station
                                            // and the destination station cells in that order.
                                            HtmlNode stationRow = traindata.SelectNodes("table/tr")[3];
                                            var typeCell = stationRow.SelectNodes("td")[0];
                                            var fromCell = stationRow.SelectNodes("td")[1];
                                            var toCell = stationRow.SelectNodes("td")[2];

                                            // Takes the text after the first colon and removes the
                                            // word "Zone".
                                            _Train.TrainType = typeCell.InnerText.Split(':')[1].Trim().Replace("Zone", "");
                                            // The running-day grid text has each day letter S, M,
                                            // T, W, F replaced by Y and each encoded space by N,
                                            // so each grid cell becomes one Y/N character.
                                            _Train.RunsOn = toCell.SelectSingleNode("//table[@class='deparrgrid']").InnerText.Replace("&#160;", "N").Replace("S", "Y").Replace("M", "Y").Replace("T", "Y").Replace("W", "Y").Replace("F", "Y");

                                            // Rotates the characters left by one place, moving the
                                            // first to the end: "YNNNNNY" becomes "NNNNNYY".
                                            var fatchRunsOn = _Train.RunsOn.ToArray();
                                            int lastIndex = fatchRunsOn.Length - 1;
                                            char firstDay = fatchRunsOn[0];
                                            for (int dayIndex = 0; dayIndex < lastIndex; dayIndex++)
                                            {
                                                fatchRunsOn[dayIndex] = fatchRunsOn[dayIndex + 1];
                                            }
                                            fatchRunsOn[lastIndex] = firstDay;

                                            string RunsOn = null;
                                            var Runsday = "";
                                            // Builds a comma-joined list with a trailing comma
                                            // ("NNNNNYY" gives "N,N,N,N,N,Y,Y,") and appends the
                                            // Weekday description for every Y among the first
                                            // seven positions.
                                            for (int i = 0; i < fatchRunsOn.Length; i++)
                                            {
                                                RunsOn = RunsOn + fatchRunsOn[i].ToString() + ",";
                                                if (fatchRunsOn[i] == 'Y' && i <= 6)
                                                {
                                                    Runsday = Runsday + Enums.GetDescription((Enums.Weekday)i);
                                                }
                                            }
                                            _Train.RunsOn = RunsOn;
                                            _Train.Runsday = Runsday;

                                            // Station link text is "CODE/Name": part 0 becomes the
                                            // station code and part 1 the name.
                                            _Train.From = fromCell.Element("a").InnerText.Split('/')[1];
                                            _Train.SourceStationCode = fromCell.Element("a").InnerText.Split('/')[0];
                                            _Train.To = toCell.Element("a").InnerText.Split('/')[1];
                                            _Train.DestinationStationCode = toCell.Element("a").InnerText.Split('/')[0];

                                            _Train.DepartureTime = fromCell.Element("span").InnerText;
                                            // Any "+n" suffix after the arrival time is cut off.
                                            _Train.ArrivalTime = toCell.Element("span").InnerText.Split('+')[0].Trim();

                                            // Listed numbers in pantryTrains force Pantry to "1"
                                            // whatever the page showed.
                                            if (pantryTrains.Contains(_Train.TrainNumber))
                                            {
                                                _Train.Pantry = "1";
                                            }

                                            _Train.TravelTime = table[0].Split(':')[1].Trim();
                                            _Train.Distance = table[2].Split(':')[1].Trim();
                                            _Train.Speed = table[3].Split(':')[1].Trim();
                                            #endregion


                                            #region New ScrappingLogic

                                            // The enquiry address uses the name with spaces turned
                                            // into hyphens, plus both train numbers.
                                            string enquirypagehtmlString = RailPost.PostData(string.Format("http://indiarailinfo.com/train/seats/reservation-enquiry-{0}-{1}/{2}", trainName.Replace(" ", "-"), trainNo, trainNumber));

                                            var enquirypageDoc = new HtmlDocument();
                                            enquirypageDoc.LoadHtml(enquirypagehtmlString);

                                            //Frist eliment table[@class='acctable'] with catch Attribule class 
                                            var classTable = enquirypageDoc.DocumentNode.SelectSingleNode("//div[@id='AccBox-999']/table[@class='acctable']");
                                            //We need class name1A, 2A, 3A, 4A, SL, BL, GN in InnerText (THird <tr>)
                                            var fatchClassName = classTable.SelectNodes("tr")[2];
                                            var Classlist = new List<ClassnFare>();
                                            var classes = "";
                                            // Header cells are walked except the last two, and
                                            // cells reading "Date" are skipped; each remaining
                                            // header is passed through GetClasses for the class
                                            // name.
                                            for (int startCount = 0; startCount < fatchClassName.SelectNodes("th").Count() - 2; startCount++)
                                            {
                                                var classnFare = new ClassnFare();
                                                if (fatchClassName.SelectNodes("th")[startCount].InnerText.Trim() != "Date")
                                                {
                                                    classnFare.TrainAvailableClasses = GetClasses(fatchClassName.SelectNodes("th")[startCount].InnerText.Trim());
                                                    classes = classes + "," + GetClasses(fatchClassName.SelectNodes("th")[startCount].InnerText.Trim());
                                                    //To get cost of journy  in Fourth <tr>  Attribule  with classname availability
                                                    classnFare.Fare = classTable.SelectNodes("tr")[3].ChildNodes[startCount].InnerText.Replace("&nbsp;", "^").Split('^')[1];
                                                    Classlist.Add(classnFare);
                                                }
                                            }

                                            _Train.ClassList = Classlist;
                                            // Classes are gathered with a leading comma, so
                                            // ",1A,2A" is trimmed to "1A,2A".
                                            _Train.TrainAvailableClasses = classes.TrimStart(',').TrimEnd(',');
                                            #endregion

                                            // The run block uses the same fallback, but checks
                                            // div[3] for absence first.
                                            HtmlNode runblock = null;
                                            if (bdrtable.SelectSingleNode("div[3]/table") == null)
                                            {
                                                runblock = bdrtable.SelectSingleNode("div[2]/table");
                                            }
                                            else
                                            {
                                                runblock = bdrtable.SelectSingleNode("div[3]/table");
                                            }

                                            // SpecialInfo defaults to empty and is set only when
                                            // the block's last child mentions "Limited Run Train".
                                            _Train.SpecialInfo = "";
                                            //for special or limited run train
                                            if (runblock != null && runblock.LastChild.InnerText != null && runblock.LastChild.InnerText.Contains("Limited Run Train"))
                                            {
                                                // The text is split on colons; with three or more
                                                // parts, the text of part 1 before "from" and of
                                                // part 2 before "at" are joined with "  to ".
                                                string[] LimitRun = runblock.LastChild.InnerText.Split(':');
                                                if (LimitRun.Length > 2)
                                                {
                                                    string fromDate = LimitRun[1].Trim();
                                                    string toDate = LimitRun[2].Trim();
                                                    if (fromDate.IndexOf("from") > 0 && toDate.IndexOf("at") > 0)
                                                    {
                                                        _Train.SpecialInfo = fromDate.Substring(0, fromDate.IndexOf("from")) + "  to " + toDate.Substring(0, toDate.IndexOf("at"));
                                                    }
                                                }
                                                // This check runs after the one above, so when part
                                                // 1 holds "at" after its first character, the "Till
                                                // ..." form overwrites the range.
                                                if (LimitRun.Length > 1)
                                                {
                                                    string tilldate = LimitRun[1];
                                                    if (tilldate.IndexOf("at") > 0)
                                                    {
                                                        _Train.SpecialInfo = "Till " + tilldate.Substring(0, tilldate.IndexOf("at"));
                                                    }
                                                }
                                            }
                                        }
                                        trainList.Add(_Train);
                                    }

                                }

                                if (trainList != null)
                                {
                                    // The whole list is serialized with a sync stamp taken from
                                    // UTC plus 330 minutes, formatted dd-MM-yyyy HH:mm:ss.
                                    response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess { Status = true, Message = "Success", Data = trainList, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                                }
                                else
                                {
                                    resultCode = 1;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception innerEx)
            {
                // Any missing node, bad index or split shorter than expected lands here; the
                // method then returns 3 and no further trains are processed.
                resultCode = 3;
            }
            // Everything above runs synchronously; Task.FromResult only wraps the code for the
            // async signature.
            return await Task.FromResult(resultCode);
        }


        public async Task<int> GetTrainBetweenStations()
        {
            int resultCode = 0;
            string trainNumber = null, trainName = null;
            try
            {
                // Both codes come from form fields src_stncode and dstn_stncode and go through
                // GetStationCode before use in the search address.
                string StnfromCode = GetStationCode(owinForm["src_stncode"]);
                string StntoCode = GetStationCode(owinForm["dstn_stncode"]);

                string htmlString = RailPost.PostData(string.Format(@"http://indiarailinfo.com/search/{0}/0/{1}", StnfromCode, StntoCode));
                htmlString = htmlString.Replace("\n", "").Replace("\t", "");

                if (htmlString != null)
                {
                    var doc = new HtmlDocument();
                    doc.LoadHtml(htmlString);
                    // Results sit in a single table with class srhres; when it is absent, the code
                    // stays 0 and no content is written.
                    HtmlNode TrainList = doc.DocumentNode.SelectSingleNode("//table[@class='srhres']");
                    var trainList = new List<Train>();
                    if (TrainList != null)
                    {
                        HtmlNodeCollection rows_coll = TrainList.SelectNodes("tr");
                        // Row 0 is skipped, and rows whose first cell is empty or reads "No." are
                        // skipped as headers.
                        for (int Count = 1; Count < rows_coll.Count; Count++)
                        {

                            trainNumber = rows_coll[Count].ChildNodes[0].InnerText.Trim();

                            if (!string.IsNullOrEmpty(trainNumber) && trainNumber != "No.")
                            {
                                // The name comes from the title attribute of the number cell, not
                                // from its text.
                                trainName = rows_coll[Count].ChildNodes[0].GetAttributeValue("title", "");

                                Train _Train = new Train();
                                _Train.TrainNumber = trainNumber;
                                _Train.TrainName = trainName;
                                _Train.TrainType = rows_coll[Count].ChildNodes[2].GetAttributeValue("title", "").Trim();

                                // Station names are read from title attributes and passed through
                                // StrRemove; codes come from the cell text with "*" removed.
                                _Train.From = StrRemove(rows_coll[Count].ChildNodes[4].GetAttributeValue("title", ""));
                                _Train.SourceStationCode = rows_coll[Count].ChildNodes[4].InnerText.Replace("*", "").Trim();
                                _Train.To = StrRemove(rows_coll[Count].ChildNodes[8].GetAttributeValue("title", ""));
                                _Train.DestinationStationCode = rows_coll[Count].ChildNodes[8].InnerText.Replace("*", "").Trim();

                                _Train.DepartureTime = rows_coll[Count].ChildNodes[6].InnerText.Trim();
                                _Train.ArrivalTime = rows_coll[Count].ChildNodes[10].InnerText.Trim();

                                if (pantryTrains.Contains(_Train.TrainNumber))
                                {
                                    _Train.Pantry = "1";
                                }

                                // Travel time, distance and speed come from cells 12, 17 and 18 of
                                // the row.
                                _Train.TravelTime = rows_coll[Count].ChildNodes[12].InnerText.Trim();
                                _Train.Distance = rows_coll[Count].ChildNodes[17].InnerText.Trim();
                                _Train.Speed = rows_coll[Count].ChildNodes[18].InnerText.Trim();

                                string ConfirmeTktHTML = null;
                                if (!string.IsNullOrEmpty(trainNumber))
                                    ConfirmeTktHTML = RailPost.PostData(string.Format("http://erail.in/rail/getTrains.aspx?TrainNo={0}&DataSource=0&Language=0&Cache=true", trainNumber),
                                       "http://erail.in/", "erail.in");

                                // A null, empty or "Error" reply leaves the Train with only the
                                // search-table fields.
                                if (ConfirmeTktHTML != null && ConfirmeTktHTML != "Error" && ConfirmeTktHTML != "")
                                {
                                    // The reply is split on "^" and every part after the first is
                                    // split on "~"; each part overwrites the same Train's fields,
                                    // so the last part's values stand.
                                    var confirmetktresult = ConfirmeTktHTML.Split('^');
                                    for (int startingfatch = 1; startingfatch < confirmetktresult.Count(); startingfatch++)
                                    {
                                        var classandFare = new List<ClassnFare>();
                                        var fetchdata = confirmetktresult[startingfatch].Split('~');

                                        if (pantryTrains.Contains(_Train.TrainNumber))
                                        {
                                            _Train.Pantry = "1";
                                        }
                                        else
                                        {
                                            // Without a pantryTrains match, Pantry takes field 35
                                            // as given.
                                            _Train.Pantry = fetchdata[35];
                                        }

                                        #region Start and End Date
                                        _Train.SpecialInfo = "";
                                        //for special or limited run train
                                        if (fetchdata.Length > 60 && fetchdata[37] != "" && fetchdata[38] != "" && fetchdata[60] == "1")
                                        {
                                            // The dates are parsed with a yyyy-MM-dd pattern; a
                                            // value that does not parse throws and ends the method
                                            // with code 3.
                                            IFormatProvider culture = new DateTimeFormatInfo
                                            { FullDateTimePattern = "yyyy-MM-dd HH:mm", ShortDatePattern = "yyyy-MM-dd" };
                                            DateTime fromDate = DateTime.Parse(fetchdata[37], culture, DateTimeStyles.None);
                                            DateTime toDate = DateTime.Parse(fetchdata[38], culture, DateTimeStyles.None);

                                            TimeSpan dateDifference = toDate - fromDate;
                                            // Ranges of 300 days or more leave SpecialInfo empty;
                                            // a range that has already started shows "Till
                                            // dd-MMM", otherwise "dd-MMM to dd-MMM".
                                            if (dateDifference.TotalDays < 300)
                                            {
                                                if (fromDate <= DateTime.Today)
                                                {
                                                    _Train.SpecialInfo = "Till " + toDate.ToString("dd-MMM");
                                                }
                                                else
                                                {
                                                    _Train.SpecialInfo = fromDate.ToString("dd-MMM") + " to " + toDate.ToString("dd-MMM");
                                                }
                                            }
                                        }
                                        #endregion

                                        // Field 13 is a digit string with 1 for Y and 0 for N, so
                                        // "1000001" gives "Y,N,N,N,N,N,Y,"; no rotation is
                                        // applied, unlike the train-page parse.
                                        fetchdata[13] = fetchdata[13].Replace('1', 'Y');
                                        var fatchRunsOn = fetchdata[13].Replace('0', 'N').ToArray();
                                        var RunsOn = "";
                                        var Runsday = "";
                                        for (int i = 0; i < fetchdata[13].Length; i++)
                                        {
                                            RunsOn = RunsOn + fatchRunsOn[i].ToString() + ",";
                                            if (fatchRunsOn[i] == 'Y' && i <= 6)
                                            {
                                                Runsday = Runsday + Enums.GetDescription((Enums.Weekday)i);
                                            }
                                        }

                                        _Train.RunsOn = RunsOn;
                                        _Train.Runsday = Runsday;

                                        // Field 21 holds one flag character per class position,
                                        // and field 41 holds colon-separated fare entries whose
                                        // first comma part is the fare.
                                        var classFlags = fetchdata[21];
                                        var fareList = fetchdata[41].Split(':');

                                        var useralert = "";
                                        for (int startt = 0; startt < classFlags.Length; startt++)
                                        {
                                            var ActivatedImgBlock = classFlags[startt];
                                            // Only flags equal to "1" at positions 0 to 12 are
                                            // read, and a class whose RailClass description is
                                            // empty is skipped.
                                            if (ActivatedImgBlock.ToString() == "1" && startt <= 12)
                                            {
                                                var classres = Enums.GetDescription((Enums.RailClass)startt);
                                                if (!string.IsNullOrEmpty(classres))
                                                {
                                                    int indexpos = 0;
                                                    // The fare position depends on whether startt
                                                    // is in the list; otherwise only flag position 4
                                                    // maps, to index 5, and an indexpos left at 0 adds
                                                    // no entry.
                                                    if (new List<int> { 0, 1, 2, 3, 5, 6, 8, 9, 10, 11, 12 }.Contains(startt))
                                                    {
                                                        indexpos = startt + 2;
                                                    }
                                                    else if (startt == 4)
                                                    {
                                                        indexpos = startt + 1;
                                                    }

                                                    if (indexpos > 0)
                                                    {
                                                        var classnFare = new ClassnFare();
                                                        // A position past the end of the fare list counts as
                                                        // "0", and any "0" fare is reported as "N/A".
                                                        if (indexpos < fareList.Length)
                                                        {
                                                            classnFare.Fare = fareList[indexpos].Split(',')[0];
                                                        }
                                                        else
                                                        {
                                                            classnFare.Fare = "0";
                                                        }

                                                        if (classnFare.Fare == "0")
                                                        {
                                                            classnFare.Fare = "N/A";
                                                        }
                                                        classnFare.TrainAvailableClasses = classres;
                                                        classandFare.Add(classnFare);
                                                        // useralert gathers class names with trailing
                                                        // commas, such as "SL,GEN,".
                                                        useralert = useralert + classres + ",";
                                                    }

                                                }

                                            }

                                        }

                                        // A length of 4 containing "GEN," means GEN was the only
                                        // class found, so the train is marked passenger-only.
                                        if (useralert.Length == 4 && useralert.Contains("GEN,"))
                                        {
                                            _Train.IsOnlyPassenger = true;
                                        }

                                        _Train.ClassList = classandFare;
                                        // GEN is dropped from the reported classes: "SL,GEN,"
                                        // becomes "SL,".
                                        _Train.TrainAvailableClasses = useralert.Replace("GEN,", "");
                                    }
                                }

                                if (_Train != null)
                                    trainList.Add(_Train);
                            }

                            if (trainList != null)
                            {
                                // The response content is reassigned after every row with the list
                                // so far, so if a later row throws, the list serialized before it
                                // remains in the response.
                                response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess { Status = true, Message = "Success", Data = trainList, SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss") }));
                            }
                            else
                            {
                                resultCode = 1;
                            }
                        }
                    }
                }

            }
            catch (Exception innerEx)
            {
                // Any failure in fetching, parsing or indexing returns 3.
                resultCode = 3;
            }
            return await Task.FromResult(resultCode);
        }
    }
}
