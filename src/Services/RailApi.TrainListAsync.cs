/*
 * Scrapes public railway web pages with HtmlAgilityPack, turns them into train objects and writes
 * them as JSON into the shared response, returning an integer status. GetTrainListAsync reads two
 * station names from owinForm and fetches the search results table. For each train row it also
 * fetches that train's page (catering, coaches) and a fare summary page (classes, fares).
 * GetTrainDetailAsync resolves one train code from the form, sometimes through a list page and the
 * local Database, then scrapes that train's page for summary fields, running days and the full
 * stop schedule. Both methods share owinForm, response and pantryTrains, and return 0 after
 * writing output, 1 or 2 when expected page parts are missing, and 3 on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Services
{
    public partial class RailApi
    {
        
        /// <summary>
        /// Builds the list of trains between the form's source and destination stations. All
        /// requests are made one after another: one search request, then two requests per train
        /// row, so N trains cost 1 + 2N blocking requests. On success it sets response.Content and
        /// returns 0.
        /// </summary>
        public async Task<int> GetTrainListAsync()
        {
            // Status code returned to the caller: 0 after the JSON is written, 1 when the search
            // table is absent, and 3 when any exception escapes from the scraping.
            var chk = 0;
            string TrainCode = null;
            string TrainName = null;

            try
            {
                string arrivals = "";
                // Both form values pass through GetStationCode before use. The same codes are
                // reused later to decide which stations the fare query covers.
                var GetstationCodeFrom = GetStationCode(owinForm["src_stncode"]);
                var GetstationCodeTo = GetStationCode(owinForm["dstn_stncode"]);
                arrivals = RailPost.PostData($"http://indiarailinfo.com/search/{GetstationCodeFrom}/0/{GetstationCodeTo}", "", "", "", "GET");
                // Newlines and tabs are stripped so that InnerText comparisons and child-node
                // indexes are not disturbed by whitespace text nodes.
                arrivals = arrivals.Replace("\n", "").Replace("\t", "");
                
                if (arrivals != null)
                {
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(arrivals);
                    // The whole result set lives in one table with class srhres. If that table is
                    // absent, nothing is written and the method returns 1.
                    var dtls4 = doc.DocumentNode.SelectSingleNode("//table[@class='srhres']");

                    List<Train> Trainsnew;
                    if (dtls4 != null)
                    {
                        Trainsnew = new List<Train>();
                        // Each tr is one candidate train row. Rows with one or fewer children are
                        // skipped, and so is the header row whose first cell reads "No.".
                        foreach (var section in dtls4.SelectNodes("tr"))
                        {
                            if (section.ChildNodes.Count > 1)
                            {
                                var No = section.ChildNodes[0].InnerText.Trim();
                                if (!string.IsNullOrEmpty(No) && No != "No.")
                                {
                                    // The row id has the form "Row-<code>", so stripping the
                                    // prefix leaves the site's internal train code, e.g.
                                    // "Row-12345" gives "12345". That code, not the visible train
                                    // number, is what the train and fare URLs take.
                                    TrainCode = section.GetAttributeValue("id", "").Replace("Row-", "");
                                    TrainName = section.ChildNodes[0].GetAttributeValue("title", "");
                                    if (TrainCode != null)
                                    {
                                        Train obj = new Train();
                                        List<string> TrainClassNew = new List<string>();
                                        // Second request for this row: the train's own page, which
                                        // holds the catering flags and coach list that the search
                                        // table lacks.
                                        var trainPageHtml = RailPost.PostData($"http://indiarailinfo.com/train/{TrainCode}", "", "", "", "GET");
                                        trainPageHtml = trainPageHtml.Replace("\n", "").Replace("\t", "");
                                        HtmlAgilityPack.HtmlDocument doc1 = new HtmlAgilityPack.HtmlDocument();
                                        doc1.LoadHtml(trainPageHtml);
                                        // PostData's text is compared with "Error". When it
                                        // matches, the Train is still added below, with only the
                                        // defaults it was created with.
                                        if (trainPageHtml != "Error" && doc1 != null)
                                        {
                                            var dtls41 = doc1.DocumentNode.SelectSingleNode("//div[@id='Div']");
                                            HtmlNode dtls42 = null;
                                            // The details table sits under either the third or the
                                            // second child div of div#Div. The third is tried
                                            // first, and the second is used when the row and cell
                                            // do not exist there.
                                            if (dtls41?.SelectSingleNode("div[3]/table/tr[4]/td[1]") != null)
                                            {
                                                dtls42 = dtls41.SelectSingleNode("div[3]/table/tr[4]/td[1]");
                                            }
                                            else
                                            {
                                                dtls42 = dtls41?.SelectSingleNode("div[2]/table/tr[4]/td[1]");
                                            }
                                            // Each facility counts as present ("1") only when its
                                            // label appears right after the &#10003; entity and a
                                            // &nbsp;. Otherwise it is "0".
                                            obj.Pantry = dtls42 != null && dtls42.InnerText.Contains("&#10003;&nbsp;Pantry Car") ? "1" : "0";
                                            obj.BoardCatering = dtls42 != null && dtls42.InnerText.Contains("&#10003;&nbsp;On-board Catering") ? "1" : "0";
                                            obj.ECatering = dtls42 != null && dtls42.InnerText.Contains("&#10003;&nbsp;E-Catering") ? "1" : "0";

                                            HtmlNode dtls43 = null;
                                            // The coach list uses the same
                                            // third-div-then-second-div fallback as the catering
                                            // cell. Each child with at least two children
                                            // contributes its second child's text, with &nbsp;
                                            // removed.
                                            if (dtls41?.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]") != null)
                                            {
                                                dtls43 = dtls41.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]");
                                            }
                                            else
                                            {
                                                dtls43 = dtls41?.SelectSingleNode("div[2]/table/tr[7]/td[1]/div[2]");
                                            }

                                            foreach (var childNode in dtls43?.ChildNodes ?? Enumerable.Empty<HtmlNode>())
                                            {
                                                if (childNode.ChildNodes.Count >= 2)
                                                {
                                                    string TrainClass = childNode.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                                    TrainClassNew.Add(TrainClass);
                                                }
                                            }

                                            // Everything from here on is read from fixed cell
                                            // positions in the search row. Cells 0, 2, 4, 6, 8,
                                            // 10, 12, 14, 17 and 18 are assumed to hold number,
                                            // type, from, departure, to, arrival, travel time,
                                            // days, distance and speed.
                                            obj.TrainNumber = No;
                                            obj.TrainName = TrainName;
                                            obj.TrainType = section.ChildNodes[2].GetAttributeValue("title", "").Trim();
                                            // The days cell shows a letter for each running day
                                            // and &#160; for the others. Non-running days become
                                            // N, and every day letter (S, M, T, W, F) becomes Y.
                                            // Example: a Sunday-and-Saturday train reads "&#160;"
                                            // between two S letters and becomes "YNNNNNY".
                                            obj.RunsOn = section.ChildNodes[14].InnerText.Replace("&#160;", "N").Replace("S", "Y").Replace("M", "Y").Replace("T", "Y").Replace("W", "Y").Replace("F", "Y").Trim();
                                            // Rotates the day string left by one place, moving the
                                            // first character to the end. "YNNNNNY" becomes
                                            // "NNNNNYY", so index 0 now holds the page's second
                                            // day column. An empty string throws here, which is
                                            // caught and returns 3.
                                            char[] atCharm = obj.RunsOn.ToArray();
                                            var nm1 = atCharm.Length - 1;
                                            var hlder = atCharm[0];
                                            for (int q = 0; q < nm1; q++)
                                            {
                                                atCharm[q] = atCharm[q + 1];
                                            }
                                            atCharm[nm1] = hlder;
                                            string RunsOn = null;
                                            string Runsday = "";
                                            // Turns the rotated chars into a comma list with a
                                            // trailing comma, e.g. "N,N,N,N,N,Y,Y,". It also
                                            // appends the Weekday description for each Y at index
                                            // 0 through 6. The index is cast straight to
                                            // Enums.Weekday, so enum order must match the rotated
                                            // order.
                                            for (int a = 0; a < atCharm.Length; a++)
                                            {
                                                RunsOn = RunsOn + atCharm[a].ToString() + ",";
                                                if (atCharm[a] == 'Y' && a <= 6)
                                                {
                                                    Runsday = Runsday + Enums.GetDescription((Enums.Weekday)a);
                                                }
                                            }
                                            obj.RunsOn = RunsOn;
                                            obj.Runsday = Runsday.Trim();
                                            // From and To take the station names from the cells'
                                            // title attributes through StrRemove. The codes come
                                            // from the visible text with "*" marks removed.
                                            obj.From = StrRemove(section.ChildNodes[4].GetAttributeValue("title", ""));
                                            obj.SourceStationCode = section.ChildNodes[4].InnerText.Replace("*", "").Trim();
                                            obj.To = StrRemove(section.ChildNodes[8].GetAttributeValue("title", ""));
                                            obj.DestinationStationCode = section.ChildNodes[8].InnerText.Replace("*", "").Trim();

                                            obj.DepartureTime = section.ChildNodes[6].InnerText.Trim();
                                            obj.ArrivalTime = section.ChildNodes[10].InnerText.Trim();

                                            // pantryTrains overrides the scraped flag. This must
                                            // run after the catering parse above, or the scraped
                                            // "0" would overwrite it.
                                            if (pantryTrains.Contains(obj.TrainNumber))
                                            {
                                                obj.Pantry = "1";
                                            }

                                            obj.TravelTime = section.ChildNodes[12].InnerText.Trim();
                                            obj.Distance = section.ChildNodes[17].InnerText.Trim();
                                            obj.Speed = section.ChildNodes[18].InnerText.Trim();

                                            var at = GetstationCodeFrom;
                                            var at1 = GetstationCodeTo;
                                            // The fare query normally spans the requested
                                            // stations. When the row shows different end stations,
                                            // their text is run through GetStationCode and used
                                            // instead, so fares match the stations the row lists.
                                            if (section.ChildNodes[4].InnerText.Trim() != GetstationCodeFrom)
                                            {
                                                at = GetStationCode(section.ChildNodes[4].InnerText.Trim());
                                            }
                                            if (section.ChildNodes[8].InnerText.Trim() != GetstationCodeTo)
                                            {
                                                at1 = GetStationCode(section.ChildNodes[8].InnerText.Trim());
                                            }
                                            // Third request for this row: the fare summary for
                                            // this train code between at and at1. Only its
                                            // acctable table is read.
                                            var arrivals1 = RailPost.PostData($"http://indiarailinfo.com/tsumm?t={TrainCode}&ofs={at}&fs={at}&fsgap=0&ots={at1}&ts={at1}&tsgap=0&acc=0&quota=0&ft=undefined&xs=undefined&daynum=undefined", "", "", "", "GET");
                                            
                                            HtmlAgilityPack.HtmlDocument doc2 = new HtmlAgilityPack.HtmlDocument();
                                            doc2.LoadHtml(arrivals1);
                                            var dtls5 = doc2.DocumentNode.SelectSingleNode("//table[@class='acctable']");
                                            if (dtls5 != null && dtls5.SelectNodes("tr").Count > 3)
                                            {
                                                // Row index 2 of acctable holds the class headers
                                                // (th), and row index 3 holds the matching fare
                                                // cells at the same positions.
                                                var ChidNode = dtls5.SelectNodes("tr")[2];
                                                if (ChidNode != null)
                                                {
                                                    List<ClassnFare> chkh = new List<ClassnFare>();
                                                    string availableclasses = "";
                                                    // The last two header cells are skipped by the "- 2"
                                                    // bound, and a "Date" header is skipped inside. Each
                                                    // remaining header becomes a ClassnFare whose class
                                                    // name is mapped through GetClasses.
                                                    for (var m = 0; m < ChidNode.SelectNodes("th").Count() - 2; m++)
                                                    {
                                                        ClassnFare clsfair = new ClassnFare();
                                                        if (ChidNode.SelectNodes("th")[m].InnerText.Trim() != "Date")
                                                        {
                                                            clsfair.TrainAvailableClasses = GetClasses(ChidNode.SelectNodes("th")[m].InnerText.Trim());
                                                            // Each class is prefixed with a comma, so the string
                                                            // always starts with one. If GetClasses returns SL
                                                            // then 3A, the string is ",SL,3A".
                                                            availableclasses = availableclasses + "," + GetClasses(ChidNode.SelectNodes("th")[m].InnerText.Trim());
                                                            // The fare text has &nbsp; turned into '^' and the
                                                            // part after the first '^' is taken. "A&nbsp;455"
                                                            // becomes "A^455", which gives "455". A cell without
                                                            // &nbsp; has no index 1 and throws, which returns 3.
                                                            clsfair.Fare = dtls5.SelectNodes("tr")[3].ChildNodes[m].InnerText.Replace("&nbsp;", "^").Split('^')[1];

                                                            chkh.Add(clsfair);
                                                        }
                                                    }
                                                    obj.ClassList = chkh;

                                                    // IsOnlyPassenger is set only when the whole class
                                                    // string is exactly four characters long and
                                                    // contains "GEN".
                                                    if (availableclasses.Length == 4 && availableclasses.Contains("GEN"))
                                                    {
                                                        obj.IsOnlyPassenger = true;
                                                    }

                                                    // "GEN," is dropped and stray edge commas are
                                                    // trimmed, so ",GEN,SL,3A" becomes "SL,3A".
                                                    obj.TrainAvailableClasses = availableclasses.Replace("GEN,", "").TrimStart(',').TrimEnd(',');
                                                }
                                            }
                                        }
                                        Trainsnew.Add(obj);
                                    }
                                }
                            }
                        }
                        // The success payload stamps SyncDate at UTC plus 330 minutes (5 h 30 m),
                        // formatted as day-month-year with 24-hour time. The detail method uses
                        // the same stamp.
                        if (Trainsnew != null)
                        {
                            response.Content = new StringContent(
                                JsonConvert.SerializeObject(
                                    new GenericSuccess
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = Trainsnew,
                                        SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                    }
                                ));
                        }
                        else
                        {
                            chk = 1;
                        }
                    }
                    else
                    {
                        chk = 1;
                    }
                }
                else
                {
                    chk = 1;
                }
            }
            catch (Exception ex)
            {
                chk = 3;
            }

            // Nothing above is awaited, so the method runs synchronously on the caller's thread.
            // Task.FromResult only wraps the already-known status.
            return await Task.FromResult(chk);
        }

        /// <summary>
        /// Builds one train's details and route from either a direct train code ("trncode") or a
        /// train number ("trnno"), then writes the result to response. It returns 0 after writing,
        /// 1 when the schedule table is absent, 2 when div#Div is absent, and 3 on an exception.
        /// </summary>
        public async Task<int> GetTrainDetailAsync()
        {
            int chk = 0;
            string TrainCode = null;
            string TrainName = null;
            string GetstationCodeFrom = string.Empty;
            try
            {
                var No = owinForm["trnno"];
                var InputTrain = owinForm["trncode"];
                // Numbers listed in RouteTrains are redirected to one fixed train code and name.
                // That code then takes priority over whatever the form sent.
                if (RouteTrains.Contains(No))
                {
                    InputTrain = "22053";
                    TrainName = "Yesvantpur Weekly AC SF Express";
                }
                // A non-empty code, from the form or from the redirect above, is used directly,
                // and the number lookup below is skipped.
                if (!string.IsNullOrEmpty(InputTrain))
                {
                    TrainCode = InputTrain;
                }
                else if (!string.IsNullOrEmpty(No))
                {
                    // The list HTML comes from the form's "html" field when posted (URL-decoded),
                    // and otherwise from a request to the list page for this number. Only a result
                    // containing rowM1 rows is parsed.
                    string Html = owinForm["html"] != null ? WebUtility.UrlDecode(owinForm["html"].ToString()) : RailPost.PostData($"https://indiarailinfo.com/shtml/list.shtml?LappGetTrainList/{No}/0/0/0", "", "", "", "GET");
                    {
                        if (Html != "Error" && Html.Contains("rowM1"))
                        {
                            Html = Html.Replace("\n", "").Replace("\t", "");
                            var doc = new HtmlAgilityPack.HtmlDocument();
                            doc.LoadHtml(Html);
                            if (doc != null)
                            {
                                // Each rowM1 row holds code, number and name in its first three
                                // cells. The local Database lookup by number decides which row is
                                // chosen.
                                var getTr = doc.DocumentNode.SelectNodes("//tr[@class='rowM1']");
                                var Train = Database.GetTrainCode(No, "");
                                if (Train != null && Train.Count > 0)
                                {
                                    // With several local matches for the number, the first rowM1
                                    // row on the page is taken.
                                    if (Train.Count > 1)
                                    {
                                        if (string.IsNullOrEmpty(TrainCode))
                                        {
                                            HtmlNode getouter = doc.DocumentNode.SelectSingleNode("//tr[@class='rowM1']");
                                            if (getouter != null)
                                            {
                                                TrainCode = getouter.ChildNodes[0].InnerText.Trim();
                                                No = getouter.ChildNodes[1].InnerText.Trim();
                                                TrainName = getouter.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        
                                        // With exactly one local match, its stored TrainCode (or
                                        // "0" when null) is searched for in each row's text. There
                                        // is no break, so the last matching row wins.
                                        var code = Convert.ToString(Train.FirstOrDefault().TrainCode != null ? Train.FirstOrDefault().TrainCode : "0");

                                        if (getTr != null)
                                        {
                                            foreach (var getInner in getTr)
                                            {

                                                if (getInner.InnerText.Contains(code))
                                                {
                                                    TrainCode = getInner.ChildNodes[0].InnerText.Trim();
                                                    No = getInner.ChildNodes[1].InnerText.Trim();
                                                    // "- CANCELLED" is stripped from names so cancelled
                                                    // services keep their plain name.
                                                    TrainName = getInner.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                                                }
                                            }
                                        }
                                    }
                                }
                                // Fallback when no row was chosen above (no local match, or no row
                                // contained the stored code): the first rowM1 row is used.
                                if (string.IsNullOrEmpty(TrainCode))
                                {
                                    HtmlNode getouter = doc.DocumentNode.SelectSingleNode("//tr[@class='rowM1']");
                                    if (getouter != null)
                                    {
                                        TrainCode = getouter.ChildNodes[0].InnerText.Trim();
                                        No = getouter.ChildNodes[1].InnerText.Trim();
                                        TrainName = getouter.ChildNodes[2].InnerText.Replace("- CANCELLED", "").Trim();
                                    }
                                }

                            }
                        }
                    }
                }
                // Without a resolved code, the else branch still writes a Status=true response
                // with the message "No Train Found" and null Data, and returns 0.
                if (!string.IsNullOrEmpty(TrainCode))
                {
                    RouteObject obj = new RouteObject();
                    List<string> TrainClassNew = new List<string>();
                    var trainPageHtml = RailPost.PostData($"http://indiarailinfo.com/train/{TrainCode}", "", "", "", "GET");
                    trainPageHtml = trainPageHtml.Replace("\n", "").Replace("\t", "");

                    HtmlAgilityPack.HtmlDocument doc1 = new HtmlAgilityPack.HtmlDocument();
                    doc1.LoadHtml(trainPageHtml);
                    if (trainPageHtml != "Error" && doc1 != null)
                    {
                        // div#Div holds the summary tables. Without it nothing is written and the
                        // method returns 2.
                        var dtls14 = doc1.DocumentNode.SelectSingleNode("//div[@id='Div']");
                        if (dtls14 != null)
                        {
                            HtmlNode dtls42 = null;
                            if (dtls14.SelectSingleNode("div[3]/table/tr[4]/td[1]") != null)
                            {
                                dtls42 = dtls14.SelectSingleNode("div[3]/table/tr[4]/td[1]");
                            }
                            else
                            {
                                dtls42 = dtls14.SelectSingleNode("div[2]/table/tr[4]/td[1]");
                            }
                            if (dtls42 != null)
                            {

                                // Splitting on &nbsp; leaves each facility's marker at the end of
                                // the piece before its label. For "m1&nbsp;Pantry Car
                                // m2&nbsp;On-board Catering m3&nbsp;E-Catering", Cat[0] is "m1",
                                // Cat[1] ends with "m2" and Cat[2] ends with "m3". Each flag is
                                // "1" when its piece contains &#10003;.
                                string[] Cat = dtls42.InnerText.Split(new string[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                obj.Pantry = Cat[0].Contains("&#10003;") ? "1" : "0";
                                if (Cat.Length > 1)
                                {
                                    obj.BoardCatering = Cat[1].Contains("&#10003;") ? "1" : "0";
                                    obj.ECatering = Cat.Length > 2 && Cat[2].Contains("&#10003;") ? "1" : "0";
                                }
                                else
                                {
                                    // With a single piece, only the pantry flag can be read, so
                                    // the other two default to "0". When the cell itself is
                                    // missing, Pantry is left unset unless pantryTrains sets it
                                    // later.
                                    obj.BoardCatering = "0";
                                    obj.ECatering = "0";
                                }
                            }
                            else
                            {
                                obj.BoardCatering = "0";
                                obj.ECatering = "0";
                            }

                            HtmlNode dtls43 = null;
                            if (dtls14.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]") != null)
                            {
                                dtls43 = dtls14.SelectSingleNode("div[3]/table/tr[7]/td[1]/div[2]");
                            }
                            else
                            {
                                dtls43 = dtls14.SelectSingleNode("div[2]/table/tr[7]/td[1]/div[2]");
                            }

                            if (dtls43 != null)
                            {
                                foreach (var childNode in dtls43.ChildNodes)
                                {
                                    if (childNode.ChildNodes.Count >= 2)
                                    {
                                        string TrainClass = childNode.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                        TrainClassNew.Add(TrainClass);
                                    }
                                }
                            }

                            // Coach names are joined with commas and no trailing comma, unlike
                            // RunsOn.
                            obj.Coaches = string.Join(",", TrainClassNew);

                            obj.TrainNumber = No;
                            obj.TrainName = TrainName;


                            var getsource = doc1.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']");
                            if (getsource != null)
                            {
                                // The second row of the listingcapsulehalf table holds duration,
                                // distance and speed in one cell, separated by four &nbsp; in a
                                // row.
                                var getchild = getsource.SelectNodes("table/tr")[1];
                                if (getchild != null && getchild.ChildNodes.Count > 0)
                                {
                                    string[] getTimes = getchild.ChildNodes[0].InnerText.Split(new string[] { "&nbsp;&nbsp;&nbsp;&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                    // Each part is read after its first ':'. A duration of " 12h
                                    // 30m" becomes "12.30", distance "1450 km" becomes "1450", and
                                    // speed "58 km/hr" becomes "58". A value is left empty when
                                    // there are too few parts.
                                    obj.TotalTime = getTimes.Length > 1 ? getTimes[0].Split(':')[1].Replace("h ", ".").Replace("m", "").Trim() : "";
                                    obj.Distance = getTimes.Length > 2 ? getTimes[2].Split(':')[1].Replace("km", "").Trim() : "";
                                    obj.Speed = getTimes.Length > 3 ? getTimes[3].Split(':')[1].Replace("km/hr", "").Trim() : "";
                                }
                                // The fourth row has three cells: type and group, then source,
                                // then destination.
                                var getchild1 = getsource.SelectNodes("table/tr")[3];
                                if (getchild1 != null)
                                {
                                    var dvet1 = getchild1.SelectNodes("td")[0];
                                    var dvet2 = getchild1.SelectNodes("td")[1];
                                    var dvet3 = getchild1.SelectNodes("td")[2];
                                    obj.TrainType = dvet1.InnerText.Split(':')[1].Trim().Replace("Zone", "");
                                    // The XPath starts with "//", so it matches the first
                                    // deparrgrid table anywhere in the document, not only inside
                                    // dvet3. Day letters are mapped to Y/N exactly as in the list
                                    // method, but without Trim.
                                    obj.RunsOn = dvet3.SelectSingleNode("//table[@class='deparrgrid']").InnerText.Replace("&#160;", "N").Replace("S", "Y").Replace("M", "Y").Replace("T", "Y").Replace("W", "Y").Replace("F", "Y");
                                    char[] atCharm = obj.RunsOn.ToArray();
                                    var nm1 = atCharm.Length - 1;
                                    var hlder = atCharm[0];
                                    // Same left rotation and weekday mapping as the list method,
                                    // e.g. "YNNNNNY" becomes "N,N,N,N,N,Y,Y,". Runsday here is not
                                    // trimmed.
                                    for (int q = 0; q < nm1; q++)
                                    {
                                        atCharm[q] = atCharm[q + 1];
                                    }
                                    atCharm[nm1] = hlder;
                                    string RunsOn = null;
                                    string Runsday = "";
                                    for (int a = 0; a < atCharm.Length; a++)
                                    {
                                        RunsOn = RunsOn + atCharm[a].ToString() + ",";
                                        if (atCharm[a] == 'Y' && a <= 6)
                                        {
                                            Runsday = Runsday + Enums.GetDescription((Enums.Weekday)a);
                                        }
                                    }
                                    obj.RunsOn = RunsOn;
                                    obj.Runsday = Runsday;
                                    // The link text has the form "CODE/Name", so part [0] is the
                                    // station code and part [1] is the name.
                                    obj.SourceStation = dvet2.Element("a").InnerText.Split('/')[1];
                                    obj.SourceStationCode = dvet2.Element("a").InnerText.Split('/')[0];
                                    obj.DestinationStation = dvet3.Element("a").InnerText.Split('/')[1];
                                    obj.DestinationStationCode = dvet3.Element("a").InnerText.Split('/')[0];
                                    obj.DepartureTime = dvet2.Element("span").InnerText;
                                    // The arrival text is cut at the first '+', so "06:10 +1"
                                    // becomes "06:10".
                                    obj.ArrivalTime = dvet3.Element("span").InnerText.Split('+')[0].Trim();

                                    if (pantryTrains.Contains(obj.TrainNumber))
                                    {
                                        obj.Pantry = "1";
                                    }

                                    // TrainGroup is the text after the first ':' in the first
                                    // child of the first cell, while TrainType is read from the
                                    // whole cell's text.
                                    obj.TrainGroup = getchild1.SelectNodes("td")[0].FirstChild.InnerText.Split(':')[1].Trim();

                                    HtmlNode dh18 = null;
                                    if (dtls14.SelectSingleNode("div[3]/table") == null)
                                    {
                                        dh18 = dtls14.SelectSingleNode("div[2]/table");
                                    }
                                    else
                                    {
                                        dh18 = dtls14.SelectSingleNode("div[3]/table");
                                    }
                                    obj.SpecialInfo = "";
                                    // SpecialInfo stays empty unless the last child of the summary
                                    // table mentions "Limited Run Train". That text is split on
                                    // ':'.
                                    if (dh18 != null && dh18.LastChild.InnerText != null && dh18.LastChild.InnerText.Contains("Limited Run Train"))
                                    {
                                        string[] LimitedTrainInfo = dh18.LastChild.InnerText.Split(':');
                                        if (LimitedTrainInfo.Length > 2)
                                        {
                                            // With three or more parts, the text before "from" in
                                            // part 1 and before "at" in part 2 are combined.
                                            // "Limited Run Train: A from X: B at Y" gives roughly
                                            // "A to B".
                                            string startFrom = LimitedTrainInfo[1].Trim();
                                            string EndAt = LimitedTrainInfo[2].Trim();
                                            if (startFrom.IndexOf("from") > 0 && EndAt.IndexOf("at") > 0)
                                            {
                                                obj.SpecialInfo = startFrom.Substring(0, startFrom.IndexOf("from")) + "  to " + EndAt.Substring(0, EndAt.IndexOf("at"));
                                            }
                                        }
                                        // This check also passes whenever the one above did. If
                                        // part 1 contains "at" after its start, the "Till …" text
                                        // replaces the range text. For "A from X" it does not, so
                                        // the range is kept.
                                        if (LimitedTrainInfo.Length > 1)
                                        {
                                            string EndAt = LimitedTrainInfo[1];
                                            if (EndAt.IndexOf("at") > 0)
                                            {
                                                obj.SpecialInfo = "Till " + EndAt.Substring(0, EndAt.IndexOf("at"));
                                            }
                                        }
                                    }
                                }
                            }

                            int counter = 0;

                            // The stop-by-stop schedule is the newschtable table, one darkrow per
                            // stop. Without this table the method returns 1 and writes nothing.
                            var dh12 = doc1.DocumentNode.SelectSingleNode("//table[@class='newschtable']");
                            if (dh12 != null)
                            {
                                var Rows = dh12.SelectNodes("tr[@class='darkrow']");
                                List<RouteListObjects> chk1 = new List<RouteListObjects>();
                                if (Rows != null && Rows.Count > 0)
                                {
                                    foreach (var Row in Rows)
                                    {
                                        // SerialNumber is the 1-based stop position counted from
                                        // darkrows only.
                                        counter++;
                                        RouteListObjects chk3 = new RouteListObjects();
                                        chk3.SerialNumber = counter.ToString();
                                        chk3.StationCode = Row.ChildNodes[2].InnerText;
                                        chk3.StationName = Row.ChildNodes[3].InnerText.Replace("&raquo;", "").Replace("&bull;", "");
                                        // The first stop gets "Start" as its arrival and the last
                                        // gets "End" as its departure, both with zero halt. A
                                        // single-row route takes the first branch only, so it
                                        // shows "Start" and a real departure.
                                        if (counter == 1)
                                        {
                                            chk3.ArrivalTime = "Start";
                                            chk3.DepartureTime = Row.ChildNodes[8].InnerText.Replace('.', ':');
                                            chk3.HaltTime = "0";
                                        }
                                        else if (counter == Rows.Count)
                                        {
                                            chk3.ArrivalTime = Row.ChildNodes[6].InnerText.Replace('.', ':');
                                            chk3.DepartureTime = "End";
                                            chk3.HaltTime = "0";
                                        }
                                        else
                                        {
                                            chk3.ArrivalTime = Row.ChildNodes[6].InnerText.Replace('.', ':');
                                            chk3.DepartureTime = Row.ChildNodes[8].InnerText.Replace('.', ':');
                                            // Times use ':' instead of '.', so "06.10" becomes
                                            // "06:10". The halt has its 'm' removed, so "5m"
                                            // becomes "5".
                                            chk3.HaltTime = Row.ChildNodes[10].InnerText.Replace('.', ':').Replace("m", "");
                                        }
                                        // Optional columns are read only when the row has enough
                                        // cells. Otherwise they are empty strings.
                                        chk3.Distance = Row.ChildNodes.Count > 13 ? Row.ChildNodes[13].InnerText : "";
                                        chk3.PlatForm = Row.ChildNodes.Count > 11 ? Row.ChildNodes[11].InnerText : "";
                                        chk3.AvgDelay = Row.ChildNodes.Count > 7 ? Row.ChildNodes[7].InnerText : "";
                                        chk3.Days = Row.ChildNodes.Count > 12 ? Row.ChildNodes[12].InnerText : "";
                                        chk1.Add(chk3);
                                        GetstationCodeFrom = GetstationCodeFrom + chk3.StationCode + ",";
                                    }
                                    if (chk1 != null)
                                    {
                                        var passData = Database.GetStationByCodes(GetstationCodeFrom.TrimEnd(','));
                                        // Route entries are paired with station records by
                                        // StationCode. The join's result selector copies Latitude
                                        // and Longitude onto each matched entry, and ToList forces
                                        // the deferred join to run.
                                        var test2 = chk1.Join(passData, d => d.StationCode, s => s.StationCode, (d, s) => { d.Lattitude = s.Latitude; d.Longitude = s.Longitude; return d; }).ToList();
                                    }
                                    obj.RouteListObjectsList = chk1;

                                    if (obj != null)
                                    {
                                        response.Content = new StringContent(
                                        JsonConvert.SerializeObject(
                                            new GenericSuccess
                                            {
                                                Status = true,
                                                Message = "Success",
                                                Data = obj,
                                                SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                            }
                                        ));
                                    }
                                    else
                                    {
                                        chk = 1;
                                    }
                                }
                            }
                            else
                            {
                                chk = 1;
                            }
                        }
                        else
                        {
                            // Status 2 means the train page loaded but lacked div#Div. It differs
                            // from 1, which means the schedule table was missing.
                            chk = 2;
                        }
                    }
                    else
                    {
                        // The train page could not be fetched.
                        chk = 2;
                    }
                }
                else
                {
                    response.Content = new StringContent(
                                    JsonConvert.SerializeObject(
                                        new GenericSuccess
                                        {
                                            Status = true,
                                            Message = "No Train Found",
                                            Data = null,
                                            SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                        }
                                    ));
                }
            }
            catch (Exception ex)
            {
                chk = 3;
            }
            // As in the list method, nothing is awaited, so the status is returned synchronously
            // inside a completed task.
            return await Task.FromResult(chk);
        }
    }
}
