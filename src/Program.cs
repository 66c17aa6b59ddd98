using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

//The start. Unity loaded the program's scene: its objects, their components and the fields the scene set.
//Here the scene is built in code: a component that a field names gets an object of its own under the
//object that names it (one object where the same window is reached from two places), row and element
//templates for the poolers stay out of the scene, art and sounds are blank placeholders.
//Then the player loop runs the frames until the program quits.
public class Program
{
	//windows the scene held several of; every other window is one object, wherever it is reached from
	private static readonly Type[] several = { typeof(Window), typeof(UIConfirmWindow), typeof(SelectionWindow), typeof(PopupListWindow), typeof(ResultWindow), typeof(TutorialWindow), typeof(TrackableTutorialWindow), typeof(ReplaceItemWindow) };

	//windows shown when the program starts; the others are opened by the code
	private static readonly Type[] shown = { typeof(HomeWindow), typeof(BuiltInExamplesWindow), typeof(TopFrameWindow), typeof(WorkspaceWindow), typeof(DeviceMenuWindow), typeof(ParamWindowBase), typeof(PopupListWindow) };

	//fields that name an object of another part of the scene, or that the code sets itself
	private static readonly string[] references = { "window", "parentWindow", "groupWindow", "prev", "next", "itemsRootControl", "master", "tabGroup", "targetWindow", "dim",
		"rootButton", "target", "taskObject", "mTargetObject", "focusTarget", "eventReceiver", "initWindow", "logger", "originalBackground" };

	private static readonly Dictionary<Type, Component> _single = new Dictionary<Type, Component>();

	private static Transform _templates;

