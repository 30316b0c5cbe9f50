/*
 * Reads and writes a text file of backup entries, one entry per line. Each line has five
 * semicolon-separated fields: data source, initial catalog, provider name, design id and design
 * name. BackupFileParser loads every line into a BackupFileLine, which callers can match to a
 * connection with IsEqual, edit in Lines and write back with Save. WriteLine appends one entry
 * straight to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Common.DataModel.Interfaces;

using ZALRIRO.Common.Utils;

namespace BriveMex.MainUI.Helpers
{
	public class BackupFileLine
	{
		public string RawText { get; }
		public string DataSource { get; }
		public string InitialCatalog { get; }
		public string ProviderName { get; }
		public int DesignId { get; }
		public string FilePath { get; }

		public BackupFileLine(string line)
		{
			RawText = line;
			// Fewer than five fields throws IndexOutOfRangeException, and a non-numeric id throws
			// FormatException. For example, "srv;db;prov;12;House" gives DesignId 12 and a
			// FilePath of House plus the design extension in the temp folder.
			var lineComponents = line.Split(';');
			DataSource = lineComponents[0];
			InitialCatalog = lineComponents[1];
			ProviderName = lineComponents[2];
			DesignId = int.Parse(lineComponents[3]);

			var designName = lineComponents[4];

			FilePath = Path.Combine(IOHelper.GetTempPath(), designName + App.DesignFileExtension);
		}

		public BackupFileLine(IDataContextFactory dataContextFactory, int designId, string filePath)
		{
			var dataSource = dataContextFactory.DataSource;
			var initialCatalog = dataContextFactory.InitialCatalog;
			var providerName = dataContextFactory.ProviderName;

			// Only the file name without its extension is stored, so after a reload FilePath
			// points into the temp folder whatever folder filePath had.
			RawText = $"{dataSource};{initialCatalog};{providerName};{designId};{Path.GetFileNameWithoutExtension(filePath)}";
			DataSource = dataSource;
			InitialCatalog = initialCatalog;
			ProviderName = providerName;
			DesignId = designId;
			FilePath = filePath;
		}

		public bool IsEqual(IDataContextFactory dataContextFactory, int? designId = default)
		{
			var dataSource = dataContextFactory.DataSource;
			var initialCatalog = dataContextFactory.InitialCatalog;
			var providerName = dataContextFactory.ProviderName;

			if (DataSource == dataSource && InitialCatalog == initialCatalog && ProviderName == providerName)
			{
				// A null designId matches any design on the same connection.
				if (designId != null)
				{
					return DesignId == designId;
				}

				return true;
			}

			return false;
		}
	}

	public class BackupFileParser
	{
		private readonly string _filePath;

		public bool Exists { get; }
		public List<BackupFileLine> Lines { get; }

		public BackupFileParser(string filePath)
		{
			_filePath = filePath;
			Exists = File.Exists(filePath);
			// Lines stays null when the file does not exist.
			if (Exists)
			{
				var lines = File.ReadAllLines(_filePath);
				Lines = new List<BackupFileLine>();
				foreach (var line in lines)
				{
					Lines.Add(new BackupFileLine(line));
				}
			}
		}

		public void Save()
		{
			// When no lines are left, the file is deleted rather than written empty.
			if (!Lines.Any())
			{
				File.Delete(_filePath);
				return;
			}

			File.WriteAllLines(_filePath, Lines.Select(x => x.RawText).ToArray());
		}

		public void WriteLine(IDataContextFactory dataContextFactory, int designId, string filePath)
		{
			// Appends to the file only and leaves Lines unchanged.
			using (var sw = File.AppendText(_filePath))
			{
				sw.WriteLine(new BackupFileLine(dataContextFactory, designId, filePath).RawText);
			}
		}
	}
}
