using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Start;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    // The entry-type catalogues, reached through the services the start registers.
    public class CatalogueTests
    {
        private static void Start()
        {
            Assert.Equal(0, Program.Run(new StringReader(string.Empty), new StringWriter()));
        }

        [Fact]
        public void DocumentEntryOpensItsEmbeddedDocumentOrItsOwnFile()
        {
            Start();
            var documents = ServiceContainer.Resolve<IDocumentTypeService>();
            var entry = new Connection { ID = Guid.NewGuid(), ConnectionType = ConnectionType.Document };
            entry.Document.DocumentType = DocumentConnectionType.Plaintext;
            entry.Document.Filename = "notes.txt";
            entry.Document.Data = System.Text.Encoding.UTF8.GetBytes("hello");

            Assert.Equal("Text", documents.Find(entry).Name);
            Assert.Null(documents.Find(DocumentConnectionType.Plaintext, "other"));
            Assert.Equal(new[] { "*.txt", "*.log" }, documents.GetFilter(entry));

            string path = documents.PrepareDocument(entry);
            Assert.Equal("notes.txt", Path.GetFileName(path));
            Assert.Equal("hello", File.ReadAllText(path));

            File.WriteAllText(path, "changed");
            entry.Document.DocumentDataMode = DocumentDataMode.UseLocalFile;
            entry.Document.Filename = path;
            Assert.Equal(path, documents.PrepareDocument(entry));
            Assert.Equal("changed", documents.ExportDocumentToString(entry));
        }
    }
}
