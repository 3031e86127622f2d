-- Stored procedures of an instance database, as PostgreSQL functions (the SQL Server stand-in calls
-- a procedure as the function of its name, with named arguments; INOUT arguments are the output
-- parameters). Pieces are separated by lines holding only "/". They run before the tables exist.
SET check_function_bodies = off
/
CREATE FUNCTION rdf_value(subject_ int, predicate_ varchar) RETURNS text LANGUAGE sql STABLE AS $$
	SELECT s.Object FROM RDF_Statement s JOIN RDF_Predicate p ON p.ID = s.PredicateID
	WHERE s.Subject = $1 AND p.Predicate = $2 LIMIT 1
$$
/
-- Moves the access levels from_ .. to_ by by_, with the actors and documents at those levels.
CREATE FUNCTION Shift_AccessLevels(from_ int, to_ int, by_ int) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	UPDATE AccessLevel SET Lvl = Lvl + by_ WHERE Lvl BETWEEN from_ AND to_;
	UPDATE AccessLevelActor SET AccessLevel = AccessLevel + by_ WHERE AccessLevel BETWEEN from_ AND to_;
	UPDATE RDF_Statement SET Object = CAST(CAST(Object AS int) + by_ AS text)
	WHERE PredicateID = (SELECT ID FROM RDF_Predicate WHERE Predicate = 'http://www.lansarel.com/schemas/EDMS#AccessLevel')
		AND CAST(Object AS int) BETWEEN from_ AND to_;
END
$$
/
-- A level of -1 (or none) is added above the highest one; any other level is inserted there and
-- the levels from it up move one up.
CREATE FUNCTION Insert_AccessLevel(INOUT lvl_ int, name_ varchar, description_ varchar) LANGUAGE plpgsql AS $$
BEGIN
	IF lvl_ IS NULL OR lvl_ < 0 THEN
		SELECT COALESCE(MAX(Lvl), 0) + 1 INTO lvl_ FROM AccessLevel;
	ELSE
		PERFORM Shift_AccessLevels(lvl_, 2147483646, 1);
	END IF;
	INSERT INTO AccessLevel (Lvl, Name, Description) VALUES (lvl_, name_, description_);
END
$$
/
-- Moves the named level to newlvl_, or removes it for -1 (its documents become level 0);
-- oldlvl_ returns the level it had.
CREATE FUNCTION Set_AccessLevel(newlvl_ int, INOUT oldlvl_ int, name_ varchar) LANGUAGE plpgsql AS $$
BEGIN
	SELECT Lvl INTO oldlvl_ FROM AccessLevel WHERE upper(Name) = upper(name_);
	IF oldlvl_ IS NULL THEN
		RAISE EXCEPTION 'Access level % does not exist', name_;
	END IF;
	IF newlvl_ = -1 THEN
		DELETE FROM AccessLevelActor WHERE AccessLevel = oldlvl_;
		DELETE FROM AccessLevel WHERE Lvl = oldlvl_;
		UPDATE RDF_Statement SET Object = '0'
		WHERE PredicateID = (SELECT ID FROM RDF_Predicate WHERE Predicate = 'http://www.lansarel.com/schemas/EDMS#AccessLevel')
			AND CAST(Object AS int) = oldlvl_;
		PERFORM Shift_AccessLevels(oldlvl_ + 1, 2147483646, -1);
	ELSIF newlvl_ <> oldlvl_ THEN
		PERFORM Shift_AccessLevels(oldlvl_, oldlvl_, -1000000 - oldlvl_);
		IF newlvl_ > oldlvl_ THEN
			PERFORM Shift_AccessLevels(oldlvl_ + 1, newlvl_, -1);
		ELSE
			PERFORM Shift_AccessLevels(newlvl_, oldlvl_ - 1, 1);
		END IF;
		PERFORM Shift_AccessLevels(-1000000, -1000000, 1000000 + newlvl_);
	END IF;
