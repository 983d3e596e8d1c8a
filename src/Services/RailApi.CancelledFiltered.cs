/*
 * Parses railway enquiry HTML into JSON responses for rescheduled trains, fully or partly
 * cancelled trains, train searches and a train's station list. Each method reads request values
 * from owinForm. The cancellation method fetches its page through RailPost.PostData; the others
 * URL-decode the page passed in the form's "html" field. Every method follows the same path:
 * collapse whitespace around tags, load the page into HtmlAgilityPack, select nodes by XPath, map
 * table rows or dropdown options into result objects, and serialize a GenericSuccess wrapper into
 * response.Content with an IST sync stamp. The returned int tells the caller which branch was
 * taken, and response.Content is only set on the success path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RailApp.Helpers;
using System.Net;
using HtmlAgilityPack;
using SQLite;
using Android.App;
using Android.Widget;
using System.Web;
using Android.Util;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Linq;

namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Parses a rescheduled-trains page passed in the form, not fetched, into a Rescheduled
        /// object with the page message, up to three date options and one RescheduledObject per
        /// train row.
        /// </summary>
        public async Task<int> ProcessRescheduled_Old()
        {
            // Status codes shared by every method here: 0 means response.Content was set, 1 means
            // nothing usable was found in the page, 2 means no page or an error page, and 3 means
            // an exception was thrown anywhere in the parse.
            int iStatus = 0;

            try
            {
                string wData = string.Format("excpDate={0}&excpDateType={0}&excpType=ER", owinForm["date"]);
                // A missing or empty "html" field becomes the literal "Error", so the next check
                // routes it to status 2 just like a real error page.
                string htmlText = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(owinForm["html"].ToString()) : "Error";

                // Both the sentinel and a page whose head title is Error count as an error page
                // and skip all parsing.
                if (htmlText != "Error" && !htmlText.Contains("<head><title>Error</title></head>"))
                {
                    // Strips whitespace on both sides of every tag, so "<tr>\n  <td>x</td>\n</tr>"
                    // becomes "<tr><td>x</td></tr>". Whitespace text nodes disappear and
                    // ChildNodes indexes line up with cells. The "option" replace is plain text,
                    // so every occurrence in tags, attributes or text is renamed. This lets the
                    // dropdown options be read as ordinary "my_option" elements with their text
                    // inside.
                    htmlText = Regex.Replace(htmlText, @"\s*(<[^>]+>)\s*", "$1", RegexOptions.Singleline)
                        .Replace("option", "my_option");

                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(htmlText);
                    if (htmlDoc != null)
                    {
                        Rescheduled rescheduledTrains = new Rescheduled();
                        List<RescheduledObject> TrainList = new List<RescheduledObject>();

                        // The site's message cell; it may be overwritten below by the text of the
                        // train table's first row.
                        HtmlNode messageRaw = htmlDoc.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");
                        if (messageRaw != null && !string.IsNullOrEmpty(messageRaw.InnerText))
                        {
                            rescheduledTrains.Message = messageRaw.InnerText;
                        }


                        // Only the first element whose class contains form-control is read, and
                        // only its first three options are kept. iCnt keeps counting past three,
                        // but later options are ignored.
                        HtmlNode divDropDownValues = htmlDoc.DocumentNode.SelectSingleNode("//select[contains(@class,'form-control')]");
                        if (divDropDownValues != null && divDropDownValues.Descendants("my_option").Count() > 0)
                        {
                            int iCnt = 0;
                            List<DropDownValue> DropDownData = new List<DropDownValue>();
                            foreach (HtmlNode item in divDropDownValues.Descendants("my_option"))
                            {
                                if (iCnt < 3)
                                {
                                    DropDownValue objDDL = new DropDownValue();
                                    objDDL.halfdate = item.InnerText;
                                    // An option without a value attribute throws here, and the
                                    // whole call ends with status 3.
                                    objDDL.fulldate = item.Attributes["value"].Value;
                                    // Only the presence of a selected attribute matters, not its
                                    // value.
                                    objDDL.selected = item.Attributes["selected"] != null ? true : false;
                                    DropDownData.Add(objDDL);
                                }
                                iCnt++;
                            }
                            rescheduledTrains.DropDownData = DropDownData;
                        }


                        // Picks the first table whose text contains "[SRC-DSTN]". Because contains
                        // tests all descendant text, an enclosing table also matches if it comes
                        // first in document order.
                        HtmlNode divTrainList = htmlDoc.DocumentNode.SelectSingleNode("//table[contains(.,'[SRC-DSTN]')]");
                        if (divTrainList != null && divTrainList.Descendants("tr").Count() > 0)
                        {
                            int iRow = 0;

                            foreach (HtmlNode item in divTrainList.Descendants("tr"))
                            {
                                iRow++;
                                // Row 1 is the table caption. Its first cell's text up to the
                                // first '[' replaces any message found above.
                                if (iRow == 1)
                                {
                                    HtmlNode captionCell = item.SelectSingleNode("td");
                                    if (captionCell != null)
                                    {
                                        // For example "Rescheduled Trains [SRC-DSTN]" yields
                                        // "Rescheduled Trains ".
                                        rescheduledTrains.Message = captionCell.InnerText.Split('[')[0];
                                    }
                                }
                                // Rows 1 and 2 are caption and header. Later rows need at least
                                // five cells, which are read by position as train, type, start
                                // date, rescheduled date and delay.
                                if (iRow > 2 && item.ChildNodes.Count >= 5)
                                {
                                    RescheduledObject train = new RescheduledObject();
                                    // InnerText keeps the entity text, so the cell is split on the
                                    // literal "&nbsp;". "12345[ABC EXP]&nbsp;AAA-BBB" gives
                                    // ["12345[ABC EXP]", "AAA-BBB"]. A cell with no '[' or no
                                    // second part throws an index error, which ends the call with
                                    // status 3.
                                    string[] arData = item.ChildNodes[0].InnerText.Split(new string[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                    train.TrainNumber = arData[0].Split('[')[0].Trim();
                                    // From "12345[ABC EXP]" this gives "ABC EXP": the second piece
                                    // after '[' with its trailing ']' trimmed.
                                    train.TrainName = arData[0].Split('[')[1].Trim(']');
                                    // "AAA-BBB" gives source "AAA" and destination "BBB". Only the
                                    // first two dash-separated pieces are used.
                                    train.Source = arData[1].Split('-')[0].Trim();
                                    train.Destination = arData[1].Split('-')[1].Trim();
                                    train.Type = item.ChildNodes[1].InnerText;
                                    train.StartDate = item.ChildNodes[2].InnerText;
                                    train.ResDate = item.ChildNodes[3].InnerText;
                                    train.Delay = item.ChildNodes[4].InnerText;
                                    TrainList.Add(train);
                                }
                            }                            
                        }

                        rescheduledTrains.TrainList = TrainList;
                        if (rescheduledTrains != null)
                        {
                            // IST is UTC plus 330 minutes (5 h 30 min), so 18:30 UTC becomes 00:00
                            // on the next day in the stamp.
                            DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST

                            // Data is the whole Rescheduled object, so TrainList is always
                            // present, possibly empty, and DropDownData is absent if no dropdown
                            // was found.
                            string output = JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = "Success",
                                Data = rescheduledTrains,
                                SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            // This assignment is what the caller receives; status 0 is returned
                            // with it.
                            response.Content = new StringContent(output);

                            if (!string.IsNullOrEmpty(rescheduledTrains.Message))
                            {
                                // Trim('.') drops leading and trailing dots before the marker is
                                // added, so "No trains." becomes "No trains*".
                                rescheduledTrains.Message = rescheduledTrains.Message.Trim('.') + "*";
                                output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = rescheduledTrains,
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                        }
                        else
                        {
                            iStatus = 1; //null received from html 
                        }
                    }
                    else
                    {
                        iStatus = 1; //null received from html 
                    }
                }
                else
                {
                    // Reached for the "Error" sentinel or an error page; nothing is parsed and
                    // response.Content is untouched.
                    iStatus = 2; //Actually error page receieved
                }
            }
            catch (Exception ex)
            {
                // Catches every failure, including index errors from rows that do not match the
                // expected shape.
                iStatus = 3;
            }

            return await Task.FromResult(iStatus);
        }

        /// <summary>
        /// Fetches the cancelled or partly cancelled trains page live, builds a fixed five-day date
        /// list around today, and keeps only the rows whose date matches the requested date.
        /// </summary>
        public async Task<int> ProcessCancelTrain()
        {
            int iStatus = 0;

            try
            {
                string htmlText = "";
                // "EPC" selects the partly cancelled page and table; any other type value selects
                // the fully cancelled one. A missing "type" throws on ToString and gives status 3.
                if (owinForm["type"].ToString() == "EPC")
                {
                    // The page is requested with GET; its returned string goes through the same
                    // error-page check as form-supplied HTML.
                    htmlText = RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/PartCancelledTrains?scrnSize=&langFile=props.hi-in",
                        "", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in", "GET", "", true, false, 90);
                }
                else 
                {
                    htmlText = RailPost.PostData("https://enquiry.indianrail.gov.in/xyzabc/CancelledTrains?scrnSize=&langFile=props.hi-in",
                        "", "enquiry.indianrail.gov.in", "http://enquiry.indianrail.gov.in", "GET", "", true, false, 90);
                }

                if (htmlText != "Error" && !htmlText.Contains("<head><title>Error</title></head>"))
                {
                    htmlText = Regex.Replace(htmlText, @"\s*(<[^>]+>)\s*", "$1", RegexOptions.Singleline)
                        .Replace("option", "my_option");

                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(htmlText);
                    if (htmlDoc != null)
                    {
                        Cancelled cancelledTrains = new Cancelled();
                        List<DropDownValue> DropDownData = new List<DropDownValue>();
                        DropDownValue objDDL = new DropDownValue();
                        // Five options cover today minus two through today plus two, using device
                        // local time rather than IST. halfdate is the two-digit day with the
                        // abbreviated month, and fulldate adds a four-digit year; month names
                        // follow the current culture.
                        objDDL.halfdate = DateTime.Now.AddDays(-2).ToString("dd-MMM");
                        objDDL.fulldate = DateTime.Now.AddDays(-2).ToString("dd-MMM-yyyy");
                        // Selection needs an exact string match with the form's date. A request
                        // date in another format leaves every option unselected.
                        if (objDDL.fulldate == owinForm["date"])
                        {
                            objDDL.selected = true;
                        }
                        DropDownData.Add(objDDL);

                        objDDL = new DropDownValue();
                        objDDL.halfdate = DateTime.Now.AddDays(-1).ToString("dd-MMM");
                        objDDL.fulldate = DateTime.Now.AddDays(-1).ToString("dd-MMM-yyyy");
                        if (objDDL.fulldate == owinForm["date"])
                        {
                            objDDL.selected = true;
                        }
                        DropDownData.Add(objDDL);

                        objDDL = new DropDownValue();
                        objDDL.halfdate = DateTime.Now.ToString("dd-MMM");
                        objDDL.fulldate = DateTime.Now.ToString("dd-MMM-yyyy");
                        if (objDDL.fulldate == owinForm["date"])
                        {
                            objDDL.selected = true;
                        }
                        DropDownData.Add(objDDL);

                        objDDL = new DropDownValue();
                        objDDL.halfdate = DateTime.Now.AddDays(1).ToString("dd-MMM");
                        objDDL.fulldate = DateTime.Now.AddDays(1).ToString("dd-MMM-yyyy");
                        if (objDDL.fulldate == owinForm["date"])
                        {
                            objDDL.selected = true;
                        }
                        DropDownData.Add(objDDL);

                        objDDL = new DropDownValue();
                        objDDL.halfdate = DateTime.Now.AddDays(2).ToString("dd-MMM");
                        objDDL.fulldate = DateTime.Now.AddDays(2).ToString("dd-MMM-yyyy");
                        if (objDDL.fulldate == owinForm["date"])
                        {
                            objDDL.selected = true;
                        }
                        DropDownData.Add(objDDL);

                        cancelledTrains.DropDownData = DropDownData;

                        // Starts empty and is replaced with a count sentence once the table is
                        // read.
                        cancelledTrains.Message = "";
                        List<CancelledTrainObject> TrainList = new List<CancelledTrainObject>();

                        HtmlNode divTrainList = null;

                        string sType = "";
                        if (owinForm["type"].ToString() == "EPC")
                        {
                            // The table is found by id, so row parsing below relies on that
                            // table's column order.
                            divTrainList = htmlDoc.DocumentNode.SelectSingleNode("//table[@id='partialCncldTrnsTblId']");
                            sType = " trains partially cancelled";
                        }
                        else 
                        {
                            divTrainList = htmlDoc.DocumentNode.SelectSingleNode("//table[@id='fullCncldTrnsTblId']");
                            sType = " trains cancelled";
                        }

                        if (divTrainList != null && divTrainList.Descendants("tr").Count() > 0)
                        {
                            foreach (HtmlNode item in divTrainList.Descendants("tr"))
                            {
                                // Rows with more than six child cells are train rows. Cell 0 is
                                // not read; cells 1 to 6 hold number, name, date, type, source and
                                // destination.
                                if (item.ChildNodes.Count > 6)
                                {
                                    CancelledTrainObject train = new CancelledTrainObject();
                                    train.TrainNumber = item.ChildNodes[1].InnerText.Trim();
                                    train.TrainName = item.ChildNodes[2].InnerText.Trim();
                                    // When the date cell has children, only the first child's text
                                    // is used, so trailing markup inside the cell is dropped.
                                    if (item.ChildNodes[3].ChildNodes.Count > 0)
                                    {
                                        // A cell "5 Mar" becomes "5-Mar-" followed by the year of
                                        // the requested date. The year always comes from the
                                        // request, not the page.
                                        train.Time = item.ChildNodes[3].ChildNodes[0].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    else 
                                    {
                                        train.Time = item.ChildNodes[3].InnerText.Trim().Replace(" ", "-") + "-" + owinForm["date"].Split('-').Last();
                                    }
                                    train.TrainType = item.ChildNodes[4].InnerText;
                                    train.Source = item.ChildNodes[5].InnerText.Trim();
                                    train.Destination = item.ChildNodes[6].InnerText.Trim();
                                    // Only rows with at least nine cells carry cancelled-from and
                                    // cancelled-to stations; shorter rows get empty strings so
                                    // both fields are always set.
                                    if (item.ChildNodes.Count > 8)
                                    {
                                        train.CancledFrom = item.ChildNodes[7].InnerText.Trim();
                                        train.CancledTo = item.ChildNodes[8].InnerText.Trim();
                                    }
                                    else 
                                    {
                                        train.CancledFrom = "";
                                        train.CancledTo = "";
                                    }

                                    // The request date has leading zeros stripped to match the
                                    // site's unpadded day, e.g. "05-Mar-…" becomes "5-Mar-…" and
                                    // equals a row built from "5 Mar". Rows for any other day are
                                    // dropped.
                                    if (train.Time == owinForm["date"].TrimStart('0'))
                                    {
                                        TrainList.Add(train);
                                    }
                                }
                            }

                            cancelledTrains.TrainList = TrainList;
                            // Counts only the rows kept by the date filter, e.g. 3 matches on the
                            // partial page give "3 trains partially cancelled".
                            cancelledTrains.Message = TrainList.Count.ToString() + sType;

                            if (cancelledTrains != null)
                            {
                                DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST

                                if (!string.IsNullOrEmpty(cancelledTrains.Message))
                                {
                                    // Adds "#", so the first payload carries "3 trains
                                    // cancelled#". The message is never empty here, because it
                                    // always starts with the count.
                                    cancelledTrains.Message = cancelledTrains.Message.Trim('.') + "#";
                                }

                                string output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = cancelledTrains,
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                response.Content = new StringContent(output);

                                if (!string.IsNullOrEmpty(cancelledTrains.Message))
                                {
                                    // Swaps the "#" for "*", giving "3 trains cancelled*".
                                    cancelledTrains.Message = cancelledTrains.Message.Trim('#') + "*";
                                    output = JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = cancelledTrains,
                                        SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                            }
                            else
                            {
                                iStatus = 1; //null received from html 
                            }
                        }
                        else
                        {
                            // No matching table, or a table without rows, counts as nothing
                            // parsed, even though the date list was built.
                            iStatus = 1; //null received from html 
                        }
                    }
                    else
                    {
                        iStatus = 1; //null received from html 
                    }
                }
                else
                {
                    iStatus = 2; //Actually error page receieved
                }
            }
            catch (Exception ex)
            {
                iStatus = 3;
            }

            return await Task.FromResult(iStatus);
        }

        /// <summary>
        /// Parses a cancelled-trains page passed in the form into a Cancelled object, using the
        /// same message, three-option dropdown and "[SRC-DSTN]" table handling as the rescheduled
        /// parser. Its row shapes carry an optional cancelled-from/to column.
        /// </summary>
        public async Task<int> ProcessCancelTrain_Old()
        {
            int iStatus = 0;

            try
            {
                string wData = string.Format("excpDate={0}&excpDateType={0}&excpType={1}&cancelType={1}", owinForm["date"], owinForm["type"]);
                string htmlText = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(owinForm["html"].ToString()) : "Error";

                if (htmlText != "Error" && !htmlText.Contains("<head><title>Error</title></head>"))
                {
                    htmlText = Regex.Replace(htmlText, @"\s*(<[^>]+>)\s*", "$1", RegexOptions.Singleline)
                        .Replace("option", "my_option");

                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(htmlText);
                    if (htmlDoc != null)
                    {
                        Cancelled cancelledTrains = new Cancelled();
                        List<CancelledTrainObject> TrainList = new List<CancelledTrainObject>();

                        // May be overwritten by the caption row of the train table below.
                        HtmlNode messageRaw = htmlDoc.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");
                        if (messageRaw != null && !string.IsNullOrEmpty(messageRaw.InnerText))
                        {
                            cancelledTrains.Message = messageRaw.InnerText;
                        }


                        // Same rule as the rescheduled parser: only the first three options of the
                        // first form-control select are kept.
                        HtmlNode divDropDownValues = htmlDoc.DocumentNode.SelectSingleNode("//select[contains(@class,'form-control')]");
                        if (divDropDownValues != null && divDropDownValues.Descendants("my_option").Count() > 0)
                        {
                            int iCnt = 0;
                            List<DropDownValue> DropDownData = new List<DropDownValue>();
                            foreach (HtmlNode item in divDropDownValues.Descendants("my_option"))
                            {
                                if (iCnt < 3)
                                {
                                    DropDownValue objDDL = new DropDownValue();
                                    objDDL.halfdate = item.InnerText;
                                    objDDL.fulldate = item.Attributes["value"].Value;
                                    objDDL.selected = item.Attributes["selected"] != null ? true : false;
                                    DropDownData.Add(objDDL);
                                }
                                iCnt++;
                            }
                            cancelledTrains.DropDownData = DropDownData;
                        }


                        // The first table in document order whose text contains "[SRC-DSTN]" is
                        // used.
                        HtmlNode divTrainList = htmlDoc.DocumentNode.SelectSingleNode("//table[contains(.,'[SRC-DSTN]')]");
                        if (divTrainList != null && divTrainList.Descendants("tr").Count() > 0)
                        {
                            int iRow = 0;

                            foreach (HtmlNode item in divTrainList.Descendants("tr"))
                            {
                                iRow++;
                                // The caption row's text before the first '[' becomes the message.
                                if (iRow == 1)
                                {
                                    HtmlNode captionCell = item.SelectSingleNode("td");
                                    if (captionCell != null)
                                    {
                                        cancelledTrains.Message = captionCell.InnerText.Split('[')[0];
                                    }
                                }
                                // Cell count decides the row shape. Four-cell rows are only taken
                                // after row 3 and carry a from/to cell; three-cell rows are taken
                                // after row 2 and have none. Every other count is skipped.
                                int iCnt = item.ChildNodes.Count;
                                if ((iCnt == 4 && iRow > 3) || (iCnt == 3 && iRow > 2))
                                {
                                    CancelledTrainObject train = new CancelledTrainObject();
                                    // The first cell is split on the literal "&nbsp;" into
                                    // "number[name]" and "source-destination", parsed as in the
                                    // rescheduled parser; a malformed cell throws and gives status
                                    // 3.
                                    string[] arData = item.ChildNodes[0].InnerText.Split(new string[] { "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                                    train.TrainNumber = arData[0].Split('[')[0].Trim();
                                    train.TrainName = arData[0].Split('[')[1].Trim(']');
                                    train.Source = arData[1].Split('-')[0].Trim();
                                    train.Destination = arData[1].Split('-')[1].Trim();
                                    train.TrainType = item.ChildNodes[1].InnerText;
                                    train.Time = item.ChildNodes[2].InnerText;
                                    if (iCnt > 3)
                                    {
                                        // Splitting "AAA [x] BBB [y]" on ']' gives "AAA [x" and "
                                        // BBB [y"; each is trimmed and gets its ']' back, so from
                                        // is "AAA [x]" and to is "BBB [y]". A cell without a ']'
                                        // throws at index 1.
                                        string[] arTime = item.ChildNodes[3].InnerText.Split(']');
                                        train.CancledFrom = arTime[0].Trim() + "]";
                                        train.CancledTo = arTime[1].Trim() + "]";
                                    }
                                    TrainList.Add(train);
                                }
                            }

                            cancelledTrains.TrainList = TrainList;
                            if (cancelledTrains != null)
                            {
                                DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST

                                // Unlike the live version, the message here is the page's own
                                // text, and the train list is not filtered by date.
                                string output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = cancelledTrains,
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                response.Content = new StringContent(output);

                                if (!string.IsNullOrEmpty(cancelledTrains.Message))
                                {
                                    cancelledTrains.Message = cancelledTrains.Message.Trim('.') + "*";
                                    output = JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = true,
                                        Message = "Success",
                                        Data = cancelledTrains,
                                        SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                            }
                            else
                            {
                                iStatus = 1; //null received from html 
                            }
                        }
                        else
                        {
                            iStatus = 1; //null received from html 
                        }
                    }
                    else
                    {
                        iStatus = 1; //null received from html 
                    }
                }
                else
                {
                    iStatus = 2; //Actually error page receieved
                }
            }
            catch (Exception ex)
            {
                iStatus = 3;
            }

            return await Task.FromResult(iStatus);
        }

        /// <summary>
        /// Parses a train search result page passed in the form into a list of SearchTrain rows. It
        /// succeeds when either the page message or at least one row is found.
        /// </summary>
        public async Task<int> ProcessFilterTrain()
        {
            int iStatus = 0;

            try
            {
                string wData = string.Format("trainNo={0}", owinForm["trnno"]);
                string htmlText = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(owinForm["html"].ToString()) : "Error";

                if (htmlText != "Error" && !htmlText.Contains("<head><title>Error</title></head>"))
                {
                    // No option rename here, because this page's dropdowns are not read.
                    htmlText = Regex.Replace(htmlText, @"\s*(<[^>]+>)\s*", "$1", RegexOptions.Singleline);

                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(htmlText);
                    if (htmlDoc != null)
                    {
                        List<SearchTrain> TrainList = new List<SearchTrain>();

                        string message = "";
                        // Kept in a local string rather than on a result object, because the list
                        // itself is serialized as Data.
                        HtmlNode messageRaw = htmlDoc.DocumentNode.SelectSingleNode("//td[@id='divMessageText']");
                        if (messageRaw != null && !string.IsNullOrEmpty(messageRaw.InnerText))
                        {
                            message = messageRaw.InnerText;
                        }


                        // The table is located by its instruction text; the first table containing
                        // that text in document order is used.
                        HtmlNode divTrainList = htmlDoc.DocumentNode.SelectSingleNode("//table[contains(.,'Click on Train no. for Running Status')]");
                        if (divTrainList != null && divTrainList.Descendants("tr").Count() > 0)
                        {
                            int iRow = 0;

                            foreach (HtmlNode item in divTrainList.Descendants("tr"))
                            {
                                iRow++;
                                // The first three rows are skipped. Later rows need at least four
                                // cells, read by position as number, name, type and
                                // source/destination.
                                if (iRow > 3 && item.ChildNodes.Count > 3)
                                {
                                    SearchTrain train = new SearchTrain();
                                    train.TrainNo = item.ChildNodes[0].InnerText;
                                    train.TrainName = item.ChildNodes[1].InnerText;
                                    train.TrainType = item.ChildNodes[2].InnerText;
                                    train.SrcDes = item.ChildNodes[3].InnerText;
                                    TrainList.Add(train);
                                }
                            }
                        }


                        // Either a message or a row is enough. Only a page with neither gives
                        // status 1.
                        if (!string.IsNullOrEmpty(message) || TrainList.Count > 0)
                        {
                            DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST

                            // The page message, if any, takes the place of "Success", and Data is
                            // null rather than an empty list when no rows were found.
                            string output = JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = !string.IsNullOrEmpty(message) ? message : "Success",
                                Data = TrainList.Count > 0 ? TrainList : null,
                                SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            response.Content = new StringContent(output);

                            // The marker is only added to a real page message. For example "No
                            // train found." becomes "No train found*".
                            if (!string.IsNullOrEmpty(message) && message != "Success")
                            {
                                message = message.Trim('.') + "*";
                                output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = !string.IsNullOrEmpty(message) ? message : "Success",
                                    Data = TrainList.Count > 0 ? TrainList : null,
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                        }
                        else
                        {
                            // Neither a message nor any train row was found.
                            iStatus = 1; //null received from html 
                        }
                    }
                    else
                    {
                        iStatus = 1; //null received from html 
                    }
                }
                else
                {
                    iStatus = 2; //Actually error page receieved
                }
            }
            catch (Exception ex)
            {
                iStatus = 3;
            }

            return await Task.FromResult(iStatus);
        }

        /// <summary>
        /// Reads the station dropdown of a train's route page passed in the form. With no station
        /// code it returns every station. With a code it checks whether the train serves that
        /// station on the requested day and returns a message when it does not.
        /// </summary>
        public async Task<int> ProcessLiveStatusTrainRoute()
        {
            int iStatus = 0;

            try
            {
                List<LiveStatus_Route> liveStatusList = null;
                // A present code is stored as code plus "#false", matching the option value format
                // it is compared with. A missing code leaves an empty string and means all
                // stations.
                string wCode = owinForm["srccode"] != null ? owinForm["srccode"] + "#false" : "";
                string wData = string.Format("trainNo={0}&jDate={1}&jDateDay={2}&jStation={3}", owinForm["train_no"], owinForm["full_date"], owinForm["day"], wCode);
                // As in the other parsers, a missing html field becomes the "Error" sentinel and
                // leads to status 2.
                string htmlText = !string.IsNullOrEmpty(owinForm["html"]) ? WebUtility.UrlDecode(owinForm["html"].ToString()) : "Error";

                if (htmlText != "Error" && !htmlText.Contains("<head><title>Error</title></head>"))
                {
                    htmlText = Regex.Replace(htmlText, @"\s*(<[^>]+>)\s*", "$1", RegexOptions.Singleline)
                        .Replace("option", "my_option");

                    HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
                    htmlDoc.LoadHtml(htmlText);
                    if (htmlDoc != null)
                    {
                        liveStatusList = new List<LiveStatus_Route>();

                        // The first select whose id contains "jStation" holds the route, one
                        // renamed option per station.
                        HtmlNode liveStatusData = htmlDoc.DocumentNode.SelectSingleNode("//select[contains(@id,'jStation')]");
                        if (liveStatusData != null && liveStatusData.Descendants("my_option").Count() > 0)
                        {
                            foreach (HtmlNode item in liveStatusData.Descendants("my_option"))
                            {
                                // Options without a title are skipped, so placeholder entries
                                // never become stations.
                                if (item.Attributes["title"] != null)
                                {
                                    // With a code, only options whose value equals "code#false"
                                    // exactly are kept.
                                    if (wCode == "" || wCode == item.Attributes["value"].Value)
                                    {
                                        LiveStatus_Route stat = new LiveStatus_Route();
                                        stat.RunsOn = item.Attributes["title"].Value;
                                        stat.Code = item.Attributes["value"].Value;
                                        stat.Name = item.InnerText;
                                        liveStatusList.Add(stat);
                                    }
                                }
                            }
                        }
                    }

                    // An empty list, whether from a missing select or no matching option, gives
                    // status 1.
                    if (liveStatusList != null && liveStatusList.Count > 0)
                    {
                        LiveStatus_Route trainObject;
                        // A station code means a single-station check; no code means the whole
                        // route list is returned.
                        if (!string.IsNullOrEmpty(wCode))
                        {
                            trainObject = liveStatusList[0];
                            // The day test uses the upper-cased title, so the requested day must
                            // be upper case to match, e.g. "MON" inside "MON WED FRI". A missing
                            // day throws and gives status 3. A title containing "DAILY" always
                            // passes.
                            if (trainObject != null && !trainObject.RunsOn.ToUpper().Contains(owinForm["day"]) && !trainObject.RunsOn.ToUpper().Contains("DAILY"))
                            {
                                DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST
                                // The message uses the title text before any '#', or the whole
                                // title when there is none.
                                string msg = !string.IsNullOrEmpty(trainObject.RunsOn) ? trainObject.RunsOn.Contains("#") ? trainObject.RunsOn.Split('#')[0] : trainObject.RunsOn : "";
                                string output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = string.Format("Train touches given station on: {0}", msg),
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                                response.Content = new StringContent(output);

                                if (!string.IsNullOrEmpty(trainObject.RunsOn))
                                {
                                    output = JsonConvert.SerializeObject(new GenericSuccess()
                                    {
                                        Status = true,
                                        Message = string.Format("Train touches given station on: {0}*", msg),
                                        SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                    });
                                }
                            }
                            else 
                            {
                                // The train serves the station on the requested day or daily, so
                                // status 1 is returned and response.Content is not set.
                                iStatus = 1; //null received from html 
                            }
                        }
                        else
                        {
                            // Returns every titled station in dropdown order as Data.
                            DateTime rcDate_ist = DateTime.UtcNow.AddMinutes(330); //+5:30 IST
                            string output = JsonConvert.SerializeObject(new GenericSuccess()
                            {
                                Status = true,
                                Message = "Success",
                                Data = liveStatusList,
                                SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                            });
                            response.Content = new StringContent(output);

                            if (liveStatusList.Count > 0)
                            {
                                // The marker is appended to the first station's RunsOn; the list
                                // is never empty here because of the earlier count check.
                                liveStatusList[0].RunsOn = liveStatusList[0].RunsOn + "*";
                                output = JsonConvert.SerializeObject(new GenericSuccess()
                                {
                                    Status = true,
                                    Message = "Success",
                                    Data = liveStatusList,
                                    SyncDate = rcDate_ist.ToString("dd-MM-yyyy HH:mm:ss")
                                });
                            }
                        }
                    }
                    else
                    {
                        iStatus = 1; //null received from html 
                    }
                }
                else
                {
                    iStatus = 2; //Actually error page receieved
                }
            }
            catch (Exception ex)
            {
                iStatus = 3;
            }

            return await Task.FromResult(iStatus);
        }
    }
}
