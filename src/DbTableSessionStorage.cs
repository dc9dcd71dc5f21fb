/*
 * Persists StudySession objects as Session rows in the database context named "USER", and keeps
 * their chapter, ACS code, question and quiz lists in separate per-session tables keyed by the
 * session id. SaveSession and LoadSession map the fields one by one in opposite directions, so a
 * column added to one must also be added to the other. Every lookup by id goes through
 * GetSessionForCurrentUser, which limits non-default sessions to the current user. The session
 * lists read each installed group's user database in turn through the shared "GROUP_USER_TEMP"
 * context.
 */
using GroundSchool.Core.Contracts.Data;
using GroundSchool.Core.DataModels;
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GroundSchool.Core
{
    public class DbTableSessionStorage : ISessionStorage
    {
        /// <summary>
        /// The default session id is 0 in SessionManager. The autosave id of -2 is not treated as
        /// default here.
        /// </summary>
        private bool IsDefaultSession (long sessionId)
        {
            return sessionId == SessionManager.DefaultSessionId;
        }

        /// <summary>
        /// Updates the current user's row when one exists and otherwise creates a new Session. A
        /// prefferedId of -1 means no fixed id, so the new row keeps whatever Id the save gives it.
        /// </summary>
        public void SaveSession(StudySession studySession, long prefferedId = -1)
        {
            var session = GetSessionForCurrentUser(prefferedId);
            
            if (session == null)
            {
                session = new Session(); 
            }

            // Fixed ids, such as 0 for the default session and -2 for autosave, are forced onto
            // the row so that later loads find it under that id.
            if (prefferedId != -1)
            {
                session.Id = prefferedId;
            }

            // Store Session
            session.Name = studySession.Name;
            session.Timestamp = studySession.Timestamp;
            session.AppId = Setting.VersionId;
            session.GroupId = studySession.GroupId;
            session.TestId = studySession.TestId;
            
            // The default session always stores position 0, so loading it starts from the
            // beginning; every other session keeps its own position.
            session.Position = IsDefaultSession(prefferedId) ? 0 : studySession.Position;
            session.AutoStackMoveTest = studySession.AutoStackMoveTest;
            session.AutoStackMoveLearning = studySession.AutoStackMoveLearning;
            // Stack numbers are stored as one comma-separated string, so [1, 3, 7] becomes
            // "1,3,7", which LoadSession splits back into a list.
            session.EnabledStacks = string.Join(",", studySession.EnabledStacks);
            session.SoundOn = studySession.SoundOn;
            session.SelectTestByDefault = studySession.SelectTestByDefault;
            session.Synchronized = studySession.Synchronized;
            session.QuestionSelectionMode = (int)studySession.QuestionSelectionMode;
            session.UserId = UserSetting.CurrentUserId; 
            
            // Both the named variant and each individual option are stored, so a mode whose
            // options were changed after a variant was chosen comes back with the changed options.
            var studyMode = studySession.StudyMode;
            session.StudyMode = (int)StudyMode.GetStudyModeVariant(studyMode);
            session.QuestionsToAsk = (int)studyMode.QuestionsToAskVariant;
            session.KeepAsking = (int)studyMode.KeepAskingVariant;
            session.Shuffle = (int)studyMode.ShuffleVariant;
            session.ShowAnswers = (int)studyMode.ShowAnswersVariant;
            session.ShowQuestionOnce = studyMode.ShowQuestionOnce;
            session.ShowExplanation = (int)studyMode.ShowExplanationVariant;
            session.ShowExplanationImmediately = studyMode.ShowExplanationImmediately;
            session.LearningByListening = studyMode.LearningByListening;
            session.NumberOfQuestions = studyMode.NumberOfQuestions;            

            // The row is saved before any child table is touched, because the child rows are keyed
            // by session.Id, which must hold a value when Id.Value is read next.
            DSDatabase.Context["USER"].Save(session);
            
            var sessionId = session.Id.Value;
            var chapterIds = studySession.ChapterIds;
            // A null list leaves the stored links as they are, while a non-null list, even an
            // empty one, is passed on for update.
            if (chapterIds != null)
            {
                // Store Chapters
                SessionChapter.UpdateChapters(chapterIds.ToArray(), sessionId);
            }

            var acsCodeIds = studySession.AcsCodeIds;
            if (acsCodeIds != null)
            {
                // Store ACS
                SessionAcsCode.UpdateAcsCodes(acsCodeIds.ToArray(), sessionId);
            }

            // Question and quiz lists are never written for the default session, and for other ids
            // only when they are non-empty, so an empty list leaves the earlier rows in place.
            if (!IsDefaultSession(sessionId))
            {
                if (studySession.Questions?.Length > 0)
                {
                    // Store Questions
                    SessionQuestion.UpdateQuestions(studySession.Questions, sessionId);
                }
            }

            if (!IsDefaultSession(sessionId))
            {
                if (studySession?.Quizes?.Count > 0)
                {
                    // Store Quizes
                    SessionQuiz.UpdateQuizes(studySession, sessionId);
                }
            }            
        }

        /// <summary>
        /// Returns null when the current user has no matching row; otherwise builds a fresh
        /// StudySession from the row and its child tables.
        /// </summary>
        public StudySession LoadSession(long id)
        {
            var session = GetSessionForCurrentUser(id);

            if (session == null)
            {
                return null;
            }
            
            var resultSession = new StudySession();
            resultSession.Id = session.Id.Value;
            resultSession.Name = session.Name;
            resultSession.Timestamp = session.Timestamp;
            resultSession.GroupId = session.GroupId;
            resultSession.TestId = session.TestId;

            resultSession.Position = session.Position;
            resultSession.AutoStackMoveTest = session.AutoStackMoveTest;
            resultSession.AutoStackMoveLearning = session.AutoStackMoveLearning;
            // RemoveEmptyEntries turns an empty column into an empty list, so "" gives [] and
            // "1,3" gives [1, 3]; a non-numeric entry makes Convert.ToInt32 throw.
            resultSession.EnabledStacks = session.EnabledStacks.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToInt32(x)).ToList();
            resultSession.SoundOn = session.SoundOn;
            resultSession.SelectTestByDefault = session.SelectTestByDefault;
            resultSession.Synchronized = session.Synchronized;
            resultSession.QuestionSelectionMode = (QuestionSelectionMode)session.QuestionSelectionMode;
            
            // The mode is rebuilt from its variant first, and then each option is overwritten with
            // its stored value.
            resultSession.StudyMode = StudyMode.GetStudyMode((StudyMode.Variant)session.StudyMode);
            resultSession.StudyMode.QuestionsToAskVariant = (StudyMode.QuestionsToAskOption)session.QuestionsToAsk;
            resultSession.StudyMode.KeepAskingVariant = (StudyMode.KeepAskingOption)session.KeepAsking;
            resultSession.StudyMode.ShuffleVariant = (StudyMode.ShuffleOption)session.Shuffle;
            resultSession.StudyMode.ShowAnswersVariant = (StudyMode.ShowAnswersOption)session.ShowAnswers;
            resultSession.StudyMode.ShowQuestionOnce = session.ShowQuestionOnce;
            resultSession.StudyMode.ShowExplanationVariant = (StudyMode.ShowExplanationOption)session.ShowExplanation;
            resultSession.StudyMode.ShowExplanationImmediately = session.ShowExplanationImmediately;
            resultSession.StudyMode.LearningByListening = session.LearningByListening;
            resultSession.StudyMode.NumberOfQuestions = session.NumberOfQuestions;
            
            // Child lists are assigned only when rows exist, so an empty table leaves the property
            // as a new StudySession has it.
            var sessionChapters = SessionChapter.ChaptersForSession(id);
            if (sessionChapters?.Length > 0)
            {
                resultSession.ChapterIds = sessionChapters.Select(x => x.ChapterId).ToList();
            }

            var sessionAcsCodes = SessionAcsCode.AcsCodesForSession(id);
            if (sessionAcsCodes?.Length > 0)
            {
                resultSession.AcsCodeIds = sessionAcsCodes.Select(x => x.AcsId).ToList();
            }

            var sessionQuestions = SessionQuestion.QuestionsForSession(id);
            if (sessionQuestions?.Length > 0)
            {
                resultSession.Questions = sessionQuestions;
            }
            
            // Quizzes are rebuilt using the study mode restored above, so that mode must be
            // assigned before this call.
            var quizes = SessionQuiz.QuizesForSession(id, resultSession.StudyMode);
            if (quizes?.Count > 0)
            {
                resultSession.Quizes = quizes;
            }

            return resultSession;
        }

        /// <summary>
        /// Does nothing when the id is not found for the current user. The row is recorded in
        /// DeleteHistory before it is deleted, and then each per-session table, including
        /// favorites, marks and stacks, is cleared for that id.
        /// </summary>
        public void RemoveSession(long id)
        {
            var session = GetSessionForCurrentUser(id);
            if (session != null)
            {
                // Remember deleted session into history
                DeleteHistory.Remember(session);

                DSDatabase.Context["USER"].Delete(session);

                SessionChapter.RemoveAllForSession(id);
                SessionAcsCode.RemoveAllForSession(id);
                SessionQuestion.RemoveAllForSession(id);
                SessionQuiz.RemoveAllForSession(id);

                Favorite.RemoveAllForSession(id);
                Mark.RemoveAllForSession(id);
                Stack.RemoveAllForSession(id);
            }
        }

        public bool Exists (long sessionId)
        {
            return GetSessionForCurrentUser(sessionId) != null;            
        }

        /// <summary>
        /// The default session is read by id with no user check, so one row serves whichever user
        /// is current. Any other id must also match UserSetting.CurrentUserId, so another user's
        /// session counts as missing.
        /// </summary>
        private Session GetSessionForCurrentUser (long id)
        {
            if (IsDefaultSession(id))
            {
                return DSDatabase.Context["USER"].Read<Session>(id);
            }
            return DSDatabase.Context["USER"].List<Session>().FirstOrDefault(s => s.Id == id && s.UserId == UserSetting.CurrentUserId);
        }

        public SessionViewModel[] GetLocalSessionsList()
        {
            return GetSessionsList(false);
        }

        public SessionViewModel[] GetCloudSessionsList()
        {
            return GetSessionsList(true);
        }

        /// <summary>
        /// The label puts the timestamp first, formatted in the invariant culture as abbreviated
        /// month, day, year, 24-hour time and an AM/PM designator, followed by spaces and the
        /// session name.
        /// </summary>
        private SessionViewModel[] GetSessionsList(bool synchronized)
        {
            var sessions = GetSessionsForAllGroups("USER", synchronized);
            var result = new List<SessionViewModel>();
            foreach (var s in sessions)
            {
                var sessionViewModel = new SessionViewModel()
                {
                    Id = s.Id.Value,
                    Name = s.Name,
                    Label = $"{s.Timestamp.ToString("MMM dd yyyy HH:mm:ss tt", CultureInfo.InvariantCulture)}        {s.Name}",
                    Synchronized = s.Synchronized,
                    GroupId = s.GroupId,
                    GroupName = GetGroupName(s.GroupId),
                };                
                result.Add(sessionViewModel);
            }

            return result.ToArray();
        }

        private string GetGroupName(int groupId)
        {
            return DataModels.Group.GetNameById(groupId);
        }

        private IEnumerable<Session> GetSessions(string dbContext = "USER", bool synchronized = false)
        {
            // Excludes the default and autosave rows, keeps only the current user's rows with the
            // requested synchronized flag, and orders them newest first. ToList reads the rows
            // before the caller sets the next group's database under the same context name.
            return DSDatabase.Context[dbContext].List<Session>().Where(x => x.Id != SessionManager.DefaultSessionId && x.Id != SessionManager.AutosaveSessionId && x.Synchronized == synchronized && x.UserId == UserSetting.CurrentUserId).OrderByDescending(x => x.Timestamp).ToList();
        }

        /// <summary>
        /// Each installed group that has a user database is opened under the same "GROUP_USER_TEMP"
        /// name and its sessions are appended, so the list follows group order and is sorted by
        /// time only within each group.
        /// </summary>
        private IEnumerable<Session> GetSessionsForAllGroups(string dbContext = "USER", bool synchronized = false)
        {
            var result = new List<Session>();
            foreach (var group in DataModels.Group.GetInstalled())
            {
                if (group.ExistsUserDb)
                {
                    DSDatabase.SetDB(group.UserDbName, "GROUP_USER_TEMP", false);
                    result.AddRange(GetSessions("GROUP_USER_TEMP", synchronized));
                }
            }
            return result;
        }
    }
}
