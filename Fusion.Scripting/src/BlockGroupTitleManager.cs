/*
 * Wraps a native CcgBlockGroupTitleManagerMain pointer for scripting on top of TitleManager and
 * tracks dependent disposables by script-object address. Dispose runs Cleanup, then TitleManager's
 * Dispose with the same flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace Fusion.Scripting
{
	public class BlockGroupTitleManager : TitleManager, ISubscribable, IDisposable
	{
		private void ReleaseOnDispose()
		{
			Cleanup();
		}

		private void ReleaseOnFinalize()
		{
			Cleanup();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Hides TitleManager.GetScriptObj with a narrower pointer type taken from this class's own
		/// fScriptObj field. Which method runs depends on the static type of the reference.
		/// </summary>
		internal unsafe CcgBlockGroupTitleManagerMain* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Adds dependency under scriptObj's address, ignoring an address already present. While
		/// fDependencies is null, nothing is stored.
		/// </summary>
		public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				System.IntPtr key = new System.IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key) == false)
				{
					fDependencies.Add(key, dependency);
				}
			}
			// Keeps this wrapper reachable until the method finishes.
			GC.KeepAlive(this);
		}

		public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				System.IntPtr key = new System.IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected unsafe override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseOnDispose();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			try
			{
				ReleaseOnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}

		private unsafe CcgBlockGroupTitleManagerMain* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
