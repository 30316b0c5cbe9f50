/*
 * Records, for each SelectionValue, which integer key and item pairs are linked to it, and whether
 * each link is a dependency, a default, or both. AddValue merges a batch of links into this
 * three-level map and creates any missing level, even for an empty batch. Flags are only ever set
 * to true, so repeated calls add up.
 */
namespace BriveMex.MainUI.Helpers;

using System.Collections.Generic;
using BriveMex.DataModel.Entities;

public class LinkDictionary : Dictionary<SelectionValue, Dictionary<int, Dictionary<int, (bool, bool)>>>
{
    public enum LinkType
    {
        IsDependency,
        IsDefault
    }

    public void AddValue(SelectionValue sourceValue, Dictionary<int, List<int>> links, LinkType linkType)
    {
        if (!ContainsKey(sourceValue))
        {
            Add(sourceValue, new Dictionary<int, Dictionary<int, (bool, bool)>>());
        }

        Dictionary<int, Dictionary<int, (bool, bool)>> dictionary = this[sourceValue];
        foreach (int key in links.Keys)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, new Dictionary<int, (bool, bool)>());
            }

            Dictionary<int, (bool, bool)> dictionary2 = dictionary[key];
            foreach (int item in links[key])
            {
                if (!dictionary2.ContainsKey(item))
                {
                    dictionary2.Add(item, (false, false));
                }

                (bool, bool) value = dictionary2[item];
                // The tuple is a copied value, so the flag set here takes effect only through the
                // write-back below. For example, adding {3:[7]} as IsDependency and then as
                // IsDefault leaves this[v][3][7] as (true, true).
                switch (linkType)
                {
                    case LinkType.IsDependency:
                        value.Item1 = true;
                        break;
                    case LinkType.IsDefault:
                        value.Item2 = true;
                        break;
                }

                dictionary2[item] = value;
            }
        }
    }
}
