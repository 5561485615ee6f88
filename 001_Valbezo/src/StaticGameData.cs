/*
 * Holds the game's fixed tuning tables as static read-only data: damage ratios, range distances,
 * per-map rewards and goals, rank levels with rewards, score conversion factors, reward and
 * achievement keys, and war goody collections. Static field initializers run in declaration order,
 * so mapInfos and quavilorBuildMapInfos exist before mapInfoByMapName is built from them. The
 * static constructor fills warGoodyCollections after all of these. Readonly fixes only the
 * references; the arrays and dictionaries they point to can still be edited by any caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StaticGameData
{
    /// <summary>
    /// Class with public mutable fields; the same instances are shared by mapInfos,
    /// quavilorBuildMapInfos and mapInfoByMapName, so a change made through one is seen through the
    /// others.
    /// </summary>
    public class MapInfo
    {
        /// <summary>
        /// Parameter names differ from the fields they fill: serviceCrossNbEnemies goes to
        /// serviceCrossAmount, serviceStarScoreAmount to serviceStarAmount and
        /// soldierMedalBunkerAmount to soldierMedalAmount.
        /// </summary>
        public MapInfo(string name, int xpBonusAtFirstWin, bool givingAirSupportItem, AirSupportManager.EDropType givenAirSupport, int serviceCrossNbEnemies, int serviceStarScoreAmount, int soldierMedalBunkerAmount)
        {
            mapName = name;
            additionalXpAtFirstWin = xpBonusAtFirstWin;
            GivingAirSupportItem = givingAirSupportItem;
            GivenAirSupportItem = givenAirSupport;
            serviceCrossAmount = serviceCrossNbEnemies;
            serviceStarAmount = serviceStarScoreAmount;
            soldierMedalAmount = soldierMedalBunkerAmount;
        }
        public string mapName;
        public int additionalXpAtFirstWin;
        /// <summary>
        /// The only constructor sets every field, so the defaults true and 20 on these fields are
        /// always overwritten.
        /// </summary>
        public Boolean GivingAirSupportItem = true;
        public AirSupportManager.EDropType GivenAirSupportItem;
        public int serviceCrossAmount = 20;
        public int serviceStarAmount = 20;
        public int soldierMedalAmount = 20;

        public enum BriefingEnemyState
        {
            E_NONE,
            E_RED,
            E_GREEN
        }

    }

    /// <summary>
    /// A single shared value of 0.5, unlike the per-unit table below.
    /// </summary>
    public static readonly float coverDamageRatio = 0.5f;
    /// <summary>
    /// Indexed as [row, column] in a 4 by 5 table, with rows in the order Soldier, Jeep,
    /// Helicopter, Tank; inserting a row or column shifts every index used to read it. The Jeep row
    /// is all 1, so its value is the same whichever column is read.
    /// </summary>
    public static readonly float[,] damageRatioPerArmorDamageType = {
 /*  Soldier    */{0.2f, 0.5f, 4f, 0.1f, 1f},
 /*  Jeep       */{1f, 1f, 1f, 1f, 1f},
 /*  Helicopter */{0.2f, 0.2f, 4f , 4f, 1f},
 /*  Tank       */{0.2f, 0.5f, 4f , 1f, 1f}
 };

    /// <summary>
    /// Listed from shortest to largest distance, with the infinity range given the finite value
    /// 100000.
    /// </summary>
    public static readonly RangeData[] ranges = {
 new RangeData(120, RangeData.ERange.E_RANGE_SHORT),
 new RangeData(180, RangeData.ERange.E_RANGE_LONG),
 new RangeData(100000, RangeData.ERange.E_RANGE_INFINITY)
 };


    /// <summary>
    /// Names here must be unique and also distinct from those in quavilorBuildMapInfos.
    /// InitMapInfoByMapName uses Dictionary.Add, which throws on a duplicate key and would make the
    /// whole class fail to initialise.
    /// </summary>
    public static readonly MapInfo[] mapInfos = new MapInfo[]{
        new MapInfo("Map_01",20, false, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,20,800,45),

        new MapInfo("Map_02a",30, false, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,35,1000,60),
        new MapInfo("Map_02b",40, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH,20,1200,10),

        new MapInfo("Map_03a",50, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH,50,2000,90),
        new MapInfo("Map_03b",20, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH,50,2500,60),

        new MapInfo("Map_04a",20, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,45,2000,45),
        new MapInfo("Map_04b",30, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,60,4000,50),

        new MapInfo("Map_05a",30, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO,80,5000,60),
        new MapInfo("Map_05b",40, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO,45,3500,45),

        new MapInfo("Map_06a",40, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE,85,4500,70),
        new MapInfo("Map_06b",50, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE,85,7500,65),

        new MapInfo("Map_07a",50, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,135,9000,60),
        new MapInfo("Map_07b",60, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,80,5500,40),

        new MapInfo("Map_08a",60, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE,90,9500,85),
        new MapInfo("Map_08b",70, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE,160,11000,40),

        new MapInfo("Map_09a",70, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,80,7000,45),
        new MapInfo("Map_09b",80, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH,110,10000,60),
        new MapInfo("Map_09c",80, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,80,7000,35),

        new MapInfo("Map_10a",90, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO,150,12000,50),
        new MapInfo("Map_10b",90, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM,180,15000,60),
        new MapInfo("Map_10c",100, true, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE,220,16000,70),

        new MapInfo("Map_Endless01",10, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,250,10000,10)
    };

    /// <summary>
    /// A second set of maps, merged with mapInfos into mapInfoByMapName.
    /// </summary>
    public static readonly MapInfo[] quavilorBuildMapInfos = new MapInfo[]{
        new MapInfo("Map_ParisGarden",10, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,100,10000,10),
        new MapInfo("Map_ParisEiffel",10, true, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL,180,20000,50)
    };

    /// <summary>
    /// Each key names a map from quavilorBuildMapInfos and each value names another map, giving the
    /// chain Map_ParisEiffel to Map_ParisGarden to Map_09c; every value is also a key of
    /// mapInfoByMapName.
    /// </summary>
    public static readonly Dictionary<string, string> quavilorBuildMapUnlockCondition = new Dictionary<string, string>() { { "Map_ParisGarden", "Map_09c" }, { "Map_ParisEiffel", "Map_ParisGarden" } };

    /// <summary>
    /// Must stay below both arrays: if it were initialised first, the arrays would still be null
    /// and the loops in InitMapInfoByMapName would throw. The helper's result is copied into a new
    /// dictionary.
    /// </summary>
    public static readonly Dictionary<string, MapInfo> mapInfoByMapName = new Dictionary<string, MapInfo>(InitMapInfoByMapName(mapInfos, quavilorBuildMapInfos));

    /// <summary>
    /// Adds tMapInfos1 and then tMapInfos2; with the current 22 and 2 entries, the result holds 24
    /// names.
    /// </summary>
    private static Dictionary<string, MapInfo> InitMapInfoByMapName(MapInfo[] tMapInfos1, MapInfo[] tMapInfos2)
    {
        Dictionary<string, MapInfo> out_mapInfoByMapName = new Dictionary<string, MapInfo>();
        foreach (MapInfo mapInfo in tMapInfos1)
        {
            // Add rather than the indexer, so a repeated name throws instead of silently replacing
            // the earlier entry.
            out_mapInfoByMapName.Add(mapInfo.mapName, mapInfo);
        }
        foreach (MapInfo mapInfo in tMapInfos2)
        {
            out_mapInfoByMapName.Add(mapInfo.mapName, mapInfo);
        }

        return out_mapInfoByMapName;
    }

    // To precise for each level WHAT YOU ARE GOING TO WIN && THE NABLE TO WIN DURING THIS LEVEL
    public static readonly ScoreManager.Level[] levels = {
        new ScoreManager.Level("RankName_Level1","Icon_Rank01" ,20, new KeyValuePair<string, int>[0]),
        new ScoreManager.Level("RankName_Level2","Icon_Rank11" ,30, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("PowerNapalm",1)}),
        new ScoreManager.Level("RankName_Level3","Icon_Rank02" ,40, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportFieldRepair",2)}),
        new ScoreManager.Level("RankName_Level4","Icon_Rank12" ,50, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",50)}),
        new ScoreManager.Level("RankName_Level5","Icon_Rank03" ,70, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",50)}),
        new ScoreManager.Level("RankName_Level6","Icon_Rank13" ,90, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportSupplies",2)}),
        new ScoreManager.Level("RankName_Level7","Icon_Rank04" ,120, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",50)}),
        new ScoreManager.Level("RankName_Level8","Icon_Rank14" ,150, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportIncendiaryBombing",2)}),
        new ScoreManager.Level("RankName_Level9","Icon_Rank05" ,180, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",75)}),
        new ScoreManager.Level("RankName_Level10","Icon_Rank15" ,210, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportAmmoRecovery",2)}),
        new ScoreManager.Level("RankName_Level11","Icon_Rank06" ,240, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",100)}),
        new ScoreManager.Level("RankName_Level12","Icon_Rank16" ,270, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportAreaBombing",2)}),
        new ScoreManager.Level("RankName_Level13","Icon_Rank07" ,300, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",150)}),
        new ScoreManager.Level("RankName_Level14","Icon_Rank17" ,330, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars", 200)}),
        new ScoreManager.Level("RankName_Level15","Icon_Rank08" ,360, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportSupplies",1),new KeyValuePair<string, int>("AirSupportFieldRepair",1),new KeyValuePair<string, int>("AirSupportAmmoRecovery",1),new KeyValuePair<string, int>("AirSupportIncendiaryBombing",1),new KeyValuePair<string, int>("AirSupportAreaBombing",1)}),
        new ScoreManager.Level("RankName_Level16","Icon_Rank18" ,390, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",300)}),
        new ScoreManager.Level("RankName_Level17","Icon_Rank09" ,420, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportSupplies",2),new KeyValuePair<string, int>("AirSupportFieldRepair",2),new KeyValuePair<string, int>("AirSupportAmmoRecovery",2),new KeyValuePair<string, int>("AirSupportIncendiaryBombing",2),new KeyValuePair<string, int>("AirSupportAreaBombing",2)}),
        new ScoreManager.Level("RankName_Level18","Icon_Rank19" ,450, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",400)}),
        new ScoreManager.Level("RankName_Level19","Icon_Rank10" ,500, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("AirSupportSupplies",3),new KeyValuePair<string, int>("AirSupportFieldRepair",3),new KeyValuePair<string, int>("AirSupportAmmoRecovery",3),new KeyValuePair<string, int>("AirSupportIncendiaryBombing",3),new KeyValuePair<string, int>("AirSupportAreaBombing",3)}),
        new ScoreManager.Level("RankName_Level20","Icon_Rank20" ,-1, new KeyValuePair<string, int>[]{new KeyValuePair<string, int>("Dollars",500)}),
 };

    // Factor between score and player XP in Easy mode
    public static readonly float scoreToXpFactorEasy = 0.01f;

    // Factor between score and player XP in Hard mode
    public static readonly float scoreToXpFactorHard = 0.01f;

    // Factor between score and dollar bonus in Easy mode
    public static readonly float scoreToDollarBonusFactorEasy = 0.006f;

    // Factor between score and dollar bonus in Hard mode
    public static readonly float scoreToDollarBonusFactorHard = 0.01f;
    public static readonly float MediumGravityEffectFactor = 1.0f; // HUD air support button tweens (HUDInGameBFFControl)

    // Value in method "GetNumberOfDollarGainedFromScore" to pimp up the result
    public static readonly int formulaConstantForLotteryDollarReward = 10;

    // Value in method "GetNumberOfDollarGainedFromScore" to pimp up the result
    public static readonly int formulaDiceForLotteryDollarReward = 4;

    // Value in method "GetNumberOfDollarGainedFromScore" to pimp up the result
    public static readonly int formulaStepForLotteryDollarReward = 10;

    /// <summary>
    /// The five air support keys are the same text used in the rewards of levels, so renaming one
    /// means changing both.
    /// </summary>
    public static readonly string airSupportSupplies = "AirSupportSupplies";
    public static readonly string airSupportFieldRepair = "AirSupportFieldRepair";
    public static readonly string airSupportAmmoRecovery = "AirSupportAmmoRecovery";
    public static readonly string airSupportAreaBombing = "AirSupportAreaBombing";
    public static readonly string airSupportIncendiaryBombing = "AirSupportIncendiaryBombing";
    /// <summary>
    /// The gift keys use the Gift_ prefix, unlike the air support keys above.
    /// </summary>
    public static readonly string dollars = "Gift_Coins";
    public static readonly string smallLottery = "Gift_SmallLottery";
    public static readonly string bigLottery = "Gift_BigLottery";
    public static readonly string warGoodie = "Gift_WarGoodie";


    /// <summary>
    /// Both achievement map names appear in mapInfos, so they resolve through mapInfoByMapName.
    /// </summary>
    public static readonly string achievement01map = "Map_02b";

    public static readonly string achievement09map = "Map_10c";

    public static readonly int achievement06money = 200;

    public static readonly int achievement10minutetime = 10;

    public static readonly int achievement11number = 20;

    public static readonly int achievement12number = 21;

    /// <summary>
    /// Four, while each collection below holds five goodies.
    /// </summary>
    public static readonly int maxNumberOfWarGoodyPerLevel = 4;
    //CONFIG WAR GOODY
    public static readonly WarGoodiesManager.WarGoodyCollection[] warGoodyCollections;
    /// <summary>
    /// Runs once, after all static field initializers and before the class is first used; because
    /// warGoodyCollections is readonly, this is the only place it can be set.
    /// </summary>
    static StaticGameData()
    {
        // Four collections of five goodies each. Every goody's number is written as a product that
        // is evaluated at compile time, so Collection1_Item1 gets 10000 and Collection4_Item2 gets
        // 5.
        warGoodyCollections = new WarGoodiesManager.WarGoodyCollection[]{
            new WarGoodiesManager.WarGoodyCollection("Collection1", new WarGoodiesManager.WarGoody[]{new WarGoodiesManager.WarGoody("Collection1_Item1",1000*10f), new WarGoodiesManager.WarGoody("Collection1_Item2",100*20f), new WarGoodiesManager.WarGoody("Collection1_Item3",40*30f), new WarGoodiesManager.WarGoody("Collection1_Item4",100*20f), new WarGoodiesManager.WarGoody("Collection1_Item5",80*10f)}),
            new WarGoodiesManager.WarGoodyCollection("Collection2", new WarGoodiesManager.WarGoody[]{new WarGoodiesManager.WarGoody("Collection2_Item1",200*5f), new WarGoodiesManager.WarGoody("Collection2_Item2",20*30f), new WarGoodiesManager.WarGoody("Collection2_Item3",15*6f), new WarGoodiesManager.WarGoody("Collection2_Item4",10*50f), new WarGoodiesManager.WarGoody("Collection2_Item5",31*10f)}),
            new WarGoodiesManager.WarGoodyCollection("Collection3", new WarGoodiesManager.WarGoody[]{new WarGoodiesManager.WarGoody("Collection3_Item1",10*10f), new WarGoodiesManager.WarGoody("Collection3_Item2",20*10f), new WarGoodiesManager.WarGoody("Collection3_Item3",15*10f), new WarGoodiesManager.WarGoody("Collection3_Item4",5*10f), new WarGoodiesManager.WarGoody("Collection3_Item5",10*10f)}),
            new WarGoodiesManager.WarGoodyCollection("Collection4", new WarGoodiesManager.WarGoody[]{new WarGoodiesManager.WarGoody("Collection4_Item1",2*10f), new WarGoodiesManager.WarGoody("Collection4_Item2",1*5f), new WarGoodiesManager.WarGoody("Collection4_Item3",5*15f), new WarGoodiesManager.WarGoody("Collection4_Item4",4*10f), new WarGoodiesManager.WarGoody("Collection4_Item5",1*10f)}),
        };
    }
}
