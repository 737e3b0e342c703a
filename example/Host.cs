// The engine's part: loads the scene, runs the player loop and plays each line of standard input as
// the player, the physics or the system would, then prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	public static void Main()
	{
		Load();
		Console.WriteLine(Screen());
		string action;
		while ((action = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + action);
			try
			{
				Run(action);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			Console.WriteLine(Screen());
		}
	}

	public static void Load()
	{
		SceneManager.builders["Scene"] = Scene.Build;
		SceneManager.LoadScene("Scene");
		Engine.Frame();
	}

	// One action, then the frame it happens in.
	public static void Run(string action)
	{
		string[] words = action.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait":
				for (int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); frames > 1; frames--)
				{
					Engine.Frame();
				}
				break;
			case "touch":
				// The physics: the player's trigger meets the line's hole or its first armed obstacle.
				Line line = GameManager.instance.mapController.listLine[GameManager.instance.lineDownCount];
				Collider other = words[1] == "hole" ? line.GetComponent<Collider>() : line.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled && c.GetComponent<Obstacle>() != null);
				if (other != null)
				{
					GameManager.instance.playerController.gameObject.SendMessage("OnTriggerEnter", other);
				}
				break;
			case "key":
				Input.keyDown = Enum.Parse<KeyCode>(words[1]);
				break;
			case "focus":
				foreach (GameObject part in Engine.objects.ToList())
				{
					part.SendMessage("OnApplicationFocus", bool.Parse(words[1]));
				}
				break;
			default:
				Click(words);
				break;
		}
		Engine.Frame();
		Input.keyDown = null;
	}

	// What a button's On Click does: the public method of the scene's component of that type.
	static void Click(string[] words)
	{
		string[] names = words[0].Split('.');
		Type type = typeof(GameManager).Assembly.GetType(names[0]) ?? throw new ArgumentException("no type " + names[0]);
		UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
		foreach (MethodInfo method in type.GetMethods().Where(m => m.Name == names[^1] && m.GetParameters().Length == words.Length - 1).OrderBy(m => m.GetParameters().Any(p => p.ParameterType.IsEnum)))
		{
			object[] args;
			try
			{
				args = method.GetParameters().Select(p => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words[1]) : Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
			}
			catch (FormatException)
			{
				continue;
			}
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			return;
		}
		throw new ArgumentException("no button " + string.Join(" ", words));
	}

	// The UI links that are active with their texts, and the game's state.
	public static string Screen()
	{
		UIManager ui = UIManager.instance;
		GameManager game = GameManager.instance;
		string shown = "";
		foreach (FieldInfo field in typeof(UIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			object value = field.GetValue(ui);
			GameObject link = value as GameObject ?? (value as Component)?.gameObject;
			if (link is not null && link.activeInHierarchy)
			{
				shown += " " + field.Name + (value is Text text ? " \"" + text.text.Replace("\n", " / ") + "\"" : "");
			}
		}
		return string.Format("screen:{0}\ngame: line {1}, tries {2}, skips {3}, hearts {4}, character {5}, music {6}",
			shown, game.lineDownCount, game.tryCount, game.skippedCount, game.heart, game.characterNum, SoundManager.instance.bgmSource.mute ? "muted" : "playing");
	}
}
