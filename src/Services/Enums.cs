/*
 * Groups the app's shared enumerations inside the Enums class and adds string helpers over them.
 * GetDescription reads the DescriptionAttribute on an enum member, which is how the codes and
 * labels attached to Concession, Quota, RailClass, RailClassName and the two weekday enums are
 * read back at run time. GetTrainType and TrainType map raw train-type text to a display category,
 * and GetCoachClass maps a coach code to a class code. All helpers are static and build their
 * lookup arrays fresh on each call, so they share no state and need no call order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RailApp.Services
{
    /// <summary>
    /// Only a container: the enums are nested types, so callers write Enums.Quota and so on, and
    /// every helper is static.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Every member has an explicit value, so reordering members keeps their numbers, while
        /// renumbering one changes the int any caller gets by casting; values are all distinct and
        /// run from -3 up to 903, grouped roughly in blocks of ten.
        /// </summary>
        public enum ProcessMode
        {
            BackCall = -3,
            ReviewCall = -2,
            CallSync = -1,
            InitialSync = 0,

            Toast_MSG = 1,
            share = 2,
            create_Calendar = 3,
            alarm = 4,
            open_Browser = 5,
            full_ad = 6,
            Local_notification = 7,
            Hide_Loader = 8,
            kill_Task = 9,

            find_PNR = 10,
            Fetch_PNR = 11,
            Save_PNR = 12,
            SaveFetch_PNR = 13,
            Refresh_PNR = 14,
            Delete_PNR = 15,
            Delete_AllPNR = 16,
            sync_PNR = 17,
            Get_PNR = 18,
            Post_PNR = 19,
            /// <summary>
            /// update_PNR is listed with the PNR block but has the value 101, next to
            /// check_connection at 100, with 10 to 19 all taken.
            /// </summary>
            update_PNR = 101,

            fetch_CLS = 20,
            fetch_Source = 21,
            fetch_Dest = 22,
            fetch_Train = 23,
            save_Train = 24,
            delete_Train = 25,
            find_TrainFare = 26,
            find_SeatFare = 27,
            search_trainRoute = 28,
            deleteAll_Train = 29,

            fetch_Fare = 30,
            save_Fare = 31,
            delete_Fare = 32,
            fare_route = 33,
            searchFromstation = 34,
            searchTostation = 35,
            deleteAll_Fare=36,

            fetch_Seat = 40,
            save_Seat = 41,
            delete_Seat = 42,
            save_SeatAvail = 43,
            find_SeatAvail = 44,
            find_SeatAvailNext = 45,
            find_SeatAvailPrevious = 46,
            find_SeatAvailQuota = 47,
            seat_Route = 48,
            deleteAll_Seat = 49,

            fetch_Route = 50,
            save_Route = 51,
            delete_Route = 52,
            train_Route = 53,
            Route_trainfilter = 54,
            delete_All_route=55,

            fetch_liveStatus = 60,
            save_liveStatus = 61,
            delete_liveStatus = 62,
            save_Status = 63,
            search_liveStatus = 64,
            liveStatus_trainfilter = 65,
            auto_search_liveStatus=66,
            delete_all_liveStatus=67,

            fetch_Alarm = 70,
            save_Alarm = 71,
            delete_Alarm = 72,
            fetch_StationStatus = 73,
            fetch_fullycancelled = 74,
            fetch_partiallycancelled = 75,
            platform_filtertrain = 76,
            fetch_rescheduled = 77,
            fetch_diverted = 78,
            

            fetch_Coach = 80,
            save_Coach = 81,
            delete_Coach = 82,
            Coach_trainfilter=83,

            station_status_search = 90,
            Phone_call = 92,
            
            fetch_Notification = 93,
            save_Notification = 94, 
            fetch_recentNotification = 95,
            Download_data = 96,
            load_Notification = 97,

            check_connection = 100,
                        
            search_Train_Filter = 150,
            route_Train_Filter = 151,
            livestatus_Train_Filter = 152,
            coach_Train_Filter = 153,
            platform_Train_Filter = 154,
            train_seat = 155,
            routebynumber = 156,
            coachlocator = 157,
            platformlocator = 158,
            liveroutebynumber = 159,
            findtrain = 160,

            setting = 170,
            notification = 171,
            socials = 172,
            twitters=173,
            versions=174,

            getgames = 175,
            cricketnews = 176,
            livescores=177,
            scorecard=178,
            criccontent=179,

            testing = 200,

            InitToast = 201,
            DeleteAll = 202,
            SaveMetroRoute = 210,
            LoadMetroHistory = 211,
            SearchMetroRoute = 212,

            LoadGeoLocation = 213,
            LoadSourceMetroStation = 214,
            LoadDestMetroStation=215,
            search_fare=216,

            seat_avail=217,
            live_status=218,
            station_status=219,
            fetch_train_status=220,
            LoadNearStation=221,
            LoadNearLocation=222,

            save_passenger=223,
            delete_passenger=224,
            fetch_passenger=225,
            fetch_passById=226,

            save_passalarm=227,
            fetch_passalarm=228,
            fetch_passalarmbyid=229,
            delete_passalarm=230,
            deleteall_passalarm=231,

            save_user=232,
            fetch_user=233,
            save_passengerlist=234,
            get_feedback=235,
            save_feedback=236,

            LoadRouteSource=237,
            LoadRouteDest=238,
            fetch_travelroute=239,
            search_travelroute = 240,
            metrostation_list = 241,
            LoadPicGeoLocation = 242,

            fetch_movielist=243,
            fetch_latestmovie=244,
            fetch_moviedetais=245,
            update_Seat_Status=246,
            seat_cal_data = 247,
            delete_MetroRoute=248,



            /// <summary>
            /// Values from here on are not listed in numeric order: 250 and 300 come before 901 to
            /// 903, which come before 800 and 900, and the 401 to 409 block is last.
            /// </summary>
            notificationCount = 250,
            feedbackCount = 300,
            Source_Station = 301,
            Destination_Station = 302,

            FareCall = 901,
            FareRequest = 902,
            FareUpdate = 903,

            CSCall = 800,
            exitApp = 900,

            save_recent_train =401,
            get_recent_trains =402,
            get_popular_trains =403,
            save_recent_station =404,

            get_recent_stations =405,
            get_popular_stations =406,

            livestatus_currentroute=407,
            livestatus_gps=408,
            get_playstore_version =409
        }

        /// <summary>
        /// Values start at 1, so default(AppType), which is 0, names no member and GetDescription
        /// returns null for it.
        /// </summary>
        public enum AppType
        {
            Bhajan = 1,
            Rail = 2,
            Rhymes=3,
            DMRC=4,
            Recipe=5,
            PackingList=6,
            LikeCricket=7,
            KeyBoard = 8
        }
       


        /// <summary>
        /// Each Description is a discount percentage held as a string, read through GetDescription
        /// and parsed by the caller, e.g. SRCTZN gives "40", which int.Parse turns into 40. Values
        /// run without gaps from 24 to 111, so default(Concession) is 0, not NONE, and
        /// GetDescription returns null for it.
        /// </summary>
        public enum Concession
        {

            /// <summary>
            /// NONE and ZZZZZZ both carry a 0 percentage.
            /// </summary>
            [Description("0")]
            NONE = 24,
            [Description("0")]
            ZZZZZZ =25,
            [Description("50")]
            APLANM =26,
            [Description("100")]
            ARJAWD =27,
            [Description("100")]
            ARJCOM =28,
            [Description("50")]
            ARTCLK = 29,
            [Description("75")]
            ARTISF = 30,
            [Description("50")]
            ARTIUF = 31,
            [Description("50")]
            AWD50 = 32,
            [Description("75")]
            AWD75 = 33,
            [Description("100")]
            AWD100 = 34,
            [Description("50")]
            BSGUDF = 35,
            [Description("25")]
            BSDALF = 36,
            [Description("75")]
            BLIND = 37,
            [Description("25")]
            BLNDRS = 38,
            [Description("100")]
            BLESRS = 39,
            [Description("100")]
            CAN100 = 40,
            [Description("75")]
            CANCER = 41,
            [Description("75")]
            CNESC = 42,
            [Description("50")]
            CANCEU = 43,
            [Description("50")]
            CNESCU = 44,
            /// <summary>
            /// Percentages do not move in a fixed step: besides 25, 50, 75 and 100 there are 10
            /// here, 33 for RRECOM, 40 for I1709A and SRCTZN, and 67 for PTORDR.
            /// </summary>
            [Description("10")]
            DOCTOR = 45,
            [Description("100")]
            DROAWD = 46,
            [Description("100")]
            DROCOM = 47,
            [Description("75")]
            FLMTCL = 48,
            [Description("50")]
            FLMTCU = 49,
            [Description("50")]
            PUBEXA = 50,
            [Description("75")]
            CIRCLF = 51,
            [Description("50")]
            CIRCUF = 52,
            [Description("25")]
            CVINTF = 53,
            [Description("50")]
            DFDM = 54,
            [Description("50")]
            DFDESC=55,
            [Description("75")]
            HNDCAP = 56,
            [Description("75")]
            HNDESC = 57,
            [Description("50")]
            HNDCUP = 58,
            [Description("50")]
            HNDEUP = 59,
            [Description("25")]
            HNDCRS = 60,
            [Description("25")]
            HNDERS = 61,
            [Description("75")]
            HEART = 62,
            [Description("75")]
            HRTESC = 63,
            [Description("50")]
            HEARTU = 64,
            [Description("50")]
            HRTESU = 65,
            [Description("75")]
            HMPHL = 66,
            [Description("75")]
            HMPESC = 67,
            [Description("40")]
            I1709A = 68,
            [Description("50")]
            I1720U = 69,
            [Description("25")]
            MNTERS = 70,
            [Description("25")]
            MNTLRS = 71,
            [Description("25")]
            WORKER = 72,
            [Description("75")]
            KIDNEY = 73,
            [Description("75")]
            KIESC = 74,
            [Description("50")]
            KIDNEU = 75,
            [Description("50")]
            KIESCU = 76,
            [Description("25")]
            KISANF = 77,
            [Description("75")]
            LPROSY = 78,
            [Description("75")]
            MNTLPT = 79,
            [Description("25")]
            NURSE = 80,
            [Description("50")]
            POLO = 81,
            [Description("75")]
            PARTLF = 82,
            [Description("50")]
            PARTUF = 83,
            [Description("50")]
            PTOFOR = 84,
            [Description("67")]
            PTORDR = 85,
            [Description("50")]
            PUBESC = 86,
            [Description("50")]
            SEARCH = 87,
            [Description("33")]
            RRECOM = 88,
            [Description("50")]
            SCOUTF = 89,
            [Description("50")]
            SICANM = 90,
            [Description("25")]
            SPL25F = 91,
            [Description("25")]
            SPL25R = 92,
            [Description("40")]
            SRCTZN = 93,
            [Description("50")]
            SRCTNW = 94,
            [Description("25")]
            SCINTL = 95,
            [Description("75")]
            SPORT = 96,
            [Description("75")]
            SPORTI = 97,
            [Description("50")]
            SPORTN = 98,
            [Description("25")]
            STJONF = 99,
            [Description("50")]
            STDNT = 100,
            [Description("75")]
            STDSPS = 101,
            [Description("75")]
            TBPAT = 102,
            [Description("25")]
            TEACHR = 103,
            [Description("75")]
            TLSMIA = 104,
            [Description("75")]
            THLESC = 105,
            [Description("50")]
            TLSMIU = 106,
            [Description("50")]
            THLESU = 107,
            [Description("75")]
            WIDOW = 108,
            [Description("25")]
            YOUTH = 109,
            [Description("100")]
            YTH2SR =110,
            [Description("50")]
            YUVA = 111

        }
        /// <summary>
        /// All is 0, so an unset DeviceType field reads as All.
        /// </summary>
        public enum DeviceType
        {
            All=0,
            Android = 1,
            IOS =2,
            Window=3,
            AndXamarin =4
           
        }

        /// <summary>
        /// Starts at 1 like AppType, so 0 has no member here.
        /// </summary>
        public enum MetroType
        {
            DMRC=1,
            BMRC=2,
            JMRC=3,
            CMRC=4,
            KMRC=5,
            MMRC=6,
            HMRC=7,
            KOMRC=8,
            LMRC=9,
            PMRC=10
        }

        /// <summary>
        /// GN is 0, so an unset Quota field reads as GN and GetDescription gives "GENERAL"; the
        /// other descriptions are also upper-case labels, some of two words such as "DUTY PASS".
        /// </summary>
        public enum Quota
        {
            [Description("GENERAL")]
            GN = 0,
            [Description("TATKAL")]
            TQ = 1,
            [Description("PREMIUM")]
            PT = 2,
            [Description("LADIES")]
            LD = 3,
            [Description("DEFENCE")]
            DF = 4,
            [Description("FOREIGN")]
            FT = 5,
            [Description("DUTY PASS")]
            DP = 6,
            [Description("HANDICAPED")]
            HP = 7,
            [Description("PARLIAMENT HOUSE")]
            PH = 8,
            [Description("LOWER BERTH")]
            SS=9,
            [Description("YUVA")]
            YU =10
        }

        /// <summary>
        /// C# member names cannot start with a digit, so the printed class code is kept in the
        /// Description, e.g. A1 gives "1A" and LS gives "SL". RailClassName uses the same names and
        /// values, so casting through int pairs a code with its full name:
        /// (RailClassName)(int)RailClass.CC gives "AC Chair Car".
        /// </summary>
        public enum RailClass
        {
            [Description("1A")]
            A1 = 0,
            [Description("2A")]
            A2 = 1,
            [Description("3A")]
            A3 = 2,
            [Description("CC")]
            CC = 3,
            [Description("FC")]
            CF = 4,
            [Description("SL")]
            LS = 5,
            [Description("2S")]
            S2 = 6,
            [Description("3E")]
            E3 = 7,
            [Description("GEN")]
            NG=8,
            [Description("EA")]
            AE=9,
            [Description("EC")]
            CE=10,
            [Description("EV")]
            VE=11,
            /// <summary>
            /// S4 has an empty Description, so GetDescription returns an empty string for it rather
            /// than the name "S4".
            /// </summary>
            [Description("")]
            S4=12
        }

        /// <summary>
        /// Names and values must stay in step with RailClass; a member added to only one of them
        /// breaks the int and name pairing.
        /// </summary>
        public enum RailClassName
        {
            [Description("First AC")]
            A1 = 0,
            [Description("Second AC")]
            A2 = 1,
            [Description("Third AC")]
            A3 = 2,
            [Description("AC Chair Car")]
            CC = 3,
            [Description("First Class")]
            CF = 4,
            [Description("Sleeper")]
            LS = 5,
            [Description("Second Sitting")]
            S2 = 6,
            [Description("3AC Economy")]
            E3 = 7,
            [Description("General")]
            NG = 8,
            [Description("Executive Anubhuti")]
            AE = 9,
            [Description("Executive Class")]
            CE = 10,
            [Description("Vistadome Class")]
            VE = 11,
            [Description("")]
            S4 = 12
        }

        /// <summary>
        /// Holds only identifiers from 1 to 28; no address text is stored in this enum.
        /// </summary>
        public enum RailwayUrls
        {
            PnrUrl=1,
            SeatUrl = 2,
            FareUrl = 3,
            SearchTrainUrl = 4,
            FindTrainUrl = 5,
            TrainRouteUrl = 6,
            CancelTrainUrl = 7,
            CoachInfoUrl = 8,
            DivertedTrainUrl = 9,
            RescheduledTrainUrl = 10,
            LiveStatusUrl = 11,
            LiveTrainStatusUrl = 12,
            ComplaintUrl = 13,
            ComplaintTrackUrl = 14,
            PlatformUrl = 15,
            PnrInfoUrl =16,
            CompanyUrl=17,
            GoogleStoreUrl=18,
            GooglePlayUrl=19,
            AppleStoreUrl=20,
            RefundUrl=21,
            BookTicketUrl=22,
            ForgotPasswordUrl=23,
            CateringUrl=24,
            FacebookUrl=25,
            BookTicketsUrl=26,
            FilterTrainUrl=27,
            LiveTrainRouteStatusUrl = 28

        }
        public enum ShareOptions
        {
            Email=1,
            Whatsapp=2,
            SMS=3
        }

        /// <summary>
        /// Numbered from Sunday = 0, in the same order as System.DayOfWeek, so
        /// (Weekday1)(int)DayOfWeek.Friday gives Friday. Each Description ends with a space, so
        /// joining several gives, say, "Mon Wed " with a trailing space.
        /// </summary>
        public enum Weekday1
        {
           
            [Description("Sun ")]
            Sunday = 0,
            [Description("Mon ")]
            Monday=1,
            [Description("Tue ")]
            Tuesday=2,
            [Description("Wed ")]
            Wednesday=3,
            [Description("Thu ")]
            Thursday=4,
            [Description("Fri ")]
            Friday=5,
            [Description("Sat ")]
            Saturday=6,



        }


        /// <summary>
        /// Numbered from Monday = 0, one off from Weekday1 and DayOfWeek: casting DayOfWeek.Monday
        /// (1) straight to Weekday gives Tuesday, and Sunday is 6 here but 0 there.
        /// </summary>
        public enum Weekday
        {
            [Description("Mon ")]
            Monday=0,
            [Description("Tue ")]
            Tuesday=1,
            [Description("Wed ")]
            Wednesday=2,
            [Description("Thu ")]
            Thursday=3,
            [Description("Fri ")]
            Friday=4,
            [Description("Sat ")]
            Saturday=5,
            [Description("Sun ")]
            Sunday=6



        }

        /// <summary>
        /// Mode numbers of the fare-history screen, the values of the matching ProcessMode members.
        /// </summary>
        public enum FUNCTION_ID
        {
            FETCH_FARE_ENQUIRY_RECORDS = 30,
            DELETE_ROW_FARE_ENQUIRY_RECORD = 32,
            DELETE_FARE_ENQUIRY_RECORDS = 36
        }

        //For getting the description on enum
        public static string GetDescription(Enum value)
        {
            // A null argument returns null instead of throwing, since a boxed Enum is a reference
            // and can be null.
            if (value == null)
            {
                return null;
            }

            Type type = value.GetType();
            TypeInfo typeInfo = type.GetTypeInfo();
            // Enum.GetName returns null for a number with no member, such as (Quota)42 or
            // default(Concession), and that null is passed back.
            string name = Enum.GetName(type, value);
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Enum members are static fields of the enum type, so the member's field is looked up
            // by its name among the declared fields.
            FieldInfo fi = typeInfo.DeclaredFields.FirstOrDefault(f => f.Name == name);
            if (fi == null)
            {
                return name;
            }

            // When the member carries a DescriptionAttribute its text is returned, e.g. Quota.TQ
            // gives "TATKAL" and Concession.AWD75 gives "75".
            var attribute = fi.GetCustomAttribute<DescriptionAttribute>();
            if (attribute != null)
            {
                return attribute.Description;
            }

            // Members without a DescriptionAttribute, as in ProcessMode or MetroType, return their
            // own name, e.g. MetroType.DMRC gives "DMRC".
            return name;
        }

        /// <summary>
        /// Compares trainType and trainGroup by exact, case-sensitive equality against three lists
        /// tested in the order SUPERFAST, EXPRESS, PASSENGER; the first list matching either
        /// argument decides. For example, trainType "EXPRESS" with trainGroup "RAJDHANI" gives
        /// "SUPERFAST" because that list is tested first. A null argument simply matches nothing,
        /// and input found in no list returns an empty string.
        /// </summary>
        public static string GetTrainType(string trainType, string trainGroup)
        {
            string trainTypes = trainType;

            string[] SUPERFASTs = new string[] { "SUPERFAST", "RAJDHANI", "SUVIDHA", "SHATABDI" };
            string[] EXPRESSs = new string[] { "MAIL_EXPRESS", "MAIL", "EXPRESS", "SPECIAL", "RAIL_MOTOR", "COMPOSITE" };
            string[] PASSENGERs = new string[] { "PASSENGER", "ORDINARY", "DARJEELING" };

            if (SUPERFASTs.Contains(trainType) || SUPERFASTs.Contains(trainGroup))
                trainTypes = "SUPERFAST";
            else if (EXPRESSs.Contains(trainType) || EXPRESSs.Contains(trainGroup))
                trainTypes = "EXPRESS";
            else if (PASSENGERs.Contains(trainType) || PASSENGERs.Contains(trainGroup))
                trainTypes = "PASSENGER";
            else
                trainTypes = "";

            return trainTypes;
        }

        /// <summary>
        /// Unlike GetTrainType, checks whether trainType contains any listed fragment as an
        /// ordinal, case-sensitive substring, so "12345 SF EXP" can match. The first list that hits
        /// decides, and when none does, trainType comes back unchanged rather than empty. trainType
        /// must not be null, since every check calls Contains on it.
        /// </summary>
        public static string TrainType(string trainType)
        {
            string trainTypes = trainType;

            string[] SUPERFASTs = new string[] { "SUPERFAST", "SUVIDHA", "SF" ,"AC S F"};
            string[] RAJDHANIs = new string[] { "RAJDHANI" };
            string[] RATHs = new string[] { "RATH" };
            string[] SHATABDIs = new string[] { "SHTBDI", "SATABDI", "SHATABDI" };

            string[] EXPRESSs = new string[] { "MAIL_EXPRESS", "MAIL", "EXPRESS", "SPECIAL", "RAIL_MOTOR","EXP" };
            string[] SPECIALs = new string[] { "SPECIAL","SPL" };

            string[] PASSENGERs = new string[] { "PASSENGER", "COMPOSITE", "ORDINARY","PASS","RAILBUS","PGR" };
            string[] LOCALs = new string[] { "LOCAL", "INTERCITY" };
            string[] DOUBLEDECKERs = new string[] { "DOUBLE DKR" };

            string[] JANSHATABDIs = new string[] { "JANSHATABDI","JAN SHATABDI" };
            string[] MEMUs = new string[] { "MEMU" };

            string[] DURONTOs = new string[] { "DURONTO" };

            // Order matters because fragments overlap: "SPECIAL" is in both SPECIALs and EXPRESSs,
            // so testing SPECIALs first keeps it as "SPECIAL"; "AC S F EXP" hits SUPERFASTs before
            // EXPRESSs and becomes "SUPERFAST"; and "DOUBLE DKR EXP" becomes "EXPRESS" because
            // EXPRESSs is tested before DOUBLEDECKERs.
            if (JANSHATABDIs.Any(a => trainType.Contains(a)))
                trainTypes = "JAN SHATABDI";
            else if (RAJDHANIs.Any(a => trainType.Contains(a)))
                trainTypes = "RAJDHANI";
            else if (RATHs.Any(a => trainType.Contains(a)))
                trainTypes = "GARIB RATH";
            else if (SHATABDIs.Any(a => trainType.Contains(a)))
                trainTypes = "SHATABDI";
            else if (DURONTOs.Any(a => trainType.Contains(a)))
                trainTypes = "DURONTO";
            else if(SPECIALs.Any(a => trainType.Contains(a)))
                trainTypes = "SPECIAL";
            else if (SUPERFASTs.Any(a => trainType.Contains(a)))
                trainTypes = "SUPERFAST";
            else if (EXPRESSs.Any(a => trainType.Contains(a)))
                trainTypes = "EXPRESS";
            else if (PASSENGERs.Any(a => trainType.Contains(a)))
                trainTypes = "PASSENGER";
            else if (LOCALs.Any(a => trainType.Contains(a)))
                trainTypes = "LOCAL";
            else if (DOUBLEDECKERs.Any(a => trainType.Contains(a)))
                trainTypes = "DOUBLE DECKER";
            else if (MEMUs.Any(a => trainType.Contains(a)))
                trainTypes = "MEMU";

            // Still holds the original text when no fragment matched, e.g. "DEMU" contains none of
            // the fragments and comes back as "DEMU".
            return trainTypes;
        }
        /// <summary>
        /// Maps a coach label by exact, case-sensitive match against fixed lists, taking the first
        /// list that contains it, and returns CoachCode unchanged when no list does. For example,
        /// "B4" gives "3A" and "ES2" gives "SL".
        /// </summary>
        public static string GetCoachClass(string CoachCode,string TrainName)
        {
            string MyCoachClass = CoachCode;
            // Class1As also holds the whole word "SHATABDI", so that exact string returns "1A".
            string[] Class1As = new string[] { "1A", "H1", "H2", "H3", "SHATABDI"};
            string[] SLs = new string[] {"S1","S2","S3","S4","S5","S6","S7","S8","S9","S10","S11","S12","S13","S14","S15","S16","S17","S18","S19","S20","S45","ES1","ES2","ES3" };
            // Class2Ss includes an empty string, so an empty CoachCode returns "2S"; a null
            // CoachCode matches no list and null is returned.
            string[] Class2Ss = new string[] { "2S", "D1", "D2", "D3", "D4", "D5", "D6", "D7", "D8", "D9", "D10", "D11", "D12", "D13", "D14", "D15", "D16", "D17", "D18", "D19", "D20", "D21", "D22", "D01", "D02", "D03", "D04", "D05", "DE1", "DE2", "DE3","DR1","DR2","" };
            string[] CCs = new string[] { "CC", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9", "C10", "C11", "C12", "C13", "J1", "J2", "J3", "J4", "J5", "J6", "J7", "J8", "J9", "J10", "J11", "J12", "J13","C1L","C2L","C3L","C4L","C1U","C2U","C3U","C4U","CE1","CE2" };
            string[] Class3As = new string[] { "3A", "B1", "B2", "B3", "B4", "B5", "B6", "B7", "B8", "B9", "B10", "B11", "B12", "B13" };
            string[] Class2As = new string[] { "2A", "A1", "A2", "A3", "A4", "A5", "A6", "A7", "A8", "A9", "AB", "AB1", "AB2", "ABE", "ABE1", "AE1", "AE2" };
            string[] FCs = new string[] { "F1", "F2", "F3", "FC", "FC1", "FC2" };
            string[] GNs = new string[] { "GS", "G1", "G2", "G3", "G4", "G5", "G6", "G7", "G8", "G9", "G10", "G11", "G12", "G13", "G14", "G15", "G16", "G17", "G18", "G19", "G20", "G21", "G22","DPC","DTC","TC" };
            string[] EXs = new string[] { "E1", "E2", "E3", "E4" };

            // A code in GNs such as "G3" gives "3A" only when TrainName contains "Rath" with that
            // exact casing, otherwise "GN". TrainName is read only for codes in GNs, so it may be
            // null for other codes but not for those.
            if (Class1As.Contains(CoachCode))
                MyCoachClass = "1A";
            else if (SLs.Contains(CoachCode))
                MyCoachClass = "SL";
            else if (Class2Ss.Contains(CoachCode))
                MyCoachClass = "2S";
            else if (CCs.Contains(CoachCode))
                MyCoachClass = "CC";
            else if (Class3As.Contains(CoachCode))
                MyCoachClass = "3A";
            else if (Class2As.Contains(CoachCode))
                MyCoachClass = "2A";
            else if (FCs.Contains(CoachCode))
                MyCoachClass = "FC";
            else if (GNs.Contains(CoachCode) && TrainName.Contains("Rath"))                
                MyCoachClass = "3A";
            else if (GNs.Contains(CoachCode))                
                MyCoachClass = "GN";
            else if (EXs.Contains(CoachCode))
                MyCoachClass = "EX";

            // Unlisted codes pass through as they are, e.g. "E5" or "S21", since EXs stops at E4
            // and SLs at S20 apart from S45.
            return MyCoachClass;
        }
    }
}
