/*
 * Models of the trip planner: the station suggestions (triproutesearch), the request for a route
 * between two stations and the route reply (gettriproute), whose legs the detail screen colours
 * with a RouteExtras each.
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class RoutePlanObject
    {
        public string Station { get; set; }
    }

    /// <summary>
    /// The mode 239 request.
    /// </summary>
    public class RoutePlan_Object
    {
        public string fromStation { get; set; }
        public string tostation { get; set; }
    }

    public class RouteDetailObject
    {
        public string RouteText { get; set; }
        public List<TravelRouteDetail> TravelRouteDetail { get; set; }
    }

    /// <summary>
    /// One leg of a route. extras is set by the screen, not by the reply.
    /// </summary>
    public class TravelRouteDetail
    {
        public string FromStation { get; set; }
        public string ToStation { get; set; }
        public string RouteHours { get; set; }
        public string RoutePrice { get; set; }
        public RouteExtras extras { get; set; }
    }

    /// <summary>
    /// Icon (a drawable id) and colours of a route leg.
    /// </summary>
    public class RouteExtras
    {
        public int ImgId { get; set; }
        public string BackClr { get; set; }
        public string TextClr { get; set; }
    }
}
