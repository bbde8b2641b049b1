-- Initial data: the version of the schema this database was created with.
INSERT INTO dbo.DatabaseVersion (Version) VALUES (1);
