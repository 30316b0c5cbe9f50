namespace Common.UI.Helpers
{
    /// <summary>
    /// A node of the binary halving of the 0..256 intensity range: the root is 128, its children 64
    /// and 192, theirs 32, 96, 160 and 224, and so on. Children are made when first asked for.
    /// </summary>
    public class IntensityValue
    {
        private IntensityValue _childA;
        private IntensityValue _childB;

        public IntensityValue(IntensityValue parent, int value, int level)
        {
            Parent = parent;
            Value = value;
            Level = level;
        }

        public IntensityValue Parent { get; }

        public int Value { get; }

        /// <summary>Depth in the tree; the root is 1.</summary>
        public int Level { get; }

        /// <summary>The lower half's middle.</summary>
        public IntensityValue ChildA => _childA ?? (_childA = new IntensityValue(this, Value - Step, Level + 1));

        /// <summary>The upper half's middle.</summary>
        public IntensityValue ChildB => _childB ?? (_childB = new IntensityValue(this, Value + Step, Level + 1));

        private int Step => 128 >> Level;
    }
}
