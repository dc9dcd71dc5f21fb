/*
 * Summarises a finished study session. The constructor counts correct, wrong and unanswered
 * quizzes, computes a truncated percentage score, and groups results per chapter, subject matter
 * code and ACS code into ResultChartEntry objects for charts. HtmlDescription then builds a lazily
 * cached HTML report from three private text builders, which read those counts, the pass mark and
 * the Setting values for the actual test. ToJson exposes only the score and pass status, while
 * ResultChartEntry turns its own counts into rounded percentages and serialises them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonLibrary;
using GroundSchool.Core.DataModels;


namespace GroundSchool.Core
{

    public class QuizResult
    {

        #region constants
        const string resultsDescription = "You answered {0} out of {1} questions correctly, for a score of {2}%.";

        const string testTimeInfo =
@"Because of the large number of ways and circumstances in which you could be using the software, it's hard for this software to give you specific advice with regards to your elapsed time.

Please just keep in mind that for most people, the time limit is inconsequential - we estimate that most people finish their actual tests in less that half the allotted time. We also believe that some questions, particularly those involving computations, take more time than average to answer.

So, if you're just practicing and finding that you're running into time boundaries, especially on non-computational questions, in all likelihood it appears that you need to study some more to improve your speed. On the other hand, if you find yourself getting several 'easy' questions wrong when you still have plenty of time, perhaps you need to slow down a bit and review your responses more before submitting.";
        #endregion

        #region private fileds
        StudyMode studyMode;
        /// <summary>
        /// Number of quizzes passed to the constructor; TimePhrase divides by it, and Asked ends up
        /// equal to it because Correct and Wrong together cover every quiz.
        /// </summary>
        int total;
        /// <summary>
        /// Cache for HtmlDescription; stays null until that property is first read.
        /// </summary>
        string htmlDescription;
        #endregion

        #region public fields
        public int QuestionsCount { get; }
        public int Correct { get; }
        /// <summary>
        /// Counts every quiz whose IsCorrect is false, so an unanswered quiz that is not marked
        /// correct is counted here too, which is why WrongWithoutUnsolved and Solved subtract
        /// Unsolved.
        /// </summary>
        public int Wrong { get; }
        public int Unsolved { get; }
        public int Asked { get; }
        public int Solved { get; }
        /// <summary>
        /// Whole-number percentage of all quizzes answered correctly, truncated rather than
        /// rounded, and 0 when there are no quizzes.
        /// </summary>
        public int Score { get; }
        public int WrongWithoutUnsolved { get { return Wrong - Unsolved; } }
        public string Title { get { return $"Answered {Correct} out of {Asked} questions correctly"; } }
        /// <summary>
        /// Concatenation of each study area's string of 1s and 0s, built at the end of the
        /// constructor.
        /// </summary>
        public string Sequence { get; }

        /// <summary>
        /// Pass mark in percent: the configured text constant when it parses to a non-zero integer,
        /// otherwise 60, so an unparsable or zero value also gives 60.
        /// </summary>
        public int PassingPersentage
        {
            get
            {
                int result = 0;
                int.TryParse(Ralrevia.RalreviaHelper.TextConstants.PASSINGPERCENTAGE, out result);
                if (result != 0)
                    return result;

                return 60;
            }
        }

        public TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Example: with the default pass mark of 60, a score of 60 passes and 59 does not.
        /// </summary>
        public bool IsPassed { get { return Score >= PassingPersentage; } }

        public bool IsShared { get; set; }
        public bool IsSaved { get; set; }
        #endregion

        public string HtmlDescription
        {
            get
            {
                // Built on first read and reused afterwards, so later reads skip rebuilding the
                // three sections.
                if (htmlDescription == null)
                {
                    htmlDescription = $"{TestResultsValues}<br/><br/>{TimePhrase}<br/><br/>{AnsweredComments}";
                }

                return htmlDescription;
            }
        }

        /// <summary>
        /// Produces the headline and score paragraph. The branches are checked in order and the
        /// first match wins: a perfect score needs at least five questions, and the two praise
        /// tiers also depend on how high the pass mark is. Example: pass mark 60 and score 85 gives
        /// Nice Job!; pass mark 50 and score 85 skips both praise tiers and gives You passed; a
        /// perfect score on four questions with pass mark 60 also gives Nice Job!.
        /// </summary>
        private string TestResultsValues
        {
            get
            {
                StringBuilder resultsBuilder = new StringBuilder();
                resultsBuilder.AppendFormat(resultsDescription, Correct, Asked, Score);

                string title = string.Empty;
                if (Score == 100 && Asked >= 5)
                {
                    title = "Outstanding Job!";
                    resultsBuilder.Append(@" You appear to have mastered the questions that you just encountered. ");
                }
                else if (PassingPersentage >= 70 && Score >= 95)
                {
                    title = "Well Done!";
                    resultsBuilder.Append(@" You have done very well on the questions that you just encountered. ");
                }
                else if (PassingPersentage >= 60 && Score >= 80)
                {
                    title = "Nice Job!";
                    resultsBuilder.Append(@" You have done well on the questions that you just encountered. ");
                }
                else if (Score >= PassingPersentage)
                {
                    title = "You passed ...";
                    resultsBuilder.Append(@" While your score technically is a passing one, it is towards the low end. Perhaps you should spend some more time studying the questions you just encountered. ");
                }
                else
                {
                    title = "Keep Studying ...";
                    resultsBuilder.AppendFormat(@" This score does not meet the {0} minimum passing score of {1}%. It appears that you need to spend some more time studying the questions that you just encountered. ", Setting.FamilyName, PassingPersentage);
                }

                resultsBuilder.Append("<br/><br/>");

                // A readiness caveat is added when the session covered fewer chapters than
                // Chapter.ChaptersContainingQuestions reports; for example, two study areas
                // against eight such chapters gives the subset wording, and one area gives the
                // single-area wording.
                int noOfStudyAreas = StudyAreas.Keys.Count;
                int noOfCompletedChapters = Chapter.ChaptersContainingQuestions().Length;

                if (noOfStudyAreas < noOfCompletedChapters)
                {
                    string area;
                    if (StudyAreas.Keys.Count == 1)
                        area = "a single study area / category only.";
                    else
                        area = "a subset of the available study areas / categories.";
                    resultsBuilder.AppendFormat("Please note, however, that your score above may not necessarily represent your rediness to take the actual test. This is because in the session you just took, you were concentrating on {0}", area);
                }

                resultsBuilder.AppendFormat(@" To see charts of how you did with respect to individual study areas, navigate to the tabs above.");

                return string.Format(@"<h2>{0}</h2><br/>{1}", title, resultsBuilder.ToString());
            }
        }

        /// <summary>
        /// Reports the elapsed time, the time per question, the time per answered question when
        /// some were left blank outside learning mode, and the per-question time the actual test
        /// allows.
        /// </summary>
        private string TimePhrase
        {
            get
            {
                StringBuilder timeBuilder = new StringBuilder();
                timeBuilder.AppendFormat("It took you {0} to do this session of {1} question", FormatTimeToDisplay(ElapsedTime), total);
                // The plural s is added only for more than one question; with zero questions the
                // per-question part is skipped, which also avoids dividing by zero.
                if (total > 1)
                    timeBuilder.Append("s");

                if (total > 0)
                {
                    // Example: 10 minutes over 4 questions is 150 seconds each, shown as 2 minutes
                    // and 30 seconds.
                    TimeSpan TimePerQuestion = new TimeSpan(ElapsedTime.Ticks / total);
                    timeBuilder.AppendFormat(" ({0} per question)", FormatTimeToDisplay(TimePerQuestion));
                }
                timeBuilder.Append(". ");

                // Answered quizzes only, correct plus answered-wrong; the check below requires it
                // to be above zero before it is used as a divisor.
                var solved = Correct + WrongWithoutUnsolved;

                if (Unsolved > 0 && Asked > 0 && solved > 0 && !studyMode.IsLearningMode)
                {
                    timeBuilder.AppendFormat("However, you left {0} {1} unanswered", Unsolved, Unsolved > 1 ? "questions" : "question");
                    TimeSpan TimePerSolved = new TimeSpan(ElapsedTime.Ticks / solved);
                    timeBuilder.AppendFormat(", so your actual time per answered question was actually {0} per question. ", FormatTimeToDisplay(TimePerSolved));
                }

                // Time allowance of the actual test from settings: AllowedMinutes split evenly
                // over NumberOfQuestions.
                TimeSpan totalTime = new TimeSpan(0, Setting.AllowedMinutes, 0);
                TimeSpan timePerQuestion = new TimeSpan(totalTime.Ticks / Setting.NumberOfQuestions);
                timeBuilder.AppendFormat("The actual test allows {0} to answer {1} questions ({2} per question.)", FormatTimeToDisplay(totalTime), Setting.NumberOfQuestions, FormatTimeToDisplay(timePerQuestion));

                return timeBuilder.ToString();
            }

        }

        /// <summary>
        /// Joins the non-zero hours, minutes and seconds with and, always in the plural, reading
        /// only those components of the span. Example: 1 hour, 0 minutes and 5 seconds gives 1
        /// hours and 5 seconds, and a span under one second gives an empty string.
        /// </summary>
        private string FormatTimeToDisplay(TimeSpan ts)
        {
            StringBuilder tsBuilder = new StringBuilder();
            if (ts.Hours > 0)
            {
                tsBuilder.AppendFormat("{0} hours", ts.Hours);
            }
            if (ts.Minutes > 0)
            {
                if (tsBuilder.Length > 0)
                    tsBuilder.Append(" and ");

                tsBuilder.AppendFormat("{0} minutes", ts.Minutes);
            }
            if (ts.Seconds > 0)
            {
                if (tsBuilder.Length > 0)
                    tsBuilder.Append(" and ");

                tsBuilder.AppendFormat("{0} seconds", ts.Seconds);
            }

            return tsBuilder.ToString();
        }

        /// <summary>
        /// Advice about blank answers; when some were left blank, it also reports the score counted
        /// over answered questions only.
        /// </summary>
        private string AnsweredComments
        {
            get
            {
                StringBuilder commentsBuilder = new StringBuilder();
                if (Unsolved > 0)
                {
                    commentsBuilder.AppendFormat(@"It appears that you did not answer some of the questions. The actual {0} test does not penalize you for wrong answers more than for incomplete ones. If you don't know, next time, you should at least venture a guess.", Setting.FamilyName);

                    if (Asked - Unsolved > 0)
                    {
                        int solved = Correct + WrongWithoutUnsolved;
                        if (solved > 0)
                        {
                            // Truncated like Score: 7 correct out of 8 answered gives 87.5, shown
                            // as 87%.
                            int correctWithoutUnsolved = (int)(((double)Correct / solved) * 100);
                            commentsBuilder.AppendFormat(@" If we ignore the questions that you left unanswered, your score would have been {0}% ({1} of {2} correct.) ", correctWithoutUnsolved, Correct, solved);
                        }
                    }
                }
                else
                {
                    commentsBuilder.AppendFormat(@"You answered all of the questions, leaving none blank. This is good, because the actual {0} test does not penalize you for wrong answers more than for incomplete ones. Therefore, on the actual {0} test, you should venture a guess at each question.", Setting.FamilyName);
                }

                return commentsBuilder.ToString();
            }
        }

        /// <summary>
        /// Chart data keyed by chapter id, built in the constructor with one entry for each chapter
        /// that has at least one quiz.
        /// </summary>
        public Dictionary<int, ResultChartEntry> StudyAreas;
        /// <summary>
        /// Keyed by ACS code id; every question without a cached code, including all of them when
        /// ACS codes are disabled, goes to the AcsCode.Unspecified entry.
        /// </summary>
        public Dictionary<int, ResultChartEntry> AcsCodes;
        /// <summary>
        /// Keyed by subject matter code id, with -1 collecting questions that have no code in the
        /// cache.
        /// </summary>
        public Dictionary<int, ResultChartEntry> FAALearningCodes;

        /// <summary>
        /// questionsCount is stored as given and plays no part in the score, which divides by the
        /// number of quizzes passed in; the study mode comes from SessionManager.Current rather
        /// than from the quizzes.
        /// </summary>
        public QuizResult(List<Quiz> quizes,TimeSpan elapsedTime, int questionsCount)
        {
            QuestionsCount = questionsCount;
            this.ElapsedTime = elapsedTime;
            this.studyMode = SessionManager.Current.StudyMode;

            // Example: 10 quizzes with 7 correct and 2 left blank give Correct 7, Wrong 3,
            // Unsolved 2, Solved 8, Asked 10 and Score 70; 2 correct out of 3 gives 66, since the
            // cast truncates.
            Correct = quizes.Count(x => x.IsCorrect);

            Wrong = quizes.Count(x => !x.IsCorrect);
            Unsolved = quizes.Count(x => !x.IsSolved);
            Solved = Correct + (Wrong - Unsolved);
            Asked = Correct + Wrong;

            total = quizes.Count;
            if (total != 0)
            {
                Score = (int)((((double)Correct) / total) * 100);
            }

            StudyAreas = new Dictionary<int, ResultChartEntry>();
            FAALearningCodes = new Dictionary<int, ResultChartEntry>();
            AcsCodes = new Dictionary<int, ResultChartEntry>();

            IEnumerable<Question> questions = quizes.Select(x => x.Question);
            // Chapters, subject codes and ACS codes are loaded in bulk for all questions up front,
            // so the loop below only does dictionary lookups.
            Dictionary<int, Chapter> Chapters = Chapter.GetList(questions.Select(x => x.ChapterId).Distinct().ToArray()).ToDictionary(x => x.Id);

            var questionIds = questions.Select(x => x.Id).ToArray();

            var subjectMatterCodesCache = SubjectMatterCode.GetCacheByQuestionIds(questionIds);

            // Empty by default, so every lookup misses when ACS codes are disabled.
            Dictionary<int, AcsCode> acsCodesCache = new Dictionary<int, AcsCode>();

            if (Setting.IsAcsCodesEnabled)
                acsCodesCache = AcsCode.GetCacheByQuestionIds(questionIds);

            foreach (Quiz quiz in quizes)
            {
                Question question = quiz.Question;
                Chapter chapter = Chapters[question.ChapterId];

                ResultChartEntry item;
                // Each breakdown reuses the entry already created for its key, or creates and
                // stores a new one, so all quizzes sharing a key add to the same entry.
                if (StudyAreas.ContainsKey(chapter.Id))
                {
                    item = StudyAreas[chapter.Id];
                }
                else
                {
                    item = new ResultChartEntry(chapter.Id, chapter.Name);
                    StudyAreas[chapter.Id] = item;
                }

                SubjectMatterCode code = subjectMatterCodesCache.ContainsKey(question.Id) ? subjectMatterCodesCache[question.Id] : null;
                int codeId = code?.Id ?? -1;
                string codeName = code?.FormattedCodeDescription ?? "(Subject Code not found)";

                ResultChartEntry faaItem;
                if (FAALearningCodes.ContainsKey(codeId))
                {
                    faaItem = FAALearningCodes[codeId];
                }
                else
                {
                    faaItem = new ResultChartEntry(codeId, codeName);
                    FAALearningCodes[codeId] = faaItem;
                }

                AcsCode acsCode = acsCodesCache.ContainsKey(question.Id) ? acsCodesCache[question.Id] : AcsCode.Unspecified;
                ResultChartEntry acsItem;
                if (AcsCodes.ContainsKey(acsCode.Id))
                {
                    acsItem = AcsCodes[acsCode.Id];
                }
                else
                {
                    acsItem = new ResultChartEntry(acsCode.Id, acsCode.FormattedCodeDescription);
                    AcsCodes[acsCode.Id] = acsItem;
                }

                // Unanswered and wrong both add 0 to the chapter sequence and correct adds 1; a
                // status outside these three is counted in none of the breakdowns. Only the
                // chapter entry keeps a sequence.
                if (quiz.Status == Quiz.StatusVariant.Unsolved)
                {
                    item.Unsolved++;
                    item.Sequence += "0";
                    acsItem.Unsolved++;
                    faaItem.Unsolved++;
                }
                else if (quiz.Status == Quiz.StatusVariant.Correct)
                {
                    item.Correct++;
                    item.Sequence += "1";
                    acsItem.Correct++;
                    faaItem.Correct++;
                }
                else if (quiz.Status == Quiz.StatusVariant.Wrong)
                {
                    item.Wrong++;
                    item.Sequence += "0";
                    acsItem.Wrong++;
                    faaItem.Wrong++;
                }
            }

            // Chapters are joined in the order StudyAreas enumerates them, so the answers are
            // grouped by chapter rather than kept in quiz order.
            Sequence = string.Join("",StudyAreas.Select(x => x.Value.Sequence));

            IsShared = false;
            IsSaved = false;
        }




        /// <summary>
        /// Serialises only the score and pass status; counts and breakdowns are left out.
        /// </summary>
        public string ToJson()
        {
            JsonBuilder jb = new JsonBuilder();

           jb.WriteObject(jsonBuilder =>
            {
                jsonBuilder
                    .WriteProperty("score", Score)
                    .WriteProperty("isPassed", IsPassed)
                    .WriteProperty("passingPercentage", PassingPersentage);
            });

            return jb.ToString();
        }
    }

    /// <summary>
    /// Counts for one chart category, with derived totals and percentages; the constructor starts
    /// every count at zero and the result loop increments them.
    /// </summary>
    public class ResultChartEntry : IJsonSerializable
    {
        public string Name;
        public int Id;
        public int Correct;
        public int Wrong;

        /// <summary>
        /// Includes unanswered quizzes, so the percentages below share this denominator.
        /// </summary>
        public int Total
        {
            get { return Correct + Wrong + Unsolved; }
        }

        public int Answered
        {
            get { return Correct + Wrong; }
        }

        /// <summary>
        /// Each percentage is rounded on its own, so they need not sum to 100: one correct, one
        /// wrong and one unanswered give 33 each, 99 in total.
        /// </summary>
        public int CorrectPercent
        {
            get { return (int)Math.Round((((double)Correct) / Total) * 100); }
        }

        public int WrongPercent
        {
            get { return (int)Math.Round((((double)Wrong) / Total) * 100); }
        }

        public int UnsolvedPercent
        {
            get { return (int)Math.Round((((double)Unsolved) / Total) * 100); }
        }

        public int Unsolved;
        public string Sequence;

        public ResultChartEntry(int id, string name)
        {
            Name = name;
            Id = id;
            Correct = 0;
            Wrong = 0;
            Unsolved = 0;

            Sequence = "";
        }

        /// <summary>
        /// Writes both the percentages and the raw correct and total counts; Answered is not
        /// included.
        /// </summary>
        public string ToJson()
        {
            JsonBuilder jb = new JsonBuilder();

            jb.WriteObject(x => x.WriteProperty("id", Id)
                               .WriteProperty("name", Name)
                               .WriteProperty("correctPercent", CorrectPercent)
                               .WriteProperty("wrongPercent", WrongPercent)
                               .WriteProperty("unsolvedPercent", UnsolvedPercent)
                               .WriteProperty("correct", Correct)
                               .WriteProperty("total", Total));

            return jb.ToString();
        }
    }
}
