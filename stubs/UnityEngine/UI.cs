// Stand-in for the Unity engine's UI components (UnityEngine.UI): Graphic with its colour, and
// Image, Text, RawImage and Button holding what the scripts set. Nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    /// <summary>A button; image is the Image it tints (the one on its object unless set).</summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        Image targetImage;

        public Image image
        {
            get { return targetImage != null ? targetImage : GetComponent<Image>(); }
            set { targetImage = value; }
        }
    }
}
