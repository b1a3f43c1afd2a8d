/*
 * Stand-in for Unity's built-in components and assets: Camera (Camera.main is the one tagged
 * MainCamera; screen units are world units), renderers, TextMesh, AudioSource (each call logs the
 * clip), ParticleSystem, legacy Animation, Animator (a clip table: a played state or trigger runs
 * for its clip's length, scaled by speed, then sends the clip's end event to the object's
 * scripts), Rigidbody, the 2D colliders and Physics2D (axis-aligned boxes at the transform's
 * position, z ignored), and blank art assets (Sprite, Font, Material, AudioClip).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Font : Object
    {
        public Material material;
    }

    public class AudioClip : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    [Serializable]
    public class Gradient
    {
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
            }
        }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Returns the point unchanged, so screen pixels count as world units, while Unity's
            // Camera maps screen pixels through its projection into world space.
            return position;
        }
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
        public Material material;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
        public Font font;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// This and Play and Stop only log the clip's name, or none. Unity's AudioSource plays the
        /// clip.
        /// </summary>
        public void PlayOneShot(AudioClip sound)
        {
            Debug.Log("Sound: " + (sound != null ? sound.name : "none"));
        }

        public void Play()
        {
            Debug.Log("Music: play " + (clip != null ? clip.name : "none"));
        }

        public void Stop()
        {
            Debug.Log("Music: stop " + (clip != null ? clip.name : "none"));
        }
    }

    public sealed class ParticleSystem : Component
    {
        Color color = Color.white;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.color; }
                set { system.color = value; }
            }
        }

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>Nothing is drawn, so there is nothing to emit.</summary>
        public void Play()
        {
        }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public List<AnimationClip> clips = new List<AnimationClip>();

        /// <summary>
        /// Does nothing, while Unity's Animation.Stop stops every playing animation.
        /// </summary>
        public void Stop()
        {
        }

        public void RemoveClip(AnimationClip clip)
        {
            clips.Remove(clip);
        }

        public IEnumerator GetEnumerator()
        {
            return clips.Select(c => new AnimationState { clip = c }).ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// The clip table of an animator. Clip is a stand-in addition: the host lists each state or
    /// trigger with its length at speed 1 and the method its end event calls (or none).
    /// </summary>
    public sealed class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, (float length, string endEvent)> clips = new Dictionary<string, (float, string)>();

        public RuntimeAnimatorController Clip(string stateOrTrigger, float length, string endEvent = null)
        {
            clips[stateOrTrigger] = (length, endEvent);
            return this;
        }
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        [NonSerialized] string state;
        [NonSerialized] float elapsed;
        [NonSerialized] float length;
        [NonSerialized] string endEvent;
        [NonSerialized] bool running;

        public void Play(string stateName)
        {
            if (!Begin(stateName))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
            }
        }

        /// <summary>
        /// Starts the named clip at once. Unity instead sets a trigger parameter for the
        /// controller's transitions. An unknown name is ignored without the warning that Play
        /// gives.
        /// </summary>
        public void SetTrigger(string name)
        {
            Begin(name);
        }

        /// <summary>A bool turned on starts the clip of that name, as its transition would.</summary>
        public void SetBool(string name, bool value)
        {
            if (value)
            {
                Begin(name);
            }
        }

        bool Begin(string name)
        {
            if (runtimeAnimatorController == null || !runtimeAnimatorController.clips.TryGetValue(name, out var clip))
            {
                return false;
            }
            state = name;
            elapsed = 0;
            length = clip.length;
            endEvent = clip.endEvent;
            running = true;
            return true;
        }

        internal void Advance(float deltaTime)
        {
            if (!running)
            {
                return;
            }
            elapsed += deltaTime * speed;
            if (elapsed + 1e-5f >= length)
            {
                running = false;
                if (endEvent != null)
                {
                    Engine.SendMessage(gameObject, endEvent);
                }
            }
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        /// <summary>
        /// Takes no ForceMode and changes velocity at once by force / mass * Time.deltaTime, while
        /// Unity applies the force on its next physics step. For example, a force of (4,0,0) with
        /// mass 2 and deltaTime 0.5 adds (1,0,0).
        /// </summary>
        public void AddForce(Vector3 force)
        {
            velocity += force / mass * Time.deltaTime;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    [Serializable]
    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useTriggers;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        internal Vector2 Center
        {
            get { return (Vector2)transform.position + offset; }
        }

        internal bool Contains(Vector2 point)
        {
            Vector2 c = Center, s = Size;
            return Math.Abs(point.x - c.x) <= s.x / 2 && Math.Abs(point.y - c.y) <= s.y / 2;
        }

        internal bool Overlaps(Collider2D other)
        {
            Vector2 a = Center, b = other.Center, sa = Size, sb = other.Size;
            return Math.Abs(a.x - b.x) < (sa.x + sb.x) / 2 && Math.Abs(a.y - b.y) < (sa.y + sb.y) / 2;
        }

        /// <summary>Fills results with the enabled colliders overlapping this one, nearest first.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            // useTriggers in the filter is ignored here. Unity uses it to include or leave out
            // trigger colliders.
            var hits = Engine.colliders
                .Where(c => c != this && !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && Overlaps(c))
                .Where(c => !contactFilter.useLayerMask || (contactFilter.layerMask.value & (1 << c.gameObject.layer)) != 0)
                .OrderBy(c => (c.Center - Center).magnitude)
                .ToList();
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size { get { return size; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// With a zero direction: the enabled collider on an active object under the point (the
        /// nearest to the camera, then the newest).
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // direction and distance are ignored, so only colliders that contain origin count.
            // Unity casts a ray from origin along direction, up to distance.
            var hit = Engine.colliders
                .Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.Contains(origin))
                .OrderBy(c => c.transform.position.z)
                .ThenByDescending(c => c.gameObject.serial)
                .FirstOrDefault();
            return new RaycastHit2D { collider = hit };
        }
    }
}
