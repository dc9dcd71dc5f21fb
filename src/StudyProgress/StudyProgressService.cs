/*
 * Turns recorded answers into progress charts and chapter scores. StudyResult supplies each answer
 * history as a string in which every '1' counts as correct, and a score is the rounded percentage
 * of '1's in a window of that string. GetStudyProgress normalises the variant and routes it to a
 * builder. The all-chapters and single-chapter views chart the 20-, 50- and 100-answer moving
 * averages of one history, the by-chapter views chart one moving average per chapter, and the
 * simulated view charts stored test scores with their times. Unknown variants and empty data give
 * a 0 by 0 result. Syncing, saving and resetting pass straight through to the sync service and
 * StudyResult.
 */
using System.Collections.Generic;
using System;
using CommonLibrary;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.DataModels.UserDatabase.RawSql;
using GroundSchool.Core.Contracts.Services;
using System.Linq;
using CommonLibrary.Exceptions;
using System.Threading.Tasks;

namespace GroundSchool.Core.StudyProgress
{
    public class StudyProgressService : IStudyProgressService
    {
        private ISyncCloudService syncCloudService;

        private string[] progressVariants = new[]
                                                {
                                                    "ALLCHAPTERS","SINGLECHAPTER","SIMULATEDTEST",
                                                    "BYCHAPTER20","BYCHAPTER50","BYCHAPTER100"
                                                };
        
        /// <summary>
        /// Titles are keyed by column index and line up with movingAveragesVariants, which
        /// GetResultForSequence relies on.
        /// </summary>
        private Dictionary<int,string> movingAveragesTitles = new Dictionary<int,string>{
                                                        {0, "20-question moving average"}, 
                                                        {1, "50-question moving average"}, 
                                                        {2, "100-question moving average"}
                                                    };
        
        /// <summary>
        /// Window sizes must stay ascending: GetResultForSequence takes the first as the longest
        /// series and counts available windows from the start.
        /// </summary>
        private int[] movingAveragesVariants = new[] { 20, 50, 100 };

        public StudyProgressService(ISyncCloudService syncCloudService)
        {
            // A missing sync service fails at construction rather than on the first sync.
            if (syncCloudService == null)
            {
                throw new ArgumentException("syncCloudService");
            }

            this.syncCloudService = syncCloudService;   
        }

        public async Task<CommonLibrary.Exceptions.Result> GetStudyStatusResultsAsync()
        {
            return await this.syncCloudService.SyncUserDataAsync();
        }

        public long SaveResult(QuizResult quizResult)
        {
            return StudyResult.Save(quizResult);
        }

        public void ResetAll()
        {
            StudyResult.ResetAll();
            UserSetting.UpdateProgress = true;
        }

        public ProgressResult GetStudyProgress(string progressVariant, int testId, int chapterId=0)
        {
            // A null variant throws here.
            progressVariant = progressVariant.Trim().ToUpperInvariant();
            if (!progressVariants.Contains(progressVariant))
            {
                return new ProgressResult(0, 0, "");
            }

            switch (progressVariant)
            {
                case "ALLCHAPTERS":
                    return this.GetAllChaptersResult(testId);
                case "SINGLECHAPTER":
                    // With the default chapterId of 0 this reads the same history as the
                    // all-chapters view.
                    return this.GetSingleChaptersResult(testId, chapterId);
                case "SIMULATEDTEST":
                    return this.GetSimulatedTestResult(testId);
                case "BYCHAPTER20":
                    return this.GetByChapterResult(testId, 20);
                case "BYCHAPTER50":
                    return this.GetByChapterResult(testId, 50);
                case "BYCHAPTER100":
                    return this.GetByChapterResult(testId, 100);
                default:
                    return new ProgressResult(0, 0, "");
            }
        }

        public ProgressSeriesDescriptor GetProgressSeriesDescriptor(string progressVariant, int testId)
        {
            return ProgressSeriesDescriptor.GetInstance(this, progressVariant, testId);
        }

        /// <summary>
        /// Weights the scores of the last 20, 40 and 60 answers, which overlap so recent answers
        /// count most. With 80, 70 and 60 the result is 40 + 24.5 + 9 = 73.5, cut to 73. With 45
        /// answers only the first two apply, 52 + 24.5 = 76.5, giving 76; under 20 answers it stays
        /// -1.
        /// </summary>
        public int GetScoreForChapter(int testId, int chapterId)
        {
            var sequence = StudyResult.GetSequence(testId, chapterId);
            var score20 = -1;
            var score40 = -1; 
            var score60 = -1;
            var resultScore = -1;

            if (sequence.Length >= 20)
                score20 = CalculateScoreOnSample(sequence.Substring(sequence.Length - 20, 20));
            if (sequence.Length >= 40)
                score40 = CalculateScoreOnSample(sequence.Substring(sequence.Length - 40, 40));
            if (sequence.Length >= 60)
                score60 = CalculateScoreOnSample(sequence.Substring(sequence.Length - 60, 60));

            if ((score20 >= 0) && (score40 >= 0) && (score60 >= 0))
                resultScore = (int)((0.50 * score20) + (0.35 * score40) + (0.15 * score60));
            else if ((score20 >= 0) && (score40 >= 0))
                resultScore = (int)((0.65 * score20) + (0.35 * score40));
            else if (score20 >= 0)
                resultScore = score20;

            return resultScore;
        }

