/*
 * Exercises the Notes data layer against XML files that each test writes itself. The constructor
 * points CommonDataFunctions' shared static file paths into a per-instance temp folder. Each test
 * writes a file's contents directly, calls the layer and checks the result, and Dispose deletes
 * the folder. The last two tests skip the layer and deserialize widget XML with XmlSerializer
 * straight into the external note and list types.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using BelreRio.Classes;
using BelreRio.DAL.Common;
using Xunit;

namespace Tests.NotesData
{
    /// <summary>
    /// Data jobs of the Notes layer that run without WPF. The data file paths are the code's own
    /// public static fields; each test points the ones it uses into a fresh temp folder.
    /// </summary>
    [Collection("NotesData")]
    public class NotesDataTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance gives every test its own folder, since xUnit builds a fresh
        /// instance for each test.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "NotesData_" + Guid.NewGuid().ToString("N"));

        public NotesDataTests()
        {
            Directory.CreateDirectory(_dir);
            // These fields are static and shared, so every test sets them again here; the
            // NotesData collection keeps these tests from running in parallel while the fields are
            // reassigned.
            CommonDataFunctions.NotesFile = Path.Combine(_dir, "Notes.xml");
            CommonDataFunctions.ListFile = Path.Combine(_dir, "ToDoLists.xml");
            CommonDataFunctions.UsersEmailFile = Path.Combine(_dir, "UsersEmail.xml");
            CommonDataFunctions.ProviderSettingsFile = Path.Combine(_dir, "ProviderSettings.xml");
        }

        public void Dispose()
        {
            // The recursive delete removes whatever files the test and the code under test wrote
            // into the folder.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void NewNoteIdFollowsTheLastNote()
        {
            // The last note's id is 7, so the expected new id is 8; as 7 is also the largest id,
            // this case does not tell last from largest.
            File.WriteAllText(CommonDataFunctions.NotesFile, "<DataRoot><Note Id=\"3\"/><Note Id=\"7\"/></DataRoot>");

            Assert.Equal(8, new NoteClass().GetNewNoteID());
        }

        [Fact]
        public void NewListIdFollowsTheLastList()
        {
            // A single list with id 2 gives an expected new id of 3.
            File.WriteAllText(CommonDataFunctions.ListFile, "<DataRoot><List Id=\"2\"/></DataRoot>");

            Assert.Equal(3, new ToDoListClass().GetNewListID());
        }

        [Fact]
        public void EmailAddressIsKeptOnceAndReadBack()
        {
            // The file starts as an empty root element holding no addresses.
            File.WriteAllText(CommonDataFunctions.UsersEmailFile, "<DataRoot></DataRoot>");
            UserClass user = new UserClass();

            // The first save of an address returns true; saving the same address again returns
            // false, and the read-back shows no second entry was added.
            Assert.True(user.SaveEmailAddress("ann@example.com"));
            Assert.False(user.SaveEmailAddress("ann@example.com"));
            Assert.Equal(new[] { "ann@example.com" }, user.GetUserEmailAddresses());
        }

        [Fact]
        public void ProviderSettingsAreReadFromTheSeedShape()
        {
            // Two providers in the file's attribute shape; the attribute UserForEmailSetting is
            // read into the property UseForEmailSetting, True for the first and False for the
            // second.
            File.WriteAllText(CommonDataFunctions.ProviderSettingsFile, "<DataRoot>"
                + "<Provider Id=\"1\" Name=\"Google\" SMTPProvider=\"smtp.gmail.com\" UseForIntCal=\"True\" UserForEmailSetting=\"True\" RequireAuthenication=\"True\" IsDefault=\"True\" IsEnabled=\"True\" IsSynchUse=\"False\"/>"
                + "<Provider Id=\"2\" Name=\"Windows\" SMTPProvider=\"\" UseForIntCal=\"True\" UserForEmailSetting=\"False\" RequireAuthenication=\"False\" IsDefault=\"True\" IsEnabled=\"True\" IsSynchUse=\"True\" />"
                + "</DataRoot>");

            var providers = new ProviderSettingsClass().GetProviderSettings();

            // Indexes 0 and 1 are expected to match the first and second elements in file order.
            Assert.Equal(2, providers.Count);
            Assert.Equal("smtp.gmail.com", providers[0].ProviderSMTPSetting);
            Assert.True(providers[0].UseForEmailSetting);
            Assert.False(providers[1].UseForEmailSetting);
        }

        [Fact]
        public void WidgetNoteShapeReadsIntoExternalNote()
        {
            // Shape of a media note in NotesSmartLet.xml / SmartLets\Note_<id>.xml
            string xml = "<Note Id=\"5\" X=\"10\" Y=\"20\" NoteCreationDate=\"20240101120000\" NoteUpdationDate=\"20240102120000\">"
                + "<NoteText>Buy milk</NoteText><NoteState>Audio</NoteState><AudioInfo>C:\\Data\\Voices\\Voice_5.wav</AudioInfo>"
                + "<StopVisibilty>Collapsed</StopVisibilty><IsChecked>False</IsChecked><LoadedBehavior>Manual</LoadedBehavior></Note>";

            // Uses XmlSerializer alone, so this checks only that the external Note type takes the
            // Id attribute and the child element texts.
            var note = (ExternalNotesLibrary.Note)new XmlSerializer(typeof(ExternalNotesLibrary.Note)).Deserialize(new StringReader(xml));

            Assert.Equal("5", note.Id);
            Assert.Equal("Buy milk", note.NoteText);
            Assert.Equal("C:\\Data\\Voices\\Voice_5.wav", note.AudioInfo);
            Assert.Equal("Collapsed", note.StopVisibilty);
        }

        [Fact]
        public void WidgetListShapeReadsIntoExternalList()
        {
            // Shape of a list in ToDoListsSmartLet.xml / SmartLets\NoteList_<id>.xml
            string xml = "<List Id=\"4\" X=\"0\" Y=\"0\" ListCreationDate=\"20240101120000\" ListUpdationDate=\"20240101120000\">"
                + "<Title>Groceries</Title><Author>1001</Author><IsTrashed>False</IsTrashed><Top>0</Top><Height>700</Height>"
                + "<ListDownwardScrollable>True</ListDownwardScrollable><ToDoItems /></List>";

            // Same check for the external List type: the Id attribute and child elements must map
            // onto its properties.
            var list = (ExternalNotesListLibrary.List)new XmlSerializer(typeof(ExternalNotesListLibrary.List)).Deserialize(new StringReader(xml));

            Assert.Equal("4", list.Id);
            Assert.Equal("Groceries", list.Title);
            // Height comes back as the string 700, so the list type keeps this value as text.
            Assert.Equal("700", list.Height);
        }
    }
}
