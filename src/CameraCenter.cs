/*
 * Shows at most one model at a time from its direct children, looked up by child name.
 * ShowTheModel hides the current model, re-scans the children so that copies added later are
 * found, then activates the named child and calls ResetInitData on its ObjectTouchHandle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraCenter : MonoBehaviour
{
    Dictionary<string, ObjectTouchHandle> mDicModels;
    void Awake()
    {
        GameBulletinBoard.CameraCenter = this;
    }

    Transform currentShowModel;
    public void HideAllModel()
    {
        if (currentShowModel != null)
        {
            currentShowModel.gameObject.SetActive(false);
            currentShowModel = null;
        }
    }

    public void ShowTheModel(string modelName)
    {
        HideAllModel();
        if (currentShowModel == null)
        {
            InitModelDic();
            if (!mDicModels.ContainsKey(modelName))
            {
                // An unknown name leaves no model shown.
                Debug.LogWarning(string.Format("{0} not exist!", modelName));
                return;
            }
            ObjectTouchHandle ot = mDicModels[modelName];
            currentShowModel = ot.transform;
            currentShowModel.gameObject.SetActive(true);
            ot.ResetInitData();
        }
    }

    void InitModelDic()
    {
        if (mDicModels == null)
        {
            mDicModels = new Dictionary<string, ObjectTouchHandle>();
        }
        foreach (Transform tmp in this.transform)
        {
            if (tmp == transform)
            {
                continue;
            }
            // Existing names are kept, so each scan only adds new children; a child without an
            // ObjectTouchHandle is stored as null.
            if (!mDicModels.ContainsKey(tmp.name))
            {
                mDicModels.Add(tmp.name, tmp.GetComponent<ObjectTouchHandle>());
            }
        }
    }
}
