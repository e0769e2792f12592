// Stand-in for the game engine: the loop that the host drives (frames, coroutines, physics, input,
// drawing and sound records). Not engine API; the host's part is kept small.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>What one OnGUI pass drew: kind is Button, Box or Texture.</summary>
    public class Drawn
    {
        public string kind, text;
        public Rect rect;
    }

    public static class Host
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double wakeAt;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static double time;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static Vector2? click;
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static readonly List<Touch> nextTouches = new List<Touch>();
        static Vector2? nextClick;

        /// <summary>What the last OnGUI pass drew, in order.</summary>
        public static readonly List<Drawn> drawn = new List<Drawn>();
        /// <summary>Names of the clips played, oldest first; the host empties it when it likes.</summary>
        public static readonly List<string> sounds = new List<string>();
        /// <summary>Exceptions that scripts threw; each was reported and play went on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        public static bool quitRequested;

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetSaveFolder(string path) { Application.persistentDataPath = path; }
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }
        /// <summary>A touch for the next frame, in screen pixels with y from the bottom.</summary>
        public static void AddTouch(Vector2 position, TouchPhase phase) { nextTouches.Add(new Touch { position = position, phase = phase }); }
        /// <summary>A click for the next frame, in GUI coordinates with y from the top.</summary>
        public static void Click(Vector2 point) { nextClick = point; }

        /// <summary>Empties the scene and every record.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects) o.destroyed = true;
            objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); routines.Clear(); touching.Clear();
            keys.Clear(); nextKeys.Clear(); touches.Clear(); nextTouches.Clear(); click = nextClick = null;
            drawn.Clear(); sounds.Clear(); errors.Clear();
            quitRequested = false;
            time = 0;
        }

        /// <summary>One frame: physics, Start, Update, coroutines, OnGUI, then the destroys.</summary>
        public static void Frame()
        {
            keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
            touches.Clear(); touches.AddRange(nextTouches); nextTouches.Clear();
            click = nextClick; nextClick = null;
            time += Time.deltaTime;

            Physics();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            SendToStarted("Update");
            foreach (Routine r in routines.ToList())
            {
                if (routines.Contains(r) && r.wakeAt <= time + 1e-9)
                {
                    routines.Remove(r);
                    Resume(r);
                }
            }
            drawn.Clear();
            SendToStarted("OnGUI");
            click = null;

            foreach (GameObject g in destroyQueue.ToList())
            {
                foreach (GameObject o in g.Tree().ToList()) o.destroyed = true;
                g.transform.SetParentLocal(null);
            }
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.gameObject.destroyed);
            StopInactive();
        }

        /// <summary>Sends the message to every started behaviour on an active object, in the order they were made.</summary>
        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList()) if (b.started && b.gameObject.activeInHierarchy) b.Send(message);
        }

        /// <summary>Runs a routine up to its next yield; WaitForSeconds puts it to sleep on game time.</summary>
        internal static void Resume(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Fail(e);
                return;
            }
            if (!more) return;
            r.wakeAt = r.body.Current is WaitForSeconds w ? time + w.seconds : time;
            routines.Add(r);
        }

        /// <summary>The coroutines of behaviours on inactive or destroyed objects stop.</summary>
        internal static void StopInactive()
        {
            routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        internal static void Fail(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        /// <summary>
        /// Every active sphere against every other active collider. A ball (a solid sphere) is moved
        /// out of a solid box it overlaps. A pair that starts to overlap goes to the scripts on both
        /// objects, and stays in contact while the two are within a hundredth of a unit of touching.
        /// </summary>
        static void Physics()
        {
            List<Collider> live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> fresh = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (!(live[i] is SphereCollider s)) continue;
                for (int k = 0; k < live.Count; k++)
                {
                    Collider c = live[k];
                    if (k == i || (c is SphereCollider && k < i) || c.gameObject == s.gameObject) continue;
                    float gap = Gap(s, c);
                    bool held = touching.Contains((s, c));
                    if (gap < 0f && !s.isTrigger && c is BoxCollider box && !box.isTrigger) PushOut(s, box);
                    if (held ? gap >= 0.01f : gap >= 0f) continue;
                    now.Add((s, c));
                    if (!held) fresh.Add((s, c));
                }
            }
            touching = now;
            foreach ((Collider a, Collider b) in fresh)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Dispatch(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision(b.gameObject));
                Dispatch(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision(a.gameObject));
            }
        }

        static void Dispatch(GameObject target, string message, object arg)
        {
            if (!target.activeInHierarchy) return;
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList()) b.Send(message, arg);
        }

        /// <summary>The distance between the two surfaces; below zero they overlap.</summary>
        static float Gap(SphereCollider s, Collider c)
        {
            Vector3 p = s.transform.position;
            if (c is SphereCollider o) return Vector3.Distance(p, o.transform.position) - Radius(s) - Radius(o);
            Vector3 d = Local((BoxCollider)c, p, out Vector3 half);
            return Vector3.Distance(d, Nearest(d, half)) - Radius(s);
        }

        /// <summary>The point in the box's own unscaled frame, and the box's half size in that frame.</summary>
        static Vector3 Local(BoxCollider box, Vector3 p, out Vector3 half)
        {
            Vector3 h = Vector3.Scale(box.size, box.transform.lossyScale) / 2f;
            half = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            return Quaternion.Inverse(box.transform.rotation) * (p - box.transform.position);
        }

        static Vector3 Nearest(Vector3 d, Vector3 half)
        {
            return new Vector3(Math.Clamp(d.x, -half.x, half.x), Math.Clamp(d.y, -half.y, half.y), Math.Clamp(d.z, -half.z, half.z));
        }

        /// <summary>
        /// Moves the sphere the shortest way out until it touches the box. A centre inside the box
        /// leaves through the nearer of the side faces, so the ball keeps to the flat field.
        /// </summary>
        static void PushOut(SphereCollider s, BoxCollider box)
        {
            float r = Radius(s);
            Vector3 d = Local(box, s.transform.position, out Vector3 half);
            Vector3 near = Nearest(d, half);
            Vector3 outward = d - near;
            if (outward.magnitude > 1e-5f) d = near + outward.normalized * r;
            else if (half.x - Math.Abs(d.x) < half.z - Math.Abs(d.z)) d.x = (d.x < 0f ? -1f : 1f) * (half.x + r);
            else d.z = (d.z < 0f ? -1f : 1f) * (half.z + r);
            s.transform.position = box.transform.position + box.transform.rotation * d;
        }

        /// <summary>The radius scaled by the largest of the object's world scales.</summary>
        static float Radius(SphereCollider s)
        {
            Vector3 l = s.transform.lossyScale;
            return s.radius * Math.Max(Math.Abs(l.x), Math.Max(Math.Abs(l.y), Math.Abs(l.z)));
        }
    }
}
