/*
 * Wraps selected selection values in a list whose text form is a nested key by style catalogue and
 * selection type, and ReportHelper groups designs by that text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Helpers
{
    public class Materials : List<SelectedSelectionValue>
    {
        public Materials(IEnumerable<SelectedSelectionValue> collection) : base(collection)
        {
        }

        /// <summary>
        /// Groups keep the order in which they first appear and values are joined with no
        /// separator. For example, catalogue 3 with types 7 and 9 gives "&lt;3:[7:ab][9:c]&gt;", so
        /// the same values listed in another order give different text.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var fgrouping in this.GroupBy(x => x.Style.FusionCatalogueId))
            {
                sb.Append('<');
                sb.Append(fgrouping.Key);
                sb.Append(':');
                foreach (var dgrouping in fgrouping.GroupBy(x => x.Value.SelectionType.DltTypeId))
                {
                    sb.Append('[');
                    sb.Append(dgrouping.Key);
                    sb.Append(':');
                    foreach (var v in dgrouping)
                    {
                        sb.Append(v.ToString());
                    }

                    sb.Append(']');
                }

                sb.Append('>');
            }

            return sb.ToString();
        }
    }
}
