/*
 * Single-choice quiz: the correct Answer is loaded lazily for the question, and an answer is
 * checked by comparing its integer id with that answer's id. ToJson sends one quiz to JavaScript,
 * using per-question lookups for favorites, marks, chapter, subject code and ACS code, with the
 * same keys as QuizAdapter's batched list.
 */
using System;
using Newtonsoft.Json;
using GroundSchool.Core.Utils;
using GroundSchool.Core.DataModels;
using UserDatabase = GroundSchool.Core.DataModels.UserDatabase;
using CommonLibrary.Extensions;

namespace GroundSchool.Core
{
    public class SingleSelectQuiz : VariantsQuiz
    {
        public Answer Answer
        {
            get
            {
                // Loaded on first read and kept in the base field; the `as` cast leaves it null
                // when the lookup returns something other than an Answer.
                if (answer == null) answer = Answer.GetAnswerForQuestion(question.Id, (QuizTypeVariant)question.Type) as Answer;
                return answer as Answer;
            }
            set
            {
                answer = value;
            }
        }

        /// <summary>
        /// Hides the base property, so the first-attempt tracking in Quiz.UserAnswer only runs when
        /// callers go through a Quiz-typed reference, as QuizAdapter does.
        /// </summary>
        public new Answer UserAnswer
        {
            get => Answer.GetById(Convert.ToInt32(userAnswer));
            set => userAnswer = value;
        }

        public SingleSelectQuiz(Question question, StudyMode studyMode)
            : base(question, studyMode)
        {
        }

        public override QuizTypeVariant GetQuizType()
        {
            return QuizTypeVariant.SingleSelect;
        }

        public override string GetStringAnswer()
        {
            return Answer?.GetText() ?? string.Empty;
        }

        public override bool IsAnswerCorrect(object answer)
        {
            // Accepts anything Convert.ToInt32 handles, e.g. 42 or "42"; when no correct answer is
            // loaded, the int? is null and the comparison is false.
            return Convert.ToInt32(answer) == (Answer?.Id);
        }

        public override string ToJson()
        {
            var json = new JsonRepresentation
            {
                Id = Id,
                QuestionId = question.Id,
                QuestionText = question.GetText().HtmlToPlainText(),
                IsFavorite = UserDatabase.Favorite.IsFavorite(question.Id),
                IsMarked = UserDatabase.Mark.IsMarked(question.Id),
                QuizType = (int)GetQuizType(),
                AnswerId = Answer?.Id ?? -1,
                UserAnswerId = UserAnswer?.Id ?? -1,
                IsFirstAttemptCorrect = IsFirstAttemptCorrect,
            };

            // The chapter id comes from the fetched chapter rather than straight from
            // question.ChapterId.
            var chapter = Chapter.GetById(question.ChapterId);
            json.ChapterId = chapter.Id;

            var smc = SubjectMatterCode.GetByQuestionId(question.Id);
            json.SmcId = smc?.Id ?? -1;

            // When the setting is off, AcsCodeId keeps the default int value 0.
            if (Setting.IsAcsCodesEnabled)
            {
                var acsCode = AcsCode.GetByQuestionId(question.Id);
                json.AcsCodeId = acsCode?.Id ?? AcsCode.Unspecified.Id;
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(json);
        }

        /// <summary>
        /// This class exists so that we can control the key names when we
        /// marshall the data to the JavaScript side.
        /// </summary>
        private class JsonRepresentation
        {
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
}
