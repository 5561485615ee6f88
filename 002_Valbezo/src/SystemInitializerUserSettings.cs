/*
 * Start-up step that initializes the user settings system, or finishes at once when the build
 * variable marks it as disabled.
 */
using Valbezo;
using System;
using UnityEngine;

public class SystemInitializerUserSettings : SystemInitializer
{
    public override string Name { get { return "UserSettings"; } }

    protected override void OnInit(Action finishCallback)
    {
        if(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.usersettings.disabled") == true)
        {
            finishCallback.Invoke();
            return;
        }

        UserSettingsSystem.Instance.Initialize(finishCallback);
    }
}
