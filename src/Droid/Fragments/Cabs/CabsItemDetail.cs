/*
 * One tile of the cabs home list: the provider title and its image resource id.
 */
namespace RailApp.Droid.Fragments.Cabs
{
    public class CabsItemDetail
    {
        public string ItemTitle { get; set; }
        public int ItemImage { get; set; }
    }
}
