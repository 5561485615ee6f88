/*
 * While the Climb01 animation plays, scales the character's root bone local offset by Climb01's
 * share of the total animation weight, after animations have been applied each frame, and draws
 * debug lines. When any other animation plays, the offset is reset to zero; with nothing playing,
 * it is left untouched.
 */
using UnityEngine;

public class ClimbAnimationObserver : MonoBehaviour
{
    Animation _characterAnimation;
    AnimationState _climbAnimationState;
    Transform _boneRootTransform;

    // Use this for initialization
    void Start()
    {
        var character = GetComponent<Character>();
        _characterAnimation = character.Child.animation;
        _climbAnimationState = _characterAnimation["Climb01"];
        _boneRootTransform = character.BonesRoot.transform;
    }

    void LateUpdate()
    {
        if (_characterAnimation.IsPlaying("Climb01"))
        {
            float weightSum = 0.0f;
            foreach (AnimationState state in _characterAnimation)
                weightSum += state.weight;
            // Example: Climb01 at weight 0.25 blended with another state at 0.75 keeps a quarter
            // of the bone's offset; alone at full weight, the offset is kept as it is.
            float weightCoef = _climbAnimationState.weight / weightSum;

            var pos = _boneRootTransform.localPosition;

            _boneRootTransform.localPosition = weightCoef * pos;

            Debug.DrawLine(transform.position, _boneRootTransform.position);
            float halflengthcross = 3.0f;
            Debug.DrawLine(transform.position - Vector3.left * halflengthcross, transform.position + Vector3.left * halflengthcross);
            Debug.DrawLine(transform.position - Vector3.up * halflengthcross, transform.position + Vector3.up * halflengthcross);
            Debug.DrawLine(transform.position - Vector3.forward * halflengthcross, transform.position + Vector3.forward * halflengthcross);
        }
        else if (_characterAnimation.isPlaying)
        {
            _boneRootTransform.localPosition = Vector3.zero;
        }
    }
}
