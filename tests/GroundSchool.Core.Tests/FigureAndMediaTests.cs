/*
 * Checks how figures, embedded images and sounds stored as blobs in the main database reach
 * callers, on top of the sample data that StartedTest provides. Each test adds Images or
 * BinaryData rows through TestHost.MainSql, then reads them back through
 * ReferenceImagesCollection, Image, RalreviaHelper.Images or RalreviaHelper.Sounds. Those helpers
 * write a blob into the Ralrevia images folder and return its path. So the assertions compare
 * paths built by InImages and bytes read back from disk.
 */
using System;
using System.IO;
using System.Linq;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Ralrevia;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class FigureAndMediaTests : StartedTest
    {
        /// <summary>
        /// Expected path of an extracted image: the image id, then its stored name, then the stored
        /// file's extension in lower case, e.g. 1FIGURE1.png or 6FIGURE1.gif from fig.GIF.
        /// </summary>
        private static string InImages(string file) => Path.Combine(ApplicationData.Instance.RalreviaImagesFolder, file);

        [Fact]
        public void ReferenceFiguresAreGroupedBySectionAndFoundForAQuestionOrAQuiz()
        {
            TestHost.MainSql("INSERT INTO FigureSections (FigureSectionID, FigureSection) VALUES (2, 'Charts')");
            // Row 4 (PicType 0) and row 5 (section 0) are there to be left out of every section
            // list. Row 3 uses its own name as its description.
            TestHost.MainSql("INSERT INTO Images (ID, ImageName, FileName, BinImage, \"DESC\", PixelsPerNM, FigureSectionID, PicType, SortBy) VALUES " +
                             "(2, 'FIGURE2', 'f2.png', X'00', 'Sectional chart', 12, 2, 3, 2), (3, 'FIGURE3', 'f3.png', X'00', 'FIGURE3', 0, 2, 3, 1), " +
                             "(4, 'LOGO', 'logo.png', X'00', '', 0, 2, 0, 0), (5, 'LOOSE', 'loose.png', X'00', '', 0, 0, 3, 0)");
            // Question 20 refers to figures 3 and 2, while the quiz built below is for question
            // 40, whose only figure in the sample data is 1.
            TestHost.MainSql("INSERT INTO QuestionsRefImages (QuestionID, ImageID) VALUES (20, 3), (20, 2)");
            var session = SessionManager.Current;
            session.Questions = Question.GetList(new[] { 40 });
            // MoveNext returns the first quiz of the session's question list, here question 40's.
            var quiz = new QuizAdapter(session).MoveNext();

            var figures = ReferenceImagesCollection.Instance;

            // only reference figures (PicType 3) of a section, each section in SortBy order
            Assert.Equal(new[] { "1 Airplane figures: 1", "2 Charts: 3,2" },
                         figures.Sections.Select(s => $"{s.Id} {s.Name}: {string.Join(",", s.Images.Select(i => i.Id))}").ToArray());
            Assert.Equal(new[] { 1, 3, 2 }, figures.AllImages.Select(i => i.Id).ToArray());
            // Sorted because ForQuestionId's order is not under test.
            Assert.Equal(new[] { 2, 3 }, figures.ForQuestionId(20).Select(i => i.Id).OrderBy(i => i).ToArray());
            Assert.Equal(new[] { 1 }, figures.GetImageIdsForQuiz(quiz));
            Assert.True(figures.HasImages(quiz));
            // A null quiz gives false rather than an exception.
            Assert.False(figures.HasImages(null));
            Assert.Equal("Charts", figures.GetSectionNameForImageId(2));
            // A description that is blank or equal to the name leaves just the name (FIGURE3);
            // otherwise it reads name - description. Here pixelsPerNM is written as a string.
            Assert.Equal("[{\"id\":1,\"name\":\"Airplane figures\",\"images\":[{\"id\":1,\"formattedName\":\"FIGURE1 - Figure 1. Forces on an airplane\",\"pixelsPerNM\":\"0\"}]}," +
                         "{\"id\":2,\"name\":\"Charts\",\"images\":[{\"id\":3,\"formattedName\":\"FIGURE3\",\"pixelsPerNM\":\"0\"}," +
                         "{\"id\":2,\"formattedName\":\"FIGURE2 - Sectional chart\",\"pixelsPerNM\":\"12\"}]}]", figures.ToJson());
            // This list writes pixelsPerNM as a number with two decimals (12 becomes 12.00), and
            // builds the path from the scheme argument plus the extracted file's path.
            Assert.Equal("[{\"id\":2,\"name\":\"FIGURE2\",\"section\":\"Charts\",\"pixelsPerNM\":12.00,\"path\":\"file://" + InImages("2FIGURE2.png") + "\"}]",
                         Image.GetReferenceImageListJson(new[] { Image.GetById(2) }, "file"));
        }

        [Fact]
        public void AnImageIsWrittenIntoTheCallersImagesFolderAndEmbeddedByNameOrId()
        {
            // Extracts image 1 of the sample data to disk and returns its path. An unknown id such
            // as 99 gives an empty string instead.
            var file = RalreviaHelper.Images.ForId(1);

            Assert.Equal(InImages("1FIGURE1.png"), file);
            var bytes = File.ReadAllBytes(file);
            Assert.Equal(67, bytes.Length);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4).ToArray());
            var base64 = RalreviaHelper.Images.ToBase64(1);
            Assert.StartsWith("iVBORw0KGgo", base64);
            Assert.Equal(Convert.ToBase64String(bytes), base64);
            // Lookup by name ignores case: figure1 finds FIGURE1.
            Assert.Equal(base64, RalreviaHelper.Images.ToBase64("figure1"));
            Assert.Equal("FIGURE1", RalreviaHelper.Images.NameForId(1));
            Assert.Equal("", RalreviaHelper.Images.ForId(99));

            // <%name%> becomes a bare source and {{figN}} an img tag for image N; {{fig0}} is left
            // as written in both renderings. With a scheme, the unknown <%NOPE%> becomes empty.
            // Without one, the data prefix is still written for it, with an empty payload.
            const string html = "<p><%figure1%>|{{fig1}}|{{fig0}}|<%NOPE%></p>";
            Assert.Equal($"<p>file://{file}|<img alt=\"\" src=\"file://{file}\">|{{{{fig0}}}}|</p>", RalreviaHelper.Images.RenderEmbeded(html, "file"));
            Assert.Equal($"<p>data:image/png;base64,{base64}|<img alt=\"\" src=\"data:image/png;base64,{base64}\">|{{{{fig0}}}}|data:image/png;base64,</p>",
                         RalreviaHelper.Images.RenderEmbeded(html));
        }

        [Fact]
        public void AnImageByNamePrefersTheCurrentGroupsAndTestsOwnAndIgnoresOtherTests()
        {
            // Row 6 reuses the name FIGURE1 but belongs to group 1 and test 1, and ForName picks
            // it over sample image 1. Row 8 belongs to test 2 and is not found at all.
            TestHost.MainSql("INSERT INTO Images (ID, GroupID, TestID, ImageName, FileName, BinImage) VALUES " +
                             "(6, 1, 1, 'FIGURE1', 'fig.GIF', X'474946'), (8, 1, 2, 'CHART', 'chart.png', X'00')");

            Assert.Equal(InImages("6FIGURE1.gif"), RalreviaHelper.Images.ForName("figure1"));
            Assert.Equal(new byte[] { 0x47, 0x49, 0x46 }, File.ReadAllBytes(InImages("6FIGURE1.gif")));
            Assert.Equal("", RalreviaHelper.Images.ForName("CHART"));
        }

        [Fact]
        public void ASoundIsExtractedFromBinaryDataPreferringTheGroupsOwn()
        {
            // CORRECT exists for group 0 and group 1, and the group-1 row wins. WRONG exists only
            // for group 2 and is not found. APPLAUSE has no row.
            TestHost.MainSql("INSERT INTO BinaryData (ID, GroupID, ImageName, FileName, BinData) VALUES " +
                             "(1, 0, 'CORRECT', 'correct.wav', X'00'), (2, 1, 'CORRECT', 'Correct.MP3', X'0102'), (3, 2, 'WRONG', 'wrong.wav', X'03')");

            // Reading the property writes the file and returns its path, which is named without an
            // id prefix and has a lower-case extension.
            var file = RalreviaHelper.Sounds.CORRECT;

            Assert.Equal(InImages("CORRECT.mp3"), file);
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(file));
            Assert.Equal("", RalreviaHelper.Sounds.WRONG);
            Assert.Equal("", RalreviaHelper.Sounds.APPLAUSE);
        }
    }
}
