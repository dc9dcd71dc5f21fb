/*
 * Maps one row of the SESSION table, which holds a saved study session and its settings. The
 * mapping uses SQLite Table, Column, PrimaryKey and AutoIncrement attributes. Several on/off
 * settings are declared as int rather than bool, so their stored values are whatever integers
 * callers assign.
 */
using System;
using SQLite;
using System.Diagnostics.CodeAnalysis;

namespace GroundSchool.Core.DataModels.UserDatabase
{
	[Table("SESSION")]
	public class Session
	{
		/// <summary>
		/// Nullable, so a session not yet stored has no key. AutoIncrement leaves key assignment to
		/// the database.
		/// </summary>
		[PrimaryKey, AutoIncrement, Column("ID")]
		public long? Id { get; set; }

		[Column("NAME")]
		public string Name { get; set; }

		[Column("TIMESTAMP")]
		public DateTime Timestamp { get; set; }

		[Column("GROUPID")]
		public int GroupId { get; set; }

		[Column("TESTID")]
		public int TestId { get; set; }

		// session
		[Column("POSITION")]
		public int Position { get; set; }

		// settings

		// general study mode
		[Column("STUDYMODE")]
		public int StudyMode { get; set; }

		// study mode by number of questions
		[Column("QUESTIONSTOASK")]
		public int QuestionsToAsk { get; set; }

		// random asking study mode
		[Column("KEEPASKING")]
		public int KeepAsking { get; set; }

		// general panel
		[Column("SHUFFLE")]
		public int Shuffle { get; set; }

		/// <summary>
		/// Declared as int, unlike the bool flags around it, so it may carry more than two states.
		/// </summary>
		[Column("SHOWANSWERS")]
		public int ShowAnswers { get; set; }

		[Column("SHOWQUESTIONONCE")]
		public bool ShowQuestionOnce { get; set; }

		[Column("SHOWEXPLANATION")]
		public int ShowExplanation { get; set; }

		[Column("SHOWEXPLANATIONIMMEDIATELY")]
		public bool ShowExplanationImmediately { get; set; }

		[Column("LEARNINGBYLISTENING")]
		public bool LearningByListening { get; set; }

		// test mode
		[Column("NUMBEROFQUESTIONS")]
		public int NumberOfQuestions { get; set; }

		[Column("AUTOSTACKMOVETEST")]
		public bool AutoStackMoveTest { get; set; }

		[Column("AUTOSTACKMOVELEARNING")]
		public bool AutoStackMoveLearning { get; set; }

		/// <summary>
		/// A free-form string. Any list format is decided by whoever reads and writes it.
		/// </summary>
		[Column("ENABLEDSTACKS")]
		public string EnabledStacks { get; set; }

		// audio mode
		[Column("SOUNDON")]
		public bool SoundOn { get; set; }

		// test
		[Column("SELECTTESTBYDEFAULT")]
		public bool SelectTestByDefault { get; set; }

		// sync
		[Column("SYNCHRONIZED")]
		public bool Synchronized { get; set; }

		/// <summary>
		/// APPID and SYNCHRONIZED were added by user migration 2. Older rows get APPID equal to the
		/// Setting.VersionId of the migrating app, and SYNCHRONIZED 0.
		/// </summary>
		[Column("APPID")]
		public int AppId { get; set; }

		/// <summary>
		/// The property name differs from its column APPUSERID. Rows from before migration 5 hold
		/// 0, the default user's id.
		/// </summary>
		[Column("APPUSERID")]
		public long UserId { get; set; }

		/// <summary>
		/// Added by migration 6 with default 0 for existing rows.
		/// </summary>
		[Column("QUESTIONSELECTIONMODE")]
		public int QuestionSelectionMode { get; set; }
	}
}
