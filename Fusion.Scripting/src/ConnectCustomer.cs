/*
 * Wraps a native CffConnectCustomerSSOb pointer with the dependency table and dispose path shared
 * by the other wrappers. It also defines the integer-coded enums for phone, email, status, title,
 * address and general-data types. An int cast to one of these enums keeps its value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using FDebug = System.Diagnostics.Debug;

using IDisposable = System.IDisposable;
using SString = System.String;

namespace Fusion.Scripting {
	unsafe public partial class ConnectCustomer : Base, ISubscribable {
		CffConnectCustomerSSOb* fScriptObj;
		Dictionary<IntPtr, IDisposable> fDependencies;
		ISubscribable fSubscriber = null;

		void ReleaseOnDispose() {
			Cleanup();
		}

		void ReleaseOnFinalize() {
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal CffConnectCustomerSSOb* GetScriptObj () {
			return (fScriptObj);
		}

		/// <summary>
		/// Entries are keyed on the native pointer's address, so only one dependency per CssObject
		/// is stored and a later one for the same address is ignored.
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

		/// <summary>
		/// Removal goes by address alone; the dependency argument is not compared with the stored
		/// entry.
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

		/// <summary>
		/// Email types use 22 to 24, above the phone values of 1 to 21, so no email value equals a
		/// phone value.
		/// </summary>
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
		/// <summary>
		/// Members are listed by name, not value; New is 0, so default(EStatusType) is New.
		/// </summary>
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
		/// Mr is 0 and is therefore the default. Blank is 16, one past Other12 at 15.
		/// </summary>
		public enum ETitleType {
			Blank = 16,
			Miss = 2,
			Mr = 0,
			Mrs = 1,
			Ms = 3,
			Other1 = 4,
			Other10 = 13,
			Other11 = 14,
			Other12 = 15,
			Other2 = 5,
			Other3 = 6,
			Other4 = 7,
			Other5 = 8,
			Other6 = 9,
			Other7 = 10,
			Other8 = 11,
			Other9 = 12,
		}
		/// <summary>
		/// No member has the value 0, so a default EAddressType matches no name.
		/// </summary>
		public enum EAddressType {
			Delivery = 2,
			Home = 1,
			Installation = 3,
			Invoice = 4,
			Other = 5,
		}
		public enum EGenDataType {
			Boolean = 3,
			Date = 2,
			Numeric = 1,
			Text = 0,
			TextList = 4,
		}

		/// <summary>
		/// Base.Dispose is reached from the finally block, so a throwing Cleanup still lets the
		/// base release its part.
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
