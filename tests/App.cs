/*
 * Gives each test its own folder under the temp path, holding a copy of the build output, a copy
 * of the sample store and the command XML files, and runs commands there through bash. The
 * constructor lays down the store and the default command files. Auth, Write and AddVideos then
 * rewrite files before a Run, and Xml and Exists read what the run left behind. Run points the
 * child process at this folder and this store copy through APP_DIR and YOUTUBE_STORE. Dispose
 * deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace RZYoutubeService.Tests
{
    // Does the parent's part for a test: a fresh copy of the built program with the sample store and the
    // command files of alice (password "secret", stored encoded), run through stubs/parent.sh.
    public class App : IDisposable
    {
        /// <summary>
        /// Climbs four folders from the test binaries' folder to the folder that holds both src and
        /// stubs; every source path below is built from it.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// A random name per instance, so no file left by one test is seen by another.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "rzyoutube-" + Path.GetRandomFileName());

        public App()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "store"));
            // Copies only the top-level files of the build output. Any subfolder of
            // src/bin/Debug/net48 is not copied.
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "src/bin/Debug/net48")))
            {
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            // The store copy lives in Dir/store, which was created just above. Whatever is written
            // beside the store therefore lands in that folder, not in the program's own output
            // folders.
            File.Copy(Path.Combine(Root, "stubs/GData/youtube.xml"), Store);
            // Both credential files start with the same correct encoded value; a test that wants a
            // failed sign-in overwrites one of them through Auth.
            Auth("authentication_unicode.xml", "ufsdft");
            Auth("uploadauthentication_unicode.xml", "ufsdft");
            // Both lists start at index 1 unless a test rewrites these files, as the start-index
            // test does with 2.
            Write("YoutubeCmdInfo/getuploadvideosindex.xml", "<getuploadvideo><startindex>1</startindex></getuploadvideo>");
            Write("YoutubeCmdInfo/getfavoritevideosindex.xml", "<getfavoritevideo><startindex>1</startindex></getfavoritevideo>");
            Write("YoutubeVideoXmlInfo/userprofile.xml", "<userprofile><username>alice</username></userprofile>");
        }

        public string Store { get { return Path.Combine(Dir, "store/youtube.xml"); } }

        /// <summary>
        /// Always signs in as alice's e-mail; only the encoded password varies, and the test passes
        /// it already encoded.
        /// </summary>
        public void Auth(string file, string encodedPassword)
        {
            Write("YoutubeCmdInfo/" + file, "<auth><username>alice@example.com</username><password>" + encodedPassword + "</password></auth>");
        }

        public void Write(string file, string text)
        {
            // Creates the parent folders first, so nested names such as
            // YoutubeCmdInfo/uploadvideos/0_unicode.xml can be written in a fresh folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, file)));
            File.WriteAllText(Path.Combine(Dir, file), text);
        }

        // Appends count public uploads of alice (A1iceFill00, ...) to the store, each also her favorite,
        // so that the last ones stand beyond the first page (25) of her uploads and favorites feeds.
        public void AddVideos(int count)
        {
            XmlDocument store = Xml("store/youtube.xml");
            XmlNode alice = store.SelectSingleNode("//account[@username='alice']");
            for (int i = 0; i < count; i++)
            {
                // A deep clone, so each fill keeps A1icesVid01's owner, flags and child nodes and
                // differs only in its id.
                XmlElement video = (XmlElement)store.SelectSingleNode("//video[@id='A1icesVid01']").CloneNode(true);
                // Two-digit numbering: count 25 gives A1iceFill00 to A1iceFill24, appended after
                // every video already in the store, so they come last in feed order.
                video.SetAttribute("id", "A1iceFill" + i.ToString("00"));
                store.DocumentElement.AppendChild(video);
                XmlElement favorite = store.CreateElement("favorite");
                favorite.SetAttribute("video", video.GetAttribute("id"));
                alice.AppendChild(favorite);
            }
            // Writes back to the same file Xml loaded, which is the file Run hands to the program
            // as YOUTUBE_STORE.
            store.Save(Store);
        }

        public bool Exists(string path)
        {
            // True for a file or a folder, because tests check both the picture folders and the
            // page files.
            return File.Exists(Path.Combine(Dir, path)) || Directory.Exists(Path.Combine(Dir, path));
        }

        public XmlDocument Xml(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Dir, file));
            return doc;
        }

        // The flags line stubs/parent.sh prints, e.g. "Stopped=0 Finished=1 Error=0".
        public string Run(string cmdType, string stop = "")
        {
            // The stop word is passed as the script's second argument; when it is empty, the
            // command type is the only argument.
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, "stubs/parent.sh") + " " + cmdType + " " + stop);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // APP_DIR tells the script which copy of the program to drive, and YOUTUBE_STORE makes
            // the store load this instance's copy instead of youtube.xml beside the exe.
            start.EnvironmentVariables["APP_DIR"] = Dir;
            start.EnvironmentVariables["YOUTUBE_STORE"] = Store;
            using (Process parent = Process.Start(start))
            {
                // Reads all of standard output before waiting for exit, so a child that fills the
                // pipe cannot block while the test waits on it.
                string flags = parent.StandardOutput.ReadToEnd().Trim();
                parent.WaitForExit();
                return flags;
            }
        }

        public void Dispose()
        {
            // Recursive delete of the copied program, store, command files and everything the runs
            // wrote.
            Directory.Delete(Dir, true);
        }
    }
}
