/*
 * Stores a file's bytes in the database with an uppercase hex SHA-256 hash, an optional name and
 * directory, and links to designs, design images, report templates and images. AddFile hashes the
 * content and, when asked, reuses a row with the same hash and file name: it checks the caller's
 * list first, then the database, and otherwise adds a new row. Either way it can then call
 * CleanFiles. CleanFiles deletes up to 1000 rows that nothing references and that are not among
 * the files passed to it. CleanAllFiles repeats that cleanup, saving after each pass.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace BriveMex.DataModel.Entities
{
    public class FileData : ExtendedEntityBase<FileData>
    {

        [StringLength(SmallFieldMaxLength)]
        public virtual string FileName { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string FileDirectory { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Hash { get; set; }

        /// <summary>
        /// Full file content; Hash is kept as the SHA-256 of these bytes by AddFile and UpdateData.
        /// </summary>
        public virtual byte[] Data { get; set; }

        #region navigation properties

        /// <summary>
        /// Design points at FileData twice, so InverseProperty tells each collection which Design
        /// reference it mirrors.
        /// </summary>
        [InverseProperty(nameof(Design.ImageFile))]
        public virtual ICollection<Design> DesignsWithImageFiles { get; set; }

        [InverseProperty(nameof(Design.RomFile))]
        public virtual ICollection<Design> DesignsWithRomFiles { get; set; }

        public virtual ICollection<DesignImage> DesignImages { get; set; }

        public virtual ICollection<ReportTemplate> ReportTemplates { get; set; }

        public virtual ICollection<ImageData> Images { get; set; }
        #endregion

        public FileData()
        {

        }

        /// <summary>
        /// Used only by AddFile, after the hash has been computed.
        /// </summary>
        private FileData(string directory, string fileName, string hash, byte[] data)
        {
            FileName = fileName;
            FileDirectory = directory;
            Hash = hash;
            Data = data;
        }

        /// <summary>
        /// When useFileNameAndDirectory is false, both name and directory are stored as null, so a
        /// reuse match compares null names and in effect matches on hash alone.
        /// </summary>
        public static FileData AddFile(string filePath, IDataContext context, bool useExistingIfValid, bool useFileNameAndDirectory = true, List<FileData> existingFiles = null, bool autoCleanEnabled = true)
        {
            var directory = Path.GetDirectoryName(filePath);
            string fileName = null;
            if (useFileNameAndDirectory)
            {
                fileName = Path.GetFileName(filePath);
            }
            Directory.CreateDirectory(directory);

            var data = File.ReadAllBytes(filePath);
            return AddFile(useFileNameAndDirectory ? directory : null, fileName, data, context, useExistingIfValid, existingFiles, autoCleanEnabled);
        }

        public static FileData AddFile(string directory, string fileName, byte[] data, IDataContext context, bool useExistingIfValid, List<FileData> existingFiles = null, bool autoCleanEnabled = true)
        {
            var fileHash = GetFileHash(data);
            FileData newFile;
            if (useExistingIfValid)
            {
                FileData existingFile = null;
                if (existingFiles != null)
                {
                    // The caller's list is searched first, so files added earlier through the same
                    // list are found without a query.
                    existingFile = existingFiles.FirstOrDefault(x => x.Hash == fileHash && x.FileName == fileName);
                }

                if (existingFile == null)
                {
                    existingFile = context.GetQuery<FileData>().FirstOrDefault(o => o.Hash == fileHash && o.FileName == fileName);
                }

                if (existingFile != null)
                {
                    if (autoCleanEnabled)
                    {
                        // The reused row and every file in the list are passed as exclusions, so
                        // cleanup does not delete them while they still have no references.
                        CleanFiles(context, (existingFiles ?? new List<FileData>()).Concat(new[] { existingFile }).ToArray());
                    }
                    if (existingFiles != null)
                    {
                        if (!existingFiles.Contains(existingFile))
                        {
                            existingFiles.Add(existingFile);
                        }
                    }
                    return existingFile;
                }
            }

            newFile = new FileData(directory, fileName, fileHash, data);
            context.Add(newFile);
            if (existingFiles != null)
            {
                existingFiles.Add(newFile);
            }

            if (autoCleanEnabled)
            {
                // Without a list, only the new file is excluded from cleanup.
                CleanFiles(context, existingFiles?.ToArray() ?? new[] { newFile });
            }
            return newFile;
        }

        private static LockOptions _cleanFilesLock = new LockOptions(1, 1, TimeSpan.FromMinutes(1));
        public static void CleanAllFiles(IDataContextFactory dataContextFactory)
        {
            int count;
            using (var context = dataContextFactory.GetContext(false, false))
            {
                // Each CleanFiles pass deletes at most 1000 rows and saving removes them from the
                // next query, so the loop stops on the first empty pass: 2500 unused files take
                // passes of 1000, 1000, 500 and 0.
                do
                {
                    count = FileData.CleanFiles(context);
                    context.SaveChanges(true, true, false, 10);
                } while (count > 0);
            }
        }

        public static int CleanFiles(IDataContext context, params FileData[] ignoreFiles)
        {
            return _cleanFilesLock.ExecuteIfAvailable(() =>
            {
                var validFileIds = new List<int>();
                validFileIds.AddRange(ignoreFiles.Select(x => x.Id));
                validFileIds = validFileIds.Distinct().ToList();

                // A file counts as unused when all five navigation collections are empty. Only Id
                // and ModifiedDate are selected, so the Data bytes are not loaded.
                var unusedFiles = context.GetQuery<FileData>().Where(x => !validFileIds.Contains(x.Id)
                                                                    && !x.DesignsWithRomFiles.Any()
                                                                    && !x.DesignsWithImageFiles.Any()
                                                                    && !x.DesignImages.Any()
                                                                    && !x.ReportTemplates.Any()
                                                                    && !x.Images.Any())
                    .Select(x => new { x.Id, x.ModifiedDate }).Take(1000).ToList();

                foreach (var unusedFile in unusedFiles)
                {
                    // A stub with only the key and ModifiedDate is attached and deleted, so the
                    // full row never needs to be fetched.
                    var file = new FileData
                    {
                        Id = unusedFile.Id,
                        ModifiedDate = unusedFile.ModifiedDate
                    };
                    context.Attach(file);
                    context.Delete(file);
                }
                // The number found in this pass; CleanAllFiles loops until it is zero.
                return unusedFiles.Count;
            });
        }

        public static string GetFileHash(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new InvalidOperationException($"File not found: {filePath}");
            }
            using (var stream = File.OpenRead(filePath))
            {
                var sha = new SHA256Managed();
                // BitConverter yields "AB-CD-..." in uppercase; removing the dashes gives 64 hex
                // characters, the same format as the byte overload, so both hashes can be
                // compared.
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        public static string GetFileHash(byte[] data)
        {
            // Null data gives a null hash instead of an exception.
            if (data == null) return null;
            var sha = new SHA256Managed();
            return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Data and Hash are replaced together so they stay consistent; the name and directory are
        /// left as they were.
        /// </summary>
        public void UpdateData(string filePath)
        {
            var data = File.ReadAllBytes(filePath);
            this.Data = data;
            this.Hash = GetFileHash(data);
        }

        public string SaveAsTemporaryFile(string fileName)
        {
            // The name is sanitized, placed in the temp folder and passed through
            // IOHelper.MakeUnique; the resulting path is returned.
            var path = IOHelper.MakeUnique(Path.Combine(IOHelper.GetTempPath(), fileName.GetSafeFilename()));
            File.WriteAllBytes(path, this.Data);
            return path;
        }

        public string SaveWithTempFileName(string extension)
        {
            // Only the generated temp name with the new extension is kept, for example
            // "tmp1A2B.tmp" with "pdf" becomes "tmp1A2B.pdf".
            var file = Path.GetFileName(Path.ChangeExtension(Path.GetTempFileName(), extension));
            return SaveAsTemporaryFile(file);
        }

    }
}
