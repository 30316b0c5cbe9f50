/*
 * Generic dialog window that hosts any DialogContent, sizes itself to fixed values or to its
 * content, and can remember where it was placed. WindowPlacementSaver keeps Win32 window
 * placements in a LayoutData.xml file in each assembly's UI config folder, one entry per content
 * key. The layout for an assembly is read from disk once, cached by assembly GUID, and rewritten
 * whole on each save. The dialog restores placement in OnSourceInitialized, once a window handle
 * exists and before it is shown, and saves it in OnClosing; both steps are skipped when there is
 * no content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Helpers;

namespace Common.UI.Windows
{
    /// <summary>
    /// Interaction logic for WindowDialog.xaml
    /// </summary>
    public partial class WindowDialog : Window
    {
        public WindowDialog()
        {
            // Set before InitializeComponent so bindings format dates and numbers with the current
            // culture rather than WPF's default en-US.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
            InitializeComponent();            
            // Bindings in the layout resolve against this window, for example to DialogContent.
            LayoutRoot.DataContext = this;
            RememberWindowBounds = true; // by default!
            this.Icon = global::Common.Utils.ChromeHelper.GetAssemblyIcon(Application.Current.GetType().Assembly);
        }

        public bool RememberWindowBounds { get; set; }

        /// <summary>
        /// Besides being displayed, the content's key and assembly select which saved placement
        /// applies.
        /// </summary>
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register("DialogContent", typeof(object), typeof(WindowDialog), new UIPropertyMetadata(null));

        public object DialogContent
        {
            get { return  GetValue(DialogContentProperty); }
            set {  SetValue(DialogContentProperty, value); }
        }

        /// <summary>
        /// Runs after the window handle exists, which SetWindowPlacement needs, and before the
        /// window appears.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (RememberWindowBounds)
            {
                // Without content there is no key, so the window keeps its default placement.
                if (DialogContent == null) return;
                WindowPlacementSaver.RestoreWindowPlacement(AssemblyTools.GetObjectKey(DialogContent), DialogContent.GetType().Assembly, this);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Placement is saved after the Closing event is raised, even if a handler set
            // e.Cancel.
            base.OnClosing(e);

            if (RememberWindowBounds)
            {
                if (DialogContent == null) return;
                WindowPlacementSaver.SaveWindowPlacement(AssemblyTools.GetObjectKey(DialogContent), DialogContent.GetType().Assembly, this);
            }
        }

        /// <summary>
        /// A null dimension is sized to content; e.g. SetSize(null, 300, true) gives
        /// SizeToContent.Width and a fixed height of 300.
        /// </summary>
        public void SetSize(int? width, int? height, bool canResize)
        {
            // canResize true leaves ResizeMode unchanged instead of forcing resize on.
            if (!canResize)
                this.ResizeMode = System.Windows.ResizeMode.NoResize;

            // Explicit Width or Height set below are honoured only for a dimension that
            // SizeToContent does not cover.
            this.SizeToContent = System.Windows.SizeToContent.Manual;

            if (!width.HasValue && !height.HasValue)
            {
                this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            else if (!width.HasValue)
            {
                this.SizeToContent = System.Windows.SizeToContent.Width;
                this.Height = height.Value;
            }
            else if (!height.HasValue)
            {
                this.SizeToContent = System.Windows.SizeToContent.Height;
                this.Width = width.Value;
            }
            else
            {
                this.SizeToContent = System.Windows.SizeToContent.Manual;
                this.Width = width.Value;
                this.Height = height.Value;          
               }
        }
    }

    /// <summary>
    /// Caption text for each standard dialog button, one property per button.
    /// </summary>
    public class ButtonTranslations
    {
        public string Yes { get; set; }
        public string No { get; set; }
        public string YesToAll { get; set; }
        public string NoToAll { get; set; }
        public string Cancel { get; set; }
        public string Close { get; set; }
        public string CopyDetails { get; set; }
    }

    public class WindowPlacementSaver
    {
        /// <summary>
        /// One LayoutData per assembly GUID, loaded on first use and kept for the process lifetime;
        /// all windows of an assembly share that instance.
        /// </summary>
        private static Dictionary<Guid, LayoutData> s_loadedLayoutData = new Dictionary<Guid, LayoutData>();

        private static string GetLayoutDataFilePath(Assembly asm)
        {
            return System.IO.Path.Combine(IOHelper.GetUIConfigFolder(asm), "LayoutData.xml");
        }

        public static void SaveWindowPlacement(string key, Assembly assembly, Window window)
        {
            // Persist window placement details to application settings
            WinApiStuff.WINDOWPLACEMENT placement;
            // Reads the window's current placement from its handle; the API's return value is not
            // checked.
            WinApiStuff.GetWindowPlacement(new System.Windows.Interop.WindowInteropHelper(window).Handle, out placement);

            // Save placement
            SaveWindowPlacementPrivate(key, assembly, placement);
        }

        public static void RestoreWindowPlacement(string key, Assembly assembly, Window window)
        {
            // Restoring is best effort: any failure, such as a duplicate key or an unreadable
            // file, leaves the window where it is.
            try
            {
                //Retrieve window placement data
                var placement = GetWindowPlacement(key, assembly);

                // No saved entry for this key means the window keeps its default position.
                if (placement == null) return;

                WinApiStuff.WINDOWPLACEMENT wp = placement.WindowPlacementStruct;
                // SetWindowPlacement needs length set to the struct size; flags are cleared so
                // stored flags are not reapplied.
                wp.length = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApiStuff.WINDOWPLACEMENT));
                wp.flags = 0;
                // A dialog that was saved minimized reopens in its normal state instead of
                // minimized.
                wp.showCmd = (wp.showCmd == WinApiStuff.SW_SHOWMINIMIZED ? WinApiStuff.SW_SHOWNORMAL : wp.showCmd);

                WinApiStuff.SetWindowPlacement(new System.Windows.Interop.WindowInteropHelper(window).Handle, ref wp);
                var error = WinApiStuff.GetLastErrorMessage();                
            }
            catch
            {
            }
        }

        private static WindowPlacement GetWindowPlacement(string key, Assembly asm)
        {
            var layoutData = GetLayoutData(asm);
            if (layoutData == null) return null;
            // Keys stay unique because saving replaces an existing entry; SingleOrDefault would
            // throw on a duplicate.
            return layoutData.WindowPlacements.SingleOrDefault(o => o.Key == key);
        }

        private static void SaveWindowPlacementPrivate(string key, Assembly asm, WinApiStuff.WINDOWPLACEMENT placement)
        {
            var layoutData = GetLayoutData(asm);

            // Assemblies without a GUID get no stored placement.
            if (layoutData == null) return;

            // Removing the old entry first keeps one entry per key; the new one goes to the end
            // and the whole file is rewritten.
            var placementToRemove = layoutData.WindowPlacements.Where(o => o.Key == key).SingleOrDefault();
            if (placementToRemove != null)
            {
                layoutData.WindowPlacements.Remove(placementToRemove);
            }

            layoutData.WindowPlacements.Add(new WindowPlacement(key, placement));
            SaveLayoutData(layoutData, asm);
        }

        /// <summary>
        /// Don't modify the returned object
        /// </summary>
        private static WindowPlacementSaver.LayoutData GetLayoutData(Assembly asm)
        {
            // The GUID keys the in-memory cache; a null GUID disables persistence for this
            // assembly.
            var guid = ReflectionHelper.GetAssemblyGuid(asm);

            if (guid == null) return null;
            var assemblyGuid = guid.Value;

            // Only the first call per assembly touches the disk; later calls return the cached
            // instance, which saving changes in place.
            if (!s_loadedLayoutData.ContainsKey(assemblyGuid))
            {
                var layoutData = LoadLayoutDataFromFile(asm);

                // A missing or unreadable file is replaced at once by an empty layout, so the next
                // call finds it in the cache.
                if (layoutData == null)
                {
                    layoutData = new LayoutData();
                    SaveLayoutData(layoutData, asm);
                }
                s_loadedLayoutData.Add(assemblyGuid, layoutData);
            }
            return s_loadedLayoutData[assemblyGuid];
        }

        private static WindowPlacementSaver.LayoutData LoadLayoutDataFromFile(Assembly asm)
        {
            var path = GetLayoutDataFilePath(asm);

            if (System.IO.File.Exists(path))
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(WindowPlacementSaver.LayoutData));


                using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(path))
                {
                    // No external resources are fetched while the file is read.
                    xmlReader.XmlResolver = null;
                    try
                    {
                        // A malformed file is logged as a warning and treated as having no data.
                        return (WindowPlacementSaver.LayoutData)xmlSerializer.Deserialize(xmlReader);
                    }
                    catch(Exception ex)
                    {
                        Services.TryGet<ILogWriter>()?.Warning(ex);
                        return null;
                    }
                }
            }

            return null;
        }

        private static bool SaveLayoutData(LayoutData layoutData, Assembly asm)
        {
            var path = GetLayoutDataFilePath(asm);
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(WindowPlacementSaver.LayoutData));


            try
            {
                // Overwrites the file in UTF-8; only I/O and access errors are caught, logged and
                // reported as false, and other exceptions propagate.
                using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(path, System.Text.Encoding.UTF8))
                {
                    xmlSerializer.Serialize(xmlWriter, layoutData);
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                Services.TryGet<ILogWriter>()?.Warning(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Root object serialized to LayoutData.xml.
        /// </summary>
        public class LayoutData
        {
            public LayoutData()
            {
                WindowPlacements = new System.Collections.ObjectModel.Collection<WindowPlacement>();
            }

            public System.Collections.ObjectModel.Collection<WindowPlacement> WindowPlacements
            {
                get;
                set;
            }
        }

        public class WindowPlacement
        {
            /// <summary>
            /// XmlSerializer needs a parameterless constructor to create entries while reading.
            /// </summary>
            public WindowPlacement() { }
            public WindowPlacement(string key, WindowPlacementSaver.WinApiStuff.WINDOWPLACEMENT windowPlacementStruct)
            {
                Key = key;
                WindowPlacementStruct = windowPlacementStruct;
            }

            public string Key { get; set; }
            /// <summary>
            /// The struct's public fields are written as XML elements, so a stored placement
            /// round-trips through the file.
            /// </summary>
            public WindowPlacementSaver.WinApiStuff.WINDOWPLACEMENT WindowPlacementStruct { get; set; }
        }

        public class WinApiStuff
        {
            #region Constants
            /// <summary>
            /// Win32 show-state values compared against showCmd when restoring.
            /// </summary>
            public const int SW_SHOWNORMAL = 1;
            public const int SW_SHOWMINIMIZED = 2;
            #endregion
            #region Structures
            [Serializable]
            [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;

                public RECT(int left, int top, int right, int bottom)
                {
                    Left = left;
                    Top = top;
                    Right = right;
                    Bottom = bottom;
                }
            }

            [Serializable]
            [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
            public struct POINT
            {
                public int X;
                public int Y;

                public POINT(int x, int y)
                {
                    X = x;
                    Y = y;
                }
            }

            [Serializable]
            [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
            public struct WINDOWPLACEMENT
            {
                /// <summary>
                /// Must equal the struct's marshalled size before the struct is passed to
                /// SetWindowPlacement.
                /// </summary>
                public int length;
                public int flags;
                public int showCmd;
                public POINT minPosition;
                public POINT maxPosition;
                public RECT normalPosition;
            }

            #endregion

            #region User APIs

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            public static extern bool SetWindowPlacement(IntPtr hWnd,
                [System.Runtime.InteropServices.In] ref WINDOWPLACEMENT lpwndpl);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            public static extern bool GetWindowPlacement(IntPtr hWnd,
                out WINDOWPLACEMENT lpwndpl);

            [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            public static extern int GetLastError();

            [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            public static extern int FormatMessage(
          int dwFlags,
          string lpSource,
          int dwMessageId,
          int dwLanguageId,
          System.Text.StringBuilder lpBuffer,
          int nSize,
          string[] Arguments
          );


            public static string GetLastErrorMessage()
            {
                // The message text is limited to the builder's 255-character capacity.
                System.Text.StringBuilder lpMsgBuf = new System.Text.StringBuilder(255);

                // Get the last error code.
                int dw = GetLastError();

                // Formats the system text for the error code into the buffer; the returned length
                // is ignored and the buffer is read directly.
                FormatMessage(
                    0x00001000,
                    null,
                    dw,
                    0,
                    lpMsgBuf,
                    lpMsgBuf.Capacity,
                    null);

                return lpMsgBuf.ToString();
            }

            #endregion

        }
    }

}
