/*
 * Native-facing members of ConnectDatabase: the constructor keeps the typed pointer and starts an
 * empty dependency map, and a query copies the host's in-use phone and email type ids into caller
 * lists as enum values.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class ConnectDatabase {
        internal ConnectDatabase(ISubscribable subscriber, CffConnectDatabaseSSOb* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        /// <summary>
        /// Fills the lists with the phone and email types the connected database holds values of.
        /// </summary>
        public void GetPhoneAndEmailTypesInUse(ref List<EPhoneType> PhoneTypesInUse, ref List<EEmailType> EmailTypesInUse) {
            // Both lists are cleared and refilled, so they must not be null, and anything they
            // held before is lost.
            PhoneTypesInUse.Clear();
            foreach (int type in Module1.ffGetConnectPhoneTypesInUse(fScriptObj)) {
                PhoneTypesInUse.Add((EPhoneType)type);
            }
            EmailTypesInUse.Clear();
            foreach (int type in Module1.ffGetConnectEmailTypesInUse(fScriptObj)) {
                EmailTypesInUse.Add((EEmailType)type);
            }
            GC.KeepAlive(this);
        }
    }
}
