// The host: plays the engine's part for the client's scenes. It loads "Login", runs frames at
// about 60 a second in real time and takes the commands in README.md, one a line, from standard
// input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
	/// <summary>
	/// Filled by the reader thread and drained by the main loop, so it must be a concurrent queue.
	/// </summary>
	static ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
	/// <summary>
	/// Volatile so that the main loop sees the flag the reader thread sets once standard input
	/// ends.
	/// </summary>
	static volatile bool inputEnded;
	static Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Clock time, in seconds, before which no further command is taken. It starts at 0, so
	/// commands run at once until a "wait" sets it.
	/// </summary>
	static double waitUntil;

	public static void Main(string[] args) {
		// The first argument replaces the server list URL. This must happen before Login is built,
		// because Login copies the value into Servers.
		if (args.Length > 0) Scenes.serversJsonUrl = args[0];
		Scenes.Register();
		SceneManager.LoadScene("Login");
		// Reading blocks, so it runs on its own thread and frames keep running while no input
		// comes. The thread is a background one, so it doesn't keep the process alive.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
			inputEnded = true;
		}) { IsBackground = true }.Start();

		double last = 0;
		bool quit = false;
		while (!quit && !Engine.quitRequested) {
			double now = clock.Elapsed.TotalSeconds;
			// The frame gets the real time since the previous one. The first frame gets the time
			// since the clock started.
			Engine.Frame((float)(now - last));
			last = now;
			string line;
			// After each frame, queued commands run one after another until the queue is empty or
			// a "wait" pushes waitUntil ahead. For example, "wait 2" holds the rest for two
			// seconds while frames go on.
			while (!quit && clock.Elapsed.TotalSeconds >= waitUntil && lines.TryDequeue(out line)) {
				// With a count of 3, "type NameField hello world" gives ["type", "NameField",
				// "hello world"], so the last part keeps its inner spaces.
				quit = !Run(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
			}
			// End of input quits only once every command has run and the last wait has passed, so
			// a final "wait" still lets frames run.
			if (inputEnded && lines.IsEmpty && clock.Elapsed.TotalSeconds >= waitUntil) quit = true;
			// Aims at 1/60 s after this frame began. For example, a frame that took 5 ms sleeps
			// about 11.7 ms; a slower frame doesn't sleep at all.
			double sleep = last + 1 / 60.0 - clock.Elapsed.TotalSeconds;
			if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
		}
		// Reached whether the loop ended by "quit", by end of input or by Application.Quit.
		Engine.Quit();
	}

	/// <summary>
	/// Runs one command; false for quit.
	/// </summary>
	static bool Run(string[] words) {
		// A blank line splits into no words and is ignored.
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1] : string.Empty;
		string rest = words.Length > 2 ? words[2] : string.Empty;
		try {
			switch (words[0]) {
				case "type":
					// Sets the text in one step, with no key events.
					Find(arg).GetComponent<InputField>().text = rest;
					break;
				case "click":
					Click(Find(arg));
					break;
				case "press":
					// Key names must match a KeyCode exactly, with the same case; any other name
					// throws ArgumentException, which is reported below.
					Input.PressKey(Enum.Parse<KeyCode>(arg));
					break;
				case "hold":
				case "release":
					Input.SetKey(Enum.Parse<KeyCode>(arg), words[0] == "hold");
					break;
				case "touch":
					// For "touch 0 12.5 3", arg is "0" and rest is "12.5 3". If y is missing, the
					// IndexOutOfRangeException is reported below.
					string[] xy = rest.Split(' ');
					Input.SetTouch(int.Parse(arg), new Vector2(Number(xy[0]), Number(xy[1])));
					break;
				case "lift":
					Input.EndTouch(int.Parse(arg));
					break;
				case "wait":
					// Measured from now; a new "wait" replaces the previous one.
					waitUntil = clock.Elapsed.TotalSeconds + Number(arg);
					break;
				case "show":
					// Joins the words again, so "show Main Camera" matches a name with a space.
					// The match is a substring, and every active object that contains it is
					// listed.
					string part = (arg + " " + rest).Trim();
					foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy && o.name.Contains(part))) {
						Console.WriteLine("show: " + go.name + " " + go.transform.position + " " + Describe(go));
					}
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		} catch (Exception e) when (e is NullReferenceException || e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
			Console.WriteLine("can't run '" + string.Join(" ", words) + "': " + e.Message);
		}
		return true;
	}

	/// <summary>
	/// Pointer down and then up on the object's EventTrigger.
	/// </summary>
	public static void Click(GameObject go) {
		EventTrigger trigger = go.GetComponent<EventTrigger>();
		foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp }) {
			// Each list is copied before the calls, so a callback that changes the triggers can't
			// break the loop. An object with no EventTrigger throws NullReferenceException, which
			// Run reports.
			foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type).ToList()) entry.callback.Invoke(new BaseEventData());
		}
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same whatever the machine's locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Find(string name) {
		// Takes the first active object whose name matches exactly; inactive objects are never
		// found.
		GameObject go = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		if (go == null) throw new ArgumentException("no active object " + name);
		return go;
	}

	/// <summary>
	/// The first match wins, in this order: Text, TextMesh, InputField, then the renderer's colour.
	/// </summary>
	static string Describe(GameObject go) {
		Text text = go.GetComponent<Text>();
		if (text != null) return "\"" + text.text + "\"";
		TextMesh textMesh = go.GetComponent<TextMesh>();
		if (textMesh != null) return "\"" + textMesh.text + "\"";
		InputField field = go.GetComponent<InputField>();
		if (field != null) return "\"" + field.text + "\"";
		MeshRenderer renderer = go.GetComponent<MeshRenderer>();
		if (renderer != null && renderer.material != null) return renderer.material.color.ToString();
		return string.Empty;
	}
}
