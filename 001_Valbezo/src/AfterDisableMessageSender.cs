/*
 * Sends the configured message (default "Refresh") to the target once, in the first LateUpdate
 * after each enable, which runs after that frame's Update calls.
 */
using UnityEngine;

public class AfterDisableMessageSender : MonoBehaviour
{
    [SerializeField]
    private string functionName = "Refresh";
    [SerializeField]
    private GameObject target;

    private bool isEnable;

    void OnEnable()
    {
        this.isEnable = true;
    }


    void LateUpdate()
    {
        if (this.isEnable == true)
        {
            this.target.SendMessage(this.functionName);
            this.isEnable = false;
        }
    }
}
