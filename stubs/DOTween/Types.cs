// Stand-in for the tween library's global settings and small types (DG.Tweening): DOTween.timeScale,
// Ease, LoopType, RotateMode and Color2, as the game's scripts use them.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Multiplies the time of every tween that runs on scaled time.
        public static float timeScale = 1f;
    }

    public enum Ease
    {
        Linear,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,           // each axis takes the shorter way round
        FastBeyond360   // each axis goes the full way from start to end angle
    }

    // A pair of colours: the start and end colour of a line renderer.
    public struct Color2
    {
        internal Color ca;
        internal Color cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }
}
