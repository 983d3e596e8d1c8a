/*
 * Sends live running status requests through NativeHelper.processCall and returns the raw response
 * text. The plain mode posts a JSON LiveStatusPost with train number, date and optional code,
 * while the GPS mode sends only the train number.
 */
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using System.Threading.Tasks;

namespace RailApp.Droid.Fragments.Utility
{
    class LiveStatusHTTPCall
    {
        public static async Task<string> LiveStatusAsync(string trainNo, string date, string srccode = "") //async
        {
            var ls = new LiveStatusPost()
            {
                train_no = trainNo,
                full_date = date,
                mode = srccode,
            };
            string sendContent = JsonConvert.SerializeObject(ls);

            return await NativeHelper.processCall((int)API.LIVE_STATUS_API, sendContent);
        }

        public static async Task<string> LiveStatusGPSAsync(string trainNo) //async
        {
            return await NativeHelper.processCall((int)API.GPS_LIVE_STATUS_API, trainNo);
        }
    }

}
