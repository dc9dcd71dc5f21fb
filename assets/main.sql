-- main.db  (opened as <DataRoot>/GridComCtd.ocx, DSDatabase default context)
-- Conventions:
--  * Table name and columns are single-quoted and the first column is the PK:
--    PatchMethod.PrimaryKeyForTable (PatchMethod.cs:30-48) takes the 2nd '...' token of
--    sqlite_master.sql as the PK used for tblDeleted deletes.
--  * No AUTOINCREMENT (a sqlite_sequence table would be patched like a data table, PatchMethod.cs:75-80,128).
--  * Column spelling = the spelling the C# code uses as property / record key
--    (SQLite returns the declared name for un-aliased column references).
--  * Integer flags/ids default to 0, never NULL: queries use GROUPID=0 / TESTID=0 / ParentID=0.

-- ---------- required by DataManager.Connect / SessionManager.SetupDefault ----------
CREATE TABLE 'tblSettings' (
  'ID'     INTEGER PRIMARY KEY,
  'SName'  TEXT NOT NULL UNIQUE COLLATE NOCASE, -- DataManager.cs:108, Group.cs:19 use '='; UNIQUE keeps patches from duplicating a name
  'SValue' TEXT
);

CREATE TABLE 'Groups' (
  'GroupID'   INTEGER PRIMARY KEY,
  'GroupName' TEXT,
  'GroupAbbr' TEXT
);

