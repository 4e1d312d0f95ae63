/*
 * Loads prefabs from Resources/Need one at a time on the owner's coroutines, driven by Update
 * being called every frame. LoadAsyncModel queues a name unless that name has already finished
 * loading. Update picks the next entry and starts a coroutine, which invokes the callback, marks
 * the name as loaded and frees the slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 用于异步加载指定模型
/// </summary>
public class AsyncLoadClass
{
    MonoBehaviour mono;
    IEnumerator mloadAsyncModeIEnumerator;
    /// <summary>
    /// Pending requests; a name can appear more than once until it finishes loading.
    /// </summary>
    List<LoadInfo> needLoadModel;
    /// <summary>
    /// Names whose load has completed; used as a set.
    /// </summary>
    Dictionary<string, bool> mdicHasLoadModelName;
    LoadInfo currentLoad;

    public AsyncLoadClass(MonoBehaviour mono)
    {
        needLoadModel = new List<LoadInfo>();
        mdicHasLoadModelName = new Dictionary<string, bool>();
        this.mono = mono;
    }

    public void Update()
    {
        if (currentLoad == null)
        {
            currentLoad = GetNextLoadInfo();
            // A coroutine starts only when none is running, and currentLoad stays set until the
            // coroutine clears it.
            if (mloadAsyncModeIEnumerator == null && currentLoad != null)
            {
                mloadAsyncModeIEnumerator = LoadAsyncModelSingleThread(currentLoad.ModelName, currentLoad.DoComplete);
                mono.StartCoroutine(mloadAsyncModeIEnumerator);
            }
        }
    }

    IEnumerator LoadAsyncModelSingleThread(string modelName, System.Action<GameObject> e)
    {
        ResourceRequest resourceRequest = Resources.LoadAsync<GameObject>("Need/" + modelName);
        while (!resourceRequest.isDone)
        {
            yield return 0;
        }
        // The callback receives null if the asset is missing or is not a GameObject.
        e.Invoke(resourceRequest.asset as GameObject);
        mloadAsyncModeIEnumerator = null;
        needLoadModel.Remove(currentLoad);
        // Marking the name makes later requests and queued duplicates for it get dropped, so a
        // duplicate's callback is never invoked.
        mdicHasLoadModelName.Add(currentLoad.ModelName, true);
        currentLoad = null;
    }

    public void LoadAsyncModel(string modelName, System.Action<GameObject> e)
    {
        if (mdicHasLoadModelName.ContainsKey(modelName))
        {
            return;
        }
        needLoadModel.Add(new LoadInfo { ModelName = modelName, DoComplete = e });
    }

    LoadInfo GetNextLoadInfo()
    {
        // Scans from the end, so the newest request loads first: queuing A and then B loads B,
        // then A.
        int max = needLoadModel.Count;
        while (max-- > 0)
        {
            LoadInfo li = needLoadModel[max];
            if (mdicHasLoadModelName.ContainsKey(li.ModelName))
            {
                needLoadModel.RemoveAt(max);
            }
            else
            {
                return li;
            }
        }
        return null;
    }
}

public class LoadInfo
{
    public string ModelName;
    public System.Action<GameObject> DoComplete;
}
