/*
 * Drives Google Play Games Services on Android through a Java plugin object reached over JNI,
 * covering sign-in, achievements, score submission, leaderboard reads and the native UI screens.
 * The constructor creates the plugin instance and a persistent GameObject carrying
 * ValbezoGooglePlayServiceAndroidManager, whose methods receive the Java results and route them
 * back: sign-in and submission through static callbacks on that manager, and leaderboard reads
 * through OnReadRanking here. Each leaderboard read gets a request id and a
 * GooglePlayRankingReaderPage registered under it; when the result arrives, the page copies its
 * rows from the Java buffer, fires the caller's callback and is dropped. The manager's driver and
 * the static Instance both point at the latest instance created.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
    public class UserGameCenterGooglePlayServiceAndroid : IUserGameCenter, IUserSignIn, IUserGameCenterExternalUI, IUserAchievementsExternalUI, IUserLeaderboardsExternalUI
                                                        , IUserAchievementWriter, IUserRankingWriter, IUserRankingReader
    {
        /// <summary>
        /// Null off Android; each JNI method checks it and falls back to an error or a default
        /// result.
        /// </summary>
        private UnityEngine.AndroidJavaObject   _javaInstance   = null;
        private UnityEngine.GameObject          _gameObject     = null;
        /// <summary>
        /// Next id to hand out; it is post-incremented, so the first read uses 0 and the next uses
        /// 1.
        /// </summary>
        private int                             _rankingReaderLastRequestId = 0;

		/// <summary>
		/// Translates the status string at the head of a read-ranking response into a result;
		/// OnReadRanking turns unknown strings into ErrorUnknown.
		/// </summary>
		private Dictionary<string, EUserGameCenterResult> _googlePlayStatusToValbezoResult = new Dictionary<string, EUserGameCenterResult>();
        /// <summary>
        /// Pages waiting for their Java result, keyed by request id; each is removed after its
        /// callback fires.
        /// </summary>
        private Dictionary<int, GooglePlayRankingReaderPage> _rankingReaderPages = new Dictionary<int, GooglePlayRankingReaderPage>();
        public UserGameCenterGooglePlayServiceAndroid()
        {
            // A second construction only logs; the new object still replaces the static instance
            // and the manager's driver.
            if (_instance != null)
            {
                UnityEngine.Debug.LogError("[UserGameCenter] An instance of UserGameCenterGooglePlayServiceAndroid already exists! You are trying to create a new one. There will be bugs!");
            }

            #region STATIC INSTANCE SETTING
            _instance = this;
            #endregion STATIC INSTANCE SETTING

            #region HANDLE CALLBACK RESULT
            _googlePlayStatusToValbezoResult["errorStaleData"]            = EUserGameCenterResult.WarningUsingCachedData;
            _googlePlayStatusToValbezoResult["errorNoNetworkConnection"]  = EUserGameCenterResult.ErrorNoNetworkConnection;
            _googlePlayStatusToValbezoResult["errorLicenceCheckFailed"]   = EUserGameCenterResult.ErrorUnknown;
            _googlePlayStatusToValbezoResult["errorInternalError"]        = EUserGameCenterResult.ErrorUnknown;
            _googlePlayStatusToValbezoResult["errorInvalidLeaderboardId"] = EUserGameCenterResult.ErrorInvalidArgs;
            _googlePlayStatusToValbezoResult["errorNotSignedIn"]          = EUserGameCenterResult.ErrorNotSignedIn;
            _googlePlayStatusToValbezoResult["success"]                   = EUserGameCenterResult.Success;
            #endregion HANDLE CALLBACK RESULT

            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                // Create the Java JNI plugin instance
                using (UnityEngine.AndroidJavaClass unityActivityClass = new UnityEngine.AndroidJavaClass("com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin"))
                {
                    // The plugin's static "instance" method returns its Java object; all later JNI
                    // calls go through that reference.
                    this._javaInstance = unityActivityClass.CallStatic<UnityEngine.AndroidJavaObject>("instance");
                }

                // Create the GameObject to be used to receive Google Play callback.
                this._gameObject = new UnityEngine.GameObject("ValbezoGooglePlayServiceAndroidManager");
                this._gameObject.AddComponent<ValbezoGooglePlayServiceAndroidManager>();
                // Keeps the callback receiver alive across scene loads, so results that arrive
                // after a scene change still find it.
                UnityEngine.GameObject.DontDestroyOnLoad(this._gameObject);

                ValbezoGooglePlayServiceAndroidManager._driver = this; // There must never be multiple instances of UserGameCenterGooglePlayServiceAndroid.

            }
            else
            {
                ValbezoDebug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");

            }
        }
        #region STATIC INSTANCE
        private static UserGameCenterGooglePlayServiceAndroid _instance = null;

        public static UserGameCenterGooglePlayServiceAndroid Instance { get {return _instance; } }
        #endregion STATIC INSTANCE

        public UnityEngine.AndroidJavaObject JavaInstance { get {return this._javaInstance; } }

        public void Initialize(System.Action<EUserGameCenterResult> completionCallback)
        {
            // Only the platform is checked; the plugin was set up in the constructor, so on
            // Android this always reports Success.
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
            {
                ValbezoDebug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return;
            }

            if (completionCallback != null)
            {
                completionCallback(EUserGameCenterResult.Success);
            }
        }
        #region Sign-In

        public bool IsSignedIn()
        {
            if (this._javaInstance != null)
            {
                return this._javaInstance.Call<bool>("isSignedIn");    
            }

            return false;    
        }

        public void SignIn(System.Action<EUserGameCenterResult> completionCallback)
        {
            // The callback is parked on the manager before the JNI call so that
            // ValbezoGooglePlayServiceAndroidManager.OnSignIn can fire it when Java reports back;
            // it is cleared again when the call cannot be made.
            ValbezoGooglePlayServiceAndroidManager._callbackOnSignIn = completionCallback;

            ValbezoDebug.Log("[UserGameCenterGooglePlayServiceAndroid] Calling Java SignIn method ...");
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call signIn");
                this._javaInstance.Call("signIn");
            }
            else if (completionCallback != null)
            {
                ValbezoGooglePlayServiceAndroidManager._callbackOnSignIn = null;
                completionCallback(EUserGameCenterResult.ErrorAborted);
            }
        }

        public void SignOut()
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call signOut");
                this._javaInstance.Call("signOut");
            }
        }

        public string GetPlayerName()
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call getPlayerName");
                return this._javaInstance.Call<string>("getPlayerName");
            }
            return string.Empty;
        }

        #endregion Sign-In
        #region ACHIEVEMENT & RANKING

        public EUserGameCenterResult UnlockAchievement(string achievementId)
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call unlockAchievement");
                this._javaInstance.Call("unlockAchievement", achievementId);
                // Success means only that the request was handed to Java; no result comes back for
                // achievements.
                return EUserGameCenterResult.Success;
            }
            return EUserGameCenterResult.ErrorAborted;
        }

        public void SubmitRanking(string leaderboardId, long score, ERankingAggregation rankingAggregation, System.Action<EUserGameCenterResult> completionCallback)
        {

            // A callback parked on the manager marks a submission in flight, and a second
            // submission is refused with ErrorBusy. A call with a null callback stores null, so it
            // does not block the next submission.
            if (ValbezoGooglePlayServiceAndroidManager._callbackOnSubmitRanking != null)
            {
                ValbezoDebug.LogError("[UserGameCenter] Multiple parallel ranking submission not supported.");
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorBusy);
                }
                return;
            }

            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call submitRanking");
                ValbezoGooglePlayServiceAndroidManager._callbackOnSubmitRanking = completionCallback;
                this._javaInstance.Call("submitRanking", leaderboardId, score);
            }
            else if (completionCallback != null)
            {
                completionCallback(EUserGameCenterResult.ErrorAborted);
            }
        }

        public void ReadRankingPage(string leaderboardId, RankingReaderFilter rankingFilter, int maxResults, System.Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
        {
            if (this._javaInstance != null)
            {
                // Example: with _rankingReaderLastRequestId at 4, this request uses id 4 and the
                // field becomes 5.
                int requestId = (this._rankingReaderLastRequestId++);
                GooglePlayRankingReaderPage page = new GooglePlayRankingReaderPage(this, requestId, completionCallback);
                // The page is registered before the JNI call, so OnReadRanking finds it by id
                // however soon the Java reply arrives.
                this._rankingReaderPages.Add(requestId, page);

                // Span and population are sent as their enum names, for example "All" or
                // "WorldTop".
                String span         = rankingFilter.Span.ToString();

                String population   = rankingFilter.Population.ToString();
                
                bool downwardRead = false;  // Seems to be unimplemented in GPGS.

                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call readRanking. requestId=" + requestId + ", leaderboardId=" + leaderboardId);
                this._javaInstance.Call("readRanking", requestId, leaderboardId, span, population, maxResults, downwardRead);
            }
            else if (completionCallback != null)
            {
                ValbezoDebug.LogError("[UserGameCenter] ReadRankingPage. _javaInstance is null!");
                completionCallback(EUserGameCenterResult.ErrorUnknown, null);
            }
            else
            {
                ValbezoDebug.LogError("[UserGameCenter] ReadRankingPage. _javaInstance is null!");
            }
        }

        public void OnReadRanking(string response)
        {
            EUserGameCenterResult statusResult = EUserGameCenterResult.None;

            try
            {
                ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] OnReadRanking result: " + response);
                // The response is "status/requestId"; for "success/3", the status maps to Success
                // and the page registered under 3 is completed. A response without a slash throws
                // on splitted[1], which the catch logs, and no callback fires; an id that does not
                // parse leaves requestId at 0.
                string[] splitted = response.Split('/');

                int requestId = 0;
                string statusCode = splitted[0];
                int.TryParse(splitted[1], out requestId);

                if (this._googlePlayStatusToValbezoResult.ContainsKey(statusCode))
                {
                    statusResult = this._googlePlayStatusToValbezoResult[statusCode];
                }
                else
                {
                    ValbezoDebug.LogWarning("[UserGameCenter] OnReadRanking. Received unknown status code. Assuming error.");
                    statusResult = EUserGameCenterResult.ErrorUnknown;
                }

                // Ids with no waiting page are ignored, so a late or repeated reply for a finished
                // request does nothing.
                if (this._rankingReaderPages.ContainsKey(requestId))
                {
                    GooglePlayRankingReaderPage requestPage = this._rankingReaderPages[requestId];
                    requestPage.FireCompletionCallback(statusResult);
                    // Must happend after event because event needs object reference.
                    // Completion Callback should be allowed to call ReadMore() and other methods, thus mantaining the reference alive.
                    this._rankingReaderPages.Remove(requestId); 
                }
            }
            catch (Exception e)
            {
                ValbezoDebug.LogError("[UserGameCenter] OnReadRanking. An exception has occurred while treating response from Google Play. Error: "+e);
            }
        }


        public List<ERankingReaderPopulationFilter> AvailablePopulationFilter
        {
            // Builds a new list on each call, so callers may change it freely.
            get{return new List<ERankingReaderPopulationFilter>(){ERankingReaderPopulationFilter.FriendsAroundMe, ERankingReaderPopulationFilter.WorldAroundMe, ERankingReaderPopulationFilter.WorldTop};}
        }

        public List<ERankingReaderSpanFilter> AvailableSpanFilter
        {
            get{return new List<ERankingReaderSpanFilter>(){ERankingReaderSpanFilter.All, ERankingReaderSpanFilter.Day, ERankingReaderSpanFilter.Month};}
        }

        /// <summary>
        /// True because each read has its own request id and page, so several reads can be in
        /// flight at once.
        /// </summary>
        public bool RankingReaderCanHandleMultipleRequests { get { return true; } }

        #endregion ACHIEVEMENT & RANKING

        #region External UI
        public void ShowGameCenterUI()
        {
            ValbezoDebug.LogWarning("[UserGameCenterGooglePlayServiceAndroid] ShowGameCenterUI not supported");
        }

        public void ShowAchievementsUI()
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showAchievementsUI");
                this._javaInstance.Call("showAchievementsUI");
            }
        }

        public void ShowAllLeaderboardsUI (string defaultLeaderboardId)
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showAllLeaderboardsUI");
                this._javaInstance.Call("showAllLeaderboardsUI");
            }    
        }

        public void ShowLeaderboardsUI(string leaderboardId)
        {
            if (this._javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showLeaderboardsUI");
                this._javaInstance.Call("showLeaderboardsUI", leaderboardId);
            }   
        }
        #endregion External UI

        // No cache: difficult to implement efficiently. GPGS (send ordered) != GameCenter (request continuation).
        public class GooglePlayRankingReaderPage : RankingReaderPage
        {
            /// <summary>
            /// A page is tied to the driver and the request id that created it; the Java side holds
            /// the page data under that id until InitPageData copies and disposes it.
            /// </summary>
            private UserGameCenterGooglePlayServiceAndroid _driver = null;
            private int _requestId = -1;
            private System.Action<EUserGameCenterResult, RankingReaderPage> _callbackOnReadRanking = null;

            /// <summary>
            /// Taken from the second field of the Java page header; it stays 0 if that field does
            /// not parse.
            /// </summary>
            private int _totalSize = 0;
            /// <summary>
            /// Null until InitPageData runs, and used as the marker that it has already run.
            /// </summary>
            private List<RankingRow> _rows = null;
            /// <summary>
            /// Set when copying from Java throws; FireCompletionCallback then turns a success
            /// result into ErrorUnknown.
            /// </summary>
            private bool _initFailed = false;
            public GooglePlayRankingReaderPage(UserGameCenterGooglePlayServiceAndroid driver, int requestId, System.Action<EUserGameCenterResult, RankingReaderPage> callbackOnReadRanking)
            {
                this._driver = driver;
                this._requestId = requestId;
                this._callbackOnReadRanking = callbackOnReadRanking;
            }

            /// <summary>
            /// Splits both the page header and each row string; it is sent to Java with every
            /// request, so both sides use the same character.
            /// </summary>
            private static char _separator = '|';
            private void InitPageData()
            {
                if (this._driver == null)
                {
                    UnityEngine.Debug.LogError("[UserGameCenter] Something is very wrong. Driver instance not set."); // A GooglePlayRankingReaderPage is tied to a driver object.
                    return;
                }

                if (this._rows != null)
                {
                    ValbezoDebug.LogError("[UserGameCenter] InitPageData already called.");
                    return;
                }

                try
                {
                    // The header is "count|total"; for example, "25|1200" means 25 rows in this
                    // page out of 1200 in the leaderboard. Unparsable fields leave 0, which yields
                    // an empty page.
                    string pageDataAsString = this._driver.JavaInstance.Call<string>("getRankingReaderPageData", this._requestId, _separator.ToString());
                    string [] splittedPageDataAsString = pageDataAsString.Split(_separator);
                    int countReceived = 0;
                    int.TryParse(splittedPageDataAsString[0], out countReceived); // page size
                    int.TryParse(splittedPageDataAsString[1], out this._totalSize); // leaderboard total size

                    ValbezoDebug.Log("[UserGameCenter] Loaded leaderboard page successfully. Page size is "+countReceived);

                    this._rows = new List<RankingRow>();
                    // Rows that fail to load are logged and skipped, so PageSize can end up below
                    // the count Java reported.
                    for (int rowIndex = 0; rowIndex < countReceived; rowIndex++)
                    {
                        RankingRow rowDataToAdd;
                        if (this.GetRowFromJava(rowIndex, out rowDataToAdd))
                        {
                            this._rows.Add(rowDataToAdd);
                        }
                        else
                        {
                            ValbezoDebug.LogError("[UserGameCenter] Invalid index ("+rowIndex+") for page. Size = "+countReceived);
                        }
                    }

                    // Free the buffer associated with the page in the JAVA code. The data has been copied to C# code.
                    this._driver.JavaInstance.Call("disposeRankingReaderPage", this._requestId);

                }
                catch (Exception e)
                {
                    ValbezoDebug.LogError("[UserGameCenter] An error occurred while initialiazing GooglePlayRankingReaderPage. Exception: " + e);
                    // _rows may already exist here, so the page keeps any rows copied before the
                    // exception.
                    this._initFailed = true;
                }
            }

            public void FireCompletionCallback(EUserGameCenterResult result)
            {
                // Page data is copied here, when the result arrives and before the caller sees the
                // page; a second call leaves the rows unchanged and only logs.
                this.InitPageData();

                // Only success-like results are replaced; an error status from Java is passed
                // through unchanged.
                if (this._initFailed && (result == EUserGameCenterResult.Success || result == EUserGameCenterResult.WarningUsingCachedData))
                {
                    result = EUserGameCenterResult.ErrorUnknown;
                }

                if (this._callbackOnReadRanking != null)
                {
                    ValbezoDebug.Log("[UserGameCenter] Firing OnReadRanking callback");
                    this._callbackOnReadRanking(result, this);
                    // Cleared after firing, so the callback runs at most once per page.
                    this._callbackOnReadRanking = null;
                }
                else
                {
                    ValbezoDebug.LogWarning("[UserGameCenter] No OnReadRanking callback defined!");
                }
            }

            public int PageSize { get{ return this._rows != null?this._rows.Count:0; } }
            public int LeaderboardTotalSize { get{return this._totalSize; } }

            public bool GetRow(int index, out RankingRow rowData)
            {
                // Also covers an empty or uninitialized page, whose PageSize is 0.
                if (index >= this.PageSize)
                {
                    UnityEngine.Debug.LogWarning("[UserGameCenter] Page.GetRow. Invalid index: " + index + ". Page size is " + this.PageSize);
                    rowData = null;
                    return false;
                }
                rowData = this._rows[index];
                return true;
            }

            private bool GetRowFromJava(int index, out RankingRow rowData)
            {
                if (this._driver == null)
                {
                    UnityEngine.Debug.LogError("[UserGameCenter] Something is very wrong. Driver instance not set."); // A GooglePlayRankingReaderPage is tied to a driver object.
                    rowData = null;
                    return false;
                }

                try
                {
                    rowData = new RankingRow();
                    // A row arrives as "rank|displayRank|playerName|displayScore|link|imageUri";
                    // for "3|#3|PlayerA|1500|me|uri", the row gets rank 3, display rank "#3",
                    // rating "1500" and link type Me. A row with fewer than six fields throws, and
                    // the catch skips it.
                    string rowDataAsString = this._driver.JavaInstance.Call<string>("getRankingReaderRow", this._requestId, index, _separator.ToString());
                    string[] splittedRowData = rowDataAsString.Split(_separator);
                    ValbezoDebug.Log("[UserGameCenter] RowDataAsTring : "+rowDataAsString);
                    long rowRank = 0;
                    long.TryParse(splittedRowData[0], out rowRank);
                    string rowDisplayRank = splittedRowData[1];
                    string rowPlayerName = splittedRowData[2];
                    string rowDisplayScore = splittedRowData[3];
                    string rowPlayerLink = splittedRowData[4];
                    string rowImageUri = splittedRowData[5];

                    // The rank is parsed as a long and stored as a uint; a rank that does not
                    // parse stays 0.
                    rowData.rank = (uint)rowRank;
                    rowData.displayRank = rowDisplayRank;
                    rowData.rating = rowDisplayScore;
                    rowData.username = rowPlayerName;
                    // Only the exact string "me" marks the local player; any other value gives
                    // Other.
                    if (rowPlayerLink == "me")
                    {
                        rowData.userLinkType = EUserLinkType.Me;
                    }
                    else
                    {
                        rowData.userLinkType = EUserLinkType.Other;
                    }
                    rowData.imageUri = rowImageUri;

                    return true;
                }
                catch (Exception e)
                {
                    ValbezoDebug.LogError("[UserGameCenter] An error has occurred while retrieving leaderboard row data! Exception: " + e);
                    rowData = null;
                    return false;
                }
            }

            public void ReadMore(int maxResults, ERankingReaderDirection direction, System.Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
            {
                // Pagination is not offered here: callers receive ErrorFeatureNotSupported and a
                // null page.
                ValbezoDebug.LogWarning("[UserGameCenter] ReadMore: not implemented yet!");
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported, null);
                }
            }
        }
    }
}
