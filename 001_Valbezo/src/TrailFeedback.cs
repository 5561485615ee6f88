/*
 * Base for trail visuals that are tinted and laid out between two points.
 */
using UnityEngine;

public abstract class TrailFeedback : MonoBehaviour
{
    public abstract void SetColor(Color color);
    public abstract Vector4 Move(Vector3 startPosition, Vector3 endPosition, float maxLength);
}
