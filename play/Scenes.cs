// The scenes, built in code as the Inspector would join them: each scene's scripts, the objects their fields
// name (named after the field), prefab templates, the Inspector numbers, cameras, colliders and the clip table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// build creates named objects for a scene's scripts. join then fills each script's empty reference
/// fields by name, repeating until no new object appears, and hide switches off panels and listed
/// objects. prefab repeats this in a separate name table.
/// </summary>
public static class Scenes
{
	// What each script fetches with GetComponent on its own object.
	static readonly Dictionary<Type, Type[]> needs = new Dictionary<Type, Type[]> {
		[typeof(Overlay)] = new[] { typeof(Animator) }, [typeof(Window)] = new[] { typeof(Animator) },
		[typeof(EarnCoins)] = new[] { typeof(Animator) }, [typeof(ScorePanel)] = new[] { typeof(Animator) },
		[typeof(SettingsPanel)] = new[] { typeof(Animator) }, [typeof(SettingsCloseBtn)] = new[] { typeof(Animator) },
		[typeof(MenuPanel)] = new[] { typeof(Animator) }, [typeof(PausePanel)] = new[] { typeof(Animator) },
		[typeof(ManqMenu)] = new[] { typeof(Animator) }, [typeof(MenuManager)] = new[] { typeof(Animator) },
		[typeof(Screenshot)] = new[] { typeof(Animator) }, [typeof(FinalscoreContainer)] = new[] { typeof(Animator) },
		[typeof(playerScript)] = new[] { typeof(Animator) },
		[typeof(ScoreShot)] = new[] { typeof(Text), typeof(Animator) }, [typeof(AddedTimeScript)] = new[] { typeof(Text), typeof(Animator) },
		[typeof(HitsTxtScript)] = new[] { typeof(Text), typeof(Animator) }, [typeof(TimerScript)] = new[] { typeof(Text) },
		[typeof(Toast)] = new[] { typeof(Text) }, [typeof(BallsLeft)] = new[] { typeof(Image) }, [typeof(MenuItemScript)] = new[] { typeof(Image) },
		[typeof(Soundtrack)] = new[] { typeof(AudioSource) }, [typeof(SFX)] = new[] { typeof(AudioSource) },
		[typeof(AmbientSound)] = new[] { typeof(AudioSource) }, [typeof(SingleManq)] = new[] { typeof(AudioSource), typeof(BoxCollider) },
		[typeof(Target)] = new[] { typeof(Renderer), typeof(BoxCollider) }, [typeof(TargetDC)] = new[] { typeof(Renderer), typeof(BoxCollider) },
		[typeof(TargetFree)] = new[] { typeof(Renderer), typeof(BoxCollider) }, [typeof(TargetTimeout)] = new[] { typeof(Renderer), typeof(BoxCollider) },
		[typeof(TargetMultiplayer)] = new[] { typeof(Renderer), typeof(BoxCollider) }, [typeof(TheCrossBar)] = new[] { typeof(BoxCollider) },
		[typeof(ballScript)] = new[] { typeof(Rigidbody) }, [typeof(CameraScript)] = new[] { typeof(Camera) },
		[typeof(ScoreItemScript)] = new[] { typeof(Image), typeof(LayoutElement) }, [typeof(DCScoreItemScript)] = new[] { typeof(Image), typeof(LayoutElement) },
	};

	// Scripts that a scene holds only where it says so; fields of these types are joined, never made.
	static readonly Type[] controllers = { typeof(Target), typeof(TargetDC), typeof(TargetFree), typeof(TargetTimeout), typeof(TargetMultiplayer),
		typeof(TheCrossBar), typeof(MainOnlineScript), typeof(MultiplayerManager), typeof(ChallengeOnlineScript), typeof(ballScript),
		typeof(ballPlayerContainer), typeof(ManqsScript), typeof(CameraScript) };

	// Panels that start hidden.
	static readonly Type[] hidden = { typeof(Window), typeof(EarnCoins), typeof(Overlay), typeof(ScorePanel), typeof(RetryShot),
		typeof(LastShotPanel), typeof(SettingsCloseBtn) };

