-- Devices, pairing and the device runtime: the procedures that MySqlDataAccess calls for the device list, the
-- one-time pairing tokens, hub and client pairing, the devices' configuration, profile, org units and logs.
-- A device follows the configuration (version) of its node, or of the nearest ancestor that has one; a device
-- without a node follows the root node of its kind (hub or client). A property's value is the device's own, else
-- the nearest node's, else the module's default.
DELIMITER //

CREATE OR REPLACE FUNCTION uf_now_millis() RETURNS BIGINT NOT DETERMINISTIC
  RETURN FLOOR(UNIX_TIMESTAMP(NOW(3)) * 1000) //

CREATE OR REPLACE FUNCTION uf_config_start_node(_org_id VARCHAR(36), _node_id VARCHAR(36), _is_hub INT) RETURNS VARCHAR(36) READS SQL DATA
  RETURN IFNULL(_node_id, (SELECT node_id FROM node WHERE org_id = _org_id AND parent_id IS NULL AND is_hub = _is_hub ORDER BY node_name LIMIT 1)) //

CREATE OR REPLACE FUNCTION uf_config_version_id(_node_id VARCHAR(36)) RETURNS VARCHAR(36) READS SQL DATA
BEGIN
  DECLARE _version VARCHAR(36);
  WHILE _node_id IS NOT NULL AND _version IS NULL DO
    SET _version = (SELECT version_id FROM node WHERE node_id = _node_id);
    SET _node_id = (SELECT parent_id FROM node WHERE node_id = _node_id);
  END WHILE;
  RETURN _version;
END //

-- The value row that sets the property: the device's own, else the nearest node's from _node_id up.
CREATE OR REPLACE FUNCTION uf_config_value_id(_property_id VARCHAR(36), _device_id VARCHAR(36), _node_id VARCHAR(36)) RETURNS VARCHAR(36) READS SQL DATA
BEGIN
  DECLARE _id VARCHAR(36);
  SET _id = (SELECT property_value_id FROM module_property_value WHERE property_id = _property_id AND owner_id = _device_id AND is_device = 1);
  WHILE _id IS NULL AND _node_id IS NOT NULL DO
    SET _id = (SELECT property_value_id FROM module_property_value WHERE property_id = _property_id AND owner_id = _node_id AND is_device = 0);
    SET _node_id = (SELECT parent_id FROM node WHERE node_id = _node_id);
  END WHILE;
  RETURN _id;
END //

-- The node mapped to an org unit (a distinguished name) for hubs or clients.
CREATE OR REPLACE FUNCTION uf_orgunit_node(_org_id VARCHAR(36), _orgunit_name VARCHAR(1024), _is_hub INT) RETURNS VARCHAR(36) READS SQL DATA
  RETURN (SELECT o.node_id FROM orgunit o JOIN node n ON n.node_id = o.node_id
          WHERE n.org_id = _org_id AND n.is_hub = _is_hub AND o.orgunit_name = _orgunit_name LIMIT 1) //

-- A new six-digit pairing code that no device of the org waits with.
CREATE OR REPLACE FUNCTION uf_device_new_short_code(_org_id VARCHAR(36)) RETURNS VARCHAR(32) NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE _code VARCHAR(32);
  REPEAT
    SET _code = LPAD(CONV(HEX(RANDOM_BYTES(4)), 16, 10) MOD 1000000, 6, '0');
  UNTIL NOT EXISTS (SELECT 1 FROM device WHERE org_id = _org_id AND short_code = _code AND is_paired = 0) END REPEAT;
  RETURN _code;
END //

DELIMITER ;

-- A device with its node, configuration and PIN, as the Device rows of the procedures below carry it.
CREATE OR REPLACE VIEW device_detail AS
SELECT d.device_id, d.org_id, d.node_id, d.ou_id, d.fqdn, d.machine_name, d.friendly_name, d.long_token, d.is_paired,
       d.last_checkin_utc, d.expire_datetime_utc, d.short_code, d.is_hub, d.owner, d.is_enabled, d.found_in_ad,
       d.orgunit_name, n.node_name, v.version_id AS version, v.version_name, p.pin
