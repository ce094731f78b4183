/*
 * Holds the add-in's insertion preferences in static properties and saves them as a flat XML file
 * under PreferenceDirectory. ReadXmlSettings loads that file through Read when it exists. If the
 * file is missing, Read hits an exception, or the file is rejected, it writes the current values
 * back out through WriteXmlSettings, so a file exists afterwards. PromptForPage, InsertAtCursor,
 * InsertInUnfiled and InsertInNewPage act as a single choice: each Select method sets exactly one
 * of them. Read either accepts a file with exactly one of them True or falls back to
 * InsertAtCursor alone. PreferenceDirectory has to be assigned before either read or write runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace OneNote.FormObjects
{
    static class OneNoteSettings
    {
        /// <summary>
        /// The leading backslash lets this be appended straight onto PreferenceDirectory, which
        /// therefore should not end in a separator; "Prefs" gives "Prefs\Settings.XML".
        /// </summary>
        private const string File = "\\Settings.XML";
        public static bool PromptForPage { get; set; }
        /// <summary>
        /// The default is true so that the four-way insertion choice starts as insert-at-cursor
        /// before any file has been read.
        /// </summary>
        public static bool InsertAtCursor { get; set; } = true;
        public static bool InsertInUnfiled { get; set; }
        public static bool InsertInNewPage { get; set; }
        /// <summary>
        /// AlwaysInSection, SectionName and SectionId are saved and loaded independently of the
        /// four-way choice and never count toward Read's check. The two strings start empty rather
        /// than null.
        /// </summary>
        public static bool AlwaysInSection { get; set; } = false;
        public static string SectionName { get; set; } = "";
        public static string SectionId { get; set; } = "";

        /// <summary>
        /// No default is set. Both the read and the write paths build the file path from this
        /// value.
        /// </summary>
        public static string PreferenceDirectory { get; set; }

        /// <summary>
        /// Reads only when both the directory and the file exist. Every other outcome rewrites the
        /// file from whatever the properties hold at that point. After a rejected file that means
        /// InsertAtCursor alone, plus any section values Read managed to load.
        /// </summary>
        public static void ReadXmlSettings()
        {
            bool worked = false;

            if (Directory.Exists(PreferenceDirectory) && System.IO.File.Exists(PreferenceDirectory + File))
            {
                worked = Read();
            }
            if (!worked)
            {
                WriteXmlSettings();
            }
        }

        /// <summary>
        /// Creates the directory if needed, then replaces the whole file with one output_config
        /// root holding one child element per property. Booleans go through Convert.ToString as
        /// True or False, the exact spelling Read compares against. Any exception is shown in a
        /// message box and not rethrown.
        /// </summary>
        public static void WriteXmlSettings()
        {
            if (!Directory.Exists(PreferenceDirectory))
            {
                Directory.CreateDirectory(PreferenceDirectory + "\\");
            }

            try
            {
                XmlTextWriter settingsWrite = new XmlTextWriter(PreferenceDirectory + File, System.Text.Encoding.UTF8);
                settingsWrite.Formatting = Formatting.Indented;
                settingsWrite.WriteStartElement("output_config");

                settingsWrite.WriteStartElement("PromptForPage");
                settingsWrite.WriteString(Convert.ToString(PromptForPage));
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("InsertAtCursor");
                settingsWrite.WriteString(Convert.ToString(InsertAtCursor));
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("InsertInUnfiled");
                settingsWrite.WriteString(Convert.ToString(InsertInUnfiled));
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("InsertInNewPage");
                settingsWrite.WriteString(Convert.ToString(InsertInNewPage));
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("AlwaysInSection");
                settingsWrite.WriteString(Convert.ToString(AlwaysInSection));
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("SectionName");
                settingsWrite.WriteString(SectionName);
                settingsWrite.WriteEndElement();

                settingsWrite.WriteStartElement("SectionId");
                settingsWrite.WriteString(SectionId);
                settingsWrite.WriteEndElement();

                settingsWrite.WriteEndElement();

                // Close flushes the writer and releases the file. It is reached only when every
                // write before it succeeded.
                settingsWrite.Close();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Walks every element and handles known names, ignoring the rest. setCount counts how many
        /// of the four insertion flags were True. A True flag clears the other three while a False
        /// one clears only itself, so the last True flag in document order wins. On an exception it
        /// closes the reader, shows the message and returns false.
        /// </summary>
        private static bool Read()
        {
            ushort setCount = 0;
            XmlTextReader settingsRead = null;
            try
            {
                settingsRead = new XmlTextReader(PreferenceDirectory + File);
                // A DOCTYPE in the file is skipped rather than processed.
                settingsRead.DtdProcessing = DtdProcessing.Ignore;
                while (settingsRead.Read())
                {
                    if (settingsRead.NodeType == XmlNodeType.Element)
                    {
                        switch (settingsRead.Name)
                        {
                            case "PromptForPage":
                                {
                                    // ReadInnerXml returns the element's raw content and advances
                                    // past it. The comparison is exact, so "true" or " True "
                                    // count as False.
                                    if (settingsRead.ReadInnerXml() == "True")
                                    {

                                        PromptForPage = true;
                                        InsertAtCursor = false;
                                        InsertInUnfiled = false;
                                        InsertInNewPage = false;
                                        setCount++;
                                    }
                                    else
                                    {
                                        PromptForPage = false;
                                    }
                                    break;
                                }
                            case "InsertAtCursor":
                                {
                                    if (settingsRead.ReadInnerXml() == "True")
                                    {
                                        PromptForPage = false;
                                        InsertAtCursor = true;
                                        InsertInUnfiled = false;
                                        InsertInNewPage = false;
                                        setCount++;
                                    }
                                    else
                                    {
                                        InsertAtCursor = false;
                                    }
                                    break;
                                }
                            case "InsertInUnfiled":
                                {
                                    if (settingsRead.ReadInnerXml() == "True")
                                    {
                                        PromptForPage = false;
                                        InsertAtCursor = false;
                                        InsertInUnfiled = true;
                                        InsertInNewPage = false;
                                        setCount++;
                                    }
                                    else
                                    {
                                        InsertInUnfiled = false;
                                    }
                                    break;
                                }
                            case "InsertInNewPage":
                                {
                                    if (settingsRead.ReadInnerXml() == "True")
                                    {
                                        PromptForPage = false;
                                        InsertInNewPage = true;
                                        InsertAtCursor = false;
                                        InsertInUnfiled = false;
                                        setCount++;
                                    }
                                    else
                                    {
                                        InsertInNewPage = false;
                                    }
                                    break;
                                }
                            case "AlwaysInSection":
                                {
                                    // AlwaysInSection takes part in no exclusivity rule and leaves
                                    // setCount alone.
                                    AlwaysInSection = (settingsRead.ReadInnerXml() == "True");
                                    break;
                                }
                            case "SectionName":
                                {
                                    SectionName = settingsRead.ReadInnerXml();
                                    break;
                                }
                            case "SectionId":
                                {
                                    SectionId = settingsRead.ReadInnerXml();
                                    break;
                                }
                        }
                    }
                }

                settingsRead.Close();

            }

            catch (Exception Ex)
            {
                settingsRead?.Close();
                MessageBox.Show(Ex.Message);
                return false;
            }

            // Exactly one True insertion flag is accepted. Zero, for example all four False, or
            // two or more, for example PromptForPage and InsertInNewPage both True giving setCount
            // 2, resets to InsertAtCursor alone. It then returns false, so ReadXmlSettings
            // rewrites the file.
            if (setCount == 1)
            {
                return true;
            }
            else
            {
                InsertAtCursor = true;
                InsertInUnfiled = false;
                PromptForPage = false;
                InsertInNewPage = false;
                return false;
            }
        }

        /// <summary>
        /// Each Select method sets one insertion flag and clears the other three, the same rule
        /// Read enforces. None of them saves, so WriteXmlSettings has to be called to keep the
        /// choice.
        /// </summary>
        public static void SelectInsertAtCursor()
        {
            InsertAtCursor = true;
            InsertInUnfiled = false;
            PromptForPage = false;
            InsertInNewPage = false;
        }

        public static void SelectPromptForPage()
        {
            InsertAtCursor = false;
            InsertInUnfiled = false;
            PromptForPage = true;
            InsertInNewPage = false;
        }

        public static void SelectInsertInUnfiled()
        {
            InsertAtCursor = false;
            InsertInUnfiled = true;
            PromptForPage = false;
            InsertInNewPage = false;
        }

        public static void SelectInsertInNewPage()
        {
            InsertAtCursor = false;
            InsertInUnfiled = false;
            PromptForPage = false;
            InsertInNewPage = true;
        }
    }
}
