/*
 * Wraps a native CffSSElevationNamedViewSettings pointer on top of NamedViewSettings. It keeps its
 * own fScriptObj and dependency table, separate from the base class's private ones. Dispose runs
 * this class's Cleanup and then NamedViewSettings.Dispose, which follows the same path down to
 * Base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class ElevationNamedViewSettings : NamedViewSettings, ISubscribable {
		CffSSElevationNamedViewSettings* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffSSElevationNamedViewSettings* GetScriptObj () {
			return (fScriptObj);
		}

		/// <summary>
		/// This method is declared virtual without override, so it hides
		/// NamedViewSettings.Subscribe. A call made through a NamedViewSettings reference fills the
		/// base's table, not this one.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key)) {
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key)) {
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					ReleaseOnDispose();
				} finally {
					base.Dispose(true);
				}
			} else {
				try {
					ReleaseOnFinalize();
				} finally {
					base.Dispose(false);
				}
			}
		}
	}
}
