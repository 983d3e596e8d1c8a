/*
 * A picture walkthrough of the guide: its title and the drawable ids of its pages in the order
 * they are shown. Guide passes it to GuideImage as JSON under "imageData".
 */
namespace RailApp.Droid.Fragments.Guide
{
    public class GuideImageInfo
    {
        public string title { get; set; }
        public int[] imageId { get; set; }
    }
}
