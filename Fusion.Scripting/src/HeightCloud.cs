/*
 * Holds a pointer to a native CfnHtTableEntryCloud object and a table of IDisposable dependencies
 * keyed by native CssObject address. Subscribe and Unsubscribe maintain that table. Dispose
 * releases through Cleanup before handing over to Base.Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class HeightCloud : Base, ISubscribable {
		CfnHtTableEntryCloud* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CfnHtTableEntryCloud* GetScriptObj () {
			return (fScriptObj);
		}

		/// <summary>
		/// When the address is already in the table the new dependency is dropped, and a null table
		/// makes the call a no-op. GC.KeepAlive keeps the wrapper alive until the method returns.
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
