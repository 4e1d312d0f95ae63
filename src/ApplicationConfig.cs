/*
 * On the first getInstance call, loads Config/ApplicationConfig from Resources, maps its JSON onto
 * the nested application and compile fields, and returns that same cached object on every later
 * call.
 */
using LitJson;
using UnityEngine;
using System;

[Serializable]
public class ApplicationConfig
{
    [Serializable]
    public class Application
    {
        public string name;
    };
    [Serializable]
    public class Compile
    {
        public string type;
        public string attachment;
    };
    public Application application;
    public Compile compile;
    private static ApplicationConfig applicationConfig = null;
    public static ApplicationConfig getInstance()
    {
        if (applicationConfig == null)
        {
            string str = Resources.Load<TextAsset>("Config/ApplicationConfig").text;
            applicationConfig = JsonMapper.ToObject<ApplicationConfig>(str);
        }
        return applicationConfig;
    }
}
