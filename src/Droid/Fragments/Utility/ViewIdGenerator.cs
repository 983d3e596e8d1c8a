/*
 * Hands out view ids for views built in code, as View.generateViewId does from API 17 on: ids
 * count up from 1 and wrap before 0x00FFFFFF, so they never reach the 0x7F.... range of the ids
 * aapt gives to resources.
 */
using System.Threading;

namespace RailApp.Droid.Fragments.Utility
{
    public static class ViewIdGenerator
    {
        private static int nextGeneratedId = 1;

        public static int GenerateViewId()
        {
            while (true)
            {
                int result = nextGeneratedId;
                int newValue = result + 1;
                if (newValue > 0x00FFFFFF)
                {
                    newValue = 1;
                }
                if (Interlocked.CompareExchange(ref nextGeneratedId, newValue, result) == result)
                {
                    return result;
                }
            }
        }
    }
}
