// Stand-in for the engine's components that the table uses: Animator (its bool parameters only),
// AudioSource (no sound: Play marks it playing), SpriteRenderer, Sprite and Texture2D (blank).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        internal override Component CloneFor(GameObject owner)
        {
            Animator copy = (Animator)base.CloneFor(owner);
            copy.bools = new Dictionary<string, bool>(bools);
            return copy;
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>
        /// A sprite of the rectangle of the texture, pixelsPerUnit pixels to a world unit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { bounds = new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) } };
        }
    }
}
