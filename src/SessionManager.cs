/*
 * Static holder for the current StudySession and for the ISessionStorage resolved from TinyIoC
 * when the type is first used. The default session lives under id 0 and the autosave under -2.
 * Current throws until SetCurrent or LoadDefault has set a session, and SaveDefault and Autosave
 * both read that session.
 */
using GroundSchool.Core.DataModels.UserDatabase;
using GroundSchool.Core.Contracts.Data;
using System;
using TinyIoC;

namespace GroundSchool.Core
{
    public class SessionManager
    {
        private static StudySession session;
        private static ISessionStorage storage = TinyIoCContainer.Current.Resolve<ISessionStorage>();

        public static readonly string DefaultSessionName = "DEFAULT";
        public static readonly int DefaultSessionId = 0;
        public static readonly int AutosaveSessionId = -2;

        public static StudySession Current
        {
            get
            {
                if (session == null)
                {
                    throw new InvalidOperationException("Load or start new session before using SessionManager.Current");
                }
                return session;
            }
        }

        public static void SetCurrent (StudySession newSession)
        {
            session = newSession;
        }

        public static void SetupDefault(bool reset = false)
        {
            // The single | evaluates Exists even when reset is true. A missing default row or a
            // reset writes a blank StudySession, and a reset also clears the default session's
            // chapter links.
            if (!storage.Exists(DefaultSessionId) | reset)
            {
                var studySession = new StudySession();
                storage.SaveSession(studySession, DefaultSessionId);
                if (reset)
                {
                    SessionChapter.RemoveAllForSession(DefaultSessionId);
                }
            }
        }

        public static void LoadDefault()
        {
            session = storage.LoadSession(DefaultSessionId);
        }

        public static void SaveDefault(DateTime? timestamp = null)
        {
            session.Timestamp = (timestamp == null) ? DateTime.UtcNow : timestamp.Value;
            storage.SaveSession(session, DefaultSessionId);
        }

        public static void ResetDefault()
        {
            SetupDefault(reset: true);
            LoadDefault();
            // The order matters: the blank row is written, then loaded as current, then saved back
            // with DateTime.MinValue in place of the current time.
            SaveDefault(timestamp: DateTime.MinValue);
        }

        public static void Autosave()
        {
            // Any failure, including having no session loaded, is swallowed, so the caller is
            // never interrupted and nothing is saved.
            try
            {
                session.Timestamp = DateTime.UtcNow;
                storage.SaveSession(session, AutosaveSessionId);
            }
            catch (Exception)
            {

            }
        }

        public static void ClearAutosave()
        {
            try
            {
                storage.RemoveSession(AutosaveSessionId);
            }
            catch (Exception)
            {

            }
        }

        public static bool IsAutosaveExists => storage.Exists(AutosaveSessionId);
    }
}
