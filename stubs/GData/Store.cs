// Stand-in for the Google GData .NET client and the YouTube service: the service's data, kept in one XML file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using Google.GData.Extensions.MediaRss;

namespace Google.GData.YouTube
{
    // The store named by YOUTUBE_STORE (default youtube.xml beside the exe), loaded per request
    // and signed in to: the e-mail and password must match an account.
    internal class Store
    {
        internal readonly XmlDocument Doc = new XmlDocument();
        internal readonly string FilePath;
        internal readonly XmlElement Account;

        internal Store(string email, string password)
        {
            FilePath = Environment.GetEnvironmentVariable("YOUTUBE_STORE");
            if (string.IsNullOrEmpty(FilePath))
            {
                FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "youtube.xml");
            }
            Doc.Load(FilePath);
            foreach (XmlElement account in Doc.DocumentElement.SelectNodes("account"))
            {
                if (account.GetAttribute("email") == email && account.GetAttribute("password") == password)
                {
                    Account = account;
                }
            }
            if (Account == null)
            {
                throw new UnauthorizedAccessException("Invalid credentials");
            }
        }

        internal string UserName { get { return Account.GetAttribute("username"); } }

        internal string Folder { get { return Path.GetDirectoryName(Path.GetFullPath(FilePath)); } }

        internal void Save()
        {
            Doc.Save(FilePath);
        }

        internal static DateTime Date(string text)
        {
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
        }

        // The path after /feeds/api/: users, NAME, uploads, ... or videos, ID.
        internal static string[] Parts(Uri uri)
        {
            string path = uri.AbsolutePath;
            return path.Substring(path.IndexOf("/feeds/api/") + "/feeds/api/".Length).Split('/');
        }

        // One page of a feed (or all pages): start-index counts from 1, max-results defaults to 25.
        internal static List<T> Page<T>(IEnumerable<T> all, Uri feed, bool allPages = false)
        {
            int start = 1, max = 25;
            foreach (string pair in feed.Query.TrimStart('?').Split('&'))
            {
                string[] nameValue = pair.Split('=');
                if (nameValue[0] == "start-index") start = int.Parse(nameValue[1]);
                if (nameValue[0] == "max-results") max = int.Parse(nameValue[1]);
            }
            return all.Skip(start - 1).Take(allPages ? int.MaxValue : max).ToList();
        }

        internal XmlElement User(string name)
        {
            if (name == "default")
            {
                return Account;
            }
            foreach (XmlElement account in Doc.DocumentElement.SelectNodes("account"))
            {
                if (account.GetAttribute("username") == name)
                {
                    return account;
                }
            }
            throw new ArgumentException("Unknown user " + name);
        }

        // Private videos are seen by their owner only.
        bool Visible(XmlElement video)
        {
            return video.GetAttribute("private") != "true" || video.GetAttribute("owner") == UserName;
        }

        XmlElement Find(string id)
        {
            foreach (XmlElement video in Doc.DocumentElement.SelectNodes("video"))
            {
                if (video.GetAttribute("id") == id && Visible(video))
                {
                    return video;
                }
            }
            return null;
        }

        internal XmlElement Video(string id)
        {
            XmlElement video = Find(id);
            if (video == null)
            {
                throw new ArgumentException("Unknown video " + id);
            }
            return video;
        }

        // Only the signed-in account changes its own uploads.
        internal XmlElement OwnVideo(string id)
        {
            XmlElement video = Video(id);
            if (video.GetAttribute("owner") != UserName)
            {
                throw new UnauthorizedAccessException("Not an upload of " + UserName);
            }
            return video;
        }

        // users/NAME/uploads or users/NAME/favorites (a favorite that is gone or now private is left out)
        internal List<XmlElement> Videos(Uri feed, bool allPages)
        {
            string[] parts = Parts(feed);
            XmlElement user = User(parts[1]);
            List<XmlElement> videos = new List<XmlElement>();
            if (parts[2] == "favorites")
            {
                foreach (XmlElement favorite in user.SelectNodes("favorite"))
                {
                    XmlElement video = Find(favorite.GetAttribute("video"));
                    if (video != null)
                    {
                        videos.Add(video);
                    }
                }
            }
            else if (parts[2] == "uploads")
            {
                foreach (XmlElement video in Doc.DocumentElement.SelectNodes("video"))
                {
                    if (video.GetAttribute("owner") == user.GetAttribute("username") && Visible(video))
                    {
                        videos.Add(video);
                    }
                }
            }
            else
            {
                throw new ArgumentException("Unknown feed " + feed);
            }
            return Page(videos, feed, allPages);
        }

        internal string NewVideoId()
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            Random random = new Random();
            string id;
            do
            {
                id = new string(Enumerable.Range(0, 11).Select(i => letters[random.Next(letters.Length)]).ToArray());
            }
            while (Doc.DocumentElement.SelectSingleNode("video[@id='" + id + "']") != null);
            return id;
        }

        // Blank placeholder art, written beside the store when absent.
        internal List<MediaThumbnail> Thumbnails(XmlElement video)
        {
            string dir = Path.Combine(Folder, video.GetAttribute("id"));
            Directory.CreateDirectory(dir);
            string time = TimeSpan.FromSeconds(int.Parse(video.GetAttribute("duration")) / 2).ToString();
            List<MediaThumbnail> thumbnails = new List<MediaThumbnail>();
            foreach (string[] art in new[] { new[] { "default", "120", "90" }, new[] { "hqdefault", "480", "360" } })
            {
                string file = Path.Combine(dir, art[0] + ".jpg");
                if (!File.Exists(file))
                {
                    using (Bitmap picture = new Bitmap(int.Parse(art[1]), int.Parse(art[2])))
                    {
                        using (Graphics graphics = Graphics.FromImage(picture))
                        {
                            graphics.Clear(Color.White);
                        }
                        picture.Save(file, ImageFormat.Jpeg);
                    }
                }
                // Thumbnail URLs here are file: URIs of local JPEGs, unlike the service, whose
                // thumbnails are web image URLs.
                thumbnails.Add(new MediaThumbnail(new Uri(file).AbsoluteUri, time, art[2], art[1]));
            }
            return thumbnails;
        }
    }
}
