/*
 * The war goodies screen: each goody of each collection drawn in colour once owned and as a black
 * silhouette before, and each collection's count of owned goodies. The owned flags are the saved
 * ones WarGoodiesManager writes; it calls Refresh when a goody is given while the screen is shown.
 */
using UnityEngine;

public class WarGoodiesMenuBFF : MonoBehaviour
{
	// the goodies collection after collection, in StaticGameData.warGoodyCollections' order
	[SerializeField]
	private UIWidget[] _goodies = new UIWidget[0];
	// one per collection: "owned / total"
	[SerializeField]
	private UILabel[] _collectionCounts = new UILabel[0];

	private static WarGoodiesMenuBFF _instance = null;
	public static WarGoodiesMenuBFF Instance
	{
		get { return _instance; }
	}

	void OnEnable()
	{
		_instance = this;
		Refresh();
	}

	void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Refresh()
	{
		int goodyIndex = 0;
		for (int c = 0; c < StaticGameData.warGoodyCollections.Length; ++c)
		{
			WarGoodiesManager.WarGoodyCollection collection = StaticGameData.warGoodyCollections[c];
			int owned = 0;
			for (int g = 0; g < collection.NbWarGoodies; ++g, ++goodyIndex)
			{
				bool isOwned;
				isOwned = Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_ENV_DICT_DEFAULT, collection.GetWarGoody(g).Name, out isOwned) && isOwned;
				if (isOwned)
				{
					++owned;
				}
				if (goodyIndex < _goodies.Length && _goodies[goodyIndex] != null)
				{
					_goodies[goodyIndex].color = isOwned ? Color.white : Color.black;
				}
			}
			if (c < _collectionCounts.Length && _collectionCounts[c] != null)
			{
				_collectionCounts[c].text = owned + " / " + collection.NbWarGoodies;
			}
		}
	}
}
