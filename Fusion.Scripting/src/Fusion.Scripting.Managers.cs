namespace Fusion.Scripting {
public class Room : Fusion.Scripting.RoomBase {
  unsafe internal Room(Fusion.Scripting.ISubscribable subscriber, CfnRoom* scriptObj) : base(subscriber, scriptObj) { }
}
public partial class Manager : System.MarshalByRefObject, System.IDisposable, Fusion.Scripting.ISubscribable {
  protected int fLastError;
  /// <summary>
  /// Maps each native script object pointer to the managed wrapper registered for it. When this
  /// field is null, Subscribe and Unsubscribe do nothing apart from the KeepAlive call.
  /// </summary>
  protected System.Collections.Generic.Dictionary<System.IntPtr, System.IDisposable> fDependencies;
  private void ReleaseManaged() { Cleanup(); }
  /// <summary>
  /// This is the path for disposing false. It runs the same Cleanup as the managed path and then
  /// tells the runtime not to call a finalizer for this object.
  /// </summary>
  private void ReleaseUnmanaged() {
    Cleanup();
    System.GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Holds the return code of the last native catalogue close done in CatalogueManager.Unsubscribe.
  /// </summary>
  public int LastError { get {
    return fLastError;
  } }
  /// <summary>
  /// Registers a wrapper under its native pointer. If the pointer is already present, the first
  /// wrapper stays, the new one is not stored and no error is raised.
  /// </summary>
  public virtual unsafe void Subscribe(System.IDisposable @object, CssObject* scriptObj) {
    if ((fDependencies != null)) {
      var ptr = new System.IntPtr(scriptObj);
      if ((!fDependencies.ContainsKey(ptr))) {
        fDependencies.Add(ptr, @object);
      }
    }
    // GC.KeepAlive keeps this manager reachable until the call returns, so a finalizer cannot run
    // on it part way through. The same call ends many members in this code for that reason.
    System.GC.KeepAlive(this);
  }
  /// <summary>
  /// Drops the entry for the pointer whatever wrapper is passed. The object argument is not
  /// compared against the stored wrapper.
  /// </summary>
  public virtual unsafe void Unsubscribe(System.IDisposable @object, CssObject* scriptObj) {
    if ((fDependencies != null)) {
      var ptr = new System.IntPtr(scriptObj);
      if ((fDependencies.ContainsKey(ptr))) {
        fDependencies.Remove(ptr);
      }
    }
    System.GC.KeepAlive(this);
  }
  /// <summary>
  /// Returning null from InitializeLifetimeService gives the remoting proxy no lease, so a manager
  /// reached across application domains is not released when a lease would expire.
  /// </summary>
  public override object InitializeLifetimeService() {
    return default(object);
  }
  /// <summary>
  /// Disposing true runs the managed release and false runs the unmanaged one. Both call Cleanup.
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
    if (disposing) {
      ReleaseManaged();
    }
    else {
      ReleaseUnmanaged();
    }
  }
  /// <summary>
  /// Disposes through the true path, then asks the runtime not to call a finalizer for this object.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
    System.GC.KeepAlive(this);
  }
}
public partial class Catalogue : Fusion.Scripting.CatalogueBase {
  public static readonly System.DateTime EmptyDateTime;
  int kpsCubeSize;
  int kpsProviderSize;
  int kpsWorldSize;
  double kpsOrigin;
  double kpsCubeViewpointX;
  double kpsCubeViewpointY;
  double kpsCubeViewpointZ;
  double kpsCubeViewAngle;
  double kpsEyePositionOffset;
  public unsafe Catalogue(Fusion.Scripting.ISubscribable subscriber, CcgSSCatalogue* scriptObj) : base(subscriber, scriptObj) { }
  private void ReleaseManaged() { Cleanup(); }
  private void ReleaseUnmanaged() {
    Cleanup();
    System.GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Turns the flag into a storage mode, true to 1 and false to 0. It casts that to
  /// CgrDataBase.eStorageMode and passes it with the native catalogue handle to cgCompactCat. The
  /// native return code is returned unchanged.
  /// </summary>
  public unsafe int Compact([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool UTF8) {
    var storageMode = (UTF8 ? 1 : 0);
    var e = ((Fusion.Scripting.CgrDataBase.eStorageMode)(storageMode));
    var result = Module1.cgCompactCat(Module1.dsq(GetScriptObj()), 0L, e);
    System.GC.KeepAlive(this);
    return result;
  }
  /// <summary>
  /// The release runs inside try, so base.Dispose still runs with the same flag if Cleanup throws.
  /// The exception then reaches the caller after the base cleanup.
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
    if (disposing) {
      try {ReleaseManaged();}
      finally {base.Dispose(true);}
    }
    else {
      try {ReleaseUnmanaged();}
      finally {base.Dispose(false);}
    }
  }
}
/// <summary>
/// A plain mutable triple. Equality compares X, then Y, then Z with Equals and stops at the first
/// component that differs.
/// </summary>
public class XYZ<_T> {
  public _T X;
  public _T Y;
  public _T Z;
  /// <summary>
  /// Both operands are dereferenced, so neither may be null. For value-type components, Equals
  /// boxes its argument on each comparison.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public static bool operator ==(Fusion.Scripting.XYZ<_T> first, Fusion.Scripting.XYZ<_T> second) {
    return ((first.X.Equals(second.X) && first.Y.Equals(second.Y)) && first.Z.Equals(second.Z));
  }
  /// <summary>
  /// Defined as the negation of ==, so the two operators always give opposite results for the same
  /// pair.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public static bool operator !=(Fusion.Scripting.XYZ<_T> first, Fusion.Scripting.XYZ<_T> second) {
    return !(first == second);
  }
}
public partial class RoomObj : Fusion.Scripting.RoomObjBase {
  /// <summary>
  /// Only code in this assembly can wrap a native room object pointer. The subscriber and the
  /// pointer go to RoomObjBase.
  /// </summary>
  unsafe internal RoomObj(Fusion.Scripting.ISubscribable subscriber, CfnRoomObj* scriptObj) : base(subscriber, scriptObj) { }
  private void ReleaseManaged() { Cleanup(); }
  private void ReleaseUnmanaged() {
    Cleanup();
    System.GC.SuppressFinalize(this);
  }
  /// <summary>
  /// Same pattern as Catalogue: the base disposal sits in finally, so it runs even when Cleanup
  /// throws.
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
    if (disposing) {
      try {ReleaseManaged();}
      finally {base.Dispose(true);}
    }
    else {
      try {ReleaseUnmanaged();}
      finally {base.Dispose(false);}
    }
  }
}
public partial class CatalogueManager : Fusion.Scripting.Manager {
  /// <summary>
  /// Both constructors pass IntPtr.Zero as the first base argument. The parameterless one picks
  /// UserFoldersMode.LegacyFolders.
  /// </summary>
  public CatalogueManager(Fusion.Scripting.UserFoldersMode legacyFolders) : base(System.IntPtr.Zero, legacyFolders) { }
  public CatalogueManager() : base(System.IntPtr.Zero, Fusion.Scripting.UserFoldersMode.LegacyFolders) { }
  /// <summary>
  /// Delegates to the four-argument overload, passing false and a null string for its last two
  /// arguments.
  /// </summary>
  public Fusion.Scripting.Catalogue OpenCatalogue(string fileName, System.IO.FileAccess access) {
    return OpenCatalogue(fileName, access, false, default(string));
  }
  /// <summary>
  /// Defaults to read-only access.
  /// </summary>
  public Fusion.Scripting.Catalogue OpenCatalogue(string fileName) {
    return OpenCatalogue(fileName, System.IO.FileAccess.Read);
  }
  /// <summary>
  /// Closing goes through Dispose, so the catalogue's own Dispose chain does the release. A null
  /// catalogue is ignored.
  /// </summary>
  public void CloseCatalogue(Fusion.Scripting.Catalogue catalogue) {
    if ((catalogue != null)) {
      catalogue.Dispose();
    }
    System.GC.KeepAlive(this);
  }
  /// <summary>
  /// Calls the native close directly on the catalogue's handle without disposing the wrapper, and
  /// the native return code is discarded. The catalogue must not be null, because GetScriptObj is
  /// called on it.
  /// </summary>
  public unsafe void ForceCloseCatalogue(Fusion.Scripting.Catalogue catalogue) {
    Module1.cgCloseCat(Module1.dsq(catalogue.GetScriptObj()), 0L);
    System.GC.KeepAlive(this);
  }
  /// <summary>
  /// Extends the base removal by closing catalogues. When the pointer is registered and the object
  /// is a Catalogue, cgCloseCat runs on its handle and the result goes to fLastError. Other object
  /// types are only removed and leave fLastError unchanged.
  /// </summary>
  public override unsafe void Unsubscribe(System.IDisposable @object, CssObject* scriptObj) {
    if ((fDependencies != null)) {
      var ptr = new System.IntPtr(scriptObj);
      if ((fDependencies.ContainsKey(ptr))) {
        var catalogue = @object as Fusion.Scripting.Catalogue;
        if ((catalogue != null)) {
          int retVal = 0;
          var cat = catalogue.GetScriptObj();
          // When the native handle is null, the close is skipped and fLastError is set to 0.
          if ((cat != null)) {
            retVal = Module1.cgCloseCat(Module1.dsq(cat), 0L);
          }
          fLastError = retVal;
        }
        fDependencies.Remove(ptr);
      }
    }
    System.GC.KeepAlive(this);
  }
}
}
/// <summary>
/// Size=24 fixes the managed size at 24 bytes regardless of the single declared field. Changing the
/// fields does not change that size while the attribute stays.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
[System.Runtime.CompilerServices.UnsafeValueType()]
[System.Runtime.CompilerServices.NativeCppClass()]
internal struct CfuGUID {
private long data;
/// <summary>
/// Copy construction is handed to the native routine and is skipped when the destination is null.
/// The source pointer is not checked.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public static unsafe void CopyConstruct(CfuGUID* destination, CfuGUID* source) {
  if ((destination != null)) {
    Module1.dsn(destination, source);
  }
}[System.Runtime.CompilerServices.SpecialName]
public static unsafe void Destruct(CfuGUID* target) {
  Module1.dso(target);
}
}
/// <summary>
/// The layout is fixed at 40 bytes by the attribute. Destruction goes through the native routine
/// with the same pointer.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
[System.Runtime.CompilerServices.NativeCppClass()]
[System.Runtime.CompilerServices.UnsafeValueType()]
internal struct CfuFileSpec {
private long data;
[System.Runtime.CompilerServices.SpecialName]
public static unsafe void Destruct(CfuFileSpec* target) {
  Module1.dsu(target);
}
}
namespace Fusion.Scripting {
/// <summary>
/// Stores only the native system pointer, the category and a position. A Panel builds nothing
/// native itself, so creating one is cheap.
/// </summary>
public class Panel {
  unsafe private CffPPSystem* fSystem;
  Fusion.Scripting.Category fCategory;
  int fIndex;
  unsafe internal Panel(CffPPSystem* ppSystem, Fusion.Scripting.Category category, int index) {
    fSystem = ppSystem;
    fCategory = category;
    fIndex = index;
  }
  public int Index { get {
    return fIndex;
  } }
  public Fusion.Scripting.Category Category { get {
    return fCategory;
  } }
  /// <summary>
  /// Each read builds a new CustomButtonCollection bound to this panel. Keep the result in a local
  /// when looping over buttons.
  /// </summary>
  public unsafe Fusion.Scripting.CustomButtonCollection Buttons { get {
    return new Fusion.Scripting.CustomButtonCollection(fSystem, this);
  } }
}
public partial class PanelCollection : System.Collections.Generic.IEnumerable<Fusion.Scripting.Panel> {
  unsafe private CffPPSystem* fSystem;
  Fusion.Scripting.Category fCategory;
  /// <summary>
  /// Each call starts a new, independent enumerator over the same system and category.
  /// </summary>
  public virtual unsafe System.Collections.Generic.IEnumerator<Fusion.Scripting.Panel> GetEnumerator() {
    return new Fusion.Scripting.PanelCollection.PanelEnumerator(fSystem, fCategory);
  }
  public virtual System.Collections.IEnumerator GetEnumeratorAsObject() {
    return GetEnumerator();
  }
  /// <summary>
  /// The non-generic IEnumerable path goes through GetEnumeratorAsObject. An override of that
  /// method therefore changes what non-generic enumeration sees.
  /// </summary>
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumeratorAsObject();
  }
  /// <summary>
  /// Valid indexes run from 0 to Count - 1. With Count 3, indexes 0, 1 and 2 return a new Panel,
  /// while 3 or -1 throw ArgumentOutOfRangeException.
  /// </summary>
  public unsafe Fusion.Scripting.Panel this[int index] { get {
    if (((index >= 0) && (index <= (Count - 1)))) {
      System.GC.KeepAlive(this);
      return new Fusion.Scripting.Panel(fSystem, fCategory, index);
    }
    throw new System.ArgumentOutOfRangeException("Invalid index " + index);
  } }
  unsafe internal PanelCollection(CffPPSystem* ppSystem, Fusion.Scripting.Category category) {
    fSystem = ppSystem;
    fCategory = category;
  }
  public partial class PanelEnumerator : System.Collections.Generic.IEnumerator<Fusion.Scripting.Panel> {
    unsafe private CffPPSystem* fSystem;
    Fusion.Scripting.Category fCategory;
    int fPos;
    /// <summary>
    /// Panel count that MoveNext compares the position against, as an unsigned value.
    /// </summary>
    ulong fItems;
    private void ReleaseManaged() { }
    /// <summary>
    /// Does no range check and builds a new Panel from the current fPos on every read.
    /// </summary>
    public virtual unsafe Fusion.Scripting.Panel Current { get {
      return new Fusion.Scripting.Panel(fSystem, fCategory, fPos);
    } }
    unsafe object System.Collections.IEnumerator.Current { get {
      return new Fusion.Scripting.Panel(fSystem, fCategory, fPos);
    } }
    /// <summary>
    /// Advances first and then tests. After Reset sets fPos to -1, the first MoveNext yields index
    /// 0. With fItems 2, successive calls give 0 true, 1 true, then 2 false. The cast through long
    /// to ulong turns a negative fPos into a very large value, so the test is false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool MoveNext() {
      fPos = (fPos + 1);
      return ((ulong)(long)fPos < fItems);
    }
    public virtual void Reset() {
      fPos = -1;
    }
    /// <summary>
    /// There is nothing to release: the managed path calls an empty ReleaseManaged, and the false
    /// path does nothing.
    /// </summary>
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        ReleaseManaged();
      }
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
      System.GC.KeepAlive(this);
    }
  }
}
public class DLTEventArgs : Fusion.Scripting.MenuEventArgs {
  Fusion.Scripting.DLTEntry fEntry;
  int fColourTypeID;
  int fColourID;
  /// <summary>
  /// Stores the entry and the two colour identifiers as given, without validation.
  /// </summary>
  public DLTEventArgs(Fusion.Scripting.DLTEntry entry, int colourType, int colourID) {
    fEntry = entry;
    fColourTypeID = colourType;
    fColourID = colourID;
  }
  public Fusion.Scripting.DLTEntry DLTEntry { get {
    return fEntry;
  } }
  public int ColourTypeID { get {
    return fColourTypeID;
  } }
  public int ColourID { get {
    return fColourID;
  } }
}
public partial class FusionSystem : Fusion.Scripting.FusionSystemBase {
  /// <summary>
  /// Calls the base's parameterless constructor. The internal overload instead binds a subscriber
  /// and a native system pointer.
  /// </summary>
  public FusionSystem() { }
  unsafe internal FusionSystem(Fusion.Scripting.ISubscribable subscriber, CssSystem* scriptObj) : base(subscriber, scriptObj) { }
  private void ReleaseManaged() { Cleanup(); }
  private void ReleaseUnmanaged() {
    Cleanup();
    System.GC.SuppressFinalize(this);
  }
  /// <summary>
  /// StackTrace(1, true) skips this getter's own frame, so frame 0 is its caller. The result is the
  /// file location of the assembly that declares the calling method, or null when no frames remain.
  /// The value depends on the caller, not on this object.
  /// </summary>
  public string ScriptFileSpec { get {
    string buffer = default(string);
    var stackTrace = (new System.Diagnostics.StackTrace(1, true).GetFrames());
    if ((stackTrace.Length > 0)) {
      buffer = stackTrace[0].GetMethod().DeclaringType.Assembly.Location;
    }
    System.GC.KeepAlive(this);
    return buffer;
  } }
  public Fusion.Scripting.UserFoldersMode UserFoldersMode { get {
    // The native integer is cast to UserFoldersMode without checking that it names a defined
    // member.
    var foldersMode = Module1.utGetUserFoldersMode();
    System.GC.KeepAlive(this);
    return ((Fusion.Scripting.UserFoldersMode)(foldersMode));
  } }
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
    if (disposing) {
      try {ReleaseManaged();}
      finally {base.Dispose(true);}
    }
    else {
      try {ReleaseUnmanaged();}
      finally {base.Dispose(false);}
    }
  }
}
public class FileSystem {
  /// <summary>
  /// Both paths pass through GetFullPath first. Two spellings of one location, such as a relative
  /// and an absolute form, then compare equal and no copy is made. Otherwise the target is
  /// overwritten. The method returns true whenever it returns; copy failures surface as exceptions.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool DuplicateFile(string fromSpec, string toSpec) {
    string fromBuffer;
    string toBuffer;
    fromBuffer = System.IO.Path.GetFullPath(fromSpec);
    toBuffer = System.IO.Path.GetFullPath(toSpec);
    if ((fromBuffer != toBuffer)) {
      System.IO.File.Copy(fromBuffer, toBuffer, true);
    }
    return true;
  }
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool FileExists(string theFileSpec) {
    // File.Exists returns false rather than throwing for null, malformed or inaccessible paths.
    bool exists = System.IO.File.Exists(theFileSpec);
    System.GC.KeepAlive(this);
    return exists;
  }
  /// <summary>
  /// Any exception from File.Delete gives false. File.Delete does not throw for a file that is
  /// already absent, so a missing file also gives true.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool DeleteFile(string theFileSpec) {
    bool result = true;
    try {
      System.IO.File.Delete(theFileSpec);
    }
    catch (System.Exception) {
      result = false;
    }
    return result;
  }
  /// <summary>
  /// The argument is cut down with GetDirectoryName before listing, so the folder listed is the
  /// parent of the last path segment. C:\Data\Scripts\ lists C:\Data\Scripts, while C:\Data\Scripts
  /// lists C:\Data. Every directory method below applies the same cut.
  /// </summary>
  public System.Collections.Generic.IEnumerable<string> GetFileList(string directory) {
    int index = default(int);
    string[] files;
    var paths = new System.Collections.Generic.List<string>();
    files = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(directory));
    index = 0;
    // The guard keeps an empty listing from reading files[0], and the result is then an empty
    // list.
    if ((0 < files.Length)) {
      do {
        paths.Add(files[index]);
        index = (index + 1);
      }
      while (index < files.Length);
    }
    return paths;
  }
  /// <summary>
  /// Creates any missing parent folders along the path, and an existing folder is not an error.
  /// Returns true whenever it returns.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool CreateDirectory(string directory) {
    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(directory));
    return true;
  }
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool DirectoryExist(string directory) {
    // A root path has no parent, so GetDirectoryName gives null and Directory.Exists returns
    // false.
    bool exists = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(directory));
    System.GC.KeepAlive(this);
    return exists;
  }
  /// <summary>
  /// Directory.Delete without the recursive flag throws IOException on a folder that is not empty,
  /// so only empty folders are removed. Returns true otherwise.
  /// </summary>
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public bool DeleteDirectory(string directory) {
    System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(directory));
    return true;
  }
  /// <summary>
  /// Same pattern as GetFileList, but over the subfolders of the cut-down path. Only direct
  /// children are returned.
  /// </summary>
  public System.Collections.Generic.IEnumerable<string> GetDirectoryList(string directory) {
    int index = default(int);
    string[] directories;
    var paths = new System.Collections.Generic.List<string>();
    directories = System.IO.Directory.GetDirectories(System.IO.Path.GetDirectoryName(directory));
    index = 0;
    if ((0 < directories.Length)) {
      do {
        paths.Add(directories[index]);
        index = (index + 1);
      }
      while (index < directories.Length);
    }
    return paths;
  }
}
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClass()]
internal struct CulReal {
private double value;
/// <summary>
/// Copies the eight bytes as one double when the destination is not null.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public static unsafe void CopyConstruct(CulReal* destination, CulReal* source) {
  if ((destination != null)) {
    *(double*)destination = *(double*)source;
  }
}
}
namespace Fusion.Scripting {
internal partial class ScriptManager : Fusion.Scripting.Manager {
  /// <summary>
  /// Text of the last ReflectionTypeLoadException caught in CountMethods or GetMethods, with each
  /// loader exception appended. GetErrorMessage returns it for codes 20 and 60.
  /// </summary>
  private string fErrorMessage;
  /// <summary>
  /// Hooks OnAssemblyResolve to both the reflection-only and the normal resolve events of the
  /// current domain. If anything throws before constructed becomes true, the finally block disposes
  /// the base before the exception leaves the constructor.
  /// </summary>
  public ScriptManager(System.IntPtr memInfo) : base(memInfo, Fusion.Scripting.UserFoldersMode.LegacyFolders) {
    var constructed = false;
    try {
      fErrorMessage = string.Empty;
      var reflectionDomain = System.AppDomain.CurrentDomain;
      System.ResolveEventHandler resolveHandler;
      var reflectionHandler = new System.ResolveEventHandler(OnAssemblyResolve);
      reflectionDomain.ReflectionOnlyAssemblyResolve += reflectionHandler;
      var currentDomain = System.AppDomain.CurrentDomain;
      resolveHandler = new System.ResolveEventHandler(OnAssemblyResolve);
      currentDomain.AssemblyResolve += resolveHandler;
      System.GC.KeepAlive(this);
      constructed = true;
    }
    finally {if (!constructed) {
      base.Dispose(true);
    }}
  }
  /// <summary>
  /// Turns an error code into text. Codes 7 and 61 to 63 have fixed messages, 20 returns
  /// fErrorMessage alone, 60 adds a prefix to it, and any other code gives an empty string.
  /// </summary>
  public string GetErrorMessage(int err) {
    string result;
    switch (err) {
      case 7:
      result = "Script entry point should take one parameter, which is a recognised top-level object";
      break;
      case 20:
      result = fErrorMessage;
      break;
      case 60:
      result = "Unable to load assembly: " + fErrorMessage;
      break;
      case 61:
      result = "No suitable public static main method is defined";
      break;
      case 62:
      result = "Main method has the wrong parameters";
      break;
      case 63:
      result = "Main method does not exist with this entry point";
      break;
      default:
      result = "";
      break;
    }
    return result;
  }
  /// <summary>
  /// Counts types, not methods: the inner loop breaks on the first method carrying the entry
  /// attribute, so a type with three tagged methods adds 1. A null assembly gives 0.
  /// </summary>
  public ulong CountMethods(string scriptFile, Fusion.Scripting.essEntryPoint scriptType) {
    int loaderIndex = default(int);
    System.Exception[] loaderExceptions = default(System.Exception[]);
    ulong count = 0uL;
    System.Reflection.Assembly assembly = LoadAssembly(scriptFile);
    if ((null != assembly)) {
      System.Type attributeType = AttributeFromScriptType(scriptType);
      try {
        foreach (var t in GetLoadableTypes(assembly)) {
          var methods = t.GetMethods();
          int methodIndex = default(int);
          methodIndex = 0;
          if ((methodIndex < methods.Length)) {
            do {
              if (methods[methodIndex].IsDefined(attributeType, false)) {
                count = (count + 1uL);
                break;
              }
              methodIndex = (methodIndex + 1);
            }
            while (methodIndex < methods.Length);
          }
        }
      }
      catch (System.Reflection.ReflectionTypeLoadException e) {
        // On a type load failure, the count is reset to 0 and the error text collects the
        // exception followed by each loader exception in order.
        count = 0uL;
        fErrorMessage = e.ToString();
        loaderExceptions = e.LoaderExceptions;
        loaderIndex = 0;
        if ((0 < loaderExceptions.Length)) {
          do {
            var loaderMessage = loaderExceptions[loaderIndex].ToString();
            fErrorMessage += loaderMessage;
            loaderIndex = (loaderIndex + 1);
          }
          while (loaderIndex < loaderExceptions.Length);
        }
      }
    }
    System.GC.KeepAlive(this);
    return count;
  }
  /// <summary>
  /// Returns three parallel lists indexed alike: [0] holds type names, [1] entry names, and [2] the
  /// first parameter's type name, or an empty string for a method without parameters. As in
  /// CountMethods, only the first tagged method of each type counts. The result is null when the
  /// assembly does not load or a type load exception is caught.
  /// </summary>
  public System.Collections.Generic.List<string>[] GetMethods(string scriptFile, Fusion.Scripting.essEntryPoint scriptType, string culture) {
    System.Exception[] loaderExceptions = default(System.Exception[]);
    Fusion.Scripting.EntryNameAttribute attr = default(Fusion.Scripting.EntryNameAttribute);
    string firstParameterType = default(string);
    System.Reflection.ParameterInfo[] param = default(System.Reflection.ParameterInfo[]);
    System.Collections.Generic.List<string>[] retVal = default(System.Collections.Generic.List<string>[]);
    System.Reflection.ReflectionTypeLoadException loadException = default(System.Reflection.ReflectionTypeLoadException);
    var assembly = LoadAssembly(scriptFile);
    var entryNames = new System.Collections.Generic.List<string>();
    var typeNames = new System.Collections.Generic.List<string>();
    var parameterType = new System.Collections.Generic.List<string>();
    if ((null != assembly)) {
      System.Type attributeType = AttributeFromScriptType(scriptType);
      try {
        foreach (var t in GetLoadableTypes(assembly)) {
          System.Reflection.MethodInfo[] methods = t.GetMethods();
          int methodIndex = default(int);
          methodIndex = 0;
          if ((methodIndex < methods.Length)) {
            do {
              var method = methods[methodIndex];
              if (method.IsDefined(attributeType, false)) {
                // The entry name starts as the type name. An EntryNameAttribute without a culture
                // replaces it only while no culture match has been found, and one whose Culture
                // equals the requested culture always replaces it. With Open (no culture) and
                // Ouvrir (fr) and culture fr, the result is Ouvrir in either attribute order; with
                // culture de it is Open.
                var entryName = t.Name;
                var haveCultureAttr = false;
                var nameAttributes = method.GetCustomAttributes(typeof(Fusion.Scripting.EntryNameAttribute), false);
                int attributeIndex = default(int);
                attributeIndex = 0;
                if ((attributeIndex < nameAttributes.Length)) {
                  do {
                    attr = ((Fusion.Scripting.EntryNameAttribute)(nameAttributes[attributeIndex]));
                    if (((!haveCultureAttr && (default(string) == attr.Culture)))) {
                      entryName = attr.Name;
                    }
                    if (((default(string) != attr.Culture) && (culture == attr.Culture))) {
                      entryName = attr.Name;
                      haveCultureAttr = true;
                    }
                    attributeIndex = (attributeIndex + 1);
                  }
                  while (attributeIndex < nameAttributes.Length);
                }
                firstParameterType = string.Empty;
                param = method.GetParameters();
                if ((param.Length > 0)) {
                  firstParameterType = param[0].ParameterType.Name;
                }
                typeNames.Add(t.Name);
                entryNames.Add(entryName);
                parameterType.Add(firstParameterType);
                break;
              }
              methodIndex = (methodIndex + 1);
            }
            while (methodIndex < methods.Length);
          }
        }
        // The array is built only after every type has been scanned, so a caught exception leaves
        // retVal null.
        retVal = new System.Collections.Generic.List<string>[3];
        retVal[0] = typeNames;
        retVal[1] = entryNames;
        retVal[2] = parameterType;
      }
      catch (System.Reflection.ReflectionTypeLoadException e) {
        loadException = e;
        fErrorMessage = loadException.ToString();
        loaderExceptions = loadException.LoaderExceptions;
        int loaderIndex = default(int);
        loaderIndex = 0;
        if ((loaderIndex < loaderExceptions.Length)) {
          do {
            var loaderMessage = loaderExceptions[loaderIndex].ToString();
            fErrorMessage += loaderMessage;
            loaderIndex = (loaderIndex + 1);
          }
          while (loaderIndex < loaderExceptions.Length);
        }
      }
    }
    System.GC.KeepAlive(this);
    return retVal;
  }
  public System.AppDomain GetDomain() {
    var domain = System.AppDomain.CurrentDomain;
    System.GC.KeepAlive(this);
    return domain;
  }
  /// <summary>
  /// Classifies a method by the exact type of its first parameter: PPSystem gives 1801, Room 1001
  /// and Catalogue 5000. No parameters or any other type gives 0. GetDotNetType maps these same
  /// codes back to those types.
  /// </summary>
  private short GetMethodType(System.Reflection.MethodInfo method) {
    short methodType = default(short);
    System.Reflection.ParameterInfo[] param = default(System.Reflection.ParameterInfo[]);
    System.Type parameterType = default(System.Type);
    methodType = 0;
    param = method.GetParameters();
    if ((param.Length > 0)) {
      parameterType = param[0].ParameterType;
      if ((typeof(Fusion.Scripting.PPSystem) == parameterType)) {
        methodType = 1801;
      }
      else if ((typeof(Fusion.Scripting.Room) == parameterType)) {
        methodType = 1001;
      }
      else {
        var isCatalogue = (typeof(Fusion.Scripting.Catalogue) == parameterType);
        short catalogueType;
        if (isCatalogue) {
          catalogueType = 5000;
        }
        else {
          catalogueType = methodType;
        }
        methodType = catalogueType;
      }
    }
    System.GC.KeepAlive(this);
    return methodType;
  }
  /// <summary>
  /// Maps an object type code to a .NET type, and unknown codes give object. Codes 4 and 302 both
  /// map to string.
  /// </summary>
  private System.Type GetDotNetType(short objectType) {
    System.Type resultType = default(System.Type);
    resultType = typeof(object);
    switch (objectType) {
      case 1001:
      resultType = typeof(Fusion.Scripting.Room);
      break;
      case 2:
      resultType = typeof(int);
      break;
      case 4:
      resultType = typeof(string);
      break;
      case 5:
      resultType = typeof(object[]);
      break;
      case 302:
      resultType = typeof(string);
      break;
      case 200:
      resultType = typeof(Fusion.Scripting.LSection);
      break;
      case 1019:
      resultType = typeof(Fusion.Scripting.RoomOrderObj);
      break;
      case 1003:
      resultType = typeof(Fusion.Scripting.RoomObj);
      break;
      case 1801:
      resultType = typeof(Fusion.Scripting.PPSystem);
      break;
      case 5000:
      resultType = typeof(Fusion.Scripting.Catalogue);
      break;
      case 6000:
      resultType = typeof(Fusion.Scripting.ConnectDatabase);
      break;
      default:
      break;
    }
    System.GC.KeepAlive(this);
    return resultType;
  }
  /// <summary>
  /// Scans the public static methods of objectType for one with attributeType whose parameters
  /// equal methodTypes position by position, and takes the first match. err must point to an
  /// initialised int. A tagged method with the right count but a type mismatch sets 62; if nothing
  /// matches and err is still 0, it becomes 63. Tagged methods with a different parameter count set
  /// nothing.
  /// </summary>
  unsafe private System.Reflection.MethodInfo GetMainMethod(System.Type objectType, System.Type attributeType, int* err, params System.Type[] methodTypes) {
    int parameterIndex = default(int);
    System.Reflection.ParameterInfo[] paramList = default(System.Reflection.ParameterInfo[]);
    int methodIndex = default(int);
    System.Reflection.MethodInfo method = default(System.Reflection.MethodInfo);
    System.Reflection.MethodInfo[] methodArr = default(System.Reflection.MethodInfo[]);
    System.Reflection.MethodInfo retVal = null;
    methodArr = objectType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
    methodIndex = 0;
    if ((methodIndex < methodArr.Length)) {
      do {
        method = methodArr[methodIndex];
        if (method.IsDefined(attributeType, false)) {
          paramList = method.GetParameters();
          int paramCount = paramList.Length;
          if ((paramCount == methodTypes.Length)) {
            bool matches = true;
            parameterIndex = 0;
            while (parameterIndex < paramCount) {
              // A parameter of an enum type passes where typeof(int) is requested, while a long
              // parameter against int fails.
              var intEnum = (paramList[parameterIndex].ParameterType.IsEnum && (typeof(int) == methodTypes[parameterIndex]));
              if (((paramList[parameterIndex].ParameterType != methodTypes[parameterIndex]) && !intEnum)) {
                matches = false;
                break;
              }
              parameterIndex = (parameterIndex + 1);
            }
            if (matches) {
              retVal = method;
              break;
            }
            *(err) = 62;
          }
        }
        methodIndex = (methodIndex + 1);
      }
      while (methodIndex < methodArr.Length);
    }
    if ((((null == retVal) && (0 == *(err))))) {
      *(err) = 63;
    }
    System.GC.KeepAlive(this);
    return retVal;
  }
  /// <summary>
  /// Returns every type when the assembly loads fully. On ReflectionTypeLoadException, e.Types
  /// holds null for each type that failed and only the non-null entries are kept, so callers scan
  /// just what did load.
  /// </summary>
  private System.Collections.Generic.IEnumerable<System.Type> GetLoadableTypes(System.Reflection.Assembly assembly) {
    int typeIndex = default(int);
    System.Type[] types = default(System.Type[]);
    System.Collections.Generic.IEnumerable<System.Type> retVal = default(System.Collections.Generic.IEnumerable<System.Type>);
    System.Type type = default(System.Type);
    System.Collections.Generic.List<System.Type> loadedTypes = default(System.Collections.Generic.List<System.Type>);
    retVal = default(System.Collections.Generic.IEnumerable<System.Type>);
    try {
      retVal = assembly.GetTypes();
    }
    catch (System.Reflection.ReflectionTypeLoadException e) {
      loadedTypes = new System.Collections.Generic.List<System.Type>(e.Types.Length);
      types = e.Types;
      typeIndex = 0;
      if ((0 < types.Length)) {
        do {
          type = types[typeIndex];
          if ((type != default(System.Type))) {
            loadedTypes.Add(type);
          }
          typeIndex = (typeIndex + 1);
        }
        while (typeIndex < types.Length);
      }
      retVal = loadedTypes;
    }
    System.GC.KeepAlive(this);
    return retVal;
  }
  /// <summary>
  /// Maps each entry point kind to the attribute that marks its methods. esrPPData and any unlisted
  /// value return null, and IsDefined throws ArgumentNullException when CountMethods or GetMethods
  /// pass that null on.
  /// </summary>
  private System.Type AttributeFromScriptType(Fusion.Scripting.essEntryPoint scriptType) {
    System.Type scriptAttribute = null;
    switch (scriptType) {
      case Fusion.Scripting.essEntryPoint.esrMain:
      scriptAttribute = typeof(Fusion.Scripting.MainAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrReportSection:
      scriptAttribute = typeof(Fusion.Scripting.ReportSectionAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrExtra:
      scriptAttribute = typeof(Fusion.Scripting.ModifierAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrInfobar:
      scriptAttribute = typeof(Fusion.Scripting.InfobarAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrCreateRoom:
      scriptAttribute = typeof(Fusion.Scripting.OpenCreateRoomAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrCloseRoom:
      scriptAttribute = typeof(Fusion.Scripting.ClosingRoomAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrDuplicateRoom:
      scriptAttribute = typeof(Fusion.Scripting.DuplicateRoomAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrTableGenerate:
      scriptAttribute = typeof(Fusion.Scripting.GenerateOrderAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrReportSectionBackgroundSafe:
      scriptAttribute = typeof(Fusion.Scripting.ReportBackgroundSafeAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrConnectToDatabase:
      scriptAttribute = typeof(Fusion.Scripting.ConnectDatabaseAttribute);
      break;
      case Fusion.Scripting.essEntryPoint.esrPPData:
      break;
      case Fusion.Scripting.essEntryPoint.esrMainWithArgs:
      scriptAttribute = typeof(Fusion.Scripting.MainWithArgsAttribute);
      break;
    }
    System.GC.KeepAlive(this);
    return scriptAttribute;
  }
  /// <summary>
  /// Resolves in two stages. First, both names have their Version=...,  portion removed by the
  /// regex, so a request for this assembly under any version number returns this assembly.
  /// Otherwise every file in the requesting assembly's folder is probed, and the first whose full
  /// name, version included, equals the request is returned. The result is null when there is no
  /// requesting assembly or no file matches.
  /// </summary>
  private System.Reflection.Assembly OnAssemblyResolve(object sender, System.ResolveEventArgs args) {
    int fileIndex = default(int);
    string[] arrayFileList = default(string[]);
    string fileName = default(string);
    System.Reflection.Assembly assemblyLoaded = default(System.Reflection.Assembly);
    System.Reflection.Assembly assembly = default(System.Reflection.Assembly);
    System.Reflection.Assembly retAssembly = null;
    string regexPattern = "Version=\\d+\\.\\d+\\.\\d+\\.\\d+\\,";
    assembly = this.GetType().Assembly;
    string currAssemblyFullName;
    bool isAssembly;
    string argAssemblyFullName;
    string requestedName;
    currAssemblyFullName = System.Text.RegularExpressions.Regex.Replace(assembly.FullName, regexPattern, string.Empty);
    argAssemblyFullName = System.Text.RegularExpressions.Regex.Replace(args.Name, regexPattern, string.Empty);
    if ((currAssemblyFullName == argAssemblyFullName)) {
      retAssembly = assembly;
    }
    else if ((null != args.RequestingAssembly)) {
      arrayFileList = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(args.RequestingAssembly.Location));
      fileIndex = 0;
      if ((fileIndex < arrayFileList.Length)) {
        do {
          fileName = arrayFileList[fileIndex];
          try {
            // GetAssemblyName throws BadImageFormatException for files that are not managed
            // assemblies, which marks them to be skipped without loading.
            System.Reflection.AssemblyName.GetAssemblyName(fileName);
            isAssembly = true;
          }
          catch (System.BadImageFormatException) {
            isAssembly = false;
          }
          if (isAssembly) {
            // Each probed assembly is loaded with LoadFile before its name is compared. Assemblies
            // cannot be unloaded from a domain, so candidates that do not match also stay loaded.
            assemblyLoaded = System.Reflection.Assembly.LoadFile(fileName);
            var candidateName = assemblyLoaded.GetName();
            requestedName = args.Name;
            if ((candidateName.FullName == requestedName)) {
              retAssembly = assemblyLoaded;
              break;
            }
          }
          fileIndex = (fileIndex + 1);
        }
        while (fileIndex < arrayFileList.Length);
      }
    }
    System.GC.KeepAlive(this);
    return retAssembly;
  }
}
}
namespace Json {
  /// <summary>
  /// Layout fixed at 40 bytes. Destruction goes to a native routine through the pointer.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=40)]
  [System.Runtime.CompilerServices.NativeCppClass()]
  internal struct Value {
  private long data;
  [System.Runtime.CompilerServices.SpecialName]
  public static unsafe void Destruct(Value* target) {
    Module1.dxh(target);
  }
  }
}
