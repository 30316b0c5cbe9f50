/*
 * Keeps a pointer to a native CffSSAnnotation object, handed out through GetScriptObj, plus a
 * table of IDisposable dependencies keyed by the address of a native CssObject. Subscribe and
 * Unsubscribe edit that table. Dispose runs Cleanup and then passes control to Base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class Annotation : Base, ISubscribable {
		CffSSAnnotation* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffSSAnnotation* GetScriptObj () {
			return (fScriptObj);
		}

		/// <summary>
		/// A dependency is added only when its address is not already present, so a second
		/// Subscribe with the same pointer keeps the first entry. When the table is null, the call
		/// changes nothing.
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

		/// <summary>
		/// The finally blocks make Base.Dispose run with the same flag even when Cleanup throws.
		/// </summary>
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