END
$$
/
CREATE FUNCTION Insert_ActivityLog(actionid_ int, sourceid_ varchar, sourcename_ varchar, sourceversion_ varchar, acrid_ varchar,
	actorname_ varchar, logtime_ varchar, comment_ text, type_ int, description_ text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO ActivityLog (ActionID, SourceID, SourceName, SourceVersion, ACRID, ActorName, LogTime, Comment, Type, Description)
	VALUES (actionid_, sourceid_, sourcename_, sourceversion_, acrid_, actorname_, logtime_, comment_, type_, description_);
END
$$
/
-- Adds an activity and returns its ACVID; a shared-document activity (iscollab 1) without a
-- collaboration ID gets "<source peer IP>.<ACVID>".
CREATE FUNCTION Insert_Activity(iscollab int, INOUT acvid_ int, INOUT collaborationid_ varchar, action int, actorip_ varchar,
	peername_ varchar, actorid_ varchar, actorname_ varchar, reciverpeerip_ varchar, reciverpeername_ varchar, reciveracrid_ varchar,
	reciveractorname_ varchar, sourcepeerip_ varchar, sourcepeername_ varchar, docid int, docidtemp int, INOUT docversion_ varchar,
	docname_ varchar, docsize_ bigint, acttime_ bigint, isactive_ int, deaction int, deacttime_ bigint, comment_ text) LANGUAGE plpgsql AS $$
BEGIN
	-- An activity given no version is on the document's last version.
	IF (docversion_ IS NULL OR docversion_ = '') AND docid > 0 THEN
		docversion_ := rdf_value(docid, 'http://www.lansarel.com/schemas/EDMS#LastVersion');
	END IF;
	INSERT INTO Activity (CollaborationID, ActionID, ActorIP, PeerName, ACRID, ActorName, ReciverPeerIP, ReciverPeerName, ReciverACRID,
		ReciverActorName, SourcePeerIP, SourcePeerName, DID, DIDTemp, DocVersion, DocName, DocSize, ActTime, IsActive, DeActionID, DeActTime, Comment)
	VALUES (collaborationid_, action, actorip_, peername_, actorid_, actorname_, reciverpeerip_, reciverpeername_, reciveracrid_,
		reciveractorname_, sourcepeerip_, sourcepeername_, docid, docidtemp, docversion_, docname_, docsize_, acttime_, isactive_, deaction, deacttime_, comment_)
	RETURNING ACVID INTO acvid_;
	IF iscollab = 1 AND collaborationid_ IS NULL THEN
		collaborationid_ := sourcepeerip_ || '.' || acvid_;
		UPDATE Activity SET CollaborationID = collaborationid_ WHERE ACVID = acvid_;
	END IF;
END
$$
/
CREATE FUNCTION Insert_AutoProperty(schemaid_ varchar, propid_ varchar, format_ varchar) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO AutoProperty (SchemaID, PropID, Format, LastValue) VALUES (schemaid_, propid_, format_, 0);
END
$$
/
CREATE FUNCTION GetNext_AutoProperty(schemaid_ varchar, propid_ varchar, INOUT current_ varchar) LANGUAGE plpgsql AS $$
BEGIN
	UPDATE AutoProperty SET LastValue = LastValue + 1 WHERE SchemaID = schemaid_ AND PropID = propid_ RETURNING LastValue INTO current_;
END
$$
/
-- Gives each document without a value of the auto property the next number: every document for an
-- application schema, else the documents that have values of the property's schema.
CREATE FUNCTION Add_AutoLiterals(predid int, schemaid_ varchar, propid_ varchar, isapplication int) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
	doc int;
	n int;
BEGIN
	FOR doc IN SELECT DID FROM Docs_Without_Value(predid, isapplication) LOOP
		UPDATE AutoProperty SET LastValue = LastValue + 1 WHERE SchemaID = schemaid_ AND PropID = propid_ RETURNING LastValue INTO n;
		INSERT INTO RDF_Statement (Subject, PredicateID, Object) VALUES (doc, predid, CAST(n AS text));
	END LOOP;
END
$$
/
CREATE FUNCTION Add_YearAutoLiterals(predid int, schemaid_ varchar, autotextvalue varchar, isapplication int) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO RDF_Statement (Subject, PredicateID, Object) SELECT DID, predid, autotextvalue FROM Docs_Without_Value(predid, isapplication);
END
$$
/
CREATE FUNCTION Docs_Without_Value(predid int, isapplication int) RETURNS TABLE (DID int) LANGUAGE sql STABLE AS $$
	SELECT d.DID FROM DocumentBase d
	WHERE d.DID > 0
		AND NOT EXISTS (SELECT 1 FROM RDF_Statement s WHERE s.Subject = d.DID AND s.PredicateID = $1)
		AND ($2 = 1 OR EXISTS (SELECT 1 FROM RDF_Statement s JOIN RDF_Predicate p ON p.ID = s.PredicateID
			WHERE s.Subject = d.DID AND p.Predicate LIKE (SELECT split_part(Predicate, '#', 1) || '#%' FROM RDF_Predicate WHERE ID = $1)))
	ORDER BY d.DID
$$
/
-- Moves the values of frompredid into topredid, joined after the values topredid already has.
CREATE FUNCTION Jion_Predicates(frompredid int, topredid int, joinseparator varchar) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
	r record;
BEGIN
	FOR r IN SELECT Subject, string_agg(Object, joinseparator ORDER BY PredicateID <> topredid) AS Joined FROM RDF_Statement
		WHERE PredicateID IN (frompredid, topredid) AND Subject IN (SELECT Subject FROM RDF_Statement WHERE PredicateID = frompredid)
		GROUP BY Subject LOOP
		DELETE FROM RDF_Statement WHERE Subject = r.Subject AND PredicateID IN (frompredid, topredid);
		INSERT INTO RDF_Statement (Subject, PredicateID, Object) VALUES (r.Subject, topredid, r.Joined);
	END LOOP;
END
$$
/
CREATE FUNCTION Insert_RdfStatement(subject_ int, predicate_ varchar, object_ text) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
	pid int;
BEGIN
	SELECT ID INTO pid FROM RDF_Predicate WHERE Predicate = predicate_;
	IF pid IS NULL THEN
		INSERT INTO RDF_Predicate (Predicate) VALUES (predicate_) RETURNING ID INTO pid;
	END IF;
	INSERT INTO RDF_Statement (Subject, PredicateID, Object) VALUES (subject_, pid, object_);
END
$$
/
CREATE FUNCTION Insert_Schema(schemaid_ varchar, body_ text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	INSERT INTO RDF_Schema (ID, Body) VALUES (schemaid_, body_);
END
$$
/
CREATE FUNCTION Update_Schema(schemaid_ varchar, body_ text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
	UPDATE RDF_Schema SET Body = body_ WHERE ID = schemaid_;
END
$$
/
CREATE FUNCTION DROP_ALL_SEQ_AND_TABLE() RETURNS void LANGUAGE plpgsql AS $$
DECLARE
	r record;
BEGIN
	FOR r IN SELECT viewname FROM pg_views WHERE schemaname = current_schema() LOOP
		EXECUTE 'DROP VIEW IF EXISTS ' || quote_ident(r.viewname) || ' CASCADE';
	END LOOP;
	FOR r IN SELECT tablename FROM pg_tables WHERE schemaname = current_schema() LOOP
		EXECUTE 'DROP TABLE IF EXISTS ' || quote_ident(r.tablename) || ' CASCADE';
	END LOOP;
	FOR r IN SELECT sequencename FROM pg_sequences WHERE schemaname = current_schema() LOOP
		EXECUTE 'DROP SEQUENCE IF EXISTS ' || quote_ident(r.sequencename) || ' CASCADE';
	END LOOP;
END
$$
/
-- Publishing (the arguments are the @-parameters of the publishing service, by position).
CREATE FUNCTION InsertUser(email varchar, name varchar, password varchar) RETURNS int LANGUAGE sql AS $$
	INSERT INTO ExternalUser (Email, Name, Password) VALUES ($1, $2, $3) RETURNING ID
$$
/
CREATE FUNCTION InsertPublishList(name varchar, fsserver varchar, fsuser varchar, issecure boolean, url varchar, publishdate timestamp) RETURNS int LANGUAGE sql AS $$
	INSERT INTO PublishList (Name, FSServer, FSUser, IsSecure, Url, PublishDate) VALUES ($1, $2, $3, $4, $5, $6) RETURNING ID
$$
/
CREATE FUNCTION InsertDocument(did int, name varchar, size bigint, content bytea, metadata text) RETURNS int LANGUAGE sql AS $$
	INSERT INTO PublishDocument (DID, Name, Size, Content, Metadata) VALUES ($1, $2, $3, $4, $5) RETURNING ID
$$
/
CREATE FUNCTION InsertPLDoc(plid int, pldid int, euid int, permission int, comment varchar) RETURNS void LANGUAGE sql AS $$
	INSERT INTO PublishListDocument (PLID, PLDID, EUID, Permission, Comment) VALUES ($1, $2, $3, $4, $5)
$$
/
CREATE FUNCTION InsertPLUser(plid int, euid int, password varchar) RETURNS void LANGUAGE sql AS $$
	INSERT INTO PublishListUser (PLID, EUID, Password) VALUES ($1, $2, $3)
$$
/
-- A public list is read through its documents' Everyone rows, so it goes with its last document.
CREATE FUNCTION StopPublish(plid int, pldid int, euid int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM PublishListDocument WHERE PLID = $1 AND PLDID = $2 AND EUID = $3;
	DELETE FROM PublishList WHERE ID = $1 AND NOT IsSecure AND NOT EXISTS (SELECT 1 FROM PublishListDocument WHERE PLID = $1)
$$
/
CREATE FUNCTION GetPublishList(fsserver varchar, plid int) RETURNS TABLE (ID int, Name varchar, FSServer varchar, FSUser varchar, IsSecure boolean, Url varchar, PublishDate timestamp) LANGUAGE sql STABLE AS $$
	SELECT pl.ID, pl.Name, pl.FSServer, pl.FSUser, pl.IsSecure, pl.Url, pl.PublishDate FROM PublishList pl WHERE pl.FSServer = $1 AND pl.ID = $2
$$
/
CREATE FUNCTION GetDocumentPublishLists(fsserver varchar, fsuser varchar, docid int) RETURNS TABLE (ID int, Name varchar, FSServer varchar, FSUser varchar, IsSecure boolean, Url varchar, PublishDate timestamp) LANGUAGE sql STABLE AS $$
	SELECT pl.ID, pl.Name, pl.FSServer, pl.FSUser, pl.IsSecure, pl.Url, pl.PublishDate FROM PublishList pl WHERE pl.FSServer = $1 AND pl.FSUser = $2
		AND EXISTS (SELECT 1 FROM PublishListDocument pld JOIN PublishDocument d ON d.ID = pld.PLDID WHERE pld.PLID = pl.ID AND d.DID = $3)
$$
/
CREATE FUNCTION GetPublishListExternalUsers(plid int) RETURNS TABLE (ID int, Email varchar, ViewDate timestamp, PLID int) LANGUAGE sql STABLE AS $$
	SELECT eu.ID, eu.Email, plu.ViewDate, plu.PLID FROM PublishListUser plu JOIN ExternalUser eu ON eu.ID = plu.EUID WHERE plu.PLID = $1
$$
/
CREATE FUNCTION GetPublishListsExternalUsers(fsserver varchar, fsuser varchar) RETURNS TABLE (ID int, Email varchar, ViewDate timestamp, PLID int) LANGUAGE sql STABLE AS $$
	SELECT eu.ID, eu.Email, plu.ViewDate, plu.PLID FROM PublishListUser plu JOIN ExternalUser eu ON eu.ID = plu.EUID
		JOIN PublishList pl ON pl.ID = plu.PLID WHERE pl.FSServer = $1 AND pl.FSUser = $2
$$
/
CREATE FUNCTION GetPublishListDocuments(plid int) RETURNS TABLE (ID int, DID int, Name varchar, Size bigint, PLID int) LANGUAGE sql STABLE AS $$
	SELECT DISTINCT d.ID, d.DID, d.Name, d.Size, pld.PLID FROM PublishListDocument pld JOIN PublishDocument d ON d.ID = pld.PLDID WHERE pld.PLID = $1
$$
/
CREATE FUNCTION GetPublishListsDocuments(fsserver varchar, fsuser varchar) RETURNS TABLE (ID int, DID int, Name varchar, Size bigint, PLID int) LANGUAGE sql STABLE AS $$
	SELECT DISTINCT d.ID, d.DID, d.Name, d.Size, pld.PLID FROM PublishListDocument pld JOIN PublishDocument d ON d.ID = pld.PLDID
		JOIN PublishList pl ON pl.ID = pld.PLID WHERE pl.FSServer = $1 AND pl.FSUser = $2
$$
/
CREATE FUNCTION GetPublishListExternalUserAccesses(plid int) RETURNS TABLE (ID int, Permission int, Comment varchar, PLDID int) LANGUAGE sql STABLE AS $$
	SELECT pld.EUID, pld.Permission, pld.Comment, pld.PLDID FROM PublishListDocument pld WHERE pld.PLID = $1
$$
/
CREATE FUNCTION GetDocumentExternalUserAccesses(plid int, docid int) RETURNS TABLE (ID int, Permission int, Comment varchar, PLDID int) LANGUAGE sql STABLE AS $$
	SELECT pld.EUID, pld.Permission, pld.Comment, pld.PLDID FROM PublishListDocument pld JOIN PublishDocument d ON d.ID = pld.PLDID
	WHERE pld.PLID = $1 AND d.DID = $2
$$
/
CREATE FUNCTION GetExternalUsers(fsserver varchar) RETURNS TABLE (ID int, Email varchar) LANGUAGE sql STABLE AS $$
	SELECT DISTINCT eu.ID, eu.Email FROM ExternalUser eu JOIN PublishListUser plu ON plu.EUID = eu.ID JOIN PublishList pl ON pl.ID = plu.PLID
	WHERE pl.FSServer = $1 ORDER BY eu.Email
$$
/
