namespace Common.UITelerik.Classes
{
    /// <summary>
    /// A column that RadGridViewCustomColumns adds after its own: a header and the path, in the
    /// row, of the value shown.
    /// </summary>
    public class RadGridViewCustomColumn
    {
        public object Header { get; set; }

        /// <summary>
        /// Binding path of the cell's value within the row object.
        /// </summary>
        public string ValuePath { get; set; }

        public bool IsReadOnly { get; set; } = true;
    }
}
