// Stand-in for the Unity player's own loop: the host-facing entry (EngineHost) and the frame loop, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Build order is call order; build() makes the scene's objects.
        public static void RegisterScene(string name, Action build) => SceneManager.registered.Add((name, build));

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static void StepSeconds(float seconds)
        {
            double end = Time.UnscaledNow + seconds;
            while (Time.UnscaledNow + Time.Eps < end) Engine.Frame();
        }

        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        // Leaves the engine as new.
        public static void Reset()
        {
            foreach (var g in GameObject.all)
            {
                g.destroyed = true;
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour m) m.dying = true;
                }
            }
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            foreach (var c in Coroutine.all) c.done = true;
            Coroutine.all.Clear();
            Engine.pendingDestroy.Clear();
            Engine.deferred.Clear();
            Engine.errors.Clear();
            Engine.suspend = 0;
            Object.nextId = 0;
            SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.values.Clear();
            Screen.width = 1920;
            Screen.height = 1080;
            Screen.fullScreen = true;
            QualitySettings.level = 1;
            Cursor.visible = true;
            Input.axes.Clear();
            GUI.lastLabel = null;
            Application.quitRequested = false;
            Application.persistent = null;
            Random.rng = new System.Random(0);
            DG.Tweening.DOTween.KillAll();
        }
    }

    internal static class Engine
    {
        internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        internal static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        internal static readonly List<ExceptionDispatchInfo> errors = new List<ExceptionDispatchInfo>();
        internal static int suspend;
        internal static bool inFrame;

        // Inside a frame a script's exception is kept and thrown once the frame is done, so the frame
        // finishes as in Unity; outside one it reaches the caller.
        internal static bool Try(Action a)
        {
            if (!inFrame) { a(); return true; }
            try { a(); return true; }
            catch (Exception e) { errors.Add(ExceptionDispatchInfo.Capture(e)); return false; }
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            object r = null;
            Try(() => r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null));
            return r;
        }

        // Awake/OnEnable held back while a scene is built or a copy is made.
        internal static void Flush()
        {
            while (suspend == 0 && deferred.Count > 0)
            {
                MonoBehaviour b = deferred[0];
                deferred.RemoveAt(0);
                b.queued = false;
                b.Refresh();
            }
        }

        static void Call(string message)
        {
            foreach (var b in MonoBehaviour.all.ToArray())
                if (b.on && b.started) Messages.Call(b, message);
        }

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.lastDelta = Time.Frame * Time.timeScale;
                Time.timeD += Time.lastDelta;
                // Fixed steps are not capped here: Unity limits a frame's time by
                // maximumDeltaTime, but this loop runs as many FixedUpdate passes as the scaled
                // frame time calls for.
                while (Time.fixedTimeD + Time.fixedD <= Time.timeD + Time.Eps)
                {
                    Time.fixedTimeD += Time.fixedD;
                    Time.inFixed = true;
                    Call("FixedUpdate");
                    Coroutine.Resume<WaitForFixedUpdate>();
                    Time.inFixed = false;
                }
                SceneManager.Process();
                for (int i = 0; i < MonoBehaviour.all.Count; i++)
                {
                    MonoBehaviour b = MonoBehaviour.all[i];
                    if (b.started || !b.on) continue;
                    b.started = true;
                    if (Messages.Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
                Call("Update");
                Coroutine.ResumeFrameWaits();
                Try(() => DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime));
                Call("LateUpdate");
                // OnGUI runs once per frame here, while Unity calls it once per GUI event, so at
                // least once for layout and once for repaint.
                Call("OnGUI");
                Coroutine.Resume<WaitForEndOfFrame>();
                for (int i = 0; i < pendingDestroy.Count; i++)
                {
                    if (pendingDestroy[i].at > Time.timeD + Time.Eps) continue;
                    Object o = pendingDestroy[i].obj;
                    pendingDestroy.RemoveAt(i--);
                    Object.DestroyNow(o);
                }
            }
            finally
            {
                inFrame = false;
                Time.inFixed = false;
            }
            if (errors.Count == 0) return;
            // Unity logs every script exception and goes on; this stub rethrows only the first
            // exception of the frame to the host, once the frame is done, and drops the rest.
            ExceptionDispatchInfo first = errors[0];
            errors.Clear();
            first.Throw();
        }
    }
}
