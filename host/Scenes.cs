// The game's scenes, built as code, as Unity would load them from the scene files: the objects, their
// components and the inspector values the scripts read. Positions are in world units; the main camera
// (StoreCommon) shows x -5.6..5.6 and y -10..10, and nearer objects have a smaller z.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds each scene in code and registers each builder with Engine under a scene name, so
	/// loading that name runs the matching method. Small helpers place objects at positions local
	/// to their parent and attach renderers, colliders, texts, buttons, cameras, clips and
	/// pictures. The scene methods then fill the scripts' fields with the objects they build.
	/// Materials come from one cache keyed by name and shared by every scene, so two objects asking
	/// for the same name hold the same Material instance. Fields that take prefabs get builders
	/// passed to Engine.Prefab; each builder makes a parentless object and returns its script.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// The material cache by name, which Mat fills on first use.
		/// </summary>
		static Dictionary<string, Material> s_materials = new Dictionary<string, Material>();

		public static void Register()
		{
			// Each registration starts a new cache, so materials from an earlier registration are
			// not handed out again.
			s_materials = new Dictionary<string, Material>();
			Engine.RegisterScene("Splash", Splash);
			Engine.RegisterScene("StoreCommon", StoreCommon);
			Engine.RegisterScene("GameCommon", GameCommon);
			Engine.RegisterScene("PackStore", PackStore);
			Engine.RegisterScene("Game", Game);
			Engine.RegisterScene("TwitterSNSTest", TwitterTest);
		}

		#region BUILDING BLOCKS
		/// <summary>The materials are assets shared by every scene that uses them.</summary>
		static Material Mat(string name)
		{
			Material m;
			// The first request for a name creates the Material, and every later request, from any
			// scene, returns that instance. For example, ColorEntry("TopBar") and the top bar's
			// quad share one material.
			if (!s_materials.TryGetValue(name, out m))
			{
				m = new Material(name);
				s_materials[name] = m;
			}
			return m;
		}

		static GameObject Obj(string name, Transform parent, float x, float y, float z = 0.0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				// The parent is set before the position, so the position is read as local to the
				// parent. With no parent, it is a world position.
				go.transform.parent = parent;
			}
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		static GameObject Quad(string name, Transform parent, float x, float y, float z, float w, float h, string material)
		{
			GameObject go = Obj(name, parent, x, y, z);
			// The quad's size is carried by its scale, with z left at 1.
			go.transform.localScale = new Vector3(w, h, 1.0f);
			// The cached instance itself is assigned, not a copy, which is why recolouring one
			// material reaches every quad that names it.
			go.AddComponent<MeshRenderer>().sharedMaterial = Mat(material);
			return go;
		}

		/// <summary>A dialog's panel: it also takes the taps that would reach what lies behind it.</summary>
		static GameObject Panel(string name, Transform parent, float x, float y, float z, float w, float h, string material)
		{
			GameObject go = Quad(name, parent, x, y, z, w, h, material);
			// A BoxCollider's size is local, so the quad's w by h scale stretches this unit box
			// over the whole panel, for example 10 by 16 for the settings panel.
			go.AddComponent<BoxCollider>().size = new Vector3(1.0f, 1.0f, 0.01f);
			return go;
		}

		/// <summary>A text; with an ID it is a fixed text taken from the localization CSV.</summary>
		static tWideText Text(string name, Transform parent, float x, float y, float z, string id = null, float size = 0.4f, float wrap = 0.0f)
		{
			GameObject go = Obj(name, parent, x, y, z);
			TextMesh mesh = go.AddComponent<TextMesh>();
			mesh.characterSize = size;
			// Centred both ways, so the x and y given mark the middle of the text.
			mesh.anchor = TextAnchor.MiddleCenter;
			mesh.alignment = TextAlignment.Center;
			go.AddComponent<MeshRenderer>().sharedMaterial = Mat("Font");
			tWideText text = go.AddComponent<tWideText>();
			text.m_wordWrapWidth = wrap;
			if (id != null)
			{
				// Without an ID, no fixed text is attached.
				go.AddComponent<tLocalizedString>().m_stringID = id;
			}
			return text;
		}

		/// <summary>A button: a collider of the given size, drawn by a background quad, with a label.</summary>
		static tButton Button(string name, Transform parent, float x, float y, float z, float w, float h, string material, string labelID = null)
		{
			GameObject go = Obj(name, parent, x, y, z);
			// The collider is sized w by h and sits on the object that carries tButton, not on the
			// background quad, so the background only draws.
			go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
			tButton button = go.AddComponent<tButton>();
			// The background is 0.05 behind the button and the label 0.05 in front of it, since a
			// smaller z is nearer, so the label draws over the background.
			Quad("Background", go.transform, 0, 0, 0.05f, w, h, material);
			if (labelID != null)
			{
				// A label is added only with an ID. MessageBox and GameMessage add their own
				// ID-less Label texts to buttons built without one.
				button.m_textMesh = Text("Label", go.transform, 0, 0, -0.05f, labelID, 0.35f);
			}
			return button;
		}

		static Camera SceneCamera(string name, Transform parent)
		{
			// At z -20 the camera sits in front of every object built here; the nearest of those
			// is the fade at -18.
			GameObject go = Obj(name, parent, 0, 0, -20.0f);
			Camera cam = go.AddComponent<Camera>();
			// Orthographic size is half the visible height, so 10 shows y -10..10, matching the
			// main camera.
			cam.orthographicSize = 10.0f;
			return cam;
		}

		static AudioClip Clip(string name, float seconds)
		{
			// Mono, 44100 Hz and not streamed. For 0.3 seconds, (int)(44100 × 0.3) gives 13230
			// samples.
			return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		}

		static AudioSource Sound(GameObject go, string clip)
		{
			AudioSource source = go.AddComponent<AudioSource>();
			// Every clip made through Sound lasts 0.3 seconds.
			source.clip = Clip(clip, 0.3f);
			return source;
		}

		static Texture2D Picture(string name)
		{
			// A 2 by 2 texture whose only distinguishing feature is its name.
			Texture2D tex = new Texture2D(2, 2);
			tex.name = name;
			return tex;
		}
		#endregion

		#region SPLASH
		static void Splash()
		{
			GameObject root = Obj("Splash", null, 0, 0);
			SceneCamera("Splash Camera", root.transform);
			tSplashScreenControl splash = root.AddComponent<tSplashScreenControl>();
			// A full-screen quad, 11.3 by 20, at z 1, behind the title and the bar at z 0.5.
			splash.m_screen = Quad("Screen", root.transform, 0, 0, 1.0f, 11.3f, 20.0f, "Splash");
			// The screen's parent is root, so the title hangs from root like the bar does.
			Text("Title", splash.m_screen.transform.parent, 0, 2.0f, 0.5f, "GameTitle", 0.8f);
			splash.m_splashAudio = Sound(root, "splash");
			GameObject bar = Quad("Progress", root.transform, -3.0f, -6.0f, 0.5f, 6.0f, 0.3f, "ProgressBar");
			// The tQuad goes on the bar's own object, so the script and the drawn quad share one
			// transform.
			splash.m_progressObj = bar.AddComponent<tQuad>();
		}
		#endregion

		#region STORE COMMON
		/// <summary>What the store and the game share and keep across scene loads: the main camera, the
		/// top panel, fades, dialogs, and the pack, colour, button and billing managers.</summary>
		static void StoreCommon()
		{
			GameObject root = Obj("StoreCommon", null, 0, 0);
			tStoreCommonScene common = root.AddComponent<tStoreCommonScene>();

			GameObject camObj = Obj("Main Camera", root.transform, 0, 0, -20.0f);
			// The MainCamera tag is what Camera.main looks for.
			camObj.tag = "MainCamera";
			common.m_commonCamera = camObj.AddComponent<Camera>();
			common.m_commonCamera.orthographicSize = 10.0f;
			camObj.AddComponent<CameraAspectScript>();

			Obj("ButtonManager", root.transform, 0, 0).AddComponent<tButtonManager>();
			tPackManager packs = Obj("PackManager", root.transform, 0, 0).AddComponent<tPackManager>();
			packs.m_blankPackTexture = Picture("BlankPack");
			Obj("IAPManager", root.transform, 0, 0).AddComponent<tIAPManager>();
			// StoreSound gets a single source, on its own "Select" child that carries a "select"
			// clip.
			Obj("StoreSound", root.transform, 0, 0).AddComponent<tStoreSound>().m_sources = new AudioSource[] { Sound(Obj("Select", root.transform, 0, 0), "select") };

			tColorManager colors = Obj("ColorManager", root.transform, 0, 0).AddComponent<tColorManager>();
			colors.m_appName = "PackStore";
			// Each entry pairs a cached material with a colour slot. Because Mat shares instances,
			// the entry holds the very material every matching quad draws with; "Font" is the
			// material of every text built here.
			colors.m_materials = new tColorManager.tMaterialEntry[]
			{
				ColorEntry("TopBar", tColorManager.eColors.StoreTopBarBG),
				ColorEntry("Font", tColorManager.eColors.StoreTopBarFG),
				ColorEntry("StoreBottom", tColorManager.eColors.StoreBottomPanelBG),
				ColorEntry("StoreCentre", tColorManager.eColors.StoreCentrePanelBG),
				ColorEntry("PreviewTopBar", tColorManager.eColors.PreviewTopBarBG),
				ColorEntry("PreviewPanel", tColorManager.eColors.PreviewMainPanelBG),
				ColorEntry("PreviewButton", tColorManager.eColors.PreviewButtonBG),
				ColorEntry("PackTopBar", tColorManager.eColors.PackTopBarBG),
				ColorEntry("PackOwnedTopBar", tColorManager.eColors.PackOwnedTopBarBG),
			};

			// At z -18 the fade is nearer than everything else in these scenes, such as the
			// message box buttons at -15, and 2 units short of the camera.
			tFade fade = Obj("Fade", root.transform, 0, 0, -18.0f).AddComponent<tFade>();
			fade.m_backgrounds = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				// Four full-screen layers, each 0.01 nearer than the one before: local z 0, -0.01,
				// -0.02 and -0.03. Each has its own material, "Fade0" to "Fade3".
				fade.m_backgrounds[i] = Quad("Background" + i, fade.transform, 0, 0, -0.01f * i, 11.3f, 20.0f, "Fade" + i);
			}

			TopPanel(root.transform);
			MessageBox(root.transform);
			IAPDialog(root.transform);
			SettingsDialog(root.transform);
			LeaderboardDialog(root.transform);
			Obj("LeaderboardManager", root.transform, 0, 0).AddComponent<tLeaderboardManager>();
		}

		static tColorManager.tMaterialEntry ColorEntry(string material, tColorManager.eColors color)
		{
			tColorManager.tMaterialEntry entry = new tColorManager.tMaterialEntry();
			entry.m_material = Mat(material);
			entry.m_eColor = color;
			return entry;
		}

		static void TopPanel(Transform parent)
		{
			// At y 9, the 2-unit bar covers the top of the screen from y 8 to 10. Its z of -10
			// puts it in front of the scenes and behind the dialogs at -12.
			GameObject panelObj = Obj("TopPanel", parent, 0, 9.0f, -10.0f);
			tTopPanel panel = panelObj.AddComponent<tTopPanel>();
			Transform t = panelObj.transform;
			Quad("Bar", t, 0, 0, 0.1f, 11.3f, 2.0f, "TopBar");
			Button("ButtonSettings", t, -4.9f, 0, 0, 1.2f, 1.2f, "SettingsIcon");
			tButton score = Button("ButtonScore", t, -3.4f, 0, 0, 1.6f, 1.2f, "ScoreIcon");
			// The Animator sits on the score button's own object, so it moves the button together
			// with its Score text child.
			panel.m_scoreButton = score.gameObject.AddComponent<Animator>();
			panel.m_scoreObj = Text("Score", score.transform, 0, -0.2f, -0.1f, null, 0.35f);
			panel.m_coinObject = Quad("Coin", t, 3.3f, 0, 0, 0.8f, 0.8f, "Coin");
			Button("ButtonCoins", t, 4.4f, 0, 0, 2.2f, 1.2f, "CoinsBack");
			panel.m_coinsText = Text("Coins", t, 4.6f, 0, -0.2f, null, 0.4f);

			// StoreSet and GameSet share the panel's centre; each holds its own title content.
			panel.m_storeSet = Obj("StoreSet", t, 0, 0);
			panel.m_gameTitleObj = Quad("GameTitle", panel.m_storeSet.transform, 0, 0, 0, 3.5f, 1.5f, "GameTitle");
			Text("StoreTitle", panel.m_storeSet.transform, 0, 0, -0.1f, "StoreTitle", 0.4f);

			panel.m_gameSet = Obj("GameSet", t, 0, 0);
			Button("ButtonStore", panel.m_gameSet.transform, -1.7f, 0, 0, 1.2f, 1.2f, "StoreIcon", "Store");
			panel.m_packPictureObj = Quad("PackPicture", panel.m_gameSet.transform, -0.6f, 0, 0, 1.0f, 1.0f, "PackPicture");
			panel.m_packTitleObj = Text("PackTitle", panel.m_gameSet.transform, 0.9f, 0.25f, -0.1f, null, 0.3f);
			panel.m_packPicNumObj = Text("PackLevel", panel.m_gameSet.transform, 0.9f, -0.35f, -0.1f, null, 0.3f);
			// An empty marker at local x 2.6 inside GameSet, with nothing drawn.
			panel.m_rightLimit = Obj("RightLimit", panel.m_gameSet.transform, 2.6f, 0);
		}

		static void IAPDialog(Transform parent)
		{
			GameObject go = Obj("IAPDialog", parent, 0, 0, -12.0f);
			tIAPDialog dialog = go.AddComponent<tIAPDialog>();
			Transform t = go.transform;
			// The panel is 10 wide, so its edges fall at x ±5 and the close button at 4.4 sits in
			// its top-right corner.
			Panel("Panel", t, 0, 0, 0.1f, 10.0f, 15.0f, "Dialog");
			Text("Title", t, 0, 6.6f, 0, "IAPTitle", 0.5f);
			Button("ButtonClose", t, 4.4f, 6.6f, -0.1f, 1.0f, 1.0f, "CloseIcon");
			// A wrap width of 8 keeps this text inside the 10-wide panel.
			dialog.m_noSkusText = Text("NoSkus", t, 0, 2.0f, 0, "IAPNone", 0.35f, 8.0f).gameObject;
			dialog.m_restoreButton = Button("ButtonRestore", t, 0, -6.4f, -0.1f, 4.0f, 1.0f, "DialogButton", "Restore").gameObject;
			dialog.m_panelRoot = Obj("Panels", t, 0, 4.6f, -0.1f);
			// The builder makes a parentless IAPPanel and returns its tIAPPanel. m_panelRoot, at
			// local y 4.6, is the separate holder given to the dialog.
			dialog.m_panelPrefab = Engine.Prefab(() =>
			{
				GameObject p = Obj("IAPPanel", null, 0, 0);
				tIAPPanel panel = p.AddComponent<tIAPPanel>();
				panel.m_standardBG = Quad("StandardBG", p.transform, 0, 0, 0.05f, 9.0f, 2.2f, "IAPPanel");
				// Both backgrounds share one place and size; ValueBG is 0.01 nearer, so it draws
				// over StandardBG when both show.
				panel.m_valueBG = Quad("ValueBG", p.transform, 0, 0, 0.04f, 9.0f, 2.2f, "IAPPanelValue");
				panel.m_coinCircle = Quad("CoinCircle", p.transform, -3.8f, 0, 0, 1.0f, 1.0f, "Coin");
				panel.m_coinsText = Text("Coins", p.transform, -3.8f, 0, -0.1f, null, 0.3f);
				panel.m_titleText = Text("Title", p.transform, -2.8f, 0.3f, 0, null, 0.4f);
				// Text sets MiddleCenter; this switches the title to MiddleLeft, so it starts at x
				// -2.8 and runs to the right.
				panel.m_titleText.GetComponent<TextMesh>().anchor = TextAnchor.MiddleLeft;
				panel.m_descriptionText = Text("Description", p.transform, 0, 0.3f, 0, "IAPBestValue", 0.3f);
				panel.m_mostPopText = Text("MostPopular", p.transform, -1.0f, -0.5f, 0, null, 0.25f);
				panel.m_buyButton = Button("BuyButton", p.transform, 3.2f, 0, -0.1f, 2.2f, 1.4f, "DialogButton", "Buy");
				panel.m_priceText = Text("Price", panel.m_buyButton.transform, 0, -0.45f, -0.1f, null, 0.25f);
				return panel;
			});
		}

		static void SettingsDialog(Transform parent)
		{
			GameObject go = Obj("SettingsDialog", parent, 0, 0, -12.0f);
			tSettingsDialog dialog = go.AddComponent<tSettingsDialog>();
			Transform t = go.transform;
			Panel("Panel", t, 0, 0, 0.1f, 10.0f, 16.0f, "Dialog");
			Text("Title", t, 0, 7.0f, 0, "Settings", 0.5f);
			Button("ButtonClose", t, 4.4f, 7.0f, -0.1f, 1.0f, 1.0f, "CloseIcon");
			dialog.m_profilePic = Quad("ProfilePic", t, -3.2f, 5.0f, 0, 1.6f, 1.6f, "ProfilePic");
			dialog.m_nameText = Text("Name", t, 1.0f, 5.0f, 0, null, 0.4f);
			tButton sound = Button("ButtonSound", t, 0, 2.8f, -0.1f, 6.0f, 1.3f, "DialogButton");
			dialog.m_soundText = Text("Label", sound.transform, 0, 0, -0.05f, null, 0.35f);

			dialog.m_panelConnect = Obj("PanelConnect", t, 0, -1.0f, -0.1f).AddComponent<tPanelConnect>();
			Transform c = dialog.m_panelConnect.transform;
			Text("Connect", c, 0, 2.2f, 0, "ConnectWith", 0.35f);
			dialog.m_panelConnect.m_facebookButton = Button("ButtonFacebook", c, 0, 1.0f, 0, 6.0f, 1.1f, "FacebookButton", "Facebook").gameObject;
			dialog.m_panelConnect.m_googleButton = Button("ButtonGoogle", c, 0, -0.3f, 0, 6.0f, 1.1f, "GoogleButton", "Google").gameObject;
			dialog.m_panelConnect.m_amazonButton = Button("ButtonAmazon", c, 0, -1.6f, 0, 6.0f, 1.1f, "AmazonButton", "Amazon").gameObject;
			dialog.m_panelConnect.m_twitterButton = Button("ButtonTwitter", c, 0, -2.9f, 0, 6.0f, 1.1f, "TwitterButton", "Twitter").gameObject;
			dialog.m_panelConnect.m_gameCenterButton = Button("ButtonGameCenter", c, 0, -4.2f, 0, 6.0f, 1.1f, "GameCenterButton", "GameCenter").gameObject;
			// Button adds tButton to the same object it returns, so GetComponent here finds the
			// first connect button's own tButton.
			dialog.m_panelConnect.m_button = dialog.m_panelConnect.m_facebookButton.GetComponent<tButton>();

			// PanelLeader takes the same place as PanelConnect, (0, -1, -0.1), inside the same
			// dialog.
			dialog.m_panelLeader = Obj("PanelLeader", t, 0, -1.0f, -0.1f).AddComponent<tPanelLeader>();
			Transform l = dialog.m_panelLeader.transform;
			dialog.m_panelLeader.m_providerIcon = Quad("ProviderIcon", l, 0, 2.2f, 0, 1.0f, 1.0f, "ProviderIcon");
			// These are the same cached instances drawn on the first three connect buttons'
			// backgrounds.
			dialog.m_panelLeader.m_providerMaterials = new Material[] { Mat("FacebookButton"), Mat("GoogleButton"), Mat("AmazonButton") };
			dialog.m_panelLeader.m_button = Button("ButtonLeaderboard", l, 0, 1.0f, 0, 6.0f, 1.1f, "DialogButton", "Leaderboard");
			Button("ButtonAchievements", l, 0, -0.3f, 0, 6.0f, 1.1f, "DialogButton", "Achievements");
			Button("ButtonLogout", l, 0, -1.6f, 0, 6.0f, 1.1f, "DialogButton", "LogoutFBTitle");
		}

		static void LeaderboardDialog(Transform parent)
		{
			// At -12.6, this dialog is 0.6 nearer than the IAP and settings dialogs at -12.
			GameObject go = Obj("LeaderboardDialog", parent, 0, 0, -12.6f);
			tLeaderboardDialog dialog = go.AddComponent<tLeaderboardDialog>();
			Transform t = go.transform;
			Panel("Panel", t, 0, 0, 0.1f, 10.0f, 16.0f, "Dialog");
			Text("Title", t, 0, 7.0f, 0, "Leaderboard", 0.5f);
			Button("ButtonClose", t, 4.4f, 7.0f, -0.1f, 1.0f, 1.0f, "CloseIcon");
			// "Font" here is the same material every text uses; "FontPlayer" is a second one
			// beside it.
			dialog.m_fontMaterials = new Material[] { Mat("Font"), Mat("FontPlayer") };
			dialog.m_cardRoot = Obj("Cards", t, 0, 5.4f, -0.1f);
			// Each card is built parentless; m_cardRoot, at local y 5.4, is the holder given for
			// the cards.
			dialog.m_cardPrefab = Engine.Prefab(() =>
			{
				GameObject c = Obj("LeaderboardCard", null, 0, 0);
				tLeaderboardCard card = c.AddComponent<tLeaderboardCard>();
				card.m_background = Quad("PlayerBack", c.transform, 0, 0, 0.05f, 9.0f, 1.3f, "PlayerCard");
				card.m_positionText = Text("Position", c.transform, -4.0f, 0, 0, null, 0.4f);
				card.m_profilePic = Quad("Pic", c.transform, -2.8f, 0, 0, 1.0f, 1.0f, "ProfilePic");
				card.m_nameText = Text("Name", c.transform, 0, 0, 0, null, 0.4f);
				card.m_scoreText = Text("Score", c.transform, 3.6f, 0, 0, null, 0.4f);
				return card;
			});
		}

		static void MessageBox(Transform parent)
		{
			// The box's root stays at z 0 and its parts carry their own depths from -13.5 to -15.
			// That puts them in front of the dialogs at -12 and behind the fade at -18.
			GameObject boxObj = Obj("MessageBox", parent, 0, 0, 0);
			tMessageBox box = boxObj.AddComponent<tMessageBox>();
			// SlideOff leaves the box below the screen while it waits to hide; Open centres it again.
			boxObj.AddComponent<Animator>().Place("SlideOff", new Vector3(0, -30.0f, 0));
			Transform t = boxObj.transform;
			// The box is modal: a backdrop over the whole screen, behind its panel, takes the taps around it.
			Panel("Backdrop", t, 0, 0, -13.5f, 11.3f, 20.0f, "Backdrop");
			// The panel at -14 is nearer than the backdrop at -13.5, and the texts and buttons at
			// -15 are nearer still.
			Panel("Panel", t, 0, 0, -14.0f, 9.0f, 8.0f, "Dialog");
			box.m_title = Text("Title", t, 0, 2.8f, -15.0f, null, 0.5f);
			box.m_description = Text("Description", t, 0, 0.6f, -15.0f, null, 0.35f, 8.0f);
			// Yes and No sit either side at x ±2.2, and Ok sits between them at 0, all on y -2.6.
			box.m_buttons = new tButton[]
			{
				Button("YesButton", t, -2.2f, -2.6f, -15.0f, 3.0f, 1.2f, "DialogButton"),
				Button("NoButton", t, 2.2f, -2.6f, -15.0f, 3.0f, 1.2f, "DialogButton"),
				Button("OkButton", t, 0, -2.6f, -15.0f, 3.0f, 1.2f, "DialogButton"),
			};
			foreach (tButton b in box.m_buttons)
			{
				// These labels have no string ID, so no fixed text is attached to them.
				b.m_textMesh = Text("Label", b.transform, 0, 0, -0.05f, null, 0.35f);
			}
		}
		#endregion

		#region GAME COMMON
		/// <summary>The game's own persistent objects: settings, player, text, sound, social, ads,
		/// analytics, notifications and the plug-ins' listeners.</summary>
		static void GameCommon()
		{
			GameObject root = Obj("Globals", null, 0, 0);
			tGlobals globals = root.AddComponent<tGlobals>();
			globals.m_2DCamera = SceneCamera("2D Camera", root.transform);
			globals.m_titleLogo = Picture("TitleLogo");
			Transform t = root.transform;

			// One store's build (BUILD_STORE): Google (Facebook and Google Play Games) or Amazon (Facebook and GameCircle).
			bool amazon = StandIn.Settings.BuildStore == "Amazon";
			// The platform is Amazon only when BuildStore is exactly "Amazon"; any other value
			// builds the Google variant.
			tProjectSettings settings = Obj("ProjectSettings", t, 0, 0).AddComponent<tProjectSettings>();
			settings.m_platform = amazon ? tProjectSettings.ePlatform.Amazon : tProjectSettings.ePlatform.Google;
			settings.m_iapSkuPrefixAndroid = "com.example.tilematch";
			settings.m_parseUserPassword = "PARSE_USER_PASSWORD";
			settings.m_googleLeaderboardID = "leaderboard_score";
			settings.m_gameCircleLeaderboardID = "amazon_leaderboard_score";
			settings.m_MoPub_BannerAndroidPhone = "banner-phone";
			settings.m_MoPub_BannerAndroidTablet = "banner-tablet";
			settings.m_MoPub_StaticAndroidPhone = "static-phone";
			settings.m_MoPub_StaticAndroidTablet = "static-tablet";
			settings.m_MoPub_VideoAndroidPhone = "video-phone";
			settings.m_MoPub_VideoAndroidTablet = "video-tablet";
			settings.m_MoPub_BannerAmazonPhone = "amazon-banner-phone";
			settings.m_MoPub_BannerAmazonTablet = "amazon-banner-tablet";
			settings.m_MoPub_StaticAmazonPhone = "amazon-static-phone";
			settings.m_MoPub_StaticAmazonTablet = "amazon-static-tablet";
			settings.m_MoPub_VideoAmazonPhone = "amazon-video-phone";
			settings.m_MoPub_VideoAmazonTablet = "amazon-video-tablet";

			Obj("Player", t, 0, 0).AddComponent<tPlayer>().m_blankProfilePic = Picture("BlankProfile");
			// A null result from Resources.Load casts to null; an asset of another type would
			// throw InvalidCastException here.
			Obj("Localization", t, 0, 0).AddComponent<tLocalization>().m_csv = (TextAsset)Resources.Load("Localization");

			tSound sound = Obj("Sound", t, 0, 0).AddComponent<tSound>();
			string[] sfx = System.Enum.GetNames(typeof(tSound.eSfx));
			// The clip list follows eSfx's names with the first one skipped. With names N0..N4,
			// the array has four elements, and element i is named after name i+1.
			sound.m_sfxClips = new tAudioElement[sfx.Length - 1];
			for (int i = 0; i < sound.m_sfxClips.Length; i++)
			{
				sound.m_sfxClips[i] = new tAudioElement();
				sound.m_sfxClips[i].m_clip = Clip(sfx[i + 1], 0.3f);
			}
			// Music and voice lists are empty arrays, not null.
			sound.m_musicClips = new tAudioElement[0];
			sound.m_voiceClips = new tAudioElement[0];

			Obj("SocialManager", t, 0, 0).AddComponent<tSocialManager>();
			// tFacebook is always enabled, tGoogle only in a non-Amazon build, and tGameCircle
			// only in an Amazon build.
			Obj("Facebook", t, 0, 0).AddComponent<tFacebook>().m_bProviderEnabled = true;
			Obj("Google", t, 0, 0).AddComponent<tGoogle>().m_bProviderEnabled = !amazon;
			Obj("GameCircle", t, 0, 0).AddComponent<tGameCircle>().m_bProviderEnabled = amazon;
			Obj("GameCenter", t, 0, 0).AddComponent<tGameCenter>();
			Obj("Twitter", t, 0, 0).AddComponent<tTwitter>();
			Obj("MoPub", t, 0, 0).AddComponent<tMoPub>();
			Obj("AdManager", t, 0, 0).AddComponent<tAdManager>();
			Obj("Flurry", t, 0, 0).AddComponent<tFlurry>();
			Obj("LocalNotifications", t, 0, 0).AddComponent<tLocalNotifications>();
			// A development build: the debug menu is on the screen.
			Obj("DebugMenu", t, 0, 0).AddComponent<tDebugMenu>().m_bShowMenu = true;

			// The plug-ins' own objects keep themselves alive across scene loads.
			Obj("NativeNotificationListener", null, 0, 0).AddComponent<NativeNotificationListener>();
			Obj("TwitterSNSListener", null, 0, 0).AddComponent<TwitterSNSListener>();
			// This object has no parent, so it is a root object, which DontDestroyOnLoad needs in
			// order to keep it across scene loads.
			AdManagerScript ads = Obj("AdManagerScript", null, 0, 0).AddComponent<AdManagerScript>();
			Object.DontDestroyOnLoad(ads.gameObject);
		}
		#endregion

		#region PACK STORE
		static void PackStore()
		{
			GameObject root = Obj("PackStore", null, 0, 0);
			tStoreScene store = root.AddComponent<tStoreScene>();
			Transform t = root.transform;
			store.m_storeCamera = SceneCamera("Store Camera", t);
			// The centre backdrop sits at z 5, behind the rows at 0 and the bottom panel at 1.
			Quad("Centre", t, 0, 0, 5.0f, 11.3f, 20.0f, "StoreCentre");
			store.m_titleNormal = Text("TitleNormal", t, 0, 7.6f, 0, "StoreTitle", 0.45f).gameObject;
			store.m_titleTutorial = Text("TitleTutorial", t, 0, 7.6f, 0, "StoreTutorialTitle", 0.45f).gameObject;

			// One builder makes both prefabs; they differ in the top-bar material and in the owned
			// extras.
			store.m_packButtonPrefab = PackButtonPrefab("StorePackButton", "PackTopBar", false);
			store.m_ownedPackPrefab = PackButtonPrefab("OwnedPackButton", "PackOwnedTopBar", true);

			store.m_scrollRow = new tScrollList[4];
			for (int i = 0; i < 4; i++)
			{
				// Rows sit at y 5.3, 2.2, -0.9 and -4.0, each 3.1 below the last.
				store.m_scrollRow[i] = ScrollRow("Row" + i, t, 5.3f - 3.1f * i);
			}
			// The bottom panel, 3.4 tall at y -7.3, shares its y with the in-play row and the
			// PipBottom marker.
			Quad("Bottom", t, 0, -7.3f, 1.0f, 11.3f, 3.4f, "StoreBottom");
			store.m_pipBottomPos = Obj("PipBottom", t, 0, -7.3f);
			store.m_pipTopPos = Obj("PipTop", t, 0, 7.6f);
			store.m_scrollInPlay = ScrollRow("InPlay", t, -7.3f);

			// At z -4, the tutorial is in front of the rows at 0.
			tStoreTutorial tutorial = Obj("StoreTutorial", t, 0, 0, -4.0f).AddComponent<tStoreTutorial>();
			tutorial.m_masks = new GameObject[]
			{
				Quad("MaskTop", tutorial.transform, 0, 2.0f, 0, 11.3f, 11.0f, "TutorialMask"),
			};
			// Both texts wrap at 9, inside the 11.3-wide screen.
			tutorial.m_tutorialTexts = new tWideText[]
			{
				Text("Text0", tutorial.transform, 0, 4.0f, -0.1f, "StoreTutorial0", 0.4f, 9.0f),
				Text("Text1", tutorial.transform, 0, -4.5f, -0.1f, "StoreTutorial1", 0.4f, 9.0f),
			};

			PreviewDialog(t);
		}

		static tScrollList ScrollRow(string name, Transform parent, float y)
		{
			GameObject row = Obj(name, parent, 0, y);
			tScrollList list = row.AddComponent<tScrollList>();
			row.AddComponent<Animator>();
			list.m_scrollObject = Obj("Scroll", row.transform, 0, 0);
			// The limits at ±5.4 fall just inside the visible x range of ±5.6.
			list.m_leftLimitObject = Obj("LeftLimit", row.transform, -5.4f, 0);
			list.m_rightLimitObject = Obj("RightLimit", row.transform, 5.4f, 0);
			// The list of items starts as an empty array, not null.
			list.m_listItems = new BoxCollider[0];
			return list;
		}

		static tPackButton PackButtonPrefab(string name, string barMaterial, bool bOwned)
		{
			return Engine.Prefab(() =>
			{
				GameObject go = Obj(name, null, 0, 0);
				// A 2.5 by 2.8 collider covers both the 2 by 2 picture and the title bar below it.
				go.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2.8f, 0.2f);
				go.AddComponent<tButton>();
				tPackButton button = go.AddComponent<tPackButton>();
				Transform t = go.transform;
				button.m_picObj = Quad("Pic", t, 0, 0.3f, -0.1f, 2.0f, 2.0f, "PackIcon");
				button.m_titleBarObj = Quad("TitleBar", t, 0, -1.1f, -0.1f, 2.3f, 0.5f, barMaterial);
				button.m_titleText = Text("Title", t, 0, -1.1f, -0.2f, null, 0.25f);
				if (bOwned)
				{
					// The rank group and the tick both sit at (0.8, 1.1), the button's top-right
					// area.
					button.m_rankObj = Obj("Rank", t, 0.8f, 1.1f, -0.2f);
					Quad("Back", button.m_rankObj.transform, 0, 0, 0, 0.7f, 0.5f, "Rank");
					button.m_levelNumObj = Text("LevelNum", button.m_rankObj.transform, 0, 0, -0.1f, null, 0.3f);
					button.m_tickObj = Quad("Tick", t, 0.8f, 1.1f, -0.2f, 0.5f, 0.5f, "Tick");
				}
				else
				{
					button.m_freeBanner = Obj("FreeBanner", t, -0.6f, 1.1f, -0.2f);
					Quad("Back", button.m_freeBanner.transform, 0, 0, 0, 1.0f, 0.4f, "FreeBanner");
					// The banner's text is the fixed "FREE" string from the localization CSV.
					Text("Free", button.m_freeBanner.transform, 0, 0, -0.1f, "FREE", 0.25f);
				}
				return button;
			});
		}

		static void PreviewDialog(Transform parent)
		{
			GameObject go = Obj("PreviewDialog", parent, 0, 0);
			go.AddComponent<Animator>();
			tPreviewDialog dialog = go.AddComponent<tPreviewDialog>();
			Transform t = go.transform;
			// At z -5, the panel is nearer than the store tutorial at -4, so the dialog covers it.
			Panel("Panel", t, 0, 0, -5.0f, 10.0f, 14.0f, "PreviewPanel");
			Quad("TopBar", t, 0, 6.2f, -5.1f, 10.0f, 1.4f, "PreviewTopBar");
			Button("ButtonClose", t, 4.3f, 6.2f, -5.3f, 1.0f, 1.0f, "CloseIcon");
			dialog.m_packNameObj = Text("PackName", t, -0.5f, 6.2f, -5.2f, null, 0.45f);

			dialog.m_previewSet = Obj("PreviewSet", t, 0, 0, -5.2f);
			Transform p = dialog.m_previewSet.transform;
			dialog.m_previewPic = Quad("PreviewPic", p, 0, 2.6f, 0, 6.0f, 4.0f, "Preview");
			GameObject description = Obj("Description", p, 0, 0);
			dialog.m_descriptionRoot = description.AddComponent<Animator>();
			dialog.m_packDesc1Obj = Text("Desc1", description.transform, 0, -0.1f, 0, null, 0.4f, 9.0f);
			dialog.m_packDesc2Obj = Text("Desc2", description.transform, 0, -1.2f, 0, null, 0.3f, 9.0f);
			GameObject progress = Obj("Progress", p, 0, -0.8f);
			dialog.m_progressRoot = progress.AddComponent<Animator>();
			dialog.m_percentText = Text("Percent", progress.transform, 0, 0.6f, -0.1f, null, 0.4f);
			dialog.m_percentBar = Quad("PercentBar", progress.transform, -3.0f, 0, 0, 6.0f, 0.4f, "ProgressBar");
			dialog.m_buttonGetPack = Button("ButtonGetPack", p, 0, -3.6f, -0.1f, 4.0f, 1.3f, "PreviewButton", "GetPack").gameObject;
			dialog.m_packPriceText = Text("Price", dialog.m_buttonGetPack.transform, 0, -0.35f, -0.1f, null, 0.3f);
			dialog.m_adPlaysText = Text("AdPlays", p, 0, -4.7f, 0, "AdPlays", 0.3f);

			// FacebookSet and ShareSet take the same place, (0, -5.8, -5.2), at the foot of the
			// dialog.
			dialog.m_facebookSet = Obj("FacebookSet", t, 0, -5.8f, -5.2f);
			Text("LoginText", dialog.m_facebookSet.transform, 0, 0.8f, 0, "PreviewLogin", 0.3f, 9.0f);
			Button("ButtonLogin", dialog.m_facebookSet.transform, 0, -0.3f, -0.1f, 4.0f, 1.0f, "FacebookButton", "Login");

			dialog.m_shareSet = Obj("ShareSet", t, 0, -5.8f, -5.2f);
			dialog.m_sharePicObj = Quad("SharePic", dialog.m_shareSet.transform, -3.5f, 0, 0, 1.2f, 1.2f, "Preview");
			dialog.m_shareNameObj = Text("ShareName", dialog.m_shareSet.transform, 0, 0.4f, 0, null, 0.3f);
			Button("ButtonShare", dialog.m_shareSet.transform, 0, -0.4f, -0.1f, 4.0f, 1.0f, "FacebookButton", "Share");

			// At -5.6 this is the dialog's nearest part, 2.4 tall over the same strip at y -5.8
			// that holds FacebookSet and ShareSet.
			dialog.m_panelFade = Quad("PanelFade", t, 0, -5.8f, -5.6f, 10.0f, 2.4f, "PanelFade");
		}
		#endregion

		#region GAME
		static void Game()
		{
			GameObject root = Obj("Game", null, 0, 0);
			tGameScreen screen = root.AddComponent<tGameScreen>();
			Transform t = root.transform;
			screen.m_gameCamera = SceneCamera("Game Camera", t);
			// The game background sits at z 10, behind everything else in the scene.
			Quad("Back", t, 0, 0, 10.0f, 11.3f, 20.0f, "GameBack");
			screen.m_questionText = Text("Question", t, 0, 7.4f, -1.0f, null, 0.4f);
			screen.m_levelNameText = Text("LevelName", t, 0, 6.8f, -1.0f, null, 0.3f);
			// One coin prefab serves the screen and is handed to both WinSequence and
			// PackCompleteSequence.
			screen.m_coinPrefab = CoinPrefab();

			screen.m_puzzleRoot = Obj("PuzzleRoot", t, 0, 0);
			GameObject zoom = Obj("Zoom", screen.m_puzzleRoot.transform, 0, 0);
			zoom.AddComponent<tZoomControl>();
			// The grid is a child of Zoom, which is a child of PuzzleRoot, so moving or scaling
			// Zoom carries the grid with it.
			GridControl(zoom.transform);

			HintButtons(t);
			Tutorial(t);
			Obj("WinSequence", t, 0, 0, -6.0f).AddComponent<tWinSequence>().m_coinPrefab = screen.m_coinPrefab;
			Obj("PackCompleteSequence", t, 0, 0, -6.0f).AddComponent<tPackCompleteSequence>().m_coinPrefab = screen.m_coinPrefab;
			Obj("ImageCache", t, 0, 0).AddComponent<tImageCache>();
			Obj("LevelManager", t, 0, 0).AddComponent<tLevelManager>();
			Obj("FruitNinja", t, 0, 0).AddComponent<tFruitNinja>();
			DifficultySelect(t);
			GameMessage(t);

			screen.m_debugButtons = Obj("DebugButtons", t, 0, -6.6f, -2.0f);
			Button("ButtonLevelLeft", screen.m_debugButtons.transform, -4.8f, 0, 0, 1.2f, 1.0f, "DebugButton", "DebugLevelDown");
			Button("ButtonLevelRight", screen.m_debugButtons.transform, 4.8f, 0, 0, 1.2f, 1.0f, "DebugButton", "DebugLevelUp");
		}

		static void GridControl(Transform parent)
		{
			tGridControl grid = Obj("Grid", parent, 0, 0).AddComponent<tGridControl>();
			grid.m_tilePrefab = Engine.Prefab(() =>
			{
				GameObject go = Obj("Tile", null, 0, 0);
				// The tile's 0.8 by 1.0 collider is a little larger than its 0.78 by 0.98
				// background, and the tile also carries tButton and tTileObj.
				go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.0f, 0.4f);
				go.AddComponent<tButton>();
				tTileObj tile = go.AddComponent<tTileObj>();
				// "Tile0" is the same cached instance as m_tileMaterials[0], set just below.
				tile.m_backgroundObj = Quad("Background", go.transform, 0, 0, 0.05f, 0.78f, 0.98f, "Tile0");
				tile.m_faceObj = Quad("Face", go.transform, 0, 0.05f, 0, 0.62f, 0.62f, "TileFace");
				return tile;
			});
			grid.m_tileMaterials = new Material[4];
			grid.m_selectedMaterials = new Material[4];
			grid.m_blockedMaterials = new Material[4];
			grid.m_tileAlphaMaterials = new Material[4];
			// Index i ties the four arrays together; for example, i = 2 gives Tile2,
			// TileSelected2, TileBlocked2 and TileAlpha2.
			for (int i = 0; i < 4; i++)
			{
				grid.m_tileMaterials[i] = Mat("Tile" + i);
				grid.m_selectedMaterials[i] = Mat("TileSelected" + i);
				grid.m_blockedMaterials[i] = Mat("TileBlocked" + i);
				grid.m_tileAlphaMaterials[i] = Mat("TileAlpha" + i);
			}
			grid.m_tilePicColors = new Color[] { Color.white, new Color(1.0f, 0.9f, 0.4f), new Color(0.6f, 0.6f, 0.6f) };
		}

		static void HintButtons(Transform parent)
		{
			GameObject go = Obj("HintButtons", parent, 0, -8.6f, -3.0f);
			tHintButtons hints = go.AddComponent<tHintButtons>();
			string[] names = { "UndoButton", "ShuffleButton", "ShowFreeButton" };
			hints.m_animators = new Animator[3];
			for (int i = 0; i < 3; i++)
			{
				// Off screen, where "AnimOff" leaves a button, until "AnimOn" brings it up.
				float x = -3.5f + 3.5f * i;
				// Local y -3 under a root at -8.6 gives world y -11.6, below the screen's bottom
				// edge at -10.
				tButton button = Button(names[i], go.transform, x, -3.0f, 0, 3.0f, 1.6f, "HintButton", names[i]);
				hints.m_animators[i] = button.gameObject.AddComponent<Animator>();
				// AnimOn puts the button at local y 0, which is world y -8.6, on the screen.
				hints.m_animators[i].Place("AnimOn", new Vector3(x, 0, 0));
				hints.m_animators[i].Place("AnimOff", new Vector3(x, -3.0f, 0));
			}
			// The icon is a child of the third button, ShowFreeButton, so it moves on and off with
			// that button.
			hints.m_pairButtonIcon = Quad("PairIcon", hints.m_animators[2].transform, 1.2f, 0.6f, -0.1f, 0.5f, 0.5f, "PairIcon");
		}

		static void Tutorial(Transform parent)
		{
			GameObject go = Obj("Tutorial", parent, 0, 0, -9.0f);
			tTutorial tutorial = go.AddComponent<tTutorial>();
			Transform t = go.transform;
			// A full-screen mask at the tutorial's z of -9, with the cutouts 0.1 nearer.
			tutorial.m_mask = Quad("Mask", t, 0, 0, 0, 11.3f, 20.0f, "TutorialMask");
			// The first two cutouts start at the origin, 1.2 by 1.4, a little larger than a tile's
			// 0.8 by 1.0. The third sits at y -8.6, 11 wide, over the row where the hint buttons
			// appear.
			tutorial.m_cutouts = new GameObject[]
			{
				Quad("Cutout0", t, 0, 0, -0.1f, 1.2f, 1.4f, "Cutout"),
				Quad("Cutout1", t, 0, 0, -0.1f, 1.2f, 1.4f, "Cutout"),
				Quad("Cutout2", t, 0, -8.6f, -0.1f, 11.0f, 2.0f, "Cutout"),
			};
			tutorial.m_box = Quad("Box", t, 0, -5.0f, -0.2f, 10.0f, 2.5f, "TutorialBox");
			// The array's length sets the number of texts, here ten, and text i gets the ID
			// "Tutorial" plus i.
			float[] y = { 6.5f, 5.2f, 6.5f, 5.2f, 6.5f, 5.2f, 5.5f, 3.5f, 2.5f, 1.5f };
			tutorial.m_tutorialTexts = new tWideText[y.Length];
			for (int i = 0; i < y.Length; i++)
			{
				tutorial.m_tutorialTexts[i] = Text("Text" + i, t, 0, y[i], -0.3f, "Tutorial" + i, 0.4f, 10.0f);
			}
		}

		static void DifficultySelect(Transform parent)
		{
			GameObject go = Obj("DifficultySelect", parent, 0, 0, -6.0f);
			tDifficultySelect select = go.AddComponent<tDifficultySelect>();
			select.m_title = Text("Title", go.transform, 0, 6.6f, 0, "ChooseDifficulty", 0.5f).gameObject;
			select.m_sizeButtons = new tSizeButton[4];
			for (int i = 0; i < 4; i++)
			{
				// Buttons sit at y 4.2, 1.4, -1.4 and -4.2, 2.8 apart; being 2.2 tall, they leave
				// gaps of 0.6.
				tButton button = Button("SizeButton" + i, go.transform, 0, 4.2f - 2.8f * i, 0, 7.0f, 2.2f, "Difficulty" + i);
				// tSizeButton joins tButton on the same object.
				tSizeButton size = button.gameObject.AddComponent<tSizeButton>();
				size.m_difficultyText = Text("Difficulty", button.transform, -1.0f, 0, -0.1f, null, 0.5f);
				Quad("Coin", button.transform, 1.9f, 0, -0.1f, 0.7f, 0.7f, "Coin");
				size.m_amountText = Text("Amount", button.transform, 2.7f, 0, -0.1f, null, 0.45f);
				select.m_sizeButtons[i] = size;
			}
		}

		static void GameMessage(Transform parent)
		{
			GameObject go = Obj("GameMessage", parent, 0, 0, -12.0f);
			tGameMessage message = go.AddComponent<tGameMessage>();
			Transform t = go.transform;
			Panel("Panel", t, 0, 0, 0.1f, 9.0f, 8.0f, "Dialog");
			Button("ButtonClose", t, 3.9f, 3.4f, -0.1f, 1.0f, 1.0f, "CloseIcon");
			message.m_title = Text("Title", t, 0, 2.8f, 0, null, 0.45f, 7.0f);
			message.m_message = Text("Message", t, 0, 1.4f, 0, null, 0.35f, 8.0f);
			message.m_coinSet = Obj("CoinSet", t, 0, 0.2f);
			Quad("Coin", message.m_coinSet.transform, -0.6f, 0, 0, 0.7f, 0.7f, "Coin");
			message.m_coinsText = Text("Coins", message.m_coinSet.transform, 0.4f, 0, 0, null, 0.45f);
			// The left and yes buttons share one place and size.
			message.m_leftButton = Button("ButtonLeft", t, 0, -1.4f, -0.1f, 4.0f, 1.3f, "DialogButton");
			message.m_leftButton.m_textMesh = Text("Label", message.m_leftButton.transform, 0, 0, -0.05f, null, 0.35f);
			message.m_yesButton = Button("ButtonYes", t, 0, -1.4f, -0.1f, 4.0f, 1.3f, "DialogButton");
			message.m_yesButton.m_textMesh = Text("Label", message.m_yesButton.transform, 0, 0, -0.05f, null, 0.35f);
			message.m_showAgainSet = Obj("ShowAgainSet", t, 0, -3.0f, -0.1f);
			Button("ButtonShowAgain", message.m_showAgainSet.transform, -3.0f, 0, 0, 0.8f, 0.8f, "TickBox");
			// The tick sits over the tick-box button at x -3, 0.1 nearer.
			message.m_tick = Quad("Tick", message.m_showAgainSet.transform, -3.0f, 0, -0.1f, 0.6f, 0.6f, "Tick");
			Text("ShowAgainText", message.m_showAgainSet.transform, 0.5f, 0, 0, "ShowAgain", 0.35f);
		}

		static tCoin CoinPrefab()
		{
			return Engine.Prefab(() =>
			{
				GameObject go = Obj("Coin", null, 0, 0);
				// The coin has a renderer and tCoin but no collider.
				go.AddComponent<MeshRenderer>().sharedMaterial = Mat("Coin");
				return go.AddComponent<tCoin>();
			});
		}
		#endregion

		#region TWITTER TEST
		/// <summary>The Twitter plug-in's test screen (its GUI buttons) with the plug-in's listener.</summary>
		static void TwitterTest()
		{
			GameObject root = Obj("TwitterSNSTest", null, 0, 0);
			// The MainCamera tag lets Camera.main find this camera.
			SceneCamera("Main Camera", root.transform).gameObject.tag = "MainCamera";
			root.AddComponent<TwitterSNSTest>();
			// The listener is a root object, not a child of the test screen.
			Obj("TwitterSNSListener", null, 0, 0).AddComponent<TwitterSNSListener>();
		}
		#endregion
	}
}
