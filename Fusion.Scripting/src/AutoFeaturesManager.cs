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
	/// Wraps a native CcgSSAutoFeaturesManager pointer for scripting and keeps dependent
	/// disposables keyed by script-object address. Dispose splits into explicit and finalizer
	/// release paths, and both call Cleanup before base.Dispose runs.
	/// </summary>
	public class AutoFeaturesManager : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Members are listed by name, not by value. The explicit numbers fix each integer, for
		/// example Plinth 0, Cornice 1 and Worktop 4, so reordering the list changes nothing.
		/// </summary>
		public enum EAutoFeatureType
		{
			AddOnTable = 6,
			CeilingFiller = 8,
			Cornice = 1,
			FlyOverShelf = 5,
			MidiWorktop = 7,
			Pelmet = 2,
			Plinth = 0,
			SidePanel = 3,
			Worktop = 4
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

		internal unsafe CcgSSAutoFeaturesManager* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Adds dependency under the address of scriptObj. A duplicate address is ignored, and
		/// nothing is added while fDependencies is null.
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
			// Holds this wrapper alive until the method ends, so finalization cannot start during
			// the call.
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

		private unsafe CcgSSAutoFeaturesManager* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
