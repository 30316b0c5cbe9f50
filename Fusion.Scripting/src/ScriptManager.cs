namespace Fusion.Scripting {
    using System;
    using System.Linq;
    using System.Reflection;

    internal partial class ScriptManager {
        /// <summary>
        /// Loads a script assembly from its file. Returns null when it can't be loaded, with the
        /// reason in fErrorMessage (code 60).
        /// </summary>
        private Assembly LoadAssembly(string scriptFile) {
            Assembly assembly = null;
            try {
                assembly = Assembly.LoadFrom(scriptFile);
            }
            catch (Exception e) {
                fErrorMessage = e.Message;
            }
            GC.KeepAlive(this);
            return assembly;
        }

        /// <summary>
        /// Runs a script: the entry point of scriptType in the named type (a name GetMethods
        /// listed), on the host object at scriptObj, or with no argument when scriptObj is zero.
        /// Returns 0, or an error code for GetErrorMessage.
        /// </summary>
        public unsafe int RunMethod(string scriptFile, string typeName, essEntryPoint scriptType, IntPtr scriptObj) {
            int err = 0;
            Assembly assembly = LoadAssembly(scriptFile);
            if (assembly == null) {
                return 60;
            }
            Type type = GetLoadableTypes(assembly).FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
            Type attributeType = AttributeFromScriptType(scriptType);
            if (type == null || attributeType == null) {
                return 61;
            }
            short objectType = 0;
            if (scriptObj != IntPtr.Zero) {
                objectType = Module1.ssGetObjectType((CssObject*)scriptObj);
            }
            MethodInfo method;
            object argument = null;
            if (objectType == 0) {
                method = GetMainMethod(type, attributeType, &err);
            }
            else {
                method = GetMainMethod(type, attributeType, &err, GetDotNetType(objectType));
                argument = WrapScriptObject(objectType, (CssObject*)scriptObj);
                if (argument == null) {
                    return 7;
                }
            }
            if (method == null) {
                return err;
            }
            try {
                method.Invoke(null, argument == null ? new object[0] : new object[] { argument });
            }
            catch (TargetInvocationException e) {
                fErrorMessage = e.InnerException != null ? e.InnerException.ToString() : e.ToString();
                return 20;
            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// The managed wrapper for a host object of the given type code (see GetDotNetType), owned
        /// by this manager; null for codes that have no wrapper here.
        /// </summary>
        internal unsafe object WrapScriptObject(short objectType, IntPtr scriptObj) {
            return WrapScriptObject(objectType, (CssObject*)scriptObj);
        }

        internal unsafe object WrapScriptObject(short objectType, CssObject* scriptObj) {
            switch (objectType) {
                case 1001:
                    return new Room(this, (CfnRoom*)scriptObj);
                case 1003:
                    return new RoomObj(this, (CfnRoomObj*)scriptObj);
                case 1019:
                    return new RoomOrderObj(this, (CfnRoomObj*)scriptObj);
                case 1801:
                    return new PPSystem(this, (CffPPSystem*)scriptObj);
                case 5000:
                    return new Catalogue(this, (CcgSSCatalogue*)scriptObj);
                default:
                    return null;
            }
        }
    }
}
