/*
 * Reply models of the setting call (mode 170: meal menu and refund rule files) and of the feedback
 * chat (mode 235 reads the thread and rating, the update call answers with Status and Message).
 */
using System.Collections.Generic;

namespace RailApp.Services
{
    public class SettingsRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public SettingsData Data { get; set; }
    }

    /// <summary>
    /// The SettingApi lists as the screens read them; they use element 0 of MealMenuData and of
    /// RefundRulesData.
    /// </summary>
    public class SettingsData : SettingApi
    {
        public new List<RefundRulesData> RefundRulesData { get; set; }
    }

    public class RefundRulesData : RefundRules
    {
    }

    public class FeedBackRootObject
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public FeedBackData Data { get; set; }
    }

    /// <summary>
    /// The user's last rating and the messages of the feedback thread.
    /// </summary>
    public class FeedBackData
    {
        public int Rating { get; set; }
        public List<FeedbackDetail> FeedbackDetail { get; set; }
    }

    /// <summary>
    /// One chat message; IsAdmin marks a reply from the team, false a message the user sent.
    /// </summary>
    public class FeedbackDetail
    {
        public string Message { get; set; }
        public string DateDisplayed { get; set; }
        public bool IsAdmin { get; set; }
    }

    public class FeedbackSubmit
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
