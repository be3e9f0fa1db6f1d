-- PINs, moderators, meetings, notifications, the health check and default modules: the procedures that
-- MySqlDataAccess calls for them, with the parameter names it sends. A device holds at most one PIN: one that an
-- administrator reserved stays until it is reset, any other until pin_expire_datetime_utc. A PIN row's
-- pin_expiration_time is the PIN's remaining lifetime in seconds (0 for a reserved PIN). Default modules are the
-- modules without an org; is_default marks those in the default list that new configurations start from.
-- Uses uf_now_millis and the device_detail view of 13_devices_pairing.sql.
DELIMITER //

-- Whether another device than _device_id holds the PIN in the org.
CREATE OR REPLACE FUNCTION uf_pin_in_use(_org_id VARCHAR(36), _pin INT, _device_id VARCHAR(36)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM device_pin WHERE org_id = _org_id AND pin = _pin AND device_id <> IFNULL(_device_id, '')
                 AND (is_reserved = 1 OR pin_expire_datetime_utc > uf_now_millis())) //

CREATE OR REPLACE FUNCTION uf_pin_new(_org_id VARCHAR(36), _device_id VARCHAR(36)) RETURNS INT NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE _pin INT;
  REPEAT
    SET _pin = CONV(HEX(RANDOM_BYTES(4)), 16, 10) MOD 1000000;
  UNTIL NOT uf_pin_in_use(_org_id, _pin, _device_id) END REPEAT;
  RETURN _pin;
END //

CREATE OR REPLACE FUNCTION uf_pin_seconds_left(_expire BIGINT) RETURNS INT NOT DETERMINISTIC
  RETURN (GREATEST(IFNULL(_expire - uf_now_millis(), 0), 0) + 999) DIV 1000 //

-- The connection properties of the device that holds the PIN.
CREATE OR REPLACE PROCEDURE usp_device_look_up_pin(IN _org_id VARCHAR(36), IN _pin VARCHAR(16))
BEGIN
  SELECT p.device_property_key AS `key`, p.device_property_value AS value, p.is_public
  FROM device_pin dp JOIN device_property p ON p.device_id = dp.device_id
  WHERE dp.org_id = _org_id AND dp.pin = CAST(_pin AS UNSIGNED) AND uf_pin_in_use(_org_id, dp.pin, NULL);
END //

CREATE OR REPLACE PROCEDURE usp_device_look_up_pin_existence(IN _org_id VARCHAR(36), IN _pin VARCHAR(16))
BEGIN
  SELECT uf_pin_in_use(_org_id, CAST(_pin AS UNSIGNED), NULL);
END //

-- Nothing when another device holds the PIN.
CREATE OR REPLACE PROCEDURE usp_device_reserve_pin(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36), IN _new_pin INT)
BEGIN
  IF NOT uf_pin_in_use(_org_id, _new_pin, _device_id) AND EXISTS (SELECT 1 FROM device WHERE org_id = _org_id AND device_id = _device_id) THEN
    INSERT INTO device_pin (device_id, org_id, pin, pin_expire_datetime_utc, is_reserved) VALUES (_device_id, _org_id, _new_pin, NULL, 1)
      ON DUPLICATE KEY UPDATE pin = _new_pin, pin_expire_datetime_utc = NULL, is_reserved = 1;
    SELECT pin, 0 AS pin_expiration_time, is_reserved FROM device_pin WHERE device_id = _device_id;
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_device_get_free_pin(IN _org_id VARCHAR(36))
BEGIN
  SELECT uf_pin_new(_org_id, NULL) AS pin;
END //