CREATE TABLE 'Tests' (
  'TestID'   INTEGER PRIMARY KEY,
  'TestName' TEXT,
  'TestAbbr' TEXT,
  'GroupID'  INTEGER NOT NULL DEFAULT 0,
  'SortBy'   INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE 'TextConst' (
  'ConstName'  TEXT NOT NULL,
  'ConstValue' TEXT NOT NULL DEFAULT '',   -- NULL crashes RalreviaHelper.GetTextConstant (Regex.Matches(null))
  'GroupID'    INTEGER NOT NULL DEFAULT 0,
  'TestID'     INTEGER NOT NULL DEFAULT 0,
  'LastMod'    TEXT,                       -- DateTime? ; ISO text, e.g. '2024-01-01T00:00:00.0000000'
  UNIQUE ('ConstName','GroupID','TestID')  -- not needed by queries; makes patch INSERT OR REPLACE replace
);

CREATE TABLE 'Questions' (
  'QuestionID'   INTEGER PRIMARY KEY,
  'QuestionText' TEXT,                    -- decrypted unless AppVersionID = 26 (Setting.cs:290)
  'Explanation'  TEXT,                    -- idem
  'SourceID'     TEXT,
  'LockAnswers'  INTEGER NOT NULL DEFAULT 0,
  'LSCID'        INTEGER NOT NULL DEFAULT 0, -- -> SubjectMatterCodes.ID
  'ChainID'      INTEGER NOT NULL DEFAULT 0  -- only PatchMethod.cs:222 (LanguageLinked cleanup)
);

-- ---------- used by study / quiz / filter features ----------
CREATE TABLE 'QuestionsTests' (
  'QuestionID'  INTEGER NOT NULL,
  'TestID'      INTEGER NOT NULL,
  'LinkChapter' INTEGER NOT NULL          -- -> Chapters.ChapterID
);

CREATE TABLE 'Chapters' (
  'ChapterID'   INTEGER PRIMARY KEY,
  'ChapterName' TEXT,
  'GroupID'     INTEGER NOT NULL DEFAULT 0,
  'ParentID'    INTEGER NOT NULL DEFAULT 0, -- only read when table ParentChapters exists
  'SortBy'      INTEGER NOT NULL DEFAULT 0
);
-- Optional, enables the chapter hierarchy (Chapter.cs:77 TableExists("PARENTCHAPTERS")):
-- CREATE TABLE 'ParentChapters' ('ParentID' INTEGER PRIMARY KEY, 'ParentName' TEXT);

CREATE TABLE 'Answers' (
  'AnswerID'   INTEGER PRIMARY KEY,
  'QuestionID' INTEGER NOT NULL,
  'AnswerText' TEXT,                      -- decrypted unless AppVersionID = 26
  'IsCorrect'  INTEGER NOT NULL DEFAULT 0,
  'SortBy'     INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE 'Images' (
  'ID'              INTEGER PRIMARY KEY,
  'GroupID'         INTEGER NOT NULL DEFAULT 0,
  'TestID'          INTEGER NOT NULL DEFAULT 0,
  'ImageName'       TEXT,
  'FileName'        TEXT,                 -- only its extension is used
  'BinImage'        BLOB,
  'DESC'            TEXT,                 -- keyword: code writes "DESC"
  'PixelsPerNM'     REAL NOT NULL DEFAULT 0,
  'FigureSectionID' INTEGER NOT NULL DEFAULT 0,
  'PicType'         INTEGER NOT NULL DEFAULT 0, -- 3 = reference figure
  'SortBy'          INTEGER NOT NULL DEFAULT 0,
  'LastMod'         TEXT
);

CREATE TABLE 'FigureSections' (          -- must NOT have SortBy/PicType columns (unqualified in ReferenceImagesCollection.cs:70)
  'FigureSectionID' INTEGER PRIMARY KEY,
  'FigureSection'   TEXT
);

CREATE TABLE 'QuestionsRefImages' (
  'QuestionID' INTEGER NOT NULL,
  'ImageID'    INTEGER NOT NULL
);

CREATE TABLE 'Refs' (
  'RefID'   INTEGER PRIMARY KEY,
  'RefText' TEXT
);

CREATE TABLE 'QuestionsReferences' (
  'QuestionID' INTEGER NOT NULL,
  'RefID'      INTEGER NOT NULL
);

CREATE TABLE 'SubjectMatterCodes' (
  'ID'          INTEGER PRIMARY KEY,
  'Code'        TEXT,
  'Description' TEXT,
  'IsLSC'       INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE 'ACS' (                      -- ACS code tree (main db; not the USER-db table of the same name)
  'ID'              INTEGER PRIMARY KEY,
  'GroupID'         INTEGER NOT NULL DEFAULT 0,
  'ParentID'        INTEGER NOT NULL DEFAULT 0,
  'Code'            TEXT,
  'Description'     TEXT,
  'IsCompletedCode' INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE 'QuestionsACS' (
  'QuestionID' INTEGER NOT NULL,
  'ACSID'      INTEGER NOT NULL
);

CREATE TABLE 'Library' (
  'ID'          INTEGER PRIMARY KEY,
  'ParentID'    INTEGER NOT NULL DEFAULT 0,
  'Name'        TEXT,
  'Description' TEXT,
  'isSection'   INTEGER NOT NULL DEFAULT 0,
  'Source'      TEXT,
  'Ordinal'     INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE 'BinaryData' (               -- sounds (APPLAUSE, CORRECT, WRONG, ...)
  'ID'        INTEGER PRIMARY KEY,
  'GroupID'   INTEGER NOT NULL DEFAULT 0,
  'ImageName' TEXT,
  'FileName'  TEXT,
  'BinData'   BLOB
);

-- Optional, only for multi-language titles (LanguageService.cs:16 TableExists check):
-- CREATE TABLE 'LanguageLinked' ('QuestionID' INTEGER NOT NULL, 'ChainID' INTEGER NOT NULL, 'Language' TEXT NOT NULL);

-- ---------- rows: the settings and text constants start-up reads, and a small sample bank ----------
-- AppVersionID 26 = content stored as plain text. While the program is locked it offers only demo questions
-- (question id divisible by 20), so the sample questions have such ids.
INSERT INTO tblSettings (ID, SName, SValue) VALUES
  (1, 'AppDateOfRelease', '1/1/2024 12:00:00 AM'),
  (2, 'GroupID',          '1'),
  (3, 'AppVersionID',     '26'),
  (4, 'AppVersionName',   'PVT'),
  (5, 'AppFamilyName',    'FAA'),
  (6, 'AppHomeUrl',       'http://www.example.com/');

INSERT INTO Groups (GroupID, GroupName, GroupAbbr) VALUES (1, 'Private Pilot', 'PVT');
INSERT INTO Tests (TestID, TestName, TestAbbr, GroupID, SortBy) VALUES (1, 'Private Pilot Airplane', 'PAR', 1, 1);

INSERT INTO TextConst (ConstName, ConstValue, GroupID, TestID) VALUES
  ('AVAIL_GROUPS',        'PVT', 0, 0),
  ('NUMBER_OF_QUESTIONS', '60',  0, 0),
  ('ALLOWED_MINUTES',     '120', 0, 0),
  ('PASSINGPERCENTAGE',   '70',  0, 0),
  ('AUDIO_ENABLED',       '0',   0, 0);
-- the closing messages of a data update (UpdateTask.CompleteUpdate)
INSERT INTO TextConst (ConstName, ConstValue, GroupID, TestID) VALUES
  ('UPDATE_SUCCESSFULL', 'Your data has been updated.', 0, 0),
  ('DATA_IS_UPTODATE',   'Your data is up to date.',    0, 0);

INSERT INTO Chapters (ChapterID, ChapterName, GroupID, ParentID, SortBy) VALUES
  (1, 'Aerodynamics', 1, 0, 1),
  (2, 'Weather',      1, 0, 2);

INSERT INTO SubjectMatterCodes (ID, Code, Description, IsLSC) VALUES
  (1, 'PLT242', 'Principles of flight', 1),
  (2, 'PLT512', 'Weather theory', 1);

INSERT INTO Questions (QuestionID, QuestionText, Explanation, SourceID, LockAnswers, LSCID) VALUES
  (20,  'The four forces acting on an airplane in flight are', 'Lift, weight, thrust and drag act on an airplane in flight.', 'PAR-0020', 0, 1),
  (40,  '(Refer to Figure 1.) The vector marked A represents', 'Lift acts perpendicular to the relative wind.', 'PAR-0040', 0, 1),
  (60,  'An increase in angle of attack, below the critical angle, increases', 'Both lift and induced drag grow with the angle of attack.', 'PAR-0060', 1, 1),
  (80,  'Every physical process of weather is accompanied by', 'Weather processes exchange heat.', 'PAR-0080', 0, 2),
  (100, 'What causes variations in altimeter settings between weather reporting points?', 'Unequal heating of the surface causes pressure differences.', 'PAR-0100', 0, 2);

INSERT INTO QuestionsTests (QuestionID, TestID, LinkChapter) VALUES
  (20, 1, 1), (40, 1, 1), (60, 1, 1), (80, 1, 2), (100, 1, 2);

INSERT INTO Answers (AnswerID, QuestionID, AnswerText, IsCorrect, SortBy) VALUES
  (201, 20, 'lift, gravity, power, and friction.', 0, 1),
  (202, 20, 'lift, weight, thrust, and drag.', 1, 2),
  (203, 20, 'lift, weight, gravity, and thrust.', 0, 3),
  (401, 40, 'lift.', 1, 1),
  (402, 40, 'weight.', 0, 2),
  (403, 40, 'drag.', 0, 3),
  (601, 60, 'lift and induced drag.', 1, 1),
  (602, 60, 'lift only.', 0, 2),
  (603, 60, 'drag only.', 0, 3),
  (801, 80, 'a heat exchange.', 1, 1),
  (802, 80, 'the movement of air.', 0, 2),
  (803, 80, 'a pressure differential.', 0, 3),
  (1001, 100, 'Unequal heating of the Earth''s surface.', 1, 1),
  (1002, 100, 'Variation of terrain elevation.', 0, 2),
  (1003, 100, 'Coriolis force.', 0, 3);

INSERT INTO Refs (RefID, RefText) VALUES (1, 'Pilot''s Handbook of Aeronautical Knowledge, chapter 5');
INSERT INTO QuestionsReferences (QuestionID, RefID) VALUES (20, 1), (40, 1);

INSERT INTO FigureSections (FigureSectionID, FigureSection) VALUES (1, 'Airplane figures');
INSERT INTO Images (ID, GroupID, TestID, ImageName, FileName, BinImage, "DESC", PixelsPerNM, FigureSectionID, PicType, SortBy) VALUES
  (1, 0, 0, 'FIGURE1', 'figure1.png',
   X'89504E470D0A1A0A0000000D49484452000000010000000108000000003A7E9B550000000A49444154789C636800000082008177CD72B60000000049454E44AE426082',
   'Figure 1. Forces on an airplane', 0, 1, 3, 1);
INSERT INTO QuestionsRefImages (QuestionID, ImageID) VALUES (40, 1);
