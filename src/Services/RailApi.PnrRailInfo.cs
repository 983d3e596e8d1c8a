/*
 * Scrapes a railway information website to enrich a booking result with its train's route,
 * timings, platforms, halts, on-board services, berth names and coach positions.
 * GetPnrDatarailinfo first fetches the train list for the booked number. For each listed train it
 * then fetches a segment page for the boarding and destination codes and the train's full route
 * page, parsing both with HtmlAgilityPack by fixed XPath and child-node positions. Parsed values
 * collect in a RouteObject and a list of stops, are joined with station coordinates and berth
 * layouts read through Database and SqlOperation, and are copied onto the SearchResult. Empty
 * fields then get placeholder strings, and a failed fetch or a missing station code hands the same
 * result to GetPnrData.
 */
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using RailApp;
using RailApp.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Fills and returns the same SearchResult it receives. It reads result.Number, Date in
        /// dd-MM-yyyy form, FromStation, ToStation, Classs and StatusList, and writes most display
        /// fields. Every PostData call returns its body as a string, so the method blocks its
        /// caller through one list request plus up to two page requests per listed train.
        /// </summary>
        public SearchResult GetPnrDatarailinfo(SearchResult result)
        {
            try
            {
                // Starts true and is cleared only when the train list or the segment document
                // cannot be loaded, when a full route page has no stops table, or when a key
                // field ends up null. If it is false after parsing, GetPnrData is tried on the
                // same result.
                bool isSuccess = true;
                RouteObject route = new RouteObject();
                // TryParseExact writes DateTime.MinValue back when result.Date is not exactly in
                // dd-MM-yyyy form. The value is reused later for the boarding date and for the
                // arrival date arithmetic.
                DateTime dtOfJourney = DateTime.MinValue;
                DateTime.TryParseExact(result.Date, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtOfJourney);
                // The codes from GetStationCode are used only to build the segment page URL. The
                // raw FromStation and ToStation values are what get matched against the route
                // stops later.
                String source = GetStationCode(result.FromStation);
                String destination = GetStationCode(result.ToStation);
                String trainNumber = null;
                String trainNumberText = null;
                String trainName = null;
                // Read from the segment page header, but copied into result only when the boarding
                // or destination stop is found in the full route.
                String departurePlatform = "";
                String arrivalPlatform = "";
                // Accumulates a quoted, comma-separated list such as 'AB','CD', for the station
                // coordinate query. The trailing comma is trimmed before use.
                string stationCodes = string.Empty;
                // Requests the train list for the booked number. PostData reports a failed request
                // by returning the string "Error", which is checked below together with null.
                String pantryData = RailPost.PostData(string.Format("https://indiarailinfo.com/shtml/list.shtml?LappGetTrainList/{0}/0/0/0", result.Number),
                                  "", "", "",
                                  "GET", "", true, false, 90);


                if (pantryData != "Error" && pantryData != null)
                {
                    // Removing newlines and tabs stops HtmlAgilityPack from creating whitespace
                    // text nodes between cells. That keeps the ChildNodes indexes used in this
                    // method on the intended cells.
                    pantryData = pantryData.Replace("\n", "").Replace("\t", "");
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(pantryData);
                    if (doc != null)
                    {

                        // Each rowM1 row is one train. Its first three children are the train
                        // number used in URLs, the number text compared with result.Number, and
                        // the train name.
                        HtmlNodeCollection trainNodeList = doc.DocumentNode.SelectNodes("//tr[@class='rowM1']");
                        if (trainNodeList != null && trainNodeList.Count() > 0)
                        {
                            // Every listed train is processed in turn. Route fields are filled
                            // only for a row whose number text equals result.Number, but the
                            // default-filling steps further down run for every row whose pages
                            // load.
                            for (int i = 0; i < trainNodeList.Count(); i++)
                            {
                                trainNumber = trainNodeList[i].ChildNodes[0].InnerText.Trim();
                                trainNumberText = trainNodeList[i].ChildNodes[1].InnerText.Trim();
                                trainName = trainNodeList[i].ChildNodes[2].InnerText.Trim();
                                // An existing TrainName on the result is kept. Otherwise the first
                                // row with a non-empty name supplies it, and later rows no longer
                                // change it.
                                if (string.IsNullOrEmpty(result.TrainName))
                                {
                                    result.TrainName = trainName;
                                }
                                // The segment page is keyed by train number plus the boarding and
                                // destination codes. Its header table supplies the summary
                                // figures, the endpoint times and the platforms.
                                String htmlResponse = RailPost.PostData(string.Format("http://indiarailinfo.com/train/{0}/{1}/{2}", trainNumber, source, destination),
                                                     "", "", "",
                                                     "GET", "", true, false, 90);

                                // When this response is empty or "Error", the row is skipped and
                                // isSuccess is left unchanged.
                                if (!string.IsNullOrEmpty(htmlResponse) && htmlResponse != "Error")
                                {
                                    HtmlDocument html = new HtmlDocument();
                                    html.LoadHtml(htmlResponse);

                                    if (html != null)
                                    {
                                        // Header table layout used below: row 1 holds the summary
                                        // text, split on runs of four non-breaking space entities.
                                        // Row 3 holds three cells for train information, origin
                                        // and destination.
                                        HtmlNode routeNode = html.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']/table");
                                        string fullRouteHtmlResponse = "";
                                        HtmlDocument fullRouteHtml = new HtmlDocument();
                                        // Created per listed train, so coach codes from one row's
                                        // page never mix with another's.
                                        List<string> coachesList = new List<string>();
                                        if (trainNumber != null)
                                        {
                                            // Requested with the train number alone, so the page
                                            // lists every stop of the train rather than just the
                                            // booked segment.
                                            fullRouteHtmlResponse = RailPost.PostData(string.Format("http://indiarailinfo.com/train/{0}", trainNumber),
                                                     "", "", "",
                                                     "GET", "", true, false, 90);
                                            fullRouteHtmlResponse = (fullRouteHtmlResponse ?? "").Replace("\n", "").Replace("\t", "");
                                            fullRouteHtml.OptionAutoCloseOnEnd = true;
                                            fullRouteHtml.LoadHtml(fullRouteHtmlResponse);
                                            if (fullRouteHtml.DocumentNode.SelectSingleNode("//table[@class='newschtable']") == null)
                                            {
                                                isSuccess = false;
                                            }
                                            else if (fullRouteHtml != null)
                                            {
                                                // The newschtable table lists the stops. Each
                                                // darkrow row is one stop and is parsed by cell
                                                // position further down.
                                                HtmlNode fullRouteListNode = fullRouteHtml.DocumentNode.SelectSingleNode("//table[@class='newschtable']");
                                                HtmlNodeCollection fullRouteNodes = fullRouteListNode.SelectNodes("tr[@class='darkrow']");
                                                List<RouteListObjects> routeList = new List<RouteListObjects>();
                                                
                                                // Parsing goes ahead when either booked station
                                                // value appears anywhere in the stops table text.
                                                // This is a plain substring test, so a code that
                                                // sits inside a longer word also passes.
                                                if (fullRouteListNode.InnerText.Contains(result.FromStation) || fullRouteListNode.InnerText.Contains(result.ToStation))
                                                {
                                                    // parts holds "label: value" pieces: index 0 is
                                                    // total time, 2 is distance and 3 is speed.
                                                    // RemoveEmptyEntries drops the empty strings that
                                                    // consecutive separators would leave.
                                                    String[] parts = routeNode.SelectNodes("tr")[1].SelectSingleNode("td").InnerText.Split(new string[] { "&nbsp;&nbsp;&nbsp;&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                                    HtmlNode routeData = routeNode.SelectNodes("tr")[3];
                                                    HtmlNode trainData = routeData.SelectNodes("td")[0];
                                                    HtmlNode origin = routeData.SelectNodes("td")[1];
                                                    HtmlNode destinations = routeData.SelectNodes("td")[2];
                                                    // Only the train whose number text matches the
                                                    // booked number populates route. Other rows leave
                                                    // route untouched.
                                                    if (trainNumberText == result.Number)
                                                    {
                                                        route.TrainNumber = result.Number;
                                                        route.TrainName = result.TrainName;
                                                        if (string.IsNullOrEmpty(result.TrainName))
                                                        {
                                                            result.TrainName = route.TrainName;
                                                        }

                                                        // Station anchors read as CODE/Name, so "ABC/Some
                                                        // Town" gives code "ABC" and name "Some Town". A
                                                        // name containing a slash keeps only its first
                                                        // piece.
                                                        route.SourceStation = origin.Element("a").InnerText.Split('/')[1];
                                                        route.SourceStationCode = origin.Element("a").InnerText.Split('/')[0];

                                                        route.DestinationStation = destinations.Element("a").InnerText.Split('/')[1];
                                                        route.DestinationStationCode = destinations.Element("a").InnerText.Split('/')[0];

                                                        // The departure time is taken as the span text.
                                                        // Platform text such as "Platform# 4" becomes "4",
                                                        // and a "--" placeholder becomes an empty string.
                                                        route.DepartureTime = origin.Element("span").InnerText;
                                                        departurePlatform = origin.Element("div").InnerText.Replace("Platform#", "").Replace("--", "").Trim();

                                                        // The arrival span may carry a day offset after a
                                                        // plus sign, so "06:15 +1" is cut to "06:15".
                                                        route.ArrivalTime = destinations.Element("span").InnerText.Split('+')[0].Trim();
                                                        arrivalPlatform = destinations.Element("div").InnerText.Replace("Platform#", "").Replace("--", "").Trim();
                                                        // A piece such as "Label: 10h 30m" becomes "10.30":
                                                        // the text after the first colon is taken, "h "
                                                        // becomes a dot and "m" is removed. The result reads
                                                        // as hours.minutes, not decimal hours.
                                                        route.TotalTime = parts[0].Split(':')[1].Replace("h ", ".").Replace("m", "").Trim();

                                                        // The XPath starts with "//", so it finds the first
                                                        // deparrgrid table anywhere in the segment document,
                                                        // not just inside the destination cell. Blank-day
                                                        // entities become N and the letters S, M, T, W and F
                                                        // become Y.
                                                        route.RunsOn = destinations.SelectSingleNode("//table[@class='deparrgrid']").InnerText.Replace("&#160;", "N").Replace("S", "Y").Replace("M", "Y").Replace("T", "Y").Replace("W", "Y").Replace("F", "Y");
                                                        // The lines below rotate the flags left by one:
                                                        // "ABCDEFG" becomes "BCDEFGA". After this, the flag
                                                        // at index i is read against Enums.Weekday value i.
                                                        // An empty grid text throws when index 0 is read and
                                                        // ends in the outer catch.
                                                        char[] aCharArray = route.RunsOn.ToArray();
                                                        int length = aCharArray.Length - 1;    //use one less element than length
                                                        char temp = aCharArray[0];           //save lead element to end
                                                        for (int LoopCount = 0; LoopCount < length; LoopCount++)
                                                        {
                                                            aCharArray[LoopCount] = aCharArray[LoopCount + 1];
                                                        }
                                                        aCharArray[length] = temp;

                                                        // strOutput becomes the flags joined with a trailing
                                                        // comma, e.g. "N,Y,Y,Y,Y,Y,Y,". strRunsday
                                                        // concatenates, with no separator, the Weekday
                                                        // descriptions for each Y among the first seven
                                                        // positions.
                                                        string strOutput = null;
                                                        string strRunsday = "";
                                                        for (int LoopCount = 0; LoopCount < aCharArray.Length; LoopCount++)
                                                        {
                                                            strOutput += aCharArray[LoopCount].ToString() + ",";
                                                            if (aCharArray[LoopCount] == 'Y' && LoopCount <= 6)
                                                            {
                                                                strRunsday += Enums.GetDescription((Enums.Weekday)LoopCount);
                                                            }
                                                        }

                                                        route.RunsOn = strOutput;
                                                        route.Runsday = strRunsday;


                                                        // TrainType and TrainGroup are both the text after
                                                        // the first colon with "Zone" removed. Both are
                                                        // later compared with "GaribRath" to pick the berth
                                                        // table, and are uppercased for Enums.GetTrainType.
                                                        route.TrainType = trainData.InnerText.Split(':')[1].Trim().Replace("Zone", "");
                                                        // A piece such as "Label: 1234 km" gives "1234". The
                                                        // speed piece loses its "km/hr" unit and feeds the
                                                        // arrival date estimate.
                                                        route.Distance = parts[2].Split(':')[1].Replace("km", "").Trim();
                                                        route.Speed = parts[3].Split(':')[1].Replace("km/hr", "").Trim();
                                                        route.TrainGroup = trainData.InnerText.Split(':')[1].Trim().Replace("Zone", "");



                                                        // The full route page supplies the services, the
                                                        // coach order, special running notes and the stop
                                                        // list.
                                                        if (fullRouteHtmlResponse != "Error" && fullRouteHtml != null)
                                                        {
                                                            // The needed sections sit under the element with id
                                                            // Div. The page comes in two layouts that hold the
                                                            // table in either the third or the second child div,
                                                            // so each lookup tries div[3] first and falls back
                                                            // to div[2].
                                                            HtmlNode fullRoutBoxNode = fullRouteHtml.DocumentNode.SelectSingleNode("//div[@id='Div']");


                                                            HtmlNode servicesNode = null;
                                                            if (fullRoutBoxNode.SelectSingleNode(@"div[3]/table/tr[4]/td[1]") != null)
                                                            {
                                                                servicesNode = fullRoutBoxNode.SelectSingleNode(@"div[3]/table/tr[4]/td[1]");
                                                            }
                                                            else if (fullRoutBoxNode.SelectSingleNode(@"div[2]/table/tr[4]/td[1]") != null)
                                                            {
                                                                servicesNode = fullRoutBoxNode.SelectSingleNode(@"div[2]/table/tr[4]/td[1]");
                                                            }
                                                            // With no services cell, the pantry and catering
                                                            // flags stay unset. Pantry then becomes "-1" among
                                                            // the defaults unless pantryTrains applies.
                                                            if (servicesNode != null)
                                                            {
                                                                // The services cell is split on non-breaking space
                                                                // entities: entry 0 is pantry, 1 is on-board
                                                                // catering and 2 is e-catering. Each flag is "1"
                                                                // when its text contains the &#10003; entity,
                                                                // otherwise "0".
                                                                String[] services = servicesNode.InnerText.Split(new string[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);


                                                                route.Pantry = services[0].Contains("&#10003;") ? "1" : "0";
                                                                // With a single entry only pantry is read, and both
                                                                // catering flags are set to "0".
                                                                if (services.Length > 1)
                                                                {
                                                                    route.BoardCatering = services[1].Contains("&#10003;") ? "1" : "0";
                                                                    route.ECatering = services.Length > 2 && services[2].Contains("&#10003;") ? "1" : "0";
                                                                }
                                                                else
                                                                {
                                                                    route.BoardCatering = "0";
                                                                    route.ECatering = "0";
                                                                }
                                                            }

                                                            // A train number listed in pantryTrains forces
                                                            // Pantry to "1" whatever the page showed, even when
                                                            // no services cell was found.
                                                            if (pantryTrains.Contains(route.TrainNumber))
                                                            {
                                                                route.Pantry = "1";
                                                            }
                                                            // The coach order comes from one of three places:
                                                            // the second div of the seventh row under either
                                                            // layout, or else the rake div inside the third row.
                                                            HtmlNode CoachNode = null;
                                                            if (fullRoutBoxNode.SelectSingleNode(@"div[3]/table/tr[7]/td[1]/div[2]") != null)
                                                            {
                                                                CoachNode = fullRoutBoxNode.SelectSingleNode(@"div[3]/table/tr[7]/td[1]/div[2]");
                                                            }
                                                            else if (fullRoutBoxNode.SelectSingleNode(@"div[2]/table/tr[7]/td[1]/div[2]") != null)
                                                            {
                                                                CoachNode = fullRoutBoxNode.SelectSingleNode(@"div[2]/table/tr[7]/td[1]/div[2]");
                                                            }
                                                            else
                                                            {
                                                                CoachNode = fullRoutBoxNode.SelectSingleNode(@"div[3]/table/tr[3]//div[@class='rake']");
                                                            }

                                                            // Without a coach element, Coaches becomes an empty
                                                            // string and no coach positions are worked out
                                                            // below.
                                                            if (CoachNode != null)
                                                            {
                                                                // Each coach element with at least two children
                                                                // contributes its second child's text, with
                                                                // non-breaking space entities removed. coachesList
                                                                // therefore keeps the page's rake order.
                                                                foreach (HtmlNode node in CoachNode.ChildNodes)
                                                                {
                                                                    if (node.ChildNodes.Count >= 2)
                                                                    {
                                                                        String coache = node.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                                                        coachesList.Add(coache);
                                                                    }
                                                                }
                                                            }

                                                            // Coaches becomes a comma-joined list such as
                                                            // "L,S1,S2,B1,X". It is split again when coach
                                                            // positions are computed.
                                                            route.Coaches = string.Join(",", coachesList);


                                                            // Special running notes are read from the last child
                                                            // of the section table, again preferring div[3] over
                                                            // div[2].
                                                            HtmlNode specialInfoContainer = null;
                                                            if (fullRoutBoxNode.SelectSingleNode(@"div[3]/table") == null)
                                                            {
                                                                specialInfoContainer = fullRoutBoxNode.SelectSingleNode(@"div[2]/table");
                                                            }
                                                            else
                                                            {
                                                                specialInfoContainer = fullRoutBoxNode.SelectSingleNode(@"div[3]/table");
                                                            }


                                                            // Reset so that a train without a limited-run note,
                                                            // or with a note that cannot be parsed, reports an
                                                            // empty string.
                                                            route.SpecialInfo = "";
                                                            if (specialInfoContainer != null)
                                                            {
                                                                // Any failure while parsing the note is swallowed.
                                                                // SpecialInfo keeps whatever was set before the
                                                                // failure.
                                                                try
                                                                {
                                                                    if (specialInfoContainer.LastChild.InnerText != null && specialInfoContainer.LastChild.InnerText.Contains("Limited Run Train"))
                                                                    {
                                                                        // The note is split on colons. For "A: B from C: D
                                                                        // at E", the first check takes the text before
                                                                        // "from" and before "at" and gives "B   to D ".
                                                                        String[] specialInfo = specialInfoContainer.LastChild.InnerText.Split(':');
                                                                        if (specialInfo.Length > 2)
                                                                        {
                                                                            String specialInfo1 = specialInfo[1].Trim();
                                                                            String specialInfo2 = specialInfo[2].Trim();
                                                                            if (specialInfo1.IndexOf("from") > 0 && specialInfo2.IndexOf("at") > 0)
                                                                            {
                                                                                route.SpecialInfo = specialInfo1.Substring(0, specialInfo1.IndexOf("from")) + "  to " + specialInfo2.Substring(0, specialInfo2.IndexOf("at"));
                                                                            }
                                                                        }
                                                                        // This check runs whenever there are at least two
                                                                        // pieces. If the second piece contains "at" anywhere
                                                                        // after its first character, including inside a
                                                                        // word, its "Till ..." text replaces the range built
                                                                        // above.
                                                                        if (specialInfo.Length > 1)
                                                                        {
                                                                            String specialInfo3 = specialInfo[1];
                                                                            if (specialInfo3.IndexOf("at") > 0)
                                                                            {
                                                                                route.SpecialInfo = "Till " + specialInfo3.Substring(0, specialInfo3.IndexOf("at"));
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception ex)
                                                                {

                                                                }
                                                            }


                                                            // serialNumber is 1-based and also identifies the
                                                            // first and last stop. Those use "Start" and "End"
                                                            // in place of the arrival or departure time the
                                                            // train does not have there.
                                                            int serialNumber = 0;

                                                            if (fullRouteNodes != null && fullRouteNodes.Count > 0)
                                                            {
                                                                foreach (HtmlNode fullRouteNode in fullRouteNodes)
                                                                {
                                                                    serialNumber++;
                                                                    RouteListObjects routeObj = new RouteListObjects();
                                                                    routeObj.SerialNumber = serialNumber.ToString();
                                                                    // Cell positions in a stop row: 2 code, 3 name, 6
                                                                    // arrival, 7 average delay, 8 departure, 10 halt, 11
                                                                    // platform, 12 days, 13 distance.
                                                                    routeObj.StationCode = fullRouteNode.ChildNodes[2].InnerText;
                                                                    // Single quotes inside a code are doubled, so each
                                                                    // code stays one quoted literal in the list.
                                                                    stationCodes += "'" + routeObj.StationCode.Replace("'", "''") + "',";
                                                                    // Removes the raquo and bull entities that decorate
                                                                    // station names.
                                                                    routeObj.StationName = fullRouteNode.ChildNodes[3].InnerText.Replace("&raquo;", "").Replace("&bull;", "");
                                                                    if (serialNumber == 1)
                                                                    {
                                                                        routeObj.ArrivalTime = "Start";
                                                                        // The page writes times with a dot, so "10.45"
                                                                        // becomes "10:45". First and last rows read their
                                                                        // cells directly; middle rows fall back to "" when
                                                                        // the row is shorter than the cell index.
                                                                        routeObj.DepartureTime = fullRouteNode.ChildNodes[8].InnerText.Replace('.', ':');
                                                                        routeObj.HaltTime = "0";
                                                                    }
                                                                    else if (serialNumber == fullRouteNodes.Count)
                                                                    {
                                                                        routeObj.ArrivalTime = fullRouteNode.ChildNodes[6].InnerText.Replace('.', ':');
                                                                        routeObj.DepartureTime = "End";
                                                                        routeObj.HaltTime = "0";
                                                                    }
                                                                    else
                                                                    {
                                                                        routeObj.ArrivalTime = fullRouteNode.ChildNodes.Count > 6 ? fullRouteNode.ChildNodes[6].InnerText.Replace('.', ':') : "";
                                                                        routeObj.DepartureTime = fullRouteNode.ChildNodes.Count > 8 ? fullRouteNode.ChildNodes[8].InnerText.Replace('.', ':') : "";
                                                                        // Halt text such as "5m" becomes "5". The boarding
                                                                        // and arrival logic below turns that into "5 mins
                                                                        // halt".
                                                                        routeObj.HaltTime = fullRouteNode.ChildNodes.Count > 10 ? fullRouteNode.ChildNodes[10].InnerText.Replace('.', ':').Replace("m", "") : "";

                                                                    }
                                                                    routeObj.Distance = fullRouteNode.ChildNodes.Count > 13 ? fullRouteNode.ChildNodes[13].InnerText : "";
                                                                    routeObj.PlatForm = fullRouteNode.ChildNodes.Count > 11 ? fullRouteNode.ChildNodes[11].InnerText : "";
                                                                    routeObj.AvgDelay = fullRouteNode.ChildNodes.Count > 7 ? fullRouteNode.ChildNodes[7].InnerText : "";
                                                                    routeObj.Days = fullRouteNode.ChildNodes.Count > 12 ? fullRouteNode.ChildNodes[12].InnerText : "";
                                                                    routeList.Add(routeObj);
                                                                }
                                                                // routeList is never null here, so the lookup runs
                                                                // whenever at least one stop code was collected.
                                                                if (routeList != null && stationCodes != string.Empty)
                                                                {
                                                                    // Fetches the stored stations for all stop codes at
                                                                    // once and joins them on StationCode. The projection
                                                                    // writes Lattitude and Longitude into the
                                                                    // RouteListObjects instances held in routeList, and
                                                                    // ToList forces the join to run. Stops with no
                                                                    // stored station keep their coordinates unset.
                                                                    List<RailwayStations> list = Database.GetStationByCodes(stationCodes.TrimEnd(','));
                                                                    var dataClient1 = (from d in routeList
                                                                                       join s in list on d.StationCode equals s.StationCode
                                                                                       select new
                                                                                       {
                                                                                           d,
                                                                                           s
                                                                                       }).ToList().Select(w =>
                                                                                       {
                                                                                           w.d.Lattitude = w.s.Latitude;
                                                                                           w.d.Longitude = w.s.Longitude;
                                                                                           return w.d;
                                                                                       }).ToList();
                                                                }
                                                                route.RouteListObjectsList = routeList;
                                                                // The class code is reversed before being parsed as
                                                                // an Enums.RailClassName name, so "3A" is looked up
                                                                // as "A3". Enum.Parse throws for an unknown name,
                                                                // which ends in the outer catch.
                                                                result.ClassName = Enums.GetDescription((Enums.RailClassName)Enum.Parse(typeof(Enums.RailClassName), new string(result.Classs.Reverse().ToArray())));
                                                                result.Pantry = route.Pantry;
                                                                result.TrainType = Enums.GetTrainType(route.TrainType.ToUpper(), route.TrainGroup.ToUpper());


                                                                decimal fromDistance = 0;
                                                                // Matched against the raw FromStation value. If a
                                                                // code appears more than once, the first stop in
                                                                // route order wins.
                                                                var fromStation = route.RouteListObjectsList.Where(x => x.StationCode == result.FromStation).FirstOrDefault();

                                                                if (fromStation != null)
                                                                {
                                                                    result.BoardingDate = result.Date;
                                                                    result.BoardingCode = fromStation.StationCode;
                                                                    result.BoardingName = fromStation.StationName;
                                                                    result.BoardingTime = fromStation.DepartureTime;
                                                                    // Combines the journey date with the boarding stop's
                                                                    // departure time, so dtOfJourney becomes the
                                                                    // boarding moment used for the arrival estimate. If
                                                                    // that time is not in HH:mm form, for example "End",
                                                                    // dtOfJourney is reset to DateTime.MinValue and
                                                                    // BoardingDate takes its date.
                                                                    DateTime.TryParseExact(result.BoardingDate + " " + result.BoardingTime, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtOfJourney);
                                                                    result.BoardingDate = dtOfJourney.ToString("dd-MM-yyyy");

                                                                    // A zero or empty halt means the train starts at the
                                                                    // boarding stop, which is shown as "Start".
                                                                    if (!string.IsNullOrEmpty(fromStation.HaltTime) && fromStation.HaltTime != "0")
                                                                    {
                                                                        result.DepartureHaltTime = fromStation.HaltTime + " mins halt";
                                                                    }
                                                                    else
                                                                    {
                                                                        result.DepartureHaltTime = "Start";
                                                                    }
                                                                    result.DeparturePlatform = departurePlatform;
                                                                    // Stop distances are treated as running totals from
                                                                    // the origin, so the boarding stop's value is kept
                                                                    // to subtract from the destination's. A non-numeric
                                                                    // distance makes Convert.ToDecimal throw, which ends
                                                                    // in the outer catch.
                                                                    fromDistance = Convert.ToDecimal(fromStation.Distance);
                                                                }

                                                                var toStation = route.RouteListObjectsList.Where(x => x.StationCode == result.ToStation).FirstOrDefault();
                                                                if (toStation != null)
                                                                {
                                                                    // The segment distance is the absolute difference:
                                                                    // 480 minus 120 gives 360. When no boarding stop
                                                                    // matched, fromDistance is still 0 and the
                                                                    // destination's full distance is used.
                                                                    fromDistance = Math.Abs(Convert.ToDecimal(toStation.Distance) - fromDistance);

                                                                    // The arrival date is estimated from average speed,
                                                                    // not read from the timetable. For example, 360 km
                                                                    // at 60 km/hr adds 6 hours, so a 22:00 boarding
                                                                    // gives the next day's date. A zero speed throws
                                                                    // DivideByZeroException and ends in the outer catch.
                                                                    decimal speed = Convert.ToDecimal(route.Speed);
                                                                    Double time = (Double)(fromDistance / speed);
                                                                    DateTime newDate = dtOfJourney.AddHours(time);
                                                                    result.ArrivalDate = newDate.ToString("dd-MM-yyyy");
                                                                    result.DestinationCode = toStation.StationCode;
                                                                    result.DestinationName = toStation.StationName;
                                                                    result.ArrivalTime = toStation.ArrivalTime;
                                                                    if (!string.IsNullOrEmpty(toStation.HaltTime) && toStation.HaltTime != "0")
                                                                    {
                                                                        result.ArrivalHaltTime = toStation.HaltTime + " mins halt";
                                                                    }
                                                                    else
                                                                    {
                                                                        result.ArrivalHaltTime = "End";
                                                                    }
                                                                    result.ArrivalPlatform = arrivalPlatform;
                                                                }

                                                                // Distances under 1000 keep up to three decimals.
                                                                // Longer ones are rounded to whole km with
                                                                // Math.Round's default to-even rule, so 1234.6 gives
                                                                // "1235 km" and 1234.5 gives "1234 km".
                                                                if (fromDistance < 1000)
                                                                {
                                                                    result.TravelDistance = Math.Round(fromDistance, 3).ToString() + " km";
                                                                }
                                                                else
                                                                {
                                                                    result.TravelDistance = Math.Round(fromDistance, 0).ToString() + " km";
                                                                }

                                                                // Collects the coach code of every passenger with a
                                                                // seat, duplicates included, for the coach position
                                                                // lookup below.
                                                                List<string> berthPositions = new List<string>();

                                                                if (result.StatusList != null && result.StatusList.Count > 0)
                                                                {
                                                                    // The berth table is keyed by a layout code.
                                                                    // GaribRath trains use "GR", 1A uses "FC", 3E shares
                                                                    // "3A", and any other class is used as it stands.
                                                                    string fullbookingStatusClass = result.Classs;
                                                                    if (route.TrainType == "GaribRath" || route.TrainGroup == "GaribRath")
                                                                    {
                                                                        fullbookingStatusClass = "GR";
                                                                    }
                                                                    else if (fullbookingStatusClass == "1A")
                                                                    {
                                                                        fullbookingStatusClass = "FC";
                                                                    }
                                                                    else if (fullbookingStatusClass == "3E")
                                                                    {
                                                                        fullbookingStatusClass = "3A";
                                                                    }
                                                                    List<Berth> berthTypeList = SqlOperation.BerthList(fullbookingStatusClass);
                                                                    if (berthTypeList != null && berthTypeList.Count > 0)
                                                                    {
                                                                        foreach (CurrentStatus currentStatus in result.StatusList)
                                                                        {
                                                                            bool IsSuccess = false;
                                                                            // The current status is tried first; waitlisted, RAC
                                                                            // and empty statuses are skipped. A seat status
                                                                            // reads as coach then berth, split on a comma when
                                                                            // one is present and otherwise on spaces, so "B2,34"
                                                                            // and "B2 34" both give ["B2","34"].
                                                                            if (!string.IsNullOrEmpty(currentStatus.Status) && !currentStatus.Status.StartsWith("W/L") && !currentStatus.Status.StartsWith("RAC"))
                                                                            {
                                                                                String status = currentStatus.Status;
                                                                                String[] bookingStatus = null;
                                                                                if (status.Contains(','))
                                                                                {
                                                                                    bookingStatus = status.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                                                                }
                                                                                else
                                                                                {
                                                                                    bookingStatus = status.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                                                }

                                                                                if (bookingStatus != null && bookingStatus.Length > 1)
                                                                                {
                                                                                    int BerthPosition = 0;
                                                                                    // An "RS" prefix loses its first letter, so "RS3" is
                                                                                    // recorded as coach "S3".
                                                                                    if (bookingStatus[0].Trim().StartsWith("RS"))
                                                                                    {
                                                                                        berthPositions.Add(bookingStatus[0].Trim().Substring(1));
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        berthPositions.Add(bookingStatus[0].Trim());
                                                                                    }

                                                                                    // A berth number that does not parse stays 0 and
                                                                                    // gives no detail. Any positive number marks the
                                                                                    // passenger as handled, even if the table has no row
                                                                                    // for it, so the booking status is then not tried.
                                                                                    Int32.TryParse(bookingStatus[1].Trim(), out BerthPosition);
                                                                                    if (BerthPosition > 0)
                                                                                    {
                                                                                        IsSuccess = true;
                                                                                        // Writes the berth name for the matching position
                                                                                        // back into this passenger's CurrentStatus.Detail.
                                                                                        var matchingBerth = berthTypeList.Where(x => x.BerthPosition == BerthPosition).FirstOrDefault();
                                                                                        if (matchingBerth != null)
                                                                                        {
                                                                                            currentStatus.Detail = matchingBerth.BerthName;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }

                                                                            // Falls back to the booking-time status when the
                                                                            // current one gave no berth number. This path
                                                                            // records the coach code as written, without the
                                                                            // "RS" handling.
                                                                            if (!IsSuccess && !currentStatus.BookingStatus.StartsWith("W/L") && !currentStatus.BookingStatus.StartsWith("RAC"))
                                                                            {
                                                                                String status = currentStatus.BookingStatus;
                                                                                String[] bookingStatus = null;
                                                                                if (status.Contains(','))
                                                                                {
                                                                                    bookingStatus = status.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                                                                }
                                                                                else
                                                                                {
                                                                                    bookingStatus = status.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                                                }

                                                                                if (bookingStatus != null && bookingStatus.Length > 1)
                                                                                {
                                                                                    int BerthPosition = 0;
                                                                                    berthPositions.Add(bookingStatus[0].Trim());
                                                                                    Int32.TryParse(bookingStatus[1].Trim(), out BerthPosition);
                                                                                    if (BerthPosition > 0)
                                                                                    {
                                                                                        var matchingBerth = berthTypeList.Where(x => x.BerthPosition == BerthPosition).FirstOrDefault();
                                                                                        if (matchingBerth != null)
                                                                                        {
                                                                                            currentStatus.Detail = matchingBerth.BerthName;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // Cleared first, so a booking without coach codes or
                                                                // without a known rake ends as "N/A" through the
                                                                // defaults below.
                                                                result.CoachPosition = String.Empty;
                                                                if (!string.IsNullOrEmpty(route.Coaches) && berthPositions.Count > 0)
                                                                {
                                                                    try
                                                                    {
                                                                        // Duplicates are dropped, so passengers sharing a
                                                                        // coach add its position once.
                                                                        berthPositions = berthPositions.Distinct().ToList();
                                                                        string[] coaches = route.Coaches.Split(',');
                                                                        List<CoachPosition> coachPositions = new List<CoachPosition>();
                                                                        int position = 0;
                                                                        // Positions are zero-based in rake order. The loop
                                                                        // uses entry j-1 for j from 1, so it covers every
                                                                        // entry except the last. For "L,S1,S2,B1,X", with
                                                                        // codes unchanged by ReplaceCoach, the positions are
                                                                        // L 0, S1 1, S2 2 and B1 3.
                                                                        for (int j = 1; j < coaches.Count(); j++)
                                                                        {
                                                                            CoachPosition coachPosition = new CoachPosition();
                                                                            coachPosition.Position = position.ToString();
                                                                            coachPosition.CoachCode = ReplaceCoach(coaches[j - 1]);
                                                                            coachPosition.Class = ReplaceCoach(coaches[j - 1]);
                                                                            coachPositions.Add(coachPosition);
                                                                            position++;
                                                                        }

                                                                        // Each booked coach code adds the position of every
                                                                        // rake entry with that code, comma-separated. Booked
                                                                        // coaches S2 and B1 above give "2,3".
                                                                        foreach (string coachCode in berthPositions)
                                                                        {
                                                                            IEnumerable<CoachPosition> coachList = coachPositions.Where(x => x.CoachCode == coachCode);
                                                                            if (coachList != null && coachList.Count() > 0)
                                                                            {
                                                                                foreach (CoachPosition coach in coachList)
                                                                                {
                                                                                    result.CoachPosition += (!string.IsNullOrEmpty(result.CoachPosition) ? "," : "") + coach.Position;
                                                                                }
                                                                            }
                                                                        }

                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        // Any failure while building positions reports "N/A"
                                                                        // instead.
                                                                        result.CoachPosition = "N/A";
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Replaces every still-empty display field so the
                                            // caller gets strings rather than nulls. These
                                            // defaults run for every listed train whose full route
                                            // was requested, matched or not. Codes fall back to
                                            // the requested stations, BoardingDate to dtOfJourney,
                                            // Pantry to "-1", and CoachPosition and a missing or
                                            // zero TotalFare to "N/A".
                                            result.Pnr = string.IsNullOrEmpty(result.Pnr) ? string.Empty : result.Pnr;
                                            result.Date = string.IsNullOrEmpty(result.Date) ? string.Empty : result.Date;
                                            result.BoardingCode = string.IsNullOrEmpty(result.BoardingCode) ? result.FromStation : result.BoardingCode;
                                            result.BoardingName = string.IsNullOrEmpty(result.BoardingName) ? string.Empty : result.BoardingName;
                                            result.BoardingDate = string.IsNullOrEmpty(result.BoardingDate) ? dtOfJourney.ToString("dd-MM-yyyy") : result.BoardingDate;
                                            result.BoardingTime = string.IsNullOrEmpty(result.BoardingTime) ? string.Empty : result.BoardingTime;
                                            result.DeparturePlatform = string.IsNullOrEmpty(result.DeparturePlatform) ? string.Empty : result.DeparturePlatform;
                                            result.DepartureHaltTime = string.IsNullOrEmpty(result.DepartureHaltTime) ? string.Empty : result.DepartureHaltTime;
                                            result.DestinationCode = string.IsNullOrEmpty(result.DestinationCode) ? result.ToStation : result.DestinationCode;
                                            result.DestinationName = string.IsNullOrEmpty(result.DestinationName) ? string.Empty : result.DestinationName;
                                            result.ArrivalDate = string.IsNullOrEmpty(result.ArrivalDate) ? string.Empty : result.ArrivalDate;
                                            result.ArrivalTime = string.IsNullOrEmpty(result.ArrivalTime) ? string.Empty : result.ArrivalTime;
                                            result.ArrivalPlatform = string.IsNullOrEmpty(result.ArrivalPlatform) ? string.Empty : result.ArrivalPlatform;
                                            result.ArrivalHaltTime = string.IsNullOrEmpty(result.ArrivalHaltTime) ? string.Empty : result.ArrivalHaltTime;
                                            result.CoachPosition = string.IsNullOrEmpty(result.CoachPosition) ? "N/A" : result.CoachPosition;
                                            result.Pantry = string.IsNullOrEmpty(result.Pantry) ? "-1" : result.Pantry;
                                            result.ClassName = string.IsNullOrEmpty(result.ClassName) ? string.Empty : result.ClassName;
                                            result.TotalFare = string.IsNullOrEmpty(result.TotalFare) || result.TotalFare == "0" ? "N/A" : result.TotalFare;
                                            result.TrainType = string.IsNullOrEmpty(result.TrainType) ? string.Empty : result.TrainType;
                                            result.TravelDistance = string.IsNullOrEmpty(result.TravelDistance) ? string.Empty : result.TravelDistance;

                                            // Hands the boarding and arrival times on in a
                                            // TimeForAlarm object stored on result.Time.
                                            TimeForAlarm dateTimeForAlarm = new TimeForAlarm();
                                            dateTimeForAlarm.SourceTime = result.BoardingTime;
                                            dateTimeForAlarm.DestinationTime = result.ArrivalTime;
                                            result.Time = dateTimeForAlarm; 

                                            // After the defaults above, BoardingName, BoardingTime
                                            // and ArrivalTime are never null. This test therefore
                                            // trips only when a code fell back to a null
                                            // FromStation or ToStation.
                                            if (result.BoardingCode == null || result.BoardingName == null || result.BoardingTime == null || result.DestinationCode == null || result.ArrivalTime == null)
                                            {
                                                isSuccess = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the segment HtmlDocument is null. The
                                        // lookup is then marked as failed.
                                        isSuccess = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The train list document could not be built, so the lookup is marked as
                        // failed.
                        isSuccess = false;
                    }
                }
                else
                {
                    // The train list request came back null or as "Error", so nothing was parsed
                    // and the other lookup will be used.
                    isSuccess = false;
                }

                // The fallback receives the same result object, including any fields already set
                // above. Its return value is ignored, and result is returned as it stands.
                if (!isSuccess)
                {
                    GetPnrData(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                result.CoachPosition = "N/A";
                return result;
            }
        }
    }
}
