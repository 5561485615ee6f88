/*
 * Generic yes/no dialog whose yes answer is forwarded as a message to a GameObject looked up by
 * name. ShowPopup must run first to fill the labels and the target; no and back just close.
 */
using UnityEngine;

public class PopupConfirm : AbstractValbezoPopup
{
    public UILabel titleLabel = null;
    public UILabel descLabel = null;
    public UIButtonMessage yesButton = null;
    

    public GameObject _target = null;
    public string _targetFunctionName = null;

    private void OnClickNo()
    {
        OnFinish();
    }

    private void OnClickYes()
    {
        OnFinish();
        // Closes first, then passes this popup's GameObject as the message argument; with
        // DontRequireReceiver a target lacking the method raises no error.
        this._target.gameObject.SendMessage(this._targetFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
    }

    public override void ShowPopup(object[] args)
    {
        if (args == null)
            return;

        // Expects exactly four strings: title key, description key, target object name and method
        // name; any other count only logs and keeps the previous target.
        if (args.Length != 4)
        {
            ValbezoDebug.Log("I need a title, a desc key loc, a target name, and a function target name.");
        }
        else
        {
            if (titleLabel != null)
            {
                titleLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[0] as string);
            }
            if (descLabel != null)
            {
                descLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[1] as string);
            }

            _target = GameObject.Find(args[2] as string);
            _targetFunctionName = args[3] as string;
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickNo();
    }

}
