/*
 * Builds one innings' scorecard as a flat list for a RecyclerView. ScoreCardDetail reads the
 * serialized match model and a team value from its arguments. It flattens that side into
 * ScoreBatsman rows in a fixed order: a team header, one row per batsman, an extras row, a bowling
 * header, and one row per bowler taken from the opposing side's list. Each row carries a
 * scoreCardViewTypes tag, and ScoreCardDetialsAdapter turns that tag into a layout and binds only
 * the fields that layout shows. Only the extras row keeps the whole model and team, so its
 * fall-of-wickets and did-not-bat text are chosen at bind time.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Droid;
using RailApp.Droid.Fragments.Sports;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Collections.Generic;
using Android.Support.V4.App;
using Newtonsoft.Json;
using Process = RailApp.Helpers.Process;
using Android.Support.V7.App;
using Android.Content;
using Android.Text;
using Android.Media;

namespace RailApp.Droid.Fragments.Sports
{
    /// <summary>
    /// Fragment for one innings tab. It must be created through newInstance with a bundle holding
    /// "scoreCardModel" and "team" as JSON strings; without them it shows an empty list.
    /// </summary>
    public class ScoreCardDetail : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root view kept across OnCreateView calls, so the rows are built once per fragment
        /// instance rather than each time the pager recreates the view.
        /// </summary>
        View view;
        RecyclerView recyclerView;
        /// <summary>
        /// Both values are deserialized from the arguments; team decides which innings lists are
        /// read.
        /// </summary>
        FullScoreRootObject scoreCardModel;
        Team team;

        /// <summary>
        /// Arguments are attached only when a bundle is given. With null the fragment has no
        /// arguments, and OnCreateView builds no rows.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new ScoreCardDetail();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Builds the view and its rows only on the first call. Later calls return the same view,
        /// so the list always reflects the arguments given when the fragment was created.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (view == null)
            {
                // attachToRoot is false because the caller places the returned view into container
                // itself.
                view = inflater.Inflate(Resource.Layout.fragment_score_card_detail, container, false);
                recyclerView = (RecyclerView)view.FindViewById(Resource.Id.recyclerview);
                // A vertical linear layout manager; without a layout manager a RecyclerView lays
                // out no rows.
                recyclerView.SetLayoutManager(new LinearLayoutManager(Context));

                Bundle bundle = Arguments;
                if (bundle != null)
                {
                    // Both values arrive as JSON text written by ScoreCardFragment.SetData. The
                    // team value is serialized with JsonConvert there, so it has to be read back
                    // through JsonConvert rather than used as a plain string.
                    scoreCardModel = JsonConvert.DeserializeObject<FullScoreRootObject>(bundle.GetString("scoreCardModel"));
                    team = JsonConvert.DeserializeObject<RailApp.Services.Team>(bundle.GetString("team"));
                    // Only ONE through FOUR build rows. Any other team value leaves the list with
                    // no adapter.
                    if (team == Team.ONE || team == Team.TWO)
                    {
                        try
                        {
                            // Row order here is the order shown. Example: team TWO with 11 batsmen
                            // and 5 entries in Bowler1 gives 1 header + 11 batsmen + 1 extras + 1
                            // bowling header + 5 bowlers = 19 rows.
                            List<ScoreBatsman> scoreCardAdapters = new List<ScoreBatsman>();
                            // Header text joins team name and score with one space: Team1 and
                            // Score1 for ONE, Team2 and Score2 for TWO.
                            ScoreBatsman scoreCardItemFirst = new ScoreBatsman()
                            {
                                Name = team == Team.ONE ? scoreCardModel.Team1 + " " + scoreCardModel.Score1 : scoreCardModel.Team2 + " " + scoreCardModel.Score2,
                                scoreCardViewTypes = ScoreCardViewTypes.FIRST
                            };
                            scoreCardAdapters.Add(scoreCardItemFirst);

                            // The loop bound and every field read use the same side's list, so
                            // index i is always in range for the list being read.
                            for (int i = 0; i < (team == Team.ONE ? scoreCardModel.Batsman1.Count : scoreCardModel.Batsman2.Count); i++)
                            {
                                // Each batsman row copies Name and V1 to V7 exactly as they are,
                                // with no parsing or formatting.
                                ScoreBatsman scoreCardItemSecond = new ScoreBatsman();
                                scoreCardItemSecond.scoreCardViewTypes = ScoreCardViewTypes.SECOND;
                                scoreCardItemSecond.Name = team == Team.ONE ? scoreCardModel.Batsman1[i].Name : scoreCardModel.Batsman2[i].Name;
                                scoreCardItemSecond.V1 = team == Team.ONE ? scoreCardModel.Batsman1[i].V1 : scoreCardModel.Batsman2[i].V1;
                                scoreCardItemSecond.V2 = team == Team.ONE ? scoreCardModel.Batsman1[i].V2 : scoreCardModel.Batsman2[i].V2;
                                scoreCardItemSecond.V3 = team == Team.ONE ? scoreCardModel.Batsman1[i].V3 : scoreCardModel.Batsman2[i].V3;
                                scoreCardItemSecond.V4 = team == Team.ONE ? scoreCardModel.Batsman1[i].V4 : scoreCardModel.Batsman2[i].V4;
                                scoreCardItemSecond.V5 = team == Team.ONE ? scoreCardModel.Batsman1[i].V5 : scoreCardModel.Batsman2[i].V5;
                                scoreCardItemSecond.V6 = team == Team.ONE ? scoreCardModel.Batsman1[i].V6 : scoreCardModel.Batsman2[i].V6;
                                scoreCardItemSecond.V7 = team == Team.ONE ? scoreCardModel.Batsman1[i].V7 : scoreCardModel.Batsman2[i].V7;
                                scoreCardAdapters.Add(scoreCardItemSecond);
                            }
                            // The extras row copies no names or values. It carries the model and
                            // team so the adapter can choose the Extras, FOW and DNB fields when
                            // binding.
                            ScoreBatsman extras = new ScoreBatsman();
                            extras.scoreCardModel = scoreCardModel;
                            extras.scoreCardViewTypes = ScoreCardViewTypes.FIFTH;
                            extras.team = team;
                            scoreCardAdapters.Add(extras);
                            // The THIRD row has no data; it only marks where the bowling block
                            // starts.
                            ScoreBatsman bowlers = new ScoreBatsman();
                            bowlers.scoreCardViewTypes = ScoreCardViewTypes.THIRD;
                            scoreCardAdapters.Add(bowlers);
                            // Bowling figures come from the other side's list: team ONE reads
                            // Bowler2 and team TWO reads Bowler1.
                            for (int i = 0; i < (team == Team.ONE ? scoreCardModel.Bowler2.Count : scoreCardModel.Bowler1.Count); i++)
                            {
                                ScoreBatsman scoreCardItemFourth = new ScoreBatsman();
                                scoreCardItemFourth.scoreCardViewTypes = ScoreCardViewTypes.FOURTH;
                                scoreCardItemFourth.Name = team == Team.ONE ? scoreCardModel.Bowler2[i].Name : scoreCardModel.Bowler1[i].Name;
                                scoreCardItemFourth.V1 = team == Team.ONE ? scoreCardModel.Bowler2[i].V1 : scoreCardModel.Bowler1[i].V1;
                                scoreCardItemFourth.V2 = team == Team.ONE ? scoreCardModel.Bowler2[i].V2 : scoreCardModel.Bowler1[i].V2;
                                scoreCardItemFourth.V3 = team == Team.ONE ? scoreCardModel.Bowler2[i].V3 : scoreCardModel.Bowler1[i].V3;
                                scoreCardItemFourth.V4 = team == Team.ONE ? scoreCardModel.Bowler2[i].V4 : scoreCardModel.Bowler1[i].V4;
                                scoreCardItemFourth.V5 = team == Team.ONE ? scoreCardModel.Bowler2[i].V5 : scoreCardModel.Bowler1[i].V5;
                                scoreCardItemFourth.V6 = team == Team.ONE ? scoreCardModel.Bowler2[i].V6 : scoreCardModel.Bowler1[i].V6;
                                scoreCardItemFourth.V7 = team == Team.ONE ? scoreCardModel.Bowler2[i].V7 : scoreCardModel.Bowler1[i].V7;
                                scoreCardAdapters.Add(scoreCardItemFourth);
                            }
                            // The adapter is set only after the whole list is built, so a failure
                            // partway through leaves an empty list rather than a partial one.
                            recyclerView.SetAdapter(new ScoreCardDetialsAdapter(scoreCardAdapters));
                        }
                        catch (Exception ex)
                        {
                            // A null list in the model, such as a missing Batsman2, throws inside
                            // the try. The exception is written to the console and logged, and the
                            // screen stays blank instead of crashing.
                            System.Console.WriteLine(ex);
                            NativeHelper.LogException("ScoreCardDetail OnCreateView", ex);
                        }
                    }
                    else if (team == Team.THREE || team == Team.FOUR)
                    {
                        try
                        {
                            List<ScoreBatsman> scoreCardAdapters = new List<ScoreBatsman>();
                            ScoreBatsman scoreCardItemFirst = new ScoreBatsman()
                            {
                                Name = team == Team.THREE ? scoreCardModel.Team3 + " " + scoreCardModel.Score3 : scoreCardModel.Team4 + " " + scoreCardModel.Score4,
                                scoreCardViewTypes = ScoreCardViewTypes.FIRST
                            };
                            scoreCardAdapters.Add(scoreCardItemFirst);

                            for (int i = 0; i < (team == Team.THREE ? scoreCardModel.Batsman3.Count : scoreCardModel.Batsman4.Count); i++)
                            {
                                ScoreBatsman scoreCardItemSecond = new ScoreBatsman();
                                scoreCardItemSecond.scoreCardViewTypes = ScoreCardViewTypes.SECOND;
                                scoreCardItemSecond.Name = team == Team.THREE ? scoreCardModel.Batsman3[i].Name : scoreCardModel.Batsman4[i].Name;
                                scoreCardItemSecond.V1 = team == Team.THREE ? scoreCardModel.Batsman3[i].V1 : scoreCardModel.Batsman4[i].V1;
                                scoreCardItemSecond.V2 = team == Team.THREE ? scoreCardModel.Batsman3[i].V2 : scoreCardModel.Batsman4[i].V2;
                                scoreCardItemSecond.V3 = team == Team.THREE ? scoreCardModel.Batsman3[i].V3 : scoreCardModel.Batsman4[i].V3;
                                scoreCardItemSecond.V4 = team == Team.THREE ? scoreCardModel.Batsman3[i].V4 : scoreCardModel.Batsman4[i].V4;
                                scoreCardItemSecond.V5 = team == Team.THREE ? scoreCardModel.Batsman3[i].V5 : scoreCardModel.Batsman4[i].V5;
                                scoreCardItemSecond.V6 = team == Team.THREE ? scoreCardModel.Batsman3[i].V6 : scoreCardModel.Batsman4[i].V6;
                                scoreCardItemSecond.V7 = team == Team.THREE ? scoreCardModel.Batsman3[i].V7 : scoreCardModel.Batsman4[i].V7;
                                scoreCardAdapters.Add(scoreCardItemSecond);
                            }
                            // As in the first branch, this row carries the model and team instead
                            // of copied values.
                            ScoreBatsman extras = new ScoreBatsman();
                            extras.scoreCardModel = scoreCardModel;
                            extras.scoreCardViewTypes = ScoreCardViewTypes.FIFTH;
                            extras.team = team;
                            scoreCardAdapters.Add(extras);
                            ScoreBatsman bowlers = new ScoreBatsman();
                            bowlers.scoreCardViewTypes = ScoreCardViewTypes.THIRD;
                            scoreCardAdapters.Add(bowlers);
                            // The bowlers again come from the opposite side: THREE reads Bowler4
                            // and FOUR reads Bowler3.
                            for (int i = 0; i < (team == Team.THREE ? scoreCardModel.Bowler4.Count : scoreCardModel.Bowler3.Count); i++)
                            {
                                ScoreBatsman scoreCardItemFourth = new ScoreBatsman();
                                scoreCardItemFourth.scoreCardViewTypes = ScoreCardViewTypes.FOURTH;
                                scoreCardItemFourth.Name = team == Team.THREE ? scoreCardModel.Bowler4[i].Name : scoreCardModel.Bowler3[i].Name;
                                scoreCardItemFourth.V1 = team == Team.THREE ? scoreCardModel.Bowler4[i].V1 : scoreCardModel.Bowler3[i].V1;
                                scoreCardItemFourth.V2 = team == Team.THREE ? scoreCardModel.Bowler4[i].V2 : scoreCardModel.Bowler3[i].V2;
                                scoreCardItemFourth.V3 = team == Team.THREE ? scoreCardModel.Bowler4[i].V3 : scoreCardModel.Bowler3[i].V3;
                                scoreCardItemFourth.V4 = team == Team.THREE ? scoreCardModel.Bowler4[i].V4 : scoreCardModel.Bowler3[i].V4;
                                scoreCardItemFourth.V5 = team == Team.THREE ? scoreCardModel.Bowler4[i].V5 : scoreCardModel.Bowler3[i].V5;
                                scoreCardItemFourth.V6 = team == Team.THREE ? scoreCardModel.Bowler4[i].V6 : scoreCardModel.Bowler3[i].V6;
                                scoreCardItemFourth.V7 = team == Team.THREE ? scoreCardModel.Bowler4[i].V7 : scoreCardModel.Bowler3[i].V7;
                                scoreCardAdapters.Add(scoreCardItemFourth);
                            }
                            recyclerView.SetAdapter(new ScoreCardDetialsAdapter(scoreCardAdapters));
                        }
                        catch(Exception ex)
                        {
                            System.Console.WriteLine(ex);
                            NativeHelper.LogException("ScoreCardDetail OnCreateView", ex);
                        }
                    }
                }
            }
            else
            {
                // The cached view is being returned again. Android allows a view only one parent,
                // so it is detached from its old container before the framework attaches it to the
                // new one.
                var parent = (ViewGroup)view.Parent;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
            }

            return view;
        }
    }

    ///////////////////////////////////////////////
    //score card view adapter //////
    ///////////////////////////////////////////////
    class ScoreCardDetialsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Rows in display order. The adapter only reads this list and never changes it.
        /// </summary>
        List<ScoreBatsman> scoreCardAdapters;
        /// <summary>
        /// These two fields are set on each bind of a FIFTH row for teams ONE to FOUR and read
        /// later in that same bind.
        /// </summary>
        string fallOfWicketString;
        string didNotBat;

        /// <summary>
        /// Takes the list built in ScoreCardDetail.OnCreateView; the list's order decides the row
        /// order.
        /// </summary>
        public ScoreCardDetialsAdapter(List<ScoreBatsman> scoreBatsmen)
        {
            this.scoreCardAdapters = scoreBatsmen;
        }

        /// <summary>
        /// Holder for the team header row (view type 0). OnCreateViewHolder fills its views through
        /// the object initializer, not this constructor.
        /// </summary>
        public class FirstViewHolder : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView TeamName { get; set; }
            public View TopBorder { get; set; }
            public View BottomBorder { get; set; }

            public FirstViewHolder(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Holder for a batsman row (view type 1).
        /// </summary>
        public class SecondViewHolder : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView StrikeBatsman { get; set; }
            public TextView StrikeBatsmanLower { get; set; }
            public TextView SbV1 { get; set; }
            public TextView SbV2 { get; set; }
            public TextView SbV3 { get; set; }
            public TextView SbV4 { get; set; }

            public SecondViewHolder(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Holder for the bowling header (view type 2); it has no fields to bind.
        /// </summary>
        public class ThirdViewHolder : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public ThirdViewHolder(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Holder for a bowler row (view type 3), with six value cells.
        /// </summary>
        public class FourthViewHolder : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView StrikeBowler { get; set; }
            public TextView SbV1 { get; set; }
            public TextView SbV2 { get; set; }
            public TextView SbV3 { get; set; }
            public TextView SbV4 { get; set; }
            public TextView SbV5 { get; set; }
            public TextView SbV6 { get; set; }

            public FourthViewHolder(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// Holder for the extras, fall-of-wicket and did-not-bat row (view type 4).
        /// </summary>
        public class FifthViewHolder : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Extras { get; set; }
            public TextView FallOfWicket { get; set; }
            public TextView DidNotBat { get; set; }

            public FifthViewHolder(View view) : base(view)
            {
                mainview = view;
            }
        }

        /// <summary>
        /// The count is the full row list size, including the header, extras and bowling header
        /// rows.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return scoreCardAdapters.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return base.GetItemId(position);
        }

        /// <summary>
        /// The enum value is cast straight to int and matched against the case numbers in
        /// OnCreateViewHolder. FIRST to FIFTH must therefore keep the int values 0 to 4 in that
        /// order, or rows get the wrong holder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (int)scoreCardAdapters[position].scoreCardViewTypes;
        }
        
        /// <summary>
        /// The branch is chosen by the holder's exact runtime type, so each branch runs only for
        /// the holder built for that row's view type. ThirdViewHolder has no branch and is never
        /// bound.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder.GetType() == typeof(FirstViewHolder))
            {
                FirstViewHolder firstViewHolder = holder as FirstViewHolder;
                firstViewHolder.TeamName.Text = scoreCardAdapters[position].Name;
                // Both borders are set visible on every bind, so a recycled header always shows
                // them.
                firstViewHolder.BottomBorder.Visibility = ViewStates.Visible;
                firstViewHolder.TopBorder.Visibility = ViewStates.Visible;
            }
            if (holder.GetType() == typeof(SecondViewHolder))
            {
                SecondViewHolder secondViewHolder = holder as SecondViewHolder;
                secondViewHolder.StrikeBatsman.Text = scoreCardAdapters[position].Name;
                // Batsman cells take V1 to V5 in order: V1 goes under the name, and V2 to V5 fill
                // SbV1 to SbV4.
                secondViewHolder.StrikeBatsmanLower.Text = scoreCardAdapters[position].V1;
                secondViewHolder.SbV1.Text = scoreCardAdapters[position].V2;
                secondViewHolder.SbV2.Text = scoreCardAdapters[position].V3;
                secondViewHolder.SbV3.Text = scoreCardAdapters[position].V4;
                secondViewHolder.SbV4.Text = scoreCardAdapters[position].V5;
            }

            if (holder.GetType() == typeof(FourthViewHolder))
            {
                FourthViewHolder fourthViewHolder = holder as FourthViewHolder;
                fourthViewHolder.StrikeBowler.Text = scoreCardAdapters[position].Name;
                // Bowler cells are filled one to one, from V1 into SbV1 through V6 into SbV6.
                fourthViewHolder.SbV1.Text = scoreCardAdapters[position].V1;
                fourthViewHolder.SbV2.Text = scoreCardAdapters[position].V2;
                fourthViewHolder.SbV3.Text = scoreCardAdapters[position].V3;
                fourthViewHolder.SbV4.Text = scoreCardAdapters[position].V4;
                fourthViewHolder.SbV5.Text = scoreCardAdapters[position].V5;
                fourthViewHolder.SbV6.Text = scoreCardAdapters[position].V6;
            }
            if (holder.GetType() == typeof(FifthViewHolder))
            {
                FifthViewHolder fifthViewHolder = holder as FifthViewHolder;
                ScoreBatsman item = scoreCardAdapters[position];
                Team itemTeam = item.team;

                fifthViewHolder.Extras.Text = String.Format("Extras: {0}", itemTeam == Team.ONE ? item.scoreCardModel.Extras1 : itemTeam == Team.TWO ? item.scoreCardModel.Extras2 : itemTeam == Team.THREE ? item.scoreCardModel.Extras3 : item.scoreCardModel.Extras4);
                // Teams ONE and TWO read the 1- and 2-numbered FOW and DNB fields; THREE and FOUR
                // read the 3- and 4-numbered ones.
                if (itemTeam == Team.ONE || itemTeam == Team.TWO)
                {
                    fallOfWicketString = itemTeam == Team.ONE ? item.scoreCardModel.FOW1 : item.scoreCardModel.FOW2;
                    didNotBat = itemTeam == Team.ONE ? item.scoreCardModel.DNB1 : item.scoreCardModel.DNB2;
                }
                else if (itemTeam == Team.THREE || itemTeam == Team.FOUR)
                {
                    fallOfWicketString = itemTeam == Team.THREE ? item.scoreCardModel.FOW3 : item.scoreCardModel.FOW4;
                    didNotBat = itemTeam == Team.THREE ? item.scoreCardModel.DNB3 : item.scoreCardModel.DNB4;
                }
                // TextUtils.IsEmpty is true for both null and empty. A missing value therefore
                // leaves the cell's existing text in place instead of printing the label with
                // nothing after it.
                if (!TextUtils.IsEmpty(fallOfWicketString))
                {
                    fifthViewHolder.FallOfWicket.Text = String.Format("Fall of Wicket: {0}", fallOfWicketString);
                }
                if (!TextUtils.IsEmpty(didNotBat))
                {
                    fifthViewHolder.DidNotBat.Text = String.Format("Did not Bat: {0}", didNotBat);
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each case inflates its row layout and looks up the child views once, so binding only
            // has to set text.
            switch (viewType)
            {
                case 0:
                    View firstView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.team_score_details_layout, parent, false);
                    View bottomBorder = firstView.FindViewById<View>(Resource.Id.bottom_border);
                    View topborder = firstView.FindViewById<View>(Resource.Id.top_border);
                    TextView teamName = firstView.FindViewById<TextView>(Resource.Id.team_name);
                    return new FirstViewHolder(firstView)
                    {
                        TeamName = teamName,
                        BottomBorder = bottomBorder,
                        TopBorder = topborder
                    };

                case 1:
                    View secondView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.score_card_detail_layout, parent, false);
                    // Looks up the batsman row's name cell, the cell under it, and four value
                    // cells.
                    TextView StrikeBatsman = secondView.FindViewById<TextView>(Resource.Id.StrikeBatsman);
                    TextView StrikeBatsmanLower = secondView.FindViewById<TextView>(Resource.Id.StrikeBatsman_lower);
                    TextView sbV1 = secondView.FindViewById<TextView>(Resource.Id.sb_v1);
                    TextView sbV2 = secondView.FindViewById<TextView>(Resource.Id.sb_v2);
                    TextView sbV3 = secondView.FindViewById<TextView>(Resource.Id.sb_v3);
                    TextView sbV4 = secondView.FindViewById<TextView>(Resource.Id.sb_v4);
                    return new SecondViewHolder(secondView)
                    {
                        StrikeBatsman = StrikeBatsman,
                        StrikeBatsmanLower = StrikeBatsmanLower,
                        SbV1 = sbV1,
                        SbV2 = sbV2,
                        SbV3 = sbV3,
                        SbV4 = sbV4
                    };

                case 2:
                    View thirdView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.team_header_layout, parent, false);
                    return new ThirdViewHolder(thirdView);

                case 3:
                    View fourthView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.bowler_header_layout, parent, false);
                    // Bowler rows look up the StrikeBatsman id inside bowler_header_layout and use
                    // it for the bowler name.
                    TextView strikeBowler = fourthView.FindViewById<TextView>(Resource.Id.StrikeBatsman);
                    TextView sbv1 = fourthView.FindViewById<TextView>(Resource.Id.sb_v1);
                    TextView sbv2 = fourthView.FindViewById<TextView>(Resource.Id.sb_v2);
                    TextView sbv3 = fourthView.FindViewById<TextView>(Resource.Id.sb_v3);
                    TextView sbv4 = fourthView.FindViewById<TextView>(Resource.Id.sb_v4);
                    TextView sbv5 = fourthView.FindViewById<TextView>(Resource.Id.sb_v5);
                    TextView sbv6 = fourthView.FindViewById<TextView>(Resource.Id.sb_v6);
                    return new FourthViewHolder(fourthView)
                    {
                        StrikeBowler = strikeBowler,
                        SbV1 = sbv1,
                        SbV2 = sbv2,
                        SbV3 = sbv3,
                        SbV4 = sbv4,
                        SbV5 = sbv5,
                        SbV6 = sbv6
                    };

                case 4:
                    View fifthView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.extra_update_list_item, parent, false);
                    TextView extras =  fifthView.FindViewById<TextView>(Resource.Id.extra_id);
                    // The fall-of-wicket and did-not-bat cells are the layout's update_time and
                    // update_message views.
                    TextView fallofwicket = fifthView.FindViewById<TextView>(Resource.Id.update_time);
                    TextView didnotbat = fifthView.FindViewById<TextView>(Resource.Id.update_message);
                    return new FifthViewHolder(fifthView)
                    {
                        Extras = extras,
                        FallOfWicket = fallofwicket,
                        DidNotBat = didnotbat
                    };
            }
            // Reached for any view type outside 0 to 4.
            return null;
        }
    }
}
