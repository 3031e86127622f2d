-- Tables of an instance database. Runs as one batch (on PostgreSQL, through the SQL Server stand-in).
-- Bit columns are smallint, compared with 0/1; file times are bigint, except the log times, which
-- are kept as file-time strings and cast by the queries.
CREATE TABLE AccessLevel (Lvl int NOT NULL, Name varchar(256) NOT NULL, Description varchar(1024));
CREATE TABLE AccessLevelActor (AccessLevel int NOT NULL, ACRID varchar(256) NOT NULL, Allow smallint NOT NULL DEFAULT 0);
CREATE TABLE Actor (ACRID varchar(256) PRIMARY KEY, Name varchar(256), Type int, GID varchar(256), Allowed int NOT NULL DEFAULT 0, Denied int NOT NULL DEFAULT 0);

CREATE TABLE RDF_Schema (ID varchar(64) PRIMARY KEY, Body text);
CREATE TABLE RDF_Predicate (ID serial PRIMARY KEY, Predicate varchar(512) NOT NULL UNIQUE);
CREATE TABLE RDF_Statement (Subject int NOT NULL, PredicateID int NOT NULL REFERENCES RDF_Predicate (ID), Object text);
CREATE INDEX RDF_Statement_Subject ON RDF_Statement (Subject, PredicateID);
CREATE INDEX RDF_Statement_Predicate ON RDF_Statement (PredicateID);

-- Document: security columns of its own, file and EDMS columns from the document's RDF statements.
CREATE TABLE DocumentBase (DID int PRIMARY KEY, OwnerACRID varchar(256), InheritPermission smallint NOT NULL DEFAULT 1, InheritAudit smallint NOT NULL DEFAULT 1);
CREATE VIEW Document AS
	SELECT d.DID, d.OwnerACRID, d.InheritPermission, d.InheritAudit,
		CAST(COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#AccessLevel'), '0') AS int) AS AccessLevel,
		COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/File#Name'), '') AS Name,
		CAST(COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/File#Size'), '0') AS bigint) AS Size,
		CAST(COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#Status'), '0') AS int) AS Status,
		CAST(COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#Deleted'), '0') AS int) AS Deleted,
		CAST(COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#VersionCount'), '0') AS int) AS VersionCount,
		COALESCE(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#LastVersion'), '') AS LastVersion,
		CAST(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#ExpiryDate') AS bigint) AS ExpiryDate,
		CAST(rdf_value(d.DID, 'http://www.lansarel.com/schemas/EDMS#Template') AS int) AS Template
	FROM DocumentBase d;
CREATE TABLE DocumentVersion (DID int NOT NULL, Version varchar(20) NOT NULL, ACRID varchar(256), ActorName varchar(256), CreateTime bigint, Comment text, IsRemoved smallint NOT NULL DEFAULT 0);
CREATE TABLE DocumentPermission (DID int NOT NULL, ACRID varchar(256) NOT NULL, Allow int NOT NULL DEFAULT 0, DisAllow int NOT NULL DEFAULT 0, PRIMARY KEY (DID, ACRID));
CREATE TABLE DocumentAudit (DID int NOT NULL, ACRID varchar(256) NOT NULL, Success int NOT NULL DEFAULT 0, Fail int NOT NULL DEFAULT 0, PRIMARY KEY (DID, ACRID));
CREATE TABLE AuditLog (DID int, Version varchar(20), DocName varchar(512), ACRID varchar(256), ActorName varchar(256), Audit int, LogTime varchar(20), IsSuccess smallint);

CREATE TABLE ActivityLog (ID serial PRIMARY KEY, ActionID int, SourceID varchar(512), SourceName varchar(512), SourceVersion varchar(20), ACRID varchar(256), ActorName varchar(256), LogTime varchar(20), Comment text, Type int, Description text);
CREATE TABLE Activity (ACVID serial PRIMARY KEY, CollaborationID varchar(64), ActionID int, ActorIP varchar(64), PeerName varchar(256), ACRID varchar(256), ActorName varchar(256),
	ReciverPeerIP varchar(64), ReciverPeerName varchar(256), ReciverACRID varchar(256), ReciverActorName varchar(256), SourcePeerIP varchar(64), SourcePeerName varchar(256),
	DID int, DIDTemp int, DocVersion varchar(20), DocName varchar(512), DocSize bigint, ActTime bigint, IsActive smallint, DeActionID int, DeActTime bigint, Comment text);

CREATE TABLE AutoProperty (SchemaID varchar(64) NOT NULL, PropID varchar(128) NOT NULL, Format varchar(64), LastValue int NOT NULL DEFAULT 0, PRIMARY KEY (SchemaID, PropID));
CREATE TABLE CommonProperty (CommonID varchar(128) NOT NULL, PropID varchar(128) NOT NULL, SchemaID varchar(64) NOT NULL, SchemaUrn varchar(512), Multiple smallint NOT NULL DEFAULT 0);
CREATE TABLE DocumentsType (Extension varchar(32) PRIMARY KEY, SchemaID varchar(64));
CREATE TABLE DocumentsTypeDriver (SchemaID varchar(64) PRIMARY KEY, Driver varchar(512));

-- Publishing: lists of published documents and the external users they are published to.
CREATE TABLE ExternalUser (ID serial PRIMARY KEY, Email varchar(256) NOT NULL, Name varchar(256), Password varchar(64));
CREATE TABLE PublishList (ID serial PRIMARY KEY, Name varchar(256), FSServer varchar(256), FSUser varchar(256), IsSecure boolean NOT NULL DEFAULT false, Url varchar(1024) NOT NULL DEFAULT '', PublishDate timestamp);
CREATE TABLE PublishListUser (PLID int NOT NULL REFERENCES PublishList (ID) ON DELETE CASCADE, EUID int NOT NULL REFERENCES ExternalUser (ID), Password varchar(64), ViewDate timestamp);
CREATE TABLE PublishDocument (ID serial PRIMARY KEY, DID int NOT NULL, Name varchar(512), Size bigint, Content bytea, Metadata text);
CREATE TABLE PublishListDocument (PLID int NOT NULL REFERENCES PublishList (ID) ON DELETE CASCADE, PLDID int NOT NULL REFERENCES PublishDocument (ID), EUID int NOT NULL REFERENCES ExternalUser (ID), Permission int NOT NULL, Comment varchar(1024) NOT NULL DEFAULT '');
