// Stands in for the Unity engine: a plain replacement, written from what the scripts call, that
// lets them run. The components the scripts use, and sound clips.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Moved by its velocity times the step each frame.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
    }

    /// <summary>
    /// A trigger circle whose radius scales with its transform's localScale.
    /// </summary>
    public class Collider2D : Component
    {
        public float radius = 0.5f;
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public int sortingOrder;
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Logs each clip it plays and is busy until the clip's length has passed.
    /// </summary>
    public class AudioSource : Component
    {
        private float playingUntil;

        public bool isPlaying => Time.time < playingUntil;

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log(name + " plays " + clip.name);
            playingUntil = Math.Max(playingUntil, Time.time + clip.length);
        }
    }

    /// <summary>
    /// An orthographic camera; Camera.main is the one tagged MainCamera.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        // 0 to 1 across the view on each axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / (2 * orthographicSize * aspect) + 0.5f, offset.y / (2 * orthographicSize) + 0.5f, offset.z);
        }
    }
}
