using CommonLibrary.FileSystem;
using CommonLibrary.Network;
using GroundSchool.Core;
using GroundSchool.Core.Contracts.Data;
using GroundSchool.Core.Contracts.Services;
using GroundSchool.Core.Services;
using GroundSchool.Core.StudyProgress;
using GroundSchool.Core.Unlock;
using TinyIoC;

namespace GroundSchool.Example
{
    /// <summary>What the program that hosts the library does before it calls the library's jobs.</summary>
    public static class Caller
    {
        /// <summary>Registers the services the library resolves; call it before any model class is touched.</summary>
        public static void Register(string baseFolder)
        {
            var container = TinyIoCContainer.Current;
            container.Register<ApplicationData>(new ExampleApplicationData(baseFolder));
            container.Register<ILanguageService, LanguageService>();
            container.Register<ISessionStorage, DbTableSessionStorage>();
            container.Register<IStudyProgressService, StudyProgressService>();
            container.Register<ISessionService, SessionService>();
            container.Register<IApiCloudService, ApiCloudService>();
            container.Register<ISessionCloudService, SessionCloudService>();
            container.Register<ISyncCloudService, SyncCloudService>();
            container.Register<ISettingCloudService, SettingCloudService>();
            container.Register<IAccountService, AccountService>();
            container.Register<ISiteLicenseService, SiteLicenseService>();
            container.Register<ITelemetryService, TelemetryService>();
            container.Register<IMessageService, MessageService>();
            container.Register<IDataService, DataService>();
            container.Register<ISignoffService, SignoffService>();
            container.Register(new Reachability());
            container.Register<IConfettiRepository, RegistryConfettiRepository>();
            container.Register<UnlockManager>();
        }

        /// <summary>Puts the packaged main database in the data folder when it is missing or older, connects both databases and loads the default session.</summary>
        public static void Start()
        {
            if (!DataManager.IsMainDbRecent)
            {
                DSFile.Copy(ApplicationData.Instance.GetFullPathInAssetsFolder("main.db"), DataManager.MainDbName, overwrite: true);
            }
            DataManager.Connect();
            SessionManager.LoadDefault();
        }
    }
}
