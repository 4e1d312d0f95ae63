using UnityEngine;
using UnityEngine.EventSystems;

public struct InputInfo
{
    public bool isTouch;
    public TouchPhase touchState;
    public Vector3 touchPosition;
}

public class InputManager
{
    /// <summary>
    /// The first touch, its position in world space; isTouch is false without a touch.
    /// </summary>
    public static InputInfo TouchInfo
    {
        get
        {
            InputInfo info = new InputInfo();
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                info.isTouch = true;
                info.touchState = touch.phase;
                info.touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
            }
            return info;
        }
    }

    public static bool IsSomeUITouched()
    {
        return Input.touchCount > 0 && EventSystem.current != null
            && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
    }
}
