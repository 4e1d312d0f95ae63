/*
 * Static slots through which scene components reach each other after registering themselves.
 */
using UnityEngine;

public class GameBulletinBoard
{
    public static GameRegister GameRegister;
    public static CameraCenter CameraCenter;
    public static GameManager GameManager;
    public static ARUIManager ARUIManager = null;
}
