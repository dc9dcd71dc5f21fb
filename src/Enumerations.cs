namespace GroundSchool.Core
{
	/** \brief Enumer8s
	 *   Describes the most of enumerations
	 */ 
        public enum AcsState
        {
            Unchecked,
            Checked,
            /// <summary>
            /// Indeterminate is an alias with the same value as PartiallyChecked, so the two
            /// compare equal.
            /// </summary>
            PartiallyChecked, Indeterminate = PartiallyChecked,
        }

	/** \brief Defines the type of Cloud actions
	 */ 
        public enum CloudAction { Sync, CopyToCloud, List, Delete,
                                /// <summary>
                                /// Values are positional, starting with Sync = 0. Inserting a
                                /// member in the middle shifts every value after it.
                                /// </summary>
                                GetUserInfo, CheckUserInfo, VerifyAccount, //Account-specific actions
                                Rename,                                     //Session-specific action
                                Telemetry,                                  //Telemetry
                                SaveSettings,                               //Settings-specific action
                                DeleteUserData }

	/** \brief Defines whether an image is referred to
	 */
	public enum ImageReferOption
	{
		DontRefer,
		/// <summary>
		/// Omit has the same value as DontRefer.
		/// </summary>
		Refer, Omit = DontRefer
	}

	/** \brief Defines the variants for final 'Command' state
	 */ 
	public enum MenuAction
	{
		PrepareForTest,
		LoadSession,
		CheckForUpdates,
		UnlockApp,
		AboutTheTest,
		AviationLibrary,
		DauntlessCloud
	}

	/** \brief Defines the source of questions to be moved
	 */
	public enum MoveFromVariant
	{
		AllInChapter,
		AllInTestBank,
		AllInStack
	}

	/** \brief Defines the target of questions to be moved
	 */
	public enum MoveToVariant
	{
		SpecificStack,
		NextHigher,
		NextLower
	}

	/** \brief Defines the variants for question list filtering
	 */
	public enum QuestionSelectionMode
	{
		Chapter,
		/// <summary>
		/// ChapterTestMode aliases Chapter. SaveSession stores this enum as an int in
		/// SESSION.QUESTIONSELECTIONMODE, so reordering members changes the meaning of stored rows.
		/// </summary>
		ACSCode, ChapterTestMode = Chapter
	}

	/** \brief Handles a change of the current quiz
	 */
	public delegate void QuizChangedEventHandler(object sender, QuizEventArgs e);

	/** \brief Defines the variants for Quiz type
	 */ 
	public enum QuizTypeVariant
    {
        SingleSelect,
        /// <summary>
        /// QuizByQuestions aliases SingleSelect.
        /// </summary>
        MultiSelect, QuizByQuestions = SingleSelect
    }

    /** \brief Defines the location for saved sessions
     */
    public enum SessionSaveLocation
    {
        Local,
        Cloud
    }

	/** \brief Specifies choise for target platform
	 */ 
    public enum TargetPlatform
    {
        Windows,
        MacOS,
        WindowsStore,
        iOS,
        Android
    }

	/** \brief Handles a change of the elapsed time
	 */
	public delegate void TimeChangedEventHandler(object sender, TimeEventArgs e);

	/** \brief Defines the states of 'Wizard' update process
	 */ 
    public enum UpdateType  
    {
		Install,
		Update
	}
}
