using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Billing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.Player
{
	/// <summary>
	/// Does the Unity player's part: builds the loader scene and, when it loads "Game", the Game scene; runs frames;
	/// and carries out a player's commands on the current screen or popup (see Execute).
	/// </summary>
	public sealed class GamePlayer
	{
		/// <summary>
		/// Frames run after a command at least, and frames the current window must stay the same to count as settled.
		/// </summary>
		private const int MinFrames = 3;
		private const int SettledFrames = 10;
		private const int MaxSettleFrames = 300;
		private static readonly TimeSpan ServerTimeout = TimeSpan.FromSeconds(5);

		private static readonly string[] SceneComponents =
		{
			"LanleLia.Common.Global", "ZentaRia.Utility.ServerController", "RSG.PromiseCoroutine", "LanleLia.Common.SoundController",
			"LanleLia.Common.AnalyticsHelper", "LanleLia.Core.TableGenerator", "LanleLia.Common.OneSignalStarter",
			"ZentaRia.Utility.FeedbackCollector", "ZentaRia.Ads.AdController", "LanleLia.Core.BotPlayer", "LanleLia.UI.ShakeDetector",
			"LanleLia.UI.SingDetector", "LanleLia.UI.ScreenManager",
		};

		/// <summary>
		/// Public methods that are not a player's handlers.
		/// </summary>
		private static readonly HashSet<string> NotHandlers = new HashSet<string>
		{
			"PlayShowAnimation", "Back", "RefreshHelp", "Jump", "Refresh", "OnScreenActivated", "OnScreenDeactivated", "ChangeRule",
			"Hide", "Reload", "SetState", "PremiumPurchaseComplete", "PremiumPurchaseFailed",
		};

		private static readonly Type ScreenManagerType = PrefabBuilder.FindType("LanleLia.UI.ScreenManager");

		private readonly HashSet<Component> _wired = new HashSet<Component>();

		/// <summary>
		/// True once the game called Application.Quit or the player typed quit.
		/// </summary>
		public bool Quit { get; private set; }

		/// <summary>
		/// Sets where prefs are kept and whether the game runs as the editor; call before building a scene.
		/// </summary>
		public static void Configure(string dataPath, bool editor)
		{
			EngineHost.SetPersistentDataPath(dataPath);
			EngineHost.SetEditor(editor);
		}

		/// <summary>
		/// The first scene: a GameLoader with its ProgressBar, whose LoadSceneAsync("Game") builds the Game scene.
		/// </summary>
		public void BuildLoaderScene()
		{
			EngineHost.RegisterScene("Game", BuildGameScene);
			EngineHost.SetAcceleration(new Vector3(0, 0, -1));
			new PrefabBuilder().BuildSceneObject(typeof(LanleLia.Common.GameLoader), "GameLoader").gameObject.SetActive(true);
		}

		/// <summary>
		/// Builds the loader scene and runs frames until the game shows its first screen and settles; returns show.
		/// </summary>
		public string Launch()
		{
			BuildLoaderScene();
			for (int i = 0; i < MaxSettleFrames && CurrentWindow(out _) == null; i++)
			{
				Step(1);
			}
			Settle();
			return Execute("show");
		}

		/// <summary>
		/// The Game scene: one object per scene component (ScreenManager holding the canvas and every screen and popup
		/// prefab), activated together once all are built.
		/// </summary>
		public void BuildGameScene()
		{
			var builder = new PrefabBuilder();
			List<GameObject> roots = SceneComponents
				.Select(name => builder.BuildSceneObject(PrefabBuilder.FindType(name), name.Substring(name.LastIndexOf('.') + 1)).gameObject)
				.ToList();
			foreach (GameObject root in roots)
			{
				root.SetActive(true);
			}
		}

		/// <summary>
		/// Ends as the app closes: OnApplicationQuit to every enabled behaviour.
		/// </summary>
		public void Exit()
		{
			EngineHost.SendApplicationQuit();
		}

		/// <summary>
		/// Runs frames (EngineHost.Step), stopping once Application.Quit was called.
		/// </summary>
		public void Step(int frames)
		{
			for (int i = 0; i < frames && !Quit; i++)
			{
				AwaitServer();
				EngineHost.Step();
				Quit = EngineHost.QuitRequested;
			}
		}

		/// <summary>
		/// Frames run far faster than real time, so before each frame the server's replies to the calls on their way
		/// (ServerController's RpcClient batches) are awaited, for at most ServerTimeout: the game sees the server
		/// answer at once. A call that failed is left to the RpcClient, which handles it itself.
		/// </summary>
		private static void AwaitServer()
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			object client = ZentaRia.Utility.ServerController.Instance == null ? null
				: typeof(ZentaRia.Utility.ServerController).GetField("_rpcClient", flags)?.GetValue(ZentaRia.Utility.ServerController.Instance);
			if (client?.GetType().GetField("_batches", flags)?.GetValue(client) is System.Collections.IList batches && batches.Count > 0)
			{
				Task[] replies = batches.Cast<object>().Select(b => b.GetType().GetField("Reply")?.GetValue(b)).OfType<Task>().ToArray();
				Task.WaitAny(new[] { Task.WhenAll(replies) }, ServerTimeout);
			}
		}

		/// <summary>
		/// Runs frames until the current window has stayed the same, with no page flip running, for a moment (at most
		/// MaxSettleFrames).
		/// </summary>
		public void Settle()
		{
			Step(MinFrames);
			object window = CurrentWindow(out _);
			int same = 0;
			for (int i = 0; i < MaxSettleFrames && same < SettledFrames && !Quit; i++)
			{
				Step(1);
				object now = CurrentWindow(out _);
				same = Equals(now, window) && !Flipping() ? same + 1 : 0;
				window = now;
			}
		}

		/// <summary>
		/// Carries out one command line and returns what it prints; then the game runs until it settles.
		/// show | tap METHOD [N] [ARG] | tap K [ARG] | type TEXT | toggle N | slider N VALUE | back | shake | wait SECONDS | quit
		/// </summary>
		public string Execute(string commandLine)
		{
			string[] words = (commandLine ?? string.Empty).Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return string.Empty;
			}
			Component window = CurrentWindow(out string title);
			if (window != null)
			{
				Wire(window);
			}
			string rest = string.Join(" ", words.Skip(1));
			string result;
			switch (words[0].ToLowerInvariant())
			{
				case "show":
					return window == null ? "(no screen yet)" : Show(window, title);
				case "tap":
					result = window == null ? "no screen to tap" : Tap(window, words.Skip(1).ToArray());
					break;
				case "type":
					result = window == null ? "no screen" : Type(window, rest);
					break;
				case "toggle":
					result = window == null ? "no screen" : ToggleCommand(window, words);
					break;
				case "slider":
					result = window == null ? "no screen" : SliderCommand(window, words);
					break;
				case "back":
					EngineHost.PressKey(KeyCode.Escape);
					result = "back";
					break;
				case "shake":
					EngineHost.SetAcceleration(new Vector3(3, 0, -1));
					Step(3);
					EngineHost.SetAcceleration(new Vector3(0, 0, -1));
					result = "shaken";
					break;
				case "wait":
					if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
					{
						return "usage: wait SECONDS";
					}
					Step((int)Math.Ceiling(seconds / EngineHost.FrameTime));
					return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
				case "quit":
					Quit = true;
					return "bye";
				default:
					return "unknown command '" + words[0] + "' (show, tap, type, toggle, slider, back, shake, wait, quit)";
			}
			Settle();
			return result;
		}

		/// <summary>
		/// The open popup, else the top screen (null before the Game scene has shown one), with its title.
		/// </summary>
		private static Component CurrentWindow(out string title)
		{
			title = null;
			if (ScreenManagerType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) == null)
			{
				return null;
			}
			object popup = ScreenManagerType.GetProperty("CurrentPopup").GetValue(null);
			object screenElement = ScreenManagerType.GetProperty("CurrentScreen").GetValue(null);
			var screen = (LanleLia.UI.IScreen)screenElement?.GetType().GetProperty("Screen").GetValue(screenElement);
			string screenTitle = screen == null ? null : "screen " + Kind(screenElement) + " \"" + screen.Name + "\"";
			if (popup != null)
			{
				var window = ((GameObject)popup.GetType().GetProperty("Popup").GetValue(popup)).GetComponent<LanleLia.UI.IPopup>();
				title = "popup " + Kind(popup) + " \"" + window.Name + "\"" + (screenTitle == null ? string.Empty : " over " + screenTitle);
				return (Component)window;
			}
			title = screenTitle;
			return (Component)screen;
		}

		private static string Kind(object stackElement)
		{
			return stackElement.GetType().GetProperty("Type").GetValue(stackElement).ToString();
		}

		/// <summary>
		/// The components on the object itself.
		/// </summary>
		private static IEnumerable<Component> OwnComponents(GameObject go)
		{
			return go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go);
		}

		private static bool Flipping()
		{
			object instance = ScreenManagerType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			var flipper = instance == null ? null : PrefabBuilder.GetField<GameObject>(instance, "_pageFlipper");
			return flipper != null && flipper.activeSelf;
		}

		// ---- show ----

		private string Show(Component window, string title)
		{
			var text = new StringBuilder("== " + title + " ==\n");
			List<Target> targets = Targets(window);
			int toggles = 0, sliders = 0;
			ShowObject(window.gameObject, 0, text, targets, ref toggles, ref sliders);
			return text.ToString().TrimEnd('\n');
		}

		/// <summary>
		/// One line per active object that has something to show: its labels, image, controls, tap targets and the
		/// state its project components expose; objects made invisible by a CanvasGroup are left out.
		/// </summary>
		private static void ShowObject(GameObject go, int depth, StringBuilder text, List<Target> targets, ref int toggles, ref int sliders)
		{
			var group = go.GetComponent<CanvasGroup>();
			if (!go.activeInHierarchy || group != null && group.alpha <= 0.1f)
			{
				return;
			}
			var items = new List<string>();
			foreach (Component component in OwnComponents(go))
			{
				if (component is Toggle toggle)
				{
					items.Add("toggle " + ++toggles + (toggle.isOn ? " on" : " off"));
				}
				else if (component is Slider slider)
				{
					items.Add("slider " + ++sliders + " = " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
				}
				if (component is Behaviour shown && !shown.isActiveAndEnabled)
				{
					continue;
				}
				switch (component)
				{
					case TMP_Text tmp when !string.IsNullOrEmpty(tmp.text):
						items.Add("\"" + tmp.text.Replace("\n", " / ") + "\"");
						break;
					case Text label when !string.IsNullOrEmpty(label.text):
						items.Add("\"" + label.text.Replace("\n", " / ") + "\"");
						break;
					case Button button:
						items.Add(button.interactable ? "button" : "button (off)");
						break;
					case InputField input:
						items.Add("input \"" + input.text + "\"");
						break;
					case Image image:
						items.Add("image" + (image.sprite != null ? " " + image.sprite.name : string.Empty) + (image.color != Color.white ? " " + ColorText(image.color) : string.Empty));
						break;
					case MonoBehaviour behaviour when IsProjectComponent(behaviour):
						string state = State(behaviour);
						if (state.Length > 0)
						{
							items.Add(state);
						}
						break;
				}
			}
			foreach (Target target in targets.Where(t => t.Component.gameObject == go))
			{
				items.Add(target.ToString());
			}
			// A bare button or label (switched on and off by the code) shows that it is on.
			if (items.Count == 0 && go.transform.childCount == 0 && OwnComponents(go).Count() == 1
				&& new[] { "button", "label", "text" }.Any(go.name.ToLowerInvariant().Contains))
			{
				items.Add("(shown)");
			}
			if (items.Count > 0)
			{
				text.Append(new string(' ', depth * 2)).Append(go.name).Append(": ").Append(string.Join("  ", items)).Append('\n');
			}
			foreach (Transform child in go.transform)
			{
				ShowObject(child.gameObject, depth + 1, text, targets, ref toggles, ref sliders);
			}
		}

		/// <summary>
		/// The game's card colour assets, to name a colour shown.
		/// </summary>
		private static readonly string[] ColorNames = { "Red", "Green", "Blue", "Purple", "Gold" };

		private static string ColorText(Color color)
		{
			string known = ColorNames.FirstOrDefault(name => Resources.Load<LanleLia.Core.CardColor>(name)?.Color == color);
			if (known != null)
			{
				return known;
			}
			string Hex(float channel) => ((int)Math.Round(Mathf.Clamp01(channel) * 255)).ToString("X2");
			return "#" + Hex(color.r) + Hex(color.g) + Hex(color.b) + (color.a >= 1f ? string.Empty : Hex(color.a));
		}

		/// <summary>
		/// The plain public properties a project component declares (e.g. ErrorDisplay's Errors and MaxErrors).
		/// </summary>
		private static string State(MonoBehaviour behaviour)
		{
			var parts = new List<string>();
			for (Type t = behaviour.GetType(); t != null && IsProjectType(t); t = t.BaseType)
			{
				foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type type = property.PropertyType;
					if (property.GetIndexParameters().Length > 0 || property.GetMethod == null || property.Name == "Name" || property.Name == "IsBeingHidden"
						|| !(type.IsPrimitive || type.IsEnum || type == typeof(string)))
					{
						continue;
					}
					try
					{
						object value = property.GetValue(behaviour);
						parts.Add(property.Name + "=" + (value is float number ? number.ToString("0.##", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture)));
					}
					catch (TargetInvocationException)
					{
					}
				}
			}
			return string.Join(" ", parts);
		}

		// ---- tap ----

		/// <summary>
		/// A handler: a public method of a project component on an active object of the window, taking nothing, an
		/// int or a bool. Index counts the components having a method of that name (1 = the first).
		/// </summary>
		private sealed class Target
		{
			public int Number;
			public Component Component;
			public MethodInfo Method;
			public int Index;
			public bool Repeated;

			public override string ToString()
			{
				ParameterInfo[] parameters = Method.GetParameters();
				return "[" + Number + "] " + Method.Name + (Repeated ? " " + Index : string.Empty)
					+ (parameters.Length == 0 ? string.Empty : parameters[0].ParameterType == typeof(bool) ? " <yes/no>" : " <number>");
			}
		}

		private static List<Target> Targets(Component window)
		{
			var targets = new List<Target>();
			foreach (MonoBehaviour behaviour in window.GetComponentsInChildren<MonoBehaviour>())
			{
				if (!IsProjectComponent(behaviour) || !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(m => IsProjectType(m.DeclaringType) && IsHandler(m)))
				{
					targets.Add(new Target
					{
						Number = targets.Count + 1,
						Component = behaviour,
						Method = method,
						Index = targets.Count(t => t.Method.Name == method.Name) + 1,
					});
				}
			}
			foreach (Target target in targets)
			{
				target.Repeated = targets.Any(t => t != target && t.Method.Name == target.Method.Name);
			}
			return targets;
		}

		private static bool IsHandler(MethodInfo method)
		{
			ParameterInfo[] parameters = method.GetParameters();
			return method.ReturnType == typeof(void) && !method.IsSpecialName && !method.IsGenericMethod && !NotHandlers.Contains(method.Name)
				&& (parameters.Length == 0 || parameters.Length == 1 && (parameters[0].ParameterType == typeof(int) || parameters[0].ParameterType == typeof(bool)));
		}

		private static bool IsProjectType(Type type)
		{
			string ns = type.Namespace ?? string.Empty;
			return type != typeof(object) && !ns.StartsWith("UnityEngine", StringComparison.Ordinal) && !ns.StartsWith("TMPro", StringComparison.Ordinal)
				&& !ns.StartsWith("System", StringComparison.Ordinal);
		}

		private static bool IsProjectComponent(MonoBehaviour behaviour)
		{
			return IsProjectType(behaviour.GetType());
		}

		/// <summary>
		/// tap K [ARG] (the K-th target of show) or tap METHOD [N] [ARG] (the N-th component having METHOD, else the
		/// first); a method taking a value takes the last word as it (a bool defaults to true).
		/// </summary>
		private static string Tap(Component window, string[] args)
		{
			if (args.Length == 0)
			{
				return "usage: tap METHOD [N] [ARG] or tap K [ARG]";
			}
			List<Target> targets = Targets(window);
			Target target;
			var rest = new List<string>(args.Skip(1));
			if (int.TryParse(args[0], out int number))
			{
				target = targets.FirstOrDefault(t => t.Number == number);
			}
			else
			{
				List<Target> named = targets.Where(t => string.Equals(t.Method.Name, args[0], StringComparison.OrdinalIgnoreCase)).ToList();
				if (named.Count == 0)
				{
					return "nothing here has " + args[0];
				}
				bool takesValue = named[0].Method.GetParameters().Length == 1;
				int index = 1;
				if (rest.Count > (takesValue ? 1 : 0) && !int.TryParse(rest[0], out index))
				{
					return "bad number " + rest[0];
				}
				if (rest.Count > (takesValue ? 1 : 0))
				{
					rest.RemoveAt(0);
				}
				target = named.FirstOrDefault(t => t.Index == index);
			}
			if (target == null)
			{
				return "no such tap target: " + string.Join(" ", args);
			}
			object[] arguments = null;
			ParameterInfo[] parameters = target.Method.GetParameters();
			if (parameters.Length == 1)
			{
				string word = rest.Count > 0 ? rest[rest.Count - 1].ToLowerInvariant() : null;
				if (parameters[0].ParameterType == typeof(bool))
				{
					arguments = new object[] { word == null || word == "true" || word == "yes" || word == "1" || word == "on" };
				}
				else if (word != null && int.TryParse(word, out int value))
				{
					arguments = new object[] { value };
				}
				else
				{
					return target.Method.Name + " needs a number";
				}
			}
			try
			{
				target.Method.Invoke(target.Component, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return "tapped " + target + (arguments == null ? string.Empty : " with " + arguments[0]);
		}

		// ---- controls ----

		/// <summary>
		/// Types into the first active input field: sets the text and runs the events Unity runs when editing ends.
		/// </summary>
		private static string Type(Component window, string text)
		{
			InputField input = window.GetComponentsInChildren<InputField>().FirstOrDefault(i => i.isActiveAndEnabled);
			if (input == null)
			{
				return "no input field here";
			}
			input.text = text;
			foreach (string name in new[] { "onValueChanged", "onEndEdit" })
			{
				object unityEvent = (object)typeof(InputField).GetProperty(name)?.GetValue(input) ?? typeof(InputField).GetField(name)?.GetValue(input);
				unityEvent?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(unityEvent, new object[] { text });
			}
			return "typed \"" + text + "\"";
		}

		private static string ToggleCommand(Component window, string[] words)
		{
			Toggle[] toggles = window.GetComponentsInChildren<Toggle>();
			if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > toggles.Length)
			{
				return "usage: toggle N (1.." + toggles.Length + ")";
			}
			Toggle toggle = toggles[n - 1];
			toggle.isOn = !toggle.isOn;
			return "toggle " + n + (toggle.isOn ? " on" : " off");
		}

		private static string SliderCommand(Component window, string[] words)
		{
			Slider[] sliders = window.GetComponentsInChildren<Slider>();
			if (words.Length < 3 || !int.TryParse(words[1], out int n) || n < 1 || n > sliders.Length
				|| !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
			{
				return "usage: slider N VALUE (N 1.." + sliders.Length + ")";
			}
			sliders[n - 1].value = value;
			return "slider " + n + " = " + sliders[n - 1].value.ToString(CultureInfo.InvariantCulture);
		}

		// ---- the prefabs' event wiring ----

		/// <summary>
		/// Connects the events a prefab wires in the inspector, on the live copies (a listener added to a prefab
		/// would call the prefab's component, not its copy's): the debug toggles and slider, the statistics toggles,
		/// and the billing button's purchase results.
		/// </summary>
		private void Wire(Component window)
		{
			foreach (MonoBehaviour behaviour in window.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!_wired.Add(behaviour))
				{
					continue;
				}
				switch (behaviour.GetType().FullName)
				{
					case "LanleLia.UI.DebugUI":
						Listen(behaviour, "_helpToggle", "HelpToggleClick");
						Listen(behaviour, "_timeFreezeToggle", "FreezeTimeToggleClick");
						PrefabBuilder.GetField<Slider>(behaviour, "_botSpeedSlider").onValueChanged.AddListener(_ => Call(behaviour, "OnBotSpeedChanged"));
						break;
					case "LanleLia.UI.StatisticsScreen":
						var group = PrefabBuilder.GetField<ToggleGroup>(behaviour, "_toggleGroup");
						foreach (string field in new[] { "_bestGameToggle", "_lastGameToggle", "_bestLevelToggle" })
						{
							PrefabBuilder.GetField<Toggle>(behaviour, field).group = group;
							Listen(behaviour, field, "ToggleChanged");
						}
						break;
					case "Billing.PurchaseButton":
						var button = (PurchaseButton)behaviour;
						MonoBehaviour owner = null;
						for (Transform t = button.transform; t != null && owner == null; t = t.parent)
						{
							owner = OwnComponents(t.gameObject).OfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod("PremiumPurchaseFailed") != null);
						}
						if (owner != null)
						{
							button.onPurchaseComplete.AddListener(() => Call(owner, "PremiumPurchaseComplete"));
							button.onPurchaseFailed.AddListener(() => Call(owner, "PremiumPurchaseFailed"));
						}
						break;
				}
			}
		}

		private static void Listen(MonoBehaviour behaviour, string toggleField, string handler)
		{
			PrefabBuilder.GetField<Toggle>(behaviour, toggleField).onValueChanged.AddListener(on => Call(behaviour, handler, on));
		}

		private static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
		{
			behaviour.GetType().GetMethod(method).Invoke(behaviour, arguments.Length == 0 ? null : arguments);
		}
	}
}
