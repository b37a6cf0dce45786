// Stand-in for the Google Analytics V3 plugin component: sends nothing, records whether a session
// is open (InSession).
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public bool InSession { get; private set; }

    public void StartSession()
    {
        InSession = true;
    }

    public void StopSession()
    {
        InSession = false;
    }
}
