/*
 * Row kinds of the scorecard list, in the order ScoreCardDetialsAdapter numbers its holders: team
 * header, batsman, bowling header, bowler, extras. The adapter casts the value to int as the view
 * type, so the values stay 0 to 4.
 */
namespace RailApp.Droid.Fragments.Sports
{
    public enum ScoreCardViewTypes
    {
        FIRST = 0,
        SECOND = 1,
        THIRD = 2,
        FOURTH = 3,
        FIFTH = 4
    }
}
