/*
 * Moves every direct child sideways by half the HUD rectangle's width: right when the HUD is on
 * the left, left otherwise.
 */
using UnityEngine;

public class AnchorCenterViewport : MonoBehaviour
{
    [SerializeField]
    HUDInGameBFFControl _bffControls;

    public void Init()
    {
        if (_bffControls != null)
        {
            float sideFlag = _bffControls.HUDLeft ? 0.5f : -0.5f;

            // Example: width 400 with HUDLeft true adds 200 to each child's local x. Each Init
            // call adds the shift again.
            float halfBffWidth = sideFlag * _bffControls.HUDRect.width;

            foreach (Transform transformObj in transform)
            {
                Vector3 position = transformObj.localPosition;
                position.x += halfBffWidth;
                transformObj.localPosition = position;
            }
        }
    }
}
