/*
 * Wraps a native CcgExchangeMarkTitleManagerMain pointer for scripting on top of TitleManager and
 * records dependent disposables keyed by script-object address. Dispose runs Cleanup and then
 * passes the same flag to TitleManager's Dispose.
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
	public class ExchangeMarkTitleManager : TitleManager, ISubscribable, IDisposable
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
		/// Hides TitleManager.GetScriptObj and returns this class's own typed field. A reference
		/// typed as TitleManager calls the base version instead.
		/// </summary>
		internal unsafe CcgExchangeMarkTitleManagerMain* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Registers dependency by scriptObj's address. A duplicate address keeps its first entry,
		/// and a null table makes this a no-op.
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
			// Prevents finalization from starting before the call completes.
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

		private unsafe CcgExchangeMarkTitleManagerMain* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
