/*
 * Runs each command of the program end to end through App and checks three things: the flags line
 * from the script, the result XML under YoutubeVideoXmlInfo with its picture and page files, and
 * what the store file kept. Every test makes its own App inside a using, sets up command files,
 * calls Run one or more times, then reads the outputs. Permissions and PermissionsOf turn a
 * six-letter code into the six permission nodes and back, so a test writes and checks permissions
 * with the same code. Ids and Video read the result lists. Fills names the videos App.AddVideos
 * adds.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace RZYoutubeService.Tests
{
    // Each command run as the parent runs it, on the sample store (alice: A1icesVid01..03, 03 private,
    // favorite B0bsVideo01, contact bob; bob: B0bsVideo01..02).
    public class JobTests
    {
        /// <summary>
        /// The whole flags line is compared, so each test also proves the other two flags stay 0.
        /// </summary>
        const string Finished = "Stopped=0 Finished=1 Error=0";
        const string Error = "Stopped=0 Finished=0 Error=1";
        /// <summary>
        /// Order matters: letter i of a code maps to node i, both when writing permissions and when
        /// reading them back.
        /// </summary>
        static readonly string[] PermissionNodes = { "comments", "commentvoting", "videoresponses", "ratings", "embedding", "syndication" };

        // "dma..." -> <comments>denied</comments><commentvoting>moderated</commentvoting><videoresponses>allowed</videoresponses>...
        static string Permissions(string code)
        {
            // Any letter other than 'a' or 'm' gives denied. For example, "dmadmd" gives comments
            // denied, commentvoting moderated, videoresponses allowed, ratings denied, embedding
            // moderated and syndication denied.
            return string.Concat(PermissionNodes.Select((node, i) =>
                "<" + node + ">" + (code[i] == 'a' ? "allowed" : code[i] == 'm' ? "moderated" : "denied") + "</" + node + ">"));
        }

        static string PermissionsOf(XmlNode video)
        {
            // Takes the first letter of each node's text, so allowed, moderated and denied read
            // back as a, m and d, the same code Permissions took. A missing node throws rather
            // than returning a code.
            return new string(PermissionNodes.Select(node => video[node].InnerText[0]).ToArray());
        }

        static string[] Ids(XmlDocument doc)
        {
            // Keeps document order, so tests that compare arrays also check the order in which the
            // program wrote the videos.
            return doc.SelectNodes("/*/video/videoid").Cast<XmlNode>().Select(id => id.InnerText).ToArray();
        }

        // The ids of the first count videos App.AddVideos adds.
        static string[] Fills(int count)
        {
            // Fills(24) gives A1iceFill00 to A1iceFill23, which excludes the last of 25 added
            // videos.
            return Enumerable.Range(0, count).Select(i => "A1iceFill" + i.ToString("00")).ToArray();
        }

        static XmlNode Video(XmlDocument doc, string id)
        {
            // Matches on the videoid child element, not an attribute; it gives null when the video
            // is not in the list.
            return doc.SelectSingleNode("/*/video[videoid='" + id + "']");
        }

        [Fact]
        public void GetUserProfileWritesTheSignedInAccount()
        {
            using (App app = new App())
            {
                // Removes the profile file App wrote as input, so what is read afterwards can only
                // come from this run.
                File.Delete(Path.Combine(app.Dir, "YoutubeVideoXmlInfo/userprofile.xml"));
                Assert.Equal(Finished, app.Run("getuserprofile"));
                XmlNode profile = app.Xml("YoutubeVideoXmlInfo/userprofile.xml").DocumentElement;
                string[] expected = { "username=alice", "firstname=Alice", "lastname=Liddell", "description=Hi, I'm Alice",
                    "websiteurl=http://example.com/alice", "mediathumbnail=http://example.com/alice.jpg", "subscribercount=3",
                    "viewcount=12", "watchcount=40", "lastwebaccess=2010-05-01T09:00:00Z" };
                // Pairs each expected name with the text of the node of that name; a mismatch then
                // shows which field differs, and a missing node throws.
                Assert.Equal(expected, expected.Select(pair => pair.Split('=')[0] + "=" + profile[pair.Split('=')[0]].InnerText));
            }
        }

        [Fact]
        public void GetUserProfileWithAWrongPasswordSetsErrorAndWritesNoProfile()
        {
            using (App app = new App())
            {
                File.Delete(Path.Combine(app.Dir, "YoutubeVideoXmlInfo/userprofile.xml"));
                // A wrong encoded value makes sign-in fail: the run must set only Error, and the
                // check below shows no profile was written.
                app.Auth("authentication_unicode.xml", "xspoh");
                Assert.Equal(Error, app.Run("getuserprofile"));
                Assert.False(app.Exists("YoutubeVideoXmlInfo/userprofile.xml"));
            }
        }

        /// <summary>
        /// The same upload login passes with the correct encoded password and fails with a wrong
        /// one.
        /// </summary>
        [Theory]
        [InlineData("ufsdft", Finished)]
        [InlineData("xspoh", Error)]
        public void UploadLoginChecksTheUploadCredentials(string encodedPassword, string flags)
        {
            using (App app = new App())
            {
                app.Auth("uploadauthentication_unicode.xml", encodedPassword);
                Assert.Equal(flags, app.Run("uploadlogincmd"));
            }
        }

        /// <summary>
        /// Writes a small .mov file per title and one upload command file that lists them. The
        /// second video is private. Indexes count up from 7, so two titles get 7 and 8. The first
        /// video gets permissions dmadmd and every later one aaaddm.
        /// </summary>
        static string UploadList(App app, params string[] titles)
        {
            string list = "";
            for (int i = 0; i < titles.Length; i++)
            {
                app.Write(titles[i] + ".mov", "movie " + titles[i]);
                list += "<video><videopath>" + Path.Combine(app.Dir, titles[i] + ".mov") + "</videopath><title>" + titles[i]
                    + "</title><description>About " + titles[i] + "</description><keywords>k</keywords><category>Music</category><private>"
                    + (i == 1 ? "true" : "false") + "</private><index>" + (7 + i) + "</index>" + Permissions(i == 0 ? "dmadmd" : "aaaddm") + "</video>";
            }
            app.Write("YoutubeCmdInfo/uploadvideos/0_unicode.xml", "<uploadvideosinfo>" + list + "</uploadvideosinfo>");
            return list;
        }

        [Fact]
        public void UploadVideoUploadsEachVideoThenSetsItsPermissions()
        {
            using (App app = new App())
            {
                UploadList(app, "First", "Second");
                // The line ends with the index of the last video in the list, 8 here for the
                // second of two titles.
                Assert.Equal(Finished + " Index=8", app.Run("uploadvideocmd"));
                // Lists the uploads afresh, so the checks below read what the store kept rather
                // than what the upload command wrote.
                Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                XmlDocument uploads = app.Xml("YoutubeVideoXmlInfo/uploadvideos.xml");
                XmlNode first = uploads.SelectSingleNode("//video[title='First']"), second = uploads.SelectSingleNode("//video[title='Second']");
                Assert.Equal("dmadmd", PermissionsOf(first));
                Assert.Equal("aaaddm", PermissionsOf(second));
                Assert.Equal("false|Music|About First", first["private"].InnerText + "|" + first["category"].InnerText + "|" + first["description"].InnerText);
                Assert.Equal("true", second["private"].InnerText);
            }
        }

        [Fact]
        public void StopEndsAnUploadAtOnce()
        {
            using (App app = new App())
            {
                UploadList(app, "One", "Two", "Three");
                // StartsWith, because text may follow the three flags. The check below accepts any
                // number of uploads under three, since the stop may land after one or two.
                Assert.StartsWith("Stopped=1 Finished=0 Error=0", app.Run("uploadvideocmd", "stop"));
                Assert.True(app.Xml("store/youtube.xml").SelectNodes("//video[@title='One' or @title='Two' or @title='Three']").Count < 3);
            }
        }

        [Fact]
        public void FreshUploadVideoListsFromTheStartIndexWithDefaultPicturesAndPages()
        {
            using (App app = new App())
            {
                // Alice has A1icesVid01 to 03; starting at 2 leaves 02 and 03, and 03 is listed
                // although private because its owner signed in.
                app.Write("YoutubeCmdInfo/getuploadvideosindex.xml", "<getuploadvideo><startindex>2</startindex></getuploadvideo>");
                Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                XmlDocument uploads = app.Xml("YoutubeVideoXmlInfo/uploadvideos.xml");
                Assert.Equal(new[] { "A1icesVid02", "A1icesVid03" }, Ids(uploads));
                Assert.Equal("true", Video(uploads, "A1icesVid03")["private"].InnerText);
                // Only the small default picture is written for each listed video; the larger
                // hqdefault is not.
                Assert.True(app.Exists("YoutubeVideoPic/uploadvideos/A1icesVid02/default.jpg"));
                Assert.False(app.Exists("YoutubeVideoPic/uploadvideos/A1icesVid02/hqdefault.jpg"));
                Assert.True(app.Exists("YoutubePlayVideoHtm/uploadvideos/A1icesVid03.htm"));
            }
        }

        [Fact]
        public void GetFavoriteVideosListsTheFavorites()
        {
            using (App app = new App())
            {
                Assert.Equal(Finished, app.Run("getfavoritevideoscmd"));
                // Alice's only favorite in the sample store is bob's B0bsVideo01.
                Assert.Equal(new[] { "B0bsVideo01" }, Ids(app.Xml("YoutubeVideoXmlInfo/favoritesvideos.xml")));
                Assert.True(app.Exists("YoutubeVideoPic/favoritesvideos/B0bsVideo01/default.jpg"));
                Assert.True(app.Exists("YoutubePlayVideoHtm/favoritesvideos/B0bsVideo01.htm"));
            }
        }

        [Fact]
        public void GetFriendsOfUserListsTheContacts()
        {
            using (App app = new App())
            {
                Assert.Equal(Finished, app.Run("getfriendsofuser"));
                XmlNode friend = app.Xml("YoutubeVideoXmlInfo/friendsofuser.xml").SelectSingleNode("/friendsofuser/friend");
                // Alice's one contact is bob, with status accepted.
                Assert.Equal("bob accepted", friend["username"].InnerText + " " + friend["status"].InnerText);
            }
        }

        /// <summary>
        /// Each list command must stop at sign-in with Error when the password is wrong.
        /// </summary>
        [Theory]
        [InlineData("freshuploadvideocmd")]
        [InlineData("getfavoritevideoscmd")]
        [InlineData("getfriendsofuser")]
        public void ListWithAWrongPasswordSetsError(string cmdType)
        {
            using (App app = new App())
            {
                app.Auth("authentication_unicode.xml", "xspoh");
                Assert.Equal(Error, app.Run(cmdType));
            }
        }

        [Fact]
        public void DeleteVideoRemovesTheUploadsWithTheirNodesPicturesAndPages()
        {
            using (App app = new App())
            {
                // Alice now has 28 uploads (her 3 plus 25 fills), so the first list holds 25:
                // A1icesVid01 to 03 and A1iceFill00 to A1iceFill21.
                app.AddVideos(25);
                Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                app.Write("YoutubeCmdInfo/deletevideocmd.xml", "<deletevideos><videoid>A1icesVid01</videoid><videoid>A1icesVid02</videoid><videoid>A1iceFill24</videoid></deletevideos>");
                Assert.Equal(Finished, app.Run("deletevideocmd"));
                // Deleting 01, 02 and Fill24 leaves 03 and Fill00 to Fill23, exactly 25. Fill22
                // and Fill23 were beyond the first page and now appear, which shows the list is
                // refilled from the service after the delete.
                Assert.Equal(new[] { "A1icesVid03" }.Concat(Fills(24)), Ids(app.Xml("YoutubeVideoXmlInfo/uploadvideos.xml")));
                Assert.False(app.Exists("YoutubeVideoPic/uploadvideos/A1icesVid01"));
                Assert.False(app.Exists("YoutubePlayVideoHtm/uploadvideos/A1icesVid02.htm"));
                // The three videos are gone from the store too, including Fill24, which was never
                // in the listed page.
                Assert.Null(app.Xml("store/youtube.xml").SelectSingleNode("//video[@id='A1icesVid01' or @id='A1icesVid02' or @id='A1iceFill24']"));
            }
        }

        [Fact]
        public void ModifyVideoChangesTheUploadsAndTheirNodes()
        {
            using (App app = new App())
            {
                Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                app.Write("YoutubeCmdInfo/modifyvideocmd_unicode.xml", "<modifyvideosinfo>"
                    + "<video><videoid>A1icesVid01</videoid><title>New</title><category>Travel</category><keywords>n</keywords><description>d</description><private>true</private>" + Permissions("dmadmd") + "</video>"
                    + "<video><videoid>A1icesVid02</videoid><title>Tea</title><category>Music</category><keywords>t</keywords><description>e</description><private>false</private>" + Permissions("aaaddm") + "</video>"
                    + "</modifyvideosinfo>");
                Assert.Equal(Finished, app.Run("modifyvideocmd"));
                // The Run at the end of the first pass rewrites the list from the store, so the
                // second pass checks that the changes were kept, not only written into the list.
                for (int pass = 0; pass < 2; pass++)
                {
                    // the node Form1 updated, then the same video listed again from the service
                    XmlDocument uploads = app.Xml("YoutubeVideoXmlInfo/uploadvideos.xml");
                    XmlNode changed = Video(uploads, "A1icesVid01");
                    Assert.Equal("New|Travel|true", changed["title"].InnerText + "|" + changed["category"].InnerText + "|" + changed["private"].InnerText);
                    Assert.Equal("dmadmd", PermissionsOf(changed));
                    Assert.Equal("aaaddm", PermissionsOf(Video(uploads, "A1icesVid02")));
                    Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                }
            }
        }

        [Fact]
        public void ModifyVideoOfAnotherUsersVideoSetsErrorAndLeavesTheListAsItWas()
        {
            using (App app = new App())
            {
                Assert.Equal(Finished, app.Run("freshuploadvideocmd"));
                // Snapshot of the list before the failing command, compared byte for byte below.
                string before = File.ReadAllText(Path.Combine(app.Dir, "YoutubeVideoXmlInfo/uploadvideos.xml"));
                app.Write("YoutubeCmdInfo/modifyvideocmd_unicode.xml", "<modifyvideosinfo><video><videoid>B0bsVideo01</videoid><title>Mine</title>"
                    + "<category>Music</category><keywords>k</keywords><description>d</description><private>false</private>" + Permissions("dddddd") + "</video></modifyvideosinfo>");
                Assert.Equal(Error, app.Run("modifyvideocmd"));
                Assert.Equal(before, File.ReadAllText(Path.Combine(app.Dir, "YoutubeVideoXmlInfo/uploadvideos.xml")));
                // Bob's video keeps its title in the store, so the change was refused and not half
                // applied.
                Assert.Equal("Three little birds", app.Xml("store/youtube.xml").SelectSingleNode("//video[@id='B0bsVideo01']/@title").Value);
            }
        }

        [Fact]
        public void AddFavoriteVideoCreatesTheListThenAddsToIt()
        {
            using (App app = new App())
            {
                // No favorites list exists yet. After this run the list holds only the added
                // video, not alice's earlier favorite B0bsVideo01.
                app.Write("YoutubeCmdInfo/addfavoritevideocmd.xml", "<addfavoritevideo><videoid>B0bsVideo02</videoid></addfavoritevideo>");
                Assert.Equal(Finished, app.Run("addfavoritevideocmd"));
                Assert.Equal(new[] { "B0bsVideo02" }, Ids(app.Xml("YoutubeVideoXmlInfo/favoritesvideos.xml")));
                app.Write("YoutubeCmdInfo/addfavoritevideocmd.xml", "<addfavoritevideo><videoid>A1icesVid02</videoid></addfavoritevideo>");
                Assert.Equal(Finished, app.Run("addfavoritevideocmd"));
                // The second add appends after the first one instead of rewriting the list.
                Assert.Equal(new[] { "B0bsVideo02", "A1icesVid02" }, Ids(app.Xml("YoutubeVideoXmlInfo/favoritesvideos.xml")));
                Assert.True(app.Exists("YoutubeVideoPic/favoritesvideos/A1icesVid02/default.jpg"));
                Assert.True(app.Exists("YoutubePlayVideoHtm/favoritesvideos/B0bsVideo02.htm"));
                // The store holds three favorites for alice: B0bsVideo01 from the sample plus the
                // two added here.
                Assert.Equal(3, app.Xml("store/youtube.xml").SelectNodes("//account[@username='alice']/favorite").Count);
            }
        }

        [Fact]
        public void DeleteFavoriteVideoRemovesTheFavoriteButNotTheVideo()
        {
            using (App app = new App())
            {
                // Alice now has 26 favorites (B0bsVideo01 plus 25 fills), so the first list holds
                // B0bsVideo01 and A1iceFill00 to A1iceFill23, and Fill24 lies beyond it.
                app.AddVideos(25);
                Assert.Equal(Finished, app.Run("getfavoritevideoscmd"));
                app.Write("YoutubeCmdInfo/deletefavoritevideocmd.xml", "<deletefavoritevideo><videoid>B0bsVideo01</videoid><videoid>A1iceFill24</videoid></deletefavoritevideo>");
                Assert.Equal(Finished, app.Run("deletefavoritevideocmd"));
                // After removing B0bsVideo01 and Fill24, the 24 fills Fill00 to Fill23 remain, in
                // their old order.
                Assert.Equal(Fills(24), Ids(app.Xml("YoutubeVideoXmlInfo/favoritesvideos.xml")));
                Assert.False(app.Exists("YoutubeVideoPic/favoritesvideos/B0bsVideo01"));
                Assert.False(app.Exists("YoutubePlayVideoHtm/favoritesvideos/B0bsVideo01.htm"));
                XmlDocument store = app.Xml("store/youtube.xml");
                Assert.Null(store.SelectSingleNode("//favorite[@video='B0bsVideo01' or @video='A1iceFill24']"));
                // Deleting a favorite must keep the video itself, for another user's video as well
                // as for one of alice's own.
                Assert.NotNull(store.SelectSingleNode("//video[@id='B0bsVideo01']"));
                Assert.NotNull(store.SelectSingleNode("//video[@id='A1iceFill24']"));
            }
        }

        [Fact]
        public void GetAdVideoInfoWritesTheGivenVideos()
        {
            using (App app = new App())
            {
                app.Write("YoutubeCmdInfo/getadvideoinfocmd.xml", "<getadvideoinfo><video><videoid>B0bsVideo02</videoid></video><video><videoid>A1icesVid01</videoid></video></getadvideoinfo>");
                Assert.Equal(Finished, app.Run("getadvideoinfocmd"));
                XmlDocument videos = app.Xml("YoutubeVideoXmlInfo/getadvideoinfo.xml");
                // The output keeps the order the command file gave, not store order, and mixes
                // bob's and alice's videos.
                Assert.Equal(new[] { "B0bsVideo02", "A1icesVid01" }, Ids(videos));
                Assert.Equal("Rehearsal", Video(videos, "B0bsVideo02")["title"].InnerText);
                Assert.True(app.Exists("YoutubeVideoPic/getadvideoinfo/A1icesVid01/default.jpg"));
                Assert.True(app.Exists("YoutubePlayVideoHtm/getadvideoinfo/B0bsVideo02.htm"));
                // no stored credentials: the account in the exe's settings signs in
                string config = Path.Combine(app.Dir, "RZYoutubeService.exe.config");
                // Both values replaced must be the ones the built config holds; otherwise Replace
                // changes nothing and the second run signs in with the sample account.
                File.WriteAllText(config, File.ReadAllText(config).Replace("sample.user@example.com", "bob@example.com").Replace("YOUR_PASSWORD", "builder"));
                File.Delete(Path.Combine(app.Dir, "YoutubeCmdInfo/authentication_unicode.xml"));
                Assert.Equal(Finished, app.Run("getadvideoinfocmd"));
            }
        }
    }
}
