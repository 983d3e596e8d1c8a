/*
 * Smaller shapes the app passes between its screens, Process.Data and the backend: the setting
 * files list, web-page and share requests, device data (connection check, position),
 * cab search, metro route replies and the near-by menu items.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class SettingApi
    {
        public List<MealCharge> MealChargeData { get; set; }
        public List<MealMenu> MealMenuData { get; set; }
        public List<Budget> BudgetData { get; set; }
        public List<Budget> BudgetImageData { get; set; }
        public List<RefundRules> RefundRulesData { get; set; }
    }

    public class MealCharge
    {
        public string File_Url { get; set; }
        public string File_type { get; set; }
    }

    public class MealMenu
    {
        public string File_Url { get; set; }
        public string File_type { get; set; }
    }

    public class Budget
    {
        public string File_Url { get; set; }
        public string File_type { get; set; }
    }

    public class RefundRules
    {
        public string File_Url { get; set; }
        public string File_type { get; set; }
    }

    public class HTML_RequestData
    {
        public string URL { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public bool Status { get; set; }
        public bool isSELROVEX { get; set; }
    }

    public class ShareData
    {
        public string Message { get; set; }
        public string Subject { get; set; }
        public string To { get; set; }
        public int Type { get; set; }
    }

    public class CheckConnection
    {
        public string Status { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
    }

    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
    }

    public class CabData
    {
        public string Address { get; set; }
        public string Type { get; set; }
    }

    public class CabResponse
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Address { get; set; }
        public CabResult Data { get; set; }
    }

    /// <summary>
    /// One reply for both providers: categories, code, message and times as Ola answers, products
    /// as Uber answers.
    /// </summary>
    public class CabResult
    {
        public List<CabCategory> categories { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public object times { get; set; }
        public List<CabProduct> products { get; set; }
    }

    public class MetroRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public long SourceId { get; set; }
        public long DestinationId { get; set; }
        public List<MetroDatum> Data { get; set; }
    }

    /// <summary>
    /// One route option of the metro reply, with the device's position on it when it was found.
    /// </summary>
    public class MetroDatum : result
    {
        public new List<MetroRouteStop> Route { get; set; }
        public double CurrLatitude { get; set; }
        public double CurrLongitude { get; set; }
        public string CurrStartStop { get; set; }
        public string CurrEndStop { get; set; }
    }

    /// <summary>
    /// A stop of a metro route option; the position is read as double, as the device position is.
    /// </summary>
    public class MetroRouteStop : Station
    {
        public new double Latitude { get; set; }
        public new double Longitude { get; set; }
    }

    public class NearByObject
    {
        public string Name { get; set; }
        public string Clr { get; set; }
        public int ResId { get; set; }
    }
}
