/*
 * Pairs a native system pointer with a category index and reads nothing itself; each Panels access
 * builds a new PanelCollection that receives both the pointer and this category.
 */
namespace Fusion.Scripting {
    public class Category {
        private unsafe CffPPSystem* fSystem;
        private int fIndex;

        internal unsafe Category(CffPPSystem* ppSystem, int index) {
            fSystem = ppSystem;
            fIndex = index;
        }

        public int Index {
            get {
                return fIndex;
            }
        }

        public unsafe PanelCollection Panels {
            get {
                return new PanelCollection(fSystem, this);
            }
        }
    }
}
