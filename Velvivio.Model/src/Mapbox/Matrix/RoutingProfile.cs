/*
 * Closed set of Mapbox routing profiles. The private constructor allows only the four static
 * instances, so reference comparison is enough to tell them apart. ToString returns the profile
 * string; for example, Driving gives "mapbox/driving".
 */
namespace Velvivio.Model.Mapbox.Matrix
{
	public class RoutingProfile
	{
		private readonly string _profile;

		private RoutingProfile(string profile)
		{
			this._profile = profile;
		}

		public static readonly RoutingProfile Driving = new RoutingProfile("mapbox/driving");

		public static readonly RoutingProfile DrivingTraffic = new RoutingProfile("mapbox/driving-traffic");

		public static readonly RoutingProfile Walking = new RoutingProfile("mapbox/walking");

		public static readonly RoutingProfile Cycling = new RoutingProfile("mapbox/cycling");

		public override string ToString()
		{
			return _profile;
		}
	}
}
