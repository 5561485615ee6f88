using UnityEngine;
using System;
using Valbezo;

#if (UNITY_METRO || WP8) 
using ValbezoWinRT;
#endif

namespace Valbezo
{
    public class WinRTLiveTilesManagerBFF
    {
        private static WinRTLiveTilesManagerBFF _instance;
        public static WinRTLiveTilesManagerBFF Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WinRTLiveTilesManagerBFF();
                }
                return _instance;
            }
        }

        public WinRTLiveTilesManagerBFF() { }

        private bool _enable;

        public void Init()
        {
            bool isSet = UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict._CONFIG, "AndroidNotification", out _enable);

            if (!isSet)
            {
                _enable = true;
            }

            global::ValbezoDebug.Log("[LiveTilesManager] Notifications are: " + _enable);

            Enable(_enable);
        }

        public void UpdateTiles()
        {
            if (!_enable)
            {
                global::ValbezoDebug.Log("[LiveTilesManager] Not updating live tiles because disabled.");
                return;
            }
        }

        public void Enable(bool enable)
        {
            _enable = enable;
            
            if (!enable)
            {
                return;
            }

            UpdateTiles();
        }

        private void GetCurrentMissionData(out string currentMissionName, out string currentMissionTitle)
        {
            bool hasZeroPopulation = false;
            int i = StaticGameData.mapInfos.Length;
            while (i > 0 && !hasZeroPopulation)
            {
                i--;

                StaticGameData.MapInfo mi = StaticGameData.mapInfos[i];

                string mapId = mi.mapName;
                foreach (WaveManager.EMission missionEnum in Enum.GetValues(typeof(WaveManager.EMission)))
                {
                    string saveKey = mapId + missionEnum;

                    UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict._GENERAL_SCORE, saveKey, out hasZeroPopulation);

                    if (hasZeroPopulation)
                    {
                        break;
                    }
                }
            }

            currentMissionName = ValbezoLocManager.GetLocalisation("MapMenu_MissionName").Replace("@Number@", (i + 1).ToString());

			currentMissionTitle = ValbezoLocManager.GetLocalisation(StaticGameData.mapInfos[i].mapName + "_Title");
			
        }

        private void UpdateTilesWP8()
        {
            global::ValbezoDebug.Log("[LiveTilesManager] Updating WP8 tiles");

            string currentMissionName;
            string currentMissionTitle;
            GetCurrentMissionData(out currentMissionName, out currentMissionTitle);

            int totalScore = 0;
            UserSettingsSystem.CurrentSave.GetStoredValue<int>(EEnvDict._GENERAL_SCORE, "TotalScore", out totalScore);

            string statPanelSmall = ValbezoLocManager.GetLocalisation("ResultMenu_Score") + " " + totalScore;

            string statPanelLarge = statPanelSmall + "\n" + currentMissionName;
            string panelFront = statPanelSmall + "\n" + currentMissionName + " - " + currentMissionTitle;

            ValbezoWinRT.WindowsPhoneTiles.SetSimpleFlipTile(statPanelLarge, panelFront);
        }

        private void UpdateTilesWindowsStore() {
        }
    }
}
