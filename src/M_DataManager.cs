/*
 * Routes the event bus's load, save and user-flag events to M_SaveAndLoad and holds the two
 * records other code reads through Instance. Awake registers the listeners on the first copy;
 * INIT_EVENT_LISTENER_IN_MANAGER registers them again, so the set can be rebuilt after
 * RemoveAllExceptEvent clears other events. OnEvent either loads, saves or patches data and
 * returns, or changes one user flag and falls through to a user-file write.
 */
using NorvelixLibrary;
using UnityEngine;

/// <summary>
/// Keeps the user record and the game data. It shares the manager object with M_GameManager and
/// survives scene loads. User flags are saved as soon as they change; game data is written on
/// DATA_SAVE and read back on DATA_ROAD, so the run in memory stays as loaded until then.
/// </summary>
public class M_DataManager : MonoBehaviour, IEventListener
{
    private static M_DataManager instance;

    public DBUser dbUser = new DBUser();
    public DBData dbData = new DBData();

    public static M_DataManager Instance
    {
        get { return instance; }
        // The setter does nothing, so instance is set only in Awake.
        set { }
    }

    private void Awake()
    {
        // Only the first copy becomes instance; a later copy destroys just its own component,
        // leaving its GameObject in place.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Registered in Awake, before M_GameManager.Start posts USER_ROAD.
            M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
            InitEventListener();
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.USER_ROAD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DATA_ROAD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DATA_SAVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_VARIABLE_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        // Each param is unboxed to the exact type its case expects, so posting the wrong type
        // throws InvalidCastException. Returning cases skip the user-file write below.
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                InitEventListener();
                return;
            case EnumList.EVENT_TYPE.USER_ROAD:
                // The whole record is replaced, so changes made to the old dbUser before this
                // point are dropped.
                dbUser = M_SaveAndLoad.LoadUser();
                return;
            case EnumList.EVENT_TYPE.DATA_ROAD:
                dbData = M_SaveAndLoad.LoadData();
                return;
            case EnumList.EVENT_TYPE.DATA_SAVE:
                // The poster's param is written, not dbData, and dbData in memory stays as it was.
                M_SaveAndLoad.SaveData((DBData)param);
                return;
            case EnumList.EVENT_TYPE.UPDATE_VARIABLE_CLEAR:
                OnVariableClear((DBData)param);
                return;
            case EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER:
                SocialPlatformManager.Instance.ReportCompleteFlower((int)param);
                return;
            case EnumList.EVENT_TYPE.UPDATE_BEST_SCORE:
                dbUser.bestScore = (int)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE:
                dbUser.isBGMMute = (bool)param;
                // MuteControl's first argument is true for the BGM flag here and false for the
                // effect flag below.
                M_SoundManager.Instance.MuteControl(true, dbUser.isBGMMute);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
                dbUser.isEffectMute = (bool)param;
                M_SoundManager.Instance.MuteControl(false, dbUser.isEffectMute);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS:
                dbUser.isBuyNoAds = (bool)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_FIRST:
                dbUser.isFirst = (bool)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA:
                dbUser.isHaveData = (bool)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_SEEN_ADS:
                dbUser.isSeenAds = (bool)param;
                break;
        }
        // Every user flag above is saved as soon as it changes.
        M_SaveAndLoad.Save();
    }

    /// <summary>
    /// Only the two flags are taken from param, in memory and in the saved data.
    /// </summary>
    private void OnVariableClear(DBData param)
    {
        dbData.isLogoSeen = param.isLogoSeen;
        dbData.isSeenCrossMarketing = param.isSeenCrossMarketing;
        // The file copy is read fresh so that only the two flags change on disk and the unsaved
        // run in dbData is not written. With no data file, LoadData gives a new DBData, so a
        // new-game record carrying these two flags is saved.
        DBData savedData = M_SaveAndLoad.LoadData();
        savedData.isLogoSeen = param.isLogoSeen;
        savedData.isSeenCrossMarketing = param.isSeenCrossMarketing;
        M_SaveAndLoad.SaveData(savedData);
    }
}
