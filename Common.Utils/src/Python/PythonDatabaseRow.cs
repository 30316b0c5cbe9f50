/*
 * Copies each column of one data record into a dictionary keyed by column name, and GetCol reads
 * from that copy; a duplicate column name makes the constructor throw.
 */
using System.Collections.Generic;
using System.Data;

namespace Common.Utils.Python;

public class PythonDatabaseRow
{
    private readonly Dictionary<string, object?> _values = new Dictionary<string, object?>();

    internal PythonDatabaseRow(IDataRecord dataReader)
    {
        for (int i = 0; i < dataReader.FieldCount; i++)
        {
            _values.Add(dataReader.GetName(i), dataReader.GetValue(i));
        }
    }

    public object? GetCol(string columnName)
    {
        return _values[columnName];
    }
}