	// Objects that start hidden.
	static readonly string[] startOff = { "fbConnectBtn", "fbConnectRewardImg", "menuConnectBtn", "getRewardDCBtn", "updateBtn", "remainingGO",
		"matchLoading", "starsParticles", "screenshotBtn", "scBanner", "countdownWarning", "throne", "medal", "newGo", "ownedBtn", "manqMenu" };

	/// <summary>
	/// Maps a name to its object in the scene or prefab being built. obj reuses an existing entry,
	/// so fields with the same name in different scripts share one object.
	/// </summary>
	static Dictionary<string, GameObject> named;
	/// <summary>
	/// Field names that join leaves unset, such as prefab fields a scene does not use. This set is
	/// new for each build.
	/// </summary>
	static HashSet<string> skip;

	/// <summary>
	/// The parent applies only when the object is created; a later call with another parent keeps
	/// the first one. SetParent with false keeps the local position.
	/// </summary>
	static GameObject obj(string name, Transform parent = null)
	{
		if (!named.TryGetValue(name, out GameObject g)) {
			named[name] = g = new GameObject(name);
			g.transform.SetParent(parent, false);
		}
		return g;
	}

	/// <summary>
	/// An existing component of that type is returned instead of adding a second one. The types
	/// listed in needs are added first, recursively, so they are present when the script is added;
	/// for example, ScoreShot gets Text and Animator before itself.
	/// </summary>
	static Component add(GameObject g, Type t)
	{
		Component c = g.GetComponent(t);
		if (c != null) return c;
		foreach (Type n in needs.GetValueOrDefault(t, new Type[0])) add(g, n);
		return g.AddComponent(t);
	}

	static T add<T>(string name, Transform parent = null) where T : Component => (T)add(obj(name, parent), typeof(T));

	static T field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

	/// <summary>
	/// A GameObject field gets the object of that name. A Sprite or AudioClip gets a new named
	/// asset that is not entered in named. Any other type that is not a component returns null, so
	/// the field stays empty.
	/// </summary>
	static object resolve(Type t, string name, Transform parent)
	{
		if (t == typeof(GameObject)) return obj(name, parent);
		if (t == typeof(Sprite) || t == typeof(AudioClip)) {
			UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(t);
			o.name = name;
			return o;
		}
		if (!typeof(Component).IsAssignableFrom(t)) return null;
		// Controller types are only looked up, never created, so a scene has them only where its
		// build added them.
		bool make = !controllers.Contains(t);
		if (named.TryGetValue(name, out GameObject g)) return g.GetComponent(t) ?? (make ? add(g, t) : null);
		return make ? add(obj(name, parent), t) : null;
	}

	// Fills every unset reference field of the scripts with the object named after the field.
	static void join(Transform parent = null)
	{
		// Filling a field can create objects whose scripts have fields of their own, so passes
		// repeat until one adds no new name. Starting count at -1 forces at least one pass.
		for (int count = -1; count != named.Count;) {
			count = named.Count;
			// A copy of the object list is taken, because resolve adds to named during the pass.
			foreach (Component c in named.Values.ToList().SelectMany(g => g.GetComponents<MonoBehaviour>())) {
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					// Only fields that Unity would serialize are filled: public ones or those
					// marked SerializeField. Skipped names are left as they are.
					if (skip.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					// Objects made for a hidden panel's fields are put under that panel, so they
					// hide with it. The others go under parent: the prefab root, or none in a
					// scene.
					Transform under = hidden.Contains(c.GetType()) ? c.transform : parent;
					// Only arrays that already exist are filled; each null element gets the object
					// named after the field plus its index, such as tabs0. A null array stays
					// null.
					if (f.FieldType.IsArray && f.GetValue(c) is Array a) {
						for (int i = 0; i < a.Length; i++) a.SetValue(a.GetValue(i) ?? resolve(f.FieldType.GetElementType(), f.Name + i, under), i);
					} else if (!f.FieldType.IsArray && f.GetValue(c) == null) {
						f.SetValue(c, resolve(f.FieldType, f.Name, under));
					}
				}
			}
		}
	}

