/*
 * Wraps a numeric error code in an LGMObject id and lists the known codes as static long fields
 * grouped by area. The range marks the area: 10xxx sessions, 11xxx users, 12xxx bank, 13xxx album,
 * 15xxx Game Center, 2000x table and server errors. The seven-digit 9001xxx, 9002xxx, 9011xxx and
 * 9100xxx values cover game, turn and offer, voting and start errors.
 */
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models 
{
	public class LGMError : LGMObject
	{
		
		/// <summary>
		/// The base constructor leaves m_index empty, and this assignment sets it back to "0", so a
		/// new error has m_id 0 and m_index "0".
		/// </summary>
		public LGMError()
	    {
			m_id = (int)errorNone;
		}

		/// <summary>
		/// Stores the code as given; any int is accepted, whether it is listed below or not.
		/// </summary>
		public LGMError(int eid)
		{
			m_id = eid;
		}
		
		/// <summary>
		/// The cast keeps the low 32 bits, and every code listed here, up to 9100002, fits in an
		/// int, so none of them changes.
		/// </summary>
		public LGMError(long eid)
		{
			m_id = (int)eid;
		}
		
		/// <summary>
		/// These are mutable static fields rather than constants, so they cannot serve as switch
		/// case labels.
		/// </summary>
		public static long errorNone = 0;
		public static long errorUnknown = 1;
		
		// sessions
		public static long errorSessionRequestTimeout = 10001;
		public static long errorSessionPacketLost = 10002;
		public static long errorSessionConnectionLost = 10003;
		public static long errorUserBlock = 10004;
		public static long errorUserKill = 10005;
		public static long errorUserDrop = 10006;
		public static long errorSessionEmergency = 10007;
		public static long errorSessionVersion = 10008;
		
		// users
		public static long errorUserPasswordRemind = 11001;
		public static long errorUserLogon = 11002;
		public static long errorUserLogout = 11003;
		public static long errorUserRegister = 11004;
		public static long errorUserChatBan = 11005;
		public static long errorUserProfileLoad = 11006;
		public static long errorUserProfileSave = 11007;
		public static long errorUserSystem = 11008;
		public static long errorUserConnection = 11009;
		/// <summary>
		/// errorUserAvatarChange and errorUserPermission both hold 10000, outside the 11001 to
		/// 11009 user run, so comparing a code cannot tell these two apart.
		/// </summary>
		public static long errorUserAvatarChange = 10000;
		public static long errorUserPermission = 10000;
		
		// bank
		public static long errorBankgetList = 12001;
		public static long errorBankgetListOffline = 12002;
		
		// album
		public static long errorAlbumUpload = 13001;

		// game center errors
		public static long errorGameCenterUnknown           = 15000;
		/// <summary>
		/// Game Center codes start at 15000 for an unknown failure and count up from 15001.
		/// </summary>
		public static long errorGameCenterUserCancel        = 15001;
		public static long errorGameCenterDeviceCancel      = 15002;
		public static long errorGameCenterItunesCancel      = 15003;
		public static long errorGameCenterNoPhoto           = 15004;
		public static long errorGameCenterNoFriends         = 15005;
		public static long errorGameCenterForbidden         = 15006;
		public static long errorGameCenterScoreNotSent      = 15007;
		public static long errorGameCenterAchievementNotSent = 15008;
		public static long errorGameCenterNoLeaderBoards    = 15009;
		public static long errorGameCenterNoAchievements    = 15010;
		
		/// <summary>
		/// Table errors use 20001 and 20002, and the next two fields use 20005 and 20008.
		/// </summary>
		public static long errorTableCreate = 20001;
		public static long errorTableJoin = 20002;
		
		public static long errorServerVersionMismatch = 20005;
		public static long errorNotImplementedGame = 20008;
		
		// game
		public static long errorGameUnknown = 9001001;
		/// <summary>
		/// The codes from 9001001 to 9001028 are consecutive, with no gaps.
		/// </summary>
		public static long errorGameNotImplemented = 9001002;
		public static long errorGameUnknownCommand= 9001003;
		public static long errorGamePlayerNull = 9001004;
		public static long errorGameNotEnoughMoney = 9001005;
		public static long errorGameIncorrectGameLogId = 9001006;
		public static long errorGameGameResultSave = 9001007;
		public static long errorGameTurnMakeCommand = 9001008;
		public static long errorGameInitMakeCommand = 9001009;
		public static long errorGameIncorrectReplaceUser = 9001010;
		public static long errorGamePlaceCommand = 9001011;
		public static long errorGameNoEmptyPlaces = 9001012;
		public static long errorGameOccupiedPlace = 9001013;
		public static long errorGameIncorrectPlaceId = 9001014;
		public static long errorGameLeaveWrongPlace = 9001015;
		public static long errorGameNonOccupiedPlace = 9001016;
		public static long errorGameCantLeaveSinglePlace = 9001017;
		public static long errorGameNotYourPlace = 9001018;
		public static long errorGameIncorrectOptions = 9001019;
		public static long errorGameIncorrectConvention = 9001020;
		public static long errorGameWaiterToPlayer = 9001021;
		public static long errorGameWaiterToWatcher = 9001022;
		public static long errorGamePlayerToWatcher = 9001023;
		public static long errorGameWatcherToPlayer = 9001024;
		public static long errorGameNoUsers = 9001025;
		public static long errorGameIncorrectSaveData = 9001026;
		public static long errorGameIncorrectCommand = 9001027;
		public static long errorGameIncorrectVersion = 9001028;

		/// <summary>
		/// The 9002xxx codes are declared out of numeric order: state checks 9002002 to 9002007,
		/// turn checks 9002025 to 9002030, then offers and votes 9002008 to 9002024 and 9002031.
		/// </summary>
		public static long errorGameNotUserWait = 9002002;
		public static long errorGameNotGameWait = 9002003;
		public static long errorGameGameIsNotRunning = 9002004;
		public static long errorGameNotRoundWait = 9002005;
		public static long errorGameNotRoundInit = 9002006;
		public static long errorGameNotRoundRun = 9002007;
		
		public static long errorGameNotYourTurn = 9002025;
		public static long errorGameRemakeTurn = 9002026;
		public static long errorGameOneActionPerTurn = 9002027;
		public static long errorGameTurnCanceled = 9002028;
		public static long errorGameTurnNonTimely = 9002029;
		public static long errorGameConventionAlreadyApplied = 9002030;
		
		/// <summary>
		/// Offer codes come in blocks of four per subject (not offered, multiple, expired,
		/// forbidden), for surrender, draw, exit and finish in turn.
		/// </summary>
		public static long errorGameNotSurrenderOffer = 9002008;
		public static long errorGameMultipleSurrender = 9002009;
		public static long errorGameSurrenderExpired = 9002010;
		public static long errorGameSurrenderForbidden = 9002011;
		public static long errorGameNotDrawOffer = 9002012;
		public static long errorGameMultipleDraw = 9002013;
		public static long errorGameDrawExpired = 9002014;
		public static long errorGameDrawForbidden = 9002015;
		public static long errorGameNotExitOffer = 9002016;
		public static long errorGameMultipleExit = 9002017;
		public static long errorGameExitExpired = 9002018;
		public static long errorGameExitForbidden = 9002019;
		public static long errorGameNotFinishOffer = 9002020;
		public static long errorGameMultipleFinish = 9002021;
		public static long errorGameFinishExpired = 9002022;
		public static long errorGameFinishForbidden = 9002023;
		public static long errorGameSelfDecline = 9002024;
		public static long errorGameCantVote = 9002031;
		
		/// <summary>
		/// Voting codes sit in their own 9011 block, from 9011001 to 9011010.
		/// </summary>
		public static long errorGameVotingIncorrectSuggestion = 9011001;
		public static long errorGameVotingIncorrectSubject = 9011002;
		public static long errorGameVotingAlreadyActivated = 9011003;
		public static long errorGameVotingNotActivated = 9011004;
		public static long errorGameVotingNotInvolved = 9011005;
		public static long errorGameVotingAlreadyVoted = 9011006;
		public static long errorGameVotingTimeIsUp = 9011007;
		public static long errorGameVotingIncorrectVotingType = 9011008;
		public static long errorGameVotingAlreadyClosed = 9011009;
		public static long errorGameVotingNotCreator = 9011010;
		
		
		/// <summary>
		/// The 9100 block holds the two start failures.
		/// </summary>
		public static long errorGameCantBeginGame = 9100001;
		public static long errorGameCantBeginRound = 9100002;
	}
}
