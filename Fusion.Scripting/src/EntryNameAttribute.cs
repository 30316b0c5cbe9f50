namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// The name an entry point is listed under. With a culture, it applies to that culture only
    /// (see ScriptManager.GetMethods); one method may carry several.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EntryNameAttribute : Attribute {
        string fName;
        string fCulture;

        public EntryNameAttribute(string name) {
            fName = name;
        }

        public EntryNameAttribute(string culture, string name) {
            fCulture = culture;
            fName = name;
        }

        public string Name {
            get {
                return fName;
            }
        }

        public string Culture {
            get {
                return fCulture;
            }
        }
    }
}
