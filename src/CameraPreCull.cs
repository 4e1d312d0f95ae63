/*
 * Before this camera renders, reverses backface culling whenever the first AR camera device is the
 * front camera.
 */
using UnityEngine;
using EasyAR;

public class CameraPreCull : MonoBehaviour
{
    /// <summary>
    /// 由于前置相机内容是在屏幕之外生成的，将相机渲染翻转
    /// </summary>
    void OnPreRender()
    {
        CameraDeviceBaseBehaviour camera = ARBuilder.Instance.CameraDeviceBehaviours[0];
        if (camera.CameraDeviceType == CameraDevice.Device.Front)
        {
            GL.SetRevertBackfacing(true);
        }
    }
}
