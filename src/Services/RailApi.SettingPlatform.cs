/*
 * Builds JSON replies for a rail companion app and writes them to the shared response content,
 * returning an integer status code. ProcessSetting scans four local folders and groups their files
 * into a SettingApi listing. ProcessPlatform reads a booking's PNR status page, follows its train
 * link to a second page, and extracts platform and coach-position text into a PlatformInfo. The
 * refund and e-mail handlers write fixed replies. In every method the work runs synchronously
 * before the already-completed task is awaited, and the code is 0 on success, 1 when a PNR page
 * has neither data nor heading, 2 when the PNR page cannot be fetched, and 3 after any caught
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HtmlAgilityPack;
using RailApp.Helpers;
namespace RailApp.Services
{
    public partial class RailApi
    {
        /// <summary>
        /// Lists every file in the meal, menu, budget and refund folders and serializes them into a
        /// SettingApi under a fixed SyncDate string rather than the current time. The folder paths
        /// are relative, so they resolve against the process's current directory. A missing folder
        /// makes GetFiles throw, which leaves no content written and returns 3.
        /// </summary>
        public async Task<int> ProcessSetting()
        {
            int responseCode = 0;
            try
            {
                // folder_path is prefixed to each relative folder, so every File_Url starts with a
                // slash followed by the folder and then the file name.
                string  folder_path = "/", meal_folder_path = "files/menumeals/", meal_menu_folder_path = "files/meal_menu/", budget_folder_path = "files/railway_budget/", refund_rules_folder_path = "files/refund_rules/";
                List<MealCharge> MealChargeData = new List<MealCharge>();
                List<MealMenu> MealMenuData = new List<MealMenu>();
                List<Budget> BudgetData = new List<Budget>();
                List<Budget> BudgetImageData = new List<Budget>();
                List<RefundRules> RefundRulesData= new List<RefundRules>();
                FileInfo[] mej = new DirectoryInfo(meal_folder_path).GetFiles("*.*");
                FileInfo[] mdj = new DirectoryInfo(meal_menu_folder_path).GetFiles("*.*");
                FileInfo[] bj = new DirectoryInfo(budget_folder_path).GetFiles("*.*");
                FileInfo[] rrf = new DirectoryInfo(refund_rules_folder_path).GetFiles("*.*");
                for (int t = 0; t < mej.Count(); t++)
                {
                    MealCharge md = new MealCharge();
                    md.File_Url = folder_path + meal_folder_path + mej[t].Name;
                    md.File_type = "image";
                    MealChargeData.Add(md);
                }
                for (int t = 0; t < mdj.Count(); t++)
                {
                    MealMenu md = new MealMenu();
                    md.File_Url = folder_path + meal_menu_folder_path + mdj[t].Name;
                    md.File_type = "html";
                    MealMenuData.Add(md);
                }
                // Budget files are split by extension. The comparison is case-sensitive, so
                // "a.html" and "a.htm" go to BudgetData as html, while "a.HTML" or "a.png" go to
                // BudgetImageData as image.
                for (int t = 0; t < bj.Count(); t++)
                {
                    Budget md = new Budget();
                    md.File_Url = folder_path + budget_folder_path + bj[t].Name;
                    if (Path.GetExtension(md.File_Url) == ".html" || Path.GetExtension(md.File_Url) == ".htm")
                    {
                        md.File_type = "html";
                        BudgetData.Add(md);
                    }
                    else
                    {
                        md.File_type = "image";
                        BudgetImageData.Add(md);
                    }
                   
                }
                for (int t = 0; t < rrf.Count(); t++)
                {
                    RefundRules md = new RefundRules();
                    md.File_Url = folder_path + refund_rules_folder_path + rrf[t].Name;
                    md.File_type = "html";
                    RefundRulesData.Add(md);
                }
                SettingApi api = new SettingApi();
                api.MealChargeData = MealChargeData;
                api.BudgetData = BudgetData;
                api.BudgetImageData = BudgetImageData;
                api.RefundRulesData = RefundRulesData;
                api.MealMenuData = MealMenuData;
                response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = api, SyncDate = "2016-02-26" }));
            }
            catch (Exception)
            {
                responseCode = 3;
            }
            return await Task.FromResult<int>(responseCode);
        }
        /// <summary>
        /// Scrapes the PNR status page for the pnrnumber form field. It takes the train link from
        /// the first cell and the source and destination cells from the fourth row, then loads the
        /// linked train page to check its heading. A missing row, cell or slash segment throws and
        /// is caught as 3.
        /// </summary>
        public async Task<int> ProcessPlatform()
        {
            int responseCode = 0;
            try
            {
                HtmlDocument doc = new HtmlDocument();
                PlatformInfo result = null;
                String sourceOrderNumber = "";
                String trainNumberProper="";
                String html = RailPost.PostData(String.Format("http://indiarailinfo.com/pnr/status/{0}", owinForm["pnrnumber"]), "", "", "", "GET", "", true, false, 90);
                // "Error" and empty text are both treated as a failed fetch. In that case nothing
                // is written to response here and the code is 2.
                if (html != "Error" && !String.IsNullOrEmpty(html))
                {
                    doc.LoadHtml(html);
                    if (doc != null)
                    {
                        //GETTING TRAIN NUMBER AND CLASS FROM PNR STATUS PAGE
                        #region ply1
                        var trainNumberDiv = doc.DocumentNode.SelectSingleNode("//div[@class='listingcapsulehalf']/table");
                        if (trainNumberDiv != null)
                        {
                            var columns = trainNumberDiv.SelectNodes("tr")[0].SelectSingleNode("td");
                            if (!String.IsNullOrEmpty(columns.InnerHtml))
                            {
                                // The train page id is whatever GetStringInBetween returns between
                                // "?cmp=" and ">", with any double quotes removed so that an
                                // attribute's closing quote does not end up in the URL.
                                sourceOrderNumber = GetStringInBetween("?cmp=", ">", columns.InnerHtml, false, false).Replace("\"", "");
                            }
                            // Row 3 holds the journey. Its cell 1 is the source and cell 2 the
                            // destination; each has an anchor with the station text and a div with
                            // the platform text.
                            var tableTrains = trainNumberDiv.SelectNodes("tr")[3];
                            if (tableTrains != null)
                            {
                                var columnsSource = tableTrains.SelectNodes("td")[1];
                                var columnsDest = tableTrains.SelectNodes("td")[2];
                                String htmlPlatformProcess = RailPost.PostData(String.Format("http://indiarailinfo.com/train/{0}", sourceOrderNumber), "", "", "", "GET", "", true, false, 90);
                                // Newlines and tabs are stripped before parsing, so node text read
                                // from the train page carries none of them.
                                htmlPlatformProcess = htmlPlatformProcess.Replace("\n", "").Replace("\t", "");
                                HtmlDocument docPlatformProcess = new HtmlDocument();
                                docPlatformProcess.LoadHtml(htmlPlatformProcess);
                                if (docPlatformProcess != null)
                                {
                                    var tableTrainDetails = docPlatformProcess.DocumentNode.SelectSingleNode("//div[@id='Div']");
                                    if (tableTrainDetails != null)
                                    {
                                        // Takes the heading's first text node up to the first
                                        // slash. For example, "X &rArr; 12345/AAA/BBB" gives "X
                                        // &rArr; 12345", and the check below then keeps only "
                                        // 12345", including the space after the arrow entity,
                                        // because nothing trims it.
                                        trainNumberProper = tableTrainDetails.SelectSingleNode("h1").FirstChild.InnerText.Split('/')[0];

                                        if (trainNumberProper.Contains("&rArr;"))
                                        {
                                            string str = "&rArr;";
                                            int pos = trainNumberProper.IndexOf(str);
                                            if (pos != -1)
                                            {
                                                trainNumberProper = trainNumberProper.Substring(pos + str.Length);
                                            }
                                        }
                                        string sourcePlatform = columnsSource.Element("a").InnerText;
                                        // Keeps only the second slash segment, so "AAA/BBB"
                                        // becomes "BBB" and "A/B/C" becomes "B". Text without a
                                        // slash is kept whole.
                                        if (sourcePlatform.Contains("/"))
                                        {
                                            sourcePlatform = sourcePlatform.Split('/')[1];
                                        }
                                        string destPlatform = columnsDest.Element("a").InnerText;
                                        if (destPlatform.Contains("/"))
                                        {
                                            destPlatform = destPlatform.Split('/')[1];
                                        }
                                        // Indexing segment 1 throws when the heading text has no
                                        // slash, which sends the whole call to the catch and
                                        // returns 3.
                                        string fromStationCode = tableTrainDetails.SelectSingleNode("h1").FirstChild.InnerText.Split('/')[1];

                                        result = new PlatformInfo();
                                        // Removes the "Platform#" label and surrounding spaces, so
                                        // a div reading "Platform# 4 " yields "4".
                                        result.SourcePlatformInfo = columnsSource.Element("div").InnerText.Replace("Platform#", "").Trim();
                                        result.DestinationPlatformInfo = columnsDest.Element("div").InnerText.Replace("Platform#", "").Trim();
                                        //get current status
                                        String[] currentStatusString = doc.DocumentNode.SelectSingleNode("//div[@class='latestpnrstatus']").InnerHtml.Replace("</span>", "").Replace("<br>", "</span>").Replace("Passenger", "^").Split('^');
                                        int count = 0;

                                        List<CurrentStatus> currentStatusList = new List<CurrentStatus>();
                                        // Starts at 1 because segment 0 is the text before the
                                        // first "Passenger". Within each segment, BookingStatus
                                        // runs from "&nbsp;" to the former "<br>", and Status runs
                                        // from the pnravl span to "&nbsp;".
                                        for (int bcs = 1; bcs < currentStatusString.Length; bcs++)
                                        {
                                            count++;
                                            CurrentStatus cs = new CurrentStatus();
                                            cs.BookingStatus = GetStringInBetween("&nbsp;", "</span>", currentStatusString[bcs], false, false);
                                            cs.Status = GetStringInBetween("<span class=\"pnravl\">", "&nbsp;", currentStatusString[bcs], false, false);
                                            currentStatusList.Add(cs);
                                        }
                                    }

                                    List<CoachPosition> resultCoach = new List<CoachPosition>();
                                    List<String> resultCoachList = new List<string>();
                                    CoachPosition resultCoachObj = new CoachPosition();
                                    // The coach-position markup is looked up in the PNR page
                                    // document, not in the train page.
                                    var positionDiv = doc.DocumentNode.SelectSingleNode("//div[@class='rake']");
                                    if (positionDiv != null)
                                    {
                                        var matchedDiv = positionDiv.SelectSingleNode("//div[@style='background-color:#FF6A00;']");
                                        if (matchedDiv != null)
                                        {
                                            // A matched div needs at least two child nodes,
                                            // because child 0 supplies the position text and child
                                            // 1 the coach code. With fewer children, no coach is
                                            // recorded.
                                            if (matchedDiv.ChildNodes.Count > 1)
                                            {
                                                String coachCode = matchedDiv.ChildNodes[1].InnerText.Replace("&nbsp;", "");
                                                resultCoachObj.Position = matchedDiv.ChildNodes[0].InnerText.Replace("&nbsp;", "");
                                                resultCoachObj.CoachCode = coachCode;
                                                resultCoachObj.Class = "";

                                                resultCoach.Add(resultCoachObj);
                                            }
                                        }
                                    }

                                    foreach (CoachPosition row in resultCoach)
                                    {
                                        // Joins positions with commas, adding a separator only
                                        // once CoachPosition already has text. Positions "5" and
                                        // "7" would give "5,7", but this code adds at most one
                                        // entry.
                                        result.CoachPosition = result.CoachPosition + (!String.IsNullOrEmpty(result.CoachPosition) ? "," : "") + row.Position;
                                    }
                                }

                            }
                        }
                        #endregion
                    }
                    // Without a PlatformInfo, the page's first h2 text, lowercased and trimmed, is
                    // sent as the message with Status still true. A page with no h2 either yields
                    // code 1 and no content.
                    if (result != null)
                    {
                        // SyncDate is UTC shifted forward by 330 minutes and formatted
                        // day-month-year with 24-hour time.
                        response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = result, SyncDate = (DateTime.UtcNow.AddMinutes(330)).ToString("dd-MM-yyyy HH:mm:ss") }));
                    }
                    else
                    { 
                        var errorHeading = doc.DocumentNode.SelectSingleNode("//h2");
                        if (errorHeading != null)
                        {
                            response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = errorHeading.InnerText.ToLower().Trim(), SyncDate = (DateTime.UtcNow.AddMinutes(330)).ToString("dd-MM-yyyy HH:mm:ss") }));
                        }
                        else
                        {
                            responseCode = 1;
                        }
                    }
                }
                else
                {
                    responseCode = 2;
                }
            }
            catch (Exception ex)
            {
                responseCode = 3;
            }

            return await Task.FromResult<int>(responseCode);
        }
        /// <summary>
        /// Always writes a success reply with empty Data and the shifted timestamp. Only a
        /// serialization exception would change the code to 3.
        /// </summary>
        public async Task<int> ProcessRefundCalculator()
        {
            int responseCode = 0;
            try
            {
                
                response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericSuccess() { Status = true, Message = "Success", Data = "", SyncDate = (DateTime.UtcNow.AddMinutes(330)).ToString("dd-MM-yyyy HH:mm:ss") }));
            }
            catch (Exception)
            {
                responseCode = 3;
            }
            return await Task.FromResult<int>(responseCode);
        }
        /// <summary>
        /// Reads the message, subject and cc form fields and then always writes a GenericFailure
        /// asking to retry, with Status false and code 0. isAndroid is not consulted. There is no
        /// try block, so a missing messagebody makes Replace throw out of the method instead of
        /// producing code 3.
        /// </summary>
        public async Task<int> ProcessDeviceEmail(bool isAndroid)
        {
            int responseCode = 0;
            String msg = owinForm["messagebody"];
            String subject = owinForm["subject"];
            String cc = owinForm["cc"];
            // Literal backslash sequences are replaced before real line breaks. Escaped "\\r\\n"
            // goes first so its "\\n" part is not converted alone, which would leave a stray
            // "\\r". Real "\r\n" goes before "\n" for the same reason.
            msg = msg.Replace("\\r\\n", "<br />").Replace("\\n", "<br />").Replace("\r\n", "<br />").Replace("\n", "<br />");
            response.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new GenericFailure() { Status = false, Message = "Please try again later...", SyncDate = (DateTime.UtcNow.AddMinutes(330)).ToString("dd-MM-yyyy HH:mm:ss") }));
            return await Task.FromResult<int>(responseCode);
        }
    }
}
