-- The Manage tables and columns that the add-in's SQL touches, in SQLite's dialect, for the
-- SQL Server stand-in beside this file.
CREATE TABLE obj113 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, _System_objNBS TEXT, fld025125 TEXT, VersionIndex INTEGER DEFAULT 0, deleted INTEGER DEFAULT 0);
CREATE TABLE obj112 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, _System_ObjDescription TEXT, deleted INTEGER DEFAULT 0);
CREATE TABLE obj115 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, _System_ObjDescription TEXT, deleted INTEGER DEFAULT 0);
CREATE TABLE OBJ121 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, _System_objNBS TEXT, fld036752 TEXT, revision INTEGER DEFAULT 0, VersionIndex INTEGER DEFAULT 0, deleted INTEGER DEFAULT 0);
CREATE TABLE obj135 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, SWPDMDocumentId INTEGER, VersionIndex INTEGER DEFAULT 0, deleted INTEGER DEFAULT 0);
CREATE TABLE obj10140 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, SWPDMDocumentId INTEGER, VersionIndex INTEGER DEFAULT 0, deleted INTEGER DEFAULT 0);
CREATE TABLE obj10141 (idRecord INTEGER PRIMARY KEY, RecordGuid TEXT, SWPDMDocumentId INTEGER, VersionIndex INTEGER DEFAULT 0, deleted INTEGER DEFAULT 0);
CREATE TABLE ConfigurationData (idConfigurationData INTEGER PRIMARY KEY,
    ParentGuid TEXT, ChildGuid TEXT, ChildObjID INTEGER, ConfigId INTEGER, childVersion INTEGER, ParentVersion INTEGER,
    isDeleted INTEGER, ChildConfigID INTEGER, CreatedUserID INTEGER, ModifiedUserID INTEGER, CreatedDate TEXT, ModifiedDate TEXT,
    Quantity REAL, Revision TEXT, Marker TEXT, Type TEXT, OrderIndex INTEGER, PartNumber TEXT, Folder TEXT, ParentObjectID INTEGER,
    ChildSwFileType INTEGER, ParentSwFileType INTEGER, isSuppressed INTEGER, isAddedFromSW INTEGER, QtyManual INTEGER,
    SwConfiguration TEXT, inContext INTEGER, bKeepQuantityInSync INTEGER, BOMGuid TEXT, IsPDMReference INTEGER,
    fld025726 TEXT, fld025727 INTEGER, fld025727_Rec TEXT, fld025728 INTEGER, fld025728_Rec TEXT, fld025729 TEXT, fld025730 TEXT,
    fld025732 TEXT, fld025733 INTEGER, fld025733_Rec TEXT, fld025734 INTEGER, fld025734_Rec TEXT, fld025735 TEXT, fld025736 TEXT,
    fld025738 TEXT, fld025739 INTEGER, fld025739_Rec TEXT, fld025740 INTEGER, fld025740_Rec TEXT, fld025741 TEXT, fld025742 TEXT);
CREATE TABLE FilesReferences (idFilesReferences INTEGER PRIMARY KEY, ParentObjectID INTEGER, ParentRecordGuid TEXT, FileGuid TEXT,
    ReceiverObjID INTEGER, ReceiverRecordID INTEGER, ParentFolderId INTEGER);
CREATE TABLE ObjectsFileStructure (FileStructureId INTEGER PRIMARY KEY, ObjectId INTEGER, FileStructureName TEXT);
