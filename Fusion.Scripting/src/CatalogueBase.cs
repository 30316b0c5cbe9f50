/*
 * Wraps a native catalogue pointer and reads its properties, units, types, DLT entries, colours,
 * shaders, drawing groups and heights through Module1 calls. Most list queries go through three
 * private helpers, Count, Nth and Text, which pass a Module1 selector constant plus up to two
 * integers, so another list needs only another selector. Each native call is followed by
 * GC.KeepAlive(this), which keeps this wrapper reachable until the call has returned. Wrappers
 * handed out are created with this catalogue as their first argument, and lookups whose pointer
 * can be null give null instead of a wrapper.
 */
namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// The members of an open catalogue.
    /// </summary>
    public unsafe partial class CatalogueBase : Base, ISubscribable, IDisposable {
        /// <summary>
        /// Typed copy of the pointer the base also receives as a CssObject*; the catalogue calls
        /// here use this one.
        /// </summary>
        private CcgSSCatalogue* fScriptObj;

        internal CatalogueBase(ISubscribable subscriber, CcgSSCatalogue* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// new hides the base GetScriptObj, so internal callers get the catalogue-typed pointer
        /// without a cast.
        /// </summary>
        internal new CcgSSCatalogue* GetScriptObj() {
            return fScriptObj;
        }

        public string CatalogueFileSpec {
            get {
                string fileSpec = Module1.cgGetCatFileSpec(fScriptObj);
                GC.KeepAlive(this);
                return fileSpec;
            }
        }

        public int CatalogueUniqueID {
            get {
                int id = Module1.cgGetCatUniqueID(fScriptObj);
                GC.KeepAlive(this);
                return id;
            }
        }

        public int ParentCatalogueUniqueID {
            get {
                int id = Module1.cgGetCatParentUniqueID(fScriptObj);
                GC.KeepAlive(this);
                return id;
            }
        }

        public string CatLongName {
            get {
                string name = Module1.cgGetCatLongName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        public ECatalogueType CatalogueType {
            get {
                ECatalogueType type = (ECatalogueType)Module1.cgGetCatType(fScriptObj);
                GC.KeepAlive(this);
                return type;
            }
        }

        /// <summary>
        /// Shared path for counts and for single numbers: what selects the list (a kCat constant)
        /// and arg narrows it, such as a primary type id when counting secondary types.
        /// </summary>
        private int Count(int what, int arg) {
            int count = Module1.cgCatCount(fScriptObj, what, arg);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// arg is the parent id; for example GetNthSecondaryType(nth, 5) becomes
        /// cgCatGetNth(catalogue, kCatSecondaryTypes, nth, 5).
        /// </summary>
        private int Nth(int what, int nth, int arg) {
            int id = Module1.cgCatGetNth(fScriptObj, what, nth, arg);
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// first and second are the ids the text belongs to; positions a selector doesn't use are
        /// passed as 0.
        /// </summary>
        private string Text(int what, int first, int second) {
            string text = Module1.cgCatGetText(fScriptObj, what, first, second);
            GC.KeepAlive(this);
            return text;
        }

        public string CatalogueVersion {
            get {
                // The version belongs to no type or entry, so both ids are 0.
                return Text(Module1.kCatVersion, 0, 0);
            }
        }

        /// <summary>
        /// The unique id of the catalogue this one takes its shaders from, 0 when none.
        /// </summary>
        public int BaseCatalogueFileID {
            get {
                // A single number read through the count helper, with kCatBaseId as the selector
                // and no argument.
                return Count(Module1.kCatBaseId, 0);
            }
        }

        /// <summary>
        /// The base catalogue, opened from the library; this catalogue when it has none.
        /// </summary>
        public Catalogue GetBaseCatalogue() {
            CcgSSCatalogue* catalogue = Module1.cgGetBaseCat(fScriptObj);
            GC.KeepAlive(this);
            return new Catalogue(this, catalogue);
        }

        // Units, counted and numbered from 1
        public int CountUnits() { return Count(Module1.kCatUnits, 0); }

        /// <summary>
        /// nth goes to cgGetNthUnit unchanged; with units numbered from 1 the valid range is 1 to
        /// CountUnits().
        /// </summary>
        public Unit GetNthUnit(int nth) {
            Unit unit = new Unit(this, Module1.cgGetNthUnit(fScriptObj, nth));
            GC.KeepAlive(this);
            return unit;
        }

        /// <summary>
        /// The unit with a name (or else an order code), or null.
        /// </summary>
        public Unit GetUnit(string unitName) {
            // A null pointer from the lookup becomes a null result, so callers must check it.
            CcgSSUnit* unit = Module1.cgFindUnit(fScriptObj, unitName);
            GC.KeepAlive(this);
            return unit == null ? null : new Unit(this, unit);
        }

        // Primary and secondary unit types
        public int CountPrimaryTypes() { return Count(Module1.kCatPrimaryTypes, 0); }
        public int GetNthPrimaryType(int nth) { return Nth(Module1.kCatPrimaryTypes, nth, 0); }
        public string GetPrimaryTypeDescription(int primaryTypeId) { return Text(Module1.kCatPrimaryTypes, primaryTypeId, 0); }
        /// <summary>
        /// Secondary types exist per primary type: the primary id is the extra argument here, and
        /// descriptions pass both ids as the two text ids.
        /// </summary>
        public int CountSecondaryTypes(int primaryTypeId) { return Count(Module1.kCatSecondaryTypes, primaryTypeId); }
        public int GetNthSecondaryType(int nth, int primaryTypeId) { return Nth(Module1.kCatSecondaryTypes, nth, primaryTypeId); }
        public string GetSecondaryTypeDescription(int primaryTypeId, int secondaryTypeId) { return Text(Module1.kCatSecondaryTypes, primaryTypeId, secondaryTypeId); }

        // DLT types and their entries
        public int CountDLTTypes() { return Count(Module1.kCatDLTTypes, 0); }
        public int GetNthDLTType(int nth) { return Nth(Module1.kCatDLTTypes, nth, 0); }
        public string GetDLTTypeDesc(int typeId) { return Text(Module1.kCatDLTTypes, typeId, 0); }
        /// <summary>
        /// Sort sequence is one number per DLT type, read through Count with the type id as its
        /// argument, as is the price split count below.
        /// </summary>
        public int GetDLTTypeSortSequence(int typeId) { return Count(Module1.kCatDLTSortSequence, typeId); }
        public int DLTTypeCountPriceSplits(int typeId) { return Count(Module1.kCatPriceSplits, typeId); }
        /// <summary>
        /// Split names pass the type id and the position as the two text ids.
        /// </summary>
        public string DLTTypeGetNthSplitName(int typeId, int nth) { return Text(Module1.kCatPriceSplits, typeId, nth); }
        public int CountDLTItems(int typeId) { return Count(Module1.kCatDLTItems, typeId); }
        /// <summary>
        /// The public order is typeId then nth, while Nth takes nth first, so the two are swapped
        /// on the way in.
        /// </summary>
        public int GetNthDLTItemID(int typeId, int nth) { return Nth(Module1.kCatDLTItems, nth, typeId); }

        /// <summary>
        /// The entry of a DLT type with an id, or null.
        /// </summary>
        public DLTEntry GetDLTEntry(int typeId, int entryId) {
            // A missing entry comes back as a null pointer and so as null.
            CcgSSDLTEntry* entry = Module1.cgGetDLTEntry(fScriptObj, typeId, entryId);
            GC.KeepAlive(this);
            return entry == null ? null : new DLTEntry(this, entry);
        }

        // Colours
        public int ColStrCountNum() { return Count(Module1.kCatColours, 0); }
        public int ColStrGetNthsColStrRef(int nth) { return Nth(Module1.kCatColours, nth, 0); }

        /// <summary>
        /// A colour's description and material id; false when there is no such colour.
        /// </summary>
        public bool ColStrGetValue(int colStrRef, ref string description, ref int materialId) {
            // The host writes the material id through this local's address; a stack local doesn't
            // move, so no pinning is needed.
            int material = 0;
            string text = Module1.cgColourGetValue(fScriptObj, colStrRef, &material);
            GC.KeepAlive(this);
            // A null description means no such colour; the ref arguments then keep what the caller
            // passed in.
            if (text == null) {
                return false;
            }
            // Both outputs are written only on success, together.
            description = text;
            materialId = material;
            return true;
        }

        public LinkedColour GetLinkedColour(int colourLinkId) {
            // A missing link gives null, like the other pointer lookups.
            CcgColourType* colour = Module1.cgGetLinkedColour(fScriptObj, colourLinkId);
            GC.KeepAlive(this);
            return colour == null ? null : new LinkedColour(this, colour);
        }

        /// <summary>
        /// The shader of a material, or null.
        /// </summary>
        public Shader GetShader(EShaderType type, int materialId) {
            // The shader type is passed to the host as its int value.
            CcgShader* shader = Module1.cgGetShader(fScriptObj, (int)type, materialId);
            GC.KeepAlive(this);
            return shader == null ? null : new Shader(this, shader);
        }

        // Drawing groups
        public int CountDrawingGroups() { return Count(Module1.kCatDrawingGroups, 0); }
        public int GetNthDrawingGroupID(int nth) { return Nth(Module1.kCatDrawingGroups, nth, 0); }
        public int CountDrawingsFromGroup(int groupId) { return Count(Module1.kCatDrawings, groupId); }
        /// <summary>
        /// The group id comes first here but goes to Nth as its last argument.
        /// </summary>
        public int GetNthDrawingNumFromGroup(int groupId, int nth) { return Nth(Module1.kCatDrawings, nth, groupId); }

        public DrawingGroup GetDrawingGroup(int groupId) {
            CcgSSDrawingGroup* group = Module1.cgGetDrawingGroup(fScriptObj, groupId);
            GC.KeepAlive(this);
            return group == null ? null : new DrawingGroup(this, group);
        }

        // Heights
        public int HeightGetNthsHeightRef(int nth) { return Nth(Module1.kCatHeights, nth, 0); }

        public ImageManager GetImageManager() {
            ImageManager manager = new ImageManager(this, Module1.cgGetImageManager(fScriptObj));
            GC.KeepAlive(this);
            return manager;
        }

        /// <summary>
        /// The members keep the default values 0 to 3, which cgGetCatType results are cast to and
        /// which CatLib casts to int when adding files and back when reading them.
        /// </summary>
        public enum ECatalogueType {
            Standard,
            Base,
            Division,
            Accessory
        }
    }
}
