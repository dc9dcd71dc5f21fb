/*
 * Loads the chapters of the current group and counts how many questions each one has in the
 * current test after the question-selection criteria. GetOrderedList builds the top-level list.
 * When a PARENTCHAPTERS table exists, it folds child chapters into one entry per parent and
 * attaches their Children. GetQuestionCountCache then runs one grouped count over QuestionsTests
 * for all leaf chapter ids. The Populate helpers copy those counts onto each chapter and sum the
 * children's counts into their parent. Group, test and chapter selection come from
 * SessionManager.Current, and the unlock state decides whether chapters with no questions are
 * listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;

using GroundSchool.Core.Unlock;
using GroundSchool.Core.QuestionFilter;
using GroundSchool.Core.Contracts;
using GroundSchool.Core.Extensions;

using CommonLibrary.Extensions;
using CommonLibrary;
using TinyIoC;
using GroundSchool.Core.Contracts.Services;

namespace GroundSchool.Core.DataModels
{
    public class Chapter : IJsonSerializable
    {
        #region Constants

        /// <summary>
        /// Resolved from the TinyIoC container when the type is first used. Score queries it on
        /// every read.
        /// </summary>
        static IStudyProgressService progressService = TinyIoCContainer.Current.Resolve<IStudyProgressService>();
        static string baseSqlQuery = "SELECT ChapterID as Id, ChapterName as Name, GroupID as GroupId" + Environment.NewLine +
                                    "FROM Chapters";
        /// <summary>
        /// Used when parent chapters exist. A child row gets Id 0 plus its parent's ParentId and
        /// name from PARENTCHAPTERS, while a top-level chapter keeps its own Id and name. Combined
        /// with the GROUP BY in GetOrderedList, chapters 5 and 6 with ParentId 3 collapse into one
        /// row with Id 0, ParentId 3 and the parent's name.
        /// </summary>
        static string baseChildrenSqlQuery = "SELECT CASE WHEN CHAPTERS.ParentId > 0 then 0 ELSE CHAPTERS.ChapterId END AS Id," + Environment.NewLine +
                                        "CHAPTERS.ParentId AS ParentId," + Environment.NewLine +
                                        "CHAPTERS.GroupID AS GroupId," + Environment.NewLine +
                                        "CASE WHEN PARENTCHAPTERS.ParentName ISNULL then CHAPTERS.ChapterName ELSE PARENTCHAPTERS.ParentName END as Name" + Environment.NewLine +
                                        "FROM CHAPTERS" + Environment.NewLine +
                                        "LEFT JOIN  PARENTCHAPTERS on CHAPTERS.ParentId = PARENTCHAPTERS.ParentId";

        /// <summary>
        /// Null until ContainsChildren checks for the table for the first time; it then holds the
        /// answer.
        /// </summary>
        static bool? containsChildren = null;

        #endregion

        #region Properties

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int ParentId { get; set; }

        public string Name { get; set; }

        public int GroupId { get; set; }

        /// <summary>
        /// Computed on each read for the current session's test and never stored.
        /// </summary>
        public int Score { get { return progressService.GetScoreForChapter(SessionManager.Current.TestId, Id); } }

        /// <summary>
        /// True only for the merged parent entries built by baseChildrenSqlQuery. Rows loaded with
        /// baseSqlQuery don't select ParentId, so they keep 0 and count as leaves.
        /// </summary>
        [Ignore]
        public bool IsParent { get { return ParentId != 0; } }

        /// <summary>
        /// Set by the Populate helpers. For a parent it is the sum of its children's counts.
        /// </summary>
        public int QuestionCount;

        public int QuestionCountFiltered;

        public int QuestionCountNoneFiltered;

        #endregion

        #region Child Properties and Methods

        /// <summary>
        /// Empty rather than null, so loops need no null check. GetOrderedList fills it only for
        /// parent entries.
        /// </summary>
        public Chapter[] Children = new Chapter[0];

        [Ignore]
        public bool HasChildren
        {
            get
            {
                var children = Children;

                return (children != null && children.Length > 0);
            }
        }

        /// <summary>
        /// Checks the database for the table once, then reuses the cached answer.
        /// </summary>
        static bool ContainsChildren { get { return containsChildren ?? (containsChildren = DSDatabase.TableExists("PARENTCHAPTERS")).Value; } }

        #endregion

        #region Methods

        /// <summary>
        /// For example, Name "Meteorology" with 12 questions in an unlocked group gives
        /// "Meteorology 12".
        /// </summary>
        [Ignore]
        public string FormattedName { get { return (Name + " " + QuestionCountText).Trim(); } }

        [Ignore]
        public string QuestionCountText
        {
            get
            {
                string result = string.Empty;
                // Locked groups get the demo wording: 12 questions give "Only 12 in demo mode" and
                // none give "0 in demo mode". Unlocked groups get just the number.
                if (QuestionCount > 0)
                {
                    if (UnlockManager.Instance.IsCurrentGroupUnlocked)
                        result = string.Format("{0}", QuestionCount);
                    else
                        result = string.Format("Only {0} in demo mode", QuestionCount);
                }
                else
                    result = UnlockManager.Instance.IsCurrentGroupUnlocked ? "0" : "0 in demo mode";

                return result;
            }
        }

        #endregion

        #region Static methods

        public static Chapter GetById(int pId)
        {
            return DSDatabase.RunSingleQuery<Chapter>(baseSqlQuery + " WHERE CHAPTERS.ChapterID=?", pId);
        }

        public static Chapter[] GetList(int[] ids)
        {
            if (ids == null || ids.Length == 0)
                return new Chapter[0];

            // Duplicate ids are dropped before being inlined into the IN list, so ids 4, 4 and 7
            // give IN (4,7).
            return DSDatabase.RunQuery<Chapter>(baseSqlQuery + " WHERE CHAPTERS.ChapterID IN (" + string.Join(@",", ids.Select(id => id.ToString()).Distinct().ToArray()) + @")");
        }

        /// <summary>
        /// Reading this has a side effect. When the current test has questions in exactly one
        /// chapter, that chapter is switched on in the session's ChapterIds and false is returned.
        /// No chapters, or several, return true.
        /// </summary>
        public static bool ShouldShowQuestionSelection
        {
            get
            {
                Chapter[] chaptersWithQuestionsForTest = GetChaptersWithQuestionsForTest();
                if (chaptersWithQuestionsForTest != null && chaptersWithQuestionsForTest.Length == 1)
                {
                    SessionManager.Current.ChapterIds.ToggleValue(chaptersWithQuestionsForTest[0].Id, true);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Counts use the full question-selection criteria. A locked group keeps every chapter,
        /// even those with 0 questions; an unlocked group keeps only chapters with questions. The
        /// final OrderBy on a bool puts chapters with questions first, because false sorts before
        /// true. Being a stable sort, it keeps the SortBy order within each half.
        /// </summary>
        public static Chapter[] ListBySelectedOptions()
        {
            IList<Chapter> result = new List<Chapter>();

            Chapter[] entries = GetOrderedListWithChildren();

            var counts = GetQuestionCountCache(entries);

            foreach (Chapter entry in entries)
            {
                int questionCount = 0;
                if (entry.IsParent)
                {
                    foreach (Chapter child in entry.Children)
                    {
                        questionCount += PopulateQuestionCount(child, counts);
                    }
                    entry.QuestionCount = questionCount;
                }
                else
                {
                    questionCount = PopulateQuestionCount(entry, counts);
                }

                if (!UnlockManager.Instance.IsCurrentGroupUnlocked)
                {
                    result.Add(entry);
                }
                else
                {
                    if (questionCount > 0)
                    {
                        result.Add(entry);
                    }
                }
            }

            return result
                    .OrderBy(x => x.QuestionCount == 0)
                    .ToArray();
        }

        /// <summary>
        /// Fills three counts per chapter and, unlike ListBySelectedOptions, drops chapters with no
        /// questions whether or not the group is unlocked.
        /// </summary>
        public static Chapter[] ListBySelectedOptionsWithFilteredQuestionCount()
        {
            IList<Chapter> result = new List<Chapter>();

            Chapter[] entries = GetOrderedListWithChildren();

            // QuestionCount here uses only the demo criterion, not the full selection criteria.
            var counts = GetQuestionCountCache(entries, new List<ICriteria> { CriteriesHelper.GetDemoCriteriaForQuestionSelection() });
            Dictionary<int, int> countsFiltered;
            // With AutoStackMoveTest the filtered count is also limited to the session's enabled
            // stacks. Otherwise the cache is empty, so every QuestionCountFiltered is 0.
            if (SessionManager.Current.AutoStackMoveTest)
                countsFiltered = GetQuestionCountCache(entries, new List<ICriteria> { new StacksCriteria(SessionManager.Current.EnabledStacks.ToArray()), CriteriesHelper.GetDemoCriteriaForQuestionSelection() });
            else
                countsFiltered = new Dictionary<int, int>();

            // This is the same dictionary object as counts, so QuestionCountNoneFiltered ends up
            // equal to QuestionCount for each chapter.
            Dictionary<int, int> countsNoneFiltered = counts;

            foreach (Chapter entry in entries)
            {
                int questionCount = 0;
                int questionCountFiltered = 0;
                int questionCountNoneFiltered = 0;
                if (entry.IsParent)
                {
                    foreach (Chapter child in entry.Children)
                    {
                        questionCount += PopulateQuestionCount(child, counts);
                        questionCountFiltered += PopulateFilteredQuestionCount(child, countsFiltered);
                        questionCountNoneFiltered += PopulateNoneFilteredQuestionCount(child, countsNoneFiltered);
                    }
                    entry.QuestionCount = questionCount;
                    entry.QuestionCountFiltered = questionCountFiltered;
                    entry.QuestionCountNoneFiltered = questionCountNoneFiltered;
                }
                else
                {
                    questionCount = PopulateQuestionCount(entry, counts);
                    questionCountFiltered = PopulateFilteredQuestionCount(entry, countsFiltered);
                    questionCountNoneFiltered = PopulateNoneFilteredQuestionCount(entry, countsNoneFiltered);
                }

                if (questionCount > 0)
                {
                    result.Add(entry);
                }
            }

            return result
                    .OrderBy(x => x.QuestionCount == 0)
                    .ToArray();
        }

        private static Dictionary<int, int> GetQuestionCountCache(IEnumerable<Chapter> entries)
        {
            return GetQuestionCountCache(entries, CriteriesHelper.GetCriteriaListForQuestionSelection());
        }
        /// <summary>
        /// Collects the leaf chapter ids: the children of parent entries, or else the entry itself.
        /// It then filters the current test's questions by the criteria and counts, per
        /// LinkChapter, the QuestionsTests rows whose question is in that filtered set. The result
        /// maps chapter id to count. A chapter with no matching questions has no key, which the
        /// Populate helpers read as 0.
        /// </summary>
        private static Dictionary<int, int> GetQuestionCountCache(IEnumerable<Chapter> entries, List<ICriteria> filter)
        {
            var linkChapters = new List<int>();
            foreach (var entry in entries)
            {
                if (entry.IsParent)
                {
                    foreach (var child in entry.Children)
                    {
                        linkChapters.Add(child.Id);
                    }
                }
                else
                {
                    linkChapters.Add(entry.Id);
                }
            }

            if (filter == null) //for all questions filter is null
                filter = new List<ICriteria>();
            var questions = Question.Filter(filter, SessionManager.Current.TestId);

            // Both id lists are inlined into the SQL text, and the test id is formatted in
            // directly rather than passed as a parameter.
            return DSDatabase.RunQuery(new System.Text.StringBuilder()
                                                .AppendLine("SELECT LinkChapter, count(QuestionID) as QuestionCount")
                                                .AppendLine("FROM QuestionsTests")
                                                .AppendLine("WHERE LinkChapter IN (" + string.Join(",", linkChapters.Distinct().ToArray()) + ")")
                                                .AppendLine(string.Format("AND TestID={0}", SessionManager.Current.TestId))
                                                .AppendLine("AND QuestionID IN (" + string.Join(", ", questions.Select(x => x.Id).Distinct().ToArray()) + ")")
                                                .AppendLine("GROUP BY LinkChapter")
                                                .ToString())
                                .ToDictionary(
                                    r => Convert.ToInt32(r["LinkChapter"]),
                                    r => Convert.ToInt32(r["QuestionCount"])
                                    );
        }

        /// <summary>
        /// Resets the count first, so a chapter that has no entry in the cache reads 0 instead of
        /// keeping a value from an earlier call.
        /// </summary>
        private static int PopulateQuestionCount(Chapter entry, Dictionary<int, int> questionCountCache)
        {
            entry.QuestionCount = 0;
            if (questionCountCache.ContainsKey(entry.Id))
            {
                entry.QuestionCount = questionCountCache[entry.Id];
            }

            return entry.QuestionCount;
        }

        /// <summary>
        /// Same pattern as PopulateQuestionCount, applied to QuestionCountFiltered.
        /// </summary>
        private static int PopulateFilteredQuestionCount(Chapter entry, Dictionary<int, int> questionCountCacheFiltered)
        {
            entry.QuestionCountFiltered = 0;
            if (questionCountCacheFiltered.ContainsKey(entry.Id))
            {
                entry.QuestionCountFiltered = questionCountCacheFiltered[entry.Id];
            }

            return entry.QuestionCountFiltered;
        }

        /// <summary>
        /// Same pattern again, applied to QuestionCountNoneFiltered.
        /// </summary>
        private static int PopulateNoneFilteredQuestionCount(Chapter entry, Dictionary<int, int> questionCountCacheNoneFiltered)
        {
            entry.QuestionCountNoneFiltered = 0;
            if (questionCountCacheNoneFiltered.ContainsKey(entry.Id))
            {
                entry.QuestionCountNoneFiltered = questionCountCacheNoneFiltered[entry.Id];
            }

            return entry.QuestionCountNoneFiltered;
        }

        /// <summary>
        /// Expands each parent into its children's ids, so the result holds only leaf chapter ids,
        /// in list order. In a locked group it also includes chapters with 0 questions, because
        /// ListBySelectedOptions keeps them.
        /// </summary>
        public static int[] GetIdsForSelectedOptions()
        {
            List<int> result = new List<int>();

            foreach (var chapter in ListBySelectedOptions())
            {
                if (chapter.HasChildren)
                {
                    result.AddRange(chapter.Children.Select(x => x.Id));
                }
                else
                {
                    result.Add(chapter.Id);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Uses the flat list without parent grouping and runs one Question.CountForChapter query
        /// per chapter.
        /// </summary>
        public static Chapter[] ChaptersContainingQuestions()
        {
            return WithQuestions(GetOrderedList().ToArray());
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// DISTINCT removes the repeats that come from joining one chapter to many QuestionsTests
        /// rows. The query filters by test only, not by group.
        /// </summary>
        static Chapter[] GetChaptersWithQuestionsForTest()
        {
            return DSDatabase.RunQuery<Chapter>(@"SELECT DISTINCT Chapters.ChapterID as Id, Chapters.ChapterName as Name, Chapters.GroupID as GroupId
                                                    FROM Chapters
                                                    INNER JOIN QuestionsTests
                                                    ON Chapters.ChapterID = QuestionsTests.LinkChapter
                                                    WHERE TestID = ?", SessionManager.Current.TestId);
        }

        /// <summary>
        /// With containsChildren, the GROUP BY key is the chapter's own id for top-level chapters
        /// and the ParentId for children, so all children of one parent fold into one row. Each
        /// parent entry then gets Children from GetChildren, which keeps only the children that
        /// have questions.
        /// </summary>
        private static Chapter[] GetOrderedList(bool containsChildren = false)
        {

            string sql = containsChildren ? baseChildrenSqlQuery : baseSqlQuery;
            // Clause order matters: the WHERE must precede the optional GROUP BY, which must
            // precede ORDER BY.
            sql += @" WHERE CHAPTERS.GroupId=?" + Environment.NewLine;
            if (containsChildren)
                sql += @"GROUP BY CASE WHEN CHAPTERS.ParentID = 0 THEN CHAPTERS.chapterid ELSE CHAPTERS.ParentID END";
            sql += " ORDER BY CHAPTERS.SortBy";

            List<Chapter> chapters = DSDatabase.RunQuery<Chapter>(sql, SessionManager.Current.GroupId).ToList();

            if (containsChildren)
            {
                foreach (Chapter chapter in chapters)
                    if (chapter.IsParent)
                        chapter.Children = GetChildren(chapter.ParentId);
            }

            return chapters.ToArray();
        }

        private static Chapter[] GetOrderedListWithChildren()
        {
            return GetOrderedList(ContainsChildren); // Check if child Items exist if they do then create a child item query
        }

        private static Chapter[] GetChildren(int parentId)
        {
            return WithQuestions(
                DSDatabase.RunQuery<Chapter>(baseSqlQuery + Environment.NewLine +
                                                    "WHERE CHAPTERS.GroupId=? AND CHAPTERS.ParentId=?" + Environment.NewLine +
                                                    "ORDER BY CHAPTERS.SortBy", SessionManager.Current.GroupId, parentId).ToArray()
                                                    );
        }

        /// <summary>
        /// Keeps the input order and runs one count query per entry.
        /// </summary>
        private static Chapter[] WithQuestions(Chapter[] entries)
        {
            List<Chapter> result = new List<Chapter>();
            foreach (Chapter entry in entries)
            {
                if (Question.CountForChapter(entry.Id) > 0)
                {
                    result.Add(entry);
                }
            }

            return result.ToArray();
        }

        #endregion

        #region Serialization and Deserialization

        /// <summary>
        /// Writes the scalar properties through JsonBuilder. WriteComma separates the last of them
        /// from "children", whose array is appended by hand to the raw buffer by calling each
        /// child's ToJson recursively. Reading Score and QuestionCountText here queries services
        /// for the current session.
        /// </summary>
        public string ToJson()
        {
            JsonBuilder builder = new JsonBuilder();
            builder.WriteObject(delegate(JsonBuilder jb)
            {
                jb.WriteProperty("id", Id)
                    .WriteProperty("name", Name)
                    .WriteProperty("formattedName", FormattedName)
                    .WriteProperty("questionCountText", QuestionCountText)
                    .WriteProperty("groupId", GroupId)
                    .WriteProperty("parentId", ParentId)
                    .WriteProperty("score", Score)
                    .WriteComma();

                jb.Raw.Append("\"children\":[");
                bool first = true;
                foreach (Chapter childEntry in Children)
                {
                    // Puts a comma before every element except the first; with no children the
                    // result is "children":[].
                    if (first) first = false; else jb.Raw.Append(",");
                    jb.Raw.Append(childEntry.ToJson());
                }
                jb.Raw.Append("]");
            });
            return builder.ToString();
        }

        #endregion
    }
}
