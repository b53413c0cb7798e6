// Stands for the remote telehealth meeting service (GoToMeeting): meetings, organizer accounts,
// groups and licences. It can't be had here, so this is a plain in-process stand-in that keeps them
// in a folder, the setting "GoToMeetingFolder" (app setting or environment variable), else
// <temp>/jaltalio-stubs/gotomeeting: groups.json, organizers.json and meetings.json, so that a later
// run finds what an earlier one made. Links are built on the appSetting "GoToMeetingUrl" (this
// machine when unset).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Keeps meetings, organizers and groups in three static dictionaries that every instance
    /// shares. They are loaded once from JSON files when the type is first used, and each change is
    /// made under that dictionary's lock and written straight back. Only the access token belongs
    /// to a single instance.
    /// </summary>
    public class GoToMeetingInterface
    {
        private class Meeting
        {
            public int PracticeId;
            public int UserId;
            public string Subject;
            public DateTime Start;
            public DateTime End;
        }

        private class Organizer
        {
            public string Email;
            public string FirstName;
            public string LastName;
            public string GroupKey;
            public bool Licensed;
            public int Invitations;
        }

        /// <summary>
        /// Each dictionary is read when the type is first used, and a missing file gives an empty
        /// one. The folder property is read again on every save, so a changed setting writes to a
        /// new place without reloading what is held.
        /// </summary>
        private static readonly Dictionary<string, Meeting> meetings = load<Meeting>("meetings");
        private static readonly Dictionary<string, Organizer> organizers = load<Organizer>("organizers");
        private static readonly Dictionary<string, string> groups = load<string>("groups");

        private static string folder
        {
            get
            {
                // An app setting wins over the environment variable, which wins over the folder
                // under the system temp path.
                return ConfigurationManager.AppSettings["GoToMeetingFolder"] ?? Environment.GetEnvironmentVariable("GoToMeetingFolder")
                    ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "gotomeeting");
            }
        }

        private static Dictionary<string, T> load<T>(string name)
        {
            string file = Path.Combine(folder, name + ".json");
            // The file holds the whole dictionary keyed by id, in the shape save writes.
            return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, T>>(File.ReadAllText(file)) : new Dictionary<string, T>();
        }

        /// <summary>
        /// Writes one of the three lists back to its file; called under the list's lock after each change.
        /// </summary>
        private static void save<T>(string name, Dictionary<string, T> list)
        {
            // Creates the folder if needed, since load only reads files that already exist and the
            // first save may come before any file is there.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".json"), JsonConvert.SerializeObject(list, Formatting.Indented));
        }

        private readonly DataAccessClient client;
        private string token;

        public GoToMeetingInterface()
        {
        }

        public GoToMeetingInterface(DataAccessClient client)
        {
            this.client = client;
        }

        private static string baseUrl
        {
            get
            {
                // An empty or missing setting falls back to the local address.
                string url = ConfigurationManager.AppSettings["GoToMeetingUrl"];
                // A trailing slash is trimmed, so a setting ending in '/' still gives one slash
                // before "/oauth", "/join/" or "/start/".
                return (string.IsNullOrEmpty(url) ? "http://127.0.0.1/gotomeeting" : url).TrimEnd('/');
            }
        }

        private string accessToken
        {
            // Made on first use for each instance as 32 hex digits from a GUID, and kept until
            // ClearToken sets it back to null.
            get { return token ?? (token = Guid.NewGuid().ToString("N")); }
        }

        /// <summary>
        /// Forgets the access token, so the next call gets a new one.
        /// </summary>
        public void ClearToken()
        {
            token = null;
        }

        public string GetAuthLink()
        {
            return baseUrl + "/oauth/authorize";
        }

        public string CreateMeeting(int practiceId, int userId, string subject, DateTime start, DateTime end, string timeZone, out string joinUrl)
        {
            // Equal start and end are accepted; only an end earlier than the start is refused,
            // before anything is stored.
            if (end < start) throw new ArgumentException("The meeting ends before it starts");
            // The id has 12 characters: the first 4 of this instance's token, then 8 from a fresh
            // GUID. Meetings made with the same token share that prefix until ClearToken is
            // called.
            string meetingId = accessToken.Substring(0, 4) + Guid.NewGuid().ToString("N").Substring(0, 8);
            lock (meetings)
            {
                meetings[meetingId] = new Meeting { PracticeId = practiceId, UserId = userId, Subject = subject, Start = start, End = end };
                save("meetings", meetings);
            }
            joinUrl = baseUrl + "/join/" + meetingId;
            return meetingId;
        }

        public void UpdateMeeting(int practiceId, int userId, string meetingId, string subject, DateTime start, DateTime end)
        {
            // find throws first for an unknown id or a meeting of another practice, so nothing
            // changes then. It returns the object held in the dictionary, so editing it and saving
            // the whole dictionary stores the change.
            Meeting meeting = find(practiceId, userId, meetingId);
            lock (meetings)
            {
                meeting.Subject = subject;
                meeting.Start = start;
                meeting.End = end;
                save("meetings", meetings);
            }
        }

        public void DeleteMeeting(int practiceId, int userId, string meetingId)
        {
            // Called only for its check, so deleting an unknown meeting or one of another practice
            // throws rather than doing nothing.
            find(practiceId, userId, meetingId);
            lock (meetings)
            {
                meetings.Remove(meetingId);
                save("meetings", meetings);
            }
        }

        /// <summary>
        /// The host link of the meeting.
        /// </summary>
        public string StartMeeting(int practiceId, int userId, string meetingId)
        {
            find(practiceId, userId, meetingId);
            // Goes through the same check as the update and delete methods, then builds the link
            // from the meeting id.
            return baseUrl + "/start/" + meetingId;
        }

        private static Meeting find(int practiceId, int userId, string meetingId)
        {
            lock (meetings)
            {
                Meeting meeting;
                // The null test comes first because Dictionary lookups throw on a null key. A
                // meeting is matched by its id and its practice.
                if (meetingId == null || !meetings.TryGetValue(meetingId, out meeting) || meeting.PracticeId != practiceId)
                    throw new InvalidOperationException("Meeting not found: " + meetingId);
                return meeting;
            }
        }

        public string CreateGroup(string name)
        {
            // The key is a fresh 32-digit GUID, so two groups with the same name still get
            // different keys.
            string key = Guid.NewGuid().ToString("N");
            lock (groups)
            {
                groups[key] = name;
                save("groups", groups);
            }
            return key;
        }

        public string CreateUser(string email, string firstName, string lastName, string groupKey)
        {
            // The ?? "" turns a null key into the plain not-found error instead of the
            // dictionary's null-key exception. The group must exist before any organizer is
            // stored.
            lock (groups)
                if (!groups.ContainsKey(groupKey ?? "")) throw new InvalidOperationException("Group not found: " + groupKey);
            string key = Guid.NewGuid().ToString("N");
            lock (organizers)
            {
                // A new organizer starts unlicensed with one invitation counted, and Reinvite adds
                // one for each call.
                organizers[key] = new Organizer { Email = email, FirstName = firstName, LastName = lastName, GroupKey = groupKey, Invitations = 1 };
                save("organizers", organizers);
            }
            return key;
        }

        public void UpdateUser(string email, string firstName, string lastName, string key)
        {
            // The lookup throws for an unknown or null key before anything is changed. The group
            // key is kept as it is.
            Organizer organizer = findOrganizer(key);
            lock (organizers)
            {
                organizer.Email = email;
                organizer.FirstName = firstName;
                organizer.LastName = lastName;
                save("organizers", organizers);
            }
        }

        public void Reinvite(string key)
        {
            Organizer organizer = findOrganizer(key);
            lock (organizers)
            {
                organizer.Invitations++;
                save("organizers", organizers);
            }
        }

        public void AddLicenseByUser(string key)
        {
            Organizer organizer = findOrganizer(key);
            lock (organizers)
            {
                organizer.Licensed = true;
                save("organizers", organizers);
            }
        }

        public void RemoveLicenseByUser(string key)
        {
            Organizer organizer = findOrganizer(key);
            lock (organizers)
            {
                organizer.Licensed = false;
                save("organizers", organizers);
            }
        }

        public void RemoveLicenseByGroup(string groupKey)
        {
            lock (organizers)
            {
                // Every organizer of the group loses its licence. The file is written even when
                // none matched, and an unknown group key is not an error.
                foreach (var organizer in organizers.Values)
                    if (organizer.GroupKey == groupKey) organizer.Licensed = false;
                save("organizers", organizers);
            }
        }

        private static Organizer findOrganizer(string key)
        {
            lock (organizers)
            {
                Organizer organizer;
                // As in find, the null test keeps a null key from reaching the dictionary, which
                // would throw its own exception.
                if (key == null || !organizers.TryGetValue(key, out organizer)) throw new InvalidOperationException("Organizer not found: " + key);
                return organizer;
            }
        }
    }
}
