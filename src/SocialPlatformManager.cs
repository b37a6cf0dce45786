using UnityEngine;

/// <summary>
/// Leaderboard and achievements through the engine's social platform: the best score goes to
/// the leaderboard, waves reached and flowers raised to the top level unlock achievements.
/// </summary>
public class SocialPlatformManager : MonoBehaviour
{
    public static SocialPlatformManager Instance;

    public const string leaderBoardId = "YOUR_LEADERBOARD_ID";
    // An achievement for each wave in achivementWave, reached by the best score.
    public int[] achivementWave = { 10, 20, 30, 50, 100 };
    public string[] waveAchivementId = { "YOUR_WAVE_10_ID", "YOUR_WAVE_20_ID", "YOUR_WAVE_30_ID", "YOUR_WAVE_50_ID", "YOUR_WAVE_100_ID" };
    // An achievement for each flower kind raised to its top level, indexed by kind.
    public string[] flowerAchivementId = { "YOUR_FAST_ID", "YOUR_BACK_ID", "YOUR_POISON_ID", "YOUR_SPLASH_ID", "YOUR_AGGRO_ID", "YOUR_LINE_ID" };

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {
        Social.localUser.Authenticate((success) => { Debug.Log("Social login: " + success); });
    }

    public void ReportLeaderBoard()
    {
        Social.ReportScore(M_DataManager.Instance.dbUser.bestScore, leaderBoardId, (success) => { Debug.Log("ReportLeaderBoard: " + success); });
    }

    public void CheckWaveAchivement()
    {
        for (int i = 0; i < achivementWave.Length; i++)
        {
            if (M_DataManager.Instance.dbUser.bestScore >= achivementWave[i])
            {
                ReportAchivement(waveAchivementId[i]);
            }
        }
    }

    public void ReportCompleteFlower(int kind)
    {
        ReportAchivement(flowerAchivementId[kind]);
    }

    public void ShowAchivements()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    private void ReportAchivement(string id)
    {
        Social.ReportProgress(id, 100.0, (success) => { Debug.Log("ReportAchivement " + id + ": " + success); });
    }
}
