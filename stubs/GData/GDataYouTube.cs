// Stand-in for the Google GData .NET client and the YouTube service: the Google.GData.YouTube classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;

namespace Google.GData.YouTube
{
    public class YouTubeService
    {
        string userName, password;

        /// <summary>
        /// All three arguments are ignored in this stub; the GData YouTubeService keeps them and
        /// sends the client and developer key with its requests.
        /// </summary>
        public YouTubeService(string applicationName, string client, string developerKey)
        {
        }

        public void setUserCredentials(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        // Plain sign-in stand-in: every call checks the credentials against the store's accounts.
        internal Store SignIn()
        {
            return new Store(userName, password);
        }

        public string QueryAuthenticationToken()
        {
            // The token comes from the store here. A sign-in against the store only checks the
            // credentials, and the token is a new random GUID in hex on every call. The GData
            // service instead returns the authentication token issued by Google.
            SignIn();
            return Guid.NewGuid().ToString("N");
        }

        // users/default (or users/NAME): the profile; videos/ID: the video
        public AtomEntry Get(string uri)
        {
            Store store = SignIn();
            string[] parts = Store.Parts(new Uri(uri));
            if (parts[0] == "videos")
            {
                return new YouTubeEntry(store.Video(parts[1]));
            }
            return new ProfileEntry(store.User(parts[1]));
        }

        // users/NAME/contacts
        public FriendsFeed GetFriends(YouTubeQuery query)
        {
            Store store = SignIn();
            FriendsFeed feed = new FriendsFeed();
            IEnumerable<XmlElement> contacts = store.User(Store.Parts(query.Uri)[1]).SelectNodes("contact").Cast<XmlElement>();
            foreach (XmlElement contact in Store.Page(contacts, query.Uri))
            {
                feed.Entries.Add(new FriendsEntry(contact));
            }
            return feed;
        }

        // Into users/NAME/favorites of the signed-in account: adds the entry's video to its favorites.
        public AtomEntry Insert(Uri feedUri, AtomEntry entry)
        {
            Store store = SignIn();
            string[] parts = Store.Parts(feedUri);
            string id = ((YouTubeEntry)entry).VideoId;
            if (parts[2] != "favorites" || store.User(parts[1]) != store.Account)
            {
                throw new UnauthorizedAccessException("Only the signed-in account adds to its own favorites");
            }
            store.Video(id);
            if (store.Account.SelectSingleNode("favorite[@video='" + id + "']") != null)
            {
                throw new ArgumentException("Already a favorite: " + id);
            }
            XmlElement favorite = store.Doc.CreateElement("favorite");
            favorite.SetAttribute("video", id);
            store.Account.AppendChild(favorite);
            store.Save();
            // This stub returns the entry it was given, unchanged; the GData service returns a new
            // entry parsed from the server's reply.
            return entry;
        }
    }

    public class YouTubeQuery
    {
        internal readonly Uri Uri;

        public YouTubeQuery(string baseUri)
        {
            Uri = new Uri(baseUri);
        }
    }

    public class YouTubeEntry : AtomEntry
    {
        internal const string YtNamespace = "http://gdata.youtube.com/schemas/2007";
        internal string VideoId;

        public YouTubeEntry()
        {
            Media = new MediaGroup();
            Duration = new Duration();
            ExtensionElements = new List<IExtensionElementFactory>();
        }

        internal YouTubeEntry(XmlElement video) : this()
        {
            VideoId = video.GetAttribute("id");
            Published = Store.Date(video.GetAttribute("published"));
            Private = video.GetAttribute("private") == "true";
            Media.Categories.Add(new MediaCategory(video.GetAttribute("category"), "http://gdata.youtube.com/schemas/2007/categories.cat"));
            Duration.Seconds = video.GetAttribute("duration");
            XmlDocument nodes = new XmlDocument();
            foreach (XmlElement access in video.SelectNodes("access"))
            {
                XmlElement node = nodes.CreateElement("yt", "accessControl", YtNamespace);
                node.SetAttribute("action", access.GetAttribute("action"));
                node.SetAttribute("permission", access.GetAttribute("permission"));
                ExtensionElements.Add(new XmlExtension(node));
            }
        }

        public bool Private { get; set; }
        public MediaFileSource MediaSource { get; set; }
        public MediaGroup Media { get; private set; }
        public Duration Duration { get; private set; }
        public List<IExtensionElementFactory> ExtensionElements { get; private set; }
    }

    public class Duration
    {
        public string Seconds { get; internal set; }
    }

    public class ProfileEntry : AtomEntry
    {
        readonly XmlElement account;

        internal ProfileEntry(XmlElement account)
        {
            this.account = account;
            Published = Store.Date(account.GetAttribute("published"));
            Statistics = new Statistics(account);
        }

        public string UserName { get { return account.GetAttribute("username"); } }
        public string Firstname { get { return account.GetAttribute("firstname"); } }
        public string Lastname { get { return account.GetAttribute("lastname"); } }
        public string Gender { get { return account.GetAttribute("gender"); } }
        public string Relationship { get { return account.GetAttribute("relationship"); } }
        public int Age { get { return int.Parse(account.GetAttribute("age")); } }
        public string Hometown { get { return account.GetAttribute("hometown"); } }
        public string Location { get { return account.GetAttribute("location"); } }
        public string Occupation { get { return account.GetAttribute("occupation"); } }
        public string Company { get { return account.GetAttribute("company"); } }
        public string School { get { return account.GetAttribute("school"); } }
        public string Hobbies { get { return account.GetAttribute("hobbies"); } }
        public string Movies { get { return account.GetAttribute("movies"); } }
        public string Music { get { return account.GetAttribute("music"); } }
        public string Books { get { return account.GetAttribute("books"); } }
        public Statistics Statistics { get; private set; }

        internal override void SaveContent(XmlWriter writer)
        {
            writer.WriteElementString("yt", "aboutMe", YouTubeEntry.YtNamespace, account.GetAttribute("aboutme"));
            writer.WriteStartElement("media", "thumbnail", "http://search.yahoo.com/mrss/");
            writer.WriteAttributeString("url", account.GetAttribute("picture"));
            writer.WriteEndElement();
            writer.WriteStartElement("link", AtomNamespace);
            writer.WriteAttributeString("rel", "related");
            writer.WriteAttributeString("href", account.GetAttribute("website"));
            writer.WriteEndElement();
        }
    }

    public class Statistics
    {
        readonly XmlElement account;

        internal Statistics(XmlElement account)
        {
            this.account = account;
        }

        public string SubscriberCount { get { return account.GetAttribute("subscribers"); } }
        public string ViewCount { get { return account.GetAttribute("views"); } }
        public string WatchCount { get { return account.GetAttribute("watches"); } }
        public string LastWebAccess { get { return account.GetAttribute("lastaccess"); } }
    }

    public class FriendsFeed : Feed<FriendsEntry>
    {
    }

    public class FriendsEntry
    {
        internal FriendsEntry(XmlElement contact)
        {
            UserName = contact.GetAttribute("username");
            Status = contact.GetAttribute("status");
            AlternateUri = new Uri("http://www.youtube.com/user/" + UserName);
        }

        public string UserName { get; private set; }
        public string Status { get; private set; }
        public Uri AlternateUri { get; private set; }
    }
}
