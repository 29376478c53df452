/*
 * Manages a gadget's lifecycle. AwakeMain initializes the data, scene and gadget managers and
 * registers the object with GadgetManager, but Update stays inert until SetGadgetActive runs. Show
 * and Hide start coroutines that let one transition run at a time, using _stable and
 * _stable_count, and run the overridable StartShow or StartHide inside an enabled hit guard.
 * Attach moves the object under the object tagged _moveTargetTag and destroys its old root. Detach
 * either destroys and unregisters the object or, in cache mode, only deactivates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using Common;
using Page;
using Gadget;

[Serializable]
public class GadgetBase : AppBehaviour {
	public String _moveTargetTag;
	public bool _local_mode;
	public bool _dummy_data;

	private bool _gadget_init;

	private bool _show;
	private bool _stable;
	/// <summary>
	/// Counts transitions still waiting for _stable, so IsStable is true only when none is running
	/// or waiting.
	/// </summary>
	private int _stable_count;
	private bool _cache_mode;

	public GadgetBase() {
		_moveTargetTag = "MainCamera";
		_local_mode = true;
		_dummy_data = true;
		_stable = true;
	}

	public bool IsGadgetActive {
		get {
			return _gadget_init;
		}
	}

	public bool IsStable {
		get {
			bool n_stable = _stable;
			if (n_stable) {
				n_stable = (_stable_count == 0);
			}
			return n_stable;
		}
	}

	public bool IsShow {
		get {
			return _show;
		}
		set {
			_show = value;
		}
	}

	public bool IsCacheMode {
		get {
			return _cache_mode;
		}
		set {
			_cache_mode = value;
		}
	}

	public override String GetGadgetName() {
		return "DEFAULT";
	}

	public void SetGadgetActive() {
		_gadget_init = true;
		AwakeGadget();
	}

	IEnumerator ShowProcess() {
		var hg = gFullHitGuard.EnableHitGuard(this);
		_show = true;
		// Raising the count before waiting makes IsStable false at once. Setting _show first makes
		// a repeated Show call be ignored while this one waits.
		++_stable_count;
		// Polls each frame until a running transition sets _stable back to true.
		while (_stable == false) {
			yield return null;
		}
		_stable = false;
		--_stable_count;
		Debug.Log("Start show gadget. name:" + GetGadgetName());
		yield return StartCoroutine(StartShow());
		_stable = true;
		Debug.Log("End show gadget. name:" + GetGadgetName());
		gFullHitGuard.DisableHitGuard(hg);
	}

	public void Show() {
		if (_show == false && gameObject.activeSelf == true) {
			StartCoroutine(ShowProcess());
		}
	}

	IEnumerator HideProcess(bool destroy) {
		var hg = gFullHitGuard.EnableHitGuard(this);
		_show = false;
		++_stable_count;
		while (_stable == false) {
			yield return null;
		}
		_stable = false;
		--_stable_count;
		Debug.Log("Start hide gadget. name:" + GetGadgetName());
		yield return StartCoroutine(StartHide());
		_stable = true;
		Debug.Log("End hide gadget. name:" + GetGadgetName());
		gFullHitGuard.DisableHitGuard(hg);
		// The gadget is destroyed through GadgetManager by its gadget name only after the hide
		// finishes and the guard is released.
		if (destroy) {
			GadgetManager.GetInstance().DestroyGadget(GetGadgetName());
		}
	}

	public void Hide(bool destroy) {
		if (_show == true && gameObject.activeSelf == true) {
			StartCoroutine(HideProcess(destroy));
		}
	}

	public void Hide() {
		Hide(false);
	}

	public override void AwakeMain() {
		DataManager.Init(_local_mode, _dummy_data);
		SceneManager.Init();
		GadgetManager.Init();

		Debug.Log("Gadget Awake. " + this.gameObject.name);
		GadgetManager.GetInstance().AddGadgetObject(this.name, this);

		// In the scene named __DUMMY_OBJECT__ the gadget activates itself and runs its dummy-scene
		// setup.
		if (SceneManager.GetInstance().GetCurrentSceneName() == "__DUMMY_OBJECT__") {
			Debug.Log("DummyScene SetGadgetActive");
			SetGadgetActive();
			InitGadgetDummyScene();
		}
	}

	protected override void AwakeGadget() {
	}

	public override void InitGadgetDummyScene() {
	}

	protected override IEnumerator StartShow() {
		yield return null;
	}

	protected override IEnumerator StartHide() {
		yield return null;
	}

	public override void Update() {
		if (IsGadgetActive == false) {
			return;
		}
		base.Update();
	}


	//以下Gadget共通処理
	public override void Attach() {
		if (_moveTargetTag != null) {
			GameObject changeTarget = GameObject.FindGameObjectWithTag(_moveTargetTag);
			// Clearing the tag means reparenting is tried at most once, even when no tagged object
			// exists.
			_moveTargetTag = null;
			if (changeTarget != null) {
				Transform oldRoot = this.gameObject.transform.parent;
				if(this.gameObject.transform.parent != changeTarget.transform) {
					this.gameObject.transform.parent = changeTarget.transform;

					// Walks to the top of the previous hierarchy and destroys it.
					if (oldRoot != null) {
						Transform objRoot = oldRoot;
						while (objRoot.parent != null) {
							objRoot = objRoot.parent;
						}
						objRoot.gameObject.name += " on Destroy";
						UnityEngine.Object.DestroyObject(objRoot.gameObject);
					}
				}
			}
		}
		this.gameObject.SetActive(true);
	}

	public override void Detach() {
		// In cache mode the object is only deactivated and stays registered, so a later Attach can
		// reactivate it.
		if (_cache_mode == false) {
			GadgetManager.GetInstance().RemoveGadgetObject(this.name);
			UnityEngine.Object.DestroyObject(this.gameObject);
		}
		else {
			this.gameObject.SetActive(false);
		}
	}

	public override void OnChangeSceneStart() {
	}
	
	public override void OnChangeSceneEnd() {
	}
	
}
