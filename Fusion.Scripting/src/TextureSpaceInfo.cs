/*
 * Wraps a native CcgSSTextureSpaceInfo pointer for scripting and tracks dependent disposables
 * keyed by script-object address. Dispose runs Cleanup on the explicit or the finalizer path, then
 * hands over to base.Dispose.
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
	public class TextureSpaceInfo : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Members are listed by name, with explicit values that fix each integer. For example,
		/// AutoAxis is 0, LocalAutoAxis 1 and ZPlane 7, so reordering the list does not change
		/// them.
		/// </summary>
		public enum EShaderClass
		{
			ArbitraryPlane = 2,
			AutoAxis = 0,
			Cylindrical = 3,
			LocalAutoAxis = 1,
			Spherical = 4,
			XPlane = 5,
			YPlane = 6,
			ZPlane = 7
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

		internal unsafe CcgSSTextureSpaceInfo* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Registers dependency under scriptObj's address. A duplicate address keeps its first
		/// dependency, and a null table stores nothing.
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
			// Keeps this wrapper reachable until the method returns.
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

		private unsafe CcgSSTextureSpaceInfo* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
