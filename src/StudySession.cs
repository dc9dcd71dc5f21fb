/*
 * Holds one study session's settings and question state, together with the study-mode presets it
 * uses. StudySession keeps the selected test, chapters, questions and option flags. Setting TestId
 * looks the test up, takes its group id and resets the mode's question count. StudyMode is an
 * abstract set of quiz options: its constructor writes common defaults, and each subclass
 * constructor overrides a few of them. GetStudyMode and GetStudyModeVariant map between the
 * Variant enum and these subclasses, and ToJson uses the latter to write the mode as a number
 * beside the session flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GroundSchool.Core;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Extensions;

namespace GroundSchool.Core
{
    public class StudySession
    {
        /// <summary>
        /// Backing field for TestId. Assign through the property so that GroupId and the mode's
        /// question count are refreshed.
        /// </summary>
        int testId;

        public Int64 Id { get; set; }
        public String Name { get; set; }
        public DateTime Timestamp { get; set; }
        public Int32 GroupId { get; set; }

        public Int32 TestId 
        { 
            get { return testId; }
            set
            {
                testId = value;
                UpdateTestRelatedFields(testId);
            }
        }

        /// <summary>
        /// Runs on every TestId assignment. An id that Test.GetById does not resolve leaves GroupId
        /// and StudyMode untouched. Otherwise GroupId follows the test, and an existing mode's
        /// NumberOfQuestions goes back to Setting.NumberOfQuestions, discarding any count chosen
        /// earlier.
        /// </summary>
        private void UpdateTestRelatedFields(int testId)
        {
            Test test = Test.GetById(testId);
            if (test == null)
            {
                return;
            }

            GroupId = test.GroupId;

            // StudyMode is still null when the constructor assigns TestId, so this guard lets that
            // early call finish.
            if (StudyMode == null)
            {
                return;
            }

            StudyMode.NumberOfQuestions = Setting.NumberOfQuestions;
        }

        public string TestName
        {
            get
            {
                // Looked up on every read. An unknown test id gives an empty string rather than
                // null, so callers such as the share URL builder never receive null.
                return Test.GetById(TestId)?.FormattedNameAbbreviation ?? string.Empty;
            }
        }
        
        public List<Int32> ChapterIds { get; set; }
        public List<Int32> AcsCodeIds { get; set; }
        public Question[] Questions { get; set; }
        public Int32 Position { get; set; }
        public List<Quiz> Quizes { get; set; }
        public StudyMode StudyMode { get; set; }
        public Boolean OnlyImageRelatedQuestions { get; set; }
        public ImageReferOption ImageReferVariant { get; set; }
        public Boolean AutoStackMoveTest { get; set; }
        public Boolean AutoStackMoveLearning { get; set; }
        /// <summary>
        /// Reads and writes whichever auto-move flag belongs to the current mode, chosen by
        /// StudyMode.IsLearningMode. That property is true only for ShuffleOption.ShowCorrectOnly,
        /// which among the shown presets means IntroductionMode and LearningByListeningMode.
        /// LearningMode uses DefaultOrder, so it routes to AutoStackMoveTest. StudyMode must not be
        /// null here.
        /// </summary>
        public Boolean IsStackAutomove
        {
            get
            {
                if (StudyMode.IsLearningMode)
                {
                    return AutoStackMoveLearning;
                }
                else
                {
                    return AutoStackMoveTest;
                }
            }
            set
            {
                if (StudyMode.IsLearningMode)
                {
                    AutoStackMoveLearning = value;
                }
                else
                {
                    AutoStackMoveTest = value;
                }
            }
        }
        public List<Int32> EnabledStacks { get; set; }
        public Boolean SoundOn { get; set; }
        public Boolean SelectTestByDefault { get; set; }
        public Boolean IsSignoffEnabled { get; set; }
        public Boolean Synchronized { get; set; }
        public QuestionSelectionMode QuestionSelectionMode { get; set; }
        /// <summary>
        /// True after construction and after Reset, because both set Id to the default id.
        /// </summary>
        public Boolean IsDefault { get { return Id == SessionManager.DefaultSessionId; } }

        public StudySession()
        {
            Id = SessionManager.DefaultSessionId;
            Timestamp = DateTime.MinValue;
            Name = SessionManager.DefaultSessionName;
            GroupId = Setting.GroupId;
            // Must follow the GroupId line: the first test of that group is chosen, and the setter
            // may then replace GroupId with the test's own group. StudyMode is assigned later, so
            // the question-count reset in the setter is skipped here.
            TestId = Test.GetFirstTestId(GroupId);
            ChapterIds = new List<Int32>();
            AcsCodeIds = new List<int>();
            Questions = new Question[] { };
            Position = 0;
            Quizes = new List<Quiz>();
            StudyMode = new Study1Mode();
            OnlyImageRelatedQuestions = false;
            ImageReferVariant = ImageReferOption.DontRefer;
            AutoStackMoveTest = true;
            AutoStackMoveLearning = false;
            // Enumerable.Range takes a start and a count, so a maximum of 5 enables stacks 1, 2,
            // 3, 4 and 5.
            EnabledStacks = Enumerable.Range(1, DataModels.UserDatabase.Stack.MaxStackNumber).ToList();
            SoundOn = true;
            SelectTestByDefault = false;
            IsSignoffEnabled = false;
            Synchronized = false;
            QuestionSelectionMode = QuestionSelectionMode.Chapter;
        }

        /// <summary>
        /// Clears progress only: Id returns to the default, position and sign-off start over and
        /// the quiz list is replaced. The test, chapters, questions and mode are kept.
        /// </summary>
        public void Reset()
        {
            Id = SessionManager.DefaultSessionId;
            Position = 0;
            IsSignoffEnabled = false;
            Quizes = new List<Quiz>();
        }

        /// <summary>
        /// Shuffles a copy and swaps in a new array, so an array reference held elsewhere keeps the
        /// old order. An empty question set is left as is.
        /// </summary>
        public void ShuffleQuestions()
        {
            if (Questions.Length > 0)
            {
                List<Question> q = new List<Question>(Questions);
                q.Shuffle(3);
                Questions = q.ToArray();
            }
        }

        /// <summary>
        /// Enum values are written as their integer values. Reordering members of ImageReferOption,
        /// QuestionSelectionMode or the StudyMode enums therefore changes the numbers readers
        /// receive. autoStackMove carries the flag for the current mode, alongside both raw flags.
        /// </summary>
        public string ToJson()
        {
            CommonLibrary.JsonBuilder jsonBuilder = new CommonLibrary.JsonBuilder();
            jsonBuilder.WriteObject(delegate(CommonLibrary.JsonBuilder jb)
            {
                jb
                    .WriteProperty("testId", TestId).WriteProperty("testName", TestName).WriteProperty("groupId", GroupId)
                    .WriteProperty("onlyImageRelatedQuestions", OnlyImageRelatedQuestions)
                    .WriteProperty("imageReferVariant", (int)ImageReferVariant)
                    .WriteProperty("autoStackMove", IsStackAutomove)
                    .WriteProperty("autoStackMoveTest", AutoStackMoveTest)
                    .WriteProperty("autoStackMoveLearning", AutoStackMoveLearning)
                    .WriteProperty("soundOn", SoundOn)
                    .WriteProperty("selectTestByDefault", SelectTestByDefault)
                    .WriteProperty("signoffEnabled", IsSignoffEnabled)
                    .WriteProperty("questionSelectionMode", (int)QuestionSelectionMode)
                    .WriteComma();
                jb.WriteArray("enabledStacks", EnabledStacks);
                // An extra comma is written only when EnabledStacks has no elements. Removing or
                // moving it changes the separator in front of studyMode in that case.
                if (EnabledStacks.Count <= 0)
                {
                    jb.WriteComma();
                };
                
                jb.WriteObject("studyMode", delegate(CommonLibrary.JsonBuilder studyMode)
                {
                    // variant comes from the runtime type of StudyMode, not from a stored field.
                    studyMode
                        .WriteProperty("variant", (int)StudyMode.GetStudyModeVariant(StudyMode))
                        .WriteProperty("questionsToAskVariant", (int)StudyMode.QuestionsToAskVariant)
                        .WriteProperty("keepAskingVariant", (int)StudyMode.KeepAskingVariant)
                        .WriteProperty("numberOfQuestions", StudyMode.NumberOfQuestions)
                        .WriteProperty("showQuestionOnce", StudyMode.ShowQuestionOnce)
                        .WriteProperty("minimizeSimilarQuestions", StudyMode.MinimizeSimilarQuestions)
                        .WriteProperty("shuffleVariant", (int)StudyMode.ShuffleVariant)
                        .WriteProperty("showAnswersVariant", (int)StudyMode.ShowAnswersVariant)
                        .WriteProperty("showExplanationImmediately", StudyMode.ShowExplanationImmediately)
                        .WriteProperty("showExplanationVariant", (int)StudyMode.ShowExplanationVariant)
                        .WriteProperty("learningByListening", StudyMode.LearningByListening)
                    ;
                });
            });

            return jsonBuilder.ToString();
        }
    }

    /// <summary>
    /// Changes only the keep-asking option and keeps the base ShowCorrectOnly, so IsLearningMode is
    /// true.
    /// </summary>
    public class IntroductionMode : StudyMode
    {
        public IntroductionMode()
            : base()
        {
            this.keepAskingVariant = KeepAskingOption.Continuously;
        }
    }

    /// <summary>
    /// Fixed question count from settings, correct answers only and shown after each question, with
    /// the listening flag set.
    /// </summary>
    public class LearningByListeningMode : StudyMode
    {
        public LearningByListeningMode()
            : base()
        {
            this.questionsToAskVariant = QuestionsToAskOption.SelectedNumber;
            this.numberOfQuestions = Setting.NumberOfQuestions;
            this.showQuestionOnce = true;
            this.shuffleVariant = ShuffleOption.ShowCorrectOnly;
            this.showAnswersVariant = ShowAnswersOption.ShowCorrectAfterEachQuestion;
            this.learningByListening = true;
        }
    }

    /// <summary>
    /// Sets DefaultOrder rather than ShowCorrectOnly, so IsLearningMode is false for this preset.
    /// </summary>
    public class LearningMode : StudyMode
    {
        public LearningMode()
            : base()
        {
            this.keepAskingVariant = KeepAskingOption.UntilEachCorrectOnce;
            this.shuffleVariant = ShuffleOption.DefaultOrder;
            this.showExplanationImmediately = true;
        }
    }

    /// <summary>
    /// Same options as SimulatedTestMode, except that showQuestionOnce is false.
    /// </summary>
    public class PreTestCheckMode : StudyMode
    {
        public PreTestCheckMode()
            : base()
        {
            this.questionsToAskVariant = QuestionsToAskOption.SelectedNumber;
            this.numberOfQuestions = Setting.NumberOfQuestions;
            this.showQuestionOnce = false;
            this.shuffleVariant = ShuffleOption.ShuffleAnswer;
            this.showAnswersVariant = ShowAnswersOption.DontShowUntilEnd;
        }
    }

    public class SimulatedTestMode : StudyMode
    {
        public SimulatedTestMode()
            : base()
        {
            this.questionsToAskVariant = QuestionsToAskOption.SelectedNumber;
            this.numberOfQuestions = Setting.NumberOfQuestions;
            this.shuffleVariant = ShuffleOption.ShuffleAnswer;
            this.showAnswersVariant = ShowAnswersOption.DontShowUntilEnd;
        }
    }

    /// <summary>
    /// Same options as LearningMode, except that it keeps asking Continuously instead of
    /// UntilEachCorrectOnce.
    /// </summary>
    public class Study1Mode : StudyMode
    {
        public Study1Mode()
            : base()
        {
            this.keepAskingVariant = KeepAskingOption.Continuously;
            this.shuffleVariant = ShuffleOption.DefaultOrder;
            this.showExplanationImmediately = true;
        }
    }

    public class Study2Mode : StudyMode
    {
        public Study2Mode()
            : base()
        {
            this.keepAskingVariant = KeepAskingOption.Continuously;
            this.shuffleVariant = ShuffleOption.ShuffleAnswer;
            this.showAnswersVariant = ShowAnswersOption.DontShowUntilEnd;
        }
    }

    /// <summary>
    /// Subclasses change the protected fields in their constructors, after this base constructor
    /// has written the defaults.
    /// </summary>
    public abstract class StudyMode
    {
        /// <summary>
        /// Declaration order fixes the integers ToJson writes: Introduction is 0 through
        /// LearningByListening as 6.
        /// </summary>
        public enum Variant
        {
            Introduction,
            Learning,
            Study1,
            Study2,
            PreTestCheck,
            SimulatedTest,
            LearningByListening
        }
        public enum QuestionsToAskOption
        {
            AllFromPool,
            /// <summary>
            /// AllQuestions shares the value 0 with AllFromPool.
            /// </summary>
            SelectedNumber, AllQuestions = AllFromPool
        }

        public enum KeepAskingOption
        {
            Continuously,
            UntilEachCorrectOnce,
            /// <summary>
            /// UntilAnsweredCorrectlyMin3 shares the value 0 with Continuously, so a stored 0 reads
            /// back as either name.
            /// </summary>
            UntilSeenEach, UntilAnsweredCorrectlyMin3 = Continuously
        }

        public enum ShuffleOption
        {
            DefaultOrder,
            ShuffleAnswer,
            ShowCorrectOnly,
        }

        public enum ShowAnswersOption
        {
            ShowCorrectAfterEachQuestion,
            DontShowUntilEnd,
        }

        public enum ShowExplanationOption
        {
            IfIncorrect,
            Always,
            IfCorrect
        }

        protected QuestionsToAskOption questionsToAskVariant;
        public QuestionsToAskOption QuestionsToAskVariant
        {
            get { return questionsToAskVariant; }
            set { questionsToAskVariant = value; }
        }
        protected KeepAskingOption keepAskingVariant;
        public KeepAskingOption KeepAskingVariant
        {
            get { return keepAskingVariant; }
            set { keepAskingVariant = value; }
        }
        /// <summary>
        /// Starts at Setting.NumberOfQuestions and is reset to it whenever StudySession.TestId
        /// changes.
        /// </summary>
        protected int numberOfQuestions;
        public int NumberOfQuestions
        {
            get { return numberOfQuestions; }
            set { numberOfQuestions = value; }
        }
        protected bool showQuestionOnce;
        public bool ShowQuestionOnce
        {
            get { return showQuestionOnce; }
            set { showQuestionOnce = value; }
        }
        protected bool minimizeSimilarQuestions;
        public bool MinimizeSimilarQuestions
        {
            get { return minimizeSimilarQuestions; }
            set { minimizeSimilarQuestions = value; }
        }
        protected ShuffleOption shuffleVariant;
        public ShuffleOption ShuffleVariant
        {
            get { return shuffleVariant; }
            set { shuffleVariant = value; }
        }
        protected ShowAnswersOption showAnswersVariant;
        public ShowAnswersOption ShowAnswersVariant
        {
            get { return showAnswersVariant; }
            set { showAnswersVariant = value; }
        }
        protected bool showExplanationImmediately;
        public bool ShowExplanationImmediately
        {
            get { return showExplanationImmediately; }
            set { showExplanationImmediately = value; }
        }
        protected ShowExplanationOption showExplanationVariant;
        public ShowExplanationOption ShowExplanationVariant
        {
            get { return showExplanationVariant; }
            set { showExplanationVariant = value; }
        }
        protected bool learningByListening;
        public bool LearningByListening
        {
            get { return learningByListening; }
            set { learningByListening = value; }
        }
        /// <summary>
        /// Derived from the shuffle option, not the type, so changing ShuffleVariant at run time
        /// changes which auto-move flag StudySession uses.
        /// </summary>
        public bool IsLearningMode { get { return shuffleVariant == ShuffleOption.ShowCorrectOnly; } }
        public bool IsSimulatedTest { get { return GetStudyModeVariant(this) == Variant.SimulatedTest; } }

        /// <summary>
        /// numberOfQuestions is read from Setting at construction time, so a later settings change
        /// does not reach modes that already exist.
        /// </summary>
        public StudyMode()
        {
            this.questionsToAskVariant = QuestionsToAskOption.AllFromPool;
            this.keepAskingVariant = KeepAskingOption.UntilSeenEach;
            this.numberOfQuestions = Setting.NumberOfQuestions;
            this.showQuestionOnce = true;
            this.minimizeSimilarQuestions = false;
            this.shuffleVariant = ShuffleOption.ShowCorrectOnly;
            this.showAnswersVariant = ShowAnswersOption.ShowCorrectAfterEachQuestion;
            this.showExplanationImmediately = false;
            this.showExplanationVariant = ShowExplanationOption.Always;
            this.learningByListening = false;
        }

        /// <summary>
        /// Builds a new preset on each call, so edits to a returned mode stay with that instance.
        /// Values outside the enum, such as (Variant)99, fall back to IntroductionMode.
        /// </summary>
        public static StudyMode GetStudyMode(Variant variant)
        {
            switch (variant)
            {
                case Variant.Introduction:
                    return new IntroductionMode();

                case Variant.Learning:
                    return new LearningMode();

                case Variant.Study1:
                    return new Study1Mode();

                case Variant.Study2:
                    return new Study2Mode();

                case Variant.PreTestCheck:
                    return new PreTestCheckMode();

                case Variant.SimulatedTest:
                    return new SimulatedTestMode();

                case Variant.LearningByListening:
                    return new LearningByListeningMode();

                default:
                    return new IntroductionMode();
            }
        }

        /// <summary>
        /// Compares exact runtime types, so any StudyMode subclass not listed here, including one
        /// derived from a preset, maps to Introduction. For every defined variant v,
        /// GetStudyModeVariant(GetStudyMode(v)) returns v.
        /// </summary>
        public static Variant GetStudyModeVariant(StudyMode studyMode)
        {
            Type type = studyMode.GetType();
            if (type == typeof(IntroductionMode))
            {
                return Variant.Introduction;
            }
            else if (type == typeof(LearningMode))
            {
                return Variant.Learning;
            }
            else if (type == typeof(Study1Mode))
            {
                return Variant.Study1;
            }
            else if (type == typeof(Study2Mode))
            {
                return Variant.Study2;
            }
            else if (type == typeof(PreTestCheckMode))
            {
                return Variant.PreTestCheck;
            }
            else if (type == typeof(SimulatedTestMode))
            {
                return Variant.SimulatedTest;
            }
            else if (type == typeof(LearningByListeningMode))
            {
                return Variant.LearningByListening;
            }
            else
            {
                return Variant.Introduction;
            }
        }

        /// <summary>
        /// Compares by type, so two instances of the same preset match even if their options were
        /// edited.
        /// </summary>
        public bool IsSameVariant(Variant variant)
        {
            return GetStudyModeVariant(this) == variant;
        }
    }
}
