/*
 * Holds a pointer to a native CffSSNamedViewDimensionSettings object, returned by GetScriptObj,
 * and a dependency table keyed by native CssObject address. Dispose releases through Cleanup and
 * then calls Base.Dispose with the same flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class NamedViewDimAnnotSettings : Base, ISubscribable {
		CffSSNamedViewDimensionSettings* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffSSNamedViewDimensionSettings* GetScriptObj () {
			return (fScriptObj);
		}

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj) {
			if (fDependencies != null) {
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key)) {
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Unsubscribing an address that was never added, or calling with a null table, leaves the
		/// table unchanged. Only the key is used to find the entry.
		/// </summary>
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