        private ProgressResult GetAllChaptersResult(int testId)
        {
            var sequence = StudyResult.GetSequence(testId, 0);
            return GetResultForSequence(sequence, "ALLCHAPTERS");
        }

        private ProgressResult GetSingleChaptersResult(int testId, int chapterId)
        {
            var sequence = StudyResult.GetSequence(testId, chapterId);
            return GetResultForSequence(sequence, "SINGLECHAPTER");
        }

        private ProgressResult GetSimulatedTestResult(int testId)
        {
            var scores = StudyResult.GetSimulated(testId);
            if (scores.Count <= 0)
            {
                return new ProgressResult(0, 0, "");
            }

            var result = new ProgressResult(1, scores.Count, "SIMULATEDTESTS");
            result.SetColumnCaption(0, "Simulated Tests");

            for (var i = 0; i < scores.Count; i++)
            {
                // Each row is captioned with the test's time to the minute.
                result.SetRowCaption(i, scores[i].Item2.ToString("yyyy-MM-dd HH:mm"));
            }

            for (var i = 0; i < scores.Count; i++)
            {
                result.Accumulate(0, i, scores[i].Item1);
            }

            return result;
        }

        private ProgressResult GetByChapterResult(int testId, int movingAverage)
        {
            var chapters = StudyResult.GetChapters(testId);

            var availableChapterCount = 0;
            var resultCollection = new List<Tuple<string, int[]>>();
            foreach (var chapter in chapters)
            {
                var data = CalculateMovingAverage(StudyResult.GetSequence(testId, chapter.Id), movingAverage);
                // A chapter with fewer answers than the window yields no values and gets no
                // column.
                if (data.Length > 0)
                {
                    resultCollection.Add(Tuple.Create(chapter.Name, data));
                    availableChapterCount++;
                }
            }

            if (availableChapterCount == 0)
                return new ProgressResult(0, 0, "");

            // Rows follow the longest chapter series; shorter series start at row 0 and leave
            // their later rows null.
            var maxRow = resultCollection.Max(x => x.Item2.Length);

            var result = new ProgressResult(availableChapterCount, maxRow, string.Format("BYCHAPTER{0}", movingAverage));
            for (var i = 0; i < availableChapterCount; i++)
            {
                result.SetColumnCaption(i, resultCollection[i].Item1);
            }

            for (var i = 0; i < maxRow; i++)
            {
                // Row captions give the answer count at the window's end: row 0 of a 20-answer
                // average is captioned 20.
                result.SetRowCaption(i, (i + movingAverage).ToString());
            }

            for (var i = 0; i < availableChapterCount; i++)
            {
                result.Accumulate(i, 0, resultCollection[i].Item2);
            }

            return result;
        }

        /// <summary>
        /// Aligns the three moving averages of one history on a shared axis of answer counts. With
        /// 120 answers the windows give 101, 71 and 21 values. There are 101 rows captioned 20 to
        /// 120, and the 50 and 100 series start at rows 30 and 80, so each value sits at the answer
        /// where its window ends.
        /// </summary>
        private ProgressResult GetResultForSequence(string sequence, string variant)
        {
            var availableMovingAverageCount = 0;
            var arrAMAResult = new List<int[]>();
            foreach (var movingAverage in movingAveragesVariants)
            {
                var r = CalculateMovingAverage(sequence, movingAverage);
                arrAMAResult.Add(r);
                // Because windows are ascending, the available ones are always the first ones, so
                // column i matches title i and window i; with 60 answers only the 20 and 50
                // columns appear.
                if (r.Length > 0)
                    availableMovingAverageCount++;
            }

            if (availableMovingAverageCount == 0)
                return new ProgressResult(0, 0, "");

            var result = new ProgressResult(availableMovingAverageCount, arrAMAResult.First().Length, variant);
            for (var i = 0; i < availableMovingAverageCount; i++)
            {
                result.SetColumnCaption(i, movingAveragesTitles[i]);
            }

            for (var i = 0; i < arrAMAResult.First().Length; i++)
            {
                result.SetRowCaption(i, (i + movingAveragesVariants.First()).ToString());
            }

            for (var i = 0; i < availableMovingAverageCount; i++)
            {
                result.Accumulate(i, movingAveragesVariants[i] - movingAveragesVariants.First(), arrAMAResult[i]);
            }

            return result;
        }

        /// <summary>
        /// Calculates the percentage of 1's in each sample of a moving window
        /// </summary>
        private int[] CalculateMovingAverage(string sequence, int sampleSize)
        {
            if (sequence.Length < sampleSize)
            {
                return new int[]{};
            }

            var arrResult = new List<int>();
            // A history of 25 answers with a window of 20 gives 6 windows, starting at positions 0
            // to 5.
            var arrCalcCount = sequence.Length - sampleSize;

            for (var i = 0; i <= arrCalcCount; i++)
            {
                arrResult.Add(CalculateScoreOnSample(sequence.Substring(i, sampleSize)));
            }

            return arrResult.ToArray();
        }

        private int CalculateScoreOnSample(string strSample)
        {
            // Convert.ToInt32 rounds half to even, so 13 of 20 gives 65 and 1 of 8, 12.5, gives
            // 12.
            return Convert.ToInt32(100.0 * (strSample.Count(x => x == '1') / (double)strSample.Length));
        }
    }

}
