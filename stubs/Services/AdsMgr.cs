// Stand-in for the publisher SDK's AdsMgr: records the tag of every extra ad the game asks for
// (AdsMgr.ShownTags) and shows nothing.
using System.Collections.Generic;

namespace MyGameSDK
{
    public class AdsMgr
    {
        public static readonly List<string> ShownTags = new List<string>();

        public static void Reset() { ShownTags.Clear(); }

        private static readonly AdsMgr instance = new AdsMgr();

        public static AdsMgr getInstance()
        {
            return instance;
        }

        public void showExtraAd(string tag)
        {
            ShownTags.Add(tag);
        }
    }
}
