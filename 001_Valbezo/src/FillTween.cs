/*
 * Animates a UISprite's fill amount from a start value to a target over a given time, adding a
 * constant rate each frame until the target is reached.
 */
using UnityEngine;

public class FillTween : MonoBehaviour {
    bool run ;
    private UISprite _sprite;

    private float _to;
    private float _speed = 1f;
  

    // Use this for initialization
    void Start () {  
    
    }
    public void StartFilling (float fFrom, float fTo, float time){
        _sprite = GetComponent<UISprite>() as UISprite;
        _sprite.fillAmount = fFrom;

        // Example: filling from 0 to 1 over 2 seconds gives 0.5 per second.
        _speed = (fTo - fFrom)/time;
        _to = fTo;

        run = true;
    }

    void Update()
    {
        if (run)
        {
            _sprite.fillAmount = _sprite.fillAmount + Time.deltaTime * _speed;
            // The fill is not set to _to exactly. It stops on the first frame that reaches or
            // passes the target.
            if (_sprite.fillAmount >= _to)
            {
                run = false;
            }
        }
    }

}
