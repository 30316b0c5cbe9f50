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
	/// <summary>
	/// Wraps a native CcgAutoplanTheme pointer for scripting and records dependent disposables
	/// keyed by script-object address. Dispose runs Cleanup on either the explicit or the finalizer
	/// path, then always hands over to base.Dispose with the same flag.
	/// </summary>
	public class AutoPlanTheme : Base, ISubscribable, IDisposable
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

		internal unsafe CcgAutoplanTheme* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Registers dependency under scriptObj's address. The first registration for an address
		/// wins, and a null fDependencies makes the call a no-op.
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
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An address that was never added, or a null table, leaves state unchanged.
		/// </summary>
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

		private unsafe CcgAutoplanTheme* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
