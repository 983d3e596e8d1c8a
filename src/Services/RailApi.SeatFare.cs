/*
 * Answers three rail enquiries for the app: seat availability, fares with optional concession
 * discounts, and trains matching a name. Each method reads its inputs from the shared `owinForm`
 * collection. It uses page HTML passed in the form, or posts a built query to the public rail
 * enquiry site. It then strips whitespace between tags, loads the page with HtmlAgilityPack and
 * maps cells to model objects by fixed column position. On success it writes a serialized
 * `GenericSuccess` into the shared `response.Content` and returns 0; otherwise it returns 1 (no
 * data and no message), 2 (error page) or 3 (any exception).
 */
using HtmlAgilityPack;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using RailApp.Helpers;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Builds an availability result from two `table_border` tables: the first gives the train
        /// header row and the second gives class headings and one row per date. The returned int is
        /// the status code; the JSON is delivered only through `response.Content`.
        /// </summary>
        public async Task<int> ProcessSeatAvailability()
        {
            // Stays 0 on every path that sets `response.Content`; other paths change it before the
            // final return.
            int returnvalue = 0;
            try
            {
                // Day and month come from the `lccp_`-prefixed key first, then the plain key. If
                // neither is present or the value is empty, they fall back to the current time
                // shifted 330 minutes (5 h 30 min) ahead of UTC.
                string day, month;

                if (owinForm["lccp_day"] == null)
                {
                    if (owinForm["day"] == null)
                        day = DateTime.UtcNow.AddMinutes(330).Day.ToString();
                    else
                        day = owinForm["day"];
                }
                else
                    day = owinForm["lccp_day"];
                if (!string.IsNullOrEmpty(day))
                    day = day;
                else
                    day = DateTime.UtcNow.AddMinutes(330).Day.ToString();

                if (owinForm["lccp_month"] == null)
                {
                    if (owinForm["month"] == null)
                        month = DateTime.UtcNow.AddMinutes(330).Month.ToString();
                    else
                        month = owinForm["month"];
                }
                else
                    month = owinForm["lccp_month"];
                if (!string.IsNullOrEmpty(month))
                    month = month;
                else
                    month = DateTime.UtcNow.AddMinutes(330).Month.ToString();

                // `int.Parse` throws on a non-numeric month, which ends in the catch with status
                // 3.
                var seatMonth = int.Parse(month);

                // Moves the year forward when the requested month is more than four months behind
                // the current one. For example, current month 11 and requested month 2 gives 2 <
                // 7, so next year; requested month 8 keeps this year. A form `year` value
                // overrides the result.
                var year = DateTime.UtcNow.AddMinutes(330).Year;
                var currentMonth = DateTime.UtcNow.AddMinutes(330).Month;
                if (currentMonth > 4)
                    if (seatMonth < (currentMonth - 4))
                        year = year + 1;

                year = !string.IsNullOrEmpty(owinForm["year"]) ? int.Parse(owinForm["year"]) : year;

                string trainNumber, sourceStationCode, destinationStationCode, quotaCode, classCode;

                // Each field prefers its `lccp_` key and otherwise takes the plain key. If both
                // are absent the value is null, and string concatenation below then inserts
                // nothing for it.
                trainNumber = (owinForm["lccp_trnno"] != null) ? owinForm["lccp_trnno"] : owinForm["trnno"];
                sourceStationCode = (owinForm["lccp_srccode"] != null) ? owinForm["lccp_srccode"] : owinForm["srccode"];
                destinationStationCode = (owinForm["lccp_dstncode"] != null) ? owinForm["lccp_dstncode"] : owinForm["dstncode"];
                quotaCode = (owinForm["lccp_quota"] != null) ? owinForm["lccp_quota"] : owinForm["quota"];
                classCode = (owinForm["lccp_class1"] != null) ? owinForm["lccp_class1"] : owinForm["classopt"];

                // The query asks for a single class: the remaining class slots and the class
                // option are all sent as `ZZ`.
                var upd = "lccp_trnno=" + trainNumber + "&lccp_day=" + day + "&lccp_month=" + month + "&lccp_srccode=" + sourceStationCode + "&lccp_dstncode=" + destinationStationCode + "&lccp_class1=" + classCode + "&lccp_quota=" + quotaCode + "&lccp_class2=ZZ&lccp_class3=ZZ&lccp_class4=ZZ&lccp_class5=ZZ&lccp_class6=ZZ&lccp_class7=ZZ&lccp_classopt=ZZ&submit=Please+Wait...";

                // HTML supplied by the caller is URL-decoded and used directly. A missing or empty
                // value becomes the sentinel `Error`, which triggers a live post below.
                string html_in = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(((object)owinForm["html"]).ToString()) : "Error";
                // Only the sentinel values `Empty` and `Error`, bare or wrapped in double quotes,
                // cause a post to the availability form endpoint. Any other supplied HTML skips
                // the network.
                if (html_in == "\"Empty\"" || html_in == "Empty" || html_in == "\"Error\"" || html_in == "Error")
                    html_in = RailPost.PostData("http://www.indianrail.gov.in/cgi_bin/inet_accavl_cgi_10251.cgi", "http://www.indianrail.gov.in/seat_Avail.html",
                        "www.indianrail.gov.in", "http://www.indianrail.gov.in", "POST", upd);
                // A page equal to `Error` or carrying an Error title gives status 2 without
                // parsing.
                if (html_in != "Error" && !html_in.Contains("<head><title>Error</title></head>"))
                {
                    // Removes whitespace on both sides of every tag, so `<td> 12 </td>` becomes
                    // `<td>12</td>`. Without this, HtmlAgilityPack keeps whitespace text nodes as
                    // children, and the fixed `ChildNodes[n]` indices below would point at them.
                    html_in = Regex.Replace(html_in, @"\s*(<[^>]+>)\s*", @"$1", RegexOptions.Singleline);
                    // Turns a doubled row opening into close-then-open, so each row parses as its
                    // own `tr` rather than nesting inside the previous one.
                    html_in = html_in.Replace("<TR><TR>", "</TR><TR>");
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(html_in);
                    if (html_in != "Error")
                    {
                        if (doc != null)
                        {
                            AvailabilityObject avObject = null;
                            var tables = doc.DocumentNode.SelectNodes("//table[@class='table_border']");
                            // At least two `table_border` tables are needed. With fewer,
                            // `avObject` stays null and the method falls through to the `h2`
                            // message path.
                            if (tables != null && tables.Count > 1)
                            {
                                HtmlNode table1 = tables[0];
                                HtmlNode table2 = tables[1];
                                avObject = new AvailabilityObject();
                                avObject.availabilityListObjects = new List<AvailabilityListObject>();
                                int i = 0;
                                string c_1 = "", c_2 = "";
                                // If the second table has rows but the first has at most one,
                                // `avObject` still exists with an empty list and no header fields,
                                // and it is returned as a success.
                                if (table2.Descendants("tr").Count() > 0)
                                {
                                    if (table1.Descendants("tr").Count() > 1)
                                    {
                                        foreach (HtmlNode row in table2.Descendants("tr"))
                                        {
                                            // The counter advances for every row, even rows
                                            // skipped for having two or fewer cells, so only the
                                            // first row in document order can be taken as the
                                            // heading row.
                                            i++;
                                            if (row.ChildNodes.Count > 2)
                                            {
                                                if (i == 1)
                                                {
                                                    // The first row's third and fourth cells are the
                                                    // class headings. A hyphen in the second heading
                                                    // gets a trailing space, so `A-B` becomes `A- B`.
                                                    c_1 = row.ChildNodes[2].InnerText.Trim();
                                                    if (row.ChildNodes.Count > 3)
                                                        c_2 = row.ChildNodes[3].InnerText.Trim().Replace("-", "- ");
                                                }
                                                else
                                                {
                                                    // Every later row with at least three cells becomes
                                                    // one entry: serial, date and first status by
                                                    // position.
                                                    AvailabilityListObject avaItems = new AvailabilityListObject();
                                                    avaItems.TrainSerialNumber = row.ChildNodes[0].InnerText.Trim();
                                                    avaItems.TrainDateOfDeparture = row.ChildNodes[1].InnerText.Trim();
                                                    avaItems.TrainStatus = row.ChildNodes[2].InnerText.Trim();
                                                    // A row with only three cells gets the literal `Not
                                                    // Applicable` as its second status.
                                                    if (row.ChildNodes.Count > 3)
                                                        avaItems.SecondTrainStatus = row.ChildNodes[3].InnerText.Trim();
                                                    else
                                                        avaItems.SecondTrainStatus = "Not Applicable";
                                                    avObject.availabilityListObjects.Add(avaItems);
                                                }
                                            }
                                        }
                                        // Row index 1 skips the header row; the guard `Count() >
                                        // 1` above ensures `ElementAt(1)` exists.
                                        HtmlNode table1Tr = table1.Descendants("tr").ElementAt(1);
                                        // The header row must have at least five cells. Cells 0
                                        // and 1 are joined with a space as the train number, and
                                        // cells 3 and 4 are source and destination; cell 2 is not
                                        // read.
                                        if (table1Tr != null && table1Tr.ChildNodes.Count > 4)
                                        {
                                            avObject.TrainNumber = table1Tr.ChildNodes[0].InnerText.Trim() + " " + table1Tr.ChildNodes[1].InnerText.Trim();
                                            avObject.Source = table1Tr.ChildNodes[3].InnerText.Trim();
                                            avObject.Destination = table1Tr.ChildNodes[4].InnerText.Trim();
                                            // The quota text comes from cell 5 when present, with
                                            // ` (Change Quota)` appended.
                                            if (table1Tr.ChildNodes.Count > 5)
                                                avObject.TrainQuota = table1Tr.ChildNodes[5].InnerText.Trim() + " (Change Quota)";
                                            else
                                                avObject.TrainQuota = "";
                                            // If the requested quota code parses as `Enums.Quota`
                                            // (case-insensitive, and numeric strings also parse),
                                            // the text from `Enums.GetDescription` replaces the
                                            // page's quota cell.
                                            if (Enum.TryParse(quotaCode, true, out Enums.Quota quotaCode1))
                                                avObject.TrainQuota = Enums.GetDescription(quotaCode1) + " (Change Quota)";
                                            avObject.ClassOne = c_1;
                                            avObject.ClassTwo = c_2;
                                        }
                                    }
                                }
                            }
                            // A non-null `avObject` is reported as success even when its list is
                            // empty.
                            if (avObject != null)
                            {
                                // `SyncDate` is the current time shifted 330 minutes ahead of UTC,
                                // in `dd-MM-yyyy HH:mm:ss` form.
                                var current_time = DateTime.UtcNow.AddMinutes(330);
                                var jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = avObject,
                                    SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                // `response` is shared with the rest of the class, and this
                                // assignment is what the caller reads.
                                response.Content = new StringContent(jsonData);

                                if (!string.IsNullOrEmpty(avObject.TrainNumber))
                                {
                                    avObject.TrainNumber = avObject.TrainNumber + "*";
                                    jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = avObject,
                                        SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                                return await Task.FromResult(returnvalue);
                            }
                            else
                            {
                                // When no availability tables are found, the first `h2` heading is
                                // taken as the site's message and returned lowercased and trimmed
                                // with `Status = true`.
                                HtmlNode node = doc.DocumentNode.SelectSingleNode("//h2");
                                if (node != null)
                                {
                                    var current_time = DateTime.UtcNow.AddMinutes(330);
                                    var current_message = node.InnerText.ToLower().Trim();
                                    var jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = true,
                                        Message = current_message,
                                        SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                    response.Content = new StringContent(jsonData);

                                    if (!string.IsNullOrEmpty(current_message))
                                    {
                                        if (current_message != "Success")
                                        {
                                            current_message = current_message + "*";
                                            jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                            {
                                                Status = true,
                                                Message = current_message,
                                                SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                            });
                                        }
                                    }
                                    return await Task.FromResult(returnvalue);
                                }
                                else
                                    returnvalue = 1;
                            }
                        }
                        else
                            returnvalue = 1;
                    }
                }
                else
                    returnvalue = 2; /* PAGE NOT FOUND */
            }
            catch (Exception e)
            {
                // Any exception, such as a bad month, a failed post or a cell index out of range,
                // gives status 3 without touching `response.Content`.
                returnvalue = 3;
            }
            // Every path runs synchronously; awaiting `Task.FromResult` just returns the
            // already-known code.
            return await Task.FromResult(returnvalue);
        }

        /// <summary>
        /// Builds a fare result from three `table_border` tables: train header, day and distance,
        /// and fare breakdown rows. Status codes and the JSON hand-off work as in the availability
        /// method.
        /// </summary>
        public async Task<int> ProcessFareEnquiry()
        {
            int returnvalue = 0;
            try
            {
                // The value of `RailConcessionCheck` is used only as a switch: a value above zero
                // allows the concession recalculation below.
                var conn = RailConcessionCheck;

                string day, month;
                if (owinForm["lccp_day"] == null)
                {
                    if (owinForm["day"] == null)
                        day = DateTime.UtcNow.AddMinutes(330).Day.ToString();
                    else
                        day = owinForm["day"];
                }
                else
                    day = owinForm["lccp_day"];
                if (!string.IsNullOrEmpty(day))
                    day = day;
                else
                    day = DateTime.UtcNow.AddMinutes(330).Day.ToString();

                if (owinForm["lccp_month"] == null)
                {
                    if (owinForm["month"] == null)
                        month = DateTime.UtcNow.AddMinutes(330).Month.ToString();
                    else
                        month = owinForm["month"];
                }
                else
                    month = owinForm["lccp_month"];
                if (!string.IsNullOrEmpty(month))
                    month = month;
                else
                    month = DateTime.UtcNow.AddMinutes(330).Month.ToString();

                // As in the availability method, a non-numeric month throws and yields status 3.
                // The year rule below is the same four-month rollover.
                var seatMonth = int.Parse(month);

                var year = DateTime.UtcNow.AddMinutes(330).Year;
                var currentMonth = DateTime.UtcNow.AddMinutes(330).Month;
                if (currentMonth > 4)
                    if (seatMonth < (currentMonth - 4))
                        year = year + 1;

                year = !string.IsNullOrEmpty(owinForm["year"]) ? int.Parse(owinForm["year"]) : year;

                string trainNumber, sourceStationCode, destinationStationCode, classCode, quotaCode, concessionCode;
                int age;

                trainNumber = (owinForm["lccp_trnno"] != null) ? owinForm["lccp_trnno"] : owinForm["trnno"];
                sourceStationCode = (owinForm["lccp_srccode"] != null) ? owinForm["lccp_srccode"] : owinForm["srccode"];
                destinationStationCode = (owinForm["lccp_dstncode"] != null) ? owinForm["lccp_dstncode"] : owinForm["dstncode"];
                classCode = (owinForm["lccp_classopt"] != null) ? owinForm["lccp_classopt"] : owinForm["classopt"];
                // Quota is taken from `lccp_frclass1`, then `quota`, then `frclass1`, in that
                // order.
                quotaCode = (owinForm["lccp_frclass1"] != null) ? owinForm["lccp_frclass1"] : (owinForm["quota"] != null) ? owinForm["quota"] : owinForm["frclass1"];
                // Age defaults to 30 when neither age key is present. `Convert.ToInt32` throws on
                // non-numeric text, giving status 3.
                age = (owinForm["lccp_age"] != null) ? Convert.ToInt32(owinForm["lccp_age"]) : (owinForm["age"] != null) ? Convert.ToInt32(owinForm["age"]) : 30; 
                // Concession defaults to the name of `Enums.Concession.NONE`. With the default age
                // of 30 this leaves the fare unchanged.
                concessionCode = (owinForm["lccp_conc"] != null) ? owinForm["lccp_conc"] : (owinForm["conc"] != null) ? owinForm["conc"] : Enums.Concession.NONE.ToString(); 

                // Only the first fare class slot carries the requested quota; slots 2 to 7 are
                // sent as `ZZ`, and the en-route and via codes as `None`.
                string update = "lccp_trnno=" + trainNumber + "&lccp_day=" + day +
                    "&lccp_month=" + month + "&lccp_frclass1=" + quotaCode + "&lccp_srccode=" + sourceStationCode +
                    "&lccp_dstncode=" + destinationStationCode + "&lccp_classopt=" + classCode +
                    "&lccp_age=" + age + "&lccp_conc=" + concessionCode +
                    "&lccp_enrtcode=None&lccp_viacode=None&lccp_frclass2=ZZ&lccp_frclass3=ZZ&lccp_frclass4=ZZ&lccp_frclass5=ZZ&lccp_frclass6=ZZ&lccp_frclass7=ZZ&lccp_disp_avl_flg=1&getIt=Get+Fare";

                // Supplied HTML and the `Empty` or `Error` sentinels are handled exactly as in the
                // availability method, but the post goes to the fare enquiry endpoint.
                string html_in = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(((object)owinForm["html"]).ToString()) : "Error";
                if (html_in == "\"Empty\"" || html_in == "Empty" || html_in == "\"Error\"" || html_in == "Error")
                    html_in = RailPost.PostData("http://www.indianrail.gov.in/cgi_bin/inet_frenq_cgi.cgi", "http://www.indianrail.gov.in/fare_Enq.html",
                        "www.indianrail.gov.in", "http://www.indianrail.gov.in", "POST", update);
                if (html_in != "Error" && !html_in.Contains("<head><title>Error</title></head>"))
                {
                    // The same whitespace stripping keeps fixed cell indices valid. No doubled-row
                    // rewrite is applied here.
                    html_in = Regex.Replace(html_in, @"\s*(<[^>]+>)\s*", @"$1", RegexOptions.Singleline);
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(html_in);
                    if (doc != null)
                    {
                        FareEnquiryResultModel fareModel = null;
                        var tables = doc.DocumentNode.SelectNodes("//table[@class='table_border']");
                        // Three or more `table_border` tables are required; otherwise `fareModel`
                        // stays null and the `h2` message path is tried.
                        if (tables != null && tables.Count > 2)
                        {
                            fareModel = new FareEnquiryResultModel();

                            // Tables are used by position: 0 is the train header, 1 holds day and
                            // distance in its second row, and 2 holds the fare breakdown.
                            HtmlNode table1 = table1 = tables[0];
                            HtmlNode table2 = table2 = tables[1];
                            HtmlNode table3 = table3 = tables[2];

                            List<FareEnquiryResultListModel> fareModelList = new List<FareEnquiryResultListModel>();
                            string train_day = "";
                            string train_km = "";
                            string train_quota = "";
                            int i = 0;
                            // If the fare table has rows but either of the other tables has one
                            // row or fewer, `fareModel` is returned with no list and no header
                            // fields.
                            if (table3.Descendants("tr").Count() > 0)
                            {
                                if (table2.Descendants("tr").Count() > 1 && table1.Descendants("tr").Count() > 1)
                                {
                                    foreach (HtmlNode row in table3.Descendants("tr"))
                                    {
                                        i++;
                                        // Unlike the availability table, the first row is kept as
                                        // a list entry. Its right cell is also saved as
                                        // `train_quota`, for use in the quota text.
                                        if (row.ChildNodes.Count > 1)
                                        {
                                            if (i == 1)
                                            {
                                                train_quota = row.ChildNodes[1].InnerText.Trim();
                                            }

                                            // Cell text is stored untrimmed, as left label and
                                            // right value.
                                            FareEnquiryResultListModel feIteam = new FareEnquiryResultListModel();
                                            feIteam.LeftPart = row.ChildNodes[0].InnerText;
                                            feIteam.RightPart = row.ChildNodes[1].InnerText;
                                            fareModelList.Add(feIteam);
                                        }
                                    }

                                    // The discount is applied only when the concession switch is
                                    // on, and the person is over 50 or over 8 with a concession
                                    // other than `NONE` or `ZZZZZZ`. For example, age 5 with a
                                    // concession gets no discount.
                                    if (conn > 0)
                                    {
                                        if (age > 50 || (age > 8 && concessionCode != Enums.Concession.NONE.ToString() && concessionCode != Enums.Concession.ZZZZZZ.ToString()))
                                        {
                                            // More than two rows are needed, so that the second
                                            // row (base fare) and the last row (gross fare) are
                                            // different entries.
                                            if (fareModelList.Count > 2)
                                            {
                                                FareEnquiryResultListModel SRTModel = fareModelList[1];
                                                FareEnquiryResultListModel BSFModel = fareModelList[fareModelList.Count - 1];

                                                // Age overrides the requested concession: over 60
                                                // uses `SRCTNW`, over 50 uses `SRCTZN`, and
                                                // otherwise the requested code is used as sent.
                                                string concessionCode2 = concessionCode;
                                                if (age > 60)
                                                    concessionCode2 = Enums.Concession.SRCTNW.ToString();
                                                else if (age > 50)
                                                    concessionCode2 = Enums.Concession.SRCTZN.ToString();

                                                // The percentage is the integer from
                                                // `Enums.GetDescription` for the concession value.
                                                // `Enum.Parse` here is case-sensitive and throws on
                                                // an unknown code, giving status 3.
                                                int concessionFare = Convert.ToInt32(Enums.GetDescription((Enums.Concession)(int)Enum.Parse(typeof(Enums.Concession), concessionCode2)));
                                                // Both fare cells must be plain integers;
                                                // `Convert.ToInt32` throws otherwise, which ends in
                                                // status 3.
                                                int originalFare = Convert.ToInt32(SRTModel.RightPart);
                                                int originalGrossFare = Convert.ToInt32(BSFModel.RightPart);

                                                // Integer arithmetic: with a base fare of 500 and 40
                                                // percent, the result is 500 - 20000/100 = 300. Any
                                                // fraction of the discount is dropped.
                                                int discFare = originalFare - ((originalFare * concessionFare) / 100);
                                                SRTModel.RightPart = discFare.ToString();

                                                int discGrossFare = 0;
                                                // Only the base part of the gross fare is
                                                // discounted; the other charges are kept. For
                                                // example, gross 603 and base 500 gives 103 + 300 =
                                                // 403.
                                                discGrossFare = (originalGrossFare - originalFare) + discFare;

                                                // Rounds up to the next multiple of 5, so 403
                                                // becomes 405. A value already divisible by 5 is
                                                // unchanged.
                                                int mod = discGrossFare % 5;
                                                if (mod > 0)
                                                    discGrossFare = discGrossFare + (5 - mod);

                                                BSFModel.RightPart = discGrossFare.ToString();
                                            }
                                        }
                                    }

                                    // The list holds the rewritten base and gross values when a
                                    // discount was applied, and the page's values otherwise.
                                    fareModel.List = fareModelList;

                                    // Row index 1 of the second table is safe because of the
                                    // row-count guard above. Its cells 0 and 1 give the run day
                                    // and the distance.
                                    HtmlNode table2Tr = table2.Descendants("tr").ElementAt(1);
                                    if (table2Tr != null)
                                    {
                                        train_day = table2Tr.ChildNodes[0].InnerText.Trim();
                                        train_km = table2Tr.ChildNodes[1].InnerText.Trim();
                                    }

                                    // The header row needs at least five cells. The train number
                                    // text becomes number, name and run day, such as `12345 Name -
                                    // Mon`.
                                    HtmlNode table1Tr = table1.Descendants("tr").ElementAt(1);
                                    if (table1Tr != null)
                                    {
                                        if (table1Tr.ChildNodes.Count > 4)
                                        {
                                            if (table1Tr.ChildNodes.Count > 4)
                                            {
                                                fareModel.TrainNumber = table1Tr.ChildNodes[0].InnerText.Trim() + " " + table1Tr.ChildNodes[1].InnerText.Trim() + " - " + train_day;
                                                fareModel.Source = table1Tr.ChildNodes[3].InnerText.Trim();
                                                fareModel.Destination = table1Tr.ChildNodes[4].InnerText.Trim();
                                                fareModel.Distance = train_km + " kms";
                                                // Quota text is the page's cell 5 joined to the
                                                // first fare row's right cell. A requested code that
                                                // parses as `Enums.Quota` replaces the page part
                                                // with its description.
                                                if (table1Tr.ChildNodes.Count > 5)
                                                    fareModel.QuotaCode = table1Tr.ChildNodes[5].InnerText.Trim() + " - " + train_quota;
                                                else
                                                    fareModel.QuotaCode = "";
                                                if (Enum.TryParse(quotaCode, true, out Enums.Quota quotaCode1))
                                                    fareModel.QuotaCode = Enums.GetDescription(quotaCode1) + " - " + train_quota;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A non-null `fareModel` is reported as success even if its list or header
                        // fields were never filled.
                        if (fareModel != null)
                        {
                            var current_time = DateTime.UtcNow.AddMinutes(330);
                            var jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = "Success",
                                Data = fareModel,
                                SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            response.Content = new StringContent(jsonData);

                            if (!string.IsNullOrEmpty(fareModel.TrainNumber))
                            {
                                fareModel.TrainNumber = fareModel.TrainNumber + "*";
                                jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = fareModel,
                                    SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                            return await Task.FromResult(returnvalue);
                        }
                        else
                        {
                            // With no fare tables, the lowercased first `h2` text is returned as
                            // the message with `Status = true`. If there is no `h2`, the result is
                            // status 1.
                            HtmlNode node = doc.DocumentNode.SelectSingleNode("//h2");
                            if (node != null)
                            {
                                var current_time = DateTime.UtcNow.AddMinutes(330);
                                var current_message = node.InnerText.ToLower().Trim();
                                var jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = current_message,
                                    SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                response.Content = new StringContent(jsonData);

                                if (!string.IsNullOrEmpty(current_message))
                                {
                                    if (current_message != "Success")
                                    {
                                        current_message = current_message + "*";
                                        jsonData = JsonConvert.SerializeObject(new GenericSuccess()
                                        {
                                            Status = true,
                                            Message = current_message,
                                            SyncDate = current_time.ToString("dd-MM-yyyy HH:mm:ss")
                                        });
                                    }
                                }
                                return await Task.FromResult(returnvalue);
                            }
                            else
                                returnvalue = 1;
                        }
                    }
                    else
                        returnvalue = 1;
                }
                else
                    returnvalue = 2; /* PAGE NOT FOUND */
            }
            catch (Exception e)
            {
                // Exceptions from parsing, enum lookup or the post all give status 3, and
                // `response.Content` is left as it was.
                returnvalue = 3;
            }
            return await Task.FromResult(returnvalue);
        }

        /// <summary>
        /// Lists trains whose name matches the `trnname` form value, taken from a single
        /// `table_border_both` table. It uses the same status codes as the other two methods.
        /// </summary>
        public async Task<int> ProcessFindingRoute()
        {
            int returnvalue = 0;
            try
            {
                // `trnname` is required: a missing value makes `ToString` throw on a null
                // reference, giving status 3.
                string update = "lccp_trnname=" + ((object)owinForm["trnname"]).ToString() + "&getIt=" + "Get Schedule";
                // Any non-null `html` value, even empty, is decoded and used as the page. There is
                // no sentinel check here, so a live post happens only when the key is absent.
                string html_in = owinForm["html"] != null ? WebUtility.UrlDecode(((object)owinForm["html"]).ToString()) :
                    RailPost.PostData("http://www.indianrail.gov.in/cgi_bin/inet_trnnum_cgi.cgi", "http://www.indianrail.gov.in/train_Schedule.html",
                        "www.indianrail.gov.in", "http://www.indianrail.gov.in", "POST", update);

                // Only the exact text `Error` counts as a failed page here; an Error title is not
                // checked.
                if (html_in != "Error")
                {
                    // The same tag-whitespace stripping keeps the six fixed cell positions below
                    // aligned with real cells.
                    html_in = Regex.Replace(html_in, @"\s*(<[^>]+>)\s*", @"$1", RegexOptions.Singleline);
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(html_in);
                    if (doc != null)
                    {
                        List<SearchRouteScheduleTrainsObject> trains = new List<SearchRouteScheduleTrainsObject>();
                        // Only the first `table_border_both` table is read. If it is absent, the
                        // train list stays empty and the `h2` message path is used.
                        HtmlNode table = doc.DocumentNode.SelectSingleNode("//table[@class='table_border_both']");
                        if (table != null)
                        {
                            if (table.Descendants("tr").Count() > 0)
                            {
                                int i = 0;
                                foreach (HtmlNode row in table.Descendants("tr"))
                                {
                                    i++;
                                    // The first row is skipped as the column header.
                                    if (i > 1)
                                    {
                                        // Rows need at least six cells, in this order: number,
                                        // name, source, departure, destination and arrival.
                                        // Shorter rows are dropped.
                                        if (row.ChildNodes.Count > 5)
                                        {
                                            SearchRouteScheduleTrainsObject tobj = new SearchRouteScheduleTrainsObject();
                                            tobj.TrainNumber = row.ChildNodes[0].InnerText.Trim();
                                            tobj.TrainName = row.ChildNodes[1].InnerText.Trim();
                                            tobj.SourceStation = row.ChildNodes[2].InnerText.Trim();
                                            tobj.DepartureTime = row.ChildNodes[3].InnerText.Trim();
                                            tobj.DestinationStation = row.ChildNodes[4].InnerText.Trim();
                                            tobj.ArrivalTime = row.ChildNodes[5].InnerText.Trim();
                                            trains.Add(tobj);
                                        }
                                    }
                                }
                            }
                        }

                        // Success is returned only when at least one train row was parsed. An
                        // empty list goes to the message path instead of returning empty data.
                        if (trains.Count > 0)
                        {
                            response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = "Success",
                                Data = trains,
                                SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                            }));
                            return await Task.FromResult(returnvalue);
                        }
                        else
                        {
                            // The lowercased first `h2` text is returned as the message. With no
                            // heading the result is status 1 and `response.Content` is not set.
                            HtmlNode node = doc.DocumentNode.SelectSingleNode("//h2");
                            if (node != null)
                            {
                                response.Content = new StringContent(JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = node.InnerText.ToLower().Trim(),
                                    SyncDate = DateTime.UtcNow.AddMinutes(330).ToString("dd-MM-yyyy HH:mm:ss")
                                }));
                                return await Task.FromResult(returnvalue);
                            }
                            else
                                returnvalue = 1;
                        }
                    }
                    else
                        returnvalue = 1;
                }
                else
                    returnvalue = 2;
            }
            catch (Exception e)
            {
                // A missing train name, a failed post or a parse error all give status 3.
                returnvalue = 3;
            }
            // As in the other methods, the code is returned through an already completed task.
            return await Task.FromResult(returnvalue);
        }
    }
}
