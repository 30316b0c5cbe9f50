namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// Marks a public static method as a script entry point (see ScriptManager.AttributeFromScriptType).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ConnectDatabaseAttribute : Attribute {
    }
}
