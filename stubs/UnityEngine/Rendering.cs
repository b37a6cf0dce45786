// Stand-in for the Unity engine's rendering, sound and animation components: Sprite, Texture,
// Texture2D, Renderer, SpriteRenderer, LineRenderer, Camera (orthographic), Animator, AudioSource.
// Nothing is drawn or played; the components keep the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A picture cut from a texture; rect is its area on the texture in pixels.</summary>
    public class Sprite : Object
    {
        public Sprite(Rect rect = default)
        {
            this.rect = rect;
        }

        public Rect rect { get; }
        public Rect textureRect => rect;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A line through its points (two by default) with colours at both ends.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>An orthographic camera looking down the z axis from its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects.ToArray())
                {
                    if (go.Live && go.CompareTag("MainCamera"))
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        // Pixels per world unit: the view is 2 * orthographicSize units high.
        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f,
                (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit,
                c.y + (s.y - Screen.height / 2f) / PixelsPerUnit, c.z + s.z);
        }
    }

    /// <summary>Keeps the parameters the scripts set.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    /// <summary>A sound source: Play starts it from the beginning, Stop ends it.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
