// Stand-in for the Unity engine, which is the host here and is not rebuilt: its player loop at 60
// frames a second (scene loads, physics, Start, Update, Invoke and coroutines), Time, Application,
// SceneManager and WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float time)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool loading;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame();
        }

        /// <summary>
        /// Each frame here adds exactly timeScale/60 to Time.time, whereas Unity measures the real
        /// time since the last frame. With timeScale 0, deltaTime is 0 and physics is skipped.
        /// </summary>
        public static void Frame()
        {
            if (SceneManager.pending != null) Load();
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            if (Time.deltaTime > 0) Physics();
            var behaviours = Live<MonoBehaviour>().Where(b => b.awoken && b.enabled).ToList();
            foreach (var b in behaviours.Where(b => !b.started && Alive(b))) { b.started = true; b.Send("Start"); }
            foreach (var b in behaviours.Where(Alive)) b.Send("Update");
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (!call.target.destroyed) call.target.Send(call.method);
            }
            foreach (var c in coroutines.Where(c => c.time <= Time.time).ToList())
            {
                coroutines.Remove(c);
                if (!c.owner.destroyed) Resume(c.owner, c.routine);
            }
        }

        internal static IEnumerable<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        // Awake runs once a behaviour's object is active, and for a scene being loaded only once it is built.
        internal static void AwakeAll()
        {
            if (loading) return;
            foreach (var b in Live<MonoBehaviour>())
                if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; b.Send("Awake"); }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
        }

        static void Load()
        {
            var build = SceneManager.builders[SceneManager.pending];
            SceneManager.pending = null;
            objects.Where(o => o.transform.parent == null && !o.kept).ToList().ForEach(Object.Destroy);
            loading = true;
            build();
            loading = false;
            AwakeAll();
        }

        /// <summary>
        /// Unity steps 2D physics at a fixed rate and pushes solid colliders apart. Here each
        /// non-kinematic body moves once per frame under gravity, and the only contact effect is
        /// OnTriggerEnter2D sent to both objects when two boxes start to overlap.
        /// </summary>
        static void Physics()
        {
            foreach (var body in Live<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0);
            }
            var colliders = Live<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter2D", b));
                    b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter2D", a));
                }
            touching = now;
        }
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The start registers how each scene is built, standing in for the scene files.
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        // As in Unity, the scene changes at the next frame.
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}