-- The hubs with their PINs; _has_pin and _is_reserved filter when set.
CREATE OR REPLACE PROCEDURE usp_device_get_all_pin(IN _org_id VARCHAR(36), IN _has_pin TINYINT(1), IN _is_reserved TINYINT(1),
  IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'fqdn'), '_', ''));
  SELECT d.device_id, d.fqdn, d.org_id, p.pin, IF(p.is_reserved, 0, uf_pin_seconds_left(p.pin_expire_datetime_utc)) AS pin_expiration_time,
         IFNULL(p.is_reserved, 0) AS is_reserved, COUNT(*) OVER () AS total_records
  FROM device d LEFT JOIN device_pin p ON p.device_id = d.device_id AND uf_pin_in_use(d.org_id, p.pin, NULL)
  WHERE d.org_id = _org_id AND d.is_hub = 1 AND (_has_pin IS NULL OR (p.pin IS NOT NULL) = _has_pin)
    AND (_is_reserved IS NULL OR IFNULL(p.is_reserved, 0) = _is_reserved)
    AND (_query IS NULL OR _query = '' OR d.fqdn LIKE CONCAT('%', _query, '%') OR LPAD(p.pin, 6, '0') LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'pin' THEN LPAD(p.pin, 6, '0') WHEN 'isreserved' THEN p.is_reserved ELSE d.fqdn END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'pin' THEN LPAD(p.pin, 6, '0') WHEN 'isreserved' THEN p.is_reserved ELSE d.fqdn END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_device_get_pin(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  SELECT p.pin, IF(p.is_reserved, 0, uf_pin_seconds_left(p.pin_expire_datetime_utc)) AS pin_expiration_time, p.is_reserved
  FROM device d JOIN device_pin p ON p.device_id = d.device_id
  WHERE d.org_id = _org_id AND d.long_token = _long_token AND uf_pin_in_use(_org_id, p.pin, NULL);
END //

CREATE OR REPLACE PROCEDURE usp_device_reserved_state(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  SELECT COUNT(*) FROM device_pin WHERE org_id = _org_id AND device_id = _device_id AND is_reserved = 1;
END //

-- A device's check-in for its PIN: a reserved PIN stays (and is asked for again after _expire_time_in_minutes), else a
-- new PIN holds for _expire_time_in_minutes.
CREATE OR REPLACE PROCEDURE usp_device_set_pin(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256), IN _expire_time_in_minutes INT)
BEGIN
  DECLARE _device_id VARCHAR(36) DEFAULT (SELECT device_id FROM device WHERE org_id = _org_id AND long_token = _long_token LIMIT 1);
  IF _device_id IS NOT NULL THEN
    UPDATE device SET last_checkin_utc = uf_now_millis() WHERE device_id = _device_id;
    IF NOT EXISTS (SELECT 1 FROM device_pin WHERE device_id = _device_id AND is_reserved = 1) THEN
      INSERT INTO device_pin (device_id, org_id, pin, pin_expire_datetime_utc, is_reserved)
      VALUES (_device_id, _org_id, uf_pin_new(_org_id, _device_id), uf_now_millis() + _expire_time_in_minutes * 60000, 0)
        ON DUPLICATE KEY UPDATE pin = VALUES(pin), pin_expire_datetime_utc = VALUES(pin_expire_datetime_utc), is_reserved = 0;
    END IF;
    SELECT pin, IF(is_reserved, _expire_time_in_minutes * 60, uf_pin_seconds_left(pin_expire_datetime_utc)) AS pin_expiration_time, is_reserved
    FROM device_pin WHERE device_id = _device_id;
  END IF;
END //

-- A reserved PIN becomes an ordinary one for the org's PinExpirationTime minutes (5 when not set); nothing when the
-- device has none.
CREATE OR REPLACE PROCEDURE usp_device_reset_pin(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  DECLARE _minutes INT DEFAULT IFNULL((SELECT CAST(NULLIF(server_property_value, '') AS INT) FROM server_property
                                       WHERE org_id = _org_id AND server_property_key = 'PinExpirationTime'), 5);
  UPDATE device_pin SET is_reserved = 0, pin_expire_datetime_utc = uf_now_millis() + _minutes * 60000
  WHERE org_id = _org_id AND device_id = _device_id AND is_reserved = 1;
  IF ROW_COUNT() > 0 THEN
    SELECT pin, _minutes * 60 AS pin_expiration_time, is_reserved FROM device_pin WHERE device_id = _device_id;
  END IF;
END //

-- The device's properties are replaced by those of <Properties><Property Key=".." Value=".." IsPublic=".."/></Properties>.
CREATE OR REPLACE PROCEDURE usp_device_update_properties(IN _long_token VARCHAR(256), IN _properties_xml TEXT)
BEGIN
  DECLARE _device_id VARCHAR(36) DEFAULT (SELECT device_id FROM device WHERE long_token = _long_token LIMIT 1);
  DECLARE _count INT DEFAULT ExtractValue(_properties_xml, 'count(/Properties/Property)');
  DECLARE _i INT DEFAULT 1;
  DELETE FROM device_property WHERE device_id = _device_id;
  WHILE _device_id IS NOT NULL AND _i <= _count DO
    INSERT INTO device_property (device_property_id, device_id, device_property_key, device_property_value, is_public)
    VALUES (UUID(), _device_id, ExtractValue(_properties_xml, '/Properties/Property[$_i]/@Key'),
            ExtractValue(_properties_xml, '/Properties/Property[$_i]/@Value'),
            ExtractValue(_properties_xml, '/Properties/Property[$_i]/@IsPublic') IN ('1', 'true', 'True'));
    SET _i = _i + 1;
  END WHILE;
  SELECT * FROM device_detail WHERE device_id = _device_id;
END //

-- Moderators: people who may moderate sessions, with the token that the legacy pairing hands them.
CREATE OR REPLACE PROCEDURE usp_moderator_insert(IN _org_id VARCHAR(36), IN _email VARCHAR(256), IN _name VARCHAR(256))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO moderator (moderator_id, org_id, email, name) VALUES (_id, _org_id, _email, _name);
  SELECT _id;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_get_list(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'email'), '_', ''));
  SELECT moderator_id, name, email, is_paired, COUNT(*) OVER () AS total_records FROM moderator
  WHERE org_id = _org_id AND (_query IS NULL OR _query = '' OR email LIKE CONCAT('%', _query, '%') OR name LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN name WHEN 'ispaired' THEN is_paired ELSE email END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN name WHEN 'ispaired' THEN is_paired ELSE email END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_get_by_email(IN _org_id VARCHAR(36), IN _email VARCHAR(256))
BEGIN
  SELECT moderator_id, moderator_token, email, name FROM moderator WHERE org_id = _org_id AND email = _email;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_get_by_token(IN _org_id VARCHAR(36), IN _token VARCHAR(256))
BEGIN
  SELECT moderator_id, moderator_token, email, name FROM moderator WHERE org_id = _org_id AND moderator_token = _token;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_assign_token(IN _org_id VARCHAR(36), IN _moderator_id VARCHAR(36), IN _token VARCHAR(256))
BEGIN
  UPDATE moderator SET moderator_token = _token, is_paired = 1 WHERE org_id = _org_id AND moderator_id = _moderator_id;
  SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE usp_moderator_valid_by_email(IN _org_id VARCHAR(36), IN _email VARCHAR(256))
BEGIN
  SELECT COUNT(*) FROM moderator WHERE org_id = _org_id AND email = _email;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_valid_by_id(IN _org_id VARCHAR(36), IN _moderator_id VARCHAR(36))
BEGIN
  SELECT COUNT(*) FROM moderator WHERE org_id = _org_id AND moderator_id = _moderator_id;
END //

CREATE OR REPLACE PROCEDURE usp_moderator_delete(IN _org_id VARCHAR(36), IN _email VARCHAR(256))
BEGIN
  DELETE FROM moderator WHERE org_id = _org_id AND email = _email;
  SELECT ROW_COUNT();
END //

-- The org's administrators: the users whose roles may change moderators.
CREATE OR REPLACE PROCEDURE usp_role_get_admin_users(IN _org_id VARCHAR(36))
BEGIN
  SELECT DISTINCT u.user_id AS id, u.user_id, u.email, u.user_name, u.org_id
  FROM user u JOIN user_role ur ON ur.user_Id = u.user_id JOIN role_permission rp ON rp.role_id = ur.role_Id
    JOIN permission p ON p.permission_id = rp.permission_id
  WHERE u.org_id = _org_id AND p.permission_key_name = 'ModeratorManagement' AND rp.level_id >= 2;
END //

-- Meetings and the devices in them; a device is in one meeting at a time.
CREATE OR REPLACE PROCEDURE usp_meeting_get_detail(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64))
BEGIN
  SELECT meeting_id, timestamp, meeting_status_id FROM meeting WHERE org_id = _org_id AND meeting_id = _meeting_id;
END //

CREATE OR REPLACE PROCEDURE usp_meeting_get_detail_by_long_token(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  SELECT m.meeting_id, m.timestamp, m.meeting_status_id
  FROM meeting m JOIN meeting_device md ON md.org_id = m.org_id AND md.meeting_id = m.meeting_id
    JOIN device d ON d.device_id = md.device_id
  WHERE m.org_id = _org_id AND d.long_token = _long_token;
END //

CREATE OR REPLACE PROCEDURE usp_meeting_get_devices(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64))
BEGIN
  SELECT device_id FROM meeting_device WHERE org_id = _org_id AND meeting_id = _meeting_id;
END //

CREATE OR REPLACE PROCEDURE usp_meeting_add(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64), IN _meeting_status_id INT)
BEGIN
  INSERT IGNORE INTO meeting (meeting_id, org_id, timestamp, meeting_status_id) VALUES (_meeting_id, _org_id, uf_now_millis(), _meeting_status_id);
  SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE usp_meeting_delete(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64))
