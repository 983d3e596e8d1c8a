/*
 * Turns '#'-delimited train and station strings into PopularTrains and PopularStations objects,
 * and either returns them or serialises them to JSON and hands them to Process.Data on a
 * background thread. The save methods are async void, so callers cannot await them; any parsing or
 * call failure is logged with the input instead of thrown.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Utility
{
    public class RecentSearch
    {
        /// <summary>
        /// Expects "name-start-end#number#source#destination", e.g. "Night
        /// Mail-Alpha-Beta#12345#ALP#BET"; a hyphen inside the name shifts Starts and Ends, and
        /// fewer parts throw and are logged. RunsOn is not filled here.
        /// </summary>
        public async static void SaveRecentPopTrain(string trainInfo)
        {

            try
            {
                PopularTrains popNewTrain = new PopularTrains();
                popNewTrain.TrainName = trainInfo.Split('#')[0].Split('-')[0];
                popNewTrain.TrainNo = trainInfo.Split('#')[1];
                popNewTrain.Starts = trainInfo.Split('#')[0].Split('-')[1];
                popNewTrain.Ends = trainInfo.Split('#')[0].Split('-')[2];
                popNewTrain.SourceStationCode = trainInfo.Split('#')[2];
                popNewTrain.DestinationStationCode = trainInfo.Split('#')[3];

                await processCall((int)API.POPULAR_TRAINS_API, JsonConvert.SerializeObject(popNewTrain));
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("RecentSaveUtil SaveRecentPopTrain" + trainInfo, ex);
            }
        }

        /// <summary>
        /// Expects "name#code"; a string without '#' throws and is logged.
        /// </summary>
        public async static void SaveRecentPopStation(string stationInfo)
        {

            try
            {
                PopularStations popNewStation = new PopularStations();
                popNewStation = new PopularStations()
                {
                    StationName = stationInfo.Split('#')[0],
                    StationCode = stationInfo.Split('#')[1]
                };

                await processCall((int)API.POPULAR_STATIONS_API, JsonConvert.SerializeObject(popNewStation));
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("RecentSaveUtil SaveRecentPopStation" + stationInfo, ex);
            }
        }

        /// <summary>
        /// Runs Process.Data on the thread pool and resumes on the captured context after it
        /// finishes.
        /// </summary>
        private async static Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Process.Data(mode, data)).ConfigureAwait(true);
        }

        public static PopularStations GetPopStationObj(string stationInfo)
        {
            PopularStations popNewStation = new PopularStations();
            return popNewStation = new PopularStations()
            {
                StationName = stationInfo.Split('#')[0],
                StationCode = stationInfo.Split('#')[1]
            };
        }

        /// <summary>
        /// Uses the same layout as SaveRecentPopTrain plus a fifth RunsOn part; missing parts throw
        /// to the caller.
        /// </summary>
        public static PopularTrains GetPopTrainsObj(string trainInfo)
        {
            return new PopularTrains()
            {
                TrainName = trainInfo.Split('#')[0].Split('-')[0],
                TrainNo = trainInfo.Split('#')[1],
                Starts = trainInfo.Split('#')[0].Split('-')[1],
                Ends = trainInfo.Split('#')[0].Split('-')[2],
                SourceStationCode = trainInfo.Split('#')[2],
                DestinationStationCode = trainInfo.Split('#')[3],
                RunsOn = trainInfo.Split('#')[4],
            }; ;
        }
    }
}
