using UnityEngine;

public class ObjectTouchHandle : MonoBehaviour
{
    public float mMinZoom = 0.5f;
    public float mMaxZoom = 2f;
    public Camera mCameraObject;
    Vector3 mInitScale;
    Vector3 mInitAngles;

    void Awake()
    {
        mInitScale = transform.localScale;
        mInitAngles = transform.localEulerAngles;
    }

    public void ResetInitData()
    {
        transform.localScale = mInitScale;
        transform.localEulerAngles = mInitAngles;
    }

    /// <summary>
    /// One finger spins the model about its up axis; two fingers pinch its scale within the zoom range.
    /// </summary>
    void Update()
    {
        if (InputManager.IsSomeUITouched())
        {
            return;
        }
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                transform.Rotate(0, -touch.deltaPosition.x * 0.5f, 0);
            }
        }
        else if (Input.touchCount == 2)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
            float before = Vector2.Distance(touch0.position - touch0.deltaPosition, touch1.position - touch1.deltaPosition);
            if (before > 0)
            {
                float zoom = transform.localScale.x / mInitScale.x * Vector2.Distance(touch0.position, touch1.position) / before;
                transform.localScale = mInitScale * Mathf.Clamp(zoom, mMinZoom, mMaxZoom);
            }
        }
    }
}
