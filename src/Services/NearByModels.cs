/*
 * Reply models of the near-by screens: Google Places (autocomplete, details and nearby search),
 * the pictures around a place (instagramlatlong) and the cab lists. Member names are those of the
 * JSON replies.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    /// <summary>
    /// A details reply fills result, a nearby search fills results; status is "OK" on success.
    /// </summary>
    public class PlacesRootObject
    {
        public string status { get; set; }
        public Result result { get; set; }
        public List<Result> results { get; set; }
    }

    public class Result
    {
        public PlaceGeometry geometry { get; set; }
        public string name { get; set; }
        public string place_id { get; set; }
        public string vicinity { get; set; }
        public double rating { get; set; }
        public string formatted_phone_number { get; set; }
        public string international_phone_number { get; set; }
        public string website { get; set; }
        public string icon { get; set; }
    }

    public class PlaceGeometry
    {
        public PlaceLocation location { get; set; }
    }

    public class PlaceLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    /// <summary>
    /// The autocomplete reply.
    /// </summary>
    public class GoogleMapPlaceClass
    {
        public string status { get; set; }
        public List<Prediction> predictions { get; set; }
    }

    public class Prediction
    {
        public string description { get; set; }
        public string place_id { get; set; }
    }

    /// <summary>
    /// The instagramlatlong reply; without data, Message tells why.
    /// </summary>
    public class picsObject
    {
        public string Message { get; set; }
        public PicsData data { get; set; }
    }

    public class PicsData
    {
        public List<EdgeLocationToMedias> edge_location_to_media { get; set; }
    }

    public class EdgeLocationToMedias
    {
        public string thumbnail_src { get; set; }
        public string display_url { get; set; }
        public string displaytext { get; set; }
    }

    /// <summary>
    /// A cab type with its arrival time in minutes; a negative eta means none is available.
    /// Ola calls these categories.
    /// </summary>
    public class CabCategory
    {
        public string display_name { get; set; }
        public int eta { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// Uber's name for a cab type.
    /// </summary>
    public class CabProduct : CabCategory
    {
    }
}
