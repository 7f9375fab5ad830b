// Stand-in for the Google GData .NET client and the YouTube service: the Google.YouTube request classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;
using Google.GData.YouTube;

namespace Google.YouTube
{
    public class YouTubeRequestSettings
    {
        internal readonly string ApplicationName, Client, DeveloperKey, UserName, Password;

        public YouTubeRequestSettings(string applicationName, string client, string developerKey, string userName, string password)
        {
            ApplicationName = applicationName;
            Client = client;
            DeveloperKey = developerKey;
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Timeout is stored but never read in this stub; with the GData client it sets the request
        /// timeout.
        /// </summary>
        public int Timeout { get; set; }

        // Feeds then hold every entry from the start index on, not one page.
        public bool AutoPaging { get; set; }
    }

    public class Video
    {
        // Set when the video came from users/NAME/favorites: deleting it then removes only the favorite.
        internal readonly string FavoriteOf;

        public Video()
        {
            YouTubeEntry = new YouTubeEntry();
            Tags = new List<MediaCategory>();
        }

        internal Video(XmlElement video, Store store, string favoriteOf)
        {
            YouTubeEntry = new YouTubeEntry(video);
            FavoriteOf = favoriteOf;
            Title = video.GetAttribute("title");
            Description = video.GetAttribute("description");
            Keywords = video.GetAttribute("keywords");
            Uploader = Author = video.GetAttribute("owner");
            ViewCount = int.Parse(video.GetAttribute("views"));
            CommmentCount = video.SelectNodes("comment").Count;
            Content = "http://www.youtube.com/v/" + VideoId;
            Thumbnails = store.Thumbnails(video);
            RatingAverage = XmlConvert.ToDouble(video.GetAttribute("rating"));
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Keywords { get; set; }
        public List<MediaCategory> Tags { get; private set; }
        public YouTubeEntry YouTubeEntry { get; private set; }
        public AtomEntry AtomEntry { get { return YouTubeEntry; } }
        public string VideoId { get { return YouTubeEntry.VideoId; } }
        public string Uploader { get; private set; }
        public string Author { get; private set; }
        public int ViewCount { get; private set; }
        public int CommmentCount { get; private set; }
        public string Content { get; private set; }
        public List<MediaThumbnail> Thumbnails { get; private set; }
        public double RatingAverage { get; private set; }
    }

    public class Comment
    {
        internal Comment(XmlElement comment)
        {
            Content = comment.InnerText;
            Author = comment.GetAttribute("author");
            CommentEntry = new AtomEntry { Published = Store.Date(comment.GetAttribute("published")) };
        }

        public string Content { get; private set; }
        public string Author { get; private set; }
        public AtomEntry CommentEntry { get; private set; }
    }

    public class YouTubeRequest
    {
        readonly bool autoPaging;

        public YouTubeRequest(YouTubeRequestSettings settings)
        {
            autoPaging = settings.AutoPaging;
            Service = new YouTubeService(settings.ApplicationName, settings.Client, settings.DeveloperKey);
            Service.setUserCredentials(settings.UserName, settings.Password);
        }

        public YouTubeService Service { get; private set; }

        // videos/ID, or users/NAME/uploads/ID (an upload of NAME)
        public T Retrieve<T>(Uri uri) where T : Video
        {
            Store store = Service.SignIn();
            string[] parts = Store.Parts(uri);
            XmlElement video = store.Video(parts[parts.Length - 1]);
            if (parts[0] == "users" && video.GetAttribute("owner") != store.User(parts[1]).GetAttribute("username"))
            {
                throw new ArgumentException("No such upload " + uri);
            }
            return (T)new Video(video, store, null);
        }

        public Feed<T> Get<T>(YouTubeQuery query) where T : Video
        {
            Store store = Service.SignIn();
            string[] parts = Store.Parts(query.Uri);
            string favoriteOf = parts[2] == "favorites" ? store.User(parts[1]).GetAttribute("username") : null;
            Feed<T> feed = new Feed<T>();
            foreach (XmlElement video in store.Videos(query.Uri, autoPaging))
            {
                feed.Entries.Add((T)new Video(video, store, favoriteOf));
            }
            return feed;
        }

        public Feed<Comment> GetComments(Video video)
        {
            Store store = Service.SignIn();
            Feed<Comment> feed = new Feed<Comment>();
            foreach (XmlElement comment in store.Video(video.VideoId).SelectNodes("comment"))
            {
                feed.Entries.Add(new Comment(comment));
            }
            return feed;
        }

        public Video Upload(Video video)
        {
            Store store = Service.SignIn();
            string source = video.YouTubeEntry.MediaSource.FileName;
            string id = store.NewVideoId();
            File.Copy(source, Path.Combine(store.Folder, id + Path.GetExtension(source)));
            XmlElement created = store.Doc.CreateElement("video");
            created.SetAttribute("id", id);
            created.SetAttribute("owner", store.UserName);
            created.SetAttribute("title", video.Title);
            created.SetAttribute("description", video.Description);
            created.SetAttribute("keywords", video.Keywords);
            created.SetAttribute("category", video.Tags.Find(tag => tag.Scheme.EndsWith("/categories.cat")).Value);
            created.SetAttribute("private", XmlConvert.ToString(video.YouTubeEntry.Private));
            // The stored duration is 0 right after upload in this stub, and views and rating start
            // at 0 as well.
            created.SetAttribute("duration", "0");
            created.SetAttribute("views", "0");
            created.SetAttribute("rating", "0");
            created.SetAttribute("published", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));
            foreach (string action in new[] { "comment", "commentVote", "videoRespond", "rate", "embed", "syndicate" })
            {
                XmlElement access = store.Doc.CreateElement("access");
                access.SetAttribute("action", action);
                access.SetAttribute("permission", action == "videoRespond" ? "moderated" : "allowed");
                created.AppendChild(access);
            }
            store.Doc.DocumentElement.AppendChild(created);
            store.Save();
            return new Video(created, store, null);
        }

        public Video Update(Video video)
        {
            Store store = Service.SignIn();
            XmlElement stored = store.OwnVideo(video.VideoId);
            stored.SetAttribute("title", video.Title);
            stored.SetAttribute("description", video.Description);
            stored.SetAttribute("keywords", video.Keywords);
            stored.SetAttribute("category", video.YouTubeEntry.Media.Categories[0].Value);
            stored.SetAttribute("private", XmlConvert.ToString(video.YouTubeEntry.Private));
            foreach (XmlExtension extension in video.YouTubeEntry.ExtensionElements)
            {
                foreach (XmlElement access in stored.SelectNodes("access"))
                {
                    if (access.GetAttribute("action") == extension.Node.Attributes["action"].Value)
                    {
                        access.SetAttribute("permission", extension.Node.Attributes["permission"].Value);
                    }
                }
            }
            store.Save();
            return new Video(stored, store, null);
        }

        public void Delete(Video video)
        {
            Store store = Service.SignIn();
            if (video.FavoriteOf == null)
            {
                XmlElement stored = store.OwnVideo(video.VideoId);
                stored.ParentNode.RemoveChild(stored);
            }
            else
            {
                XmlNode favorite = store.Account.SelectSingleNode("favorite[@video='" + video.VideoId + "']");
                if (video.FavoriteOf != store.UserName || favorite == null)
                {
                    throw new UnauthorizedAccessException("Not a favorite of " + store.UserName);
                }
                store.Account.RemoveChild(favorite);
            }
            store.Save();
        }
    }
}
