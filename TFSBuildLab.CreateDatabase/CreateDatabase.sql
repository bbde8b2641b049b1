-- The Calrafen BuildLab database on PostgreSQL (standing in for SQL Server): schema dbo, its
-- tables, and the functions the data code calls as stored procedures (SELECT * FROM name(...)).
-- Parameters come in the order the code adds them; result columns in the order it reads them.
-- The installer runs one batch per part between lines that hold only the batch separator.
CREATE SCHEMA dbo
GO
CREATE TABLE dbo.Log (
	ID serial PRIMARY KEY,
	EventTime timestamp NOT NULL DEFAULT localtimestamp,
	EventType varchar(32) NOT NULL,
	TeamProject varchar(128) NOT NULL,
	BuildType varchar(128) NOT NULL,
	TriggeredBy varchar(512),
	BuildUri varchar(512),
	Message text
);
CREATE INDEX Log_EventTime ON dbo.Log (EventTime);

-- BuildServer holds the servers to try, separated by ';'; Attempt counts the failed deliveries and
-- picks the server of the current one. Position orders the queue.
CREATE TABLE dbo.Queue (
	ID serial PRIMARY KEY,
	Position int NOT NULL,
	TeamProject varchar(128) NOT NULL,
	BuildType varchar(128) NOT NULL,
	BuildServer varchar(128) NOT NULL,
	Attempt int NOT NULL DEFAULT 0,
	Changeset int,
	Owner varchar(128),
	BuildParams text,
	Queued timestamp NOT NULL DEFAULT localtimestamp
);

CREATE TABLE dbo.BuildTypePolicy (
	ID serial PRIMARY KEY,
	TeamProject varchar(128) NOT NULL,
	BuildType varchar(128) NOT NULL,
	BuildStatus varchar(16) NOT NULL,
	BuildQuality varchar(32) NOT NULL,
	PolicyType varchar(16) NOT NULL,
	Quantity int
);

-- Data is the trigger's path or time of day, '|', and its build servers separated by ';'.
CREATE TABLE dbo.BuildTypeTrigger (
	ID serial PRIMARY KEY,
	TeamProject varchar(128) NOT NULL,
	BuildType varchar(128) NOT NULL,
	TriggerType varchar(16) NOT NULL,
	Data varchar(256) NOT NULL,
	Parameters text
);

CREATE TABLE dbo.RestrictedPaths (
	ID serial PRIMARY KEY,
	Path varchar(260) NOT NULL,
	Name varchar(128) NOT NULL,
	Type varchar(128) NOT NULL,
	Comment text NOT NULL,
	BreakOnFirstViolation boolean NOT NULL
);

CREATE TABLE dbo.DatabaseVersion (
	Version int PRIMARY KEY,
	Installed timestamp NOT NULL DEFAULT localtimestamp
);

-- A queue entry as read back: the server of its current attempt.
CREATE VIEW dbo.QueueEntry AS
	SELECT ID, Position, TeamProject, BuildType, split_part(BuildServer, ';', Attempt + 1)::varchar AS BuildServer,
		Changeset, Owner, BuildParams
	FROM dbo.Queue
GO
-- Log ----------------------------------------------------------------------------------------------
CREATE FUNCTION dbo.Log_WriteEntry(p_eventtype varchar, p_teamproject varchar, p_buildtype varchar,
	p_triggeredby varchar, p_builduri varchar, p_message text) RETURNS void LANGUAGE sql AS $$
	INSERT INTO dbo.Log (EventType, TeamProject, BuildType, TriggeredBy, BuildUri, Message)
	VALUES (coalesce(p_eventtype, ''), coalesce(p_teamproject, ''), coalesce(p_buildtype, ''),
		p_triggeredby, p_builduri, p_message);
