/*
 * Parses one JSON TextAsset in Awake and serves sections of it: per-animal animator states,
 * animation events, sound IDs mapped to file names, the animals that need no registration, and
 * localized text. All access goes through the static Instance set in Awake, so callers must run
 * after this object has woken.
 */
using UnityEngine;
using LitJson;

public class AnimatorConfig : MonoBehaviour
{
    /// <summary>
    /// Top-level JSON keys of the config sections.
    /// </summary>
    static string AnimalBasis = "AnimalBasis";
    static string AnimationEventString = "AnimationEvent";
    static string SoundConfig = "SoundConfig";
    static string AnimalPass = "Pass";
    static string LanguageConfig = "Language";

    public TextAsset mjsonAssets;
    JsonData mJsonConfig;
    JsonData mSoundConfig;

    static AnimatorConfig _instance;
    void Awake()
    {
        _instance = this;
        // Parsed once; every getter reads from this tree.
        mJsonConfig = JsonMapper.ToObject(mjsonAssets.text);
    }

    public static AnimatorConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                // Only logs; the null is still returned to the caller.
                Debug.LogError("Oh,instance null");
            }
            return _instance;
        }
    }

    bool isInitLanguage = false;
    string mLanguageType = "en";
    public string getAnimalAnimator(string mname, string animatorState)
    {
        return mJsonConfig[AnimalBasis][mname][animatorState].ToString();
    }

    public JsonData getAnimalBasisJsonData()
    {
        return mJsonConfig[AnimalBasis];
    }

    public JsonData getAnimationEventData()
    {
        return mJsonConfig[AnimationEventString];
    }

    public JsonData getSoundConfigData()
    {
        // The section is looked up once and then cached.
        if (mSoundConfig == null)
        {
            mSoundConfig = mJsonConfig[SoundConfig];
        }
        return mSoundConfig;
    }

    public string getSoundFileFromID(string soundid)
    {
        return getSoundConfigData()[soundid].ToString();
    }

    public JsonData getRootJsonData()
    {
        return mJsonConfig;
    }


    public bool IsAnimalNotNeedRegister(string animalName)
    {
        // Membership is decided by the keys of the Pass object; its values are never read.
        return mJsonConfig[AnimalPass].Keys.Contains(animalName);
    }

    public string getLanguageText(string id)
    {
        // The language is chosen on the first call and kept afterwards. Any Chinese variant
        // selects zh and every other language selects en, and the text is then read from
        // Language[lang][id].
        if (!isInitLanguage)
        {
            isInitLanguage = true;
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                mLanguageType = "zh";
            }
            else
            {
                mLanguageType = "en";
            }
        }
        return mJsonConfig[LanguageConfig][mLanguageType][id].ToString();
    }
}
