/*
 * Keeps one persistent manager object that loads gadgets as additive levels, tracks them by name
 * and attaches them once they have been added through AddGadgetObject. CreateGadget queues a
 * callback in _init_calls and either loads the level or reuses a cached gadget. AddGadgetObject
 * puts a gadget into both the live and cache dictionaries. LateUpdate then matches pending names
 * against live gadgets, attaching each one and calling its callback. Scene change start and end
 * events are forwarded to every live gadget.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CompilerGenerated;

[Serializable]
public class GadgetManager : AppBehaviour {
    public const string COMPONENT_NAME = "GadgetManager";
    public const string OBJ_NAME = "__GadgetManager__";

    /// <summary>
    /// Filled by GetInstance and stays null until the first call.
    /// </summary>
    private static GadgetManager _instance;

    /// <summary>
    /// Keeps every gadget added through AddGadgetObject even after DestroyGadget, so a later
    /// CreateGadget of that name reuses it instead of loading the level again; only
    /// RemoveGadgetObject drops an entry.
    /// </summary>
    private Dictionary<string, GadgetBase> _cache_dic;
    /// <summary>
    /// _gadget_dic holds the gadgets that are currently live; _init_calls holds callbacks for names
    /// that were requested but not yet attached by LateUpdate.
    /// </summary>
    private Dictionary<string, GadgetBase> _gadget_dic;
    private Dictionary<string, GadgetHandler> _init_calls;

    public GadgetManager()
    {
        this._cache_dic = new Dictionary<string, GadgetBase>();
        this._gadget_dic = new Dictionary<string, GadgetBase>();
    	this._init_calls = new Dictionary<string, GadgetHandler>();
    }

    public static GadgetManager GetInstance()
    {
    	// Looks up an existing object named OBJ_NAME before creating one, so an object already
    	// placed in a scene is reused; a newly created one survives scene loads through
    	// DontDestroyOnLoad.
    	if( _instance == null ) {
            // find an instance
            GameObject managerObj = GameObject.Find( OBJ_NAME );
            if( managerObj == null ) {
            	managerObj = new GameObject();
            	managerObj.name = OBJ_NAME;
            	managerObj.transform.localPosition = Vector3.zero;
            	managerObj.AddComponent( COMPONENT_NAME );
                DontDestroyOnLoad( managerObj );
            }
    		_instance = managerObj.GetComponent<GadgetManager>();
    	}
    	return _instance;
    }

    public static void Init() {
        GetInstance();
    }

    //スクリプトがロードされた時に呼ばれる
    public override void AwakePre() {
        SceneManager.GetInstance().OnChangeSceneStart += StringArgAdapter.Adapt( new SceneEventHandler( OnChangeSceneStart ) );
        SceneManager.GetInstance().OnChangeSceneEnd += StringArgAdapter.Adapt( new SceneEventHandler( OnChangeSceneEnd ) );
    }

    private void OnChangeSceneStart() {
        foreach( KeyValuePair<string,GadgetBase> item in this._gadget_dic )
            item.Value.OnChangeSceneStart();
    }

    private void OnChangeSceneEnd() {
        foreach( KeyValuePair<string,GadgetBase> item in this._gadget_dic )
            item.Value.OnChangeSceneEnd();
    }

    public GadgetBase GetGadgetObject( string name ) {
        return this._gadget_dic.ContainsKey( name ) ? this._gadget_dic[ name ] : null;
    }

    /// <summary>
    /// Replaces all three dictionaries without detaching anything, so pending callbacks are dropped
    /// and cached gadgets are forgotten.
    /// </summary>
    public void Clean() {
        this._cache_dic = new Dictionary<string, GadgetBase>();
        this._gadget_dic = new Dictionary<string, GadgetBase>();
        this._init_calls = new Dictionary<string, GadgetHandler>();
    }

    public void CreateGadget(string name) {
    	GadgetHandler cb = delegate( GadgetBase gb ) {};
    	this.CreateGadget( name, cb );
    }

    public void CreateGadget(string name, GadgetHandler cb) {
        // A name that is already live or already pending throws. A cached name is made live at
        // once and is attached by the next LateUpdate, while an uncached one stays pending until
        // its loaded level adds it.
        if( this._gadget_dic.ContainsKey( name ) == false && this._init_calls.ContainsKey( name ) == false ) {
            this._init_calls.Add( name, cb );
            if( this._cache_dic.ContainsKey( name ) == false ) {
                Application.LoadLevelAdditive( name );
            } else {
                GadgetBase gb = this._cache_dic[ name ];
                this._gadget_dic.Add( name, gb );
    		}
        } else {
            throw new Exception("already created. name:" + name);
        }
    }

    public bool IsValidGadget( string name ) {
        bool result = this._gadget_dic.ContainsKey( name );
        if( result == false ) {
            result = this._init_calls.ContainsKey( name );
        }
        return result;
    }

    /// <summary>
    /// Only the live entry is removed: the cache entry stays, and a still-pending name is left in
    /// _init_calls.
    /// </summary>
    public void DestroyGadget( string name ) {
        GadgetBase gb = null;
        if( this._gadget_dic.TryGetValue( name, out gb ) ) {
            gb.Detach();
            this._gadget_dic.Remove( name );
        }
    }

    public void LateUpdate() {
        if( this._init_calls.Count == 0 ) {
            return;
        }

        // Matches are collected first and removed afterwards because _init_calls cannot change
        // while it is being enumerated; names that are not yet live stay pending for a later
        // frame.
        LinkedList<string> remove_list = new LinkedList<string>();
        Dictionary<GadgetBase,GadgetHandler> attach_gadgets = new Dictionary<GadgetBase, GadgetHandler>();

        foreach( KeyValuePair<string,GadgetHandler> item in this._init_calls ) {
            GadgetBase gb = null;
            if( this._gadget_dic.TryGetValue( item.Key, out gb ) == false ) {
                continue;
            }

            attach_gadgets.Add( gb, item.Value );
            remove_list.AddLast( item.Key );

        }
        foreach( string key in remove_list ) {
            this._init_calls.Remove( key );
        }
        foreach( KeyValuePair<GadgetBase,GadgetHandler> item in attach_gadgets ) {
            // The callback runs after Attach and before SetGadgetActive; a null callback is
            // skipped.
            item.Key.Attach();
            if( item.Value != null ) {
                item.Value.Invoke( item.Key );
            }
            item.Key.SetGadgetActive();
        }

    }

    public void AddGadgetObject(string name, GadgetBase obj){
        // Dictionary.Add throws if the name is already in either dictionary, for example when
        // re-adding a gadget that is still cached.
        this._gadget_dic.Add( name, obj );
        this._cache_dic.Add( name, obj );
    }
    public void RemoveGadgetObject(string name){
        // Throws while a creation of that name is still pending; otherwise only the cache entry is
        // removed and any live entry stays.
        if( this._init_calls.ContainsKey( name ) ) {
            throw new Exception("Wrong init call.");
        }
        this._cache_dic.Remove( name );
    }
}