	// A prefab: a template outside the scene, joined within itself.
	static GameObject prefab<T>(string name) where T : Component
	{
		// A fresh table keeps the template's names apart from the scene's. Its fields resolve only
		// inside it, its objects sit under its root, and the scene table is restored afterwards.
		var scene = named;
		named = new Dictionary<string, GameObject>();
		GameObject root = add<T>(name).gameObject;
		join(root.transform);
		hide();
		named = scene;
		return EngineLoop.makePrefab(root);
	}

	static Sprite[] sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();

	/// <summary>
	/// The first name is followed by prefix2 through prefix{count}; for example, ("vlines",
	/// "field", 6) gives vlines, field2 … field6, six names.
	/// </summary>
	static Sprite[] sprites(string first, string prefix, int count) =>
		sprites(new[] { first }.Concat(Enumerable.Range(2, count - 1).Select(i => prefix + i)).ToArray());

	public static void build(string scene)
	{
		// Fresh tables, so no name from the previous scene carries over.
		named = new Dictionary<string, GameObject>();
		skip = new HashSet<string>();
		// Pairs each clip name with a method of the same script that ends it; for example,
		// windowHide goes with Window.onAnimEnd, which deactivates the window.
		Animator.clipEvents = new Dictionary<string, string> {
			["overlayHide"] = "onAnimEnd", ["showScoreShot"] = "onAnimEnd", ["showAddedTime"] = "onAnimEnd", ["pausePanelShow"] = "onShowEnd",
			["settingsHide"] = "onHideEnd", ["manqMenuHide"] = "activeFalse", ["windowHide"] = "onAnimEnd", ["scorePanelOut"] = "onAnimEnd",
			["earnCoinsHide"] = "onAnimEnd",
		};
		// Every scene gets the toast and both audio players.
		add<Toast>("toast");
		add<Soundtrack>("soundtrack");
		add<SFX>("sfx");
		// Each menu scene passes its mode number, 0 to 5. Any name not listed builds a pitch.
		switch (scene) {
		case "home": home(); break;
		case "challengeMenuScene": menu(0); break;
		case "timeoutMenuScene": menu(1); break;
		case "crossbarMenuScene": menu(2); break;
		case "DCMenuScene": menu(3); break;
		case "multiplayerMenuScene": menu(4); break;
		case "practiceMenuScene": menu(5); break;
		case "storeScene": store(); break;
		case "thankYouScene":
			add<ThankYou>("thankYou");
			add<BackBtn>("backBtn");
			break;
		default: game(scene); break;
		}
		// join runs after the scene-specific parts so the values they set are kept, and hide runs
		// last so panels created by join are hidden too.
		join();
		hide();
	}

	static void hide()
	{
		// Only objects in named are considered: those with a listed name, or those holding one of
		// the hidden panel scripts.
		foreach (GameObject g in named.Values.Where(g => startOff.Contains(g.name) || hidden.Any(t => g.GetComponent(t) != null))) g.SetActive(false);
	}

	/// <summary>
	/// The listed field names go into skip, so join leaves those references empty.
	/// </summary>
	static MainOnlineScript mainOnline(int sceneNum, params string[] unset)
	{
		skip.UnionWith(unset);
		MainOnlineScript m = add<MainOnlineScript>("mainOnline");
		m.sceneNum = sceneNum;
		return m;
	}

	static void home()
	{
		// The home screen leaves all three list item prefabs unset.
		mainOnline(-1, "scoreItem", "challengeItem", "scoreItemDC");
		add<CoinsPanel>("coinsPanel").earnCoinsPanel = add<EarnCoins>("earnCoins");
		MenuItemScript items = add<MenuItemScript>("menuItem");
		items.tabs = Enumerable.Range(0, 4).Select(i => (RectTransform)obj("tab" + i).transform).ToArray();
		add<SettingsBtn>("settingsBtn");
		SettingsPanel settings = add<SettingsPanel>("settingsPanel");
		add<SettingsCloseBtn>("settingsCloseBtn");
		// An early join makes the settings panel's sliders and dropdowns exist before listeners
		// are added; the final join in build fills the rest.
		join();
		// Each control calls the panel's handler, as the Inspector would connect it, and the value
		// passed in is dropped.
		settings.soundtrackSlider.onValueChanged.AddListener(v => settings.onSoundtrackVolumeChange());
		settings.sfxSlider.onValueChanged.AddListener(v => settings.onSfxVolumeChange());
		settings.envSlider.onValueChanged.AddListener(v => settings.onEnvVolumeChange());
		settings.langDropdown.onValueChanged.AddListener(v => settings.onLangChange());
		settings.graphicsDropdown.onValueChanged.AddListener(v => settings.onGraphicsChange());
		add<NoAdsManager>("noAdsManager");
		RateLike rate = add<RateLike>("rateLike");
		rate.window = add<Window>("rateWindow");
		rate.dropdown = add<Dropdown>("rateDropdown");
		rate.field = add<InputField>("feedbackField");
		RequestPlayer request = add<RequestPlayer>("requestPlayer");
		request.window = add<Window>("requestWindow");
		request.field = add<InputField>("playerField");
		add<MenuManager>("menuManager");
	}

