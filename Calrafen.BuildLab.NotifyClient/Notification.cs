/*
 * Tests incoming event XML against a stored filter (team project, notification kind and a match
 * string) and turns an event into readable message text. IsMatch and ExtractAndFormatNotification
 * each deserialize the XML themselves. Only IsMatch consults Type, Project and Data. The formatter
 * depends solely on the event type passed in.
 */
using System.Text.RegularExpressions;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;

namespace Calrafen.BuildLab.NotifyClient
{
    public class Notification
    {
        private string _id;
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _project;
        public string Project
        {
            get { return _project; }
            set { _project = value; }
        }

        private NotificationType _type;
        public NotificationType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _data;
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public Notification(){}
        public Notification(string id, string project, NotificationType type, string data)
        {
            _id = id;
            _project = project;
            _type = type;
            _data = data;
        }

        /// <summary>
        /// Returns true only when Type and eventType agree, so a Build notification given a Checkin
        /// event falls through to false. Build events match when the team project equals Project
        /// exactly (case-sensitive) and the title contains Data as a plain substring.
        /// </summary>
        public bool IsMatch(EventType eventType, string eventXml)
        {
            switch (Type)
            {
                case NotificationType.Build:
                    if (eventType == EventType.BuildCompletion)
                    {
                        BuildCompletionEvent build = Common.Deserialize<BuildCompletionEvent>(eventXml);
                        // string.Contains throws if Data is null, so a Build notification needs a
                        // non-null Data.
                        if (build.TeamProject.Equals(Project) && build.Title.Contains(Data))
                            return true;
                    }

                    break;
                case NotificationType.Checkin:
                    if (eventType == EventType.Checkin)
                    {
                        CheckinEvent checkin = Common.Deserialize<CheckinEvent>(eventXml);
                        Changeset changeset = Changeset.CreateFromEvent( checkin );
                        if (checkin.TeamProject.Equals(Project))
                        {
                            foreach (VersionedItem item in changeset.VersionedItems)
                            {
                                // For check-ins, Data is a regular expression tried against each
                                // versioned item's full path, and the first hit ends the search;
                                // for example Data "\.cs$" matches "$/Proj/src/A.cs".
                                if (Regex.IsMatch(item.FullPath, Data))
                                    return true;
                            }
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Chooses the message layout from eventType alone; any other event type yields an empty
        /// string.
        /// </summary>
        public string ExtractAndFormatNotification(EventType eventType, string eventXml)
        {
            string message = "";
            switch (eventType)
            {
                case EventType.BuildCompletion:
                    BuildCompletionEvent build = Common.Deserialize<BuildCompletionEvent>(eventXml);
                    message = message + build.BuildMachine + " finnished building " + build.Configuration + " for team project " +
                              build.TeamProject;
                    message = message + " with the completion status of [ " + build.CompletionStatus +
                              " ] the uri for the build is: \n";
                    message = message + "   " + build.Url;

                    break;
                case EventType.Checkin:
                    CheckinEvent checkin = Common.Deserialize<CheckinEvent>(eventXml);

                    // Index 0 of Artifacts is left out of both the count and the listing below.
                    // For example, 15 artifacts report 14 items and list indices 1 through 10.
                    int itemsChanged = checkin.Artifacts.Length - 1;
                    message = message + checkin.Committer + " just checkedin changeset number " + checkin.Number + " in team project " + checkin.TeamProject + "\n\n";
                    message += "Comment: \n";
                    message = message + "   " + checkin.Comment  + "\n\n";
                    message += "Containing ( " + itemsChanged + " items ): " ;
                    // The listing stops after ten paths even when the reported count is larger.
                    for (int i = 1; i < checkin.Artifacts.Length && i <= 10; i++)
                    {
                        message = message + "\n   " + checkin.Artifacts[i].ServerItem;
                    }
                    break;
            }
            return message;
        }

    }
}