BEGIN
  DELETE FROM meeting_device WHERE org_id = _org_id AND meeting_id = _meeting_id;
  DELETE FROM meeting WHERE org_id = _org_id AND meeting_id = _meeting_id;
  SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE usp_meeting_add_device(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64), IN _token VARCHAR(256))
BEGIN
  DECLARE _device_id VARCHAR(36) DEFAULT (SELECT device_id FROM device WHERE org_id = _org_id AND long_token = _token LIMIT 1);
  DELETE FROM meeting_device WHERE org_id = _org_id AND device_id = _device_id;
  INSERT INTO meeting_device (org_id, meeting_id, device_id)
  SELECT _org_id, _meeting_id, _device_id FROM meeting WHERE _device_id IS NOT NULL AND org_id = _org_id AND meeting_id = _meeting_id;
  SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE usp_meeting_delete_device(IN _org_id VARCHAR(36), IN _meeting_id VARCHAR(64), IN _token VARCHAR(256))
BEGIN
  DELETE md FROM meeting_device md JOIN device d ON d.device_id = md.device_id
  WHERE md.org_id = _org_id AND md.meeting_id = _meeting_id AND d.long_token = _token;
  SELECT ROW_COUNT();
END //

-- The notifications in the language, else in English.
CREATE OR REPLACE PROCEDURE usp_notifications_get_list_by_active(IN _lang VARCHAR(16), IN _active TINYINT(1))
BEGIN
  DECLARE _in VARCHAR(16) DEFAULT IF(EXISTS (SELECT 1 FROM notification WHERE lang = _lang), _lang, 'en');
  SELECT notification_id, start_date_time, end_date_time, text, lang, type, active FROM notification
  WHERE lang = _in AND active = _active ORDER BY start_date_time;
