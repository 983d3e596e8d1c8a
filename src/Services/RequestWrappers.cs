/*
 * Bodies the app posts to its backend as JSON (device details with the sync date, the push token,
 * a PNR to update or delete, a feedback message) and the backend replies read back: the settings
 * snapshot of the Init mode and the store version of the update banner.
 */
using System;

namespace RailApp.Services
{
    public class RequestWrapper
    {
        public string DeviceId { get; set; }
        public int DeviceType { get; set; }
        public DateTime SyncDate { get; set; }
        public int? Counter { get; set; }
    }

    public class MainWrapper
    {
        public string DeviceId { get; set; }
        public int DeviceType { get; set; }
        public string Token { get; set; }
    }

    public class RestPnrWrapper
    {
        public string PNR { get; set; }
        public string DeviceId { get; set; }
    }

    public class PnrWrapper : RestPnrWrapper
    {
    }

    public class FeedbackWrapper
    {
        public string DeviceId { get; set; }
        public int DeviceType { get; set; }
        public string DeviceToken { get; set; }
        public string DeviceVersion { get; set; }
        public string Message { get; set; }
        public int Rating { get; set; }
    }

    public class RailwayFeedback : FeedBackData
    {
    }

    /// <summary>
    /// VerisonNum is spelt as the store-version reply spells it.
    /// </summary>
    public class UpdateText
    {
        public bool Status { get; set; }
        public string VerisonNum { get; set; }
        public string WhatNew { get; set; }
    }

    /// <summary>
    /// The settings snapshot that the Init mode returns; the timeouts and retries are numbers.
    /// </summary>
    public class DataWrapper
    {
        public string deviceIdValue { get; set; }
        public string platformValue { get; set; }
        public string modelValue { get; set; }
        public string osVersionValue { get; set; }
        public string appVersionValue { get; set; }
        public string siteUrlValue { get; set; }
        public string storeapp_version { get; set; }
        public string complaintUrl { get; set; }
        public string complaintTrackUrl { get; set; }
        public string scrappingValue { get; set; }
        public string cric_siteurlValue { get; set; }
        public string metro_siteurlValue { get; set; }
        public string RailServerdate { get; set; }
        public string ARPValue { get; set; }
        public string CurrentMode { get; set; }
        public string RailScrapping { get; set; }
        public string TrainScrapping { get; set; }
        public string MntesScrapping { get; set; }
        public string PushEnableUrl { get; set; }
        public string ApiCaptchaUrl { get; set; }
        public int AdStart { get; set; }
        public int AdIncrement { get; set; }
        public int ConcessionCheck { get; set; }
        public int globalTimeout { get; set; }
        public int retry { get; set; }
        public int reviewRetry { get; set; }
        public int pnrTimeout { get; set; }
        public int pnrRetry { get; set; }
        public int seatTimeout { get; set; }
        public int seatRetry { get; set; }
        public int fareTimeout { get; set; }
        public int fareRetry { get; set; }
        public int livestatusTimeout { get; set; }
        public int livestatusRetry { get; set; }
    }
}
