// Stand-in for the UniShare plugin component: takes no picture and opens no share sheet, records
// how many times the game asked to take a screenshot and share it (ShareCount).
using UnityEngine;

public class UniShare : MonoBehaviour
{
    public int ShareCount { get; private set; }

    public void TakeScreenshotAndShare()
    {
        ShareCount++;
    }
}
