/*
 * Wraps a named view's native settings and writes them one at a time. Each public setter passes a
 * key string and a boxed value to Set, which hands both to the host in one call. The boxing means
 * enum, bool, int, string and Distance values each reach the native side with their own type. Only
 * Name is read back here.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class NamedViewSettings {
        /// <summary>
        /// When built from a native pointer, the wrapper also gets its own fresh dependency table.
        /// </summary>
        internal NamedViewSettings(ISubscribable subscriber, CffSSNamedViewSettings* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        /// <summary>
        /// Has no native object yet; only the dependency table is made.
        /// </summary>
        internal NamedViewSettings() : base() {
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        /// <summary>
        /// The key is passed unchanged, with no check here, so it must match a name the host looks
        /// up exactly.
        /// </summary>
        private void Set(string setting, object value) {
            Module1.ffNamedViewSet(fScriptObj, setting, value);
            GC.KeepAlive(this);
        }

        public string Name {
            get {
                string name = Module1.ffNamedViewGetName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        public void SetName(string name) { Set("Name", name); }
        public void SetRenderMode(ERenderMode value) { Set("RenderMode", value); }
        public void SetScaleSelected(int value) { Set("ScaleSelected", value); }
        public void SetScaleBoxValue(int value) { Set("ScaleBoxValue", value); }
        public void SetGridOn(bool value) { Set("GridOn", value); }
        /// <summary>
        /// The Distance is passed as is, in its own units, unlike ObjectDimensions.SetGraphic,
        /// which converts to millimetres first.
        /// </summary>
        public void SetGridSize(Distance value) { Set("GridSize", value); }
        public void SetGridSnap(bool value) { Set("GridSnap", value); }
        public void SetObjectSnap(bool value) { Set("ObjectSnap", value); }
        public void SetWallSnap(bool value) { Set("WallSnap", value); }
        public void SetSnapObjectAlign(bool value) { Set("SnapObjectAlign", value); }
        public void SetIncludeUnknownLayers(bool value) { Set("IncludeUnknownLayers", value); }
        public void SetInfoBlockName(string value) { Set("InfoBlockName", value); }
        public void SetSaveToPrefs(bool value) { Set("SaveToPrefs", value); }
        public void SetBackgroundID(int value) { Set("BackgroundID", value); }
        public void SetBackgroundName(string value) { Set("BackgroundName", value); }
        public void SetLightingThemeID(int value) { Set("LightingThemeID", value); }
        public void SetSceneLightIntensity(int value) { Set("SceneLightIntensity", value); }
        public void SetSunlightIntensity(int value) { Set("SunlightIntensity", value); }
        public void SetSunlightIncline(int value) { Set("SunlightIncline", value); }
        public void SetSunlightDirection(int value) { Set("SunlightDirection", value); }
        public void SetBackgroundBrightness(int value) { Set("BackgroundBrightness", value); }
    }
}
