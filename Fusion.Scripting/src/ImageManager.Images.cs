/*
 * Lists and looks up a catalogue manager's images: a script counts them, reads each name by
 * position, then passes a name to GetImage to get a wrapper.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class ImageManager {
        internal ImageManager(ISubscribable subscriber, CcgImageManager* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        public int CountImages() {
            int count = Module1.cgImageManagerCount(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        public string GetNthImageName(int nth) {
            string name = Module1.cgImageManagerGetNthName(fScriptObj, nth);
            GC.KeepAlive(this);
            return name;
        }

        /// <summary>
        /// The image with a name, or null.
        /// </summary>
        public Image GetImage(string name) {
            CcgSSImage* image = Module1.cgImageManagerGetImage(fScriptObj, name);
            GC.KeepAlive(this);
            // A null native result becomes null rather than a wrapper around a null pointer. This
            // manager becomes the new image's subscriber.
            return image == null ? null : new Image(this, image);
        }
    }
}
