/*
 * Holds the single process-wide application object. Static create builds and starts it once.
 * Static update stores the frame time, prints queued log lines and ticks the instance. Static
 * destroy tears it down. start gathers device and platform details and creates the event manager,
 * then onStart builds the localizer, storage, contact, session, bank, social and tracker
 * subsystems and subscribes to session events, and wake resumes the object. Static helpers turn
 * device flags into skin, atlas and prefab paths, and per-user data such as the launch count and
 * the sound and option flags lives in small text files keyed by user or session id.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using SELSALIO.Models;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Common.Threads;
using SELSALIO.Session;
using SELSALIO.Storage;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Modal;

using InAppHelper;

using BestHTTP;
using BestHTTP.Caching;

namespace SELSALIO.Common
{
	/// <summary>
	/// Ticking, start, pause, resume and the event helpers come from LGObjectUpdate; this class
	/// overrides start, onUpdate and the destroy pair and adds the static entry points that the
	/// root object calls.
	/// </summary>
	public class LGApplication : LGObjectUpdate
    {
        /// <summary>
        /// One of these strings is copied into m_platform by start, chosen by Application.platform.
        /// </summary>
        public static String platformAndroid = "android";
        public static String platformIos = "ios";
        public static String platformWinphone = "winphone";
        public static String platformBlackberry = "blackberry";
        public static String platformOsx = "osx";
        public static String platformWindows = "windows";

        /// <summary>
        /// Image path parts: part 1 is the device folder, part 2 the density folder, and part 3 a
        /// suffix added only to atlas names. loadPathParts fills them lazily on first use.
        /// </summary>
        protected static String m_pathToImgPart1;
        protected static String m_pathToImgPart2;
        protected static String m_pathToImgPart3;

        /// <summary>
        /// Once set, the parts are never recomputed for the life of the process, so device flags
        /// that change after the first path request are not reflected.
        /// </summary>
        protected static bool m_pathToImgReady = false;

        /// <summary>
        /// True from just before onStart runs, and again after each wake; sleep clears it.
        /// </summary>
        protected bool m_active;
        protected String m_friend;
        protected String m_device;
        protected String m_os;
        protected String m_vendor;
        protected String m_name;
        protected String m_project;
        protected String m_platform;
        protected String m_version;
        protected String m_language;
        protected int m_width;
        protected int m_height;
        protected int m_launchCount;

        /// <summary>
        /// Device class and density flags that pick resource folders in loadPathParts and
        /// getPathToPrefab; the constructor clears most of them, and start only logs them.
        /// </summary>
        protected bool m_phone;
        protected bool m_pad;
        protected bool m_pc;
        protected bool m_ld;
        protected bool m_sd;
        protected bool m_hd;
        protected bool m_long;

        protected bool m_lockBackButton;

        /// <summary>
        /// wake sends eventWake through the event manager and sleep sends eventSleep, so listeners
        /// can subscribe to these names.
        /// </summary>
        public static string eventWake = "/event/application/wake";
        public static string eventSleep = "/event/application/sleep";

        protected bool m_remember = true;

        /// <summary>
        /// Cached copies of the per-session sound and option files; the sound() and gameOption()
        /// getters reload both from disk before returning.
        /// </summary>
        protected bool m_sound = true;
        protected bool m_gameOption = true;

        public string m_nick;
        public string m_last;
        public string m_login;
        public string m_password;

        /// <summary>
        /// Time handed in by the static update; the constructor seeds it with LGCommon.now(), so
        /// now() reads a per-frame value rather than a live clock.
        /// </summary>
        private static long m_timeNow = 0;
        /// <summary>
        /// Singleton instance: create sets it, and onDestroy clears it so that create can run again
        /// and update stops ticking.
        /// </summary>
        private static LGApplication m_application = null;
        private static LGRoot m_root = null;

        protected LGLocalizator m_localizator;
        protected LGEventManager m_manager;
        protected LGStorage m_storage;
        protected LGContact m_contact;
        protected LGSession m_session;
        protected LGBank m_bank;

        protected LGGameCenter m_gameCenter;
        protected LGSocial m_social;
        protected LGTracker m_tracker;

        /// <summary>
        /// m_logConsole sends flushed lines to Debug.Log, and m_logScreen sends them to LGVDebug;
        /// both can be on at once.
        /// </summary>
        public static bool m_logScreen = false;
        public static bool m_logConsole = true;
        public static String m_log = "\n";
        /// <summary>
        /// Shared between threads: log enqueues under SyncRoot from any thread, and logFlush prints
        /// on the thread that calls update or destroy.
        /// </summary>
        public static Queue m_logQueue = new Queue();

        protected LGThread m_thread;

        /// <summary>
        /// Only clears state; device info is filled in by start and subsystems by onStart. The
        /// static clock and the inherited m_timeLast are set to the same moment.
        /// </summary>
        public LGApplication()
        {
            m_uniqueName = "app";

            m_active = false;
            m_friend = null;
            m_device = null;
            m_os = null;
            m_vendor = null;
            m_name = null;
            m_project = null;
            m_platform = null;
            m_version = null;
            m_language = null;
            m_width = 0;
            m_height = 0;
            m_timeNow = m_timeLast = LGCommon.now();

            m_pad = false;
            m_phone = false;
            m_pc = false;
            m_ld = false;
            m_sd = false;
            m_hd = false;

            m_localizator = null;
            m_manager = null;
            m_storage = null;
            m_contact = null;
            m_session = null;
            m_bank = null;

            m_gameCenter = null;
            m_social = null;
        }

        /// <summary>
        /// Returns the value stored by the last static update, not a fresh clock read, so repeated
        /// calls within one frame return the same number.
        /// </summary>
        public static long now()
        {
            return m_timeNow;
        }

        public static LGApplication app()
        {
            return m_application;
        }

        public static LGRoot root()
        {
            return m_root;
        }

        /// <summary>
        /// A second call only logs and returns, and the new root is ignored. m_application is
        /// assigned before create and start so that code reached from them through app() already
        /// sees the instance.
        /// </summary>
        public static void create(LGRoot root)
        {
            Debug.Log("\nstart application\n\n");

            if (m_application != null)
            {
                return;
            }

            m_root = root;
            m_application = new LGApplication();
            app().create();
            app().start(1, 10);
        }

        /// <summary>
        /// Flushes the log before the null check, so pending lines are printed even when no
        /// instance exists.
        /// </summary>
        public static void destroy(LGRoot root)
        {
            logFlush();
            Debug.Log("\ndestroy application\n\n");

            if (m_application == null)
            {
                return;
            }

            app().destroy();
        }

        /// <summary>
        /// The time is stored even before the application exists, so now() advances from the first
        /// frame on.
        /// </summary>
        public static void update(long now)
        {
            m_timeNow = now;

            if (m_application == null)
            {
                return;
            }

            logFlush();
            m_application.update();
        }

        /// <summary>
        /// Chooses an identifier prefix from the project id; with the ids that start assigns ("89",
        /// "98"), the final branch is taken.
        /// </summary>
        public string companyPrefix
        {
            get
            {
                if (project() == "46")
                {
                    return "org.dalroto";
                }
                else if(project() == "47")
                {
                    return "ru.galvira.lg";
                }
                else
                {
                    return "ru.galvira";
                }
            }
        }

        /// <summary>
        /// Phones get the 120-pixel image and all other devices the 240-pixel one. A random
        /// 6-character query string is appended, so every call yields a distinct URL for the same
        /// award id.
        /// </summary>
        public String urlAward(int aid)
        {
            String url = app().isPhone() ? "http://img.galvira.example/apple/award/iphone/award_" + aid.ToString() + "_120.png?" + LGCommon.getRndWord(6) :
                "http://img.galvira.example/apple/award/ipad/award_" + aid.ToString() + "_240.png?" + LGCommon.getRndWord(6);
            return url;
        }

        /// <summary>
        /// Same scheme as urlAward, with gift images instead of awards: a 120-pixel phone variant,
        /// a 240-pixel variant otherwise, and a random query each call.
        /// </summary>
        public String urlGift(int gid)
        {
            String url = app().isPhone() ? "http://img.galvira.example/apple/gift/iphone/gift_" + gid.ToString() + "_120.png?" + LGCommon.getRndWord(6) :
                "http://img.galvira.example/apple/gift/ipad/gift_" + gid.ToString() + "_240.png?" + LGCommon.getRndWord(6);
            return url;
        }

        /// <summary>
        /// Only enqueues the line, with a leading newline; it is printed on the next logFlush,
        /// which update runs each frame.
        /// </summary>
        public static void log(String text)
        {
            if (m_logQueue == null)
            {
                return;
            }

            lock (m_logQueue.SyncRoot)
            {
                m_logQueue.Enqueue("\n" + text);
            }
        }

        /// <summary>
        /// Formats the line as "name: text" without the leading newline that the single-argument
        /// overload adds.
        /// </summary>
        public static void log(String name, String text)
        {
            if (m_logQueue == null)
            {
                return;
            }

            lock (m_logQueue.SyncRoot)
            {
                m_logQueue.Enqueue(name + ": " + text);
            }
        }

        /// <summary>
        /// Drains the whole queue while holding its lock, so any thread calling log meanwhile
        /// blocks until printing ends. Lines keep the order in which they were queued.
        /// </summary>
        protected static void logFlush()
        {
            if (m_logQueue == null)
            {
                return;
            }

            lock (m_logQueue.SyncRoot)
            {
                String text = null;

                while (m_logQueue.Count > 0)
                {
                    text = (String)m_logQueue.Dequeue();

                    if (m_logConsole)
                    {
                        Debug.Log(text);
                    }

                    if (m_logScreen)
                    {
                        LGVDebug.Log(new object[] { text });
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to the phone/sd folders with no suffix, so a device with no class flag set gets
        /// phone paths. Tablets get the "tablet" folder and the "_tab" atlas suffix. Every density
        /// branch assigns "sd".
        /// </summary>
        protected static void loadPathParts()
        {
            m_pathToImgPart1 = "phone";
            m_pathToImgPart2 = "sd";
            m_pathToImgPart3 = "";

            if (LGApplication.app().isPhone())
            {
                m_pathToImgPart1 = "phone";
                if (LGApplication.app().isLD())
                {
                    m_pathToImgPart2 = "sd";
                }
                else if (LGApplication.app().isSD())
                {
                    m_pathToImgPart2 = "sd";
                }
                else if (LGApplication.app().isHD())
                {
                    m_pathToImgPart2 = "sd";
                }
            }
            else if (LGApplication.app().isPad())
            {
                m_pathToImgPart1 = "tablet";
                m_pathToImgPart3 = "_tab";

                if (LGApplication.app().isLD())
                {
                    m_pathToImgPart2 = "sd";
                }
                else if (LGApplication.app().isSD())
                {
                    m_pathToImgPart2 = "sd";
                }
                else if (LGApplication.app().isHD())
                {
                    m_pathToImgPart2 = "sd";
                }
            }
            else if (LGApplication.app().isPc())
            {
                m_pathToImgPart1 = "phone";
                m_pathToImgPart2 = "sd";
                m_pathToImgPart3 = "";
            }

            // Set last, after all three parts hold their final values.
            m_pathToImgReady = true;
        }

        /// <summary>
        /// For a phone this gives "Skins/phone/sd/atlas/common_sd_atlas", and for a tablet
        /// "Skins/tablet/sd/atlas/common_sd_atlas_tab". The density part appears both as a folder
        /// and inside the atlas name.
        /// </summary>
        public static String getPathToAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static String getPathToAtlas2()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common2_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static String getPathToAtlas3()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common3_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static String getPathToNardiAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/nardi_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static String getPathToRusDeckAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/rus_deck_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static String getPathToGameAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/game_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        /// <summary>
        /// Differs from getPathToAtlas only by "_bg" before "_atlas", e.g.
        /// "Skins/phone/sd/atlas/common_sd_bg_atlas".
        /// </summary>
        public static String getPathToBgAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_bg_atlas" + m_pathToImgPart3;
        }

        /// <summary>
        /// The "slice" marker goes before the density, e.g.
        /// "Skins/tablet/sd/atlas/common_slice_sd_atlas_tab".
        /// </summary>
        public static String getPathToSliceAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_slice_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        /// <summary>
        /// Images take no suffix: for a phone, name "back" becomes "Skins/phone/sd/img/back", and
        /// tablets use "Skins/tablet/sd/img/back".
        /// </summary>
        public static String getPathToImg(String name)
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/img/" + name;
        }

        /// <summary>
        /// Returns the tablet/sd image folder on every device; the lazy load only prepares the
        /// parts for other helpers and does not affect this result.
        /// </summary>
        public static String getPathToUniImg(String name)
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }

            return "Skins/tablet/sd/img/" + name;
        }

        /// <summary>
        /// Delegates to getPathToImg, so the device folders apply, e.g.
        /// "Skins/phone/sd/img/projects/" + name.
        /// </summary>
        public static String getPathToProjectsImg(String name)
        {
            return getPathToImg("projects/" + name);
        }

        public static String getPathToFlag(String name)
        {
            return getPathToImg("flags/" + name);
        }

        /// <summary>
        /// Not cached; it reads the device flags on every call. Phones and tablets split by long or
        /// wide, and a PC always uses phone/long. With no class flag set the result is "Prefab/" +
        /// name. A non-long tablet with name "Menu" gives "Prefab/tablet/wide/Menu".
        /// </summary>
        public static String getPathToPrefab(String name)
        {
            String path = "Prefab/";

            if (LGApplication.app().isPhone())
            {
                path += "phone/";
                if (LGApplication.app().isLong())
                {
                    path += "long/";
                }
                else
                {
                    path += "wide/";
                }
            }
            else if (LGApplication.app().isPad())
            {
                path += "tablet/";
                if (LGApplication.app().isLong())
                {
                    path += "long/";
                }
                else
                {
                    path += "wide/";
                }
            }
            else if (LGApplication.app().isPc())
            {
				path += "phone/long/";
            }

            return path + name;
        }

        //
        // Device info
        //
        public bool isActive()
        {
            return m_active;
        }

        /// <summary>
        /// Constant false; there is no emulator detection here.
        /// </summary>
        public bool isEmulator()
        {
            return false;
        }

        public String friend()
        {
            return m_friend;
        }

        public String device()
        {
            return m_device;
        }

        public String os()
        {
            return m_os;
        }

        public String vendor()
        {
            return m_vendor;
        }

        public String name()
        {
            return m_name;
        }

        public String project()
        {
            return m_project;
        }

        public String platform()
        {
            return m_platform;
        }

        /// <summary>
        /// Reads the build version from Unity's Application.version, not m_version, which start
        /// sets and onSessionOpen uses in the launch counter path.
        /// </summary>
        public String version()
        {
            return Application.version;
        }

        public String language()
        {
            return m_language;
        }

        /// <summary>
        /// start normalises m_language to "ru" or "en", so only those two values can match.
        /// </summary>
        public bool isLanguage(String language)
        {
            return m_language == language;
        }

        /// <summary>
        /// Builds "[device].[os].[name version].[language]" and uses the raw
        /// Application.systemLanguage, not the normalised m_language.
        /// </summary>
        public String system()
        {
            return
                "[" + LGApplication.app().device() + "]." +
                "[" + LGApplication.app().os() + "]." +
                "[" + LGApplication.app().name() + " " + LGApplication.app().version() + "].[" +
                Application.systemLanguage + "]";
        }

        public bool isPhone()
        {
            return m_phone;
        }

        public bool isPad()
        {
            return m_pad;
        }

        public bool isPc()
        {
            return m_pc;
        }

        public bool isLD()
        {
            return m_ld;
        }

        public bool isSD()
        {
            return m_sd;
        }

        public bool isHD()
        {
            return m_hd;
        }

        public bool isLong()
        {
            return m_long;
        }

        public int width()
        {
            return m_width;
        }

        public int height()
        {
            return m_height;
        }

        public int launchCount()
        {
            return m_launchCount;
        }

        //
        // Subsystem
        //
        public LGLocalizator localizator()
        {
            return m_localizator;
        }

        public LGEventManager manager()
        {
            return m_manager;
        }

        public LGStorage storage()
        {
            return m_storage;
        }

        public LGContact contact()
        {
            return m_contact;
        }

        public LGSession session()
        {
            return m_session;
        }

        public LGBank bank()
        {
            return m_bank;
        }

        public LGGameCenter gameCenter()
        {
            return m_gameCenter;
        }

        public LGSocial social()
        {
            return m_social;
        }

        public LGTracker tracker()
        {
            return m_tracker;
        }

        /// <summary>
        /// Returns null in this class, so callers must handle a null navigator; modalmanager below
        /// behaves the same.
        /// </summary>
        public LGNavigator navigator()
        {
            return null;
        }

        public LGModalManager modalmanager()
        {
            return null;
        }

        /// <summary>
        /// Only stores the flag; other code is expected to check isBackButtonLock before acting on
        /// the back button.
        /// </summary>
        public void lockBackButton()
        {
            m_lockBackButton = true;
        }

        public void unlockBackButton()
        {
            m_lockBackButton = false;
        }

        public bool isBackButtonLock()
        {
            return m_lockBackButton;
        }

        /// <summary>
        /// Aborts if the base start fails. Otherwise it fills device and platform fields, creates
        /// the event manager, and then runs onStart and wake. That order matters: onWake sends
        /// through m_manager, and wake calls the tracker that onStart creates.
        /// </summary>
        public override bool start(long period, long delay)
        {
            if (!base.start(period, delay))
            {
                logMsg("start failed");
                return false;
            }

            logMsg("start...");

            //
            // delete all cached files
            //
            LGFile.deleteDir("awards/");
            // Cached award and present files are removed on every start, so those images must be
            // fetched again in each run.
            LGFile.deleteDir("presents/");

            //
            // Disable screen dimming
            //
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            m_friend = "";

            // Combines Unity's device type and model, e.g. "Handheld" followed by the model name.
            m_device = SystemInfo.deviceType + " " + SystemInfo.deviceModel;
            m_os = SystemInfo.operatingSystem;
            m_vendor = SystemInfo.deviceUniqueIdentifier;
            m_language = Application.systemLanguage.ToString();

            // Only Russian maps to "ru"; any other system language, such as German, becomes "en".
            if (m_language == "Russian")
            {
                m_language = "ru";
            }
            else
            {
                m_language = "en";
            }

            logMsg("device " + m_device);
            logMsg("os " + m_os);
            logMsg("vendor " + m_vendor);
            logMsg("language " + m_language);

            // Only the project id differs by platform: iOS gets "98" and every other branch "89".
            // Version and name are the same everywhere, and an unlisted platform reports the osx
            // platform string.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    {
                        m_version = "1.00"; 
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformAndroid;
                        break;
                    }

                case RuntimePlatform.IPhonePlayer:
                    {
                        m_version = "1.00"; 
                        m_name = "bura_and";
                        m_project = "98";
                        m_platform = platformIos;
                        break;
                    }

                case RuntimePlatform.WP8Player:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformWinphone;
                        break;
                    }

                case RuntimePlatform.BB10Player:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformBlackberry;
                        break;
                    }

                case RuntimePlatform.OSXWebPlayer:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformOsx;
                        break;
                    }

                case RuntimePlatform.WindowsWebPlayer:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformWindows;
                        break;
                    }

                case RuntimePlatform.OSXPlayer:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformOsx;
                        break;
                    }

                case RuntimePlatform.OSXEditor:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformOsx;
                        break;
                    }

                case RuntimePlatform.WindowsPlayer:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformWindows;
                        break;
                    }

                case RuntimePlatform.WindowsEditor:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformWindows;
                        break;
                    }

                default:
                    {
                        m_version = "1.00";
                        m_name = "bura_and";
                        m_project = "89";
                        m_platform = platformOsx;
                        break;
                    }
            }

            logMsg("project " + m_name + "/" + m_project);
            logMsg("version " + m_version);

            if (m_phone)
            {
                logMsg("for phone");
            }
            else if (m_pad)
            {
                logMsg("for pad");
            }
            else if (m_pc)
            {
                logMsg("for pc");
            }

            if (m_ld)
            {
                logMsg("resolution ld");
            }
            else if (m_sd)
            {
                logMsg("fresolution sd");
            }
            else if (m_hd)
            {
                logMsg("resolution hd");
            }

            if (m_long)
            {
                logMsg("device is long");
            }
            else
            {
                logMsg("device is short");
            }

            m_lockBackButton = false;

            // Created and started before onStart and wake, because onWake sends through it and
            // onUpdate ticks it on every update.
            m_manager = new LGEventManager();
            m_manager.create();
            m_manager.start(10);

            // Marked active before the subsystems are built, so isActive is already true while
            // onStart runs.
            m_active = true;
            onStart();

            wake();
            logMsg("start ok");
            return true;
        }

        /// <summary>
        /// Virtual. An override that skips this base call leaves the subsystems null, and onUpdate
        /// and wake would then dereference them. The bank is constructed without create. The named
        /// event is scheduled with this object as owner and wired to onEvent, which is an empty
        /// hook for subclasses. Session open and close drive the launch counter and the contact
        /// connection.
        /// </summary>
        public virtual void onStart()
        {
            m_localizator = new LGLocalizator();
            m_localizator.create();

            m_storage = new LGStorage();
            m_storage.create();

            m_contact = new LGContact();
            m_contact.create();

            m_session = new LGSession();
            m_session.create();

            m_bank = new LGBank();

            m_social = new LGSocial();
            m_social.start();

            m_tracker = new LGTracker();
            m_tracker.gaTrackInit();

            eventSchedule("zxcv", 0, 5000, 1000, this);

            eventSign("zxcv", onEvent);
            eventSign(LGSession.eventOpen, onSessionOpen);
            eventSign(LGSession.eventClose, onSessionClose);
        }

        /// <summary>
        /// Drops all event subscriptions before the base teardown, so the session handlers cannot
        /// fire while subsystems are being destroyed.
        /// </summary>
        public override void destroy()
        {
            eventUnsignAll();
            base.destroy();
        }

        /// <summary>
        /// Each subsystem is destroyed and nulled only if present, which also makes a partial start
        /// safe to tear down. Clearing the singleton makes the static update skip ticking and lets
        /// create build a new instance.
        /// </summary>
        protected override void onDestroy()
        {
            if (m_bank != null)
            {
                m_bank.destroy();
                m_bank = null;
            }

            if (m_storage != null)
            {
                m_storage.destroy();
                m_storage = null;
            }

            if (m_contact != null)
            {
                m_contact.destroy();
                m_contact = null;
            }

            if (m_session != null)
            {
                m_session.destroy();
                m_session = null;
            }

            if (m_manager != null)
            {
                m_manager.destroy();
                m_manager = null;
            }

            if (m_localizator != null)
            {
                m_localizator.destroy();
                m_localizator = null;
            }

            m_application = null;
        }

        public virtual void onEvent(LGEvent e)
        {
        }

        /// <summary>
        /// Outside WebGL it starts clearing the BestHTTP response cache on each wake. It then marks
        /// the application active, resumes the inherited update loop and runs the onWake hook
        /// before reporting a launch to the tracker, which must already exist.
        /// </summary>
        public void wake()
        {
            logMsg("wake...");

            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                HTTPCacheService.BeginClear();
            }

            m_active = true;

            resume();

            onWake();

            m_tracker.gaTrackLaunch();

            logMsg("wake ok");
        }

        /// <summary>
        /// Sends eventWake through the manager with this object passed twice to LGEvent.lgEvent;
        /// overrides that skip the base call stop that event.
        /// </summary>
        public virtual void onWake()
        {
			m_manager.eventSend(LGEvent.lgEvent(eventWake, 0, this, this));
        }

        /// <summary>
        /// The sleep event goes out before the flag is cleared and the object is paused, so
        /// listeners still see an active application while handling it.
        /// </summary>
        public void sleep()
        {
            logMsg("sleep...");

            eventSend(eventSleep, this);

            m_active = false;

            onSleep();

            pause();

            logMsg("sleep ok");
        }

        public virtual void onSleep()
        {
        }

        public String gcId()
        {
			return "";
        }

        /// <summary>
        /// Ticks the manager, storage, contact and session on each update, in that order, and
        /// assumes onStart has created all four.
        /// </summary>
        protected override void onUpdate(long now)
        {
            m_manager.update();
            m_storage.update();
            m_contact.update();
            m_session.update();
        }

        /// <summary>
        /// Keeps a per-version, per-user counter file at "userData" + m_version + "/" + user id +
        /// "/launchCount". A missing file counts as 0, so the first launch stores 1; a file holding
        /// "4" becomes 5 and is saved back. Afterwards the contact connection is reopened for that
        /// user.
        /// </summary>
        protected void onSessionOpen(LGEvent e)
        {
            LGFileString launchCounter = new LGFileString();

            if (launchCounter.load("userData" + m_version + "/" + LGMUser.lgMe().m_id + "/launchCount"))
            {
                String counter = launchCounter.contentString();
                
                m_launchCount = LGCommon.stringToInt(counter);
            }
            else
            {
                m_launchCount = 0;
            }

            m_launchCount++;
            launchCounter.contentStringSet(m_launchCount.ToString());
            launchCounter.save("userData" + m_version + "/" + LGMUser.lgMe().m_id + "/launchCount");

            m_contact.reopen(LGMUser.lgMe().m_id, true);
            m_contact.info();
        }

        /// <summary>
        /// An error close adds three yellow rich-text lines to the log; the contact is closed
        /// whether or not there was an error.
        /// </summary>
        protected void onSessionClose(LGEvent e)
        {
            if (e.isError())
            {
                log("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
                log("<color=#FFFF00>Fatal</color>");
                log("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
            }

            m_contact.close();
        }

        public bool remember()
        {
            return m_remember;
        }

        public void setRemember(bool r)
        {
            m_remember = r;
        }

        /// <summary>
        /// Reloads both user files before answering, so the result follows what is on disk for the
        /// current session id rather than the cached field.
        /// </summary>
        public bool sound()
        {
            readUser();
            return m_sound;
        }

        /// <summary>
        /// saveUser writes both files, so the option file is also rewritten with its cached value.
        /// </summary>
        public void setSound(bool r)
        {
            m_sound = r;
            saveUser();
        }

        /// <summary>
        /// Files are keyed by session id. A stored "1" means off; any content that does not parse
        /// to 1 leaves the flag on. For example, "1" gives false and "0" gives true. The result of
        /// load is not checked.
        /// </summary>
        public void readUser()
        {
            String filename = "userData/user" + app().session().id() + "/sound";
            LGFileString file = new LGFileString();
            file.load(filename);
            String readResult = file.contentString();
            m_sound = !(LGCommon.stringToInt(readResult) == 1);

            filename = "userData/user" + app().session().id() + "/option";
            file = new LGFileString();
            file.load(filename);
            readResult = file.contentString();
            m_gameOption = !(LGCommon.stringToInt(readResult) == 1);
        }

        /// <summary>
        /// Uses the inverse encoding of readUser: true is written as "0" and false as "1". Both
        /// files are written from the cached fields on every call.
        /// </summary>
        public void saveUser()
        {
            String filename = "userData/user" + app().session().id() + "/sound";
            LGFileString file = new LGFileString();
            file.contentStringSet(m_sound ? "0" : "1");
            file.save(filename);

            filename = "userData/user" + app().session().id() + "/option";
            file = new LGFileString();
            file.contentStringSet(m_gameOption ? "0" : "1");
            file.save(filename);
        }

        /// <summary>
        /// Like sound(), re-reads both files first, so the cached m_gameOption is replaced by the
        /// stored value.
        /// </summary>
        public bool gameOption()
        {
            readUser();
            return m_gameOption;
        }

        public void setGameOption(bool r)
        {
            m_gameOption = r;
            saveUser();
        }
	}
}
