-- The account the service runs as: a role named by the installer's dbaccount (it writes the name
-- in place of the placeholder), with what the data code needs in schema dbo.
DO $$ BEGIN CREATE ROLE "DOMAIN\ACCOUNT" LOGIN; EXCEPTION WHEN duplicate_object THEN NULL; END $$
GO
GRANT USAGE ON SCHEMA dbo TO "DOMAIN\ACCOUNT"
GO
GRANT SELECT, INSERT, UPDATE, DELETE ON ALL TABLES IN SCHEMA dbo TO "DOMAIN\ACCOUNT"
GO
GRANT USAGE ON ALL SEQUENCES IN SCHEMA dbo TO "DOMAIN\ACCOUNT"
GO
GRANT EXECUTE ON ALL FUNCTIONS IN SCHEMA dbo TO "DOMAIN\ACCOUNT"