END //

-- The health check writes the instance's time and reads it back.
CREATE OR REPLACE PROCEDURE usp_health_check_db_write(IN _instance VARCHAR(256))
BEGIN
  INSERT INTO health_check (instance, last_write_datetime) VALUES (_instance, uf_now_millis())
    ON DUPLICATE KEY UPDATE last_write_datetime = VALUES(last_write_datetime);
  SELECT instance, FROM_UNIXTIME(last_write_datetime / 1000) AS last_check, NOW() AS current_check, 'DB Write OK' AS message
  FROM health_check WHERE instance = _instance;
END //

CREATE OR REPLACE PROCEDURE usp_health_check_db_read(IN _instance VARCHAR(256))
BEGIN
  SELECT _instance AS instance, FROM_UNIXTIME(MAX(last_write_datetime) / 1000) AS last_check, NOW() AS current_check,
         IF(COUNT(*) > 0, 'DB Read OK', 'DB Read Error') AS message
  FROM health_check WHERE instance = _instance;
END //

-- Default modules, installed from a manifest. The version parts that the module table does not keep are taken and left.
CREATE OR REPLACE PROCEDURE usp_default_module_insert(IN _org_id VARCHAR(36), IN _module_id VARCHAR(36), IN _alrovel_module_id VARCHAR(64),
  IN _version VARCHAR(64), IN _is_core TINYINT(1), IN _min_version_major INT, IN _min_version_minor INT, IN _min_version_build INT,
  IN _min_version_revision INT, IN _min_version_maj_revision INT, IN _min_version_min_revision INT, IN _module_version_major INT,
  IN _module_version_minor INT, IN _module_version_build INT, IN _module_version_revision INT, IN _module_version_maj_revision INT,
  IN _module_version_min_revision INT, IN _manifest_url VARCHAR(1024), IN _entry_point VARCHAR(512), IN _type VARCHAR(64),
  IN _hash VARCHAR(256), IN _approved TINYINT(1), IN _manifest_id VARCHAR(36), IN _is_client_module TINYINT(1))
BEGIN
  INSERT INTO module (module_id, org_id, alrovel_module_id, manifest_id, version, is_core, is_client_module, approved, type, entry_point,
    manifest_url, hash, min_version_major, min_version_minor, min_version_build, min_version_revision, module_version_major,
    module_version_minor, module_version_build, module_version_revision)
  VALUES (_module_id, NULL, _alrovel_module_id, _manifest_id, _version, _is_core, _is_client_module, _approved, _type, _entry_point,
    _manifest_url, _hash, _min_version_major, _min_version_minor, _min_version_build, _min_version_revision, _module_version_major,
    _module_version_minor, _module_version_build, _module_version_revision);
  SELECT module_id, alrovel_module_id, version, is_core, is_client_module, entry_point, type, manifest_url, hash, approved,
         min_version_major, min_version_minor, min_version_build, min_version_revision, module_version_major, module_version_minor,
         module_version_build, module_version_revision, 1 AS is_default_module
  FROM module WHERE module_id = _module_id;
