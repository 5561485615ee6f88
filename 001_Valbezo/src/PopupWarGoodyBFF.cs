/*
 * The popup of a war goody just won (after a mission, in the lottery): the goody's collection, its
 * name and how much of the collection is owned now. Arguments: the collection index, the war goody
 * index, the name of the object to call back (may be null) and the function OK sends it.
 */
using UnityEngine;

public class PopupWarGoodyBFF : AbstractValbezoPopup
{
	[SerializeField]
	private UILabel _collectionLabel = null;
	[SerializeField]
	private UILabel _warGoodyLabel = null;
	[SerializeField]
	private UILabel _countLabel = null;

	private GameObject _target;
	private string _targetFunctionName;

	private void OnClickOK()
	{
		OnFinish();
		if (_target != null)
		{
			_target.SendMessage(_targetFunctionName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public override void ShowPopup(object[] args)
	{
		if (args == null || args.Length != 4)
		{
			ValbezoDebug.Log("[PopupWarGoody] I need a collection index, a war goody index, a target name and a function name.");
			return;
		}
		WarGoodiesManager.WarGoodyCollection collection = WarGoodiesManager.Instance.GetWarGoodyCollection(int.Parse(args[0] as string));
		_collectionLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(collection.Name);
		_warGoodyLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(collection.GetWarGoody(int.Parse(args[1] as string)).Name);
		_countLabel.text = collection.NbPossesedWarGoodies + " / " + collection.NbWarGoodies;
		_target = args[2] != null ? GameObject.Find(args[2] as string) : null;
		_targetFunctionName = args[3] as string;
	}

	public override void OnBackActionCalled()
	{
		OnClickOK();
	}
}
