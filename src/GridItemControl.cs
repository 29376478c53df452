/*
 * Manages a grid of item slots named by a zero-padded index. It renames the template objects,
 * hides the existing slots and hands out slots in order, cloning a template when a slot is
 * missing. Initialize must run first so the templates carry the names that CreateButtonObject
 * looks up.
 */
using UnityEngine;
using System;


[Serializable]
public class GridItemControl : AppBehaviour {

    private const string CLONE_ITEM_SLOT_NAME_FORMAT = "item_slotx_{0:D4}";

    // Usable in inspector.
    public GameObject[] sourceItemObjects;

    public GridItemControl() {
        this.sourceItemObjects = new GameObject[ 0 ];
    }

    public static GridItemControl GetControl( GameObject gameObject, string path ) {
        GameObject gridObject = gameObject.GetChildObject( path );
        GridItemControl result = gridObject.GetComponent<GridItemControl>();
        return result;
    }

    private int _button_get_idx = 0;

    /// <summary>
    /// Reuses the child for the next index if it exists, otherwise clones template number idx
    /// modulo the template count; with 3 templates, idx 7 clones item_slotx_0001 as
    /// item_slotx_0007. An empty template array makes the modulo throw.
    /// </summary>
    public GameObject CreateButtonObject() {
        int idx = this._button_get_idx ++;
    	String name = string.Format( CLONE_ITEM_SLOT_NAME_FORMAT, idx );
        GameObject result = this.gameObject.TryGetChildObject( name );
        if( result == null ) {
            int prefabIdx = idx % this.sourceItemObjects.Length;
            String prefabName = string.Format( CLONE_ITEM_SLOT_NAME_FORMAT, prefabIdx );
            GameObject prefabObj = this.gameObject.GetChildObject( prefabName );
            result = prefabObj.CloneGameObject( name );
        }
        return result;
    }

    public void Initialize() {
        if( this.sourceItemObjects != null && this.sourceItemObjects.Length > 0 ) {
            int idx = 0;
            foreach( GameObject gameObject in this.sourceItemObjects ) {
                gameObject.name = string.Format( CLONE_ITEM_SLOT_NAME_FORMAT, idx ++ );
            }
        }

        // Walks consecutive indices from 0000 and deactivates each slot, stopping at the first
        // missing name.
        int idx2 = -1;
        while( true ) {
            String name = string.Format( CLONE_ITEM_SLOT_NAME_FORMAT, ++ idx2 );
            GameObject gameObject = this.gameObject.TryGetChildObject( name );

            if( gameObject == null ) {
                break;
            }

            gameObject.SetActive( false );
        }
        this._button_get_idx = 0;
    }

    public void DoReposition() {
        this.gameObject.DoRepositionGrid();
    }
}
