/*
 * Wraps a native CcgSSLightingInfo pointer for scripting and tracks dependent disposables keyed by
 * script-object address. Dispose runs Cleanup on the explicit or the finalizer path, then
 * base.Dispose with the same flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace Fusion.Scripting
{
	public class LightingInfo : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Values are fixed explicitly and are not in declaration order. Spot is 1 and Point is 2,
		/// so reordering the members keeps their integers.
		/// </summary>
		public enum ELightType
		{
			None = 0,
			Point = 2,
			Spot = 1
		}

		private void ReleaseOnDispose()
		{
			Cleanup();
		}

		private void ReleaseOnFinalize()
		{
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal unsafe CcgSSLightingInfo* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Registers dependency by scriptObj's address. A second call for the same address keeps
		/// the first entry, and a null table stores nothing.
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
			// Keeps this wrapper reachable until the call ends.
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

		private unsafe CcgSSLightingInfo* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
