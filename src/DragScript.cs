/*
 * Drags this object by touch within its BoxCollider2D. A touch that begins inside the collider,
 * and not on UI, picks the object up; moves then follow the touch, and release sets x and y to
 * zero while keeping z.
 */
using UnityEngine;

public class DragScript : MonoBehaviour
{
    BoxCollider2D box2d;

    void Start()
    {
        box2d = GetComponent<BoxCollider2D>();
    }

    bool misPickUp = false;
    void Update()
    {
        InputInfo info = InputManager.TouchInfo;
        if (info.isTouch)
        {
            if (info.touchState == TouchPhase.Began)
            {
                if (IsPickUp())
                {
                    SetPosition2D(info.touchPosition);
                    misPickUp = true;
                }
            }
            // Moves and releases are ignored unless the touch began on this object.
            if (misPickUp && info.touchState == TouchPhase.Moved)
            {
                SetPosition2D(info.touchPosition);
            }
            if (misPickUp && info.touchState == TouchPhase.Ended)
            {
                SetPosition2D(Vector3.zero);
                misPickUp = false;
            }
        }
    }

    bool IsPickUp()
    {
        if (InputManager.IsSomeUITouched())
        {
            //使用EventSystem将不能同时检测非UI.
            return false;
        }
        InputInfo info = InputManager.TouchInfo;
        return box2d.OverlapPoint(info.touchPosition);
    }

    void SetPosition2D(Vector3 p)
    {
        // Keeps the current depth, so only x and y come from the touch.
        p.z = transform.position.z;
        transform.position = p;
    }
}