	static void menu(int sceneNum)
	{
		string[] unset = { "myAvatar", "scoreItem", "challengeItem", "scoreItemDC" };
		// Picks the item prefab a menu lists: 0 challenge, 3 DC, 5 none, and the others scoreItem.
		// The other names are skipped; for example, sceneNum 1 skips myAvatar, challengeItem and
		// scoreItemDC.
		string item = sceneNum == 0 ? "challengeItem" : sceneNum == 3 ? "scoreItemDC" : sceneNum == 5 ? null : "scoreItem";
		MainOnlineScript m = mainOnline(sceneNum, unset.Where(u => u != item).ToArray());
		// The prefab is built before the scene's objects, in its own table.
		if (item == "challengeItem") m.challengeItem = prefab<ChallengeItemScript>(item);
		if (item == "scoreItem") m.scoreItem = prefab<ScoreItemScript>(item);
		if (item == "scoreItemDC") m.scoreItemDC = prefab<DCScoreItemScript>(item);
		add<MenuPanel>("menuPanel");
		obj("loading");
		add<BackBtn>("backBtn");
		add<CoinsPanel>("coinsPanel");
		// Modes 3 and 4 get no new-game button. Mode 3 has a newDCgame button that starts
		// disabled, so invoke reports a call to it as [disabled].
		if (sceneNum != 3 && sceneNum != 4) add<NewGameBtn>("newGameBtn");
		if (sceneNum == 3) add<Button>("newDCgame").interactable = false;
		if (sceneNum == 4) {
			add<MultiplayerManager>("multiManager");
		}
	}

	static void store()
	{
		StoreManager s = add<StoreManager>("storeManager");
		s.storeItemPrefab = prefab<StoreItem>("storeItem");
		// The arrays are allocated and filled here, so join finds them already set and leaves them
		// alone.
		s.tabs = new RectTransform[4];
		s.lists = new RectTransform[4];
		s.scrollRects = new RectTransform[4];
		for (int i = 0; i < 4; i++) {
			s.tabs[i] = (RectTransform)obj("tab" + i).transform;
			s.scrollRects[i] = (RectTransform)obj("scrollRect" + i).transform;
			s.lists[i] = (RectTransform)add<StoreItemList>("list" + i, s.scrollRects[i]).transform;
			s.lists[i].GetComponent<StoreItemList>().storeManager = s;
			// Only the first tab's list is active at the start.
			s.scrollRects[i].gameObject.SetActive(i == 0);
		}
		// Each list is a first name followed by numbered ones; for example, players are sigurdsson
		// and player2 to player28, 28 sprites.
		s.playersSprites = sprites("sigurdsson", "player", 28);
		s.fieldsSprites = sprites("vlines", "field", 6);
		s.ballsSprites = sprites("classic", "ball", 12);
		s.decorsSprites = sprites("wales", "decor", 5);
		s.earnCoins = add<EarnCoins>("earnCoins");
		add<CoinsPanel>("coinsPanel").earnCoinsPanel = s.earnCoins;
	}