$$
GO
-- A NULL filter matches any value.
CREATE FUNCTION dbo.Log_List(p_teamproject varchar, p_buildtype varchar, p_eventtype varchar,
	p_start timestamp, p_end timestamp)
	RETURNS TABLE (ID int, EventTime timestamp, EventType varchar, TeamProject varchar, BuildType varchar,
		TriggeredBy varchar, BuildUri varchar, Message text) LANGUAGE sql STABLE AS $$
	SELECT l.ID, l.EventTime, l.EventType, l.TeamProject, l.BuildType, l.TriggeredBy, l.BuildUri, l.Message
	FROM dbo.Log l
	WHERE (p_teamproject IS NULL OR l.TeamProject = p_teamproject)
		AND (p_buildtype IS NULL OR l.BuildType = p_buildtype)
		AND (p_eventtype IS NULL OR l.EventType = p_eventtype)
		AND (p_start IS NULL OR l.EventTime >= p_start)
		AND (p_end IS NULL OR l.EventTime <= p_end)
	ORDER BY l.EventTime, l.ID;
$$
GO
-- Queue --------------------------------------------------------------------------------------------
CREATE FUNCTION dbo.Queue_Push(p_teamproject varchar, p_buildtype varchar, p_buildserver varchar,
	p_changeset int, p_owner varchar, p_buildparams text) RETURNS void LANGUAGE sql AS $$
	INSERT INTO dbo.Queue (Position, TeamProject, BuildType, BuildServer, Changeset, Owner, BuildParams)
	SELECT coalesce(max(q.Position), 0) + 1, p_teamproject, p_buildtype, coalesce(p_buildserver, ''),
		p_changeset, p_owner, p_buildparams
	FROM dbo.Queue q;
$$
GO
CREATE FUNCTION dbo.Queue_List(p_teamproject varchar, p_buildtype varchar)
	RETURNS TABLE (ID int, TeamProject varchar, BuildType varchar, BuildServer varchar, Changeset int,
		Owner varchar, BuildParams text) LANGUAGE sql STABLE AS $$
	SELECT e.ID, e.TeamProject, e.BuildType, e.BuildServer, e.Changeset, e.Owner, e.BuildParams
	FROM dbo.QueueEntry e
	WHERE (p_teamproject IS NULL OR e.TeamProject = p_teamproject)
		AND (p_buildtype IS NULL OR e.BuildType = p_buildtype)
	ORDER BY e.Position, e.ID;
$$
GO
-- The entry with this ID, or with a NULL ID the first in the queue.
CREATE FUNCTION dbo.Queue_Peek(p_id int)
	RETURNS TABLE (ID int, TeamProject varchar, BuildType varchar, BuildServer varchar, Changeset int,
		Owner varchar, BuildParams text) LANGUAGE sql STABLE AS $$
	SELECT e.ID, e.TeamProject, e.BuildType, e.BuildServer, e.Changeset, e.Owner, e.BuildParams
	FROM dbo.QueueEntry e
	WHERE p_id IS NULL OR e.ID = p_id
	ORDER BY e.Position, e.ID
	LIMIT 1;
$$
GO
-- As Queue_Peek, and the entry leaves the queue.
CREATE FUNCTION dbo.Queue_Pop(p_id int)
	RETURNS TABLE (ID int, TeamProject varchar, BuildType varchar, BuildServer varchar, Changeset int,
		Owner varchar, BuildParams text) LANGUAGE sql AS $$
	DELETE FROM dbo.Queue q
	WHERE q.ID = (SELECT f.ID FROM dbo.Queue f WHERE p_id IS NULL OR f.ID = p_id
		ORDER BY f.Position, f.ID LIMIT 1 FOR UPDATE)
	RETURNING q.ID, q.TeamProject, q.BuildType, split_part(q.BuildServer, ';', q.Attempt + 1)::varchar,
		q.Changeset, q.Owner, q.BuildParams;
$$
GO
-- Nothing changes when the entry is first (or last) already.
CREATE FUNCTION dbo.Queue_MoveFirst(p_id int) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.Queue q SET Position = (SELECT min(o.Position) - 1 FROM dbo.Queue o)
	WHERE q.ID = p_id AND q.Position >= (SELECT min(o.Position) FROM dbo.Queue o WHERE o.ID <> p_id);
