/*
 * Checks the library tree in the Library table. Rows with ParentID 0 form the first level, and a
 * folder's children are the rows that name it as parent; siblings are listed by Ordinal.
 * GetCollection takes null for the top level or an entry for a folder. Each entry's type is
 * derived from its Source.
 */
using System.Linq;
using GroundSchool.Core.DataModels;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class LibraryTests : StartedTest
    {
        private static void Entries(string values) =>
            TestHost.MainSql("INSERT INTO Library (ID, ParentID, Name, Description, isSection, Source, Ordinal) VALUES " + values);

        [Fact]
        public void TheLibraryOpensAtItsFirstLevelAndEachFolderListsItsChildren()
        {
            // Ordinal puts Weather (1) before Handbooks (2), and AIM (1) before PHAK (2). The
            // spaces around PHAK's source come out trimmed in the JSON.
            Entries("(1, 0, 'Handbooks', 'FAA handbooks', 1, '', 2), (2, 0, 'Weather', 'Advisory circular', 0, 'https://example.com/ac00-6.pdf', 1), " +
                    "(3, 1, 'PHAK', 'Aeronautical knowledge', 0, ' https://example.com/phak.docx ', 2), (4, 1, 'AIM', 'Aeronautical information', 0, 'https://example.com/aim', 1)");

            var top = Library.GetCollection(null);

            // The top level's title and description are fixed texts, not taken from any row.
            Assert.Equal("Library", top.Title);
            Assert.StartsWith("<p>This library provides access to documents, web pages, and other information", top.Description);
            Assert.Equal(new[] { "Weather", "Handbooks" }, top.Items.Select(i => i.Name).ToArray());
            // The type serialises as a number: 0 for the folder and 2 for the .pdf source. Below,
            // 1 is for the plain web page and 3 for the .docx.
            Assert.Equal("[{\"id\":2,\"parentId\":0,\"name\":\"Weather\",\"description\":\"Advisory circular\",\"isSection\":false,\"source\":\"https://example.com/ac00-6.pdf\",\"type\":2}," +
                         "{\"id\":1,\"parentId\":0,\"name\":\"Handbooks\",\"description\":\"FAA handbooks\",\"isSection\":true,\"source\":\"\",\"type\":0}]", top.ToJson());

            // Items[1] is Handbooks, since Weather sorts first.
            var handbooks = Library.GetCollection(top.Items[1]);

            Assert.Equal("Handbooks", handbooks.Title);
            Assert.Equal("FAA handbooks", handbooks.Description);
            Assert.Equal("[{\"id\":4,\"parentId\":1,\"name\":\"AIM\",\"description\":\"Aeronautical information\",\"isSection\":false,\"source\":\"https://example.com/aim\",\"type\":1}," +
                         "{\"id\":3,\"parentId\":1,\"name\":\"PHAK\",\"description\":\"Aeronautical knowledge\",\"isSection\":false,\"source\":\"https://example.com/phak.docx\",\"type\":3}]",
                         handbooks.ToJson());
            Assert.Equal("PHAK", Library.GetTitleForId(3));
            // An unknown id gives an empty title, and a non-folder entry lists no children.
            Assert.Equal("", Library.GetTitleForId(9));
            Assert.Empty(Library.GetListForParentId(3));
        }

        [Fact]
        public void TheTypeComesFromTheSourcesExtension()
        {
            // Null or blank sources give Folder even though isSection is 0 here. Both .doc and
            // .docx give Doc. A web page without an extension, or a .txt, gives Reference.
            Entries("(1, 0, 'a', '', 0, NULL, 1), (2, 0, 'b', '', 0, '  ', 2), (3, 0, 'c', '', 0, 'https://example.com/a.pdf', 3), (4, 0, 'd', '', 0, 'a.doc', 4), " +
                    "(5, 0, 'e', '', 0, 'a.docx', 5), (6, 0, 'f', '', 0, 'https://example.com/page', 6), (7, 0, 'g', '', 0, 'a.txt', 7)");

            Assert.Equal(new[] { Library.Type.Folder, Library.Type.Folder, Library.Type.Pdf, Library.Type.Doc, Library.Type.Doc, Library.Type.Reference, Library.Type.Reference },
                         Library.GetFirstLevelList().Select(e => e.LibraryType).ToArray());
        }
    }
}
