using System;

namespace CompilerGenerated
{
	/// <summary>
	/// Lets a StringHandler serve as the web view's message callback. The message is passed on as is.
	/// </summary>
	[Serializable]
	internal sealed class StringCallbackAdapter
	{
		protected StringHandler stringHandler;

		public StringCallbackAdapter(StringHandler from)
		{
			this.stringHandler = from;
		}

		public void Invoke(string arg0)
		{
			StringHandler closure = this.stringHandler;
			closure.Invoke(arg0);
		}

		public static Action<string> Adapt(StringHandler from)
		{
			return new Action<string>(new StringCallbackAdapter(from).Invoke);
		}
	}
}
