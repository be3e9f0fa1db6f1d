-- Stored procedures that MySqlDataAccess calls, with the parameter names it sends. Loaded by the mariadb client;
-- CREATE OR REPLACE lets the file be loaded again over an existing database.
DELIMITER //

CREATE OR REPLACE PROCEDURE usp_org_get_default_org()
BEGIN
  SELECT org_id, org_name, org_description, creation_datetime, is_free_trial_available
  FROM org WHERE is_default = 1 LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE usp_org_get_details_by_id(IN _org_id VARCHAR(36))
BEGIN
  SELECT org_id, org_name, org_description, creation_datetime, is_free_trial_available
  FROM org WHERE org_id = _org_id;
END //

-- Users. A user's password hash comes back as "password" only from usp_user_get_by_email (sign-in); a lock is
-- a lockout end in the future, and lock_status sets one far ahead.
CREATE OR REPLACE PROCEDURE usp_user_get_by_email(IN _email VARCHAR(256))
BEGIN
  SELECT u.user_id AS id, u.user_id, u.email, u.user_name, u.org_id, r.role_id, r.role_name, u.email_confirmed,
         u.phone_number, u.phone_number_confirmed, IFNULL(u.lockout_end_date_utc > UTC_TIMESTAMP(), 0) AS lock_status,
         u.Discriminator AS discriminator, u.need_reset, u.password_hash AS password
  FROM user u LEFT JOIN user_role ur ON ur.user_Id = u.user_id LEFT JOIN role r ON r.role_id = ur.role_Id
  WHERE u.email = _email LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE usp_user_get_list(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT, IN _language VARCHAR(16))
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT UNSIGNED DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'email'), '_', ''));
  SELECT u.user_id AS id, u.user_id, u.email, u.user_name, u.org_id, r.role_id, r.role_name, u.email_confirmed,
         u.phone_number, u.phone_number_confirmed, IFNULL(u.lockout_end_date_utc > UTC_TIMESTAMP(), 0) AS lock_status,
         u.Discriminator AS discriminator, u.need_reset, COUNT(*) OVER () AS total_records
  FROM user u LEFT JOIN user_role ur ON ur.user_Id = u.user_id LEFT JOIN role r ON r.role_id = ur.role_Id
  WHERE u.org_id = _org_id
    AND (_query IS NULL OR _query = '' OR u.user_id = _query OR u.email LIKE CONCAT('%', _query, '%')
         OR u.user_name LIKE CONCAT('%', _query, '%') OR r.role_name LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'username' THEN u.user_name WHEN 'rolename' THEN r.role_name ELSE u.email END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'username' THEN u.user_name WHEN 'rolename' THEN r.role_name ELSE u.email END END DESC
  LIMIT _offset, _size;
END //

-- Inserts the user when the id is new (the data layer has no separate insert); a NULL password keeps the hash.
CREATE OR REPLACE PROCEDURE usp_user_update(IN _user_id VARCHAR(36), IN _user_name VARCHAR(256), IN _email VARCHAR(256),
  IN _email_confirmed TINYINT(1), IN _phone_number VARCHAR(64), IN _phone_number_confirmed TINYINT(1), IN _lock_status TINYINT(1),
  IN _need_reset TINYINT(1), IN _password VARCHAR(256))
BEGIN
  INSERT INTO user (user_id, user_name, email, email_confirmed, phone_number, phone_number_confirmed, lockout_end_date_utc,
                    need_reset, password_hash, actual_password_hash, security_stamp)
  VALUES (_user_id, IFNULL(_user_name, _email), _email, IFNULL(_email_confirmed, 0), _phone_number, IFNULL(_phone_number_confirmed, 0),
          IF(_lock_status, '2100-01-01', NULL), IFNULL(_need_reset, 0), _password, _password, UUID())
  ON DUPLICATE KEY UPDATE
    user_name = IFNULL(_user_name, user_name), email = IFNULL(_email, email), email_confirmed = IFNULL(_email_confirmed, email_confirmed),
    phone_number = _phone_number, phone_number_confirmed = IFNULL(_phone_number_confirmed, phone_number_confirmed),
    lockout_end_date_utc = IF(_lock_status, IF(lockout_end_date_utc > UTC_TIMESTAMP(), lockout_end_date_utc, '2100-01-01'), NULL),
    need_reset = IFNULL(_need_reset, need_reset), password_hash = IFNULL(_password, password_hash),
    actual_password_hash = IFNULL(_password, actual_password_hash);
  SELECT 1;
END //

CREATE OR REPLACE PROCEDURE usp_user_delete(IN _user_id VARCHAR(36))
BEGIN
  DECLARE _n INT;
  DELETE FROM user_role WHERE user_Id = _user_id;
  DELETE FROM user WHERE user_id = _user_id;
  SET _n = ROW_COUNT();
  SELECT _n;
END //

-- Deletes the listed users of the org; returns those that were not found there.
CREATE OR REPLACE PROCEDURE usp_user_bulk_delete(IN _org_id VARCHAR(36), IN _users_xml TEXT)
BEGIN
  DECLARE _i INT DEFAULT 1;
  DECLARE _count INT DEFAULT ExtractValue(_users_xml, 'count(/Users/User)');
  DECLARE _id VARCHAR(36);
  CREATE OR REPLACE TEMPORARY TABLE _missing (id VARCHAR(36));
  WHILE _i <= _count DO
    SET _id = ExtractValue(_users_xml, '/Users/User[$_i]/@user_id');
    DELETE FROM user_role WHERE user_Id = _id AND EXISTS (SELECT 1 FROM user WHERE user_id = _id AND org_id = _org_id);
    DELETE FROM user WHERE user_id = _id AND org_id = _org_id;
    IF ROW_COUNT() = 0 THEN INSERT INTO _missing VALUES (_id); END IF;
    SET _i = _i + 1;
  END WHILE;
  SELECT id, id AS user_id FROM _missing;
  DROP TEMPORARY TABLE _missing;
END //

-- Gives the user the role of the org (the user joins the org if it has none yet).
CREATE OR REPLACE PROCEDURE usp_user_role_insert(IN _org_id VARCHAR(36), IN _user_id VARCHAR(36), IN _role_id VARCHAR(36))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM role WHERE role_id = _role_id AND org_id = _org_id)
     AND EXISTS (SELECT 1 FROM user WHERE user_id = _user_id AND IFNULL(org_id, _org_id) = _org_id) THEN
    UPDATE user SET org_id = _org_id WHERE user_id = _user_id;
    INSERT IGNORE INTO user_role (user_Id, role_Id) VALUES (_user_id, _role_id);
    SET _n = 1;
  END IF;
  SELECT _n;
