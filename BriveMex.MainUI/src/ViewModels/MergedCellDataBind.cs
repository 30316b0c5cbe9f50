/*
 * Wraps the text of a grid cell together with its row and column index. Equality, hash code,
 * string conversion and the == and != operators all use only Display. This means two cells with
 * the same text compare equal even when they belong to different rows or columns.
 */
namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Contains value info for RadGridView MergedCells
    /// </summary>
    /// <typeparam name="T">RowViewModel type</typeparam>
    public class MergedCellDataBind<T> : System.IComparable
    {
        public string Display { get; }
        public T Parent { get; }
        public int ColumnIndex { get; }

        public MergedCellDataBind(string display, T parent, int columnIndex)
        {
            Display = display;
            ColumnIndex = columnIndex;
            Parent = parent;
        }

        public override string ToString()
        {
            return Display;
        }

        public override bool Equals(object obj)
        {
            // Equality compares the other object's ToString() with Display. A plain string such as
            // "3" therefore equals a cell that shows "3".
            return obj.ToString() == Display;
        }

        public override int GetHashCode()
        {
            return Display.GetHashCode();
        }

        public static implicit operator string(MergedCellDataBind<T> d)
        {
            return d.Display;
        }

        public static bool operator ==(MergedCellDataBind<T> c, string s)
        {
            return c.Display == s;
        }

        public static bool operator !=(MergedCellDataBind<T> c, string s)
        {
            return c.Display != s;
        }

        public int CompareTo(object obj)
        {
            // Values are compared as numbers when both sides parse as integers, otherwise as
            // strings. For example, "9" sorts before "10" numerically, whereas a string comparison
            // would put "10" first.
            if (int.TryParse(Display, out int val) && int.TryParse(obj.ToString(), out int val2))
                return val.CompareTo(val2);
            else
                return string.Compare(Display, obj.ToString());
        }
    }
}
