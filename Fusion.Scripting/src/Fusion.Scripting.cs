/*
 * Wraps script-side values and native script objects for managed callers. Distance pairs a double
 * with a unit and does its arithmetic in the left operand's unit. FileSpec holds one full path
 * string, derives directory, name and extension from it with System.IO, and reports outcomes as 0,
 * 1 or 2, the values of Constants.kBad, kCancel and kOk. LegacyArray wraps a List with one-based
 * positions. Base holds a pointer to a native object, registers itself with a subscriber when
 * built, and maps native pointer addresses to dependent disposables; each subclass's Dispose runs
 * its own cleanup before the base cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Fusion.Scripting
{
	[Serializable]
	public class ScriptingException : Exception, IDisposable
	{
		/// <summary>
		/// Serialization constructor; a [Serializable] exception needs it to be rebuilt when it is
		/// deserialized.
		/// </summary>
		public ScriptingException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public ScriptingException(string message, Exception inner)
			: base(message, inner)
		{
		}

		public ScriptingException(string message)
			: base(message)
		{
		}

		private void OnDispose()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.OnDispose();
			}
		}

		/// <summary>
		/// Runs the disposing path, then tells the runtime that no finalizer call is needed for
		/// this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}


	public partial struct Distance
	{
		public enum EUnit
		{
			MetricMM,
			Imperial32,
			Imperial100,
			Null,
			Index,
			Points,
			Pica,
			MetricCM,
			Imperial16,
			MetricMicron,
			MetricMetre,
			VSInternal
		}

		/// <summary>
		/// Raw magnitude, read in whatever unit fUnits names; nothing normalises it.
		/// </summary>
		private double fValue;

		private Distance.EUnit fUnits;

		/// <summary>
		/// Unboxes a boxed Distance. Any other boxed type throws InvalidCastException, and null
		/// throws NullReferenceException.
		/// </summary>
		public Distance(ValueType value)
		{
			this.fValue = ((Distance)value).fValue;
			this.fUnits = ((Distance)value).fUnits;
		}

		/// <summary>
		/// A bare number is taken as MetricMM. default(Distance) also ends up as 0 MetricMM,
		/// because MetricMM is the first enum member.
		/// </summary>
		public Distance(double value)
		{
			this.fValue = value;
			this.fUnits = Distance.EUnit.MetricMM;
		}

		/// <summary>
		/// The two-argument constructors differ only in argument order and store the same thing.
		/// </summary>
		public Distance(Distance.EUnit units, double value)
		{
			this.fValue = value;
			this.fUnits = units;
		}

		public Distance(double value, Distance.EUnit units)
		{
			this.fValue = value;
			this.fUnits = units;
		}

		/// <summary>
		/// Value and DistanceValue return the same field, as do Units and DistanceUnits.
		/// </summary>
		public double Value
		{
			get
			{
				return this.fValue;
			}
		}

		public double DistanceValue
		{
			get
			{
				return this.fValue;
			}
		}

		public Distance.EUnit Units
		{
			get
			{
				return this.fUnits;
			}
		}

		public Distance.EUnit DistanceUnits
		{
			get
			{
				return this.fUnits;
			}
		}

		/// <summary>
		/// Formatting is left to GetDistanceAsStr, as it is for DistanceAsStr.
		/// </summary>
		public override string ToString()
		{
			return this.GetDistanceAsStr();
		}

		public string DistanceAsStr
		{
			get
			{
				return this.GetDistanceAsStr();
			}
		}

		/// <summary>
		/// Mutates in place; on a copy of the struct, such as one taken from a readonly field, the
		/// change is lost.
		/// </summary>
		public void SetDistance(Distance.EUnit units, double value)
		{
			this.fValue = value;
			this.fUnits = units;
		}

		/// <summary>
		/// The result always carries the left operand's units. For example, 5 plus 3 in the same
		/// unit gives 8 in that unit; if the units differ, the right operand is first converted
		/// with GetDistanceAs, so a + b and b + a can differ in unit.
		/// </summary>
		public static Distance operator +(Distance first, Distance second)
		{
			Distance result = default(Distance);
			Distance.EUnit eUnit = first.fUnits;
			if (eUnit == second.fUnits)
			{
				result.fValue = first.fValue + second.fValue;
				result.fUnits = eUnit;
			}
			else
			{
				// The conversion runs only when the units differ; matching units skip it and add
				// the raw values.
				Distance distanceAs = second.GetDistanceAs(eUnit);
				result.fValue = distanceAs.fValue + first.fValue;
				result.fUnits = eUnit;
			}
			return result;
		}

		public static Distance operator -(Distance value)
		{
			Distance result;
			result.fValue = -value.fValue;
			result.fUnits = value.fUnits;
			return result;
		}

		/// <summary>
		/// The units follow the same rule as addition: the right operand is converted into the left
		/// operand's unit before it is subtracted.
		/// </summary>
		public static Distance operator -(Distance first, Distance second)
		{
			Distance result = default(Distance);
			Distance.EUnit eUnit = first.fUnits;
			if (eUnit == second.fUnits)
			{
				result.fValue = first.fValue - second.fValue;
				result.fUnits = eUnit;
			}
			else
			{
				Distance distanceAs = second.GetDistanceAs(eUnit);
				result.fValue = first.fValue - distanceAs.fValue;
				result.fUnits = eUnit;
			}
			return result;
		}

		/// <summary>
		/// Scaling keeps the unit. Dividing by zero follows double rules and gives infinity or NaN,
		/// not an exception.
		/// </summary>
		public static Distance operator *(Distance first, double second)
		{
			Distance result;
			result.fValue = first.fValue * second;
			result.fUnits = first.fUnits;
			return result;
		}

		public static Distance operator /(Distance first, double second)
		{
			Distance result;
			result.fValue = first.fValue / second;
			result.fUnits = first.fUnits;
			return result;
		}
	}


	/// <summary>
	/// Every accessor recomputes its result from the single stored path, so setters only ever
	/// rewrite that string.
	/// </summary>
	public class FileSpec
	{
		private string fFullFileName;

		public FileSpec(FileSpec other)
		{
			this.fFullFileName = other.fFullFileName;
		}

		public FileSpec(string theFullFileName)
		{
			this.fFullFileName = theFullFileName;
		}

		/// <summary>
		/// Lets a plain string be passed wherever a FileSpec is expected.
		/// </summary>
		public static implicit operator FileSpec(string other)
		{
			return new FileSpec(other);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static implicit operator bool(FileSpec other)
		{
			bool result = File.Exists(other.fFullFileName);
			GC.KeepAlive(other);
			return result;
		}

		public string GetFullFileName()
		{
			return this.fFullFileName;
		}

		public string FullFileName
		{
			get
			{
				return this.fFullFileName;
			}
		}

		public void SetFullFileName(string fullFileName)
		{
			this.fFullFileName = fullFileName;
		}

		/// <summary>
		/// Path.GetDirectoryName returns null for a root or null path; that case is turned into an
		/// empty string.
		/// </summary>
		public string GetFilePath()
		{
			string result = string.Empty;
			string directoryName = Path.GetDirectoryName(this.fFullFileName);
			if (directoryName != null)
			{
				result = directoryName;
			}
			GC.KeepAlive(this);
			return result;
		}

		public string FilePath
		{
			get
			{
				return this.GetFilePath();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetFilePath(string theFilePath)
		{
			string fileName = Path.GetFileName(this.fFullFileName);
			this.fFullFileName = string.Format("{0}\\{1}", theFilePath, fileName);
			return true;
		}

		public string GetFileName()
		{
			string fileName = Path.GetFileName(this.fFullFileName);
			GC.KeepAlive(this);
			return fileName;
		}

		public string FileName
		{
			get
			{
				string fileName = Path.GetFileName(this.fFullFileName);
				GC.KeepAlive(this);
				return fileName;
			}
		}

		/// <summary>
		/// With no current path, the name becomes the whole path. Otherwise the name replaces the
		/// last segment under the existing directory.
		/// </summary>
		public void SetFileName(string theFileName, string theFileType)
		{
			if (!string.IsNullOrEmpty(this.fFullFileName))
			{
				string directoryName = Path.GetDirectoryName(this.fFullFileName);
				this.fFullFileName = string.Format("{0}\\{1}", directoryName, theFileName);
			}
			else
			{
				this.fFullFileName = theFileName;
			}
		}

		public string GetFileExtension()
		{
			string extension = Path.GetExtension(this.fFullFileName);
			GC.KeepAlive(this);
			return extension;
		}

		public string FileExtension
		{
			get
			{
				string extension = Path.GetExtension(this.fFullFileName);
				GC.KeepAlive(this);
				return extension;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetFileExtension(string fileExtension)
		{
			string nameWithoutExtension = Path.GetFileNameWithoutExtension(this.fFullFileName);
			string directoryName = Path.GetDirectoryName(this.fFullFileName);
			this.fFullFileName = string.Format("{0}\\{1}.{2}", directoryName, nameWithoutExtension, fileExtension);
			return true;
		}

		/// <summary>
		/// Returns the same value as GetFileName, the name together with its extension.
		/// </summary>
		public string GetNameExtension()
		{
			string fileName = Path.GetFileName(this.fFullFileName);
			GC.KeepAlive(this);
			return fileName;
		}

		public string NameExtension
		{
			get
			{
				string fileName = Path.GetFileName(this.fFullFileName);
				GC.KeepAlive(this);
				return fileName;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool FileExists()
		{
			bool result = File.Exists(this.fFullFileName);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !(FileSpec fileSpec)
		{
			bool result = File.Exists(fileSpec.fFullFileName);
			GC.KeepAlive(fileSpec);
			return !result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool PathExists()
		{
			bool result = Directory.Exists(Path.GetDirectoryName(this.fFullFileName));
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetReadOnly()
		{
			bool isReadOnly = new FileInfo(this.fFullFileName).IsReadOnly;
			GC.KeepAlive(this);
			return isReadOnly;
		}

		public bool ReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.GetReadOnly();
			}
		}

		/// <summary>
		/// Writes the attribute to the file on disk; nothing is cached in the object.
		/// </summary>
		public void SetReadOnly([MarshalAs(UnmanagedType.U1)] bool readOnly)
		{
			new FileInfo(this.fFullFileName).IsReadOnly = readOnly;
			GC.KeepAlive(this);
		}

		public DateTime GetCreationDate()
		{
			DateTime creationTime = new FileInfo(this.fFullFileName).CreationTime;
			GC.KeepAlive(this);
			return creationTime;
		}

		public DateTime CreationDate
		{
			get
			{
				return this.GetCreationDate();
			}
		}

		public DateTime GetModificationDate()
		{
			DateTime lastWriteTime = new FileInfo(this.fFullFileName).LastWriteTime;
			GC.KeepAlive(this);
			return lastWriteTime;
		}

		/// <summary>
		/// Each GetDetails overload fills only the ref parameters it declares; the plain string
		/// arguments are not read.
		/// </summary>
		public void GetDetails(string theFileName, string theExtension, ref string VARtheDirectory)
		{
			VARtheDirectory = Path.GetDirectoryName(this.fFullFileName);
			GC.KeepAlive(this);
		}

		public void GetDetails(ref string VARtheFileName, string theExtension, string theDirectory)
		{
			VARtheFileName = Path.GetFileName(this.fFullFileName);
			GC.KeepAlive(this);
		}

		public void GetDetails(ref string VARtheFileName, string theExtension, ref string VARtheDirectory)
		{
			VARtheFileName = Path.GetFileName(this.fFullFileName);
			VARtheDirectory = Path.GetDirectoryName(this.fFullFileName);
			GC.KeepAlive(this);
		}

		public void GetDetails(ref string VARtheFileName, ref string VARtheExtension, ref string VARtheDirectory)
		{
			VARtheFileName = Path.GetFileName(this.fFullFileName);
			VARtheExtension = Path.GetExtension(this.fFullFileName);
			VARtheDirectory = Path.GetDirectoryName(this.fFullFileName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Seeds the dialog with the current name and folder. Returns 2 (kOk) and adopts the chosen
		/// path only when the user confirms; otherwise it returns 1 (kCancel) and leaves the path
		/// unchanged.
		/// </summary>
		public int OpenFilePrompt(string thePrompt)
		{
			int result = 1;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = thePrompt;
			openFileDialog.FileName = Path.GetFileName(this.fFullFileName);
			openFileDialog.InitialDirectory = Path.GetDirectoryName(this.fFullFileName);
			if (DialogResult.OK == openFileDialog.ShowDialog())
			{
				this.fFullFileName = openFileDialog.FileName;
				result = 2;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Behaves like OpenFilePrompt but with a save dialog, using the same 1 and 2 return codes.
		/// </summary>
		public int SaveFilePrompt(string thePrompt)
		{
			int result = 1;
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = thePrompt;
			saveFileDialog.FileName = Path.GetFileName(this.fFullFileName);
			saveFileDialog.InitialDirectory = Path.GetDirectoryName(this.fFullFileName);
			if (DialogResult.OK == saveFileDialog.ShowDialog())
			{
				this.fFullFileName = saveFileDialog.FileName;
				result = 2;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// theNewName is used as the full destination path for File.Move. The stored path changes
		/// only after the move succeeds. Any exception is caught, which yields 0 (kBad) and leaves
		/// the path as it was.
		/// </summary>
		public int Rename(string theNewName)
		{
			int result = 0;
			try
			{
				File.Move(this.fFullFileName, theNewName);
				this.fFullFileName = theNewName;
				result = 2;
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns 2 when File.Delete completes and 0 when it throws; the stored path is kept in
		/// both cases.
		/// </summary>
		public int Remove()
		{
			int result = 0;
			try
			{
				File.Delete(this.fFullFileName);
				result = 2;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Keeps the file name and moves it under the folder reported by a newly created
		/// FusionSystem, joined with a backslash.
		/// </summary>
		public void SetToApplicationDirectory()
		{
			FusionSystem fusionSystem = new FusionSystem();
			string fileName = Path.GetFileName(this.fFullFileName);
			string applicationFolder = fusionSystem.ApplicationFolder;
			this.fFullFileName = string.Format("{0}\\{1}", applicationFolder, fileName);
			GC.KeepAlive(this);
		}

		public override string ToString()
		{
			return this.fFullFileName;
		}
	}


	/// <summary>
	/// Callers use one-based positions throughout; each indexed member subtracts one before it
	/// touches the List. Position 0, or a position past Count, throws ArgumentOutOfRangeException
	/// from the List.
	/// </summary>
	public class LegacyArray<_type> : IEnumerable<_type>
	{
		private List<_type> fList;

		public _type this[int index]
		{
			get
			{
				_type result = this.fList[index - 1];
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.fList[index - 1] = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Pre-fills the list with theItemCount default values, so positions 1..theItemCount can be
		/// assigned at once. For example, 3 gives three defaults. A count of zero leaves the list
		/// empty, and a negative count makes the List constructor throw.
		/// </summary>
		public LegacyArray(int theItemCount)
		{
			this.fList = new List<_type>(theItemCount);
			if (0 < theItemCount)
			{
				int remaining = theItemCount;
				do
				{
					_type item = default(_type);
					this.fList.Add(item);
					remaining--;
				}
				while (remaining > 0);
			}
			GC.KeepAlive(this);
		}

		public LegacyArray()
		{
			this.fList = new List<_type>();
		}

		/// <summary>
		/// Copies the items into a new list, so later changes to the source do not show through.
		/// </summary>
		public LegacyArray(IEnumerable<_type> other)
		{
			this.fList = new List<_type>();
			foreach (_type item in other)
			{
				this.fList.Add(item);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enumeration is handed to LegacyArrayEnumerator, built over this instance; the
		/// non-generic paths end up calling this same method.
		/// </summary>
		public virtual IEnumerator<_type> GetEnumerator()
		{
			return new LegacyArrayEnumerator<_type>(this);
		}

		public virtual IEnumerator GetEnumeratorAsObject()
		{
			return this.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorAsObject();
		}

		/// <summary>
		/// Replaces the backing list with one that has no duplicates under the default equality
		/// comparer.
		/// </summary>
		public void RemoveDuplicates()
		{
			IEnumerable<_type> enumerable = this.fList.Distinct<_type>();
			this.fList = new List<_type>(enumerable);
		}

		/// <summary>
		/// Returns the one-based position of the nth match, or 0 when there are fewer matches or the
		/// list is empty. Elements are compared through their own Equals, so every element must be
		/// non-null.
		/// </summary>
		public int FindItemMatch(_type item, int nth)
		{
			int position = 0;
			int index = 0;
			int matches = 0;
			if (0 < this.fList.Count)
			{
				do
				{
					// The counter rises only on a match. With nth at or below zero it never equals
					// nth, so the result stays 0. For example, in [a, b, a], looking for a with
					// nth 2 stops at index 2 and returns position 3.
					if (this.fList[index].Equals(item) && ++matches == nth)
					{
						position = index + 1;
						break;
					}
					index++;
				}
				while (index < this.fList.Count);
			}
			GC.KeepAlive(this);
			return position;
		}

		/// <summary>
		/// Calls Equals on each stored element, so a null element of a reference type throws
		/// NullReferenceException; Contains, which uses List.Contains, handles nulls.
		/// </summary>
		public int CountMatchingItems(_type item)
		{
			int count = 0;
			IEnumerator<_type> enumerator = this.fList.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					_type current = enumerator.Current;
					bool matches = current.Equals(item);
					if (matches)
					{
						count++;
					}
				}
				while (enumerator.MoveNext());
			}
			GC.KeepAlive(this);
			return count;
		}

		public void EmptyArray()
		{
			this.fList.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// theIndex is one-based: 1 inserts at the front, and Count + 1 appends.
		/// </summary>
		public void InsertItem(_type theItem, int theIndex)
		{
			this.fList.Insert(theIndex - 1, theItem);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both positions are one-based. For example, Swap(1, 3) exchanges the first and third
		/// items. Equal positions leave the list unchanged.
		/// </summary>
		public void Swap(int firstIndex, int secondIndex)
		{
			int index = firstIndex - 1;
			_type firstItem = this.fList[index];
			int index2 = secondIndex - 1;
			_type secondItem = this.fList[index2];
			this.fList[index] = secondItem;
			this.fList[index2] = firstItem;
			GC.KeepAlive(this);
		}

		public void Delete(int theIndex)
		{
			this.fList.RemoveAt(theIndex - 1);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Alias of CountArrayItems.
		/// </summary>
		public int Count()
		{
			return this.CountArrayItems();
		}

		public int CountArrayItems()
		{
			int count = this.fList.Count;
			GC.KeepAlive(this);
			return count;
		}

		public void AddItem(_type theItem)
		{
			this.fList.Add(theItem);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(_type theItem)
		{
			bool result = this.fList.Contains(theItem);
			GC.KeepAlive(this);
			return result;
		}
	}


	/// <summary>
	/// Public static fields, not const, so any caller can reassign them at run time. kBad, kCancel
	/// and kOk match the 0, 1 and 2 codes that FileSpec returns.
	/// </summary>
	public class Constants
	{
		public static int kBad = 0;

		public static int kCancel = 1;

		public static int kOk = 2;

		public static string kSSFont_Fixed = "Fixedsys";

		public static string kSSFont_Helvetica = "Arial";

		public static string kSSFont_System = "System";

		public static string kSSFont_Times = "Times New Roman";

		public static int kShaderDefaultSourceID = 0;

		public static int kShaderRoomSourceID = 1;

		public static int kShaderUserImageSourceID = -1024;

		public static int kUnitAddEvent = 1;

		public static int kUnitDeleteEvent = 2;

		public static int kcgAPApplianceCanopy = 11;

		public static int kcgAPApplianceDishwasher = 6;

		public static int kcgAPApplianceExtractor = 10;

		public static int kcgAPApplianceFreezer = 9;

		public static int kcgAPApplianceFridge = 4;

		public static int kcgAPApplianceHob = 2;

		public static int kcgAPApplianceHobOven = 3;

		public static int kcgAPApplianceOven = 5;

		public static int kcgAPApplianceTallUnit = 12;

		public static int kcgAPApplianceTumbleDrier = 8;

		public static int kcgAPApplianceWashingMachine = 7;

		public static int kcgAPFeatureBaseDrawer = 23;

		public static int kcgAPFeatureEndShelf = 24;

		public static int kcgAPFeatureGlassUnit = 21;

		public static int kcgAPFeatureWallShelf = 22;

		public static int kcgDefaultSeriesID = 0;

		public static int kcgExchangeBalanceAgainstSame = 98;

		public static int kcgExchangeMarkUseUnit = -1;

		public static int kcgNoBalanceGroupForExchangeMark = int.MaxValue;

		public static int kcgNoParentForPCPriceNAReason = -13;

		public static int kcgNoTransferBalanceGroup = 0;

		public static int kcgNonDatedTableID = 0;

		public static int kcgOutOfBandRangeNAReason = -11;

		public static int kcgPriceBandNAReason = -12;

		public static int kcgPriceSingle = 0;

		public static int kcgSinglePriceNAReason = -10;

		public static int kcgSplitByDLT = 251;

		public static int kcgTableAllDLTEntries = 0;

		public static int kcgTablePricedMultipleDLT = 0;

		public static int kfgDLTNonLinked = 0;

		public static int kiuAbrevDate = 1;

		public static int kiuLongDate = 2;

		public static int kiuShortDate = 0;

		public static int kiuShortDateLongYear = 8;

		public static int krmNullLayerID = 0;

		public static int krmPrcArrayDataNotUsed = 3;

		public static int krmPrcCatPriceErr = 4;

		public static int krmPrcCatReadErr = 1;

		public static int krmPrcNoErr = 0;

		public static int krmPrcNumArrayArgsErr = 2;

		/// <summary>
		/// kssCurPageNum and kssLastPageNum are the placeholder tokens that the page-number
		/// templates below are built from.
		/// </summary>
		public static string kssCurPageNum = "%pn";

		public static string kssFullPageNumberSummary = "Page %pn of %pt";

		public static string kssLastPageNum = "%pt";

		public static string kssQuoteChar = "\"";

		public static string kssSimplePageNumberSummary = "%pn/%pt";

		public static string kssSimplePageNumbers = "Page %pn";

		public static int kssTableAllColumns = 0;

		public static int kssTableAllRows = 0;

		public static int kssTableLastColumn = -1;

		public static int kssTableLastRow = -1;

		public static int kuiBaseDialog = 0;
	}
	
	
	internal class Lock
	{
		public Lock()
		{
		}
		
		/// <summary>
		/// A single static object for the whole process, usable as the target of lock statements.
		/// </summary>
		public static object gScriptLock = new object();
	}


	public partial class Base : ISubscribable, IDisposable
	{
		/// <summary>
		/// Pointer to the native object this wrapper stands for; it is also the key a parent
		/// subscriber files this instance under.
		/// </summary>
		private unsafe CssObject *fScriptObj;

		/// <summary>
		/// Dependents keyed by the address of their native object, so each native object has at
		/// most one entry.
		/// </summary>
		private Dictionary<IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;

		/// <summary>
		/// Registers with the subscriber before fDependencies exists, so any Subscribe call that
		/// arrives on this instance during that step records nothing.
		/// </summary>
		internal unsafe Base(ISubscribable subscriber, CssObject *scriptObj)
		{
			this.fScriptObj = scriptObj;
			this.fSubscriber = subscriber;
			this.fSubscriber.Subscribe(this, scriptObj);
			this.fDependencies = new Dictionary<IntPtr, IDisposable>();
		}

		private void OnDispose()
		{
			this.Cleanup();
		}

		/// <summary>
		/// Reached from Dispose(false). It runs Cleanup, then suppresses any further finalization
		/// of this instance.
		/// </summary>
		private void OnFinalize()
		{
			this.Cleanup();
			GC.SuppressFinalize(this);
		}

		internal unsafe CssObject* GetScriptObj()
		{
			return this.fScriptObj;
		}

		/// <summary>
		/// Only the first dependency for a given address is kept; later ones with the same pointer
		/// are ignored. Nothing is recorded while fDependencies is null.
		/// </summary>
		public virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removal goes by pointer address alone, so the dependency argument does not affect which
		/// entry is dropped.
		/// </summary>
		public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the pointer only. Entries already made in a subscriber under the old address
		/// are not changed.
		/// </summary>
		protected unsafe void SetScriptObj(CssObject* scriptObj)
		{
			this.fScriptObj = scriptObj;
		}


		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.OnDispose();
			}
			else
			{
				this.OnFinalize();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}


	public partial class Attachments : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Hides Base.fScriptObj. Base still holds its own pointer, and Base.GetScriptObj returns
		/// that one.
		/// </summary>
		private unsafe CssAttachmentsObj *fScriptObj;

		private Dictionary<IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;

		private void OnDispose()
		{
			this.Cleanup();
		}

		private void OnFinalize()
		{
			this.Cleanup();
			GC.SuppressFinalize(this);
		}

		internal new unsafe CssAttachmentsObj* GetScriptObj()
		{
			return this.fScriptObj;
		}

		/// <summary>
		/// Declared new, not override, so a call made through a Base or ISubscribable reference
		/// that binds to Base reaches Base's dictionary rather than this one.
		/// </summary>
		public new virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public new virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.OnDispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			try
			{
				this.OnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}

	
	public partial class GenDataBlock : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Hides Base.fScriptObj; the typed pointer is returned by this class's GetScriptObj.
		/// </summary>
		private unsafe CssGenDataBlock *fScriptObj;

		private Dictionary<IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;

		private void OnDispose()
		{
			this.Cleanup();
		}

		private void OnFinalize()
		{
			this.Cleanup();
			GC.SuppressFinalize(this);
		}

		internal new unsafe CssGenDataBlock* GetScriptObj()
		{
			return this.fScriptObj;
		}

		/// <summary>
		/// Same rules as Base.Subscribe but against this class's own dictionary, which is used only
		/// when the call binds to this type.
		/// </summary>
		public new virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public new virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.OnDispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			try
			{
				this.OnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}


	public partial class LegacyFile : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Hides Base.fScriptObj; the typed pointer is returned by this class's GetScriptObj.
		/// </summary>
		private unsafe CssFileObject *fScriptObj;

		private Dictionary<IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;

		private void OnDispose()
		{
			this.Cleanup();
		}

		private void OnFinalize()
		{
			this.Cleanup();
			GC.SuppressFinalize(this);
		}

		internal new unsafe CssFileObject* GetScriptObj()
		{
			return this.fScriptObj;
		}

		/// <summary>
		/// Same rules as Base.Subscribe but against this class's own dictionary, which is used only
		/// when the call binds to this type.
		/// </summary>
		public new virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public new virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.OnDispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			try
			{
				this.OnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}


	public partial class LSection : Base, ISubscribable, IDisposable
	{
		/// <summary>
		/// Hides Base.fScriptObj; the typed pointer is returned by this class's GetScriptObj.
		/// </summary>
		private unsafe CssoLaySect *fScriptObj;

		private Dictionary<IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;

		private void OnDispose()
		{
			this.Cleanup();
		}

		private void OnFinalize()
		{
			this.Cleanup();
			GC.SuppressFinalize(this);
		}

		internal new unsafe CssoLaySect* GetScriptObj()
		{
			return this.fScriptObj;
		}

		/// <summary>
		/// Same rules as Base.Subscribe but against this class's own dictionary, which is used only
		/// when the call binds to this type.
		/// </summary>
		public new virtual unsafe void Subscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public new virtual unsafe void Unsubscribe(IDisposable dependency, CssObject *scriptObj)
		{
			if (this.fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (this.fDependencies.ContainsKey(key))
				{
					this.fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.OnDispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			try
			{
				this.OnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// The Rel values form a three-by-three grid numbered row times three plus column. The
		/// first letter after Rel picks the row (T, M, B) and the second picks the column (L, M,
		/// R). For example, RelMR is 1 * 3 + 2 = 5. LastFieldAdded sits outside the grid at -1.
		/// </summary>
		public enum EPosition
		{
			LastFieldAdded = -1,
			RelBL = 6,
			RelBM = 7,
			RelBR = 8,
			RelML = 3,
			RelMM = 4,
			RelMR = 5,
			RelTL = 0,
			RelTM = 1,
			RelTR = 2
		}
	}
}
