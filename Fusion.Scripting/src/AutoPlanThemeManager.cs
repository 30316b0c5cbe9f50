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
	/// Wraps a native CcgAutoplanThemeManager pointer for scripting and tracks dependent
	/// disposables keyed by script-object address. Explicit disposal and finalization each run
	/// Cleanup, and the finalizer path also calls GC.SuppressFinalize, before base.Dispose is
	/// called.
	/// </summary>
	public class AutoPlanThemeManager : Base, ISubscribable, IDisposable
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

		internal unsafe CcgAutoplanThemeManager* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Keys the entry by scriptObj's address. A second call with the same address keeps the
		/// original dependency, and nothing is stored while fDependencies is null.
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
			// Keeps this reachable to the end of the call so its finalizer cannot run mid-method.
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

		private unsafe CcgAutoplanThemeManager* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
