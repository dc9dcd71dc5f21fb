namespace GroundSchool.Core
{
    /// <summary>
    /// Test abbreviations and URLs
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Test abbreviation: FAA
        /// </summary>
        public const string FAAFamilyName = "FAA";

        /// <summary>
        /// Test abbreviation: CANADA
        /// </summary>
        public const string CanadaFamilyName = "CANADA";

        /// <summary>
        /// Test abbreviation: JAA
        /// </summary>
        public const string EasaFamilyName = "JAA";

        /// <summary>
        /// Test abbreviation: UK
        /// </summary>
        public const string UKFamilyName = "UK";

        /// <summary>
        /// Test abbreviation: ChinaATPL
        /// </summary>
        public const string ChinaFamilyName = "ChinaATPL";

        /// <summary>
        /// Test abbreviation: ChinaCAAC
        /// </summary>
        public const string ChinaCAACFamilyName = "ChinaCAAC";

        /// <summary>
        /// Test abbreviation: FCC
        /// </summary>
        public const string FiveByFiveFamilyName = "FCC";

        /// <summary>
        /// Test abbreviation: DrivingCDL
        /// </summary>
        public const string DrivingCDLFamilyName = "DrivingCDL";

        /// <summary>
        /// GroundSchool URL:  www.catstest.com. 
        /// </summary>
        public const string CatsUrl = @"http://www.catstest.com";

        /// <summary>
        /// GroundSchool URL:  www.lasergrade.com.
        /// </summary>
        public const string LaserGradeUrl = @"http://www.lasergrade.com";

        /// <summary>
        /// "tmp" 
        /// </summary>
        public const string TempFolderName = "tmp";

        /// <summary>
        /// directory name of audio in zip archive: "Audio" 
        /// </summary>
        public const string AudioFolderName = "Audio";

        /// <summary>
        /// directory name of diagrams in zip archive: "RalreviaImages" 
        /// </summary>
        public const string RalreviaImagesFolderName = "RalreviaImages";

        /// <summary>
        /// name of Sqlite database: "GridComCtd.ocx" 
        /// </summary>
        public const string MainDbName = "GridComCtd.ocx";

        /// <summary>
        /// name of Sqlite database: "GridComCtu.ocx".
        /// </summary>
        public const string UserDbName = "GridComCtu.ocx";

        /// <summary>
        /// name of Sqlite database: "update.db".
        /// </summary>
        public const string UpdateDbName = "update.db";

        /// <summary>
        /// file name of Sqlite Sync database: "sync.db".
        /// </summary>
        public const string SyncDbName = "sync.db";

        /// <summary>
        /// file name of gzipped Sqlite Sync database: "sync.gz".
        /// </summary>
        public const string SyncDbZipped = "sync.gz";
        /// <summary>
        /// Gzipped counterpart of the user database, named the same way as SyncDbZipped.
        /// </summary>
        public const string UserDbZipped = "user.gz";

        /// <summary>
        /// From here each .db name has a .gz twin with the same stem. Rename them in pairs.
        /// </summary>
        public const string TelemetryDbName = "telemetry.db";
        public const string TelemetryDbZipped = "telemetry.gz";
        /// <summary>
        /// Settings follow the same .db/.gz pairing.
        /// </summary>
        public const string SettingDbName = "setting.db";
        public const string SettingDbZipped = "setting.gz";

        /// <summary>
        /// Name of application folder
        /// </summary>
        public const string CompanyName = "dauntless";

        /// <summary>
        /// Format of dates for client (C# app) and server (api)
        /// </summary>
        public const string DateVersionFormat = "yyyyMMddHH";
    }
}
