/*
 * Holds an object's graphic length, width and height in a native record the constructor creates.
 * GetGraphic reads three doubles back as Distances, and SetGraphic converts each Distance to
 * millimetres before storing it.
 */
namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// An object's graphic sizes: length, width and height.
    /// </summary>
    public unsafe partial class ObjectDimensions : Base, ISubscribable, IDisposable {
        private CfnObjectDimensions* fScriptObj;

        public ObjectDimensions() : base() {
            fScriptObj = Module1.fnCreateObjectDimensions();
            SetScriptObj((CssObject*)fScriptObj);
        }

        internal new CfnObjectDimensions* GetScriptObj() {
            return fScriptObj;
        }

        public void GetGraphic(ref Distance length, ref Distance width, ref Distance height) {
            double l = 0, w = 0, h = 0;
            Module1.fnObjectDimensionsGet(fScriptObj, &l, &w, &h);
            // The raw doubles go into the one-argument Distance constructor with no unit
            // conversion here.
            length = new Distance(l);
            width = new Distance(w);
            height = new Distance(h);
            GC.KeepAlive(this);
        }

        public void SetGraphic(Distance length, Distance width, Distance height) {
            // Converting first means a length of 1 in Imperial16 is stored as 25.4 / 16 = 1.5875.
            // Null or Index values keep their number unchanged.
            Module1.fnObjectDimensionsSet(fScriptObj, length.GetDistanceAs(Distance.EUnit.MetricMM).Value, width.GetDistanceAs(Distance.EUnit.MetricMM).Value, height.GetDistanceAs(Distance.EUnit.MetricMM).Value);
            GC.KeepAlive(this);
        }
    }
}
