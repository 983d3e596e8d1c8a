/*
 * Takes the text before the first space of a full train name, so "12345 Mail" gives "12345".
 */
namespace RailApp.Droid.Fragments.Utility
{
    public class GetTrainNameNumber
    {
        public static string getTrainNumberFromTrainFullName(string fullname)
        {
            if (fullname.Contains(" "))
            {
                return fullname.Substring(0, fullname.IndexOf(" "));
            }
            return fullname;
        }
    }
}
