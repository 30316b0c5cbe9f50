/*
 * Turns the Fusion scripting API's one-based count-and-Nth-getter pairs into .NET lists and
 * dictionaries, as extension methods on catalogue, DLT, room and image objects. Each reader loops
 * i from 1 up to the count the object reports and collects the Nth result, calling the count
 * method again on every pass of the loop condition. Most readers return results in API order
 * without filtering. No state is kept between calls, so they can be used in any order; only
 * SetUnitDltBlock calls a setter.
 */
using System;
using System.Collections.Generic;
using Fusion.Scripting;

namespace Common.FusionUtils.FusionExtensions
{
    public static class FusionExtensions
    {
        public static List<int> GetDltTypeIds(this Catalogue catalogue)
        {
            var catList = new List<int>();
            for (var i = 1; i <= catalogue.CountDLTTypes(); i++)
            {
                catList.Add(catalogue.GetNthDLTType(i));
            }

            return catList;
        }

        public static List<Fusion.Scripting.Unit> GetUnits(this Catalogue catalogue)
        {
            var unitList = new List<Fusion.Scripting.Unit>();
            for (var i = 1; i <= catalogue.CountUnits(); i++)
            {
                unitList.Add(catalogue.GetNthUnit(i));
            }
            return unitList;
        }
        
        /// <summary>
        /// Maps each primary type id to its description; Dictionary.Add throws ArgumentException if
        /// the catalogue reports the same id twice.
        /// </summary>
        public static Dictionary<int, string> GetPrimaryTypeData(this Catalogue catalogue)
        {
            var dictionary = new Dictionary<int, string>();
            for (var i = 1; i <= catalogue.CountPrimaryTypes(); i++)
            {
                var primaryTypeId = catalogue.GetNthPrimaryType(i);
                var primaryTypeDescription = catalogue.GetPrimaryTypeDescription(primaryTypeId);
                dictionary.Add(primaryTypeId, primaryTypeDescription);
            }

            return dictionary;
        }
        
        /// <summary>
        /// Like GetPrimaryTypeData, but for the secondary types under one primary type, with each
        /// description looked up by the (primary, secondary) id pair; a repeated secondary id also
        /// makes Add throw.
        /// </summary>
        public static Dictionary<int, string> GetSecondaryTypeData(this Catalogue catalogue, int primaryTypeId)
        {
            var dictionary = new Dictionary<int, string>();
            for (var i = 1; i <= catalogue.CountSecondaryTypes(primaryTypeId); i++)
            {
                var secondaryTypeId = catalogue.GetNthSecondaryType(i, primaryTypeId);
                var secondaryTypeDescription = catalogue.GetSecondaryTypeDescription(primaryTypeId, secondaryTypeId);
                dictionary.Add(secondaryTypeId, secondaryTypeDescription);
            }
            
            return dictionary;
        }
        
        /// <summary>
        /// Returns every colour string reference, including those whose value GetColors leaves out.
        /// </summary>
        public static List<int> GetColorIds(this Catalogue catalogue)
        {
            var list = new List<int>();
            for (var i = 1; i <= catalogue.ColStrCountNum(); i++)
            {
                list.Add(catalogue.ColStrGetNthsColStrRef(i));
            }
            
            return list;
        }
        
        /// <summary>
        /// Reads each colour string's description and wallet index by ref; a colour whose
        /// ColStrGetValue call returns false is dropped, so the list can be shorter than
        /// ColStrCountNum.
        /// </summary>
        public static List<(int colStrRef, int walletIndex, string description)> GetColors(this Catalogue catalogue)
        {
            var list = new List<(int colStrRef, int walletIndex, string description)>();
            for (var i = 1; i <= catalogue.ColStrCountNum(); i++)
            {
                // Fresh locals on each pass, initialized because ref arguments must be definitely
                // assigned.
                var descr = "";
                var walletIndex = 0;
                var colStrRef = catalogue.ColStrGetNthsColStrRef(i);
                if (catalogue.ColStrGetValue(colStrRef, ref descr, ref walletIndex))
                {
                    list.Add((colStrRef, walletIndex, descr));
                }
            }
            
            return list;
        }
 
        public static List<int> GetDrawingGroups(this Catalogue catalogue)
        {
            var list = new List<int>();
            for (var i = 1; i <= catalogue.CountDrawingGroups(); i++)
            {
                list.Add(catalogue.GetNthDrawingGroupID(i));
            }
            
            return list;
        }

        public static List<int> GetColorLinkIds(this DLTEntry entry)
        {
            var list = new List<int>();
            for (var i = 1; i <= entry.CountColourLists(); i++)
            {
                list.Add(entry.GetNthColourListType(i));
            }
            
            return list;
        }
        
