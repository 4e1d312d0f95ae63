using System.Collections;
using UnityEngine;

public class GameRegister : MonoBehaviour
{
    static string RegisterKey = "GameRegister";
    static bool misRegister = false;
    public string mRegisterUrl;

    void Awake()
    {
        GameBulletinBoard.GameRegister = this;
    }

    public static void PreloadSystemRegister()
    {
        misRegister = PlayerPrefs.GetInt(RegisterKey, 0) == 1;
    }

    public bool IsArZooRegister()
    {
        return misRegister;
    }

    void OnResultQRString(string code)
    {
        GameBulletinBoard.ARUIManager.OnRegisterBegin();
        StartCoroutine(PostRegisterCode(code));
    }

    /// <summary>
    /// Only the server decides: no error means the code is accepted.
    /// </summary>
    IEnumerator PostRegisterCode(string code)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        WWW www = new WWW(mRegisterUrl, form);
        yield return www;
        bool isSuccess = string.IsNullOrEmpty(www.error);
        if (isSuccess)
        {
            misRegister = true;
            PlayerPrefs.SetInt(RegisterKey, 1);
            PlayerPrefs.Save();
        }
        GameBulletinBoard.ARUIManager.OnRegisterComplete(isSuccess, string.IsNullOrEmpty(www.text) ? www.error : www.text);
    }
}
