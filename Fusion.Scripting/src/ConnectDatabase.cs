/*
 * Wraps a native CffConnectDatabaseSSOb pointer and repeats the customer phone, email and status
 * enums. GetPhoneAndEmailTypesInUse bridges integer LegacyArrays to the enum-list overload of the
 * same name. It copies the ints into typed lists, calls that overload, then clears both arrays and
 * refills them from the lists it gets back. Subscription and disposal follow the pattern of the
 * other wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class ConnectDatabase : Base, ISubscribable {
		CffConnectDatabaseSSOb* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffConnectDatabaseSSOb* GetScriptObj () {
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

		public enum EEmailType {
			Type1 = 22,
			Type2 = 23,
			Type3 = 24,
		}
		public enum EPhoneType {
			Assistant = 1,
			Business = 2,
			Business2 = 3,
			BusinessFax = 4,
			Callback = 5,
			Car = 6,
			Company = 7,
			Delivery = 14,
			DeliveryFax = 15,
			Home = 8,
			Home2 = 9,
			HomeFax = 10,
			ISDN = 11,
			Installation = 16,
			InstallationFax = 17,
			Invoice = 18,
			InvoiceFax = 19,
			Mobile = 12,
			Other = 20,
			OtherFax = 21,
			Pager = 13,
		}
		public enum EStatusType {
			Active = 5,
			Completed = 6,
			Custom1 = 11,
			Custom10 = 20,
			Custom2 = 12,
			Custom3 = 13,
			Custom4 = 14,
			Custom5 = 15,
			Custom6 = 16,
			Custom7 = 17,
			Custom8 = 18,
			Custom9 = 19,
			Declined = 9,
			Lead = 10,
			New = 0,
			OnHold = 2,
			Ordered = 3,
			Posted = 7,
			PrePlanningVisit = 1,
			Presented = 8,
			Remedial = 4,
		}

		/// <summary>
		/// Both arrays are in-out: their old contents are replaced by whatever the overload leaves
		/// in the lists. For example, PhoneTypesInUse [2, 12] becomes the list [Business, Mobile];
		/// if the overload leaves [Home] there, the array ends as [8].
		/// </summary>
		public void GetPhoneAndEmailTypesInUse(ref LegacyArray<int> PhoneTypesInUse, ref LegacyArray<int> EmailTypesInUse) {
			{
				IEnumerator<int> rCnt_0;
				List<EPhoneType> var_phonetypesinuse = null;
				List<EEmailType> var_emailtypesinuse = null;
				var_phonetypesinuse = new List<EPhoneType>();
				// The enumerator is disposed in finally, so an exception while reading still
				// releases it. The same variable is reused for the email pass.
				rCnt_0 = PhoneTypesInUse.GetEnumerator();
				try {
					while (rCnt_0.MoveNext()) {
						EPhoneType var_rCnt_1;
						// The cast does no range check: an int such as 99 becomes an unnamed
						// EPhoneType value and is passed on as it is.
						var_rCnt_1 = (EPhoneType)rCnt_0.Current;
						var_phonetypesinuse.Add(var_rCnt_1);
					}
				} finally {
					if (rCnt_0 != null) {
						rCnt_0.Dispose();
					}
				}
				var_emailtypesinuse = new List<EEmailType>();
				rCnt_0 = EmailTypesInUse.GetEnumerator();
				try {
					while (rCnt_0.MoveNext()) {
						EEmailType var_rCnt_1;
						var_rCnt_1 = (EEmailType)rCnt_0.Current;
						var_emailtypesinuse.Add(var_rCnt_1);
					}
				} finally {
					if (rCnt_0 != null) {
						rCnt_0.Dispose();
					}
				}
				// The lists are passed by ref, so the overload may replace them; the refill below
				// reads whatever the variables hold afterwards.
				GetPhoneAndEmailTypesInUse(ref var_phonetypesinuse, ref var_emailtypesinuse);
				// The array is emptied first so the old entries do not remain next to the new
				// ones.
				PhoneTypesInUse.EmptyArray();
				{
					List<EPhoneType>.Enumerator
						rCnt_0_enumerator = var_phonetypesinuse.GetEnumerator();
					// Calling MoveNext before the do-while leaves the array empty when the list is
					// empty.
					if (rCnt_0_enumerator.MoveNext()) {
						do {
							EPhoneType rCnt_1;
							rCnt_1 = rCnt_0_enumerator.Current;
								PhoneTypesInUse.AddItem((int)rCnt_1);
						} while (rCnt_0_enumerator.MoveNext());
					}
				}
				EmailTypesInUse.EmptyArray();
				{
					List<EEmailType>.Enumerator
						rCnt_0_enumerator = var_emailtypesinuse.GetEnumerator();
					if (rCnt_0_enumerator.MoveNext()) {
						do {
							EEmailType rCnt_1;
							rCnt_1 = rCnt_0_enumerator.Current;
								EmailTypesInUse.AddItem((int)rCnt_1);
						} while (rCnt_0_enumerator.MoveNext());
					}
				}
			}
			// Keeps this wrapper reachable until the end, so the garbage collector cannot finalize
			// it while the call is still running.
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