	// The pitch: the goal at z 50, the ball, kicker and wall in their container, and the two cameras.
	static void game(string scene)
	{
		// z 50 matches the target below and ballScript's goalZ.
		obj("goal").transform.position = new Vector3(0, 0, 50);
		ballPlayerContainer container = add<ballPlayerContainer>("ballContainer");
		// The ball's container stands 20 units in front of the goal.
		container.transform.position = new Vector3(0, 0.11f, 30);
		ballScript ball = add<ballScript>("ball", container.transform);
		add<playerScript>("player", container.transform).transform.localPosition = new Vector3(-0.5f, 0, -1);
		ManqsScript manq = add<ManqsScript>("manq", container.transform);
		// The wall is 9 units in front of the ball; y -0.11 cancels the container's 0.11, which
		// puts it at ground level.
		manq.transform.localPosition = new Vector3(0, -0.11f, 9);
		manq.manq = prefab<SingleManq>("manq");
		BoxCollider figure = manq.manq.GetComponent<BoxCollider>();
		// The figure is 1.8 high with its centre at 0.9, so it stands from the ground up.
		figure.size = new Vector3(0.45f, 1.8f, 0.3f);
		figure.center = new Vector3(0, 0.9f, 0);
		// The camera is a child of the container, so it moves with the kick position. The
		// MainCamera tag lets Camera.main, which the ball aims with, find it.
		CameraScript cam = add<CameraScript>("Main Camera", container.transform);
		cam.gameObject.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 1.11f, -3);
		cam.ball = ball.transform;
		ball.cameraScript = cam;
		Camera targetCam = add<Camera>("targetCam");
		targetCam.transform.position = new Vector3(0, 1.22f, 40);
		add<AmbientSound>("ambientSound");
		add<PausePanel>("pausePanel");
		add<CoinsPanel>("coinsPanel").earnCoinsPanel = add<EarnCoins>("earnCoinsPanel");
		obj("hitPoint").transform.position = Vector3.up * -10;
		// Multiplayer, like any other unlisted pitch, gets TargetMultiplayer under the name
		// "target".
		Component target = scene == "challengeScene" ? add<Target>("target") : scene == "timeoutScene" ? add<TargetTimeout>("targetTimeout")
			: scene == "crossbarScene" ? add<TheCrossBar>("targetCrossbar") : scene == "freeScene" ? add<TargetFree>("targetFree")
			: scene == "DCScene" ? add<TargetDC>("targetDC") : (Component)add<TargetMultiplayer>("target");
		ball.target = target.gameObject;
		// The centre is at 1.22, half of 2.44, so the goal mouth, 7.32 by 2.44, sits on the
		// ground; the crossbar pitch uses a larger box, 7.56 by 2.68.
		target.transform.position = new Vector3(0, 1.22f, 50);
		BoxCollider goalMouth = target.GetComponent<BoxCollider>();
		goalMouth.size = scene == "crossbarScene" ? new Vector3(7.56f, 2.68f, 0.02f) : new Vector3(7.32f, 2.44f, 0.02f);
		target.gameObject.layer = 8;
		// GetFields returns public fields only. TheCrossBar's shotsLeft is private, so it keeps
		// its 5 instead of the 3 set here.
		foreach (FieldInfo f in target.GetType().GetFields()) {
			// 1 << 8 is 256, a mask that holds only layer 8, the target's layer.
			if (f.FieldType == typeof(LayerMask)) f.SetValue(target, new LayerMask { value = 1 << 8 });
			if (f.Name == "shotsLeft") f.SetValue(target, 3);
			if (f.Name == "retryShotCost" || f.Name == "lastshotCost") f.SetValue(target, 10);
			if (f.Name == "highscoreReward" || f.Name == "challengeFriendsReward") f.SetValue(target, 20);
		}
		if (scene == "challengeScene" || scene == "DCScene") {
			add<ChallengeOnlineScript>("online");
			add<ManqMenu>("manqMenu");
		}
		if (scene == "timeoutScene") add<TimerScript>("timer").startSeconds = 30;
		if (scene == "multiplayerScene") add<MultiplayerManager>("multiManager");
		else add<Screenshot>("screenshot");
		// The other modes' target names are skipped, so fields with those names stay unset instead
		// of getting new empty objects.
		skip.UnionWith(new[] { "target", "targetTimeout", "targetCrossbar", "targetDC" }.Where(n => n != target.name));
	}
}
