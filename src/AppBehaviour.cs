using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// Common base of scenes, gadgets and managers: splits Unity's Awake/Start/Update into Pre/Main hooks,
/// declares the scene and gadget hooks, and keeps the SafeProcs that must run once even if this
/// behaviour is destroyed first.
/// </summary>
[Serializable]
public class AppBehaviour : MonoBehaviour
{
	/// <summary>
	/// A release handle that runs its action exactly once: by the holder's call(), or when the owning
	/// behaviour is destroyed while the handle is still pending.
	/// </summary>
	public class SafeProc : ICallable
	{
		private Action _proc;
		internal AppBehaviour _owner;

		public SafeProc(Action proc)
		{
			_proc = proc;
		}

		public void call()
		{
			Action proc = _proc;
			_proc = null;
			if (_owner != null)
			{
				_owner._safe_procs.Remove(this);
				_owner = null;
			}
			if (proc != null)
			{
				proc();
			}
		}

		public object Call(object[] args)
		{
			call();
			return null;
		}
	}

	private readonly System.Collections.Generic.List<SafeProc> _safe_procs = new System.Collections.Generic.List<SafeProc>();

	public SafeProc AddSafeProc(Action proc)
	{
		SafeProc sp = new SafeProc(proc);
		sp._owner = this;
		_safe_procs.Add(sp);
		return sp;
	}

	protected void Awake()
	{
		AwakePre();
		AwakeMain();
	}

	public virtual void Start()
	{
		StartPre();
		StartMain();
	}

	public virtual void Update()
	{
		UpdatePre();
		UpdateMain();
	}

	protected void OnDestroy()
	{
		DestroyMain();
		foreach (SafeProc sp in _safe_procs.ToArray())
		{
			sp.call();
		}
	}

	public virtual void AwakePre() { }
	public virtual void AwakeMain() { }
	public virtual void StartPre() { }
	public virtual void StartMain() { }
	public virtual void UpdatePre() { }
	public virtual void UpdateMain() { }
	public virtual void DestroyMain() { }

	public virtual string GetSceneName() { return "DEFAULT"; }
	public virtual void Attach() { }
	public virtual void Detach() { }
	public virtual void PreStartScene() { }
	public virtual IEnumerator StartBeginProcess() { yield return null; }
	public virtual void StartScene() { }
	public virtual void Process() { }
	public virtual void PreEndScene() { }
	public virtual IEnumerator StartEndProcess() { yield return null; }
	public virtual void EndScene() { }

	public virtual string GetGadgetName() { return "DEFAULT"; }
	protected virtual void AwakeGadget() { }
	public virtual void InitGadgetDummyScene() { }
	protected virtual IEnumerator StartShow() { yield return null; }
	protected virtual IEnumerator StartHide() { yield return null; }
	public virtual void OnChangeSceneStart() { }
	public virtual void OnChangeSceneEnd() { }
}