FROM device d LEFT JOIN node n ON n.node_id = d.node_id
  LEFT JOIN version v ON v.version_id = uf_config_version_id(uf_config_start_node(d.org_id, d.node_id, d.is_hub))
  LEFT JOIN device_pin p ON p.device_id = d.device_id;

DELIMITER //

-- Device list. _unassigned = 0 leaves out the devices that are in no node; _is_hub NULL lists both kinds.
CREATE OR REPLACE PROCEDURE usp_device_get_list(IN _org_id VARCHAR(36), IN _unassigned TINYINT(1), IN _order_by_column VARCHAR(64),
  IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT, IN _is_hub INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'friendly_name'), '_', ''));
  SELECT d.*, COUNT(*) OVER () AS total_records FROM device_detail d
  WHERE d.org_id = _org_id AND (_is_hub IS NULL OR d.is_hub = _is_hub) AND (IFNULL(_unassigned, 1) OR d.node_id IS NOT NULL)
    AND (_query IS NULL OR _query = '' OR d.device_id = _query OR d.fqdn LIKE CONCAT('%', _query, '%')
         OR d.friendly_name LIKE CONCAT('%', _query, '%') OR d.owner LIKE CONCAT('%', _query, '%') OR d.node_name LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) AND _sort = 'lastcheckinutc' THEN d.last_checkin_utc END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) AND _sort = 'lastcheckinutc' THEN d.last_checkin_utc END DESC,
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'fqdn' THEN d.fqdn WHEN 'owner' THEN d.owner WHEN 'nodename' THEN d.node_name ELSE d.friendly_name END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'fqdn' THEN d.fqdn WHEN 'owner' THEN d.owner WHEN 'nodename' THEN d.node_name ELSE d.friendly_name END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_device_get_by_device_id(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  SELECT * FROM device_detail WHERE org_id = _org_id AND device_id = _device_id;
END //

CREATE OR REPLACE PROCEDURE usp_device_get_by_long_token(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  SELECT * FROM device_detail WHERE org_id = _org_id AND long_token = _long_token;
END //

-- A paired device comes before one that waits for its pairing.
CREATE OR REPLACE PROCEDURE usp_device_get_by_fqdn(IN _org_id VARCHAR(36), IN _fqdn VARCHAR(256))
BEGIN
  SELECT * FROM device_detail WHERE org_id = _org_id AND fqdn = _fqdn ORDER BY is_paired DESC, last_checkin_utc DESC LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE usp_device_set_is_enabled(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36), IN _is_enabled TINYINT(1))
BEGIN
  UPDATE device SET is_enabled = _is_enabled WHERE org_id = _org_id AND device_id = _device_id;
  SELECT * FROM device_detail WHERE org_id = _org_id AND device_id = _device_id;
END //

-- Returns the deleted device (no row when the org has no such device).
CREATE OR REPLACE PROCEDURE usp_device_delete(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE _deleted AS SELECT * FROM device_detail WHERE org_id = _org_id AND device_id = _device_id;
  IF EXISTS (SELECT 1 FROM _deleted) THEN
    DELETE FROM device_pin WHERE device_id = _device_id;
    DELETE FROM device_property WHERE device_id = _device_id;
    DELETE FROM module_property_value WHERE owner_id = _device_id AND is_device = 1;
    DELETE FROM metadata_value WHERE device_id = _device_id;
    DELETE FROM meeting_device WHERE device_id = _device_id;
    DELETE FROM device WHERE device_id = _device_id;
  END IF;
  SELECT * FROM _deleted;
  DROP TEMPORARY TABLE _deleted;
END //

CREATE OR REPLACE PROCEDURE usp_device_get_properties(IN _device_id VARCHAR(36), IN _only_public TINYINT(1))
BEGIN
  SELECT device_property_id, device_id, device_property_key, device_property_value, is_public
  FROM device_property WHERE device_id = _device_id AND (NOT IFNULL(_only_public, 1) OR is_public = 1);
END //

-- The device's configuration; is_inherit: it comes from above the device's own node.
CREATE OR REPLACE PROCEDURE usp_device_get_version(IN _device_id VARCHAR(36))
BEGIN
  SELECT v.version_id, v.version_name, v.is_hub, 1 AS in_use, n.version_id IS NULL AS is_inherit
  FROM device d LEFT JOIN node n ON n.node_id = d.node_id
    JOIN version v ON v.version_id = uf_config_version_id(uf_config_start_node(d.org_id, d.node_id, d.is_hub))
  WHERE d.device_id = _device_id;
END //

CREATE OR REPLACE PROCEDURE usp_update_last_check_in_device(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  UPDATE device SET last_checkin_utc = uf_now_millis() WHERE org_id = _org_id AND long_token = _long_token;
  SELECT 1;
END //

-- One-time pairing tokens. Each pairs one device before it expires.
CREATE OR REPLACE PROCEDURE usp_otp_token_create(IN _org_id VARCHAR(36), IN _otp_token VARCHAR(256), IN _validity_hours INT)
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO otp_token (otp_token_id, otp, org_id, expire_datetime_utc)
  VALUES (_id, _otp_token, _org_id, uf_now_millis() + _validity_hours * 3600000);
  SELECT _id;
END //

CREATE OR REPLACE PROCEDURE usp_otp_token_get_all(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _by_otp TINYINT(1) DEFAULT LOWER(IFNULL(_order_by_column, '')) = 'otp';
  SELECT otp, org_id, expire_datetime_utc, COUNT(*) OVER () AS total_records FROM otp_token
  WHERE org_id = _org_id AND (_query IS NULL OR _query = '' OR otp LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN IF(_by_otp, otp, LPAD(expire_datetime_utc, 20, '0')) END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN IF(_by_otp, otp, LPAD(expire_datetime_utc, 20, '0')) END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_otp_token_delete(IN _org_id VARCHAR(36), IN _otp_token VARCHAR(256))
BEGIN
  DECLARE _n INT;
  DELETE FROM otp_token WHERE org_id = _org_id AND otp = _otp_token;
  SET _n = ROW_COUNT();
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_otp_token_verify(IN _org_id VARCHAR(36), IN _otp_token VARCHAR(256))
BEGIN
  SELECT COUNT(*) FROM otp_token WHERE org_id = _org_id AND otp = _otp_token AND expire_datetime_utc > uf_now_millis();
END //

-- Spends the token on a new paired device; returns the device's id, NULL when the token is not (or no longer) valid.
CREATE OR REPLACE PROCEDURE usp_otp_device_pair(IN _org_id VARCHAR(36), IN _otp_token VARCHAR(256), IN _long_token VARCHAR(256),
  IN _fqdn VARCHAR(256), IN _friendly_name VARCHAR(256), IN _email VARCHAR(256), IN _is_hub INT)
BEGIN
  DECLARE _id VARCHAR(36);
  DELETE FROM otp_token WHERE org_id = _org_id AND otp = _otp_token AND expire_datetime_utc > uf_now_millis() LIMIT 1;
  IF ROW_COUNT() > 0 THEN
    SET _id = UUID();
    INSERT INTO device (device_id, org_id, fqdn, friendly_name, long_token, is_paired, is_hub, owner)
    VALUES (_id, _org_id, _fqdn, _friendly_name, _long_token, 1, _is_hub, _email);
  END IF;
  SELECT _id;
END //

-- Hub pairing by short code: the admin's entry registers the hub under its code with a long token; the hub is
-- paired once it collects the token.
CREATE OR REPLACE PROCEDURE usp_device_get_unpaired_by_short_code(IN _org_id VARCHAR(36), IN _short_code VARCHAR(32))
BEGIN
  SELECT * FROM device_detail WHERE org_id = _org_id AND short_code = _short_code AND is_hub = 1 AND is_paired = 0;
END //

CREATE OR REPLACE PROCEDURE usp_device_hub_insert(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256), IN _short_code VARCHAR(32))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO device (device_id, org_id, long_token, short_code, is_hub, is_paired) VALUES (_id, _org_id, _long_token, _short_code, 1, 0);
  SELECT * FROM device_detail WHERE device_id = _id;
END //

-- Client pairing by e-mail: the request inserts the waiting client with a new code; redeeming the code before it
-- expires pairs it.
CREATE OR REPLACE PROCEDURE usp_pairing_code_get_by_friendly_name_and_email(IN _org_id VARCHAR(36), IN _friendly_name VARCHAR(256), IN _email VARCHAR(256))
BEGIN
  SELECT * FROM device_detail WHERE org_id = _org_id AND friendly_name = _friendly_name AND owner = _email AND is_hub = 0 AND is_paired = 0
  ORDER BY expire_datetime_utc DESC LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE usp_device_insert(IN _org_id VARCHAR(36), IN _fqdn VARCHAR(256), IN _friendly_name VARCHAR(256),
  IN _long_token VARCHAR(256), IN _expire_datetime_utc BIGINT, IN _is_hub INT, IN _owner VARCHAR(256))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO device (device_id, org_id, fqdn, friendly_name, long_token, short_code, expire_datetime_utc, is_hub, is_paired, owner)
  VALUES (_id, _org_id, _fqdn, _friendly_name, _long_token, uf_device_new_short_code(_org_id), _expire_datetime_utc, _is_hub, 0, _owner);
  SELECT * FROM device_detail WHERE device_id = _id;
END //

CREATE OR REPLACE PROCEDURE usp_device_pair(IN _org_id VARCHAR(36), IN _short_code VARCHAR(32))
BEGIN
  DECLARE _id VARCHAR(36);
  SET _id = (SELECT device_id FROM device WHERE org_id = _org_id AND short_code = _short_code AND is_paired = 0
             AND (expire_datetime_utc IS NULL OR expire_datetime_utc > uf_now_millis()) LIMIT 1);
  UPDATE device SET is_paired = 1 WHERE device_id = _id;
  SELECT * FROM device_detail WHERE device_id = _id;
END //

-- The device runtime: modules and property values of the configuration that a device, or an org unit's node,
-- follows.
CREATE OR REPLACE PROCEDURE usp_config_module_list(IN _org_id VARCHAR(36), IN _version_id VARCHAR(36))
BEGIN
  SELECT m.module_id, m.alrovel_module_id, m.org_id, m.manifest_id, m.version, s.value AS module_name, m.is_core,
         m.min_version_major, m.min_version_minor, m.min_version_build, m.min_version_revision, m.module_version_major,
         m.module_version_minor, m.module_version_build, m.module_version_revision, m.manifest_url, m.entry_point, m.hash,
         m.type, v.version_id, v.version_name
  FROM version v JOIN version_module vm ON vm.version_id = v.version_id JOIN module m ON m.module_id = vm.module_id
    LEFT JOIN strings s ON s.owner_id = m.module_id AND s.string_type = 'name' AND s.language = 'en' AND s.string_index = 0
  WHERE v.version_id = _version_id AND v.org_id = _org_id;
END //

CREATE OR REPLACE PROCEDURE usp_config_property_list(IN _version_id VARCHAR(36), IN _device_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  SELECT m.module_id, m.alrovel_module_id, mp.property_key_name AS property_name,
         IF(pv.property_value_id IS NULL, mp.property_default_value, pv.property_value) AS property_value,
         pv.last_user_update, mp.credentials_module_id
  FROM version_module vm JOIN module m ON m.module_id = vm.module_id JOIN module_property mp ON mp.module_id = m.module_id
    LEFT JOIN module_property_value pv ON pv.property_value_id = uf_config_value_id(mp.property_id, _device_id, _node_id)
  WHERE vm.version_id = _version_id;
END //

CREATE OR REPLACE PROCEDURE usp_module_get_by_orgunit(IN _org_id VARCHAR(36), IN _orgunit_name VARCHAR(1024), IN _is_hub INT)
BEGIN
  CALL usp_config_module_list(_org_id, uf_config_version_id(uf_orgunit_node(_org_id, _orgunit_name, _is_hub)));
END //

CREATE OR REPLACE PROCEDURE usp_module_get_list_by_long_token(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  DECLARE _node VARCHAR(36);
  SET _node = (SELECT uf_config_start_node(org_id, node_id, is_hub) FROM device WHERE org_id = _org_id AND long_token = _long_token LIMIT 1);
  CALL usp_config_module_list(_org_id, uf_config_version_id(_node));
END //

CREATE OR REPLACE PROCEDURE usp_module_get_list_by_configuration_id(IN _org_id VARCHAR(36), IN _configuration_id VARCHAR(36))
BEGIN
  CALL usp_config_module_list(_org_id, _configuration_id);
END //

CREATE OR REPLACE PROCEDURE usp_module_properties_get_by_orgunit(IN _org_id VARCHAR(36), IN _orgunit_name VARCHAR(1024), IN _is_hub INT)
BEGIN
  DECLARE _node VARCHAR(36);
  SET _node = uf_orgunit_node(_org_id, _orgunit_name, _is_hub);
  CALL usp_config_property_list(uf_config_version_id(_node), NULL, _node);
END //

CREATE OR REPLACE PROCEDURE usp_module_properties_get_by_long_token(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256))
BEGIN
  DECLARE _device VARCHAR(36);
  DECLARE _node VARCHAR(36);
  SELECT device_id, uf_config_start_node(org_id, node_id, is_hub) INTO _device, _node
  FROM device WHERE org_id = _org_id AND long_token = _long_token LIMIT 1;
  CALL usp_config_property_list(uf_config_version_id(_node), _device, _node);
END //

-- When the configuration that the org unit's node (else the device) follows last changed.
CREATE OR REPLACE PROCEDURE usp_config_get_last_update_datetime(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256),
  IN _orgunit_name VARCHAR(1024), IN _is_hub INT)
BEGIN
  DECLARE _node VARCHAR(36);
  SET _node = IFNULL(uf_orgunit_node(_org_id, _orgunit_name, _is_hub),
                     (SELECT uf_config_start_node(org_id, node_id, is_hub) FROM device WHERE org_id = _org_id AND long_token = _long_token LIMIT 1));
  SELECT last_update_datetime FROM version WHERE version_id = uf_config_version_id(_node);
END //

-- The org units a device reports: the list as it came, which is also the org unit that picks its configuration.
CREATE OR REPLACE PROCEDURE usp_device_update_ous(IN _org_id VARCHAR(36), IN _long_token VARCHAR(256), IN _ous TEXT)
BEGIN
  DECLARE _n INT;
  SET _n = (SELECT COUNT(*) FROM device WHERE org_id = _org_id AND long_token = _long_token);
  UPDATE device SET ous = _ous, orgunit_name = _ous WHERE org_id = _org_id AND long_token = _long_token;
  SELECT _n;
END //

-- The tokens of the paired, enabled clients that the e-mail's user owns.
CREATE OR REPLACE PROCEDURE usp_tokens_get_by_email(IN _org_id VARCHAR(36), IN _email VARCHAR(256))
BEGIN
  SELECT long_token FROM device WHERE org_id = _org_id AND owner = _email AND is_hub = 0 AND is_paired = 1 AND is_enabled = 1;
END //

-- The devices' logs; level holds the severity.
CREATE OR REPLACE PROCEDURE usp_logging_insert(IN _org_id VARCHAR(36), IN _fqdn VARCHAR(256), IN _severity INT, IN _source VARCHAR(256),
  IN _time_stamp BIGINT, IN _message TEXT)
BEGIN
  INSERT INTO logging (org_id, fqdn, timestamp, level, source, message) VALUES (_org_id, _fqdn, _time_stamp, _severity, _source, _message);
  SELECT 1;
END //

CREATE OR REPLACE PROCEDURE usp_logging_get_list(IN _org_id VARCHAR(36), IN _start BIGINT, IN _end BIGINT, IN _order_by_column VARCHAR(64),
  IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'time_stamp'), '_', ''));
  SELECT fqdn, CAST(level AS INT) AS severity, source, timestamp AS time_stamp, message, COUNT(*) OVER () AS total_records
  FROM logging
  WHERE org_id = _org_id AND timestamp BETWEEN _start AND _end
    AND (_query IS NULL OR _query = '' OR fqdn LIKE CONCAT('%', _query, '%') OR source LIKE CONCAT('%', _query, '%')
         OR message LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 0) THEN CASE _sort WHEN 'fqdn' THEN fqdn WHEN 'source' THEN source WHEN 'severity' THEN LPAD(level, 11, '0') ELSE LPAD(timestamp, 20, '0') END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 0) THEN CASE _sort WHEN 'fqdn' THEN fqdn WHEN 'source' THEN source WHEN 'severity' THEN LPAD(level, 11, '0') ELSE LPAD(timestamp, 20, '0') END END DESC
  LIMIT _offset, _size;
END //

DELIMITER ;
