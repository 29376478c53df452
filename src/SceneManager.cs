/*
 * Keeps one persistent SceneManager object that tracks the active SceneBase and moves to another
 * scene in one of three transition modes. ChangeScene records the target name and mode, clears the
 * progress flags and runs the mode's first step. After that, LateUpdate polls every frame: it
 * binds the next scene once its name appears in _scene_dic, runs the mode's main step, and swaps
 * scenes once the end-effect, begin-effect and finish flags are all set. Scenes register and
 * unregister themselves by object name through OnAwakeScene and OnDestroyScene. The first
 * GetInstance call adopts the scene already present, or a new DummyScene, and plays its start
 * effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SceneManager : MonoBehaviour
{
	[System.Serializable]
	public enum TransitionMode {
		None,
		CleanInstant,
		Instant,
		CrossChange
	}

	//! オブジェクトの名前
	[System.NonSerialized]
	public const string COMPONENT_NAME = "SceneManager";
	[System.NonSerialized]
	public const string OBJ_NAME = "__SceneManager__";
	[System.NonSerialized]
	public const string DUMMY_OBJECT_NAME = "__DUMMY_OBJECT__";

	//! フェードイベントレイヤー
	[System.NonSerialized]
	public const int INNER_FADE_DEPTH = 16;
	[System.NonSerialized]
	public const int CLEAN_FADE_DEPTH = 1000;

	//! 内部的なオブジェクトインスタンス
	[System.NonSerialized]
	static SceneManager _instance = null;

	//! 最初に読み込んだシーン
	string _start_scene_name;

	//! 現在のシーン情報
	SceneBase _scene;
	//! 次のシーン情報
	SceneBase _next;
	//! 移動可能なシーン
	Dictionary<string, GameObject> _scene_dic = new Dictionary<string, GameObject>();

	bool _first_init;
	//! 次のシーンの名前
	string _nextName;

	//! 最初にシーンの状態をチェックする変数
	bool _unstable = false;
	//! 必要なシーンがロードされたかどうかを判別する変数
	bool _loadnext = false;
	//! すべてのシーンが準備され、切り替え可能かを判別する変数
	bool _startnext = false;

	//! シーン開始のエフェクト終了フラグ
	bool _start_end_process = false;
	//! シーン開始の開始フラグ
	bool _start_begin_process = false;

	//! シーン終了エフェクト終了フラグ
	bool _end_end_process = false;
	//! シーン終了の開始フラグ
	bool _end_begin_process = false;

	//! 演出モード
	TransitionMode _mode = TransitionMode.None;

	//! UI設定情報
	UIRoot _ui_root = null;
	GameObject _ui_root_object = null;
	GameObject _ui_root_main = null;
	GameObject _ui_camera_main = null;

	/**
	* @brief シーン変更イベント OnChangeSceneStart
	*/
	public event SceneChangeHandler OnChangeSceneStart;

	/**
	* @brief シーン変更イベント OnChangeSceneEnd
	*/
	public event SceneChangeHandler OnChangeSceneEnd;

	/**
	* @brief シーンマネージャーを取得します。
	* @return シーンマネージャー
	*/
	static public SceneManager GetInstance()
	{
		// Resolution happens once: an object named OBJ_NAME is reused, or one is created, given
		// the component by name and kept across level loads.
		if (_instance == null) {
			GameObject _go = GameObject.Find(OBJ_NAME);

			if (_go == null) {
				GameObject go_ = new GameObject(); //! ゲームマネージャに追加するオブジェクト
				go_.name = OBJ_NAME;
				go_.transform.localPosition = Vector3.zero;
				go_.AddComponent(COMPONENT_NAME);

				Object.DontDestroyOnLoad(go_);

				_go = go_;
			}

			// _instance is set before InitManager runs, so the nested GetInstance call returns it
			// instead of recursing.
			_instance = _go.GetComponent<SceneManager>();

			//! シーン情報を取得
			GetInstance().InitManager();
		}

		return _instance;
	}

	static public void Init() {
		SceneManager g = GetInstance();
	}

	/**
	* @brief UIの初期化を遅延実行する
	*
	* シーン情報が明らかになるのはシーン読み込み後なので、InitUIの実行を
	* シーンが変わるまで遅延させる必要がある。だので、最初の
	* シーンが呼ばれるときにチェックを走らせ、シーンに問題がない限りは
	* 毎回UIがアタッチされているかどうかを確認するようにします。
	*/
	public void InitUI() {
		// Work is done only when a cached reference is null, so the calls from OnAwakeScene are
		// cheap; Unity's null check also treats destroyed objects as null, which makes this
		// re-resolve after a level change.
		if (_ui_root_main == null || _ui_camera_main == null) {
			Application.targetFrameRate = 60;
			//! UIルート等の割り当て、及び確保
			_ui_root_main = GameObject.FindGameObjectWithTag("MainUI");
			_ui_camera_main = GameObject.FindGameObjectWithTag("MainCamera");

			// Falls back to the first UIRoot found and tags it MainUI so later tag lookups
			// succeed; the camera branch below does the same with UICamera.
			if (_ui_root_main == null) {
				UIRoot r = (UIRoot) GameObject.FindObjectOfType(typeof(UIRoot));
				_ui_root_main = r.gameObject;
				_ui_root_main.tag = "MainUI";
			}

			if (_ui_camera_main == null) {
				UICamera c = (UICamera) GameObject.FindObjectOfType(typeof(UICamera));
				_ui_camera_main = c.gameObject;
				_ui_camera_main.tag = "MainCamera";
			}
		}
	}

	//! マネージャーの初期化
	void InitManager() {
		Debug.Log("Init SceneManager");

		//! UIの初期化
		InitUI();

		// The adopted or dummy scene is registered under its object name, the same key that
		// ChangeScene names are looked up by.
		if (_scene == null) {
			_scene = (SceneBase) GameObject.FindObjectOfType(typeof(SceneBase));

			//! インスタンスがなかった場合、ダミーシーンを読み込む
			if (_scene == null) {
				GameObject g = new GameObject(); //! ゲームマネージャに追加するオブジェクト
				g.name = DUMMY_OBJECT_NAME;
				g.AddComponent<DummyScene>();
				_scene = g.GetComponent<SceneBase>();
			}

			_start_scene_name = _scene.name;
			_scene_dic.Add(_scene.name, _scene.gameObject);

			_scene.Attach();

			StartCoroutine(StartSceneRoutine());
		}
	}

	IEnumerator StartSceneRoutine() {
		// Waits one frame, then runs the begin effect to completion between PreStartScene and
		// StartScene.
		yield return null;

		_scene.PreStartScene();
		//! シーンの開始エフェクトを勝手に実行してしまう
		yield return StartCoroutine(_scene.StartBeginProcess());
		_scene.StartScene();
	}

	/**
	* @brief 現在のシーンの名前を取得します。
	*
	* @return 現在シーン名
	*/
	public string GetCurrentSceneName() {
		return _scene.gameObject.name;
	}

	/**
	* @brief 次のシーンの名前を取得します。
	*
	* @return 次シーン名
	*/
	public string GetNextSceneName() {
		return _nextName;
	}

	/**
	* @brief 現在のシーンのインスタンスを取得します。
	*/
	public SceneBase GetCurrentScene() => _scene;

	/**
	* @brief ロード完了しているかを判定します。
	*/
	public bool IsSable {
		get { return !_unstable; }
	}

	/**
	* @brief 最初に読み込んだシーンの名前を取得します。
	*/
	public string StartSceneName {
		get { return _start_scene_name; }
	}

	/**
	* @brief 前のシーンを終了する
	*/
	void EndPrevScene()
	{
		if (_scene != null) {
			_scene.EndScene();
			_scene.Detach();

			_scene = null;
		}
	}

	/**
	* @brief シーンの状態をロード
	*/
	bool StartEndProcess()
	{
		// The mode steps call this every frame; the flag starts the end-effect coroutine only once
		// per transition, and _end_end_process marks its completion.
		if (_start_end_process) return true;

		_start_end_process = true;

		StartCoroutine(EndProcessRoutine());

		return true;
	}

	IEnumerator EndProcessRoutine() {
		_scene.PreEndScene();
		//! シーンの終了エフェクトを勝手に実行してしまう
		yield return StartCoroutine(_scene.StartEndProcess());
		_end_end_process = true;
	}

	/**
	* @brief 次シーンの状態をロード
	*/
	bool StartBeginProcess()
	{
		// Returns false until LateUpdate has bound _next, which holds the main steps back; after
		// that it keeps returning true without restarting the effect.
		if (_next == null) return false;
		if (_start_begin_process) return true;

		_start_begin_process = true;

		StartCoroutine(BeginProcessRoutine());

		return true;
	}

	IEnumerator BeginProcessRoutine() {
		//! シーンの開始エフェクトを勝手に実行してしまう
		yield return StartCoroutine(_next.StartBeginProcess());
		_end_begin_process = true;
	}

	/**
	* @brief 次シーンを追加する形でロードします
	*/
	void LoadNextSceneAdditive() {
		// A scene that has already registered under this name is reused instead of loaded again;
		// _loadnext tells LateUpdate to start looking the name up.
		if (!_scene_dic.ContainsKey(_nextName)) {
			Debug.Log("LoadScene: " + _nextName);
			Application.LoadLevelAdditive(_nextName);
		}

		_loadnext = true;
	}

	/**
	* @brief 次シーンをロードする
	*/
	void LoadNextScene() {
		// Replaces the whole level: GadgetManager is cleaned and _scene_dic emptied, so the next
		// scene is found only after it registers through OnAwakeScene.
		EndPrevScene();
		Application.LoadLevel(_nextName);

		GadgetManager.GetInstance().Clean();
		_scene_dic = new Dictionary<string, GameObject>();

		_loadnext = true;
	}

	/**
	* @brief シーン切り替え
	*/
	void FinishTransition() {
		// The swap happens on the next LateUpdate, because the flag check there runs before the
		// mode step.
		_startnext = true;
	}

	/**
	* @brief 即時切り替え方法その１
	*/
	void CleanInstantPre()
	{
		StartEndProcess();
	}

	/**
	* @brief 即時切り替え方法その１
	*/
	void CleanInstantMain()
	{
		//! シーン終了完了
		if (!_end_end_process) return;

		// _loadnext makes the full LoadLevel run only once, on the first frame after the end
		// effect finishes.
		if (!_loadnext) {
			EndPrevScene();
			LoadNextScene();
		}

		//! シーン開始
		if (! StartBeginProcess()) return;
		//! シーン読み込み完了
		if (!_end_begin_process) return;

		FinishTransition();
	}

	/**
	* @brief 即時切り替え方法その２
	*/
	void InstantPre()
	{
		StartEndProcess();
	}

	/**
	* @brief 即時切り替え方法その２
	*/
	void InstantMain()
	{
		//! シーン終了完了
		if (!_end_end_process) return;

		LoadNextSceneAdditive();

		//! シーン開始
		if (! StartBeginProcess()) return;
		//! シーン読み込み完了
		if (!_end_begin_process) return;

		FinishTransition();
	}

	/**
	* @brief クロスチェンジ
	*/
	void CrossChangePre()
	{
		LoadNextSceneAdditive();
	}

	/**
	* @brief クロスチェンジ
	*/
	void CrossChangeMain()
	{
		// The next scene's begin effect must finish before the current scene's end effect starts,
		// so the two effects play one after the other.
		StartBeginProcess();
		if (!_end_begin_process) return;

		StartEndProcess();
		if (!_end_begin_process) return;
		if (!_end_end_process) return;

		FinishTransition();
	}

	/**
	* @brief シーンを変更します。
	*/
	public void ChangeScene(string next, TransitionMode mode) {
		// Only one transition runs at a time; a request made during one is dropped.
		if (_unstable) {
			Debug.LogWarning("!_unstable");
			return;
		}

		_nextName = next;
		_unstable = true;
		_loadnext = false;
		_startnext = false;
		_start_end_process = false;
		_start_begin_process = false;
		_end_end_process = false;
		_end_begin_process = false;

		_mode = mode;

		if (OnChangeSceneStart != null) OnChangeSceneStart(_nextName);

		if (_mode == TransitionMode.CleanInstant) {
			CleanInstantPre();
		} else if (_mode == TransitionMode.Instant) {
			InstantPre();
		} else if (_mode == TransitionMode.CrossChange) {
			CrossChangePre();
		}
	}

	/**
	* @brief update function compatible with Coroutine.
	*/
	public void LateUpdate () {
		if (!_unstable)  return;

		//! 次シーンが未ロード
		if (_loadnext && _next == null) {
			GameObject g = null;

			if (_scene_dic.TryGetValue(_nextName, out g)) {
				_next = g.GetComponent<SceneBase>();
				string s = "Unknow next scene! " + _nextName;
				if (_next == null) throw new Boo.Lang.Runtime.AssertionFailedException(s);

				_next.Attach();
				_next.PreStartScene();
			}
		}

		//! 切り替え準備完了
		if (_end_end_process && _end_begin_process && _startnext) {
			EndPrevScene();

			_scene = _next;

			_scene.StartScene();

			if (OnChangeSceneEnd != null) OnChangeSceneEnd(_nextName);

			_next = null;
			_nextName = null;
			_unstable = false;

			return;
		}

		if (_mode == TransitionMode.CleanInstant) {
			CleanInstantMain();
		} else if (_mode == TransitionMode.Instant) {
			InstantMain();
		} else if (_mode == TransitionMode.CrossChange) {
			CrossChangeMain();
		}
	}

	/// <summary>
	/// A duplicate name overwrites the earlier entry, unlike the Add in InitManager, which throws
	/// on duplicates.
	/// </summary>
	public void OnAwakeScene(GameObject sceneObject) {
		InitUI();
		_scene_dic[sceneObject.name] = sceneObject;
	}

	public void OnDestroyScene(GameObject sceneObject) {
		_scene_dic.Remove(sceneObject.name);
	}

	public delegate void SceneChangeHandler(string sceneName);
}

/// <summary>
/// InitManager creates this scene when no SceneBase exists; it only logs its name in AwakeMain.
/// </summary>
[System.Serializable]
public class DummyScene : SceneBase
{
	public override void AwakeMain() {
		Debug.Log("Scene Awake. scene_name:" + gameObject.name);
	}
}
