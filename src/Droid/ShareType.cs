/*
 * Channel of a share, sent as ShareData.Type to NativeHelper.ShareText (1 mail, 2 WhatsApp,
 * anything else SMS).
 */
namespace RailApp.Droid
{
    public enum ShareType
    {
        Email = 1,
        WhatsApp = 2,
        SMS = 3
    }
}
