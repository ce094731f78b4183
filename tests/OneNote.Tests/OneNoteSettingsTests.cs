/*
 * Tests the static OneNoteSettings against Settings.XML. The constructor points
 * PreferenceDirectory at a fresh temporary folder and resets the placement and section fields.
 * Each test then writes or reads the file and checks both the static values and the file's
 * contents. TrueInFile lists the names of the root's children whose text is "True".
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OneNote.FormObjects;
using Xunit;

namespace OneNote.Tests
{
    /// <summary>
    /// Reads and writes Settings.XML in a new temporary PreferenceDirectory, from the default values.
    /// </summary>
    public class OneNoteSettingsTests : IDisposable
    {
        /// <summary>
        /// The folder is not created here. Dispose's Directory.Delete throws if it is missing, so
        /// each test must cause the folder to be made.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public OneNoteSettingsTests()
        {
            OneNoteSettings.PreferenceDirectory = _directory;
            // These values are static and outlive each test, so they are reset here.
            OneNoteSettings.SelectInsertAtCursor();
            OneNoteSettings.AlwaysInSection = false;
            OneNoteSettings.SectionName = "";
            OneNoteSettings.SectionId = "";
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        private string[] TrueInFile()
        {
            XDocument settings = XDocument.Load(Path.Combine(_directory, "Settings.XML"));
            return settings.Root.Elements().Where(setting => setting.Value == "True").Select(setting => setting.Name.LocalName).ToArray();
        }

        [Fact]
        public void WritesAndReadsBackTheChosenPlacement()
        {
            OneNoteSettings.SelectInsertInUnfiled();
            OneNoteSettings.AlwaysInSection = true;
            OneNoteSettings.SectionName = "Meetings";
            OneNoteSettings.SectionId = "{A1D6C2F0-1B2C-4D3E-8F40-000000000002}{1}{B0}";
            OneNoteSettings.WriteXmlSettings();
            // Changing every value after writing shows that ReadXmlSettings restores them from the
            // file, not from memory.
            OneNoteSettings.SelectPromptForPage();
            OneNoteSettings.AlwaysInSection = false;
            OneNoteSettings.SectionName = "";
            OneNoteSettings.SectionId = "";

            OneNoteSettings.ReadXmlSettings();
            Assert.True(OneNoteSettings.InsertInUnfiled);
            Assert.False(OneNoteSettings.PromptForPage);
            Assert.True(OneNoteSettings.AlwaysInSection);
            Assert.Equal("Meetings", OneNoteSettings.SectionName);
            Assert.Equal("{A1D6C2F0-1B2C-4D3E-8F40-000000000002}{1}{B0}", OneNoteSettings.SectionId);
        }

        [Fact]
        public void RewritesAFileNamingTwoPlacementsWithInsertAtCursor()
        {
            Directory.CreateDirectory(_directory);
            // This file marks two placements True. After reading, only InsertAtCursor stays set,
            // and the file is rewritten to match.
            File.WriteAllText(Path.Combine(_directory, "Settings.XML"),
                "<output_config>\n  <InsertAtCursor>True</InsertAtCursor>\n  <InsertInNewPage>True</InsertInNewPage>\n</output_config>");

            OneNoteSettings.ReadXmlSettings();
            Assert.True(OneNoteSettings.InsertAtCursor);
            Assert.False(OneNoteSettings.InsertInNewPage);
            Assert.Equal(new[] { "InsertAtCursor" }, TrueInFile());
        }

        [Fact]
        public void CreatesAMissingFileWithTheDefaults()
        {
            // No file exists yet. Reading creates one in which InsertAtCursor is the only True
            // setting.
            OneNoteSettings.ReadXmlSettings();
            Assert.Equal(new[] { "InsertAtCursor" }, TrueInFile());
        }
    }
}
