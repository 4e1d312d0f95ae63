// Stand-in for the EasyAR tracker and camera (namespace EasyAR): image targets, their events, and the
// camera device that the host switches. Plain; not the tracker's code.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class Target { }

    public interface ITargetEventHandler
    {
        void OnTargetFound(Target target);
        void OnTargetLost(Target target);
        void OnTargetLoad(Target target, bool status);
        void OnTargetUnload(Target target, bool status);
    }

    public class ImageTargetBehaviour : MonoBehaviour
    {
        public string Name;
        protected virtual void Start() { }
    }

    public class CameraDevice
    {
        public enum Device { Default, Back, Front }
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public CameraDevice.Device CameraDeviceType;
        void Awake() => ARBuilder.Instance.CameraDeviceBehaviours.Add(this);
    }

    public class CameraDeviceBehaviour : CameraDeviceBaseBehaviour
    {
        public void ReversalCamera()
        {
            CameraDeviceType = CameraDeviceType == CameraDevice.Device.Front ? CameraDevice.Device.Back : CameraDevice.Device.Front;
            Debug.Log("Camera device: " + CameraDeviceType);
        }
    }

    public class ARBuilder
    {
        public static ARBuilder Instance = new ARBuilder();
        public List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours = new List<CameraDeviceBaseBehaviour>();
    }
}
