using System;

namespace SQLite 
{ 
    /// <summary>
    /// Flags for how a database connection should be opened.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        /// <summary>
        /// The database is opened in read-only mode. If the database does not already exist, an error is returned.
        /// </summary>
        ReadOnly = 1, // SQLITE_OPEN_READONLY

        /// <summary>
        /// The database is opened for reading and writing if possible, or reading only if the file is write protected by
        /// the operating system. In either case the database must already exist, otherwise an error is returned.
        /// </summary>
        ReadWrite = 2, // SQLITE_OPEN_READWRITE

        /// <summary>
        /// The database is created if it does not already exist
        /// </summary>
        Create = 4, // SQLITE_OPEN_CREATE

        /// <summary>
        /// The connection is opened in multi-thread mode.
        /// </summary>
        NoMutex = 0x8000, // SQLITE_OPEN_NOMUTEX

        /// <summary>
        /// The connection is opened in serialized mode.
        /// </summary>
        FullMutex = 0x10000, // SQLITE_OPEN_FULLMUTEX

        /// <summary>
        /// The database connection is opened with shared cacheing enabled, overriding the quasi-global
        /// setting.
        /// </summary>
        SharedCache = 0x00020000, // SQLITE_OPEN_SHAREDCACHE

        /// <summary>
        /// The database is opened with shared cacheing disabled, overriding the quasi-global setting.
        /// </summary>
        PrivateCache = 0x00040000, // SQLITE_OPEN_PRIVATECACHE

        /// <summary>
        /// The protection values share bits 20–22 and act as one choice, not as independent flags.
        /// UntilFirstUserAuthentication is 0x00300000, the OR of Complete and CompleteUnlessOpen,
        /// so combining those two yields it and HasFlag(ProtectionComplete) is true for it. Mask
        /// with 0x00700000 to read the choice.
        /// </summary>
        ProtectionComplete = 0x00100000, //SQLITE_OPEN_FILEPROTECTION_COMPLETE

        ProtectionCompleteUnlessOpen = 0x00200000, //SQLITE_OPEN_FILEPROTECTION_COMPLETEUNLESSOPEN

        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000, //SQLITE_OPEN_FILEPROTECTION_COMPLETEUNTILFIRSTUSERAUTHENTICATION

        /// <summary>
        /// Third bit of the same field. All four values sit above the lower flags, which end at
        /// 0x00040000, so they never collide with them.
        /// </summary>
        ProtectionNone = 0x00400000, //SQLITE_OPEN_FILEPROTECTION_NONE
    }

    /// <summary>
    /// Flags that control the dynamic type conversion of INSERT operations.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
       /// <summary>
       /// Use the DefaultValueAttribute to set the created
       /// object property value if an object property value
       /// has not been defined.
       /// </summary>
       None = 0x000,

       /// <summary>
       /// Flag to signal that the created object id property
       /// should never be marked as the primary key. If not
       /// set objects that have have their primary key set
       /// will be marked as the primary key.
       /// </summary>
       ImplicitPK = 0x001,

       /// <summary>
       /// Flag to signal that implicitly defined indices are
       /// created for fields that have an object key prefix.
       /// </summary>
       ImplicitIndex = 0x002,

       /// <summary>
       /// Flag that combines <Id=prefix /> keys as primary keys and
       /// <%KEY%=Id> keys as indices. Same as ImplicitPK | ImplicitIndex
       /// </summary>
       AllImplicit = ImplicitPK | ImplicitIndex,

       /// <summary>
       /// Flag to signal that the property mapped to the field
       /// <Id> is the primary key with auto increment.
       /// </summary>
       AutoIncPK = 0x004
    }
} 