END //

CREATE OR REPLACE PROCEDURE usp_default_module_get_details(IN _alrovel_module_id VARCHAR(64), IN _version VARCHAR(64))
BEGIN
  SELECT module_id, alrovel_module_id, version, is_core, is_client_module, 1 AS already_installed, 1 AS is_default_module
  FROM module WHERE org_id IS NULL AND alrovel_module_id = _alrovel_module_id AND version = _version;
END //

CREATE OR REPLACE PROCEDURE usp_default_module_property_insert(IN _org_id VARCHAR(36), IN _module_id VARCHAR(36), IN _version VARCHAR(64),
  IN _property_key_name VARCHAR(256), IN _property_default_value TEXT, IN _data_type_id INT, IN _property_select_options TEXT,
  IN _property_alrovel_type VARCHAR(64), IN _property_regex VARCHAR(1024), IN _property_allow_empty TINYINT(1), IN _credentials_module_id VARCHAR(36))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO module_property (property_id, module_id, property_key_name, data_type_id, property_default_value, property_regex,
    property_allow_empty, property_select_options, property_alrovel_type, credentials_module_id)
  VALUES (_id, _module_id, _property_key_name, _data_type_id, _property_default_value, _property_regex, _property_allow_empty,
    _property_select_options, _property_alrovel_type, _credentials_module_id);
  SELECT property_id, module_id, _version AS version, property_key_name, property_default_value, data_type_id, property_select_options,
         property_alrovel_type, property_regex, property_allow_empty, credentials_module_id
  FROM module_property WHERE property_id = _id;
END //

CREATE OR REPLACE PROCEDURE usp_default_module_string_insert(IN _org_id VARCHAR(36), IN _module_id VARCHAR(36), IN _language VARCHAR(16),
  IN _type VARCHAR(64), IN _text TEXT)
BEGIN
  INSERT INTO strings (owner_id, string_type, language, string_index, value) VALUES (_module_id, _type, _language, 0, _text)
    ON DUPLICATE KEY UPDATE value = _text;
  SELECT 1;
END //

CREATE OR REPLACE PROCEDURE usp_default_module_property_string_insert(IN _property_id VARCHAR(36), IN _language VARCHAR(16), IN _type VARCHAR(64),
  IN _text TEXT, IN _index INT)
BEGIN
  INSERT INTO strings (owner_id, string_type, language, string_index, value) VALUES (_property_id, _type, _language, IFNULL(_index, 0), _text)
    ON DUPLICATE KEY UPDATE value = _text;
  SELECT 1;
END //

-- The listed default modules (<Modules><Module module_id=".." is_client_module=".."/></Modules>) join the default list in
-- place of the other versions of the same modules.
CREATE OR REPLACE PROCEDURE usp_default_module_config_bulk(IN _modules_xml TEXT)
BEGIN
  DECLARE _count INT DEFAULT ExtractValue(_modules_xml, 'count(/Modules/Module)');
  DECLARE _i INT DEFAULT 1;
  DECLARE _id VARCHAR(36);
  CREATE OR REPLACE TEMPORARY TABLE _listed (module_id VARCHAR(36) PRIMARY KEY, alrovel_module_id VARCHAR(64), is_client_module TINYINT(1));
  WHILE _i <= _count DO
    SET _id = ExtractValue(_modules_xml, '/Modules/Module[$_i]/@module_id');
    UPDATE module SET is_client_module = ExtractValue(_modules_xml, '/Modules/Module[$_i]/@is_client_module') = '1'
    WHERE module_id = _id AND org_id IS NULL;
    INSERT IGNORE INTO _listed SELECT module_id, alrovel_module_id, is_client_module FROM module WHERE module_id = _id AND org_id IS NULL;
    SET _i = _i + 1;
  END WHILE;
  UPDATE module m JOIN _listed x ON x.alrovel_module_id = m.alrovel_module_id AND x.is_client_module = m.is_client_module
  SET m.is_default = (m.module_id = x.module_id) WHERE m.org_id IS NULL;
  SELECT module_id FROM _listed;
  DROP TEMPORARY TABLE _listed;
END //

DELIMITER ;
