/*
 * Builds the list of chart series a user can choose from and writes it as a JSON array.
 * GetInstance first adds the all-chapters and simulated-test series, marking as selected the one
 * that matches the requested variant, or all chapters for any other variant. It then adds three
 * by-chapter moving-average series, then one SINGLECHAPTER entry per chapter of the test with its
 * id and a score from the study progress service. Each tuple holds variant, caption, attribute,
 * score and selected flag in that order.
 */
using System.Collections.Generic;
using System;
using System.Text;
using GroundSchool.Core.Utils;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.DataModels.UserDatabase.RawSql;
using CommonLibrary;

namespace GroundSchool.Core.StudyProgress
{
    public class ProgressSeriesDescriptor: IJsonSerializable
    {
        public readonly List<Tuple<string, string, string, int, bool>> SeriesList;

        private ProgressSeriesDescriptor(List<Tuple<string, string, string, int, bool>> seriesList)
        {
            this.SeriesList = seriesList;
        }

        public static ProgressSeriesDescriptor GetInstance(IStudyProgressService studyProgressService, string seriesVariant, int testId)
        {
            // Null becomes empty and case is ignored, so simulatedtest also selects the simulated
            // series.
            var selectedItemVariant = (seriesVariant ?? string.Empty).Trim().ToUpperInvariant();

            var seriesList = new List<Tuple<string, string, string, int, bool>>();
            var chapters = StudyResult.GetChapters(testId);
            if (selectedItemVariant == "SIMULATEDTEST")
            {
                // -1 fills the score slot for series that have no single score; GetScoreForChapter
                // also returns -1 for a chapter with fewer than 20 answers.
                seriesList.Add(Tuple.Create("ALLCHAPTERS", "All Chapters", "", -1, false));
                seriesList.Add(Tuple.Create("SIMULATEDTEST", "Simulated Tests", "", -1, true));
            }
            else
            {
                seriesList.Add(Tuple.Create("ALLCHAPTERS", "All Chapters", "", -1, true));
                seriesList.Add(Tuple.Create("SIMULATEDTEST", "Simulated Tests", "", -1, false));
            }
            seriesList.Add(Tuple.Create("BYCHAPTER20", "By Chapter (20-question moving average)", "", -1, false));
            seriesList.Add(Tuple.Create("BYCHAPTER50", "By Chapter (50-question moving average)", "", -1, false));
            seriesList.Add(Tuple.Create("BYCHAPTER100", "By Chapter (100-question moving average)", "", -1, false));

            foreach (var chapter in chapters)
            {
                var chapterScore = studyProgressService.GetScoreForChapter(testId, chapter.Id);
                seriesList.Add(Tuple.Create("SINGLECHAPTER", chapter.Name, chapter.Id.ToString(), chapterScore, false));
            }

            return new ProgressSeriesDescriptor(seriesList);
        }

        public string ToJson()
        {
            var jsonResult = new StringBuilder();
            jsonResult.Append("[");
            int count = SeriesList.Count;
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    jsonResult.Append(",");
                }
                // Doubled braces are literal braces; score is an unquoted number and selected a
                // bare boolean, giving for example {"variant":"SINGLECHAPTER","caption":"Chapter
                // A", "attr":"7","score":64,"selected":false}. An empty caption is written as (not
                // specified).
                jsonResult.AppendFormat("{{\"variant\":\"{0}\",\"caption\":\"{1}\", \"attr\":\"{2}\",\"score\":{3},\"selected\":{4}}}",
                                            JavaScriptRoutines.JsonEscapeString(SeriesList[i].Item1),
                                            JavaScriptRoutines.JsonEscapeString((SeriesList[i].Item2 != string.Empty)
                                                                                    ? SeriesList[i].Item2
                                                                                    : "(not specified)"),
                                            JavaScriptRoutines.JsonEscapeString(SeriesList[i].Item3),
                                            JavaScriptRoutines.JsonEscapeString(SeriesList[i].Item4.ToString()),
                                            SeriesList[i].Item5 ? "true" : "false");
            }
            jsonResult.Append("]");
            return jsonResult.ToString();
        }
    }
}
