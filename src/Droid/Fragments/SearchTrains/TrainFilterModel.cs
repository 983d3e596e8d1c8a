/*
 * Filter choices applied to a train search result: a train number or name text, pantry only,
 * and the travel classes, train types and running days to keep. FilterTrainsFragment fills it and
 * stores it on FindTrainResult, which filters its list by it.
 */
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.SearchTrains
{
    public class TrainFilterModel
    {
        public string trainNumberName = "";
        public bool pantry;
        public List<string> classSet = new List<string>();
        public List<string> trainType = new List<string>();
        public List<string> weekDays = new List<string>();

        /// <summary>
        /// Drops every choice. The lists are emptied in place.
        /// </summary>
        public void clearData()
        {
            trainNumberName = "";
            pantry = false;
            classSet?.Clear();
            trainType?.Clear();
            weekDays?.Clear();
        }

        /// <summary>
        /// True when no choice would narrow the list.
        /// </summary>
        public bool isSearchEmpty()
        {
            return string.IsNullOrWhiteSpace(trainNumberName) && !pantry
                && (classSet == null || classSet.Count == 0)
                && (trainType == null || trainType.Count == 0)
                && (weekDays == null || weekDays.Count == 0);
        }
    }
}
