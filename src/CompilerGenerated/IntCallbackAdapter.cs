using System;
using Boo.Lang.Runtime;

namespace CompilerGenerated
{
	/// <summary>
	/// Lets an AlbumSelectedHandler serve as an AlbumSelectCallback. The album id is boxed on the way through.
	/// </summary>
	[Serializable]
	internal sealed class IntCallbackAdapter
	{
		protected AlbumSelectedHandler objectHandler;

		public IntCallbackAdapter(AlbumSelectedHandler from)
		{
			this.objectHandler = from;
		}

		public void Invoke(int arg0)
		{
			AlbumSelectedHandler closure = this.objectHandler;
			closure.Invoke(arg0);
		}

		public static AlbumSelectCallback Adapt(AlbumSelectedHandler from)
		{
			return new AlbumSelectCallback(new IntCallbackAdapter(from).Invoke);
		}
	}
}
