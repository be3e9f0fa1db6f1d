-- Stored procedures that MySqlDataAccess calls, with the parameter names it sends. Loaded by the mariadb client;
-- CREATE OR REPLACE lets the file be loaded again over an existing database.
DELIMITER //

CREATE OR REPLACE PROCEDURE usp_org_get_default_org()
BEGIN
  SELECT org_id, org_name, org_description, creation_datetime, is_free_trial_available
  FROM org WHERE is_default = 1 LIMIT 1;
END //

DELIMITER ;
