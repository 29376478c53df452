/*
 * Scene root component that initializes the data and scene managers on wake, registers its object
 * with the scene manager, and runs Process on every update. Attach moves the scene under the
 * object tagged _move_target_tag and activates it. Detach either hides it for reuse or destroys
 * it, depending on cache mode. The remaining lifecycle methods are empty, and its two coroutines
 * only wait one frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class SceneBase : AppBehaviour {

    public String _move_target_tag;
    public bool _local_mode;
    public bool _dummy_data;
    private bool _cache_mode;

    public SceneBase() {
        this._move_target_tag = "MainCamera";
        this._local_mode = true;
        this._cache_mode = true;
    }

    public bool IsCacheMode {
        get { return this._cache_mode; }
        set { this._cache_mode = value; }
    }

    public override void AwakeMain() {
        DataManager.Init( this._local_mode, this._dummy_data );
        SceneManager.Init();
        Debug.Log( "Scene Awake. scene_name:" + this.gameObject.name );
        SceneManager.GetInstance().OnAwakeScene( this.gameObject );
    }

	public override void UpdateMain()
	{
		Process();
	}

	// このシーンにつけられている名前。ObjectのNameとは別
	public override string GetSceneName () {
		return "DEFAULT";
	}

	public override void Attach () {
        if( this._move_target_tag != null ) {
            GameObject targetRoot = GameObject.FindGameObjectWithTag( this._move_target_tag );
            if( targetRoot != null ) {
                Transform parent = this.gameObject.transform.parent;
                // When the object is reparented, the root of its previous hierarchy is destroyed
                // after the object has left it; a scene that is already under the target, or one
                // without a parent, destroys nothing.
                if( this.gameObject.transform.parent != targetRoot.transform ) {
                    this.gameObject.transform.parent = targetRoot.transform;
                    var test = parent;
                    if( test != null ) {
                        while( test.parent != null ) {
                            test = test.parent;
                        }
                        UnityEngine.Object.DestroyObject( test.gameObject );
                    }
                }
            }
        }
        this.gameObject.SetActive( true );
    }

	public override void Detach () {
        // With cache mode on, which is the default, the object is only deactivated so a later
        // Attach can show it again; otherwise the scene manager is notified before the object is
        // destroyed.
        if( this._cache_mode == false ) {
            SceneManager.GetInstance().OnDestroyScene( this.gameObject );
            UnityEngine.Object.DestroyObject( this.gameObject );
        } else
            this.gameObject.SetActive( false );
    }

	public override void PreStartScene () {
	}
	public override System.Collections.IEnumerator StartBeginProcess () {
        yield return null;
    }
	public override void StartScene () {
	}
	public override void Process () {
	}
	public override void PreEndScene () {
	}
	public override System.Collections.IEnumerator StartEndProcess () {
        yield return null;
    }
	public override void EndScene () {
	}
    protected bool IsSable {
        get {
            return SceneManager.GetInstance().IsSable;
        }
    }

}
