/*
 * Builds a scrolling friends leaderboard for one of three boards. Setting a board changes the
 * title, and a rebuild destroys the existing rows, creates a placeholder loading row and requests
 * pages from UserGameCenter. The request callback instantiates one prefab row per returned entry,
 * spaced 100 units apart vertically. nextPageToLoad, _pendingLoads and the loading row are shared
 * between the request code and Update, which asks for another page once the panel has scrolled
 * past half its content height and no request is outstanding. A rebuild happens in the middle of a
 * navigation switch to this screen, or when a different board is picked.
 */
using UnityEngine;
using Valbezo;

public class LeaderboardsScreen : MonoBehaviour {
    [SerializeField]
    private GameObject _LeaderboardsMenuPrefab;
    [SerializeField]
    private GameObject _SlidingPanel;
    [SerializeField]
    private UILabel _Title;
    [SerializeField]
    private UIGrid _UIGrid;

    private GameObject _loading;

    private ELeaderboardsBFF _difficulty;

    private int nextPageToLoad = 1; // -1 = No more pages to load
    /// <summary>
    /// Rows requested per page. It is also the row count used for placement, so entry i of page p
    /// sits at row (p-1)*iSize+i.
    /// </summary>
    private int iSize = 10;
    /// <summary>
    /// Counts requests that were sent but not yet answered. Update only triggers a new page while
    /// this is zero, so requests never overlap from there.
    /// </summary>
    private int _pendingLoads = 0;

    public void setTitle(ELeaderboardsBFF diff)
    {
        _difficulty = diff;

        // Any board other than easy or hard, including survival, gets the endless title.
        if(diff == ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY)
        {
            _Title.text = ValbezoLocManager.GetLocalisation("ProfileMenu_EasyLeaderboard");
        }
        else if(diff == ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD)
        {
            _Title.text = ValbezoLocManager.GetLocalisation("ProfileMenu_HardLeaderboard");
        }
        else
        {
            _Title.text = ValbezoLocManager.GetLocalisation("ProfileMenu_EndlessLeaderboard");
        }
    }

    private void updateDatas()
    {
        //Clear data
        for (int i = _UIGrid.transform.childCount - 1; i >= 0; i--)
        {
            GameObject go = _UIGrid.transform.GetChild(i).gameObject;
            NGUITools.Destroy(go);
        }

        _loading = createLeaderboardItem(new Vector3(0, 0, 0), "Loading...", "", "");
        _loading.name = "loadingItem";
        
        // Starting at 0 and incrementing before each request asks for page 1 first. The loop ends
        // after ten requests or as soon as loadMoreDatas sets nextPageToLoad to -1, as it does
        // when the game center is not initialized or when a reply arrives.
        nextPageToLoad = 0;
        // Load at least the first N entries
        for (int i = 0; i < 10 && nextPageToLoad != -1; i++)
        {
            ++nextPageToLoad;
            loadMoreDatas();
        }
    }

    private GameObject createLeaderboardItem(Vector3 position, string username, string rank, string rating)
    {
        // Spawned at the grid's world position, then reparented and given a local offset and unit
        // scale, so the row sits at the requested place inside the grid.
        GameObject go = (GameObject)GameObject.Instantiate(_LeaderboardsMenuPrefab, _UIGrid.transform.position, Quaternion.identity);
        go.transform.parent = _UIGrid.transform;
        go.transform.localPosition = position;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        // Labels are matched by transform name. Every label is blanked first, so unmatched ones
        // stay empty and are logged.
        foreach (UILabel label in go.GetComponentsInChildren<UILabel>())
        {
            label.text = "";
            if (label.cachedTransform.name.Equals("Label_Gamer")) { label.text = username; }
            else if (label.cachedTransform.name.Equals("Label_Rank")) { label.text = rank; }
            else if (label.cachedTransform.name.Equals("Label_Score")) { label.text = rating; }
            else ValbezoDebug.Log("[LeaderboardsScreen]No such label in LeaderboardItem: " + label.cachedTransform.name);
        }
        return go;
    }

    private void showLoading(bool b)
    {
        _loading.SetActive(b);
        // Hiding also pushes the row 10000 units left, while showing adds nothing. Only a later
        // direct assignment of localPosition, as after a successful reply, brings it back.
        Vector3 v = new Vector3(b ? 0 : -10000, 0, 0);
        _loading.transform.localPosition += v;
    }

    private void loadMoreDatas()
    {
        if (!UserGameCenter.Instance.IsInitialized())
        {
            nextPageToLoad = -1;
            return;
        }

        showLoading(true);

        // Copied into a local so the callback places rows for the page actually requested, even if
        // nextPageToLoad changes before the reply.
        int pageToLoad = nextPageToLoad;
        ++_pendingLoads;
        UserGameCenter.Instance.ReadRankingPage(_difficulty.ToString(), new RankingReaderFilter(ERankingReaderPopulationFilter.E_FRIENDS), iSize,
            new System.Action<EUserGameCenterResult, RankingReaderPage>((EUserGameCenterResult result, RankingReaderPage page) =>
        {
            --_pendingLoads;
            ValbezoDebug.Log("[LeaderboardsScreen] Tried to load page " + pageToLoad + ": " + result);

            if (result == EUserGameCenterResult.E_SUCCESS)
            {
                for (int i = 0; i < iSize; i++)
                {
                    RankingRow row = new RankingRow();
                    // Example: with iSize 10, entry 3 of page 2 lands at y = -((2-1)*10+3)*100 =
                    // -1300. Rows that GetRow does not return are skipped.
                    if (page.GetRow(i, out row))
                        createLeaderboardItem(new Vector3(0, -(((pageToLoad - 1) * iSize + i) * 100), 0), row.username, row.rank.ToString(), row.rating);
                }

                // childCount includes the loading row. With ten rows it is 11, so the placeholder
                // goes to y = -1000, one slot below the last row at -900.
                _loading.transform.localPosition = new Vector3(0, -((_UIGrid.transform.childCount - 1) * 100), 0);
                nextPageToLoad = -1; // ReadRankingPage has no page index: each call answers the same page
            } 
            else
                nextPageToLoad = -1;

            showLoading(false);
        }));
    }

    private void ChangeLeaderboard(ELeaderboardsBFF newDifficulty)
    {
        // Picking the board already shown does nothing.
        if (_difficulty != newDifficulty)
        {
            setTitle(newDifficulty);
            updateDatas();
        }
    }

    void OnOpenLeaderboardCampaign()
    {
        ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
    }

    void OnOpenLeaderboardElite()
    {
        ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD);
    }

    void OnOpenLeaderboardSurvival()
    {
        ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_SURVIVAL);
    }

    void onSwitchMiddle()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);

        updateDatas();
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (nextPageToLoad != -1 && _loading != null && _pendingLoads == 0)
        {
            UIScrollView sc = _SlidingPanel.GetComponent<UIScrollView>();
            // The panel's local y divided by the content height. A zero height gives 1, which
            // always triggers a load. Example: y 600 over height 1000 gives 0.6, so the next page
            // is requested.
            double scrollValue = sc.bounds.size.y != 0 ? (_SlidingPanel.transform.localPosition.y / (sc.bounds.size.y)) : 1;
            if (scrollValue > 0.5)
            {
                ValbezoDebug.Log("[LeaderboardsScreen]Loading new scores..." + scrollValue);
                ++nextPageToLoad;
                loadMoreDatas();
            }
        }
	}
}
