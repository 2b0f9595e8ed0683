// Stand-in for the Unity engine, which is the host here and is not rebuilt: the components and
// assets the game's scripts use (2D physics, Camera, SpriteRenderer, Animator, AudioSource, Sprite)
// and UnityEngine.UI's Image, Text and Button.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool isKinematic;
    }

    // A box of the given size around its object's position.
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
        }
    }

    public class EdgeCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public void SetBool(int id, bool value) => bools[id] = value;
        public static int StringToHash(string name) => name.GetHashCode();
    }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;

        public void Play()
        {
            if (!mute) Debug.Log("sound: " + gameObject.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour { }
}
