// The client's two scenes, "Login" and "Game", built in code with the objects and references
// that the scene files would hold; materials, font and sprites are blank.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>
	/// Program replaces this value from its first argument before any scene is built.
	/// </summary>
	public static string serversJsonUrl = "http://127.0.0.1:8080/json/servers.json";

	/// <summary>
	/// Must run before either scene is loaded, because Engine.Frame looks up the builder by name
	/// and an unregistered name throws.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("Login", Login);
		Engine.RegisterScene("Game", Game);
	}

	/// <summary>
	/// Runs inside Engine.Build, so each script's Awake comes only after the fields below are
	/// assigned.
	/// </summary>
	public static void Login() {
		Common();
		Add<Servers>("Servers").serversJsonUrl = serversJsonUrl;
		LoginScreen loginScreen = Add<LoginScreen>("LoginScreen");
		loginScreen.nameField = Add<InputField>("NameField");
		loginScreen.notifiactionText = Add<Text>("Notification");
		Button<JoinButton>("JoinButton", "Join", null);
		Add<Text>("VersionText").gameObject.AddComponent<VersionText>();
		Text statText = Add<Text>("LastGameStats");
		// LastGameStats sits on the same object as the Text it writes to.
		statText.gameObject.AddComponent<LastGameStats>().statText = statText;
	}

	public static void Game() {
		Common();
		// The camera's object also carries CamControls; BlockManager reaches the Camera through
		// CamControls.self.
		Add<Camera>("Main Camera").gameObject.AddComponent<CamControls>();
		Add<PlayerManager>("PlayerManager");
		Add<LocalPlayerMovement>("LocalPlayerMovement");
		Add<TouchControls>("TouchControls");
		Add<BlockManager>("BlockManager");
		Add<AvgPing>("AvgPing");
		Add<MyDeath>("MyDeath");
		// Score is added beside a Text on the same object, and it is the Score that Socket
		// receives below.
		Score score = Add<Text>("Score").gameObject.AddComponent<Score>();
		Leaderboard leaderboard = Add<Leaderboard>("Leaderboard");
		// The leaderboard's texts are children of it, so they share its active state and are
		// destroyed with it.
		leaderboard.noText = Add<Text>("LeaderboardNo", leaderboard.transform);
		leaderboard.nameText = Add<Text>("LeaderboardNames", leaderboard.transform);
		leaderboard.scoreText = Add<Text>("LeaderboardScores", leaderboard.transform);
		Minimap minimap = Add<Minimap>("Minimap");
		minimap.img = Add<Image>("MinimapImage", minimap.transform);
		minimap.player = Add<RectTransform>("MinimapPlayer", minimap.transform);
		Socket socket = Add<Socket>("Socket");
		socket.scoreText = score;
		socket.leaderBoardText = leaderboard;
		socket.minimap = minimap;
	}

	/// <summary>
	/// Both scenes call this first, so Materials, Meshes and Objects exist again after each load
	/// destroys the previous scene's root objects.
	/// </summary>
	static void Common() {
		Materials materials = Add<Materials>("Materials");
		materials.blockMat = new Material { name = "block" };
		materials.lineMat = new Material { name = "line" };
		materials.transparentUnlit = new Material { name = "transparentUnlit" };
		materials.wallMat = new Material { name = "wall" };
		materials.hitLineMat = new Material { name = "hitLine" };
		materials.honkMat = new Material { name = "honk" };
		materials.transitionTextClip = new Material { name = "transitionTextClip" };
		materials.arial = new Font { name = "arial" };
		Add<Meshes>("Meshes");
		// The prefab is a root of its own. It is inactive, so Build doesn't wake its Dialog.
		Add<Objects>("Objects").dialogPrefab = DialogPrefab();
	}

	/// <summary>
	/// Inactive, as a prefab: a Dialog with its Text and "Yes" and "No" buttons.
	/// </summary>
	static GameObject DialogPrefab() {
		GameObject go = new GameObject("Dialog");
		// Deactivated before any component is added, so neither Engine.Added nor Build wakes them.
		// Instantiate copies the inactive state, and ShowDialog activates the copy.
		go.SetActive(false);
		Dialog dialog = go.AddComponent<Dialog>();
		dialog.text = Add<Text>("DialogText", go.transform);
		DialogButton yes = Button<DialogButton>("Yes", "Yes", go.transform);
		yes.dialog = dialog;
		yes.yes = true;
		Button<DialogButton>("No", "No", go.transform).dialog = dialog;
		return go;
	}

	/// <summary>
	/// An Image with its label as the first child, as MyUIButton expects.
	/// </summary>
	static T Button<T>(string name, string label, Transform parent) where T : MyUIButton, new() {
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the root.
		go.transform.parent = parent;
		go.AddComponent<Image>();
		// The label's Transform is replaced by a RectTransform, and then a Text is put on the same
		// object.
		Add<RectTransform>(name + "Label", go.transform).gameObject.AddComponent<Text>().text = label;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// When T is RectTransform, the RectTransform that took the Transform's place is returned.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new() {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}
}
