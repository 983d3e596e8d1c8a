/*
 * Choices offered by the train option dialog and the share dialogs. The values travel as
 * ShareData.Type; the share types match what NativeHelper.ShareText reads (1 mail, 2 WhatsApp,
 * anything else SMS).
 */
namespace RailApp.Droid
{
    public class CommonEnums
    {
        public enum SearchOptions
        {
            SEATAVAILABILITY = 1,
            FARE = 2,
            TRAINRUNNING = 3,
            TRAINROUTE = 4,
            PLATFORMLOCATOR = 5
        }

        public enum ShareType
        {
            Email = 1,
            Whatsapp = 2,
            SMS = 3
        }
    }
}