$$
GO
CREATE FUNCTION dbo.Queue_MoveLast(p_id int) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.Queue q SET Position = (SELECT max(o.Position) + 1 FROM dbo.Queue o)
	WHERE q.ID = p_id AND q.Position <= (SELECT max(o.Position) FROM dbo.Queue o WHERE o.ID <> p_id);
$$
GO
CREATE FUNCTION dbo.Queue_Remove(p_id int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM dbo.Queue WHERE ID = p_id;
$$
GO
-- A failed delivery: the next attempt takes the next server; after the last server the entry is dropped.
CREATE FUNCTION dbo.Queue_IncrementDeliveryAttempt(p_id int) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.Queue SET Attempt = Attempt + 1 WHERE ID = p_id;
	DELETE FROM dbo.Queue
	WHERE ID = p_id AND Attempt >= greatest(cardinality(string_to_array(BuildServer, ';')), 1);
$$
GO
CREATE FUNCTION dbo.Queue_Count() RETURNS int LANGUAGE sql STABLE AS $$
	SELECT count(*)::int FROM dbo.Queue;
$$
GO
-- Build types --------------------------------------------------------------------------------------
-- Two result sets: the team project's retention policies, then its triggers.
CREATE FUNCTION dbo.BuildType_Get(p_teamproject varchar) RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
	policies refcursor;
	triggers refcursor;
BEGIN
	OPEN policies FOR
		SELECT p.BuildType, p.ID, p.BuildStatus, p.BuildQuality, p.PolicyType, p.Quantity
		FROM dbo.BuildTypePolicy p WHERE p.TeamProject = p_teamproject ORDER BY p.BuildType, p.ID;
	RETURN NEXT policies;
	OPEN triggers FOR
		SELECT t.BuildType, t.ID, t.TriggerType, t.Data, t.Parameters
		FROM dbo.BuildTypeTrigger t WHERE t.TeamProject = p_teamproject ORDER BY t.BuildType, t.ID;
	RETURN NEXT triggers;
END
$$
GO
-- The target build type's policies and triggers become copies of the source's.
CREATE FUNCTION dbo.BuildType_CopyConfig(p_srcteamproject varchar, p_srcbuildtype varchar,
	p_dstteamproject varchar, p_dstbuildtype varchar) RETURNS void LANGUAGE sql AS $$
	DELETE FROM dbo.BuildTypePolicy WHERE TeamProject = p_dstteamproject AND BuildType = p_dstbuildtype
		AND NOT (p_srcteamproject = p_dstteamproject AND p_srcbuildtype = p_dstbuildtype);
	DELETE FROM dbo.BuildTypeTrigger WHERE TeamProject = p_dstteamproject AND BuildType = p_dstbuildtype
		AND NOT (p_srcteamproject = p_dstteamproject AND p_srcbuildtype = p_dstbuildtype);
	INSERT INTO dbo.BuildTypePolicy (TeamProject, BuildType, BuildStatus, BuildQuality, PolicyType, Quantity)
	SELECT p_dstteamproject, p_dstbuildtype, BuildStatus, BuildQuality, PolicyType, Quantity
	FROM dbo.BuildTypePolicy WHERE TeamProject = p_srcteamproject AND BuildType = p_srcbuildtype
		AND NOT (p_srcteamproject = p_dstteamproject AND p_srcbuildtype = p_dstbuildtype) ORDER BY ID;
	INSERT INTO dbo.BuildTypeTrigger (TeamProject, BuildType, TriggerType, Data, Parameters)
	SELECT p_dstteamproject, p_dstbuildtype, TriggerType, Data, Parameters
	FROM dbo.BuildTypeTrigger WHERE TeamProject = p_srcteamproject AND BuildType = p_srcbuildtype
		AND NOT (p_srcteamproject = p_dstteamproject AND p_srcbuildtype = p_dstbuildtype) ORDER BY ID;
$$
GO
CREATE FUNCTION dbo.BuildType_AddRetentionPolicy(p_teamproject varchar, p_buildtype varchar,
	p_buildstatus varchar, p_buildquality varchar, p_policytype varchar, p_quantity int)
	RETURNS void LANGUAGE sql AS $$
	INSERT INTO dbo.BuildTypePolicy (TeamProject, BuildType, BuildStatus, BuildQuality, PolicyType, Quantity)
	VALUES (p_teamproject, p_buildtype, p_buildstatus, p_buildquality, p_policytype, p_quantity);
$$
GO
CREATE FUNCTION dbo.BuildType_UpdateRetentionPolicy(p_id int, p_buildstatus varchar,
	p_buildquality varchar, p_policytype varchar, p_quantity int) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.BuildTypePolicy
	SET BuildStatus = p_buildstatus, BuildQuality = p_buildquality, PolicyType = p_policytype,
		Quantity = p_quantity
	WHERE ID = p_id;
$$
GO
CREATE FUNCTION dbo.BuildType_DeleteRetentionPolicy(p_id int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM dbo.BuildTypePolicy WHERE ID = p_id;
$$
GO
CREATE FUNCTION dbo.BuildType_AddTrigger(p_teamproject varchar, p_buildtype varchar,
	p_triggertype varchar, p_data varchar, p_parameters text) RETURNS void LANGUAGE sql AS $$
	INSERT INTO dbo.BuildTypeTrigger (TeamProject, BuildType, TriggerType, Data, Parameters)
	VALUES (p_teamproject, p_buildtype, p_triggertype, p_data, p_parameters);
$$
GO
CREATE FUNCTION dbo.BuildType_UpdateTrigger(p_id int, p_triggertype varchar, p_data varchar,
	p_parameters text) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.BuildTypeTrigger SET TriggerType = p_triggertype, Data = p_data, Parameters = p_parameters
	WHERE ID = p_id;
$$
GO
CREATE FUNCTION dbo.BuildType_DeleteTrigger(p_id int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM dbo.BuildTypeTrigger WHERE ID = p_id;
$$
GO
-- Restricted paths ---------------------------------------------------------------------------------
-- Columns in the order of CheckinRestriction's six-argument constructor.
CREATE FUNCTION dbo.RestrictedPaths_GetAll()
	RETURNS TABLE (ID int, Path varchar, Name varchar, Type varchar, Comment text,
		BreakOnFirstViolation boolean) LANGUAGE sql STABLE AS $$
	SELECT r.ID, r.Path, r.Name, r.Type, r.Comment, r.BreakOnFirstViolation
	FROM dbo.RestrictedPaths r ORDER BY r.ID;
$$
GO
CREATE FUNCTION dbo.RestrictedPaths_Insert(p_path varchar, p_name varchar, p_type varchar,
	p_comment text, p_breakonfirstviolation boolean) RETURNS void LANGUAGE sql AS $$
	INSERT INTO dbo.RestrictedPaths (Path, Name, Type, Comment, BreakOnFirstViolation)
	VALUES (coalesce(p_path, ''), coalesce(p_name, ''), coalesce(p_type, ''), coalesce(p_comment, ''),
		coalesce(p_breakonfirstviolation, false));
$$
GO
CREATE FUNCTION dbo.RestrictedPaths_Update(p_id int, p_path varchar, p_name varchar, p_type varchar,
	p_comment text, p_breakonfirstviolation boolean) RETURNS void LANGUAGE sql AS $$
	UPDATE dbo.RestrictedPaths
	SET Path = coalesce(p_path, ''), Name = coalesce(p_name, ''), Type = coalesce(p_type, ''),
		Comment = coalesce(p_comment, ''), BreakOnFirstViolation = coalesce(p_breakonfirstviolation, false)
	WHERE ID = p_id;
$$
GO
CREATE FUNCTION dbo.RestrictedPaths_Delete(p_id int) RETURNS void LANGUAGE sql AS $$
	DELETE FROM dbo.RestrictedPaths WHERE ID = p_id;
$$
