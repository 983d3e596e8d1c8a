/*
 * Holder named by the train-result screen's static using; the screen uses none of its members.
 */
namespace RailApp.Helpers
{
	public static class SeatAvailabilityDateHelper
	{
	}
}
