/*
 * Runs as a helper process that carries out one YouTube command per launch and reports to another
 * process through named shared-memory blocks. A one-shot WinForms timer reads the command name
 * from cmdtype.xml, loads credentials and the stored user name from XML files, opens the shared
 * block for that command and dispatches to a handler. The handler calls the GData YouTube API and
 * writes XML, thumbnails and player pages under the application folder. Handlers set Finished or
 * Error flags in the mapped struct, and a 300 ms System.Timers poll ends the process once another
 * process sets Stopped. Closing the form unmaps the views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Google.YouTube;
using Google.GData.Client;
using Google.GData.YouTube;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;
using Google.GData.Extensions.Location;

namespace RZYoutubeService
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Creates the five polling timers disabled. Each is started by the matching
        /// Open...MemMapFile method once its shared view is mapped, and FormClosed stops all five,
        /// so they exist even when their command never runs.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so these polls keep
            // running while the UI thread is blocked inside a long upload or API call; this is
            // what lets a Stopped flag end the process in the middle of a command.
            timerUploadVideo = new System.Timers.Timer(300);
            timerUploadVideo.Elapsed += new System.Timers.ElapsedEventHandler(timerUploadVideo_Elapsed);
            timerUploadVideo.Enabled = false;

            timerYouMFresh = new System.Timers.Timer(300);
            timerYouMFresh.Elapsed += new System.Timers.ElapsedEventHandler(timerYouMFresh_Elapsed);
            timerYouMFresh.Enabled = false;

            timerYouLogin = new System.Timers.Timer(300);
            timerYouLogin.Elapsed += new System.Timers.ElapsedEventHandler(timerYouLogin_Elapsed);
            timerYouLogin.Enabled = false;

            timerManagerVideo = new System.Timers.Timer(300);
            timerManagerVideo.Elapsed += new System.Timers.ElapsedEventHandler(timerManagerVideo_Elapsed);
            timerManagerVideo.Enabled = false;

            timerYouAdVideo = new System.Timers.Timer(300);
            timerYouAdVideo.Elapsed += new System.Timers.ElapsedEventHandler(timerYouAdVideo_Elapsed);
            timerYouAdVideo.Enabled = false;
        }

        #region File Mapping
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, IntPtr lParam);

        // WIN API EXPORTS ===========================================
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFileMapping(int hFile, IntPtr lpAttributes, uint flProtect,
            uint dwMaxSizeHi, uint dwMaxSizeLow, string lpName);

        /// <summary>
        /// Only an existing named mapping can be opened here; if no process has created that name,
        /// the Open...MemMapFile methods get a zero handle and report failure.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr OpenFileMapping(int   dwDesiredAccess,  [MarshalAs(UnmanagedType.Bool)]
            bool bInheritHandle, string lpName);

        /// <summary>
        /// Callers ask for offset 0 and exactly sizeof the matching struct, so the returned address
        /// is cast straight to a struct pointer.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMapping, uint dwDesiredAccess,
            uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        /// <summary>
        /// The Release methods pass the struct pointer here, which is the same address
        /// MapViewOfFile returned.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool UnmapViewOfFile(IntPtr pvBaseAddress);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Used by the upload loop to pause 2000 ms between videos; it blocks the calling thread,
        /// which here is the UI thread.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "Sleep")]
        public static extern void Sleep(int dwMilliseconds);

        // WIN API CONSTANTS =========================================
        const Int32 FILE_MAP_COPY = 0x0001;
        const Int32 FILE_MAP_WRITE = 0x0002;
        const Int32 FILE_MAP_READ = 0x0004;
        /// <summary>
        /// Here this is the sum of the write and read bits, 0x0002 + 0x0004 = 0x0006. It is passed
        /// both as the open access for OpenFileMapping and as the view access for MapViewOfFile.
        /// </summary>
        const Int32 FILE_MAP_ALL_ACCESS = FILE_MAP_WRITE + FILE_MAP_READ;
        const Int32 PAGE_READONLY = 0x02;
        const Int32 PAGE_READWRITE = 0x04;
        const Int32 PAGE_WRITECOPY = 0x08;
        const Int32 PAGE_EXECUTE = 0x10;
        const Int32 PAGE_EXECUTE_READ = 0x20;
        const Int32 PAGE_EXECUTE_READWRITE = 0x40;
        const Int32 INVALID_HANDLE_VALUE = -1;
        #endregion

        #region Variables
        //shared memory object names
        private string g_uploadFileMapFileName = "RZYoutubeUploadFileMappingObject";
        /// <summary>
        /// Each command family has its own mapping name, and the two processes meet only through
        /// these strings. If a name is changed here, OpenFileMapping no longer finds the block the
        /// other side created.
        /// </summary>
        private string g_youMFreshMapFileName = "RZYoutubeMFreshFileMappingObject";
        private string g_youLoginMapFileName = "RZYoutubeLoginFileMappingObject";
        private string g_youManagerVideoMapFileName = "RZYoutubeManagerVideoFileMappingObject";
        private string g_youAdVideoMapFileName = "RZYoutubeAdVideoFileMappingObject";
        private string g_youUploadLoginMapFileName = "RZYouUploadLoginFileMappingObject";

        /// <summary>
        /// Each block is tracked twice: the handle from OpenFileMapping, closed with CloseHandle,
        /// and the view address from MapViewOfFile, which is cast into the matching p...ProcessInfo
        /// pointer. Zero in either means not open.
        /// </summary>
        private IntPtr m_hUploadMapFile = System.IntPtr.Zero;
        private IntPtr m_lpUploadMapFileData = System.IntPtr.Zero;

        private IntPtr m_hYouMFreshMapFile = System.IntPtr.Zero;
        private IntPtr m_lpYouMFreshMapFileData = System.IntPtr.Zero;

        private IntPtr m_hYouLoginMapFile = System.IntPtr.Zero;
        private IntPtr m_lpYouLoginMapFileData = System.IntPtr.Zero;

        private IntPtr m_hYouAdVideoMapFile = System.IntPtr.Zero;
        private IntPtr m_lpYouAdVideoMapFileData = System.IntPtr.Zero;

        private IntPtr m_hYouManagerVideoMapFile = System.IntPtr.Zero;
        private IntPtr m_lpYouManagerVideoMapFileData = System.IntPtr.Zero;

        private IntPtr m_hYouUploadLoginMapFile = System.IntPtr.Zero;
        private IntPtr m_lpYouUploadLoginMapFileData = System.IntPtr.Zero;

        private System.Timers.Timer timerUploadVideo;
        private System.Timers.Timer timerYouMFresh;
        private System.Timers.Timer timerYouLogin;
        private System.Timers.Timer timerManagerVideo;
        private System.Timers.Timer timerYouAdVideo;

        //Member variables
        unsafe YoutubeUploadProcessInfo *pUploadProcessInfo;
        YoutubeUploadProcessInfo uploadProcessInfo;

        /// <summary>
        /// Each pointer field stays null until its Open method succeeds. Every handler compares it
        /// with IntPtr.Zero before writing a flag, so a command still runs when its shared block
        /// could not be opened; the flags are then simply not written.
        /// </summary>
        unsafe YouMFreshInfo *pYouMFreshProcessInfo;
        YouMFreshInfo YouMFreshProcessInfo;

        unsafe YouLoginInfo *pYouLoginProcessInfo;
        YouLoginInfo YouLoginProcessInfo;

        unsafe YouAdVideoInfo *pYouAdVideoProcessInfo;
        YouAdVideoInfo YouAdVideoProcessInfo;

        unsafe YouManagerVideoInfo *pYouManagerVideoProcessInfo;
        YouManagerVideoInfo YouManagerVideoProcessInfo;

        unsafe YoutubeUploadLogin *pYouUploadLoginProcessInfo;
        YoutubeUploadLogin YouUploadLoginProcessInfo;

        /// <summary>
        /// Layout of the upload block as this process reads it. The field order and sizes decide
        /// where each flag sits in the shared bytes. Stopped is polled here, and Finished, Error,
        /// the per-video flags and the index are written here. The index is also read once at
        /// startup to pick the command file.
        /// </summary>
        unsafe struct YoutubeUploadProcessInfo
        {
            public bool bYoutubeUploadStopped;
            public bool bYoutubeUploadFinished;
            public bool bYoutubeUploadError;

            public int nYoutubeUploadPercent;
            public int nYoutubeUploadIndex;
            public bool bOneVideoSucc;
            public bool bOneVideoErr;
        }
        /// <summary>
        /// Shared block for the three list commands: the uploads refresh, the favorites fetch and
        /// the friends fetch all report through it.
        /// </summary>
        unsafe struct YouMFreshInfo
        {
            public bool bYouMFreshStopped;
            public bool bYouMFreshFinished;
            public bool bYouMFreshError;

            public YoutubeManageFreshType nYouMFreshType;
        }
        /// <summary>
        /// Numbered 0 to 4 in declaration order; as a field of YouMFreshInfo it takes the enum's
        /// underlying int in the shared block.
        /// </summary>
        enum YoutubeManageFreshType
        {
            Youtube_M_Fresh_Uploads = 0,
            Youtube_M_Fresh_Favorites,
            Youtube_M_Fresh_Sub,
            Youtube_M_Fresh_Friends,
            Youtube_M_Fresh_Comments
        }
        /// <summary>
        /// Login block used by the getuserprofile command; getUserProfile and createUserProfileXml
        /// set its Finished or Error flag.
        /// </summary>
        unsafe struct YouLoginInfo
        {
            public bool bYouLoginStopped;
            public bool bYouLoginFinished;
            public bool bYouLoginError;
        }
        /// <summary>
        /// Block for the getadvideoinfocmd command; parseGetSpecificVideoCmdXmlAndExcute sets its
        /// flags.
        /// </summary>
        unsafe struct YouAdVideoInfo
        {
            public bool bYouAdVideoStopped;
            public bool bYouAdVideoFinished;
            public bool bYouAdVideoError;
        }
        /// <summary>
        /// Block shared by the delete, delete-favorite, add-favorite and modify commands. Each
        /// parse...AndExcute method sets Finished after its whole list is processed, or Error on
        /// the first exception.
        /// </summary>
        unsafe struct YouManagerVideoInfo
        {
            public bool bYouManagerVideoStopped;
            public bool bYouManagerVideoFinished;
            public bool bYouManagerVideoError;

            public YoutubeVideoManagerType nYouManagerVideoType;
        }
        /// <summary>
        /// Values 0 to 2 in declaration order, held as an int-sized field inside
        /// YouManagerVideoInfo.
        /// </summary>
        enum YoutubeVideoManagerType
        {
            Youtube_Modify_Upload_Video = 0,
            Youtube_Delete_Upload_Video,
            Youtube_Delete_Favorites
        }
        /// <summary>
        /// Block for uploadlogincmd. Unlike the others it has no polling timer, and
        /// parseUploadLoginCmdXmlAndExcute unmaps it itself after setting a flag.
        /// </summary>
        unsafe struct YoutubeUploadLogin
        {
            public bool bYouUploadLoginStopped;
            public bool bYouUploadLoginFinished;
            public bool bYouUploadLoginError;
        }
        /// <summary>
        /// Shared request object. Each API method replaces it with a new one built from fresh
        /// settings, so its timeout and paging depend on whichever method ran last. createVideoNode
        /// uses it without creating one.
        /// </summary>
        YouTubeRequest request;

        /// <summary>
        /// Set from ApplicationBase in timerAppStart_Tick and joined to folder names by plain
        /// string concatenation, so every path here assumes it ends with a directory separator.
        /// </summary>
        String g_AppPath;
        /// <summary>
        /// Command name read from cmdtype.xml. startExcuteCmd compares it with fixed strings, and
        /// several commands build their command file name from it, for example deletevideocmd reads
        /// deletevideocmd.xml.
        /// </summary>
        String g_cmdTypeStr;

        /// <summary>
        /// Account name read from userprofile.xml by readYoutubeUserName and placed into every
        /// per-user feed URL. It is not loaded for getuserprofile, because that command writes the
        /// file.
        /// </summary>
        String g_youtubeUserName;

        private string g_devTagStr = "RalleTixDevtag";
        private string g_applicationName = "RZYoutubeMaker";
        private string g_client = "Youtube video maker";
        private string g_developerKey = "YOUR_DEVELOPER_KEY";

        /// <summary>
        /// Subfolders of the application folder. Command files are read from the first; thumbnails,
        /// player pages and result XML are written under the other three.
        /// </summary>
        private string g_cmdXmlDir = "YoutubeCmdInfo";
        private string g_videoPicDir = "YoutubeVideoPic";
        private string g_playVideoHtmDir = "YoutubePlayVideoHtm";
        private string g_videoXmlInfoDir = "YoutubeVideoXmlInfo";

        /// <summary>
        /// Fallback account read from the application configuration. getSpecificVideoInfo uses it
        /// when either loaded credential is empty.
        /// </summary>
        private string g_rzUserPW = System.Configuration.ConfigurationManager.AppSettings["rzUserPW"];
        private string g_rzEmail = System.Configuration.ConfigurationManager.AppSettings["rzEmail"];
        private string g_rzYoutubeUserName = "sampleuser";

        /// <summary>
        /// Filled by readAuthXml or readUploadAuthXml. They stay empty when the file is missing,
        /// because those readers swallow every exception.
        /// </summary>
        private string g_userPW = "";
        private string g_email = "";

        private string cmdTypeXmlFileName = "cmdtype.xml";
        private string userProfileXml = "userprofile.xml";

        /// <summary>
        /// Default start positions used when the index files carry no startindex element; the value
        /// 1 asks for the feed from its first entry.
        /// </summary>
        private string getUploadVideoStartIndex = "1";
        private string getFavoriteVideoStartIndex = "1";
        /// <summary>
        /// One entry of an upload command file. Each field holds the text of the child element with
        /// the same name, with private going to privateStr and index to videoindex. Elements
        /// missing from the file leave the field null.
        /// </summary>
        struct uploadVideoInfo
        {
            public string title;
            public string category;
            public string keywords;
            public string description;
            public string privateStr;
            public string videopath;
            public string videoindex;

            public string comments;
            public string commentvoting;
            public string videoresponses;
            public string ratings;
            public string embedding;
            public string syndication;
        }

        /// <summary>
        /// One entry of the modify command file, filled the same way. videoid picks the uploaded
        /// video to change, and the other fields replace its metadata and permissions.
        /// </summary>
        struct modifyVideoInfo
        {
            public string videoid;
            public string title;
            public string category;
            public string keywords;
            public string description;
            public string privateStr;

            public string comments;
            public string commentvoting;
            public string videoresponses;
            public string ratings;
            public string embedding;
            public string syndication;
        }
        #endregion

        //Read command type from cmdtype.xml
        private void getYoutubeCmdType()
        {
            // Keeps the text of the cmdtype child of the youtubecmd root. With several such
            // children the last one wins. With none, g_cmdTypeStr stays null, no switch case
            // matches and the form just closes.
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external resources such as DTDs.
            // Every XmlDocument load in this class is set up the same way.
            doc.XmlResolver = null;
            doc.Load(g_AppPath + g_cmdXmlDir + "\\" + cmdTypeXmlFileName);
            XmlNodeList nodelist = doc.SelectSingleNode("youtubecmd").ChildNodes; 
            foreach (XmlNode temp in nodelist)
            {
                XmlElement mynode = (XmlElement)temp;
                if (mynode.Name == "cmdtype")
                {
                    g_cmdTypeStr = mynode.InnerText;
                    continue;
                }
            }
        }

        /// <summary>
        /// Runs once. The timer is stopped first so it cannot tick again while the command runs,
        /// for example while a MessageBox pumps messages. The whole command then runs inside this
        /// tick on the UI thread.
        /// </summary>
        private void timerAppStart_Tick(object sender, EventArgs e)
        {
            timerAppStart.Stop();
            // ApplicationBase is the application's base directory and the root of every path
            // below; it must be set before getYoutubeCmdType reads cmdtype.xml.
            g_AppPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            getYoutubeCmdType();
            startExcuteCmd();
        }

        private unsafe void startExcuteCmd()
        {
            // The two upload commands read uploadauthentication_unicode.xml inside their own cases
            // instead. Every other command, including an unknown one, reads
            // authentication_unicode.xml first.
            if (g_cmdTypeStr != "uploadvideocmd" && g_cmdTypeStr != "uploadlogincmd")
            {
                readAuthXml();
            }
            // getuserprofile produces userprofile.xml, so it skips reading the name from it. The
            // other commands take the name saved by the last profile fetch.
            if (g_cmdTypeStr != "getuserprofile")
            {
                readYoutubeUserName();
            }
            switch (g_cmdTypeStr)
            {
                case "uploadvideocmd":
                    readUploadAuthXml();
                    // The upload index comes from the shared block as the other process left it,
                    // and it names the command file: index 3 gives 3_unicode.xml under
                    // uploadvideos. If the block cannot be opened, the index stays empty and the
                    // file name becomes _unicode.xml.
                    string uploadIndex = "";
                    if (OpenMemMapFile())
                    { 
                        uploadIndex = Convert.ToString((*pUploadProcessInfo).nYoutubeUploadIndex);
                    }
                    parseUploadVideoCmdXmlAndExcute(uploadIndex + "_unicode.xml");
                    break;
                case "uploadlogincmd":
                    readUploadAuthXml();
                    // The return value is ignored. If the block is missing, the login still runs
                    // and its flags are not written.
                    OpenYouUploadLoginMemMapFile();
                    parseUploadLoginCmdXmlAndExcute();
                    break;
                case "freshuploadvideocmd":
                    // The three list commands share one block. Their handlers set its Finished
                    // flag after writing the XML, or Error on a failure.
                    OpenYouMFreshMemMapFile();
                    freshUploadVideosXml();
                    break;
                case "getfavoritevideoscmd":
                    OpenYouMFreshMemMapFile();
                    getFavoriteVideos();
                    break;
                case "getfriendsofuser":
                    OpenYouMFreshMemMapFile();
                    getFriendsOfUser();
                    break;
                case "getuserprofile":
                    OpenYouLoginMemMapFile();
                    getUserProfile();
                    break;
                // The command name is also the file name, so deletevideocmd reads
                // deletevideocmd.xml from YoutubeCmdInfo; modifyvideocmd below reads its
                // _unicode.xml variant instead.
                case "deletevideocmd":
                    OpenYouManagerVideoMemMapFile();
                    parseDeleteCmdXmlAndExcute(g_cmdTypeStr + ".xml");
                    break;
                case "deletefavoritevideocmd":
                    OpenYouManagerVideoMemMapFile();
                    parseDeleteFavoriteVideoCmdXmlAndExcute(g_cmdTypeStr + ".xml");
                    break;
                case "addfavoritevideocmd":
                    OpenYouManagerVideoMemMapFile();
                    parseAddFavoriteVideoCmdXmlAndExcute(g_cmdTypeStr + ".xml");
                    break;
                case "modifyvideocmd":
                    OpenYouManagerVideoMemMapFile();
                    parseModifyCmdXmlAndExcute(g_cmdTypeStr + "_unicode.xml");
                    break;
                case "getadvideoinfocmd":
                    // Ad-video lookups use their own block. They fall back to the configured
                    // account when no credentials were loaded.
                    OpenYouAdVideoMemMapFile();
                    parseGetSpecificVideoCmdXmlAndExcute(g_cmdTypeStr + ".xml");
                    break;
            }
            // Reached after every case, including an unmatched command. Closing raises FormClosed,
            // which stops the timers and unmaps the views that are still open.
            this.Close();
        }

        /***************解密系列*******/
        public string decodeString(string encodeStr)
        {
            // Reverses the string, then lowers each character code by one. For example "dcb" is
            // reversed to "bcd" and then shifted to "abc". An empty input returns an empty string.
            char[] charArray = encodeStr.ToCharArray();
            Array.Reverse(charArray);
            // The loop bound encodeStr.Length equals the reversed array's length, so each
            // character is shifted exactly once.
            for (int i = 0; i < encodeStr.Length; i++)
            {
                charArray[i] = Convert.ToChar(Convert.ToInt32(charArray[i]) - 1);
            }
            return new string(charArray);
        }

        /// <summary>
        /// Reads the username and password children of the auth root into g_email and g_userPW,
        /// passing the password through decodeString. Any exception, a missing file included, is
        /// swallowed and leaves the earlier values, which at startup are empty strings.
        /// </summary>
        public void readAuthXml()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\authentication_unicode.xml");
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("auth").ChildNodes; //Parent
                foreach (XmlNode temp in nodelist)
                {
                    XmlElement mynode = (XmlElement)temp;
                    if (mynode.Name == "username")
                    {
                        g_email = mynode.InnerText;
                        continue;
                    }
                    if (mynode.Name == "password")
                    {
                        string encodeStr = mynode.InnerText;
                        g_userPW = decodeString(encodeStr);
                        continue;
                    }
                }
            }
            catch (System.Exception ex2)
            {
            }   
        }

        /// <summary>
        /// Same reading as readAuthXml, but from uploadauthentication_unicode.xml. Both write the
        /// same two fields, so whichever runs last decides the credentials.
        /// </summary>
        public void readUploadAuthXml()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\uploadauthentication_unicode.xml");
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("auth").ChildNodes; //Parent
                foreach (XmlNode temp in nodelist)
                {
                    XmlElement mynode = (XmlElement)temp;
                    if (mynode.Name == "username")
                    {
                        g_email = mynode.InnerText;
                        continue;
                    }
                    if (mynode.Name == "password")
                    {
                        string encodeStr = mynode.InnerText;
                        g_userPW = decodeString(encodeStr);
                        continue;
                    }
                }
            }
            catch (System.Exception ex2)
            {
            }
        }

        /// <summary>
        /// Takes the first username child of userprofile.xml, the file createUserProfileXml writes,
        /// and stops there. On any failure the name stays null, and string concatenation then
        /// leaves an empty user segment in the feed URLs.
        /// </summary>
        public void readYoutubeUserName()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_videoXmlInfoDir + "\\" + userProfileXml);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("userprofile").ChildNodes; //Parent
                foreach (XmlNode temp in nodelist)
                {
                    XmlElement mynode = (XmlElement)temp;
                    if (mynode.Name == "username")
                    {
                        g_youtubeUserName = mynode.InnerText;
                        break;
                    }
                }
            }
            catch (System.Exception ex2)
            {
            }
        }


        //Log in for upload and report the result
        private unsafe void parseUploadLoginCmdXmlAndExcute()
        {
            // Creating the request and calling QueryAuthenticationToken signs in with the upload
            // credentials. Success sets Finished and any exception sets Error. Both paths unmap
            // the upload-login block here, since no timer or FormClosed step releases it.
            try
            {

                YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                // 600000 ms is ten minutes, much shorter than the 24-hour timeout the upload and
                // feed calls use.
                settings.Timeout = 600000;
                request = new YouTubeRequest(settings);
                request.Service.QueryAuthenticationToken();
                if (IntPtr.Zero != (IntPtr)pYouUploadLoginProcessInfo)
                {
                    (*pYouUploadLoginProcessInfo).bYouUploadLoginFinished = true;
                }
                ReleaseYouUploadLoginMemMapFile();
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouUploadLoginProcessInfo)
                {
                    (*pYouUploadLoginProcessInfo).bYouUploadLoginError = true;
                }
                ReleaseYouUploadLoginMemMapFile();
            }
        }
        private unsafe void parseUploadVideoCmdXmlAndExcute(string fileName)
        {
            try
            {
                // All entries are parsed before any upload starts, so an unreadable command file
                // fails before anything is sent. Each child of uploadvideosinfo becomes one
                // uploadVideoInfo, and unknown element names fall through the switch.
                List<uploadVideoInfo> videoinfoList = new List<uploadVideoInfo>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\uploadvideos\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("uploadvideosinfo").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    uploadVideoInfo videoInfoTmp = new uploadVideoInfo();
                    XmlNodeList nodelist2 = mynode.ChildNodes;
                    foreach (XmlNode childnode in nodelist2)
                    {
                        switch (childnode.Name)
                        {
                            case "videopath":
                                {
                                    videoInfoTmp.videopath = childnode.InnerText;
                                    break;
                                }
                            case "category":
                                {
                                    videoInfoTmp.category = childnode.InnerText;
                                    break;
                                }
                            case "keywords":
                                {
                                    videoInfoTmp.keywords = childnode.InnerText;
                                    break;
                                }
                            case "title":
                                {
                                    videoInfoTmp.title = childnode.InnerText;
                                    break;
                                }
                            case "description":
                                {
                                    videoInfoTmp.description = childnode.InnerText;
                                    break;
                                }
                            case "private":
                                {
                                    videoInfoTmp.privateStr = childnode.InnerText;
                                    break;
                                }
                            case "index":
                                {
                                    videoInfoTmp.videoindex = childnode.InnerText;
                                    break;
                                }
                            case "comments":
                                {
                                    videoInfoTmp.comments = childnode.InnerText;
                                    break;
                                }
                            case "commentvoting":
                                {
                                    videoInfoTmp.commentvoting = childnode.InnerText;
                                    break;
                                }
                            case "videoresponses":
                                {
                                    videoInfoTmp.videoresponses = childnode.InnerText;
                                    break;
                                }
                            case "ratings":
                                {
                                    videoInfoTmp.ratings = childnode.InnerText;
                                    break;
                                }
                            case "embedding":
                                {
                                    videoInfoTmp.embedding = childnode.InnerText;
                                    break;
                                }
                            case "syndication":
                                {
                                    videoInfoTmp.syndication = childnode.InnerText;
                                    break;
                                }
                        }
                    }
                    videoinfoList.Add(videoInfoTmp);
                }
                // Videos are uploaded one after another with a 2000 ms pause after each, the last
                // included. The first exception from uploadVideo leaves the loop, skips the
                // remaining videos and sets Error instead of Finished.
                foreach (uploadVideoInfo tmp in videoinfoList)
                {
                    uploadVideo(tmp);
                    Sleep(2000);
                }
                if (IntPtr.Zero != (IntPtr)pUploadProcessInfo)
                {
                    (*pUploadProcessInfo).bYoutubeUploadFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pUploadProcessInfo)
                {
                    (*pUploadProcessInfo).bYoutubeUploadError = true;
                }
            }
        }

        private unsafe void uploadVideo(uploadVideoInfo video)
        {
            try
            {
                // Clears the per-video result flags before each video, so values left over from
                // the previous video do not remain in the block.
                if (IntPtr.Zero != (IntPtr)pUploadProcessInfo)
                {
                    (*pUploadProcessInfo).bOneVideoSucc = false;
                    (*pUploadProcessInfo).bOneVideoErr = false;
                }

                // Each upload builds a fresh request from the upload credentials and replaces the
                // shared request field.
                YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                settings.Timeout = 86400000; //24h
                request = new YouTubeRequest(settings);
                Google.YouTube.Video newVideo = new Google.YouTube.Video();
                newVideo.Title =  video.title;
                newVideo.Description = video.description;
                newVideo.Keywords = video.keywords;
                // Two category tags go on the video: the chosen category from the standard
                // categories scheme, and the fixed developer tag from g_devTagStr.
                newVideo.Tags.Add(new MediaCategory(video.category, "http://gdata.youtube.com/schemas/2007/categories.cat"));
                // Only the exact text "true" makes the video private. "True", an empty element or
                // a missing one all upload it as public.
                if (video.privateStr == "true")
                {
                    newVideo.YouTubeEntry.Private = true;
                }
                else
                {
                    newVideo.YouTubeEntry.Private = false;
                }
                newVideo.Tags.Add(new MediaCategory(g_devTagStr, "http://gdata.youtube.com/schemas/2007/developertags.cat"));
                // The file at videopath is attached with the fixed content type video/quicktime
                // for every upload.
                newVideo.YouTubeEntry.MediaSource = new MediaFileSource(video.videopath, "video/quicktime");
                // The entry's index from the command file is published to the shared block before
                // sending, where the other process can read which entry is in progress. int.Parse
                // throws on a missing or non-numeric index, which ends the whole batch through the
                // caller's catch.
                if (IntPtr.Zero != (IntPtr)pUploadProcessInfo)
                {
                    (*pUploadProcessInfo).nYoutubeUploadIndex = int.Parse(video.videoindex);
                }

                // Upload returns the created video, and its VideoId is used to read the entry
                // back. The permission changes below are applied to that copy and sent with
                // Update, a second round trip after the upload.
                Google.YouTube.Video createdVideo = request.Upload(newVideo);
                
                // The account name for the entry URL comes from the signed-in account's
                // users/default profile rather than g_youtubeUserName, so it matches the account
                // the upload credentials sign in to.
                YouTubeService service = new YouTubeService(g_applicationName, g_client, g_developerKey);
                service.setUserCredentials(g_email, g_userPW); 
                string ProfileFeedUri = "http://gdata.youtube.com/feeds/api/users/default"; 
                ProfileEntry entry = (ProfileEntry)service.Get(ProfileFeedUri);
                string username=entry.UserName;
                Uri videoEntryUrl = new Uri("http://gdata.youtube.com/feeds/api/users/"
                    + username + "/uploads/" + createdVideo.VideoId.ToString());
                Google.YouTube.Video uploadedVideo = request.Retrieve<Google.YouTube.Video>(videoEntryUrl);
                
                // Walks the entry's extension elements until Current yields null. Each
                // yt:accessControl element is expected to carry action as its first attribute and
                // permission as its second, and its permission is overwritten with the command
                // file's setting for that action.
                IEnumerator<IExtensionElementFactory> iEIniter = uploadedVideo.YouTubeEntry.ExtensionElements.GetEnumerator();
                iEIniter.MoveNext();
                IExtensionElementFactory iE = iEIniter.Current;
                while (iE != null)
                {
                    if (iE.XmlPrefix == "yt" && iE.XmlName == "accessControl")
                    {
                        XmlExtension myXmlExe = (XmlExtension)iE; 
                        // Action-to-field mapping: comment uses comments, videoRespond uses
                        // videoresponses, rate uses ratings, commentVote uses commentvoting, embed
                        // uses embedding and syndicate uses syndication. Other actions keep the
                        // value the server sent.
                        if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "comment"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.comments;
                        }
                        else if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "videoRespond"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.videoresponses;
                        }
                        else if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "rate"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.ratings;
                        }
                        else if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "commentVote"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.commentvoting;
                        }
                        else if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "embed"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.embedding;
                        }
                        else if (myXmlExe.Node.Attributes[0].Name == "action"
                            && myXmlExe.Node.Attributes[0].Value == "syndicate"
                            && myXmlExe.Node.Attributes[1].Name == "permission")
                        {
                            myXmlExe.Node.Attributes[1].Value = video.syndication;
                        }
                    }
                    iEIniter.MoveNext();
                    iE = iEIniter.Current;
                }
                // Update sends the edited permissions. Only when it returns without an exception
                // does the caller move on to the next video.
                request.Update(uploadedVideo);
            }
            catch (System.Exception ex)
            {
                // The failure goes back to parseUploadVideoCmdXmlAndExcute, which sets the Error
                // flag and stops the batch.
                throw ex;
            } 
        }

        //ON / OFF memory map. read / write memory
        private unsafe bool OpenMemMapFile()
        {
            // Opens the upload block, maps a view the size of YoutubeUploadProcessInfo, points
            // pUploadProcessInfo at it and starts the 300 ms Stopped poll. On either failure it
            // shows a blocking message box and returns false with the pointer still null. A failed
            // map also closes and zeroes the handle, so the Release method does not close it
            // again.
            m_hUploadMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_uploadFileMapFileName);
            if (IntPtr.Zero == m_hUploadMapFile)
            {
                MessageBox.Show("Could not open upload mapping object");
                return false;
            }
            m_lpUploadMapFileData = MapViewOfFile(m_hUploadMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YoutubeUploadProcessInfo));
            if (m_lpUploadMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hUploadMapFile);
                m_hUploadMapFile = IntPtr.Zero;
                MessageBox.Show("MapViewOfFile failed");
                return false;
            }
            pUploadProcessInfo = (YoutubeUploadProcessInfo*)m_lpUploadMapFileData;
            // The poll starts only after the pointer is set, so its first Elapsed already sees a
            // mapped block.
            timerUploadVideo.AutoReset = true;
            timerUploadVideo.Enabled = true;
            timerUploadVideo.Interval = 300.0;
            timerUploadVideo.Start();
            return true;
        }
        /// <summary>
        /// Unmaps the view and closes the handle, nulling or zeroing each, so a second call does
        /// nothing. Both FormClosed and the Stopped poll call it.
        /// </summary>
        private unsafe void ReleaseUploadMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pUploadProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pUploadProcessInfo);
                pUploadProcessInfo = null;
            }
            if (IntPtr.Zero != m_hUploadMapFile)
            {
                CloseHandle(m_hUploadMapFile);
                m_hUploadMapFile = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same steps as OpenMemMapFile, for the list-command block and its poll timer.
        /// </summary>
        private unsafe bool OpenYouMFreshMemMapFile()
        {
            m_hYouMFreshMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_youMFreshMapFileName);
            if (IntPtr.Zero == m_hYouMFreshMapFile)
            {
                MessageBox.Show("Could not open youtube manager fresh mapping object");
                return false;
            }
            m_lpYouMFreshMapFileData = MapViewOfFile(m_hYouMFreshMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YouMFreshInfo));
            if (m_lpYouMFreshMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hYouMFreshMapFile);
                m_hYouMFreshMapFile = IntPtr.Zero;
                MessageBox.Show("Youtube manager fresh MapViewOfFile failed");
                return false;
            }
            pYouMFreshProcessInfo = (YouMFreshInfo*)m_lpYouMFreshMapFileData;
            timerYouMFresh.AutoReset = true;
            timerYouMFresh.Enabled = true;
            timerYouMFresh.Interval = 300.0;
            timerYouMFresh.Start();
            return true;
        }
        /// <summary>
        /// Same steps, for the login block used by getuserprofile and its poll timer.
        /// </summary>
        private unsafe bool OpenYouLoginMemMapFile()
        {
            m_hYouLoginMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_youLoginMapFileName);
            if (IntPtr.Zero == m_hYouLoginMapFile)
            {
                MessageBox.Show("Could not open youtube login mapping object");
                return false;
            }
            m_lpYouLoginMapFileData = MapViewOfFile(m_hYouLoginMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YouLoginInfo));
            if (m_lpYouLoginMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hYouLoginMapFile);
                m_hYouLoginMapFile = IntPtr.Zero;
                MessageBox.Show("Youtube login MapViewOfFile failed");
                return false;
            }
            pYouLoginProcessInfo = (YouLoginInfo*)m_lpYouLoginMapFileData;
            timerYouLogin.AutoReset = true;
            timerYouLogin.Enabled = true;
            timerYouLogin.Interval = 300.0;
            timerYouLogin.Start();
            return true;
        }
        /// <summary>
        /// Maps the upload-login block like the other Open methods but starts no timer;
        /// parseUploadLoginCmdXmlAndExcute releases the block itself.
        /// </summary>
        private unsafe bool OpenYouUploadLoginMemMapFile()
        {
            m_hYouUploadLoginMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_youUploadLoginMapFileName);
            if (IntPtr.Zero == m_hYouUploadLoginMapFile)
            {
                MessageBox.Show("Could not open youtube upload login mapping object");
                return false;
            }
            m_lpYouUploadLoginMapFileData = MapViewOfFile(m_hYouUploadLoginMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YoutubeUploadLogin));
            if (m_lpYouUploadLoginMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hYouUploadLoginMapFile);
                m_hYouUploadLoginMapFile = IntPtr.Zero;
                MessageBox.Show("Youtube upload login MapViewOfFile failed");
                return false;
            }
            pYouUploadLoginProcessInfo = (YoutubeUploadLogin*)m_lpYouUploadLoginMapFileData;
            return true;
        }
        /// <summary>
        /// Same steps, for the ad-video block and its poll timer.
        /// </summary>
        private unsafe bool OpenYouAdVideoMemMapFile()
        {
            m_hYouAdVideoMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_youAdVideoMapFileName);
            if (IntPtr.Zero == m_hYouAdVideoMapFile)
            {
                MessageBox.Show("Could not open youtube get AD video mapping object");
                return false;
            }
            m_lpYouAdVideoMapFileData = MapViewOfFile(m_hYouAdVideoMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YouAdVideoInfo));
            if (m_lpYouAdVideoMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hYouAdVideoMapFile);
                m_hYouAdVideoMapFile = IntPtr.Zero;
                MessageBox.Show("Youtube get AD video MapViewOfFile failed");
                return false;
            }
            pYouAdVideoProcessInfo = (YouAdVideoInfo*)m_lpYouAdVideoMapFileData;
            timerYouAdVideo.AutoReset = true;
            timerYouAdVideo.Enabled = true;
            timerYouAdVideo.Interval = 300.0;
            timerYouAdVideo.Start();
            return true;
        }
        /// <summary>
        /// Same release pattern: unmap and null the pointer, then close and zero the handle, each
        /// only when it is set.
        /// </summary>
        private unsafe void ReleaseYouMFreshMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pYouMFreshProcessInfo);
                pYouMFreshProcessInfo = null;
            }
            if (IntPtr.Zero != m_hYouMFreshMapFile)
            {
                CloseHandle(m_hYouMFreshMapFile);
                m_hYouMFreshMapFile = IntPtr.Zero;
            }
        }
        private unsafe void ReleaseYouLoginMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pYouLoginProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pYouLoginProcessInfo);
                pYouLoginProcessInfo = null;
            }
            if (IntPtr.Zero != m_hYouLoginMapFile)
            {
                CloseHandle(m_hYouLoginMapFile);
                m_hYouLoginMapFile = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Called from both branches of parseUploadLoginCmdXmlAndExcute; FormClosed does not
        /// release this block.
        /// </summary>
        private unsafe void ReleaseYouUploadLoginMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pYouUploadLoginProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pYouUploadLoginProcessInfo);
                pYouUploadLoginProcessInfo = null;
            }
            if (IntPtr.Zero != m_hYouUploadLoginMapFile)
            {
                CloseHandle(m_hYouUploadLoginMapFile);
                m_hYouUploadLoginMapFile = IntPtr.Zero;
            }
        }
        private unsafe void ReleaseYouAdVideoMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pYouAdVideoProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pYouAdVideoProcessInfo);
                pYouAdVideoProcessInfo = null;
            }
            if (IntPtr.Zero != m_hYouAdVideoMapFile)
            {
                CloseHandle(m_hYouAdVideoMapFile);
                m_hYouAdVideoMapFile = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Same steps, for the video-management block shared by the delete, favorite and modify
        /// commands.
        /// </summary>
        private unsafe bool OpenYouManagerVideoMemMapFile()
        {
            m_hYouManagerVideoMapFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, g_youManagerVideoMapFileName);
            if (IntPtr.Zero == m_hYouManagerVideoMapFile)
            {
                MessageBox.Show("Could not open youtube manager video mapping object");
                return false;
            }
            m_lpYouManagerVideoMapFileData = MapViewOfFile(m_hYouManagerVideoMapFile, FILE_MAP_ALL_ACCESS, 0, 0, (uint)sizeof(YouManagerVideoInfo));
            if (m_lpYouManagerVideoMapFileData == IntPtr.Zero)
            {
                CloseHandle(m_hYouManagerVideoMapFile);
                m_hYouManagerVideoMapFile = IntPtr.Zero;
                MessageBox.Show("Youtube manager video MapViewOfFile failed");
                return false;
            }
            pYouManagerVideoProcessInfo = (YouManagerVideoInfo*)m_lpYouManagerVideoMapFileData;
            timerManagerVideo.AutoReset = true;
            timerManagerVideo.Enabled = true;
            timerManagerVideo.Interval = 300.0;
            timerManagerVideo.Start();
            return true;
        }
        private unsafe void ReleaseYouManagerVideoMemMapFile()
        {
            if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
            {
                UnmapViewOfFile((IntPtr)pYouManagerVideoProcessInfo);
                pYouManagerVideoProcessInfo = null;
            }

            if (IntPtr.Zero != m_hYouManagerVideoMapFile)
            {
                CloseHandle(m_hYouManagerVideoMapFile);
                m_hYouManagerVideoMapFile = IntPtr.Zero;
            }
        }


        #region timers events
        /// <summary>
        /// Runs every 300 ms on a thread-pool thread. When the other process sets Stopped, it stops
        /// this timer, unmaps the block and kills the process, which ends any upload still running
        /// on the UI thread. The unmap comes first because the kill ends the process at once,
        /// without running FormClosed.
        /// </summary>
        private unsafe void timerUploadVideo_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IntPtr.Zero != (IntPtr)pUploadProcessInfo && (*pUploadProcessInfo).bYoutubeUploadStopped)
            {
                timerUploadVideo.Enabled = false;
                timerUploadVideo.Stop();
                ReleaseUploadMemMapFile();
                killProcessRZYoutubeService();
            }
        }
        /// <summary>
        /// Same stop sequence for the list-command block.
        /// </summary>
        private unsafe void timerYouMFresh_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo && (*pYouMFreshProcessInfo).bYouMFreshStopped)
            {
                timerYouMFresh.Enabled = false;
                timerYouMFresh.Stop();
                ReleaseYouMFreshMemMapFile();
                killProcessRZYoutubeService();
            }
        }
        /// <summary>
        /// Same stop sequence for the login block.
        /// </summary>
        private unsafe void timerYouLogin_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IntPtr.Zero != (IntPtr)pYouLoginProcessInfo && (*pYouLoginProcessInfo).bYouLoginStopped)
            {
                timerYouLogin.Enabled = false;
                timerYouLogin.Stop();
                ReleaseYouLoginMemMapFile();
                killProcessRZYoutubeService();
            }
        }
        /// <summary>
        /// Same stop sequence for the video-management block.
        /// </summary>
        private unsafe void timerManagerVideo_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo && (*pYouManagerVideoProcessInfo).bYouManagerVideoStopped)
            {
                timerManagerVideo.Enabled = false;
                timerManagerVideo.Stop();
                ReleaseYouManagerVideoMemMapFile();
                killProcessRZYoutubeService();
            }
        }
        /// <summary>
        /// Same stop sequence for the ad-video block.
        /// </summary>
        private unsafe void timerYouAdVideo_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (IntPtr.Zero != (IntPtr)pYouAdVideoProcessInfo && (*pYouAdVideoProcessInfo).bYouAdVideoStopped)
            {
                timerYouAdVideo.Enabled = false;
                timerYouAdVideo.Stop();
                ReleaseYouAdVideoMemMapFile();
                killProcessRZYoutubeService();
            }
        }
        #endregion

        /// <summary>
        /// Stops all five polls so none fires during teardown, then runs the Release methods. A
        /// block that was never opened is skipped inside its Release method. The upload-login block
        /// is not listed because its handler already released it.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            timerUploadVideo.Stop();
            timerYouMFresh.Stop();
            timerYouLogin.Stop();
            timerYouAdVideo.Stop();
            timerManagerVideo.Stop();
            ReleaseUploadMemMapFile();
            ReleaseYouMFreshMemMapFile();
            ReleaseYouLoginMemMapFile();
            ReleaseYouAdVideoMemMapFile();
            ReleaseYouManagerVideoMemMapFile();
        }

        //Fresh upload videos xml
        private string getStartIndexOfUpload()
        {
            // Returns the text of the last startindex child of getuploadvideosindex.xml, or an
            // empty string if there is none. A missing file throws into freshUploadVideosXml,
            // whose catch sets Error rather than falling back to the default index.
            string startIndex = "";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(g_AppPath + g_cmdXmlDir + "\\getuploadvideosindex.xml");
            System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("getuploadvideo").ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlElement mynode = (XmlElement)temp;
                if (mynode.Name == "startindex")
                {
                    startIndex = mynode.InnerText;
                    continue;
                }
            }
            return startIndex;
        }
        private unsafe void freshUploadVideosXml()
        {
            try
            {
                // An empty start index falls back to getUploadVideoStartIndex, so the feed is read
                // from its first entry.
                string startIndex = getStartIndexOfUpload();
                if (startIndex == "") {
                    startIndex = getUploadVideoStartIndex;
                }
                YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                settings.Timeout = 86400000; //24h
                request = new YouTubeRequest(settings);
                // Requests one page of at most 50 uploads from the given position; for example,
                // start index 51 with 50 per page asks for the second page.
                string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/uploads?max-results=50&start-index="
                                  + startIndex;
                YouTubeQuery query = new YouTubeQuery(feedurl);
                Feed<Google.YouTube.Video> feed = request.Get<Google.YouTube.Video>(query);
                createVideosXmlSimpleInfo(feed, "uploadvideos.xml", true, true);
            }
            catch (System.Exception err)
            {
                // Reached for failures before the XML step, such as a missing index file or a
                // failed feed request.
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        //Get favoritesvideos xml
        private string getStartIndexOfFavorite()
        {
            // Same as getStartIndexOfUpload, but reads getfavoritevideosindex.xml under its
            // getfavoritevideo root.
            string startIndex = "";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(g_AppPath + g_cmdXmlDir + "\\getfavoritevideosindex.xml");
            System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("getfavoritevideo").ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlElement mynode = (XmlElement)temp;
                if (mynode.Name == "startindex")
                {
                    startIndex = mynode.InnerText;
                    continue;
                }
            }
            return startIndex;
        }
        private unsafe void getFavoriteVideos()
        {
            try
            {
                string startIndex = getStartIndexOfFavorite();
                if (startIndex == "")
                {
                    startIndex = getFavoriteVideoStartIndex;
                }
                YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                settings.Timeout = 86400000; //24h
                request = new YouTubeRequest(settings);
                // Same paging as the uploads refresh, on the favorites feed. The output name
                // favoritesvideos.xml also gives the root element name and the thumbnail and page
                // subfolders.
                string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/favorites?max-results=50&start-index="
                                  + startIndex;
                YouTubeQuery query = new YouTubeQuery(feedurl);
                Feed<Google.YouTube.Video> feed = request.Get<Google.YouTube.Video>(query);
                createVideosXmlSimpleInfo(feed, "favoritesvideos.xml", true, true);
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        //Get friends xml
        private unsafe void getFriendsOfUser()
        {
            // Uses a YouTubeService with the account's credentials rather than YouTubeRequest and
            // asks for the v=2 contacts feed of g_youtubeUserName. createFriendsXmlFile then
            // writes friendsofuser.xml and sets Finished.
            try
            {
                YouTubeService service = new YouTubeService(g_applicationName, g_client, g_developerKey);
                service.setUserCredentials(g_email, g_userPW); 
                string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/contacts?v=2";
                YouTubeQuery query = new YouTubeQuery(feedurl);
                FriendsFeed friendsfeed = service.GetFriends(query); 
                createFriendsXmlFile(friendsfeed, "friendsofuser.xml", true);
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        //Get userprofile
        private unsafe void getUserProfile()
        {
            // Fetches the signed-in account's profile from users/default and passes it to
            // createUserProfileXml, which sets Finished on success. A failed fetch sets Error in
            // the login block here.
            try
            {
                YouTubeService yt = new YouTubeService(g_applicationName, g_client, g_developerKey);
                yt.setUserCredentials(g_email, g_userPW);
                string ProfileFeedUri = "http://gdata.youtube.com/feeds/api/users/default";
                ProfileEntry entry = (ProfileEntry)yt.Get(ProfileFeedUri);
                createUserProfileXml(entry);
            }
            catch (System.Exception err)
            {

                if (IntPtr.Zero != (IntPtr)pYouLoginProcessInfo)
                {
                    (*pYouLoginProcessInfo).bYouLoginError = true;
                }
            }
        }

        /*************XML文件操作系列**/
        private unsafe void createUserProfileXml(ProfileEntry profile)
        {
            // Saves the raw profile entry to tempuser.xml and scans its top-level elements for the
            // about-me text, thumbnail URL and related link. It then builds userprofile.xml from
            // those and the typed properties, deletes the temporary file and sets Finished. Any
            // failure on the way sets Error instead.
            try
            {
                //Create tempuser.xml
                XmlTextWriter userSaver = new XmlTextWriter(g_AppPath + "tempuser.xml", System.Text.Encoding.UTF8);
                profile.SaveToXml(userSaver);
                userSaver.Flush();
                userSaver.Close();
                string descriptionStr="";
                string pictureUrl="";
                string websiteUrl = "";
                XmlDocument xmlUsers = new XmlDocument();
                xmlUsers.XmlResolver = null;
                xmlUsers.Load(g_AppPath + "tempuser.xml");
                System.Xml.XmlNodeList nodelist = xmlUsers.DocumentElement.ChildNodes; //Parent
                foreach (XmlNode temp in nodelist)
                {
                    XmlElement mynode = (XmlElement)temp;
                    // Element names are compared with their prefixes, such as yt:aboutMe and
                    // media:thumbnail. If an element repeats, the last one wins; a missing one
                    // leaves its value empty.
                    if (mynode.Name == "yt:aboutMe")
                    {
                        descriptionStr = mynode.InnerText;
                    }
                    if (mynode.Name == "media:thumbnail")
                    {
                        pictureUrl = mynode.GetAttribute("url");
                    }
                    // Only a link whose rel attribute is related supplies the website URL; other
                    // links are passed over.
                    if (mynode.Name == "link" && mynode.GetAttribute("rel")=="related")
                    {
                        websiteUrl = mynode.GetAttribute("href");
                    }
                }

                XmlDocument xmlDoc = new XmlDocument();
                //user root element
                XmlElement userInfo = xmlDoc.CreateElement("userprofile");
                xmlDoc.AppendChild(userInfo);
                appendChildXmlNode(xmlDoc, userInfo, "username", profile.UserName);
                appendChildXmlNode(xmlDoc, userInfo, "description", descriptionStr);
                appendChildXmlNode(xmlDoc, userInfo, "websiteurl", websiteUrl);
                appendChildXmlNode(xmlDoc, userInfo, "firstname", profile.Firstname);
                appendChildXmlNode(xmlDoc, userInfo, "lastname", profile.Lastname);
                appendChildXmlNode(xmlDoc, userInfo, "gender", profile.Gender);
                appendChildXmlNode(xmlDoc, userInfo, "relationship", profile.Relationship);
                // Age and publish time become text through ToString, so their format follows the
                // property types and, for the time, the current culture.
                appendChildXmlNode(xmlDoc, userInfo, "age", profile.Age.ToString());
                appendChildXmlNode(xmlDoc, userInfo, "hometown", profile.Hometown);
                appendChildXmlNode(xmlDoc, userInfo, "location", profile.Location);
                appendChildXmlNode(xmlDoc, userInfo, "occupations", profile.Occupation);
                appendChildXmlNode(xmlDoc, userInfo, "companies", profile.Company);
                appendChildXmlNode(xmlDoc, userInfo, "school", profile.School);
                appendChildXmlNode(xmlDoc, userInfo, "interests", profile.Hobbies);
                appendChildXmlNode(xmlDoc, userInfo, "movies", profile.Movies);
                appendChildXmlNode(xmlDoc, userInfo, "music", profile.Music);
                appendChildXmlNode(xmlDoc, userInfo, "books", profile.Books);
                appendChildXmlNode(xmlDoc, userInfo, "publishtime", profile.Published.ToString());
                appendChildXmlNode(xmlDoc, userInfo, "mediathumbnail", pictureUrl);
                appendChildXmlNode(xmlDoc, userInfo, "subscribercount", profile.Statistics.SubscriberCount);
                appendChildXmlNode(xmlDoc, userInfo, "viewcount", profile.Statistics.ViewCount);
                appendChildXmlNode(xmlDoc, userInfo, "watchcount", profile.Statistics.WatchCount);
                appendChildXmlNode(xmlDoc, userInfo, "lastwebaccess", profile.Statistics.LastWebAccess);

                // readYoutubeUserName reads this file on later runs, so the username element
                // written above feeds the per-user URLs of other commands.
                xmlDoc.Save(g_AppPath + g_videoXmlInfoDir + "\\" + userProfileXml);

                // The temporary file is removed only on this success path; the catch below leaves
                // it as it is.
                if (File.Exists(g_AppPath + "tempuser.xml"))
                {
                    File.Delete(g_AppPath + "tempuser.xml");
                }

                if (IntPtr.Zero != (IntPtr)pYouLoginProcessInfo)
                {
                    (*pYouLoginProcessInfo).bYouLoginFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouLoginProcessInfo)
                {
                    (*pYouLoginProcessInfo).bYouLoginError = true;
                }
            }
        }
        /// <summary>
        /// Creates the info folder if needed and builds a document whose root is the file name
        /// without its extension, friendsofuser for friendsofuser.xml. It adds one friend element
        /// per feed entry, saves the file and sets Finished, or sets Error on any exception.
        /// </summary>
        private unsafe void createFriendsXmlFile(FriendsFeed friends, string xmlFileName, bool getFriendPic)
        {
            try
            {

                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                // Everything before the last dot becomes the root name. A name without a dot gives
                // -1, Substring throws and the catch sets Error.
                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement friendList = xmlDoc.CreateElement(subDir);
                xmlDoc.AppendChild(friendList);
                foreach (FriendsEntry entry in friends.Entries)
                {
                    XmlElement friend = xmlDoc.CreateElement("friend");
                    friendList.AppendChild(friend);
                    appendChildXmlNode(xmlDoc, friend, "username", entry.UserName);
                    appendChildXmlNode(xmlDoc, friend, "status", entry.Status);
                    appendChildXmlNode(xmlDoc, friend, "url", entry.AlternateUri.ToString());

                }
                // Finished is set only after the file is saved.
                xmlDoc.Save(xmlDirPath + "\\" + xmlFileName);
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        /// <summary>
        /// Works like createVideosXmlSimpleInfo, but first saves each raw entry to tempVideo.xml in
        /// the application folder and deletes it once the node is built, so one temporary file
        /// exists at a time. After saving, it downloads thumbnails and writes player pages when
        /// asked, then sets Finished; any exception sets Error.
        /// </summary>
        private unsafe void createVideosXmlFile(Feed<Google.YouTube.Video> videoFeed, string xmlFileName, bool getVideoPic, bool createPlayVideoHtm)
        {
            try
            {

                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement videos = xmlDoc.CreateElement(subDir);
                xmlDoc.AppendChild(videos); 
                foreach (Google.YouTube.Video entry in videoFeed.Entries)
                { 
                    //Create tempvideo.xml
                    XmlTextWriter videoSaver = new XmlTextWriter(g_AppPath + "tempVideo.xml", System.Text.Encoding.UTF8);
                    entry.YouTubeEntry.SaveToXml(videoSaver);
                    videoSaver.Flush();
                    videoSaver.Close();

                    XmlElement video = xmlDoc.CreateElement("video");
                    videos.AppendChild(video);
                    createSimpleVideoNode(xmlDoc, video, entry);
                    //Delete tempvideo.xml
                    if (File.Exists(g_AppPath + "tempVideo.xml"))
                    {
                        File.Delete(g_AppPath + "tempVideo.xml");
                    }
                }
                // Thumbnails and pages are fetched only after the XML is saved, so a failed
                // download leaves the XML written but sets Error.
                xmlDoc.Save(xmlDirPath + "\\" + xmlFileName);

                if (getVideoPic) {
                    foreach (Google.YouTube.Video entry in videoFeed.Entries) {
                        getPicOfSpecificVideo(entry, subDir);
                    }
                }

                if (createPlayVideoHtm) {
                    createVideosPlayHtm(videoFeed, xmlFileName);
                }

                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        /// <summary>
        /// Builds a new file holding a single video element, replacing any file of that name, then
        /// optionally fetches its thumbnails and writes its player page. It sets no shared flag and
        /// passes failures to its caller.
        /// </summary>
        private void createOneVideoXmlSimpleInfo(Google.YouTube.Video videoEntry, string xmlFileName, bool getVideoPic, bool createPlayVideoHtm)
        {
            try
            {
                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement videos = xmlDoc.CreateElement(subDir);
                xmlDoc.AppendChild(videos);

                XmlElement video = xmlDoc.CreateElement("video");
                videos.AppendChild(video);
                createSimpleVideoNode(xmlDoc, video, videoEntry);

                xmlDoc.Save(xmlDirPath + "\\" + xmlFileName);

                if (getVideoPic)
                {
                    getPicOfSpecificVideo(videoEntry, subDir);
                }

                if (createPlayVideoHtm)
                {
                    createOneVideoPlayHtm(videoEntry, xmlFileName);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes every entry of one feed page to a fresh XML file named by xmlFileName, replacing
        /// its earlier content, then downloads thumbnails and writes player pages for the same
        /// entries. Folders are created on demand. It reports to the list-command block: Finished
        /// after all steps, or Error on the first exception, with the later steps skipped.
        /// </summary>
        private unsafe void createVideosXmlSimpleInfo(Feed<Google.YouTube.Video> videoFeed, string xmlFileName, bool getVideoPic, bool createPlayVideoHtm)
        {
            try
            {

                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement videos = xmlDoc.CreateElement(subDir);
                xmlDoc.AppendChild(videos);
                // An empty feed still produces a file that holds only the root element.
                foreach (Google.YouTube.Video entry in videoFeed.Entries)
                {
                    XmlElement video = xmlDoc.CreateElement("video");
                    videos.AppendChild(video);
                    createSimpleVideoNode(xmlDoc, video, entry);
                }
                xmlDoc.Save(xmlDirPath + "\\" + xmlFileName);

                // Downloads start only after the XML is saved, so a download failure leaves the
                // file written and sets Error.
                if (getVideoPic) {
                    foreach (Google.YouTube.Video entry in videoFeed.Entries) {
                        getPicOfSpecificVideo(entry, subDir);
                    }
                }

                if (createPlayVideoHtm) {
                    createVideosPlayHtm(videoFeed, xmlFileName);
                }

                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouMFreshProcessInfo)
                {
                    (*pYouMFreshProcessInfo).bYouMFreshError = true;
                }
            }
        }

        /// <summary>
        /// Appends one child element per video field in a fixed order, then a thumbnails list,
        /// rating, first category, author and, for each recognised access-control action, its
        /// permission. Those permission children appear only for actions present on the entry.
        /// </summary>
        private void createSimpleVideoNode(XmlDocument xmlDoc, XmlElement video, Google.YouTube.Video videoEntry)
        {
            appendChildXmlNode(xmlDoc, video, "videoid", videoEntry.VideoId.ToString());
            appendChildXmlNode(xmlDoc, video, "title", videoEntry.Title);
            appendChildXmlNode(xmlDoc, video, "description", videoEntry.Description);
            appendChildXmlNode(xmlDoc, video, "keywords", videoEntry.Keywords);
            appendChildXmlNode(xmlDoc, video, "uploadby", videoEntry.Uploader);
            // Zero or negative view counts are written as 0; for example -1 becomes "0", while 42
            // stays "42".
            if (videoEntry.ViewCount <= 0)
            {
                appendChildXmlNode(xmlDoc, video, "viewcount", "0");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "viewcount", videoEntry.ViewCount.ToString());
            }
            // The element name is spelled commmentcount, with three m's, in every video node
            // written here.
            appendChildXmlNode(xmlDoc, video, "commmentcount", videoEntry.CommmentCount.ToString());
            appendChildXmlNode(xmlDoc, video, "content", videoEntry.Content);
            // The duration is passed on as the text the entry holds.
            appendChildXmlNode(xmlDoc, video, "duration", videoEntry.YouTubeEntry.Duration.Seconds);
            if (!videoEntry.YouTubeEntry.Private)
            {
                appendChildXmlNode(xmlDoc, video, "private", "false");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "private", "true");
            }
            appendChildXmlNode(xmlDoc, video, "publishtime", videoEntry.AtomEntry.Published.ToString());
            XmlElement thumbnails = xmlDoc.CreateElement("thumbnails");
            video.AppendChild(thumbnails);
            // Each thumbnail becomes a thumbnail element holding url, time, height and width, in
            // feed order.
            foreach (MediaThumbnail thumbnail in videoEntry.Thumbnails)
            {
                XmlElement node_tn = xmlDoc.CreateElement("thumbnail");
                thumbnails.AppendChild(node_tn);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailurl", thumbnail.Url);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailtime", thumbnail.Time);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailheight", thumbnail.Height);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailwidth", thumbnail.Width);
            }
            // Negative averages are written as 0, so -1 becomes "0" while 4.5 is written through
            // ToString.
            if (videoEntry.RatingAverage < 0)
            {
                appendChildXmlNode(xmlDoc, video, "rating", "0");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "rating", videoEntry.RatingAverage.ToString());
            }
            // Only the first media category is written.
            appendChildXmlNode(xmlDoc, video, "category", videoEntry.YouTubeEntry.Media.Categories[0].Value);
            appendChildXmlNode(xmlDoc, video, "author", videoEntry.Author);
            // Scans the extension elements as uploadVideo does but reads each permission instead
            // of setting it, with the same action-to-element mapping used when uploading and
            // modifying.
            IEnumerator<IExtensionElementFactory> iEIniter = videoEntry.YouTubeEntry.ExtensionElements.GetEnumerator();
            iEIniter.MoveNext();
            IExtensionElementFactory iE = iEIniter.Current;
            while (iE != null)
            {
                if (iE.XmlPrefix == "yt" && iE.XmlName == "accessControl")
                {
                    XmlExtension myXmlExe = (XmlExtension)iE;
                    if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "comment"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "comments", myXmlExe.Node.Attributes[1].Value);
                    }
                    else if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "videoRespond"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "videoresponses", myXmlExe.Node.Attributes[1].Value);
                    }
                    else if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "rate"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "ratings", myXmlExe.Node.Attributes[1].Value);
                    }
                    else if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "commentVote"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "commentvoting", myXmlExe.Node.Attributes[1].Value);
                    }
                    else if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "embed"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "embedding", myXmlExe.Node.Attributes[1].Value);
                    }
                    else if (myXmlExe.Node.Attributes[0].Name == "action"
                        && myXmlExe.Node.Attributes[0].Value == "syndicate"
                        && myXmlExe.Node.Attributes[1].Name == "permission")
                    {
                        appendChildXmlNode(xmlDoc, video, "syndication", myXmlExe.Node.Attributes[1].Value);
                    }

                }
                iEIniter.MoveNext();
                iE = iEIniter.Current;
            }
        }

        /**********************************************************
        *加载解析一些较复杂的属性
        **********************************************************/
        private void createVideoNode(XmlDocument xmlDoc, XmlElement video, Google.YouTube.Video videoEntry)
        {
            // Fuller variant of createSimpleVideoNode that also fetches the video's comments
            // through the shared request field and reads caption information from tempVideo.xml.
            // It needs request to be set, and tempVideo.xml in the application folder to hold this
            // entry's saved XML, before it is called.
            appendChildXmlNode(xmlDoc, video, "videoid", videoEntry.VideoId.ToString());
            appendChildXmlNode(xmlDoc, video, "title", videoEntry.Title);
            appendChildXmlNode(xmlDoc, video, "description", videoEntry.Description);
            appendChildXmlNode(xmlDoc, video, "keywords", videoEntry.Keywords);
            appendChildXmlNode(xmlDoc, video, "uploadby", videoEntry.Uploader);
            if (videoEntry.ViewCount <= 0)
            {
                appendChildXmlNode(xmlDoc, video, "viewcount", "0");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "viewcount", videoEntry.ViewCount.ToString());
            }
            appendChildXmlNode(xmlDoc, video, "commmentcount", videoEntry.CommmentCount.ToString());
            appendChildXmlNode(xmlDoc, video, "content", videoEntry.Content);
            //Duration as seconds.
            appendChildXmlNode(xmlDoc, video, "duration", videoEntry.YouTubeEntry.Duration.Seconds);
            if (!videoEntry.YouTubeEntry.Private)
            {
                appendChildXmlNode(xmlDoc, video, "private", "false");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "private", "true");
            }
            appendChildXmlNode(xmlDoc, video, "publishtime", videoEntry.AtomEntry.Published.ToString());
            XmlElement thumbnails = xmlDoc.CreateElement("thumbnails");
            video.AppendChild(thumbnails);
            foreach (MediaThumbnail thumbnail in videoEntry.Thumbnails)
            {
                XmlElement node_tn = xmlDoc.CreateElement("thumbnail");
                thumbnails.AppendChild(node_tn);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailurl", thumbnail.Url);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailtime", thumbnail.Time);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailheight", thumbnail.Height);
                appendChildXmlNode(xmlDoc, node_tn, "thumbnailwidth", thumbnail.Width);
            }
            appendChildXmlNode(xmlDoc, video, "category", videoEntry.YouTubeEntry.Media.Categories[0].Value);
            //Add comment
            XmlElement comments = xmlDoc.CreateElement("comments");
            video.AppendChild(comments);
            // One extra API call per video; each comment becomes a comment element with its text,
            // author and publish time.
            Feed<Google.YouTube.Comment> commentFeed = request.GetComments(videoEntry);
            foreach (Google.YouTube.Comment commentEntry in commentFeed.Entries)
            {
                XmlElement comment = xmlDoc.CreateElement("comment");
                comments.AppendChild(comment);
                appendChildXmlNode(xmlDoc, comment, "content", commentEntry.Content);
                appendChildXmlNode(xmlDoc, comment, "author", commentEntry.Author);
                appendChildXmlNode(xmlDoc, comment, "commenttime", commentEntry.CommentEntry.Published.ToString());
            }
            if (videoEntry.RatingAverage < 0)
            {
                appendChildXmlNode(xmlDoc, video, "rating", "0");
            }
            else
            {
                appendChildXmlNode(xmlDoc, video, "rating", videoEntry.RatingAverage.ToString());
            }
            appendChildXmlNode(xmlDoc, video, "author", videoEntry.Author);
            string hasCaption = "";
            //Read tempvideo.xml
            XmlDocument tmpXmlDoc = new XmlDocument();
            tmpXmlDoc.XmlResolver = null;
            tmpXmlDoc.Load(g_AppPath + "tempVideo.xml");
            System.Xml.XmlNodeList nodelist = tmpXmlDoc.DocumentElement.ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlElement mynode = (XmlElement)temp;
                // The caption value is the yt:hasEntries attribute of the caption-tracks link. If
                // that link is absent, hascaption is written as an empty element.
                if (mynode.Name == "link" && mynode.GetAttribute("rel") == "http://gdata.youtube.com/schemas/2007#video.captionTracks")
                {
                    hasCaption = mynode.GetAttribute("yt:hasEntries");
                }
            }
            appendChildXmlNode(xmlDoc, video, "hascaption", hasCaption);
        }

        //Append a child element with the given text to the parent
        public void appendChildXmlNode(XmlDocument xmlDoc, XmlElement parent, string childName, string childText)
        {
            // An empty string leaves the element with no children, so it is written self-closed,
            // for example <title />, rather than as a pair of tags.
            XmlElement nodeTmp = xmlDoc.CreateElement(childName);
            if (childText != "")
            {
                nodeTmp.InnerText = childText;
            }
            parent.AppendChild(nodeTmp);
        }

        /// <summary>
        /// Downloads one video's thumbnails into YoutubeVideoPic\subDir\videoId and skips files
        /// already present, so repeated refreshes fetch only new images. The folder is created even
        /// when no thumbnail qualifies.
        /// </summary>
        private void getPicOfSpecificVideo(Google.YouTube.Video videoEntry, string subDir)
        {
            //Create thumbnail directory 
            string picDir = g_AppPath + g_videoPicDir + "\\" + subDir + "\\" + videoEntry.VideoId.ToString();
            if (!Directory.Exists(picDir)) {
                Directory.CreateDirectory(picDir);
            }

            foreach (MediaThumbnail thumbnail in videoEntry.Thumbnails) {
                // The file name is the text after the last slash of the URL, so
                // .../vi/abc/default.jpg gives default.jpg. A URL with no slash gives the whole
                // URL, since LastIndexOf returns -1.
                string picUrl = thumbnail.Url;
                int indx = picUrl.LastIndexOf("/");
                string picName = picUrl.Substring(indx + 1, picUrl.Length - indx - 1);
                // Keeps names that contain default but not hqdefault: default.jpg and
                // mqdefault.jpg are downloaded, while hqdefault.jpg and 1.jpg are not.
                if (-1 != picName.IndexOf("default") && -1 == picName.IndexOf("hqdefault")) {
                    string picPath = picDir + "\\" + picName;
                    if (!File.Exists(picPath)) {
                        // DownloadFile blocks until the image is written and throws on a failed
                        // request, which ends the caller's batch.
                        WebClient myWebClient = new WebClient();
                        myWebClient.DownloadFile(picUrl, picPath);
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure YoutubePlayVideoHtm and its subfolder named after the XML file exist, then
        /// writes one VideoId.htm per entry unless that page already exists. Existing pages are
        /// never rewritten.
        /// </summary>
        private void createVideosPlayHtm(Feed<Google.YouTube.Video> videoFeed, string xmlFileName)
        {
            string htmDirPath = g_AppPath + g_playVideoHtmDir;
            if (!Directory.Exists(htmDirPath))
            {
                Directory.CreateDirectory(htmDirPath);
            }

            int indx = xmlFileName.LastIndexOf(".");
            string subDir = xmlFileName.Substring(0, indx);
            string htmSubDir = htmDirPath + "\\" + subDir;
            if (!Directory.Exists(htmSubDir))
            {
                Directory.CreateDirectory(htmSubDir);
            }

            foreach (Google.YouTube.Video entry in videoFeed.Entries)
            {
                string htmPath = htmSubDir + "\\" + entry.VideoId.ToString() + ".htm";
                if (!File.Exists(htmPath))
                {
                    writePlayVideoHtm(htmPath, entry.VideoId.ToString());
                }
            }
        }

        /// <summary>
        /// Writes a fixed HTML page that loads swfobject through the Google loader and embeds the
        /// player for videoId across the whole window. FileMode.Create replaces an existing file,
        /// but both callers check for one first.
        /// </summary>
        private void writePlayVideoHtm(string htmFilePath, string videoId)
        {
            FileStream htmFile = new FileStream(htmFilePath, FileMode.Create);
            StreamWriter htmWriter = new StreamWriter(htmFile);
            htmWriter.WriteLine("<html>");
            htmWriter.WriteLine("<head>");
            htmWriter.WriteLine("<title>");
            htmWriter.WriteLine("</title>");
            htmWriter.WriteLine("<script src=\"http://www.google.com/jsapi\"></script>");
            htmWriter.WriteLine("<script>");
            htmWriter.WriteLine("      google.load(\"swfobject\", \"2.1\");");
            htmWriter.WriteLine("</script>");
            htmWriter.WriteLine("</head>");
            htmWriter.WriteLine("<body style=\"border-style:none\" scroll=\"no\" topmargin=\"0\" leftmargin=\"0\" bottommargin=\"0\" rightmargin=\"0\">");
            // The background image path climbs two folders from YoutubePlayVideoHtm\subDir\, so it
            // resolves to img\ytmbk.png in the application folder.
            htmWriter.WriteLine("<img src=\"../../img/ytmbk.png\" style=\"z-index:-1; position:absolute;\" width=\"100%\" height=\"100%\" >");
            htmWriter.WriteLine("<div id=\"ytapiplayer\">");
            htmWriter.WriteLine("      You need connect internet and make Flash player 8+ and JavaScript enabled to view this video.");
            htmWriter.WriteLine("</div>");
            htmWriter.WriteLine("<script type=\"text/javascript\">");
            htmWriter.WriteLine("var params = { allowScriptAccess: \"always\", bgcolor: \"#000000\" };");
            htmWriter.WriteLine("var atts = { id: \"myytplayer\" };");
            // The video id goes straight into the player URL together with the enablejsapi and
            // playerapiid parameters. The 100% sizes match the margin-free body.
            string playScript = "swfobject.embedSWF(\"http://www.youtube.com/v/" + videoId + "?border=0&enablejsapi=1&playerapiid=ytplayer\","
                                +"\"ytapiplayer\", \"100%\", \"100%\", \"8\", null, null, params, atts);";
            htmWriter.WriteLine(playScript);
            htmWriter.WriteLine("</script>");
            htmWriter.WriteLine("</body>");
            htmWriter.WriteLine("</html>");
            // Closing the writer flushes the page to disk before the stream is closed.
            htmWriter.Close();
            htmFile.Close();
        }

        //Delete video
        private unsafe void parseDeleteCmdXmlAndExcute(string fileName)
        {
            // Collects the text of every videoid child of the deletevideos root, then deletes the
            // videos one at a time. Finished is set only when every deletion returns; the first
            // exception sets Error and leaves the later ids untouched.
            try
            {
                List<string> videoIdList = new List<string>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("deletevideos").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    if (mynode.Name == "videoid")
                    {
                        videoIdList.Add(mynode.InnerText);
                    }
                }
                
                foreach (string tmp in videoIdList)
                {
                    deleteYoutubeVideo(tmp);
                }
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoError = true;
                }
            }
        }
        //Delete favorite video
        private unsafe void parseDeleteFavoriteVideoCmdXmlAndExcute(string fileName)
        {
            // Reads the videoid children of deletefavoritevideo and removes them all in one pass
            // over the favorites feed. Flags follow the same rule as the other management
            // commands.
            try
            {
                List<string> videoIdList = new List<string>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("deletefavoritevideo").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    switch (mynode.Name)
                    {
                        case "videoid":
                            {
                                videoIdList.Add(mynode.InnerText);
                                break;
                            }
                    }
                }

                deleteFavoriteVideo(videoIdList);
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoError = true;
                }
            }
        }
        //Add favorite video
        private unsafe void parseAddFavoriteVideoCmdXmlAndExcute(string fileName)
        {
            // Reads the videoid children of addfavoritevideo, then adds each one to favorites and
            // to favoritesvideos.xml. A failure on one id stops the rest and sets Error.
            try
            {
                List<string> videoIdList = new List<string>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("addfavoritevideo").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    switch (mynode.Name)
                    {
                        case "videoid":
                            {
                                videoIdList.Add(mynode.InnerText);
                                break;
                            }
                    }
                }

                addFavoriteVideos(videoIdList);
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoError = true;
                }
            }
        }

        //delete favorite video
        private void deleteFavoriteVideo(List<string> videoList)
        {
            // Walks the whole favorites feed. For each entry whose id is still in the list, it
            // deletes the entry on the server and removes it from favoritesvideos.xml and from the
            // thumbnail and player-page folders. Matched ids are taken off the caller's list, so
            // the walk ends early once all are handled; ids not in the feed are left in the list.
            try
            {
                YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                settings.Timeout = 86400000; //24h
                // AutoPaging lets the foreach below fetch further pages as it goes, so favorites
                // beyond the first page are reached.
                settings.AutoPaging = true;
                request = new YouTubeRequest(settings);

                string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/favorites";
                YouTubeQuery query = new YouTubeQuery(feedurl);
                Feed<Google.YouTube.Video> feed = request.Get<Google.YouTube.Video>(query);

                // The outer loop goes over feed entries and the inner loop over the remaining ids;
                // at most one id is matched per entry.
                foreach (Google.YouTube.Video entry in feed.Entries)
                {
                    if (videoList.Count == 0)
                    {
                        break;
                    }
                    foreach (string tmp in videoList)
                    {
                        if (entry.VideoId.ToString() == tmp)
                        {
                            request.Delete(entry);
                            deleteFavoritesVideosXmlNode(tmp);

                            // Local paths use the fixed favoritesvideos subfolder, the same name
                            // createVideosXmlSimpleInfo derives from favoritesvideos.xml.
                            string picDir = g_AppPath + g_videoPicDir + "\\favoritesvideos\\" + tmp;
                            if (Directory.Exists(picDir)) 
                            {
                                Directory.Delete(picDir, true);
                            }

                            string htmPath = g_AppPath + g_playVideoHtmDir + "\\favoritesvideos\\" + tmp + ".htm";
                            if (File.Exists(htmPath))
                            {
                                File.Delete(htmPath);
                            }

                            // The break right after Remove is needed, because continuing to
                            // enumerate a List after changing it would throw.
                            videoList.Remove(tmp);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                throw err;
            } 
        }

        //add favorite video
        private void addFavoriteVideos(List<string> videoList)
        {
            // For each id, fetches the video entry, inserts it into the account's favorites feed
            // and reads it back as a Video. It is then appended to favoritesvideos.xml if that
            // file exists, or written as a new file holding only this video; thumbnails and the
            // player page follow in both cases. The first failure stops the loop and goes to the
            // caller.
            try
            {
                YouTubeService service = new YouTubeService(g_applicationName, g_client, g_developerKey);
                service.setUserCredentials(g_email, g_userPW);

                string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/favorites";
                foreach (string tmp in videoList)
                {
                    string videoUrl = "http://gdata.youtube.com/feeds/api/videos/" + tmp;
                    YouTubeEntry entry = (YouTubeEntry)service.Get(videoUrl);
                
                    //add favorite video
                    service.Insert(new Uri(feedurl), entry);     

                    //get favorite video info
                    YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                    // A new request is built for each id and replaces the shared field; the insert
                    // itself goes through the service created above.
                    settings.Timeout = 86400000; //24h
                    request = new YouTubeRequest(settings);
                    Uri videoEntryUrl = new Uri("http://gdata.youtube.com/feeds/api/videos/" + tmp);
                    Google.YouTube.Video myvideo = request.Retrieve<Google.YouTube.Video>(videoEntryUrl);


                    string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                    if (!Directory.Exists(xmlDirPath))
                    {
                        Directory.CreateDirectory(xmlDirPath);
                    }

                    // Appending keeps the favorites already in the file; a new file is written
                    // only when no favorites file exists yet.
                    string realFile = g_AppPath + g_videoXmlInfoDir + "\\favoritesvideos.xml";
                    if (File.Exists(realFile))
                    {
                        addFavoritesVideosXmlNode(myvideo, "favoritesvideos.xml", true, true);
                    }
                    else
                    {
                        createOneVideoXmlSimpleInfo(myvideo, "favoritesvideos.xml", true, true);
                    }
                }
            }
            catch (System.Exception err)
            {
                throw err;
            } 
        }
        //Delete youtube video and local xml video
        private void deleteYoutubeVideo(string deleteVideoId)
        {
            // Walks every page of the account's uploads feed and deletes each entry whose id
            // equals deleteVideoId, together with its node in uploadvideos.xml, its thumbnail
            // folder and its player page. It does not stop at the first match and does nothing
            // when the id is absent. Each call reloads the full feed, so deleting n videos walks
            // it n times.
            YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
            settings.Timeout = 86400000; //24h
            settings.AutoPaging = true;
            request = new YouTubeRequest(settings);

            string feedurl = "http://gdata.youtube.com/feeds/api/users/" + g_youtubeUserName + "/uploads";
            YouTubeQuery query = new YouTubeQuery(feedurl);
            Feed<Google.YouTube.Video> feed = request.Get<Google.YouTube.Video>(query);
            foreach (Google.YouTube.Video entry in feed.Entries)
            {
                if (entry.VideoId.ToString() == deleteVideoId) 
                {
                    try 
                    {
                        request.Delete(entry);
                        deleteUploadVideosXmlNode(deleteVideoId);
                        // Local paths use the uploadvideos subfolder that
                        // createVideosXmlSimpleInfo derives from uploadvideos.xml.
                        string picDir = g_AppPath + g_videoPicDir + "\\uploadvideos\\" + deleteVideoId;
                        if (Directory.Exists(picDir)) 
                        {
                            Directory.Delete(picDir, true);
                        }
                        string htmPath = g_AppPath + g_playVideoHtmDir + "\\uploadvideos\\" + deleteVideoId + ".htm";
                        if (File.Exists(htmPath))
                        {
                            File.Delete(htmPath);
                        }
                    }
                    catch (System.Exception err)
                    {
                        throw err;
                    }
                }
            }    
        }
        //Delete upload video's xml
        private void deleteUploadVideosXmlNode(string deleteVideoId)
        {
            // Removes the first video element of uploadvideos.xml whose videoid child matches,
            // then saves the file even when nothing matched. The loop ends right after the
            // removal, so only one element is taken out.
            XmlDocument xmlVideos = new XmlDocument();
            xmlVideos.XmlResolver = null;
            xmlVideos.Load(g_AppPath + g_videoXmlInfoDir + "\\uploadvideos.xml");
            System.Xml.XmlNodeList nodelist = xmlVideos.DocumentElement.ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlNode xnl = temp.SelectSingleNode("videoid");
                if (xnl.InnerText == deleteVideoId)
                {
                    xmlVideos.DocumentElement.RemoveChild(temp);
                    break;
                }
            }
            xmlVideos.Save(g_AppPath + g_videoXmlInfoDir + "\\uploadvideos.xml");
        }
        //Delete favorites video's xml
        private void deleteFavoritesVideosXmlNode(string deleteVideoId)
        {
            // Same removal for favoritesvideos.xml: the first match is removed, and the file is
            // saved either way.
            XmlDocument xmlVideos = new XmlDocument();
            xmlVideos.XmlResolver = null;
            xmlVideos.Load(g_AppPath + g_videoXmlInfoDir + "\\favoritesvideos.xml");
            System.Xml.XmlNodeList nodelist = xmlVideos.DocumentElement.ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlNode xnl = temp.SelectSingleNode("videoid");
                if (xnl.InnerText == deleteVideoId)
                {
                    xmlVideos.DocumentElement.RemoveChild(temp);
                    break;
                }
            }
            xmlVideos.Save(g_AppPath + g_videoXmlInfoDir + "\\favoritesvideos.xml");
        }
        //Add one video node to favorites video's xml
        private void addFavoritesVideosXmlNode(Google.YouTube.Video videoEntry, string xmlFileName, bool getVideoPic, bool createPlayVideoHtm)
        {
            // Loads the existing file named by xmlFileName, adds one video element under its root
            // and saves it as favoritesvideos.xml, the name addFavoriteVideos passes in. It then
            // fetches thumbnails and writes the player page if asked. Loading throws when the file
            // is missing, so the caller checks for it first.
            try
            {
                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(g_AppPath + g_videoXmlInfoDir + "\\" + xmlFileName);
                XmlElement videos = xmlDoc.DocumentElement;
                XmlElement video = xmlDoc.CreateElement("video");
                videos.AppendChild(video);
                createSimpleVideoNode(xmlDoc, video, videoEntry);
                xmlDoc.Save(g_AppPath + g_videoXmlInfoDir + "\\favoritesvideos.xml");

                if (getVideoPic) {
                    getPicOfSpecificVideo(videoEntry, subDir);
                }

                if (createPlayVideoHtm) {
                    createOneVideoPlayHtm(videoEntry, xmlFileName);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        //Modify information for uploaded video
        private unsafe void parseModifyCmdXmlAndExcute(string fileName)
        {
            // Parses each child of modifyvideosinfo into a modifyVideoInfo, the same way the
            // upload command file is read, then applies the changes one video at a time. Finished
            // follows the last one; the first exception sets Error and skips the rest.
            try
            {
                List<modifyVideoInfo> videoInfoList = new List<modifyVideoInfo>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("modifyvideosinfo").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    modifyVideoInfo videoInfoTmp = new modifyVideoInfo();
                    XmlNodeList nodelist2 = mynode.ChildNodes;
                    foreach (XmlNode childnode in nodelist2)
                    {
                        switch (childnode.Name)
                        {
                            case "videoid":
                                {
                                    videoInfoTmp.videoid = childnode.InnerText;
                                    break;
                                }
                            case "category":
                                {
                                    videoInfoTmp.category = childnode.InnerText;
                                    break;
                                }
                            case "keywords":
                                {
                                    videoInfoTmp.keywords = childnode.InnerText;
                                    break;
                                }
                            case "title":
                                {
                                    videoInfoTmp.title = childnode.InnerText;
                                    break;
                                }
                            case "description":
                                {
                                    videoInfoTmp.description = childnode.InnerText;
                                    break;
                                }
                            case "private":
                                {
                                    videoInfoTmp.privateStr = childnode.InnerText;
                                    break;
                                }
                            case "comments":
                                {
                                    videoInfoTmp.comments = childnode.InnerText;
                                    break;
                                }
                            case "commentvoting":
                                {
                                    videoInfoTmp.commentvoting = childnode.InnerText;
                                    break;
                                }
                            case "videoresponses":
                                {
                                    videoInfoTmp.videoresponses = childnode.InnerText;
                                    break;
                                }
                            case "ratings":
                                {
                                    videoInfoTmp.ratings = childnode.InnerText;
                                    break;
                                }
                            case "embedding":
                                {
                                    videoInfoTmp.embedding = childnode.InnerText;
                                    break;
                                }
                            case "syndication":
                                {
                                    videoInfoTmp.syndication = childnode.InnerText;
                                    break;
                                }
                        }
                    }
                    videoInfoList.Add(videoInfoTmp);
                }
                foreach (modifyVideoInfo tmp in videoInfoList)
                {
                    modifyVideoInformation(tmp); 
                }
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouManagerVideoProcessInfo)
                {
                    (*pYouManagerVideoProcessInfo).bYouManagerVideoError = true;
                }
            }
        }

        //modify video information
        private void modifyVideoInformation(modifyVideoInfo video)
        {
            // Reads the uploaded entry back by id from the account's uploads feed, then overwrites
            // title, description, first category, keywords, privacy and the access-control
            // permissions. It sends the entry with Update and copies the same values into
            // uploadvideos.xml. If the returned id differs from the requested one, nothing changes
            // and no error is raised.
            YouTubeRequestSettings settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
            settings.Timeout = 86400000; //24h
            request = new YouTubeRequest(settings);

            Uri videoEntryUrl = new Uri("http://gdata.youtube.com/feeds/api/users/"
                                        + g_youtubeUserName + "/uploads/" + video.videoid);
            Google.YouTube.Video myvideo = request.Retrieve<Google.YouTube.Video>(videoEntryUrl);
            if (myvideo.VideoId.ToString() == video.videoid)
            {
                try 
                {
                    myvideo.Title = video.title;
                    myvideo.Description = video.description;
                    myvideo.YouTubeEntry.Media.Categories[0].Value = video.category;
                    myvideo.Keywords = video.keywords;
                    // Only the exact text "false" makes the video public; any other value, a
                    // missing private element included, makes it private. This is the opposite of
                    // the upload path, where only "true" makes a video private.
                    if (video.privateStr == "false")
                    {
                        myvideo.YouTubeEntry.Private = false;
                    }
                    else
                    {
                        myvideo.YouTubeEntry.Private = true;
                    }
                    // Same access-control mapping as in uploadVideo, applied to the copy read back
                    // from the server.
                    IEnumerator<IExtensionElementFactory> iEIniter =
                                                 myvideo.YouTubeEntry.ExtensionElements.GetEnumerator();
                    iEIniter.MoveNext();
                    IExtensionElementFactory iE = iEIniter.Current;
                    while (iE != null)
                    {
                       if (iE.XmlPrefix == "yt" && iE.XmlName == "accessControl")
                       {
                            XmlExtension myXmlExe = (XmlExtension)iE; 
                            if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "comment"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.comments;
                            }
                            else if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "videoRespond"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.videoresponses;
                            }
                            else if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "rate"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.ratings;
                            }
                            else if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "commentVote"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.commentvoting;
                            }
                            else if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "embed"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.embedding;
                            }
                            else if (myXmlExe.Node.Attributes[0].Name == "action"
                                && myXmlExe.Node.Attributes[0].Value == "syndicate"
                                && myXmlExe.Node.Attributes[1].Name == "permission")
                            {
                                myXmlExe.Node.Attributes[1].Value = video.syndication;
                            }                           
                       }
                       iEIniter.MoveNext();
                       iE = iEIniter.Current;
                    }
                    request.Update(myvideo);
                    // The local file is updated only after the server accepted the change, so
                    // uploadvideos.xml does not record edits that failed.
                    updateUploadVideosXml(video);
                }
                catch (System.Exception err)
                {
                    throw err;
                }
            }
        }

        /// <summary>
        /// Finds the first video element of uploadvideos.xml with the matching videoid and
        /// overwrites its text fields with the values sent to the server, then saves the file
        /// whether or not a match was found. The children it looks up are the ones
        /// createSimpleVideoNode writes.
        /// </summary>
        private void updateUploadVideosXml(modifyVideoInfo video)
        {
            XmlDocument xmlVideos = new XmlDocument();
            xmlVideos.XmlResolver = null;
            xmlVideos.Load(g_AppPath + g_videoXmlInfoDir + "\\uploadvideos.xml");
            System.Xml.XmlNodeList nodelist = xmlVideos.DocumentElement.ChildNodes; //Parent
            foreach (XmlNode temp in nodelist)
            {
                XmlNode xnl = temp.SelectSingleNode("videoid");
                if (xnl.InnerText == video.videoid)
                {
                    XmlNode tmp = temp.SelectSingleNode("description");
                    tmp.InnerText = video.description;
                    tmp = temp.SelectSingleNode("category");
                    tmp.InnerText = video.category;
                    tmp = temp.SelectSingleNode("title");
                    tmp.InnerText = video.title;
                    tmp = temp.SelectSingleNode("keywords");
                    tmp.InnerText = video.keywords;
                    tmp = temp.SelectSingleNode("private");
                    // privateStr is stored as the command file gave it, so a value such as "yes"
                    // is written as yes even though the server entry was made private.
                    tmp.InnerText = video.privateStr;
                    tmp = temp.SelectSingleNode("comments");
                    tmp.InnerText = video.comments;
                    tmp = temp.SelectSingleNode("commentvoting");
                    tmp.InnerText = video.commentvoting;
                    tmp = temp.SelectSingleNode("videoresponses");
                    tmp.InnerText = video.videoresponses;
                    tmp = temp.SelectSingleNode("ratings");
                    tmp.InnerText = video.ratings;
                    tmp = temp.SelectSingleNode("embedding");
                    tmp.InnerText = video.embedding;
                    tmp = temp.SelectSingleNode("syndication");
                    tmp.InnerText = video.syndication;
                    break;
                }
            }
            xmlVideos.Save(g_AppPath + g_videoXmlInfoDir + "\\uploadvideos.xml");
        }



        //Get specific video's information for Ad add
        private unsafe void parseGetSpecificVideoCmdXmlAndExcute(string fileName)
        {
            // Unlike the delete and favorite files, the ids here sit one level deeper: each child
            // of getadvideoinfo holds its own videoid element. All ids are gathered before
            // getSpecificVideoInfo runs. Finished is set after that call returns, and Error on any
            // exception.
            try
            {
                List<string> videoListId = new List<string>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(g_AppPath + g_cmdXmlDir + "\\" + fileName);
                System.Xml.XmlNodeList nodelist = doc.SelectSingleNode("getadvideoinfo").ChildNodes;
                foreach (XmlNode anode in nodelist)
                {
                    XmlElement mynode = (XmlElement)anode;
                    XmlNodeList nodelist2 = mynode.ChildNodes;
                    foreach (XmlNode childnode in nodelist2)
                    {
                        switch (childnode.Name)
                        {
                            case "videoid":
                                {
                                    videoListId.Add(childnode.InnerText);
                                    break;
                                }
                        }
                    }
                }

                getSpecificVideoInfo(videoListId);

                if (IntPtr.Zero != (IntPtr)pYouAdVideoProcessInfo)
                {
                    (*pYouAdVideoProcessInfo).bYouAdVideoFinished = true;
                }
            }
            catch (System.Exception err)
            {
                if (IntPtr.Zero != (IntPtr)pYouAdVideoProcessInfo)
                {
                    (*pYouAdVideoProcessInfo).bYouAdVideoError = true;
                }
            }
        }

        /// <summary>
        /// Returns at once for an empty list, leaving getadvideoinfo.xml as it was. Otherwise it
        /// signs in and retrieves each video by id, then writes a fresh getadvideoinfo.xml with one
        /// node per video, plus thumbnails and a player page for each.
        /// </summary>
        private void getSpecificVideoInfo(List<string> videoListId)
        {
            if (videoListId.Count <= 0) 
            {
                return;
            }

            try {

                YouTubeRequestSettings settings;
                // An empty value in either field selects the fallback account, for example when
                // authentication_unicode.xml was missing and readAuthXml left both as empty
                // strings.
                if (g_userPW == "" || g_email == "") {
                    settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_rzEmail, g_rzUserPW);
                }
                else {
                    settings = new YouTubeRequestSettings(g_applicationName, g_client, g_developerKey, g_email, g_userPW);
                }
                settings.Timeout = 86400000; //24h
                request = new YouTubeRequest(settings);

                string xmlDirPath = g_AppPath + g_videoXmlInfoDir;
                if (!Directory.Exists(xmlDirPath))
                {
                    Directory.CreateDirectory(xmlDirPath);
                }

                string xmlFileName = "getadvideoinfo.xml";
                int indx = xmlFileName.LastIndexOf(".");
                string subDir = xmlFileName.Substring(0, indx);
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement videos = xmlDoc.CreateElement(subDir);
                xmlDoc.AppendChild(videos); 

                // Each id costs one Retrieve call plus thumbnail downloads; its node, images and
                // page are produced together.
                foreach (string videoId in videoListId) {
                    Uri videoEntryUrl = new Uri("http://gdata.youtube.com/feeds/api/videos/" + videoId);
                    Google.YouTube.Video myvideo = request.Retrieve<Google.YouTube.Video>(videoEntryUrl);
                    XmlElement video = xmlDoc.CreateElement("video");
                    videos.AppendChild(video);
                    createSimpleVideoNode(xmlDoc, video, myvideo);
                    getPicOfSpecificVideo(myvideo, subDir);
                    createOneVideoPlayHtm(myvideo, xmlFileName);
                }
                // The file is saved only after every video was retrieved. A failure partway leaves
                // the earlier getadvideoinfo.xml in place, although thumbnails and pages for the
                // ids already handled are written.
                xmlDoc.Save(xmlDirPath + "\\" + xmlFileName);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void createOneVideoPlayHtm(Google.YouTube.Video videoEntry, string xmlFileName)
        {
            string htmDirPath = g_AppPath + g_playVideoHtmDir;
            if (!Directory.Exists(htmDirPath))
            {
                Directory.CreateDirectory(htmDirPath);
            }

            int indx = xmlFileName.LastIndexOf(".");
            string subDir = xmlFileName.Substring(0, indx);
            string htmSubDir = htmDirPath + "\\" + subDir;
            if (!Directory.Exists(htmSubDir))
            {
                Directory.CreateDirectory(htmSubDir);
            }

            string htmPath = htmSubDir + "\\" + videoEntry.VideoId.ToString() + ".htm";
            if (!File.Exists(htmPath))
            {
                writePlayVideoHtm(htmPath, videoEntry.VideoId.ToString());
            }
        }

        /// <summary>
        /// Kills the current process outright; the timer threads call it once Stopped is seen. No
        /// further managed code runs after the kill, FormClosed included, so callers unmap their
        /// block before calling it.
        /// </summary>
        public void killProcessRZYoutubeService()
        {
            Process tmpProcess = Process.GetCurrentProcess();
            tmpProcess.Kill();
        }
    }
}
