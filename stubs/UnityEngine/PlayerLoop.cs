// Part of the Unity engine stand-in (Unity cannot run here): the player loop that steps frames, and the input a driver or test feeds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static int frame;
		internal static double time;
		internal static float deltaTime;

		// True once Application.Quit() went through (no OnApplicationQuit handler cancelled it).
		public static bool HasQuit { get; private set; }

		private static int Rate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

		// Frames at Application.targetFrameRate in real time until the application quits.
		public static void Run()
		{
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			while (!HasQuit)
			{
				Step();
				next += 1.0 / Rate;
				double wait = next - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				else if (wait < -0.25) next = clock.Elapsed.TotalSeconds;
			}
		}

		// One frame: Start, Update, coroutines, LateUpdate, OnGUI for key events, end of frame, destroys.
		// Game time advances by 1 / Application.targetFrameRate.
		public static void Step()
		{
			// This is a fixed step here, unlike Unity, where deltaTime is the measured time of the
			// last frame.
			deltaTime = 1f / Rate;
			frame++;
			time += deltaTime;
			List<Event> events = Input.NextFrame();
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started || !b.enableSent || b.destroyed) continue;
				b.started = true;
				if (b.Send("Start") is IEnumerator routine) b.StartCoroutine(routine);
			}
			Send("Update");
			Resume(false);
			Send("LateUpdate");
			// OnGUI runs only once per key event here; Unity also calls it every frame for layout
			// and repaint.
			foreach (Event e in events)
			{
				Event.current = e;
				Send("OnGUI");
			}
			Event.current = null;
			Resume(true);
			DestroyDue();
			if (Application.quitRequested) Quit();
		}

		public static void PressKey(KeyCode key) { Input.Queue(key, true); }

		public static void ReleaseKey(KeyCode key) { Input.Queue(key, false); }

		public static void PressMouse(int button) { Input.Queue(KeyCode.Mouse0 + button, true); }

		public static void ReleaseMouse(int button) { Input.Queue(KeyCode.Mouse0 + button, false); }

		public static void MoveMouse(Vector3 position) { Input.mousePositionField = position; }

		public static void Tilt(Vector3 acceleration) { Input.accelerationField = acceleration; }

		private static void Send(string message)
		{
			int count = behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started && b.enableSent && !b.destroyed) b.Send(message);
			}
		}

		private static void Resume(bool frameEnd)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.Ready(frameEnd)) c.Advance();
			coroutines.RemoveAll(c => c.done);
		}

		private static void DestroyDue()
		{
			while (true)
			{
				List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= time + 1e-6);
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= time + 1e-6);
				foreach (KeyValuePair<Object, double> d in due)
					d.Key.DestroyNow();
			}
			behaviours.RemoveAll(b => b.destroyed);
			GameObject.all.RemoveAll(g => g.destroyed);
		}

		// OnApplicationQuit to every script; unless one cancels, the scene is torn down (OnDisable, OnDestroy).
		private static void Quit()
		{
			Application.quitRequested = false;
			Application.quitCancelled = false;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && !b.destroyed) b.Send("OnApplicationQuit");
			if (Application.quitCancelled) return;
			HasQuit = true;
			PlayerPrefs.Save();
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null) go.DestroyNow();
			DestroyDue();
		}
	}
}
