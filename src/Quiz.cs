/*
 * Runs a study session: the abstract Quiz pairs one question with the user's answer and a
 * Correct/Wrong/Unsolved status, and QuizAdapter walks a StudySession's quiz list. When the total
 * count is known, the adapter builds the quizzes up front; otherwise MoveNext appends a new one
 * per step. Callers step with MoveNext/MovePrevious, submit answers through QuizSolved, and call
 * Grade to switch into a review pass that wraps around the same list. session.Position is the
 * shared cursor and usually sits one past the current quiz. QuizChanged and TimeChanged events
 * report the new or removed quiz and the timer text.
 */
using CommonLibrary;
using CommonLibrary.Extensions;
using CommonLibrary.Timer;
using GroundSchool.Core.DataModels;
using UserDatabase = GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;

namespace GroundSchool.Core
{
    /// <summary>
    /// Base for one asked question; derived types supply the quiz type, the correct answer and the
    /// correctness test, and the adapter owns Status.
    /// </summary>
    public abstract class Quiz: IJsonSerializable
    {
        public enum StatusVariant { Correct, Wrong, Unsolved }
        private string id;
        /// <summary>
        /// Created lazily on first read as a 32-character upper-case hex GUID, then kept, so the
        /// same quiz always reports the same Id in events and JSON.
        /// </summary>
        public string Id => id ?? (id = Guid.NewGuid().ToString("N").ToUpperInvariant());

        public Question Question => question;
        /// <summary>
        /// The setter records IsFirstAttemptCorrect only when going from no answer to an answer, so
        /// later answers do not change it; for example, a wrong first answer followed by a right
        /// one leaves it false.
        /// </summary>
        public object UserAnswer
        {
            get => userAnswer;
            set
            {
                if (userAnswer == null && value != null)
                {
                    // Checked against the incoming value before it is stored, using the derived
                    // type's IsAnswerCorrect.
                    isFirstAttemptCorrect = IsAnswerCorrect(value);
                }
                userAnswer = value;
            }
        }
        public bool IsFirstAttemptCorrect => isFirstAttemptCorrect;
        public bool IsSolved => Status != StatusVariant.Unsolved;
        public bool IsCorrect => IsSolved && Status == StatusVariant.Correct;
        /// <summary>
        /// Public field that QuizAdapter rewrites on every answer; IsSolved and IsCorrect are
        /// derived from it, not from UserAnswer.
        /// </summary>
        public StatusVariant Status = StatusVariant.Unsolved;

        protected Question question;
        protected QuizTypeVariant quizType;
        protected object answer;
        protected object userAnswer;
        bool isFirstAttemptCorrect;

        protected Quiz(Question question)
        {
            this.question = question;
            // Calls the abstract override before any derived constructor body has run, so
            // overrides must not depend on derived-class fields.
            quizType = GetQuizType();
        }

        public abstract QuizTypeVariant GetQuizType();
        public abstract string GetStringAnswer();
        public abstract bool IsAnswerCorrect(object answer);

        public abstract string ToJson();
    }

    /// <summary>
    /// Cursor over a StudySession's quizzes that also acts as the timer's update receiver and
    /// forwards its ticks as TimeChanged.
    /// </summary>
    public class QuizAdapter : IQuizIterator, ITimeUpdateReceiver
    {
        public event QuizChangedEventHandler QuizChanged;
        protected virtual void OnQuizChanged(QuizEventArgs e) => QuizChanged?.Invoke(this, e);
        public event TimeChangedEventHandler TimeChanged;
        protected virtual void OnTimeChanged(TimeEventArgs e) => TimeChanged?.Invoke(this, e);

