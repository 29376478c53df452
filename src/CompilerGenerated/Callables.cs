/*
 * Declares the delegate types used for coroutine starters, string messages, album and birthday
 * gadget callbacks and click handlers.
 */
using System;
using System.Collections;
using Boo.Lang;

namespace CompilerGenerated
{
	// Boo's generated callable types, by the names their callers use.
	public delegate IEnumerator CoroutineMethod();
	public delegate IEnumerator CoroutineDelegate();
	public delegate void StringHandler(string arg);
	/// <summary>
	/// Takes the album id as object; IntCallbackAdapter boxes it so this handler can serve as the
	/// int-taking AlbumSelectCallback.
	/// </summary>
	public delegate void AlbumSelectedHandler(object album_id);
	public delegate void AlbumListInitCallback(gAlbumList gadget);
	public delegate void AlbumSelectCallback(int album_id);
	public delegate void BirthdaySetInitCallback(gBirthdaySet gadget);
	public delegate ICallable ClickCallableFactory(int id);
}