        /// <summary>
        /// Groups the entry's depend item ids by depend type, without duplicates; each item fills
        /// three id slots, and slot j belongs to the j-th depend type. Example: depend types 10 and
        /// 20 with items (5, 7, 0) and (5, 8, 0) give {10: [5], 20: [7, 8]}.
        /// </summary>
        public static Dictionary<int, List<int>> GetDependencies(this DLTEntry entry)
        {
            var dictionary = new Dictionary<int, List<int>>();
            // Holds the depend type for each slot; at most three depend types fit, and a fourth
            // would throw IndexOutOfRangeException.
            var dependIds = new int[3];
            for (var i = 0; i < entry.CountDependTypes(); i++)
            {
                dependIds[i] = entry.GetNthDependType(i + 1);
                // Two slots with the same type id share one list.
                if (!dictionary.ContainsKey(dependIds[i]))
                {
                    dictionary.Add(dependIds[i], new List<int>());
                }
            }
            
            for (var i = 1; i <= entry.CountDependItems(); i++)
            {
                var idArray = new int[3];
                entry.GetNthDependItemID(i, ref idArray[0], ref idArray[1], ref idArray[2]);
                for (var j = 0; j < 3; j++)
                {
                    // Zero or negative ids mark an unused slot and are skipped.
                    if (idArray[j] > 0)
                    {
                        if (!dictionary[dependIds[j]].Contains(idArray[j]))
                        {
                            dictionary[dependIds[j]].Add(idArray[j]);
                        }
                    }
                }
            }
            
            return dictionary;
        }
        
        /// <summary>
        /// Groups the (type, value) default pairs into distinct values per type. Example: (1, 7),
        /// (1, 7), (2, 3) gives {1: [7], 2: [3]}.
        /// </summary>
        public static Dictionary<int, List<int>> GetDefaults(this DLTEntry entry)
        {
            var dictionary = new Dictionary<int, List<int>>();
            for (var i = 0; i < entry.CountDefaults(); i++)
            {
                var defaultType = 0;
                var defaultValues = 0;
                entry.GetNthDefault(i + 1, ref defaultType, ref defaultValues);
                if (!dictionary.ContainsKey(defaultType))
                {
                    dictionary.Add(defaultType, new List<int>());
                }

                if (!dictionary[defaultType].Contains(defaultValues))
                {
                    dictionary[defaultType].Add(defaultValues);
                }
            }
            
            return dictionary;
        }
        
        public static List<DLTBlock> GetDltBlocks(this CatRef catRef)
        {
            var list = new List<DLTBlock>();
            for (var i = 1; i <= catRef.CountDLTRefs(); i++)
            {
                list.Add(catRef.GetNthDLTBlockObj(i));
            }
            
            return list;
        }
        
        /// <summary>
        /// Sets the block on the unit and on each item GetNthSubItem returns, without going deeper
        /// into their own sub items; the sub item count is read once, before the loop.
        /// </summary>
        public static void SetUnitDltBlock(this RoomObj unit, DLTBlock block)
        {
            unit.SetDLTBlock(block);
            var subUnitsCount = unit.CountSubItems();
            for (var i = 1; i <= subUnitsCount; i++)
            {
                unit.GetNthSubItem(i).SetDLTBlock(block);
            }
        }

        
        public static List<int> GetColorIds(this DLTColourList colorList)
        {
            var list = new List<int>();
            for (var i = 1; i <= colorList.CountColours(); i++)
            {
                list.Add(colorList.GetNthColour(i));
            }
            
            return list;
        }
        
        public static List<RoomObj> GetRoomObjects(this Room room)
        {
            var list = new List<RoomObj>();
            for (int i = 1; i <= room.CountObjects(); i++)
            {
                list.Add(room.GetNthObject(i));
            }
            
            return list;
        }
        
        /// <summary>
        /// Each image is fetched by the name at position i, not by index.
        /// </summary>
        public static List<Image> GetImages(this ImageManager imageManager)
        {
            var list = new List<Image>();
            for (var i = 1; i <= imageManager.CountImages(); i++)
            {
                var imageName = imageManager.GetNthImageName(i);
                list.Add(imageManager.GetImage(imageName));
            }
            
            return list;
        }
        
        /// <summary>
        /// With a view type, lists only the named views of that type; with null, lists all named
        /// views.
        /// </summary>
        public static List<string> GetNamedViews(this Room room, EViewType? type = null)
        {
            var list = new List<string>();
            if (type.HasValue)
            {
                for (var i = 1; i <= room.NameViewsCountOfType(type.Value); i++)
                {
                    list.Add(room.NameViewsGetNthNameOfType(i, type.Value));
                }
            }
            else
            {
                for (var i = 1; i <= room.NameViewsCount(); i++)
                {
                    list.Add(room.NameViewsGetNthName(i));
                }
            }
            
            return list;
        }
        
        /// <summary>
        /// Resolves each type id in the block to its entry, skipping ids for which GetDLTEntry
        /// returns null, so the list can be shorter than CountTotalTypes.
        /// </summary>
        public static List<DLTEntry> GetDltEntries(this DLTBlock block)
        {
            var list = new List<DLTEntry>();
            for (var i = 1; i <= block.CountTotalTypes(); i++)
            {
                var typeId = block.GetNthDLTTypeID(i);
                var entry = block.GetDLTEntry(typeId);
                if (entry != null)
                {
                    list.Add(entry);
                }
            }
            
            return list;
        }
        
        /// <summary>
        /// Colour links of one DLT type in this block; the type id goes to both the count and the
        /// Nth getter.
        /// </summary>
        public static List<int> GetColorLinkIds(this DLTBlock block, int typeId)
        {
            var list = new List<int>();
            for (var i = 1; i <= block.CountDLTColourLinks(typeId); i++)
            {
                list.Add(block.GetNthDLTColourLink(typeId, i));
            }

            return list;
        }
    }
}
