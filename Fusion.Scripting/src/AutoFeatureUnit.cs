/*
 * Wraps a native CcgAutoFeatureUnit pointer for scripting and keeps a table of dependent
 * disposables keyed by script-object address. Dispose sends explicit disposal and finalization
 * down separate release paths, and each path calls Cleanup before the base class disposes.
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
	public class AutoFeatureUnit : Base, ISubscribable, IDisposable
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

		internal unsafe CcgAutoFeatureUnit* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Stores dependency under the address of scriptObj. A repeated address keeps its first
		/// entry, and nothing is stored while fDependencies is null.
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
			// Keeps this wrapper reachable until the call returns, so a finalizer cannot run
			// during it.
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

		private unsafe CcgAutoFeatureUnit* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