END //

-- Replaces the user's roles with this role of the user's org.
CREATE OR REPLACE PROCEDURE usp_user_role_update(IN _user_id VARCHAR(36), IN _role_id VARCHAR(36))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM user u JOIN role r ON r.org_id = u.org_id WHERE u.user_id = _user_id AND r.role_id = _role_id) THEN
    DELETE FROM user_role WHERE user_Id = _user_id;
    INSERT INTO user_role (user_Id, role_Id) VALUES (_user_id, _role_id);
    SET _n = 1;
  END IF;
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_user_role_delete(IN _org_id VARCHAR(36), IN _user_id VARCHAR(36))
BEGIN
  DECLARE _n INT;
  DELETE ur FROM user_role ur JOIN role r ON r.role_id = ur.role_Id WHERE ur.user_Id = _user_id AND r.org_id = _org_id;
  SET _n = ROW_COUNT();
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_user_modify_reset_flag(IN _user_id VARCHAR(36), IN _need_reset TINYINT(1))
BEGIN
  DECLARE _n INT;
  UPDATE user SET need_reset = _need_reset WHERE user_id = _user_id;
  SET _n = ROW_COUNT();
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_user_get_minutes_locked(IN _email VARCHAR(256))
BEGIN
  SELECT CAST(IFNULL(LEAST(CEIL(GREATEST(TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), lockout_end_date_utc), 0) / 60), 2147483647), 0) AS INT)
  FROM user WHERE email = _email;
END //

CREATE OR REPLACE PROCEDURE usp_user_validate_permission(IN _email VARCHAR(256), IN _permission_key VARCHAR(128))
BEGIN
  SELECT COUNT(*) FROM user u JOIN user_role ur ON ur.user_Id = u.user_id JOIN role_permission rp ON rp.role_id = ur.role_Id
    JOIN permission p ON p.permission_id = rp.permission_id
  WHERE u.email = _email AND p.permission_key_name = _permission_key AND rp.level_id > 0;
END //

CREATE OR REPLACE PROCEDURE usp_users_get_role_list(IN _user_id VARCHAR(36))
BEGIN
  SELECT r.role_id AS id, r.role_name AS name, r.role_id, r.role_name, r.role_key, r.org_id
  FROM user_role ur JOIN role r ON r.role_id = ur.role_Id WHERE ur.user_Id = _user_id;
END //

CREATE OR REPLACE PROCEDURE usp_role_get_permissions(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  SELECT p.permission_id AS id, p.permission_key_name AS `key`, p.permission_name AS name, IFNULL(rp.level_id, 0) AS level_id
  FROM role r JOIN permission p LEFT JOIN role_permission rp ON rp.role_id = r.role_id AND rp.permission_id = p.permission_id
  WHERE r.role_id = _role_id AND r.org_id = _org_id;
END //

CREATE OR REPLACE PROCEDURE usp_role_get_users_list(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  SELECT u.user_id AS id, u.user_id, u.email, u.user_name, u.org_id, r.role_id, r.role_name, u.email_confirmed, u.need_reset
  FROM user u JOIN user_role ur ON ur.user_Id = u.user_id JOIN role r ON r.role_id = ur.role_Id
  WHERE r.role_id = _role_id AND r.org_id = _org_id;
END //

CREATE OR REPLACE PROCEDURE usp_server_property_get_by_key(IN _org_id VARCHAR(36), IN _server_property_key VARCHAR(128), IN _language VARCHAR(16))
BEGIN
  SELECT sp.server_property_key, sp.server_property_value, sp.org_id, sp.data_type_id, d.data_type_name, d.data_type_regexp,
         sp.server_property_name, sp.server_property_description, sp.server_property_select_options, sp.server_property_unity_type,
         sp.server_property_regex, sp.server_property_allow_empty, sp.server_property_read_only
  FROM server_property sp LEFT JOIN data_type d ON d.data_type_id = sp.data_type_id
  WHERE sp.org_id = _org_id AND sp.server_property_key = _server_property_key;
END //

DELIMITER ;
