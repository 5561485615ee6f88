/*
 * Awards collectible war goodies, grouped into collections, by weighted random draw, and stores
 * ownership as boolean flags in the current save. A goody's weight is its probability until it is
 * owned, then 0. A collection's weight is the sum of its goodies' weights, and the manager's total
 * is the sum of the collections' weights. Start copies the collections from StaticGameData, loads
 * ownership and subscribes to crate rewards, and each war-goody reward calls GiveAWarGoody. That
 * method draws a collection, then a goody inside it, recomputes the weights, saves flags and
 * raises WarGoodyHasBeenEarned with both indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class WarGoodiesManager : MonoBehaviour
{
    public class WarGoody
    {
        string _name = string.Empty;
        float _probability = 1.0f;

        public WarGoody(string name, float probability)
        {
            _name = name;
            _probability = probability;
        }

        public WarGoody(WarGoody copy)
        {
            _name = copy._name;
            _probability = copy._probability;
        }

        /// <summary>
        /// Ownership is encoded only as a weight of exactly 0.
        /// </summary>
        public bool Possesed { get { return _probability == 0.0f; } }
        public float Probability { get { return _probability; } }
        public string Name { get { return _name; } }

        public float Init()
        {
            bool isPossesed;
            // A missing save entry counts as not owned and leaves the configured weight.
            if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, _name, out isPossesed))
            {
                isPossesed = false;
            }

            if (isPossesed)
                _probability = 0.0f;

            return _probability;
        }

        public string Give()
        {
            // Saved under the goody's name, the same key Init reads.
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, _name, true);
            _probability = 0.0f;

            if (WarGoodiesMenuBFF.Instance != null)
                WarGoodiesMenuBFF.Instance.Refresh();

            return _name;
        }
    }



    public class WarGoodyCollection
    {
        string _name = string.Empty;

        List<WarGoody> _warGoodies = new List<WarGoody>();

        float _probability;

        public WarGoodyCollection(string name, params WarGoody[] warGoody)
        {
            _name = name;
            _warGoodies.AddRange(warGoody);
        }
        /// <summary>
        /// Copies each goody, so Init and Give change this copy and not the collection it came
        /// from.
        /// </summary>
        public WarGoodyCollection(WarGoodyCollection copy)
        {
            foreach (WarGoody wg in copy._warGoodies)
            {
                _warGoodies.Add(new WarGoody(wg));
            }

            _probability = copy._probability;
            _name = copy._name;
        }

        public string Name { get { return _name; } }
        public float Probability { get { return _probability; } }
        public int NbPossesedWarGoodies { get { return _warGoodies.Count(wg => wg.Possesed); } }
        public bool Possesed { get { return _probability == 0.0f; } }
        public int NbWarGoodies { get { return _warGoodies.Count; } }
        public int NbRemainingWarGoodies { get { return NbWarGoodies - NbPossesedWarGoodies; } }

        public WarGoody GetWarGoody(int index) { return _warGoodies[index]; }

        public float Init()
        {
            _probability = 0.0f;

            foreach (var wg in _warGoodies)
            {
                _probability += wg.Init();
            }

            return _probability;
        }

        public int GiveOneWarGoody()
        {
            // Roulette draw: walks the goodies adding weights until the sum is positive and
            // reaches the drawn value. Weights [0, 1, 1] with a draw of 1.4 give sums 0, 1, 2 and
            // pick index 2; the leading 0 is skipped even for a draw of 0. The chosen goody always
            // has positive weight, so it is never one already owned. A total of 0 leaves no such
            // goody, so callers check it first.
            float randomProba = Random.Range(0.0f, _probability);
            float cumul = 0.0f;
            int warGoodyIndex = -1;

            while (cumul <= 0.0f || cumul < randomProba)
            {
                warGoodyIndex++;
                cumul += _warGoodies[warGoodyIndex].Probability;
            }

            string warGoodyName = _warGoodies[warGoodyIndex].Give();

            // Recomputed from the goodies rather than decremented, so it matches their weights
            // exactly.
            _probability = 0.0f;

            foreach (var wg in _warGoodies)
            {
                _probability += wg.Probability;
            }

            if (Possesed)
            {
                // Saved under the collection's name once every goody is owned.
                Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, _name, true);
            }

            return warGoodyIndex;
        }

        public bool IsWarGoodyPossesed(int index) { return _warGoodies[index].Possesed; }
    }



    /// <summary>
    /// Sum of the collection weights; 0 means everything is owned.
    /// </summary>
    float _totalProbability;
    List<WarGoodyCollection> _warGoodyCollections = new List<WarGoodyCollection>();

    public static event System.Action<int, int> WarGoodyHasBeenEarned;

    public WarGoodiesManager() { }
    private static WarGoodiesManager _instance = null;
    public static WarGoodiesManager Instance { get { return _instance; } }

    public bool AllWarGoodiesHaveBeenCollected { get { return _totalProbability == 0.0f; } }

    public int NbWarGoodiesCollected
    {
        get
        {
            int sum = 0;

            foreach (var collection in _warGoodyCollections)
            {
                sum += collection.NbPossesedWarGoodies;
            }

            return sum;
        }
    }


    void Awake()
    {
        if (_instance != null)
        {
            ValbezoDebug.LogError("[WarGoodiesManager] Should be unique!");
        }

        // A second instance is logged but still replaces the first.
        _instance = this;
    }

    void Start()
    {
        // Loaded before subscribing, so no crate reward arrives while the total is still 0.
        InitWarGoodiesCollection();

        Crate.RewardHasBeenEarnedEvent += CrateRewardHasBeenEarned;
    }

    public WarGoodyCollection GetWarGoodyCollectionByName(string name)
    {
        return _warGoodyCollections.Find(obj => obj.Name == name);
    }

    public bool IsCollectionPossesed(int collectionIndex)
    {
        return _warGoodyCollections[collectionIndex].Possesed;
    }
    public WarGoodyCollection GetWarGoodyCollection(int collectionIndex)
    {
        return _warGoodyCollections[collectionIndex];
    }

    public bool IsWarGoodyPossesed(int collectionIndex, int warGoodyIndex)
    {
        return _warGoodyCollections[collectionIndex].IsWarGoodyPossesed(warGoodyIndex);
    }

    public void GiveAWarGoody()
    {
        if (_totalProbability > 0)
        {
            // Same roulette as GiveOneWarGoody over collection weights; the chosen collection
            // always has positive weight, so it still holds an unowned goody.
            float randomProba = Random.Range(0, _totalProbability);
            float cumul = 0;
            int warGoodyIndex = -1;

            while (cumul <= 0.0f || cumul < randomProba)
            {
                ++warGoodyIndex;
                cumul += _warGoodyCollections[warGoodyIndex].Probability;
            }

            int indexRandomWarGoody = _warGoodyCollections[warGoodyIndex].GiveOneWarGoody();

            // Checked after the award, against the count over all collections.
            if (NbWarGoodiesCollected >= StaticGameData.achievement11number)
            {
                Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_11);
            }

            _totalProbability = 0.0f;

            foreach (var collection in _warGoodyCollections)
            {
                _totalProbability += collection.Probability;
            }

            if (_warGoodyCollections[warGoodyIndex].Possesed)
            {
                // A second flag for a completed collection, keyed by its index rather than its
                // name.
                Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, "WarGoodyCollection" + warGoodyIndex, true);
            }

            // Receivers get the collection index and the goody index within it.
            if (WarGoodyHasBeenEarned != null)
                WarGoodyHasBeenEarned(warGoodyIndex, indexRandomWarGoody);
        }
        else
        {
            ValbezoDebug.LogError("[WarGoodies] All the war goodies are already possesed! You can chek it with \"AllWarGoodiesHaveBeenCollected\"");
        }
    }

    void CrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES)
        {
            GiveAWarGoody();
        }
    }

    void InitWarGoodiesCollection()
    {
        _warGoodyCollections.Clear();

        _totalProbability = 0;

        foreach (var collection in StaticGameData.warGoodyCollections)
        {
            WarGoodyCollection warGoodyCollection = new WarGoodyCollection(collection);

            _totalProbability += warGoodyCollection.Init();

            _warGoodyCollections.Add(warGoodyCollection);
        }
    }

    public void GiveAllWarGoodies()
    {
        for (int i = 0; i < _warGoodyCollections.Count; i++)
        {
            WarGoodyCollection collection = _warGoodyCollections[i];

            // At most five goodies per collection per call; a collection with more remaining stays
            // partly unowned.
            for (int j = 0; j < 5; j++)
            {
                if (!collection.Possesed)
                {
                    int index = collection.GiveOneWarGoody();

                    if (WarGoodyHasBeenEarned != null)
                        WarGoodyHasBeenEarned(i, index);
                }
            }

            if (NbWarGoodiesCollected >= StaticGameData.achievement11number)
            {
                Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_11);
            }

            if (collection.Possesed)
            {
                Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, "WarGoodyCollection" + i, true);
            }
        }

        // Recomputed once at the end, since GiveOneWarGoody updated only each collection's own
        // weight.
        _totalProbability = 0.0f;

        foreach (var collection in _warGoodyCollections)
        {
            _totalProbability += collection.Probability;
        }
    }


}
