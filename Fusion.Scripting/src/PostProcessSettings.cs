/*
 * Holds a pointer to a native CffSSPostProcessSettings object, a dependency table keyed by
 * CssObject address, and the EArtisticFilter enum. Subscribe and Unsubscribe edit the table, and
 * Dispose runs Cleanup before Base.Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class PostProcessSettings : Base, ISubscribable {
		CffSSPostProcessSettings* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffSSPostProcessSettings* GetScriptObj () {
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
		/// Members are listed by name, not value. None is 0, so a default EArtisticFilter is None;
		/// the other filters take 1 to 9.
		/// </summary>
		public enum EArtisticFilter {
			Canvas = 3,
			Cartoon = 5,
			Halftone = 7,
			Hatched = 9,
			MedianEdge = 6,
			None = 0,
			Paper = 4,
			PencilEdge = 1,
			Photocopy = 8,
			Sepia = 2,
		}

		/// <summary>
		/// The try/finally passes the same disposing flag to Base even when Cleanup throws.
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
