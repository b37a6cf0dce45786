/*
 * Shows a cross-promotion panel at most once per app run. When a launch countdown kept in
 * ObscuredPrefs reaches zero, it posts this game's id to a server, loads the returned image into a
 * RawImage, fades and scales the panel in, and keeps the returned store link for GoMarket. Start
 * decides whether to fetch, post then starts GetTexture, and the panel's buttons call GoMarket or
 * UIOut.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Boomlagoon.JSON;
using CodeStage.AntiCheat.ObscuredTypes;




public class CrossMarketingManager : MonoBehaviour
{

    public RawImage img;
    public GameObject crossCanvas;
    private string MarketURL;
    public string GetDataURL = "http://203.0.113.10/get_url";
    const string GAME_ID_KEY = "game_id";
    const int GAME_ID = 26;

    JSONObject json = new JSONObject();
    //세로
    int width = 400;
    int height = 600;

    /// <summary>
    /// This is the number of launches to skip before the first fetch. It only seeds the stored
    /// countdown when the key is missing, so changing it in the Inspector later does not reset a
    /// saved count.
    /// </summary>
    [Range(0, 10)] public int willShowAfterRetension = 5;
    const string WILL_SHOW_AFTER_RETENSION_KEY = "ShowAfterRetension";

    /// <summary>
    /// Because this is static, it survives scene reloads, and Start does its work only on the first
    /// call in a process.
    /// </summary>
    public static bool checkLogin = false;



    void Start()
    {
        if (checkLogin == false)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // With the default 5, launches one to five take the count from 5 down to 0, and
                // launch six reads 0 and fetches. The count then stays at 0, so each later online
                // launch fetches. Offline launches leave the count alone.
                if (getwillShowAfterRetensionPref() <= 0)
                {
                    StartCoroutine(post());
                }
                else
                {
                    decreaseShowAfterRetensionPref();
                }
            }
            checkLogin = true;
        }
    }

    public void GoMarket()
    {
        Application.OpenURL(MarketURL);
    }
    public void UIOut()
    {
        crossCanvas.SetActive(false);
    }
    IEnumerator post()
    {
        WWWForm form = new WWWForm();
        form.AddField(GAME_ID_KEY, GAME_ID);
        WWW www = new WWW(GetDataURL, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("WWW Error: " + www.error);
        }
        else
        {
            JSONObject json = JSONObject.Parse(www.text);

            StartCoroutine(GetTexture(json.GetString("game_img")));
            MarketURL = json.GetString("game_android_url");
        }
        www.Dispose();


    }

    IEnumerator GetTexture(string link)
    {
        WWW www = new WWW(link);
        yield return www;
        if (www.error == null)
        {
            img.texture = www.texture;
            crossCanvas.SetActive(true);
            crossCanvas.GetComponent<Image>().DOFade(0.6f, 1).SetEase(Ease.Linear);
            img.transform.localScale = Vector3.zero;
            img.transform.DOScale(Vector3.one, 1.5f).SetEase(Ease.InOutBack);
        }
        else
        {
            yield return null;
        }

        www.Dispose();
        www = null;
    }


    int getwillShowAfterRetensionPref()
    {
        if (!ObscuredPrefs.HasKey(WILL_SHOW_AFTER_RETENSION_KEY))
        {
            ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, willShowAfterRetension);
        }
        return ObscuredPrefs.GetInt(WILL_SHOW_AFTER_RETENSION_KEY);
    }

    void decreaseShowAfterRetensionPref()
    {
        if (!ObscuredPrefs.HasKey(WILL_SHOW_AFTER_RETENSION_KEY))
        {
            ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, willShowAfterRetension);
        }
        int remaining = ObscuredPrefs.GetInt(WILL_SHOW_AFTER_RETENSION_KEY) - 1;
        ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, remaining);
        Debug.Log("CrossCount   ShowAfterRetension");
    }
}
