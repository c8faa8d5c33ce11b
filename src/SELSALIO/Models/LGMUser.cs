/*
 * Keeps a cached profile of one user and tracks how fresh each piece of it is. Every property
 * setter writes the current LGApplication.now() into m_update at that field's data code. isValid
 * compares that time plus the lifetime in m_life against now, either for one field or for a fixed
 * bundle of fields. Instances come from lgMe or lgUser, which return the copy already registered
 * in storage or create and register one. The avatar, award, gift and photo methods change this
 * state and then announce the change through eventSend, using names built from the user id. Some
 * setters and the avatar callbacks also write values to local files, but only for the signed-in
 * user.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using LGStorage = SELSALIO.Storage.LGStorage;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
 
namespace SELSALIO.Models
{
    /// <summary>
    /// The constructor is protected, so code outside the class hierarchy gets users through lgMe
    /// and lgUser. Those two calls keep one registered instance per id in storage, and callers
    /// compare and share that instance.
    /// </summary>
    public class LGMUser : LGMObject
    {
        /// <summary>
        /// Codes for the relation to this user, held in m_relation. A new object has _m_relation of
        /// 0, so isNobody is true until m_relation is first assigned.
        /// </summary>
        public static int relationNobody = 0;
        public static int relationMe = 1;
        public static int relationNeutral = 2;
        public static int relationFriend = 3;
        public static int relationEnemy = 4;

        /// <summary>
        /// Field codes from 1 to 42. Each one indexes both m_update and m_life, so a new field
        /// needs a code below dataCount and an entry in both lists in the constructor.
        /// </summary>
        public static int dataAvatar = 1;
        public static int dataAvatarImage = 2;
        public static int dataAwardCount = 3;
        public static int dataAwardList = 4;
        public static int dataBirthday = 5;
        public static int dataCity = 6;
        public static int dataCityGeo = 7;
        public static int dataCredo = 8;
        public static int dataColor = 9;
        public static int dataCountry = 10;
        public static int dataCountryGeo = 11;
        public static int dataEnterFirst = 12;
        public static int dataEnterLast = 13;
        public static int dataGameCount = 14;
        public static int dataGameList = 15;
        public static int dataGender = 16;
        public static int dataGiftCount = 17;
        public static int dataGiftList = 18;
        public static int dataHobby = 19;
        public static int dataLanguage = 20;
        public static int dataLanguageGeo = 21;
        public static int dataLocation = 22;
        public static int dataLogin = 23;
        public static int dataMeet = 24;
        public static int dataName = 25;
        public static int dataNick = 26;
        public static int dataNotify = 27;
        public static int dataOnline = 28;
        public static int dataPassword = 29;
        public static int dataPhotoCount = 30;
        public static int dataPhotoList = 31;
        public static int dataPresentCount = 32;
        public static int dataPresentList = 33;
        public static int dataPriseCount = 34;
        public static int dataPriseList = 35;
        public static int dataProjectAuth = 36;
        public static int dataProjectReg = 37;
        public static int dataRating = 38;
        public static int dataRelation = 39;
        public static int dataStatCount = 40;
        public static int dataStatList = 41;
        public static int dataStatus = 42;

        /// <summary>
        /// Bundle codes accepted by isValid. They name groups of fields and are not fields of their
        /// own: each is handled by its own branch in isValid, and no setter stamps these slots.
        /// </summary>
        public static int dataShort = 43;
        public static int dataMinimal = 44;
        public static int dataCommon = 45;
        public static int dataPersonal = 46;

        /// <summary>
        /// Size of m_update and m_life. With codes running 1 to 46, index 0 is never assigned and
        /// stays 0, so isValid(0) returns false.
        /// </summary>
        public static int dataCount = 47;

        /// <summary>
        /// Each event name ends with this user's id, so listeners subscribe per user: id 42 gives
        /// "/event/user/update/42". The setters throw, which keeps the names fixed.
        /// </summary>
        public string eventAvatarDownloaded { get { return "/event/user/avatar/downloaded/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventAvatarUploaded { get { return "/event/user/avatar/uploaded/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventUpdate { get { return "/event/user/update/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventShort { get { return "/event/user/short/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventMinimal { get { return "/event/user/minimal/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventCommon { get { return "/event/user/common/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPersonal { get { return "/event/user/personal/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventLocation { get { return "/event/user/location/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventRelation { get { return "/event/user/relation/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPresentList { get { return "/event/user/present/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPresent { get { return "/event/user/present/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPriseList { get { return "/event/user/prise/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPrise { get { return "/event/user/prise/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPhotoList { get { return "/event/user/photo/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventPhoto { get { return "/event/user/photo/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventAwardList { get { return "/event/user/award/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventAward { get { return "/event/user/award/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventGiftList { get { return "/event/user/gift/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventGift { get { return "/event/user/gift/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventStatList { get { return "/event/user/stat/list/" + m_id; } set { throw new Exception("try to set constant"); } }
        public string eventStat { get { return "/event/user/stat/" + m_id; } set { throw new Exception("try to set constant"); } }

        /// <summary>
        /// Looks up the signed-in user by the session id. On a miss it creates the user and
        /// registers it in storage, so later calls return the same object. m_storage is set only on
        /// this creation path.
        /// </summary>
        public static LGMUser lgMe()
        {
            LGMUser user = LGApplication.app().storage().userFind(LGApplication.app().session().id());
            if (user == null)
            {
                user = new LGMUser(LGApplication.app().session().id());
                user.m_storage = LGApplication.app().storage();
                user.m_storage.userAdd(user);
            }
            return user;
        }

        /// <summary>
        /// Same lookup-or-create as lgMe, but for any id. The new object is added to storage before
        /// it is returned, so a second call with the same id finds it.
        /// </summary>
        public static LGMUser lgUser(int id)
        {
            LGMUser user = LGApplication.app().storage().userFind(id);
            if (user == null)
            {
                user = new LGMUser(id);
                user.m_storage = LGApplication.app().storage();
                user.m_storage.userAdd(user);
            }
            return user;
        }

        public LGStorage storage()
        {
            return m_storage;
        }

        /// <summary>
        /// Compares references with the registered signed-in user. The call to lgMe can create and
        /// register that user as a side effect. isMe compares ids only and has no such side effect.
        /// </summary>
        public bool isSelf()
        {
            if (this == LGMUser.lgMe())
                return true;
            return false;
        }

        public bool isAdmin()
        {
            return false;
        }

        public bool isNobody()
        {
            return m_relation == relationNobody;
        }

        public bool isMe()
        {
            return m_id == LGApplication.app().session().id();
        }

        public bool isNeutral()
        {
            return m_relation == relationNeutral;
        }

        public bool isFriend()
        {
            return m_relation == relationFriend;
        }

        public bool isEnemy()
        {
            return m_relation == relationEnemy;
        }

        public int level()
        {
            return m_level;
        }

        /// <summary>
        /// Maps level to a star count: levels 0 to 3 give 0, 4 to 6 give 1, 7 to 9 give 2, and 10
        /// or more give 3. Level 8, for example, returns 2.
        /// </summary>
        public int levelStar()
        {
            int lvl = level();
            if (lvl >= 4 && lvl < 7)
                return 1;
            if (lvl >= 7 && lvl < 10)
                return 2;
            if (lvl >= 10)
                return 3;

            return 0;
        }

        /// <summary>
        /// Requires gameId of at least 1, because stat returns null below that and m_rate would
        /// then be read from null.
        /// </summary>
        public int rate(int gameId)
        {
            return stat(gameId).m_rate;
        }

        /// <summary>
        /// Game 67 uses thresholds of 400, 6000 and 12000; every other game uses 50, 150 and 350.
        /// For example, a rate of 7000 in game 67 gives 2 stars, and a rate of 200 in any other
        /// game also gives 2.
        /// </summary>
        public int rateStar(int gameId)
        {
            int rateValue = rate(gameId);
            if (gameId == 67)
            {
                if (rateValue >= 400 && rateValue < 6000)
                    return 1;
                if (rateValue >= 6000 && rateValue < 12000)
                    return 2;
                if (rateValue >= 12000)
                    return 3;
            }
            else
            {
                if (rateValue >= 50 && rateValue < 150)
                    return 1;
                if (rateValue >= 150 && rateValue < 350)
                    return 2;
                if (rateValue >= 350)
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Returns the cached stat for a game, or creates one with LGMUserStat.lgStat and caches it
        /// on first request. The key is checked first, so Hashtable.Add never sees a duplicate.
        /// Going through the m_statList getter creates the table on demand without stamping
        /// dataStatList.
        /// </summary>
        public LGMUserStat stat(int gameId)
        {
            if (gameId < 1)
                return null;

            LGMUserStat retStat;
            if (!m_statList.ContainsKey(gameId))
            {
                retStat = LGMUserStat.lgStat(gameId);
                m_statList.Add(gameId, retStat);
            }
            else
            {
                retStat = (LGMUserStat)m_statList[gameId];
            }
            return retStat;
        }

        /// <summary>
        /// Each bundle is checked in two passes. The first requires every member to have been set
        /// at least once, since the constructor puts -1 in those slots. The second requires that no
        /// member has expired, meaning update + life must be at least now. Example: update 1000,
        /// life 300000, now 250000 is fresh; now 302000 is stale. A lifetime of 0, used for the
        /// signed-in user, stays fresh only while now has not passed the stamp.
        /// </summary>
        public bool isValid(int data)
        {
            // The short bundle is the nick plus the game, stat, photo, gift and award counts.
            if (data == dataShort)
            {
                if (m_update[dataNick] <= 0)
                    return false;
                if (m_update[dataGameCount] <= 0)
                    return false;
                if (m_update[dataStatCount] <= 0)
                    return false;
                if (m_update[dataPhotoCount] <= 0)
                    return false;
                if (m_update[dataGiftCount] <= 0)
                    return false;
                if (m_update[dataAwardCount] <= 0)
                    return false;

                if (m_update[dataNick] + m_life[dataNick] < LGApplication.now())
                    return false;
                if (m_update[dataGameCount] + m_life[dataGameCount] < LGApplication.now())
                    return false;
                if (m_update[dataStatCount] + m_life[dataStatCount] < LGApplication.now())
                    return false;
                if (m_update[dataPhotoCount] + m_life[dataPhotoCount] < LGApplication.now())
                    return false;
                if (m_update[dataGiftCount] + m_life[dataGiftCount] < LGApplication.now())
                    return false;
                if (m_update[dataAwardCount] + m_life[dataAwardCount] < LGApplication.now())
                    return false;

                return true;
            }
            else if (data == dataMinimal)
            {
                if (m_update[dataNick] <= 0)
                    return false;
                if (m_update[dataStatus] <= 0)
                    return false;
                if (m_update[dataAvatar] <= 0)
                    return false;
                if (m_update[dataGender] <= 0)
                    return false;
                if (m_update[dataOnline] <= 0)
                    return false;
                if (m_update[dataBirthday] <= 0)
                    return false;
                if (m_update[dataColor] <= 0)
                    return false;
                if (m_update[dataCountry] <= 0)
                    return false;
                if (m_update[dataCountryGeo] <= 0)
                    return false;
                if (m_update[dataLanguage] <= 0)
                    return false;
                if (m_update[dataLanguageGeo] <= 0)
                    return false;
                if (m_update[dataProjectAuth] <= 0)
                    return false;
                if (m_update[dataRating] <= 0)
                    return false;

                if (m_update[dataNick] + m_life[dataNick] < LGApplication.now())
                    return false;
                if (m_update[dataStatus] + m_life[dataStatus] < LGApplication.now())
                    return false;
                if (m_update[dataAvatar] + m_life[dataAvatar] < LGApplication.now())
                    return false;
                if (m_update[dataGender] + m_life[dataGender] < LGApplication.now())
                    return false;
                if (m_update[dataOnline] + m_life[dataOnline] < LGApplication.now())
                    return false;
                if (m_update[dataBirthday] + m_life[dataBirthday] < LGApplication.now())
                    return false;
                if (m_update[dataColor] + m_life[dataColor] < LGApplication.now())
                    return false;
                if (m_update[dataCountry] + m_life[dataCountry] < LGApplication.now())
                    return false;
                if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < LGApplication.now())
                    return false;
                if (m_update[dataLanguage] + m_life[dataLanguage] < LGApplication.now())
                    return false;
                if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < LGApplication.now())
                    return false;
                if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < LGApplication.now())
                    return false;
                if (m_update[dataRating] + m_life[dataRating] < LGApplication.now())
                    return false;

                return true;
            }
            else if (data == dataCommon)
            {
                if (m_update[dataNick] <= 0)
                    return false;
                if (m_update[dataStatus] <= 0)
                    return false;
                if (m_update[dataAvatar] <= 0)
                    return false;
                if (m_update[dataGender] <= 0)
                    return false;
                if (m_update[dataOnline] <= 0)
                    return false;
                if (m_update[dataBirthday] <= 0)
                    return false;
                if (m_update[dataColor] <= 0)
                    return false;
                if (m_update[dataCountry] <= 0)
                    return false;
                if (m_update[dataCountryGeo] <= 0)
                    return false;
                if (m_update[dataCity] <= 0)
                    return false;
                if (m_update[dataCityGeo] <= 0)
                    return false;
                if (m_update[dataLanguage] <= 0)
                    return false;
                if (m_update[dataLanguageGeo] <= 0)
                    return false;
                if (m_update[dataProjectAuth] <= 0)
                    return false;
                if (m_update[dataRating] <= 0)
                    return false;
                if (m_update[dataRelation] <= 0)
                    return false;
                if (m_update[dataEnterFirst] <= 0)
                    return false;
                if (m_update[dataEnterLast] <= 0)
                    return false;

                if (m_update[dataNick] + m_life[dataNick] < LGApplication.now())
                    return false;
                if (m_update[dataStatus] + m_life[dataStatus] < LGApplication.now())
                    return false;
                if (m_update[dataAvatar] + m_life[dataAvatar] < LGApplication.now())
                    return false;
                if (m_update[dataGender] + m_life[dataGender] < LGApplication.now())
                    return false;
                if (m_update[dataOnline] + m_life[dataOnline] < LGApplication.now())
                    return false;
                if (m_update[dataBirthday] + m_life[dataBirthday] < LGApplication.now())
                    return false;
                if (m_update[dataColor] + m_life[dataColor] < LGApplication.now())
                    return false;
                if (m_update[dataCountry] + m_life[dataCountry] < LGApplication.now())
                    return false;
                if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < LGApplication.now())
                    return false;
                if (m_update[dataCity] + m_life[dataCity] < LGApplication.now())
                    return false;
                if (m_update[dataCityGeo] + m_life[dataCityGeo] < LGApplication.now())
                    return false;
                if (m_update[dataLanguage] + m_life[dataLanguage] < LGApplication.now())
                    return false;
                if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < LGApplication.now())
                    return false;
                if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < LGApplication.now())
                    return false;
                if (m_update[dataRating] + m_life[dataRating] < LGApplication.now())
                    return false;
                if (m_update[dataRelation] + m_life[dataRelation] < LGApplication.now())
                    return false;
                if (m_update[dataEnterFirst] + m_life[dataEnterFirst] < LGApplication.now())
                    return false;
                if (m_update[dataEnterLast] + m_life[dataEnterLast] < LGApplication.now())
                    return false;

                return true;
            }
            else if (data == dataPersonal)
            {
                if (m_update[dataName] <= 0)
                    return false;
                if (m_update[dataHobby] <= 0)
                    return false;
                if (m_update[dataCredo] <= 0)
                    return false;
                if (m_update[dataMeet] <= 0)
                    return false;

                if (m_update[dataName] + m_life[dataName] < LGApplication.now())
                    return false;
                if (m_update[dataHobby] + m_life[dataHobby] < LGApplication.now())
                    return false;
                if (m_update[dataCredo] + m_life[dataCredo] < LGApplication.now())
                    return false;
                if (m_update[dataMeet] + m_life[dataMeet] < LGApplication.now())
                    return false;

                return true;
            }
            else
            {
                // Any other value is read as one field code. Values outside 0 to 46 make the List
                // indexer throw ArgumentOutOfRangeException.
                long update = m_update[data];
                long life = m_life[data];

                if (update <= 0)
                    return false;
                return update + life >= LGApplication.now();
            }
        }

        public void priseAdd(LGMPrise p)
        {
        }

        public void presentAdd(LGMGift p)
        {
        }

        /// <summary>
        /// Links the award back to this user even if it is a duplicate. A null list is created on
        /// demand. Contains decides equality, and a match causes no insert and no event. Insert
        /// throws if i is greater than the current list size.
        /// </summary>
        public void awardAdd(LGMUserAward award, int i, bool list)
        {
            award.m_userTo = this;
            if (m_awardList == null)
                m_awardList = new List<LGMUserAward>();
            if (!m_awardList.Contains(award))
            {
                m_awardList.Insert(i, award);
                // When adding one award (list false) and the known total is larger than what is
                // loaded, the total is incremented: a total of 10 with 3 loaded becomes 11 after
                // the fourth is inserted. In every other case the total is set to the list size.
                // The count setter stamps dataAwardCount either way.
                if (m_awardCount > m_awardList.Count && !list)
                    m_awardCount++;
                else
                    m_awardCount = m_awardList.Count;

                // While a list is being filled (list true), no event fires for each item, so the
                // caller sends its own event when done.
                if (!list)            
                    eventSend(eventAwardList, this);
            }
        }

        /// <summary>
        /// Works like awardAdd with one difference: when m_giftList is null, nothing is inserted
        /// and no event fires, though g.m_userTo has already been set. The list must be assigned
        /// first, through m_giftList, which stamps dataGiftList.
        /// </summary>
        public void giftAdd(LGMUserGift g, int at, bool list)
        {
            g.m_userTo = this;
            if (m_giftList == null)
                return;
            if (!m_giftList.Contains(g))
            {
                m_giftList.Insert(at, g);
                if (m_giftCount > m_giftList.Count && !list)
                    m_giftCount++;
                else
                    m_giftCount = m_giftList.Count;

                if (!list)          
                    eventSend(eventGiftList, this);
            }
        }

        /// <summary>
        /// Photo changes are announced under this name, not under eventPhotoList. Listeners for the
        /// album have to subscribe to this string.
        /// </summary>
        public string eventAlbumName()
        {
            return "user/info/photo_list/" + m_id;
        }

        /// <summary>
        /// Appends the photo to the end of the list. The count and event rules are the same as in
        /// awardAdd. The argument is returned whether or not it was already present.
        /// </summary>
        public LGMUserPhoto photoAdd(LGMUserPhoto photo, bool list)
        {
            photo.m_user = this;
            
            if (m_photoList == null)
                m_photoList = new List<LGMUserPhoto>();
            if (!m_photoList.Contains(photo))
            {
                m_photoList.Add(photo);
                if (m_photoCount > m_photoList.Count && !list)
                    m_photoCount++;
                else
                    m_photoCount = m_photoList.Count;

                if (!list)
                    eventSend(eventAlbumName(), this);
            }
            return photo;
        }

        /// <summary>
        /// Same as the appending overload, but inserts at index i, which must not exceed the
        /// current list size.
        /// </summary>
        public LGMUserPhoto photoAdd(LGMUserPhoto photo, int i, bool list)
        {
            photo.m_user = this;
            
            if (m_photoList == null)
                m_photoList = new List<LGMUserPhoto>();
            if (!m_photoList.Contains(photo))
            {
                m_photoList.Insert(i, photo);
                if (m_photoCount > m_photoList.Count && !list)
                    m_photoCount++;
                else
                    m_photoCount = m_photoList.Count;

                if (!list)
                    eventSend(eventAlbumName(), this);
            }
            return photo;
        }

        /// <summary>
        /// Expects m_photoList to be non-null; it is not created here. A photo not found in the
        /// list leaves everything unchanged and sends no event.
        /// </summary>
        public LGMUserPhoto photoDel(LGMUserPhoto photo, bool list)
        {
            if (m_photoList.Contains(photo))
            {
                m_photoList.Remove(photo);
                // The total drops by one but never below 0. It is not reset to the list size, so
                // it can still count photos that were never loaded.
                m_photoCount = m_photoCount > 0 ? m_photoCount - 1 : 0;

                if (!list)
                    eventSend(eventAlbumName(), this);
            }
            return photo;
        }

        /// <summary>
        /// The plain setters follow one pattern: stamp the field's slot in m_update, then store the
        /// value. That stamp is what isValid reads.
        /// </summary>
        public string m_enterFirst
        {
            get { return _m_enterFirst; }
            set { m_update[dataEnterFirst] = LGApplication.now(); _m_enterFirst = value; }
        }

        public string m_enterLast
        {
            get { return _m_enterLast; }
            // For the signed-in user the value is also saved to "userData/last". Calling lgMe here
            // can create and register that user if they are not in storage yet.
            set 
            { 
                m_update[dataEnterLast] = LGApplication.now(); 
                _m_enterLast = value;
                if (m_id == lgMe().m_id)
                {
                    LGFileString fs = new LGFileString();
                    fs.contentStringSet(_m_enterLast);
                    fs.save("userData/last");
                }
            }
        }

        public string m_login
        {
            get { return _m_login; }
            // Like m_enterLast, this saves to "userData/login" only when this is the signed-in
            // user.
            set 
            { 
                m_update[dataLogin] = LGApplication.now(); 
                _m_login = value;
                if (m_id == lgMe().m_id)
                {
                    LGFileString fs = new LGFileString();
                    fs.contentStringSet(_m_login);
                    fs.save("userData/login");
                }
            }
        }

        public string m_password
        {
            get { return _m_password; }
            // The password is stamped but, unlike login and nick, never written to a file.
            set
            {
                m_update[dataPassword] = LGApplication.now();
                _m_password = value;
            }
        }

        public string m_nick
        {
            get { return _m_nick; }
            // The nick is saved to "userData/nick" only for the signed-in user.
            set 
            { 
                m_update[dataNick] = LGApplication.now(); 
                _m_nick = value;
                if (m_id == lgMe().m_id)
                {
                    LGFileString fs = new LGFileString();
                    fs.contentStringSet(_m_nick);
                    fs.save("userData/nick");
                }
            }
        }

        public string m_color
        {
            get { return _m_color; }
            set { m_update[dataColor] = LGApplication.now(); _m_color = value; }
        }

        public int m_avatar
        {
            get { return _m_avatar; }
            // Assigning the avatar number also rebuilds both URLs. The two URL setters ignore the
            // value they are given and compute their own. _m_avatar is stored first so that the
            // download setter reads the new number.
            set
            {
                m_update[dataAvatar] = LGApplication.now();
                _m_avatar = value;
                m_avatarUrlUpload = _m_avatar.ToString();
                m_avatarUrlDownload = _m_avatar.ToString();
            }
        }

        public string m_avatarUrlDownload
        {
            get { return _m_avatarUrlDownload; }
            // A non-zero avatar number selects a built-in image, with separate phone and tablet
            // paths decided by isPhone. Zero selects the user's own photo by id.
            set
            {
                m_update[dataAvatar] = LGApplication.now();                
                string str = String.Empty;
                if (m_avatar != 0)
                {
                    if (LGApplication.app().isPhone())
                        str = "http://img.gameportal.example/apple/avatar/iphone@2x/a" + m_avatar + "@2x~iphone.png";
                    else
                        str = "http://img.gameportal.example/apple/avatar/ipad@2x/a" + m_avatar + "@2x~ipad.png";
                }
                else
                {
                    // The folder is the last two digits of the id, and the file name is the id
                    // padded to six digits: id 123456 gives "56/123456.jpg", and id 42 gives
                    // "42/000042.jpg".
                    int folder = m_id % 100;
                    int photomid = m_id;
                    str = "http://img.gameportal.example/photos/" + folder.ToString("00") + "/" + photomid.ToString("000000") + ".jpg";                  
                }
                
                _m_avatarUrlDownload = str;
            }
        }

        public string m_avatarUrlUpload
        {
            get { return _m_avatarUrlUpload; }
            // Only the signed-in user gets an upload URL, and it includes the session key. For
            // anyone else the URL is empty, whatever value was assigned.
            set
            {
                m_update[dataAvatar] = LGApplication.now();

                string str = String.Empty;
                if (isMe())
                    str = "https://img.gameportal.example/tools/photo.php?SetPhoto&key=" + LGApplication.app().session().key() + "&type=0";
                else
                    str = String.Empty;

                _m_avatarUrlUpload = str;
            }
        }

        /// <summary>
        /// This property is read-only in effect. The image changes only through the backing field,
        /// in onAvatarDownload and avatarUpload.
        /// </summary>
        public LGImage m_avatarImage
        {
            get { return _m_avatarImage; }
            set
            {
                throw new Exception("try to set avatar image");
            }
        }

        /// <summary>
        /// Reuses the cached image when the avatar has been set, the image was stamped at or after
        /// the avatar, and an image is held. In that case the event fires at once, without a
        /// request. Otherwise it fetches from the download URL, and onAvatarDownload finishes the
        /// job.
        /// </summary>
        public void avatarDownload()
        {
            if (m_update[dataAvatar] > 0 && m_update[dataAvatar] <= m_update[dataAvatarImage] && _m_avatarImage != null)
            {
                eventSend(eventAvatarDownloaded, this);
                return;
            }            
            LGImage image = new LGImage();
            image.fromHttp(_m_avatarUrlDownload, onAvatarDownload);
        }

        void onAvatarDownload(LGEvent e)
        {
            // The image time is stamped even when the request fails. The empty image stored on
            // failure can then satisfy the cache check in avatarDownload, as long as imageEmpty
            // returns an object and the avatar has not been stamped again.
            m_update[dataAvatarImage] = LGApplication.now();
            if (e.isError())
            {
                _m_avatarImage = LGImage.imageEmpty();
                eventSend(eventAvatarDownloaded, this, e.m_error);
                return;
            }
            // The downloaded image arrives in e.m_data. The LGImage created in avatarDownload is
            // not kept.
            _m_avatarImage = e.m_data as LGImage;

            // Only the signed-in user's avatar is saved to "userData/avatar.png".
            if (isMe())
            {
                LGFileImage fi = new LGFileImage();
                fi.contentImageSet(_m_avatarImage.image());
                fi.save("userData/avatar.png");
            }

            eventSend(eventAvatarDownloaded, this);
        }

        /// <summary>
        /// The new image replaces the cached one before the upload starts. A null image sends the
        /// uploaded event with error code 1 and makes no request. For users other than the
        /// signed-in one the upload URL is empty.
        /// </summary>
        public void avatarUpload(LGImage img)
        {
            _m_avatarImage = img;
            if (_m_avatarImage == null)
            {
                eventSend(eventAvatarUploaded, this, 1);
                return;
            }
            _m_avatarImage.toHttp(m_avatarUrlUpload, onAvatarUpload, false);
        }

        void onAvatarUpload(LGEvent e)
        {
            logMsg("LGMUSER ON TO HTTP !!!!!!!!!!!!!!!!!!");

            // On failure the locally replaced image is kept and the error is passed on in the
            // event. dataAvatarImage is not stamped on either path.
            if (e.isError())
            {   
                eventSend(eventAvatarUploaded, this, e.m_error);
                return;
            }
            if (isMe())
            {
                LGFileImage fi = new LGFileImage();
                fi.contentImageSet(_m_avatarImage.image());
                fi.save("userData/avatar.png");
            }
            eventSend(eventAvatarUploaded, this);
        }

        public int m_relation
        {
            get { return _m_relation; }
            set{
                m_update[dataRelation] = LGApplication.now();
                _m_relation = value;
            }
        }

        /// <summary>
        /// Unlike most setters, this one does not stamp m_update. No data code exists for it, so
        /// isValid cannot report on it.
        /// </summary>
        public bool m_ignore
        {
            get { return _m_ignore; }
            set{                
                _m_ignore = value;
            }
        }

        public bool m_notify
        {
            get { return _m_notify; }
            set{
                m_update[dataNotify] = LGApplication.now();
                _m_notify = value;
            }
        }

        public int m_status
        {
            get { return _m_status; }
            set{
                m_update[dataStatus] = LGApplication.now();
                _m_status = value;
            }
        }

        public bool m_online
        {
            get { return _m_online; }
            set{
                m_update[dataOnline] = LGApplication.now();
                _m_online = value;
            }
        }

        public int m_rating
        {
            get { return _m_rating; }
            // Setting the rating resets the level, next level and progress to 0, then derives them
            // from the thresholds below. All three are stamped under dataRating.
            set{
                m_update[dataRating] = LGApplication.now();
                _m_rating = value;

                m_update[dataRating] = LGApplication.now();
                _m_level = 0;

                m_update[dataRating] = LGApplication.now();
                _m_levelNext = 0;

                m_update[dataRating] = LGApplication.now();
                _m_levelNextProgress = 0;
          

                int[] ratingRange = new int[] { 0,
                    30,
                    200,
                    500,
                    1000,
                    5000,
                    10000,
                    20000,
                    50000,
                    100000,
                    150000,
                    200000,
                    250000,
                    300000,
                    350000,
                    400000,
                    450000,
                    500000,
                    550000,
                    600000,
                    650000,
                    700000,
                    750000,
                    800000,
                    850000,
                    900000,
                    950000,
                    1000000,
                    1050000,
                    1100000,
                    1150000
                };

                // Scans from the highest threshold down, and the first one the rating reaches is
                // the level. A rating of 700 stops at index 3 (500), so the level is 3 and the
                // next level is 4. A negative rating matches no threshold, so all three values
                // stay 0.
                for (int i = 30; i >= 0; i--)
                {
                    if (_m_rating >= ratingRange[i])
                    {
                        _m_level = i;
                        _m_levelNext = _m_level < 30 ? _m_level + 1 : _m_level;
                        if (i + 1 <= 30)
                        {
                            // Integer percent of the way to the next threshold. For 700: 100 - 100
                            // * (1000 - 700) / (1000 - 500) = 100 - 60 = 40. A rating of 29 gives
                            // 100 - 100 / 30 = 97. At level 30 there is no next threshold, so
                            // progress is 0.
                            _m_levelNextProgress = 100 - 100 * (ratingRange[i + 1] - _m_rating) / (ratingRange[i + 1] - ratingRange[i]);
                        }
                        else
                        {
                            _m_levelNextProgress = 0;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The setters of these three properties ignore assignments. The values change only through
        /// m_rating.
        /// </summary>
        public int m_level
        {
            get { return _m_level; }
            set
            {
            }
        }

        public int m_levelNext
        {
            get { return _m_levelNext; }
            set
            {
            }
        }

        public int m_levelNextProgress
        {
            get { return _m_levelNextProgress; }
            set
            {
            }
        }

        public int m_gender
        {
            get { return _m_gender; }
            set
            {
                m_update[dataGender] = LGApplication.now();
                // Values outside 1 to 3 are stored as 3: 0 becomes 3, and 5 becomes 3.
                _m_gender = value < 1 || value > 3 ? 3 : value;
            }
        }

        public string m_birthday
        {
            get { return _m_birthday; }
            set
            {
                    m_update[dataBirthday] = LGApplication.now();
                    _m_birthday = value;
            }
        }

        public int m_language
        {
            get { return _m_language; }
            set
            {
                m_update[dataLanguage] = LGApplication.now();
                _m_language = value;
            }
        }

        public int m_languageGeo
        {
            get { return _m_languageGeo; }
            set
            {
                m_update[dataLanguageGeo] = LGApplication.now();
                _m_languageGeo = value;
            }
        }

        public int m_country
        {
            get { return _m_country; }
            set
            {
                m_update[dataCountry] = LGApplication.now();
                _m_country = value;
            }
        }

        public int m_countryGeo
        {
            get { return _m_countryGeo; }
            set
            {
                m_update[dataCountryGeo] = LGApplication.now();
                _m_countryGeo = value;
            }
        }

        public int m_cityGeo
        {
            get { return _m_cityGeo; }
            set
            {
                m_update[dataCityGeo] = LGApplication.now();
                _m_cityGeo = value;
            }
        }

        /// <summary>
        /// Not stamped, because no data code exists for the city name.
        /// </summary>
        public string m_cityGeoName
        {
            get { return _m_cityGeoName; }
            set
            {            
                _m_cityGeoName = value;
            }
        }
        
        public int m_projectReg
        {
            get { return _m_projectReg; }
            set
            {
                m_update[dataProjectReg] = LGApplication.now();
                _m_projectReg = value;
            }
        }

        public int m_projectAuth
        {
            get { return _m_projectAuth; }
            set
            {
                m_update[dataProjectAuth] = LGApplication.now();
                _m_projectAuth = value;
            }
        }

        /// <summary>
        /// These counts feed the short bundle in isValid, and the add and delete methods update
        /// them through these setters.
        /// </summary>
        public int m_awardCount
        {
            get { return _m_awardCount; }
            set { m_update[dataAwardCount] = LGApplication.now(); _m_awardCount = value; }
        }

        public int m_gameCount
        {
            get { return _m_gameCount; }
            set{m_update[dataGameCount] = LGApplication.now(); _m_gameCount = value; }
        }

        public int m_giftCount
        {
            get { return _m_giftCount; }
            set{m_update[dataGiftCount] = LGApplication.now(); _m_giftCount = value; }
        }

        public int m_photoCount
        {
            get { return _m_photoCount; }
            set{m_update[dataPhotoCount] = LGApplication.now(); _m_photoCount = value; }
        }

        public int m_statCount
        {
            get { return _m_statCount; }
            set{m_update[dataStatCount] = LGApplication.now(); _m_statCount = value; }
        }

        public string m_name
        {
            get { return _m_name; }
            set{m_update[dataName] = LGApplication.now(); _m_name = value; }
        }

        public string m_city
        {
            get { return _m_city; }
            set{m_update[dataCity] = LGApplication.now(); _m_city = value; }
        }

        public string m_hobby
        {
            get { return _m_hobby; }
            set{m_update[dataHobby] = LGApplication.now(); _m_hobby = value; }
        }

        public string m_credo
        {
            get { return _m_credo; }
            set{m_update[dataCredo] = LGApplication.now(); _m_credo = value; }
        }

        public string m_meet
        {
            get { return _m_meet; }
            set{m_update[dataMeet] = LGApplication.now(); _m_meet = value; }
        }

        public string m_location
        {
            get { return _m_location; }
            set
            {
                m_update[dataLocation] = LGApplication.now();
                _m_location = value;
            }
        }

        /// <summary>
        /// Only replacing a whole list stamps it. Adding items with awardAdd, giftAdd or photoAdd
        /// stamps the matching count, not the list.
        /// </summary>
        public List<LGMUserAward> m_awardList
        {
            get { return _m_awardList; }
            set{m_update[dataAwardList] = LGApplication.now(); _m_awardList = value; }
        }

        public List<LGMUserGift> m_giftList
        {
            get { return _m_giftList; }
            set{m_update[dataGiftList] = LGApplication.now(); _m_giftList = value; }
        }

        public List<LGMGift> m_presentList
        {
            get { return _m_presentList; }
            set{m_update[dataPresentList] = LGApplication.now(); _m_presentList = value; }
        }

        public List<LGMPrise> m_priseList
        {
            get { return _m_priseList; }
            set{m_update[dataPriseList] = LGApplication.now(); _m_priseList = value; }
        }

        public List<LGMUserPhoto> m_photoList
        {
            get { return _m_photoList; }
            set{m_update[dataPhotoList] = LGApplication.now(); _m_photoList = value; }
        }

        /// <summary>
        /// The getter creates an empty table on first read without stamping it. Only assigning a
        /// table stamps dataStatList.
        /// </summary>
        public Hashtable m_statList
        {
            get { if (_m_statList == null) _m_statList = new Hashtable(); return _m_statList; }
            set{m_update[dataStatList] = LGApplication.now(); _m_statList = value; }
        }

        #region __protected_fields
        /// <summary>
        /// Set only when lgMe or lgUser creates the user; it stays null in any other case. The
        /// query methods reach storage through LGApplication rather than through this field.
        /// </summary>
        protected LGStorage   m_storage      = null;
		/// <summary>
		/// Lifetime of each field, indexed by data code, added to its stamp in isValid.
		/// </summary>
		protected List<long> m_life;
		/// <summary>
		/// Time each field was last set, indexed by data code. The value -1 means it has never been
		/// set since construction.
		/// </summary>
		protected List<long> m_update;
        protected string    _m_enterFirst   = null;
        protected string    _m_enterLast    = null;
        protected string    _m_login        = null;
        protected string    _m_password     = null;
        protected string    _m_nick         = null;
        protected string    _m_color;
        protected int       _m_avatar;
        protected string    _m_avatarUrlDownload;
        protected string    _m_avatarUrlUpload;
        protected LGImage   _m_avatarImage  = null;
        protected int       _m_relation;
        protected bool      _m_ignore;
        protected bool      _m_notify;
        protected int       _m_status;
        protected bool      _m_online;
        protected int       _m_rating;
        protected int       _m_level;
        protected int       _m_levelNext;
        protected int       _m_levelNextProgress;
        protected int       _m_gender;
        protected string    _m_birthday;
        protected int       _m_language;
        protected int       _m_languageGeo;
        protected int       _m_country;
        protected int       _m_countryGeo;
        protected int       _m_cityGeo;
        protected string    _m_cityGeoName;
        protected int _m_projectReg;
        protected int _m_projectAuth;
        protected int _m_awardCount;
        protected int _m_gameCount;
        protected int _m_giftCount;
        protected int _m_photoCount;
        protected int _m_statCount;
        protected string    _m_name;
        protected string    _m_city;
        protected string    _m_hobby;
        protected string    _m_credo;
        protected string    _m_meet;
        protected string    _m_location;
        protected List<LGMUserAward> _m_awardList;
        protected List<LGMUserGift> _m_giftList;
        protected List<LGMGift> _m_presentList;
        protected List<LGMPrise> _m_priseList;
        protected List<LGMUserPhoto> _m_photoList;
        protected Hashtable _m_statList;

        /// <summary>
        /// Both lists must be filled before any setter runs, because every setter writes into
        /// m_update. Each list is created with capacity dataCount and then padded with zeros, so
        /// every code can be indexed.
        /// </summary>
        protected LGMUser(int id)
            : base(id)
        {
            m_life = new List<long>(dataCount);
            for (int i = 0; i < dataCount; ++i)
                m_life.Add(0);
            // isMe is read once, here. The signed-in user gets a lifetime of 0 and everyone else
            // gets 300000, which is five minutes if now() counts milliseconds. A later change of
            // session does not change these lifetimes.
            m_life[dataAvatar] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataAvatarImage] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataAwardCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataAwardList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataBirthday] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataCity] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataCityGeo] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataCredo] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataColor] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataCountry] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataCountryGeo] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataEnterFirst] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataEnterLast] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataGameCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataGameList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataHobby] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataGender] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataGiftCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataGiftList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataHobby] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataLanguage] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataLanguageGeo] = isMe() ? 0 : 5 * 60 * 1000;
            // Location expires much sooner than the other fields: 10000, or ten seconds in the
            // same units.
            m_life[dataLocation] = isMe() ? 0 : 10 * 1000;
            m_life[dataMeet] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataName] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataNick] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataNotify] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataOnline] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPassword] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPhotoCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPhotoList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPresentCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPresentList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPriseCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataPriseList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataProjectAuth] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataProjectReg] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataRating] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataRelation] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataStatCount] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataStatList] = isMe() ? 0 : 5 * 60 * 1000;
            m_life[dataStatus] = isMe() ? 0 : 5 * 60 * 1000;

            // Marks every field as never set, so the first pass of isValid fails for any bundle
            // until the fields are assigned.
            m_update = new List<long>(dataCount);
            for (int i = 0; i < dataCount; ++i)
                m_update.Add(0);
            m_update[dataAvatar] = -1;
            m_update[dataAvatarImage] = -1;
            m_update[dataAwardCount] = -1;
            m_update[dataAwardList] = -1;
            m_update[dataBirthday] = -1;
            m_update[dataCity] = -1;
            m_update[dataCityGeo] = -1;
            m_update[dataCredo] = -1;
            m_update[dataColor] = -1;
            m_update[dataCountry] = -1;
            m_update[dataCountryGeo] = -1;
            m_update[dataEnterFirst] = -1;
            m_update[dataEnterLast] = -1;
            m_update[dataGameCount] = -1;
            m_update[dataGameList] = -1;
            m_update[dataGender] = -1;
            m_update[dataGiftCount] = -1;
            m_update[dataGiftList] = -1;
            m_update[dataHobby] = -1;
            m_update[dataLanguage] = -1;
            m_update[dataLanguageGeo] = -1;
            m_update[dataLocation] = -1;
            m_update[dataMeet] = -1;
            m_update[dataName] = -1;
            m_update[dataNick] = -1;
            m_update[dataNotify] = -1;
            m_update[dataOnline] = -1;
            m_update[dataPassword] = -1;
            m_update[dataPhotoCount] = -1;
            m_update[dataPhotoList] = -1;
            m_update[dataPresentCount] = -1;
            m_update[dataPresentList] = -1;
            m_update[dataPriseCount] = -1;
            m_update[dataPriseList] = -1;
            m_update[dataProjectAuth] = -1;
            m_update[dataProjectReg] = -1;
            m_update[dataRating] = -1;
            m_update[dataRelation] = -1;
            m_update[dataStatCount] = -1;
            m_update[dataStatList] = -1;
            m_update[dataStatus] = -1;


            _m_enterFirst = null;
            _m_enterLast = null;
            _m_login = null;
            _m_password = null;
            _m_nick = null;
            _m_avatarImage = null;
        }

        /// <summary>
        /// Goes through the m_rating setter, so the level, next level and progress are derived
        /// again.
        /// </summary>
        public void setRating(int rating)
        {
            m_rating = rating;
        }


        /// <summary>
        /// Each query passes this user's id to the application storage and asks for the named
        /// bundle. This class does not wait for a result.
        /// </summary>
        public void queryMinimal()
        {
            LGApplication.app().storage().userMinimal(m_id);
        }

        public void queryShort()
        {
             LGApplication.app().storage().userShort(m_id);
        }

        public void queryCommon()
        {
            LGApplication.app().storage().userCommon(m_id);
        }

        public void queryStat()
        {
            LGApplication.app().storage().userStat(m_id);
        }
        #endregion
    }
}
