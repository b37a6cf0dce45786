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
    const string key = "game_id";
    const int value = 26;

    JSONObject json = new JSONObject();
    //세로
    int width = 400;
    int height = 600;

    [Range(0, 10)] public int willShowAfterRetension = 5;
    const string WILL_SHOW_AFTER_RETENSION_KEY = "ShowAfterRetension";

    public static bool checkLogin = false;



    void Start()
    {
        if (checkLogin == false)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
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
        form.AddField(key, value);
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
            crossCanvas.gameObject.SetActive(true);
            crossCanvas.GetComponent<Image>().DOFade(0.6f, 1).SetEase(Ease.Linear);
            img.GetComponent<Transform>().localScale = Vector3.zero;
            img.GetComponent<Transform>().DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.5f).SetEase(Ease.InOutBack);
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
            ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, this.willShowAfterRetension);
        }
        int willShowAfterRetension = ObscuredPrefs.GetInt(WILL_SHOW_AFTER_RETENSION_KEY) - 1;
        ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, willShowAfterRetension);
        Debug.Log("CrossCount   ShowAfterRetension");
    }
}
