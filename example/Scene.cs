// The scene "Scene", built in code as the engine would load it: objects in script execution order
// (SoundManager and UIManager before GameManager), links filled as in the editor. Art and sound are
// blank placeholders.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	public const int lineCount = 58;

	// The panel that holds the links under each header.
	static readonly Dictionary<string, string> panels = new Dictionary<string, string>
	{
		{ "Heart", "heart" }, { "Main", "objMainPanel" }, { "End", "objEndPanel" }, { "Settings", "objSettingPanel" }, { "Character", "objCharacterPanel" }, { "Clear", "objClearPanel" }
	};

	public static void Build()
	{
		SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		sound.bgmSource = sound.gameObject.AddComponent<AudioSource>();
		sound.clips = new[] { new AudioClip { name = "bgm" } };
		UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();

		ui.character_Camera = new GameObject("CharacterCamera").transform;
		ui.character_Array = new GameObject[11];
		for (int i = 0; i < ui.character_Array.Length; i++)
		{
			ui.character_Array[i] = Look("Character" + i, new Color(i / 10f, 1 - i / 10f, 0, 1), i);
			ui.character_Array[i].transform.position = new Vector3(i * 0.3f, -20, 0);
		}
		Fill(ui);
		foreach (GameObject closed in new[] { ui.bottomGradation, ui.objLoadingPanel, ui.objExitPanel, ui.objTouchTutorialPanel })
		{
			closed.SetActive(false);
		}

		game.checkPoint = new GameObject("CheckPoint").transform;
		game.checkPoint.position = new Vector3(-5.449f, 10.849f, 0);
		game.playerController = Look("Player", new Color(1, 1, 1, 1), -1).AddComponent<PlayerController>();
		game.playerController.transform.position = game.checkPoint.position;
		game.share = game.gameObject.AddComponent<UniShare>();

		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<FollowCamera>().orthoSizes = new[] { 5f, 5.2f, 5.4f, 5.6f, 5.8f, 6f, 6.2f, 6.4f, 6.6f, 6.8f, 7f };

		PoolManager pool = new GameObject("PoolManager").AddComponent<PoolManager>();
		pool.prefabs = new[] { Engine.Prefab(new GameObject("BurstEffect")) };
		pool.prefabs[0].AddComponent<ParticleSystem>();

		ADManager ads = new GameObject("ADManager").AddComponent<ADManager>();
		ads.facebookLink = "https://www.facebook.com/";
		ads.youtubeLink = "https://www.youtube.com/";
		new GameObject("IapManager").AddComponent<IapManager>();

		game.mapController = new GameObject("Map").AddComponent<MapController>();
		GameObject underLine = Engine.Prefab(new GameObject("UnderLine"));
		underLine.AddComponent<SpriteRenderer>();
		Sprite lightSpike = new Sprite { name = "lightSpike" };
		for (int i = 0; i < lineCount; i++)
		{
			MakeLine(i, underLine, lightSpike).transform.parent = game.mapController.transform;
		}
		game.mapController.prefLine = new[] { Engine.Prefab(MakeLine(0, underLine, lightSpike)), Engine.Prefab(MakeLine(1, underLine, lightSpike)) };
		Fill(game);
	}

	// A look: child 0 the particle trail, child 1 the sprite.
	static GameObject Look(string name, Color trail, int number)
	{
		GameObject look = new GameObject(name);
		Part("Trail", look.transform).AddComponent<ParticleSystem>().startColor = trail;
		Transform sprite = Part("Sprite", look.transform).transform;
		sprite.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
		sprite.localPosition = new Vector3(0, number * 0.01f, 0);
		sprite.localScale = new Vector3(1 + number * 0.1f, 1 + number * 0.1f, 1);
		return look;
	}

	// Lines of varied heights: the hole's trigger on the line, its blind, a plain spike, a
	// line-gated X mover with an underline and a Y mover.
	static GameObject MakeLine(int i, GameObject underLine, Sprite lightSpike)
	{
		Line line = new GameObject("Line" + i).AddComponent<Line>();
		line.height = 2f + i % 3 * 0.5f;
		line.gameObject.AddComponent<Collider>();
		line.blind = Part("Blind", line.transform).GetComponent<SpriteRenderer>();
		line.blind.color = new Color(0, 0, 0, 0.8f);
		Armed<Obstacle>("Spike", line.transform);
		MovePingPong x = Armed<MovePingPong>("MoverX", line.transform);
		x.isMoveOnlyLinePlaying = true;
		x.distance = 1 + i % 2;
		x.underLine = underLine;
		x.lightSpike = lightSpike;
		MovePingPong y = Armed<MovePingPong>("MoverY", line.transform);
		y.axis = PingPongAxis.Y;
		y.distance = 0.5f;
		line.transform.localPosition = new Vector3(i % 2 == 0 ? -0.2f : 0.2f, 10.82f, 0);
		return line.gameObject;
	}

	static GameObject Part(string name, Transform parent)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent;
		part.AddComponent<SpriteRenderer>();
		return part;
	}

	static T Armed<T>(string name, Transform parent) where T : Obstacle
	{
		GameObject part = Part(name, parent);
		part.AddComponent<Collider>();
		return part.AddComponent<T>();
	}

	// Fills every empty UI link with a placeholder named after it, inside the panel of its header.
	static void Fill(MonoBehaviour owner)
	{
		Transform panel = null;
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			HeaderAttribute header = field.GetCustomAttribute<HeaderAttribute>();
			if (header != null)
			{
				panel = panels.TryGetValue(header.header, out string panelName) ? ((GameObject)owner.GetType().GetField(panelName).GetValue(owner)).transform : null;
			}
			if (field.GetValue(owner) != null)
			{
				continue;
			}
			if (field.FieldType == typeof(Sprite))
			{
				field.SetValue(owner, new Sprite { name = field.Name });
			}
			else if (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType))
			{
				GameObject placeholder = new GameObject(field.Name);
				placeholder.transform.parent = panel;
				field.SetValue(owner, field.FieldType == typeof(GameObject) ? placeholder : placeholder.AddComponent(field.FieldType));
			}
		}
	}
}
