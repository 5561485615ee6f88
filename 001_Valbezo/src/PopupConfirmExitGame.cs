/*
 * Asks before quitting: yes calls Application.Quit, while no or back closes the popup and can
 * notify a GameObject found by name.
 */
using Valbezo;
using UnityEngine;

public class PopupConfirmExitGame : AbstractValbezoPopup
{
    public UILabel titleLabel = null;
    public UILabel descLabel = null;

    public GameObject _target = null;
    public string _targetYesFunctionName = null;
    public string _targetNoFunctionName = null;

    private void OnClickNo()
    {
        OnFinish();
        // Nothing is sent when ShowPopup never set a method name.
        if (_targetNoFunctionName != null)
        {
            this._target.gameObject.SendMessage(this._targetNoFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnClickYes()
    {
        ValbezoDebug.Log("[Menu] we quit");

        Application.Quit();
    }

    public override void ShowPopup(object[] args)
    {
        if (args == null)
            return;

        // Expects four strings: title key, description key, the name passed to GameObject.Find,
        // and the method to call on no; both labels are written without a null check.
        if (args.Length != 4)
        {
            ValbezoDebug.Log("I need a title, a desc key loc, a target name and a no function target name.");
        }
        else
        {
            titleLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[0] as string);
            descLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[1] as string);

            _target = GameObject.Find(args[2] as string);
            _targetNoFunctionName = args[3] as string;
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickNo();
    }

}
