// Stands in for the touch base class that Button derives from: a touch that begins on the
// GUITexture of this object calls OnTouchBegan.
using UnityEngine;

public class TouchLogicV2 : MonoBehaviour
{
    public virtual void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began && GetComponent<GUITexture>().HitTest(touch.position))
            {
                OnTouchBegan();
            }
        }
    }

    public virtual void OnTouchBegan()
    {
    }
}
