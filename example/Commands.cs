/*
 * Turns one typed command line into an action on the running scene, then reports what changed on
 * screen as text. Execute splits the line, finds the named active object through Find, and drives
 * its UI component or the Input state. After an action it advances one engine step and compares a
 * fresh Screen snapshot with the one kept in screen. That field is the only state carried between
 * calls; show and where read and return without stepping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The start's typed commands; each returns what changed on screen (or what `show` and `where` ask for).
public class Commands
{
	/// <summary>
	/// Last snapshot; it starts empty, so the first action lists every current line with a plus.
	/// </summary>
	List<string> screen = new List<string>();

	public static GameObject Find(string name)
	{
		return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name)
			?? throw new ArgumentException("no active object named " + name);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static List<string> Screen()
	{
		List<string> lines = Object.FindObjectsOfType<Text>().Select(t => t.name + ": " + t.text).ToList();
		lines.AddRange(Object.FindObjectsOfType<Page>().Select(p => "page " + p.name));
		lines.AddRange(Object.FindObjectsOfType<Transform>().Where(t => t.name.ToLower().Contains("popup")).Select(t => "popup " + t.name));
		return lines;
	}

	public string Execute(string line)
	{
		// The split keeps at most three parts, so the rest of the line stays whole: "type Name
		// hello world" sets "hello world".
		string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "click": Find(w[1]).GetComponent<Button>().onClick.Invoke(); break;
				case "type": Find(w[1]).GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
				case "choose":
					GameObject g = Find(w[1]);
					if (g.GetComponent<Slider>() != null) g.GetComponent<Slider>().value = Number(w[2]);
					else g.GetComponent<Dropdown>().value = (int)Number(w[2]);
					break;
				case "drag":
					PointerEventData e = new PointerEventData { delta = new Vector2(Number(w[2]), 0f) };
					GameObject h = Find(w[1]);
					h.GetComponent<IBeginDragHandler>()?.OnBeginDrag(e);
					h.GetComponent<IDragHandler>()?.OnDrag(e);
					h.GetComponent<IEndDragHandler>()?.OnEndDrag(e);
					break;
				case "key": Input.SetKey(w[1], w[2] == "down"); break;
				case "axis":
					// This split has no limit: every word between the command and the last one
					// forms the axis name, so "axis Mouse X 0.5" sets "Mouse X" to 0.5.
					string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Input.SetAxis(string.Join(" ", a.Skip(1).Take(a.Length - 2)), Number(a[a.Length - 1]));
					break;
				case "wait": Engine.Run(Number(w[1])); break;
				case "show": screen = Screen(); return string.Join("", screen.Select(s => s + "\n"));
				case "where":
					Transform t = Find(w[1]).transform;
					return string.Format(CultureInfo.InvariantCulture, "{0}: {1} yaw {2:F1}\n", w[1], t.position, t.eulerAngles.y);
				default: return "unknown command " + w[0] + "\n";
			}
		}
		catch (Exception ex) when (ex is ArgumentException || ex is NullReferenceException || ex is IndexOutOfRangeException || ex is FormatException)
		{
			return "error: " + ex.Message + "\n";
		}
		Engine.Step();
		List<string> now = Screen();
		StringBuilder changed = new StringBuilder();
		// Except works as a set, so repeated identical lines count once; a text going from "Score:
		// 0" to "Score: 1" prints "- Score: 0" then "+ Score: 1".
		foreach (string s in screen.Except(now)) changed.Append("- " + s + "\n");
		foreach (string s in now.Except(screen)) changed.Append("+ " + s + "\n");
		screen = now;
		return changed.ToString();
	}
}