	private static UIFont _font;

	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "stage") BuildStage();
		else BuildScene();
		PlayerLoop.Run();
	}

	public static TaskEditor BuildScene()
	{
		_single.Clear();
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		_templates = new GameObject("Templates").transform;
		_templates.gameObject.SetActive(false);
		_font = new GameObject("Font").AddComponent<UIFont>();
		_font.dynamicFont = new Font();

		Transform camera = _Child(root.transform, "Camera", true).transform;
		camera.gameObject.AddComponent<Camera>();
		camera.gameObject.AddComponent<UICamera>();

		TaskEditor editor = (TaskEditor)_Make(typeof(TaskEditor), root.transform, "TaskEditor");
		editor.uiFonts = new UIFont[] { _font };
		editor.applicationName = "R+Task";
		_Make(typeof(UIToastWindow), root.transform, "Toast");
		//the dialogs dim what is behind them and take Return and Escape
		foreach (Window dialog in new Window[] { editor.progressWindow, editor.confirmWindow, editor.messageWindow, editor.promptWindow, editor.fileWindow,
			editor.contextMenuWindow, editor.controllerWindow, editor.portWindow, editor.programWindow.deviceVariableWindow })
		{
			dialog.dim = (UIWidget)_Make(typeof(UIWidget), dialog.transform, "dim");
		}
		foreach (UITextEditor question in new UITextEditor[] { editor.confirmWindow.textViewer, editor.messageWindow.textViewer, editor.promptWindow.textViewer })
		{
			//a question is a label, localized as it is shown
			UnityEngine.Object.DestroyImmediate(question.input.gameObject);
			question.input = null;
			question.label.gameObject.AddComponent<UIChangableLocalize>();
		}
		_Tabs(editor.mainTab, null, editor.homeWindow, editor.programWindow, editor.monitorWindow);

		HomeWindow home = editor.homeWindow;
		_Tabs(_Child(home.transform, "tabs", true).AddComponent<UITabButtonGroup>(),
			new UITabButton2[] { home.exampleButton, home.recentlyButton, home.preferencesButton, home.aboutButton },
			home.builtInExampleWindow, home.recentProjectWindow, home.settingWindow, home.aboutWindow);

		ProgrammingWindow program = editor.programWindow;
		_Tabs(program.outlineTabGroup, null, program.instructionWindow, program.variableWindow, program.functionWindow, program.searchWindow, program.errorWindow);
		_Tabs(editor.controllerWindow.versionTab, null, null, null);
		UITaskSource source = program.workspaceWindow.source;
		source.indexList.master = source;
		//the view beside an open outline: narrower, as high
		source.background2.transform.localScale = new Vector3(400.0f, 600.0f, 1.0f);
		//the menu's commands show their keys
		GameObject key = _Child(editor.contextMenuWindow.itemPrefab.transform, "shortcut", true);
		key.AddComponent<UILabel>();
		key.AddComponent<UIShortcutLabel>();

		//the phone remote's panels, the buttons first
		RemoconGroupWindow remote = (RemoconGroupWindow)_single[typeof(RemoconGroupWindow)];
		UITabButtonGroup panels = _Child(remote.transform, "panels", true).AddComponent<UITabButtonGroup>();
		_Tabs(panels, null, remote.buttonsWindow, remote.joystickWindow, remote.sensorWindow);
		remote.onOpen = () => panels.Tab(0);

		//the operand windows: each a child of the window that hosts them, with the parameter kinds it edits
		Transform host = program.deviceVariableWindow.transform;
		_Param<ParamVariableWindow>(host, 3, "var");
		_Param<ParamControllerItemWindow>(host, 3, "cm");
		_Param<ParamMotionWindow>(host, 4, "motion");
		ParamAuxWindow aux = _Param<ParamAuxWindow>(host, 4, "aux");
		aux.portTabButtons = _Parts<UITabButton2>(aux.transform, "port", 6);
		_Param<ParamModuleItemWindow>(host, 4, "motor", "motor2", "motor3", "motor4", "s1", "ir_array", "smart", "player");
		_Param<ParamCustomWindow>(host, 5, "cm_custom", "custom", "rcustom", "pcustom");
		_Param<ParamDecimalWindow>(host, 3, "dec_num");
		ParamBinaryWindow binary = _Param<ParamBinaryWindow>(host, 3, "bin_num");
		binary.highBinaryButtons = _Parts<UIToggleButton>(binary.transform, "high", 8);
		binary.lowBinaryButtons = _Parts<UIToggleButton>(binary.transform, "low", 8);
		_Param<ParamTimerWindow>(host, 3, "timer_num", "hrtimer_num", "powersave_num", "buzzertime_num", "smarttime_num", "curtime_num", "vibtime_num");
		ParamMotorPowerWindow power = _Param<ParamMotorPowerWindow>(host, 3, "dir_num");
		power.directionToggle = _Parts<UIToggleButton>(power.transform, "direction", 2);
		_Param<ParamMotorPositionWindow>(host, 3, "position_num");
		_Param<ParamAngleWindow>(host, 3, "angle_num");
		_Param<ParamLengthWindow>(host, 3, "length_num");
		_Param<ParamXPositionWindow>(host, 3, "xposition_num");
		_Param<ParamYPositionWindow>(host, 3, "yposition_num");
		ParamButtonCombineWindowBase buttons = _Param<ParamControllerButtonWindow>(host, 3, "button_num");
		buttons.buttons = _Parts<UIToggleButton>(buttons.transform, "button", 5);
		buttons = _Param<ParamRC100ButtonWindow>(host, 3, "rc100_num");
		buttons.buttons = _Parts<UIToggleButton>(buttons.transform, "button", 10);
		buttons = _Param<ParamIRArrayWindow>(host, 3, "irarray_num");
		buttons.buttons = _Parts<UIToggleButton>(buttons.transform, "button", 7);
		program.printWindow.typeToggleButtons = _Parts<UIToggleButton>(program.printWindow.transform, "type", 2);
		_Param<ParamPlayInstrumentWindow>(host, 3, "playinst_num");
		_Param<ParamStateWindow>(host, 3);
		_Param<ParamMelodyWindow>(host, 3);
		_Param<ParamScreenCustomWindow>(host, 3);
		_Param<ParamScreenPositionWindow>(host, 3);

		editor.gameObject.AddComponent<Shortcut>().units = new Shortcut.Unit[] {
			_Shortcut(KeyCode.N, KeyCombine.Ctrl, editor, "OnClickNewFile"),
			_Shortcut(KeyCode.O, KeyCombine.Ctrl, editor, "OnClickOpen"),
			_Shortcut(KeyCode.S, KeyCombine.Ctrl, editor, "OnClickSave"),
			_Shortcut(KeyCode.S, KeyCombine.Ctrl_Shift, editor, "OnClickSaveAs"),
			_Shortcut(KeyCode.P, KeyCombine.Ctrl, program.printWindow, "Open"),
			_Shortcut(KeyCode.F12, KeyCombine.None, program.workspaceWindow, "GoToDefinition"),
			_Shortcut(KeyCode.Space, KeyCombine.None, source, "InsertLine"),
			_Shortcut(KeyCode.Delete, KeyCombine.None, source, "DeleteLine"),
			_Shortcut(KeyCode.Backspace, KeyCombine.None, source, "ClearLine"),
			_Shortcut(KeyCode.E, KeyCombine.Ctrl, source, "ToggleEnable"),
		};

		GameObject singletons = _Child(root.transform, "Singletons", true);
		TaskExampleDatabase examples = (TaskExampleDatabase)_Make(typeof(TaskExampleDatabase), singletons.transform, "TaskExampleDatabase");
		TaskAudioManager audio = singletons.AddComponent<TaskAudioManager>();
		audio.sounds = new AudioClip[Enum.GetValues(typeof(UIAudioManager.SoundType)).Length];
		singletons.AddComponent<AudioSource>();
		singletons.AddComponent<Localization>();
		singletons.AddComponent<PlatformPluginsManager>();
		singletons.AddComponent<TutorialAnimator>();
		singletons.AddComponent<TaskPacketCommander>();
		singletons.AddComponent<TaskStringCommander>();

		root.SetActive(true);
		string[] categories = { "DREAM", "BIOLOID", "OLLO" };
		examples.languagePack.Add(new ExampleLanguagePack("en", examples.subPath, categories,
			_Textures(categories.Length), _Textures(categories.Length)));
		return editor;
	}

	//the stage simulator's scene: the stage fills the screen, two objects on it, and the speech bubble's template
	public static TaskRunner BuildStage()
	{
		_templates = new GameObject("Templates").transform;
		_templates.gameObject.SetActive(false);
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject camera = _Child(root.transform, "Camera", true);
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();

		TaskRunner runner = (TaskRunner)_Make(typeof(TaskRunner), root.transform, "TaskRunner");
		Vector2 screen = ScreenResolution.VirtualScreenSize;
		runner.taskScene.transform.localScale = new Vector3(screen.x, screen.y, 1.0f);
		TaskObject[] objects = _Parts<TaskObject>(runner.transform, "taskObject", 2);
		foreach (TaskObjectBase shape in new TaskObjectBase[] { runner.taskScene, objects[0], objects[1] })
		{
			shape.gameObject.AddComponent<UITexture>();
			shape.gameObject.AddComponent<BoxCollider>();
			shape.gameObject.AddComponent<AudioSource>();
		}
		runner.bgImages = _Textures(2);
		runner.images = _Textures(2);
		runner.colors = new Color[] { Color.white, new Color(1.0f, 0.5f, 0.0f), Color.green, new Color(0.3f, 0.5f, 1.0f) };
		runner.sounds = new AudioClip[] { new AudioClip(), new AudioClip() };
		return runner;
	}

	private static GameObject _Child(Transform parent, string name, bool active)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	//the object of a field: a template when its name says prefab, a blank placeholder for art and sound
	private static object _Make(Type type, Transform parent, string name)
	{
		bool template = name.EndsWith("Prefab");
		if (template) parent = _templates;
		if (type == typeof(GameObject)) return _Child(parent, name, true);
		if (type == typeof(Transform)) return _Child(parent, name, true).transform;
		if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1);
		if (type == typeof(AudioClip)) return new AudioClip();
		if (type == typeof(TextAsset)) return Resources.Load<TextAsset>("Instruction/InstructionList");
		if (type == typeof(UIFont)) return _font;
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;

		Component single;
		bool window = typeof(Window).IsAssignableFrom(type);
		bool one = window && Array.IndexOf(several, type) < 0;
		if (one && _single.TryGetValue(type, out single)) return single;

		bool active = template || !window || Array.Exists(shown, t => t.IsAssignableFrom(type));
		Component component = _Child(parent, name, active).AddComponent(type);
		if (one) _single[type] = component;
		_Setup(component);
		_Fill(component);
		return component;
	}

	//what the scene set on a component before its own parts
	private static void _Setup(Component component)
	{
		Animator animator = component as Animator;
		if (animator != null)
		{
			animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new AnimationClip[] { new AnimationClip { length = 1.0f } } };
		}
		UITaskSource source = component as UITaskSource;
		if (source != null)
		{
			source.gameObject.AddComponent<ResizableObject>();
			source.listItemPrefab = _Template(typeof(UITaskLine));
			source.useMultiPicker = source.useCopyPaste = source.useDualPicker = true;
		}
		else if (component is SourceImageCaptureWindow)
		{
			((SourceImageCaptureWindow)component).listItemPrefab = _Template(typeof(UIPrintLine));
		}
		else if (component is UISlaveList)
		{
			((UIList3)component).listItemPrefab = _Template(typeof(UIIndexItem));
			_Columns(((UIList3)component).listItemPrefab, typeof(UILabel));
		}
		InstructionOutLineWindow instructions = component as InstructionOutLineWindow;
		if (instructions != null)
		{
			instructions.subInstructionList = _Parts<UIList3>(instructions.transform, "subInstructionList", 3);
			instructions.outlineList = instructions.subInstructionList[0];
			instructions.categoryGroup = _Child(instructions.transform, "categoryGroup", true).AddComponent<UITabButtonGroup>();
			_Tabs(instructions.categoryGroup, null, null, null, null);
		}
		UIList3 list = component as UIList3;
		if (list != null)
		{
			//a list takes the keys; the view it shows its rows in, and the size of a row
			list.useKeyFocus = true;
			list.background = (UISprite)_Make(typeof(UISprite), list.transform, "background");
			list.background.transform.localScale = new Vector3(800.0f, 600.0f, 1.0f);
		}
		if (list != null && list.listItemPrefab == null)
		{
			//the row of each list and the widgets of the columns it binds: a sprite for an icon, textures for the brands' images
			Component owner = list.transform.parent.GetComponent<Window>();
			bool brands = list.name == "exampleCategoryList";
			list.listItemPrefab = _Template(brands ? typeof(UIBrandItem) : owner is BuiltInExamplesWindow || owner is RecentProjectWindow ? typeof(UIExampleListItem) : typeof(UIListItem3));
			_Columns(list.listItemPrefab, brands ? new[] { typeof(UITexture), typeof(UITexture) }
				: owner is ParamAddressItemWindowBase ? new[] { typeof(UISprite), typeof(UILabel), typeof(UILabel), typeof(UILabel) }
				: owner is UIFileWindow || owner is DeviceVariableWindow ? new[] { typeof(UISprite), typeof(UILabel) }
				: owner is ControllerWindow || owner is PortListWindow || owner is ResultWindow || owner is ErrorOutLineWindow ? new[] { typeof(UILabel), typeof(UILabel) }
				: new[] { typeof(UILabel) });
			//the operand categories and items show their names, which are text keys
			if (owner is DeviceVariableWindow || owner is ParamAddressItemWindowBase)
				list.listItemPrefab.GetComponent<UIItemBase>()._attributes[1].gameObject.AddComponent<UIChangableLocalize>();
		}
	}

	//the parts a component's fields name, made where the scene left them empty
	private static void _Fill(Component component)
	{
		for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly || Array.IndexOf(references, field.Name) >= 0) continue;
				object value = field.GetValue(component);
				if (value is UnityEngine.Object ? (UnityEngine.Object)value != null : value != null) continue;
				//the serializer leaves no list, array or text null
				Type fieldType = field.FieldType;
				object part = fieldType == typeof(string) ? string.Empty
					: fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0)
					: fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(fieldType)
					: _Make(fieldType, component.transform, field.Name);
				if (part != null) field.SetValue(component, part);
				if (part is Component) _Owner((Component)part, component);
			}
		}
	}

	//a window's parentWindow or groupWindow is the window that holds it
	private static void _Owner(Component part, Component owner)
	{
		foreach (string name in new string[] { "parentWindow", "groupWindow" })
		{
			FieldInfo field = part.GetType().GetField(name);
			if (field != null && field.FieldType.IsInstanceOfType(owner) && (UnityEngine.Object)field.GetValue(part) == null) field.SetValue(part, owner);
		}
	}

	private static GameObject _Template(Type type)
	{
		Component template = (Component)_Make(type, _templates, type.Name + "Prefab");
		UISprite background = template is UIPrintLine ? ((UIPrintLine)template).background : ((UIControlBase)template).background;
		background.transform.localScale = new Vector3(800.0f, 24.0f, 1.0f);
		return template.gameObject;
	}

	//the widgets of a row's columns: the row's own label shows the first text
	private static void _Columns(GameObject template, params Type[] widgets)
	{
		UIItemBase row = template.GetComponent<UIItemBase>();
		foreach (Type widget in widgets)
		{
			bool own = widget == typeof(UILabel) && !row._attributes.Contains(row.label);
			row._attributes.Add(own ? row.label : (UIWidget)_Make(widget, row.transform, "column" + row._attributes.Count));
		}
	}

	//a tab a window: tab i opens windows[i]
	private static void _Tabs(UITabButtonGroup group, UITabButton2[] tabs, params Window[] windows)
	{
		group.tabList = new List<UITabButton2>();
		for (int i = 0; i < windows.Length; i++)
		{
			UITabButton2 tab = tabs != null ? tabs[i] : (UITabButton2)_Make(typeof(UITabButton2), group.transform, "tab" + i);
			tab.tabGroup = group;
			tab.targetWindow = windows[i];
			group.tabList.Add(tab);
		}
	}

	private static T _Param<T>(Transform host, int parameterCount, params string[] keys) where T : ParamWindowBase
	{
		T window = (T)_Make(typeof(T), host, typeof(T).Name);
		_Owner(window, host.GetComponent<DeviceVariableWindow>());
		window.parameterCount = parameterCount;
		if (keys.Length > 0) window.possibleKeys = keys;
		return window;
	}

	private static T[] _Parts<T>(Transform parent, string name, int count) where T : Component
	{
		T[] parts = new T[count];
		for (int i = 0; i < count; i++)
		{
			parts[i] = (T)_Make(typeof(T), parent, name + i);
		}
		return parts;
	}

	private static Shortcut.Unit _Shortcut(KeyCode key, KeyCombine combine, Component target, string function)
	{
		return new Shortcut.Unit { key = key, combineOption = combine, target = target.gameObject, functionName = function };
	}

	private static Texture2D[] _Textures(int count)
	{
		Texture2D[] textures = new Texture2D[count];
		for (int i = 0; i < count; i++)
		{
			textures[i] = new Texture2D(1, 1);
		}
		return textures;
	}
}
