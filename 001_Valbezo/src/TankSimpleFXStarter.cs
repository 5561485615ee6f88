/*
 * Starts the character's SimpleFx when it enters the walking state and stops it on the none or
 * dying state. Other states leave it as it is, and the effect is looked up again on each change.
 */
using UnityEngine;

public class TankSimpleFXStarter : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Character>().CharacterStateChanged += HandleCharacterStateChanged;
    }

    void HandleCharacterStateChanged(GameObject character, Character.ECharacterState eState)
    {
        SimpleFx fx = GetComponent<SimpleFx>();
        if (eState == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
        {
            if (fx != null)
            {
                fx.StartFx();
            }
        }
        if (eState == Character.ECharacterState.E_CHARACTER_STATE_NONE || eState == Character.ECharacterState.E_CHARACTER_STATE_DYING)
        {
            if (fx != null)
            {
                fx.StopFx();
            }
        }
    }
}
