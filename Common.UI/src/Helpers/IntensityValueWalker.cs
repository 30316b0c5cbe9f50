/*
 * Walks a binary tree of IntensityValue nodes in level order, starting from a root built with 128.
 * From the root or a ChildA it moves to the next node on the right, and from a ChildB it climbs to
 * the nearest ChildA ancestor, steps to that ancestor's sibling and descends along ChildA to the
 * same depth.
 */
namespace Common.UI.Helpers
{
    public class IntensityValueWalker
    {
        public IntensityValueWalker()
        {
            this.Current = new IntensityValue(null, 128, 1);
        }

        public IntensityValue Current { get; set; }

        public void MoveNext()
        {
            if (Current.Parent == null)
            {
                Current = Current.ChildA;
                return;
            }

            if (Current.Parent.ChildA == Current)
            {
                Current = Current.Parent.ChildB;
                return;
            }

            int toGoUp = 1;
            Current = Current.Parent;

            while (Current.Parent != null && Current == Current.Parent.ChildB)
            {
                // Go up
                Current = Current.Parent;
                toGoUp++;
            }
            
            if (Current.Parent != null)
            {
                Current = Current.Parent.ChildB;
            }
            else
            {
                // The walk climbed all the way to the root, so this depth is finished; one extra
                // ChildA step lands on the leftmost node of the next depth.
                toGoUp++;
            }
            
            for (int i = 0; i < toGoUp; i++)
            {
                Current = Current.ChildA;
            }
        }
    }
}
