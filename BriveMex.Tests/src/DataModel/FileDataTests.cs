/*
 * Checks how FileData stores files. Stored rows are reused when the content and the name match.
 * They are reused on content alone when a file added from a path has no name. CleanFiles deletes
 * unreferenced rows and keeps those still used. SaveAsTemporaryFile writes the bytes under a
 * cleaned-up name that is unique for each call. Content is unique for each test, so hash lookups
 * never match rows left by other tests in the shared database.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BriveMex.DataModel.Entities;
using Common.DataModel.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class FileDataTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// The Guid makes every call's bytes, and so their hash, differ from anything stored
        /// before.
        /// </summary>
        private static byte[] NewContent() => Encoding.UTF8.GetBytes($"content {Guid.NewGuid()}");

        /// <summary>
        /// Opens its own context so the answer reflects committed rows only.
        /// </summary>
        private static bool Exists(int fileId)
        {
            using (var context = Factory.GetContext())
            {
                return context.GetQuery<FileData>().Any(x => x.Id == fileId);
            }
        }

        [TestMethod]
        public void AddFileReusesStoredFileWithSameContentAndName()
        {
            var data = NewContent();
            // TestData.Name adds a counter value, for example "plan 12", so the name is unique for
            // this run.
            var name = $"{TestData.Name("plan")}.rom";
            int firstId;
            using (var context = Factory.GetContext())
            {
                var first = FileData.AddFile("plans", name, data, context, true);
                context.SaveChanges();
                firstId = first.Id;
            }
            using (var context = Factory.GetContext())
            {
                var second = FileData.AddFile("plans", name, data, context, true);
                context.SaveChanges();
                // The second AddFile, in a new context, returns the stored row, so the ids match
                // and only one row carries the hash.
                Assert.AreEqual(firstId, second.Id);
                Assert.AreEqual(1, context.GetQuery<FileData>().Count(x => x.Hash == second.Hash));
            }
        }

        [TestMethod]
        public void SameContentUnderAnotherNameGetsItsOwnRow()
        {
            var data = NewContent();
            using (var context = Factory.GetContext())
            {
                // autoCleanEnabled is passed as false on every call in this test.
                var first = FileData.AddFile("plans", $"{TestData.Name("a")}.rom", data, context, true, autoCleanEnabled: false);
                context.SaveChanges();
                var second = FileData.AddFile("plans", $"{TestData.Name("b")}.rom", data, context, true, autoCleanEnabled: false);
                // Same bytes under another name give a separate object with an equal Hash, so the
                // hash depends on content alone. The second file is never saved.
                Assert.AreNotSame(first, second);
                Assert.AreEqual(first.Hash, second.Hash);
            }
        }

        [TestMethod]
        public void FileAddedFromPathWithoutNameIsMatchedOnContentAlone()
        {
            var data = NewContent();
            // A unique temporary folder, removed with everything in it in the finally block even
            // when an assertion fails.
            var directory = Path.Combine(Path.GetTempPath(), $"brivemex-files-{Guid.NewGuid():N}");
            Directory.CreateDirectory(directory);
            try
            {
                var path1 = Path.Combine(directory, "one.rom");
                var path2 = Path.Combine(directory, "two.rom");
                File.WriteAllBytes(path1, data);
                File.WriteAllBytes(path2, data);
                int firstId;
                using (var context = Factory.GetContext())
                {
                    // Added from a path, the file keeps no name or directory, so the second file
                    // at 238, with another name but the same bytes, must resolve to the first row.
                    var first = FileData.AddFile(path1, context, true, false);
                    context.SaveChanges();
                    Assert.IsNull(first.FileName);
                    Assert.IsNull(first.FileDirectory);
                    firstId = first.Id;
                }
                using (var context = Factory.GetContext())
                {
                    Assert.AreEqual(firstId, FileData.AddFile(path2, context, true, false).Id);
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [TestMethod]
        public void CleanFilesRemovesOnlyUnreferencedFiles()
        {
            int romId, looseId;
            using (var context = Factory.GetContext())
            {
                var design = TestData.CreateDesign(context, TestData.CreateOrder(context));
                // The ROM file is referenced by the design, and the loose file is referenced by
                // nothing.
                design.RomFile = FileData.AddFile("plans", $"{TestData.Name("rom")}.rom", NewContent(), context, false, autoCleanEnabled: false);
                var loose = FileData.AddFile("plans", $"{TestData.Name("loose")}.rom", NewContent(), context, false, autoCleanEnabled: false);
                context.SaveChanges();
                romId = design.RomFile.Id;
                looseId = loose.Id;
            }
            using (var context = Factory.GetContext())
            {
                // The count is at least one and not exactly one, because unreferenced files saved
                // by other tests in the shared database may be removed too.
                Assert.IsTrue(FileData.CleanFiles(context) >= 1);
                // The removals reach the database only with this SaveChanges, and they are checked
                // afterwards through fresh contexts.
                context.SaveChanges();
            }
            Assert.IsTrue(Exists(romId));
            Assert.IsFalse(Exists(looseId));
        }

        [TestMethod]
        public void CleanFilesKeepsFileUsedOnlyAsDesignImage()
        {
            int designId, imageId;
            using (var context = Factory.GetContext())
            {
                var design = TestData.CreateDesign(context, TestData.CreateOrder(context));
                var image = FileData.AddFile("images", $"{TestData.Name("image")}.png", NewContent(), context, false, autoCleanEnabled: false);
                // The image's only reference is this design link, and CleanFiles must treat it as
                // a use.
                design.OtherImages.Add(image);
                context.SaveChanges();
                designId = design.Id;
                imageId = image.Id;
            }
            using (var context = Factory.GetContext())
            {
                FileData.CleanFiles(context);
                context.SaveChanges();
            }
            Assert.IsTrue(Exists(imageId));
            using (var context = Factory.GetContext())
            {
                // Also checks that the link added through OtherImages is stored as a DesignImages
                // row that names the image.
                Assert.IsTrue(context.GetQuery<Design>().Any(x => x.Id == designId && x.DesignImages.Any(i => i.ImageId == imageId)));
            }
        }

        [TestMethod]
        public void SaveAsTemporaryFileWritesDataUnderASafeUniqueName()
        {
            var data = NewContent();
            var file = new FileData { Data = data };
            // The colon in the name is expected to come back as an underscore.
            var name = $"plan:{Guid.NewGuid():N}.pdf";
            var first = file.SaveAsTemporaryFile(name);
            var second = file.SaveAsTemporaryFile(name);
            try
            {
                Assert.AreEqual(name.Replace(':', '_'), Path.GetFileName(first));
                // Two saves under the same name get different paths, so the second does not
                // overwrite the first.
                Assert.AreNotEqual(first, second);
                CollectionAssert.AreEqual(data, File.ReadAllBytes(second));
            }
            finally
            {
                // Both temporary files are deleted even when an assertion fails.
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