        public Question[] Questions { get; }
        public Quiz CurrentQuiz => currentQuiz;
        public ICollection<Quiz> Quizes => quizes;
        public bool IsGraded { get; set; }
        /// <summary>
        /// True when the cursor is outside the list; in graded or listening mode, MoveNext then
        /// resets to 0 so navigation wraps around.
        /// </summary>
        public bool IsLast => session.Position < 0 || session.Position >= quizes.Count;
        /// <summary>
        /// Built on first read and cached, so answers given or time elapsed after that first read
        /// are not reflected.
        /// </summary>
        public QuizResult Result => result ?? (result = new QuizResult(quizes.ToList(), timer.Elapsed, Questions.Length));

        private StudySession session;
        private StudyMode studyMode;
        private Quiz currentQuiz;
        /// <summary>
        /// Shares the session's own list, so adds and removes here change the session's stored
        /// quizzes as well.
        /// </summary>
        private List<Quiz> quizes;
        private QuizResult result;
        /// <summary>
        /// Chooses between a pre-built list, where Position indexes quizes, and the grow-as-you-go
        /// modes, where Position indexes Questions.
        /// </summary>
        private bool totalNumberQuestionsIsKnown;
        private DSTimer timer;


        public QuizAdapter(StudySession session)
        {
            this.session = session;
            this.studyMode = session.StudyMode;
            Questions = session.Questions;
            // The adapter passes itself as the receiver, and TimeUpdated relays the timer's text.
            timer = new DSTimer(this);

            quizes = session.Quizes;
            totalNumberQuestionsIsKnown = QuizService.DoesTotalNumberQuestionsIsKnown(studyMode);

            // A resumed session keeps its stored list; after the step back, MoveNext re-reads
            // quizes[Position], so the quiz at the old Position-1 is shown again, e.g. Position 4
            // becomes 3 and the next MoveNext shows quizes[3].
            if (!session.IsDefault)
            {
                // resume session - fix position if it refers to a new unsolved quiz
                if (totalNumberQuestionsIsKnown && session.Position > 0) session.Position--;
            }
            else if (totalNumberQuestionsIsKnown)
            {
                // With a selected number, the list holds exactly NumberOfQuestions quizzes unless
                // listening mode is on, which takes each question once.
                if (studyMode.QuestionsToAskVariant == StudyMode.QuestionsToAskOption.SelectedNumber)
                {
                    if (!studyMode.LearningByListening)
                    {
                        for (int i = 0; i < studyMode.NumberOfQuestions; ++i)
                        {
                            // The modulo cycles through the questions when more are requested than
                            // exist: 5 requested from 3 questions gives indices 0, 1, 2, 0, 1.
                            int index = i % Questions.Length;
                            Question question = Questions[index];
                            AddQuestionToQuizList(question);
                        }
                    }
                    else
                    {
                        foreach (var question in Questions)
                        {
                            AddQuestionToQuizList(question);
                        }
                    }
                }
                else
                {
                    foreach (var question in Questions)
                    {
                        AddQuestionToQuizList(question);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the question to quiz list.
        /// </summary>
        /// <param name="question">The question to add</param>
        /// <param name="status">Initial status of new quiz</param>
        private void AddQuestionToQuizList(Question question, Quiz.StatusVariant status = Quiz.StatusVariant.Unsolved)
        {
            // The factory picks the concrete quiz type for the question and study mode; the status
            // is set before the quiz joins the list.
            Quiz newQuiz = QuizFactory.GetQuizForQuestion(question, studyMode);
            newQuiz.Status = status;
            quizes.Add(newQuiz);
        }

        /// <summary>
        /// Verify if user answer is correct and update quiz mode accordingly
        /// </summary>
        /// <param name="answer">User answer object</param>
        /// <returns>True if user answer is correct</returns>
        public bool QuizSolved(object answer)
        {
            // Set through the Quiz-typed reference, so the base setter runs and records the
            // first-attempt result before Status changes below.
            currentQuiz.UserAnswer = answer;
            bool isCorrect = currentQuiz.IsAnswerCorrect(answer);

            if (studyMode.QuestionsToAskVariant == StudyMode.QuestionsToAskOption.AllQuestions)
            {
                switch (studyMode.KeepAskingVariant)
                {
                    // Update status so that it will be presented again only if incorrect the first time
                    case StudyMode.KeepAskingOption.UntilEachCorrectOnce:
                        // Correct on a quiz never marked Wrong becomes Correct, and a wrong answer
                        // becomes Wrong. A correct answer on a quiz already marked Wrong goes back
                        // to Unsolved, which keeps it pending so it is asked again.
                        if (isCorrect && currentQuiz.Status != Quiz.StatusVariant.Wrong)
                            UpdateStatus(Quiz.StatusVariant.Correct);
                        else if (isCorrect && currentQuiz.Status == Quiz.StatusVariant.Wrong)
                            UpdateStatus(Quiz.StatusVariant.Unsolved);
                        else
                            UpdateStatus(Quiz.StatusVariant.Wrong);
                        break;

                    // Otherwise update status always
                    default:
                        // Every other keep-asking mode records the plain outcome.
                        var status = isCorrect ? Quiz.StatusVariant.Correct : Quiz.StatusVariant.Wrong;
                        UpdateStatus(status);
                        break;
                }
            }
            else
            {
                // Update status always
                var status = isCorrect ? Quiz.StatusVariant.Correct : Quiz.StatusVariant.Wrong;
                UpdateStatus(status);
            }

            return isCorrect;
        }

        private void UpdateStatus(Quiz.StatusVariant status)
        {
            currentQuiz.Status = status;
        }

        public void Reset()
        {
            session.Position = 0;
        }

        /// <summary>
        /// Method called when quiz result (including time) is ready to be presented to the user.
        /// Adjust position so that Question index can remain the same (points to the current quiz).
        /// If shuffle is on, remove the default ones to prevent it from repeating.
        /// </summary>
        public void Grade()
        {
            IsGraded = true;
            // Points the cursor at the current quiz rather than one past it, so the MoveNext below
            // makes the review start on that same quiz.
            session.Position = quizes.IndexOf(currentQuiz);

            // if duplicates are allowed, remove first unsolved quiz
            if (studyMode.ShuffleVariant != StudyMode.ShuffleOption.ShowCorrectOnly
                && studyMode.QuestionsToAskVariant == StudyMode.QuestionsToAskOption.AllQuestions
                && studyMode.KeepAskingVariant == StudyMode.KeepAskingOption.UntilEachCorrectOnce)
            {
                // In these modes MoveNext appends a quiz before it is answered, so the first
                // unsolved one is the pending extra that would otherwise show up in review.
                var unsolvedQuiz = quizes.Where(x => !x.IsSolved).FirstOrDefault();
                if (unsolvedQuiz != null)
                {
                    // Raised before removal so handlers can still look the quiz up by Id; this is
                    // the only place Removed is true.
                    OnQuizChanged(new QuizEventArgs(unsolvedQuiz.Id, true));
                    // Keeps the cursor on the same quiz when an earlier item leaves the list:
                    // removing index 1 with Position 3 makes it 2.
                    if (quizes.IndexOf(unsolvedQuiz) < session.Position) session.Position--;
                    quizes.Remove(unsolvedQuiz);
                }
            }

            // IsGraded is already set, so this takes the wrapping branch and will not restart the
            // timer.
            MoveNext();

            // stop timer
            if (timer.IsRunning) timer.Stop();
        }

        public bool IsAllQuizesSolvedCorrect()
        {
            // not yet visited all questions
            if (quizes.Count < Questions.Length) return false;

            // Every quiz for each question must be Correct, so one leftover Wrong or Unsolved quiz
            // for a question is enough to return false.
            foreach (var question in Questions)
            {
                if (quizes.Any(x => x.Question.Id == question.Id && !x.IsCorrect))
                    return false;
            }

            return true;
        }

        public Question GetNextWrongQuestionAndUpdateStatus(Quiz.StatusVariant status)
        {
            // only unsolved or incorrectly answered
            var wrongQuiz = quizes.Where(x => !x.IsCorrect).FirstOrDefault();
            // Returns null when every quiz is already correct; the UntilEachCorrectOnce branch of
            // HasNext returns false in that case, so MoveNext does not reach this.
            if (wrongQuiz == null) return null;

            // The old quiz is given the passed status (Correct from MoveNext) so it no longer
            // blocks completion; the new quiz created for the same question carries the retry.
            wrongQuiz.Status = status;
            return wrongQuiz.Question;
        }

        /// <summary>
        /// Gets the quiz by identifier.
        /// </summary>
        /// <param name="id">The quiz identifier</param>
        /// <returns>Quiz for the given identifier, null if invalid identifier</returns>
        public Quiz GetQuizById(string id)
        {
            // Returns null for an unknown id.
            return quizes.Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Gets the quiz for the question in a single test
        /// </summary>
        /// <param name="questionId">The question ID</param>
        /// <returns>The Quiz for question</returns>
        public Quiz GetQuizByQuestionId(int questionId)
        {
            return quizes.Where(x => x.Question.Id == questionId).FirstOrDefault();
        }

        public void SetQuizById(string id)
        {
            // Places the cursor on the quiz itself, not one past it; an unknown id leaves the
            // cursor unchanged.
            var quiz = quizes.Where(x => x.Id == id).FirstOrDefault();
            if (quiz != null)
                session.Position = quizes.IndexOf(quiz);
        }

        public Question[] GetUnsolvedOrIncorrectQuestions()
        {
            // The null-conditional makes a null list fall through to the empty result.
            if (quizes?.Count > 0)
            {
                // Status Unsolved is never Correct, so this keeps every quiz that is not Correct;
                // a question with several such quizzes contributes its id more than once.
                var questionIds = quizes.Where(x => !x.IsSolved || !x.IsCorrect).Select(x => x.Question.Id).ToArray();
                if (questionIds.Length > 0) return Question.GetList(questionIds);
            }

            return new Question[0];
        }

        /// <summary>
        /// Check if there are any unsolved questions
        /// </summary>
        /// <returns>True if there is/are unsolved questions</returns>
        public bool HasUnsolved() => quizes?.Any(x => !x.IsSolved) ?? false;

        /// <summary>
        /// There is next question
        /// </summary>
        public bool HasNext()
        {
            // Graded review and listening mode wrap around, so any non-empty list always has a
            // next item.
            if (IsGraded || studyMode.LearningByListening)
                return quizes.Count > 0;

            // The pre-built list is exhausted once Position reaches its count.
            if (totalNumberQuestionsIsKnown)
                return session.Position < quizes.Count;

            switch (studyMode.KeepAskingVariant)
            {
                // Continuous mode has no end and keeps cycling the questions.
                case StudyMode.KeepAskingOption.Continuously:
                    return true;

                // Ends only once every question has been seen and all of its quizzes are correct.
                case StudyMode.KeepAskingOption.UntilEachCorrectOnce:
                    return !IsAllQuizesSolvedCorrect();

                default:
                    return false;
            }
        }

        /// <summary>
        /// Moves to the next/different question
        /// </summary>
        public Quiz MoveNext()
        {
            if (HasNext())
            {
                if (IsGraded || studyMode.LearningByListening)
                {
                    // Wraps to the start once the cursor passes the end, e.g. with 3 quizzes,
                    // Position 3 resets to 0 and quizes[0] is shown.
                    if (IsLast) Reset();
                    currentQuiz = quizes[session.Position++];
                }
                else if (totalNumberQuestionsIsKnown)
                {
                    currentQuiz = quizes[session.Position++];
                }
                else
                {
                    switch (studyMode.KeepAskingVariant)
                    {
                        case StudyMode.KeepAskingOption.Continuously:
                            // check if we need to start over
                            if (session.Position >= Questions.Length) Reset();
                            // Here Position counts through Questions, not quizes; each step
                            // appends a new quiz, so the list keeps growing.
                            currentQuiz = QuizFactory.GetQuizForQuestion(Questions[session.Position++], studyMode);
                            quizes.Add(currentQuiz);
                            break;

                        case StudyMode.KeepAskingOption.UntilEachCorrectOnce:
                            // check if this is the last question in the list - if so, get the next one that is not correctly or not yet answered
                            Question question;
                            // The first pass asks each question in order; after that, the earliest
                            // not-yet-correct quiz is retired as Correct and its question is asked
                            // again in a new quiz.
                            if (session.Position >= Questions.Length)
                                question = GetNextWrongQuestionAndUpdateStatus(Quiz.StatusVariant.Correct);
                            else
                                question = Questions[session.Position++];
                            currentQuiz = QuizFactory.GetQuizForQuestion(question, studyMode);
                            quizes.Add(currentQuiz);
                            break;
                    }
                }

                // Fires for every successful move, including wraps and newly created quizzes, with
                // Removed false.
                OnQuizChanged(new QuizEventArgs(currentQuiz.Id, false));

                //  start timer when move to next
                if (!timer.IsRunning && !IsGraded) timer.Start();
            }

            return currentQuiz;
        }

        /// <summary>
        /// There is previous question
        /// </summary>
        public bool HasPrevious()
        {
            // Uses the current quiz's position in the list, not the cursor, so it also holds after
            // SetQuizById or Grade moved the cursor.
            return quizes.Count > 1 && quizes.IndexOf(currentQuiz) > 0;
        }

        public Quiz GetPreviousQuiz()
        {
            return GetPreviousQuiz(currentQuiz);
        }

        public Quiz GetPreviousQuiz(Quiz quiz)
        {
            // The guard checks the current quiz, while the index below is computed from the given
            // quiz; a first or absent quiz yields null.
            if (!HasPrevious()) return null;

            // IndexOf returns -1 for an absent quiz, so the index becomes -2 and the bounds check
            // returns null.
            int index = quizes.IndexOf(quiz) - 1;
            if (index >= 0 && index < quizes.Count) return quizes[index];

            return null;
        }

        public Quiz GetNextQuiz()
        {
            return GetNextQuiz(currentQuiz);
        }

        public Quiz GetNextQuiz(Quiz quiz)
        {
            // The guard is HasNext for the adapter, not for the given quiz; the bounds check
            // handles the last item.
            if (!HasNext()) return null;

            // An absent quiz gives -1 + 1 = 0, which the check below rejects because it requires
            // index > 0.
            int index = quizes.IndexOf(quiz) + 1;
            if (index > 0 && index < quizes.Count) return quizes[index];

            return null;
        }

        /// <summary>
        /// Moves to the previous question
        /// </summary>
        public Quiz MovePrevious()
        {
            if (HasPrevious())
            {
                // Because the cursor normally sits one past the current quiz, the previous quiz is
                // at cursor minus two: Position 3 becomes 2 and index 1 is shown.
                session.Position--;
                int index = session.Position - 1;

                // avoid exception so when invalid position
                if (index >= 0 && index < quizes.Count)
                {
                    currentQuiz = quizes[index];
                    OnQuizChanged(new QuizEventArgs(currentQuiz.Id, false));
                }
            }

            return currentQuiz;
        }

        /// <summary>
        /// This method is geared for the JavaScript side.  It gathers all quiz info
        /// that we need.
        /// </summary>
        public string GetQuizListJson()
        {
            // Builds the chapter, subject-code, favorite, mark and ACS lookups once for the whole
            // list instead of querying per quiz as SingleSelectQuiz.ToJson does.
            var questions = quizes.Select(x => x.Question);
            var questionIds = questions.Select(x => x.Id).ToArray();
            var smcCache = SubjectMatterCode.GetCacheByQuestionIds(questionIds);
            var chaptersCache = Chapter.GetList(
                questions.Select(x => x.ChapterId).Distinct().ToArray())
                .ToDictionary(x => x.Id);
            var favoritesCache = UserDatabase.Favorite.GetQuestionsCache();
            var marksCache = UserDatabase.Mark.GetQuestionsCache();
            // Stays empty when ACS codes are off, so every entry below falls back to
            // AcsCode.Unspecified.Id.
            var acsCodesCache = new Dictionary<int, AcsCode>();
            if (Setting.IsAcsCodesEnabled) acsCodesCache = AcsCode.GetCacheByQuestionIds(questionIds);

            var jsonList = new List<JsonRepresentation>();
            foreach (var quiz in quizes)
            {
                var question = quiz.Question;
                // Missing values are sent as -1 for the user answer and subject code; the chapter
                // is read straight from the lookup.
                var json = new JsonRepresentation
                {
                    Id = quiz.Id,
                    QuestionId = question.Id,
                    QuestionText = question.GetText().HtmlToPlainText(),
                    IsFavorite = favoritesCache.Contains(question.Id),
                    IsMarked = marksCache.Contains(question.Id),
                    QuizType = (int)quiz.GetQuizType(),
                    AnswerId = (quiz as SingleSelectQuiz).Answer.Id,
                    UserAnswerId = (quiz as SingleSelectQuiz).UserAnswer?.Id ?? -1,
                    IsFirstAttemptCorrect = quiz.IsFirstAttemptCorrect,
                    ChapterId = chaptersCache[question.ChapterId].Id,
                    SmcId = smcCache.ContainsKey(question.Id) ? smcCache[question.Id].Id : -1,
                    AcsCodeId = acsCodesCache.ContainsKey(question.Id) ? acsCodesCache[question.Id].Id : AcsCode.Unspecified.Id,
                };
                jsonList.Add(json);
            }

            return JsonConvert.SerializeObject(jsonList);
        }

        public void TimeUpdated(string timeText)
        {
            // ITimeUpdateReceiver callback; relays the timer text to TimeChanged subscribers.
            OnTimeChanged(new TimeEventArgs(timeText));
        }

        /// <summary>
        /// This class exists so that we can control the key names when we
        /// marshall the data to the JavaScript side.
        /// </summary>
        private class JsonRepresentation
        {
            /// <summary>
            /// The keys match SingleSelectQuiz's JSON, so the list and single-quiz payloads share
            /// one shape.
            /// </summary>
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("questionId")]
            public int QuestionId { get; set; }

            [JsonProperty("question")]
            public string QuestionText { get; set; }

            [JsonProperty("isFavorite")]
            public bool IsFavorite { get; set; }

            [JsonProperty("isMarked")]
            public bool IsMarked { get; set; }

            [JsonProperty("quizType")]
            public int QuizType { get; set; }

            [JsonProperty("answer")]
            public int AnswerId { get; set; }

            [JsonProperty("userAnswer")]
            public int UserAnswerId { get; set; }

            [JsonProperty("isFirstAttemptCorrect")]
            public bool IsFirstAttemptCorrect { get; set; }

            [JsonProperty("chapterId")]
            public int ChapterId { get; set; }

            [JsonProperty("smcId")]
            public int SmcId { get; set; }

            [JsonProperty("acsCodeId")]
            public int AcsCodeId { get; set; }
        }
    }

    /// <summary>
    /// Carries the id of the quiz that was shown or dropped; Removed tells the two apart.
    /// </summary>
    public class QuizEventArgs : EventArgs
    {
        public string QuizId;
        public bool Removed;
        public QuizEventArgs(string quizId, bool removed = false)
        {
            QuizId = quizId;
            Removed = removed;
        }
    }

    /// <summary>
    /// Carries the formatted elapsed-time text handed over by the timer.
    /// </summary>
    public class TimeEventArgs : EventArgs
    {
        public string TimeText;
        public TimeEventArgs(string timeText)
        {
            TimeText = timeText;
        }
    }
}
