-- Organizations, roles and their permissions, directory (Active Directory) groups mapped to roles, and subscriptions:
-- the procedures MySqlDataAccess calls for them, with the parameter names it sends. A role grants each permission
-- at a level (role_permission.level_id: 0 none, 1 read, 2 write) and applies to the members of the group mapped to
-- it. A subscription is stored with its activation id before any org has it; an org activates it once.

CREATE TABLE IF NOT EXISTS subscription (
  subscription_id VARCHAR(36) NOT NULL PRIMARY KEY,
  activation_id VARCHAR(36) NOT NULL UNIQUE,
  org_id VARCHAR(36) NULL,
  is_active TINYINT(1) NOT NULL DEFAULT 0,
  is_managed TINYINT(1) NOT NULL DEFAULT 0,
  management_url VARCHAR(1024) NULL,
  management_blob TEXT NULL,
  sku_id VARCHAR(128) NULL,
  name VARCHAR(256) NULL,
  description VARCHAR(1024) NULL,
  subscription_type INT NOT NULL DEFAULT 0,
  quantity INT NOT NULL DEFAULT 0,
  activation_date BIGINT NULL,
  expiration_date BIGINT NOT NULL DEFAULT 0,
  termination_date BIGINT NOT NULL DEFAULT 0,
  is_renewal_enabled TINYINT(1) NOT NULL DEFAULT 0
);

DELIMITER //

-- Organizations. A user (id or e-mail) sees every org when one of the user's roles grants OrganizationManagement,
-- else the user's own; org_management_permission_level is that grant's level.
CREATE OR REPLACE PROCEDURE usp_org_get_list(IN _user_id VARCHAR(256), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'org_name'), '_', ''));
  DECLARE _level INT;
  SET _level = (SELECT IFNULL(MAX(rp.level_id), 0) FROM user u JOIN user_role ur ON ur.user_Id = u.user_id
                JOIN role_permission rp ON rp.role_id = ur.role_Id JOIN permission p ON p.permission_id = rp.permission_id
                WHERE (u.user_id = _user_id OR u.email = _user_id) AND p.permission_key_name = 'OrganizationManagement');
  SELECT o.org_id, o.org_name, o.org_description, o.creation_datetime, o.is_free_trial_available,
         _level AS org_management_permission_level, COUNT(*) OVER () AS total_records
  FROM org o
  WHERE (_level > 0 OR o.org_id IN (SELECT u.org_id FROM user u WHERE u.user_id = _user_id OR u.email = _user_id))
    AND (_query IS NULL OR _query = '' OR o.org_name LIKE CONCAT('%', _query, '%') OR o.org_description LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'creationdatetime' THEN LPAD(o.creation_datetime, 20, '0') ELSE o.org_name END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'creationdatetime' THEN LPAD(o.creation_datetime, 20, '0') ELSE o.org_name END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_org_get_details_by_name(IN _name VARCHAR(256))
BEGIN
  SELECT org_id, org_name, org_description, creation_datetime, is_free_trial_available FROM org WHERE org_name = _name;
END //

-- A new org with its two tree roots (hubs and clients) and the default org's server properties; its id, or NULL
-- when an org has the name.
CREATE OR REPLACE PROCEDURE usp_org_create(IN _id VARCHAR(36), IN _name VARCHAR(256), IN _description VARCHAR(1024),
  IN _is_free_trial_available TINYINT(1))
BEGIN
  IF EXISTS (SELECT 1 FROM org WHERE org_name = _name) THEN
    SELECT NULL;
  ELSE
    INSERT INTO org (org_id, org_name, org_description, creation_datetime, is_free_trial_available)
    VALUES (_id, _name, _description, FLOOR(UNIX_TIMESTAMP(NOW(3)) * 1000), IFNULL(_is_free_trial_available, 0));
    INSERT INTO node (node_id, org_id, parent_id, node_name, is_hub) VALUES (UUID(), _id, NULL, 'Hubs', 1), (UUID(), _id, NULL, 'Clients', 0);
    INSERT INTO server_property (org_id, server_property_key, server_property_value, data_type_id, server_property_name,
                                 server_property_description, server_property_select_options, server_property_unity_type,
                                 server_property_regex, server_property_allow_empty, server_property_read_only, is_setup)
    SELECT _id, server_property_key, server_property_value, data_type_id, server_property_name, server_property_description,
           server_property_select_options, server_property_unity_type, server_property_regex, server_property_allow_empty,
           server_property_read_only, is_setup
    FROM server_property WHERE org_id = (SELECT org_id FROM org WHERE is_default = 1 LIMIT 1);
    SELECT _id;
  END IF;
END //

-- Copies the default modules (org_id NULL, in the default list) with their properties and texts into the org; returns the copies.
CREATE OR REPLACE PROCEDURE usp_default_module_initial_set(IN _org_id VARCHAR(36))
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE _module_map (old_id VARCHAR(36), new_id VARCHAR(36));
  CREATE OR REPLACE TEMPORARY TABLE _property_map (old_id VARCHAR(36), new_id VARCHAR(36));
  INSERT INTO _module_map SELECT module_id, UUID() FROM module WHERE org_id IS NULL AND is_default = 1;
  INSERT INTO _property_map SELECT p.property_id, UUID() FROM module_property p JOIN _module_map m ON m.old_id = p.module_id;
  INSERT INTO module (module_id, org_id, alrovel_module_id, manifest_id, version, is_core, is_client_module, is_default, approved, type,
                      entry_point, manifest_url, hash, min_version_major, min_version_minor, min_version_build, min_version_revision,
                      module_version_major, module_version_minor, module_version_build, module_version_revision)
  SELECT m.new_id, _org_id, d.alrovel_module_id, d.manifest_id, d.version, d.is_core, d.is_client_module, 0, d.approved, d.type,
         d.entry_point, d.manifest_url, d.hash, d.min_version_major, d.min_version_minor, d.min_version_build, d.min_version_revision,
         d.module_version_major, d.module_version_minor, d.module_version_build, d.module_version_revision
  FROM module d JOIN _module_map m ON m.old_id = d.module_id;
  INSERT INTO module_property (property_id, module_id, property_key_name, data_type_id, property_default_value, property_regex,
                               property_allow_empty, property_select_options, property_alrovel_type, credentials_module_id)
  SELECT pm.new_id, mm.new_id, p.property_key_name, p.data_type_id, p.property_default_value, p.property_regex,
         p.property_allow_empty, p.property_select_options, p.property_alrovel_type, p.credentials_module_id
  FROM module_property p JOIN _property_map pm ON pm.old_id = p.property_id JOIN _module_map mm ON mm.old_id = p.module_id;
  UPDATE module_property p JOIN _property_map pm ON pm.new_id = p.property_id JOIN _module_map mm ON mm.old_id = p.credentials_module_id
  SET p.credentials_module_id = mm.new_id;
  INSERT INTO strings (owner_id, string_type, language, string_index, value)
  SELECT m.new_id, s.string_type, s.language, s.string_index, s.value FROM strings s JOIN _module_map m ON m.old_id = s.owner_id;
  INSERT INTO strings (owner_id, string_type, language, string_index, value)
  SELECT p.new_id, s.string_type, s.language, s.string_index, s.value FROM strings s JOIN _property_map p ON p.old_id = s.owner_id;
  SELECT mo.module_id, mo.alrovel_module_id, mo.version, mo.is_core, mo.is_client_module
  FROM module mo JOIN _module_map m ON m.new_id = mo.module_id;
  DROP TEMPORARY TABLE _module_map;
  DROP TEMPORARY TABLE _property_map;
END //

CREATE OR REPLACE PROCEDURE usp_org_update(IN _id VARCHAR(36), IN _name VARCHAR(256), IN _description VARCHAR(1024))
BEGIN
  DECLARE _n INT;
  UPDATE org SET org_name = IFNULL(_name, org_name), org_description = IFNULL(_description, org_description) WHERE org_id = _id;
  SET _n = (SELECT COUNT(*) FROM org WHERE org_id = _id);
  SELECT _n;
END //

-- Deletes the org (not the default one) with its users, roles, tree, configurations, modules, devices and the rest
-- of what it holds; its subscriptions stay, spent.
CREATE OR REPLACE PROCEDURE usp_org_delete(IN _id VARCHAR(36))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM org WHERE org_id = _id AND is_default = 0) THEN
    DELETE ur FROM user_role ur JOIN role r ON r.role_id = ur.role_Id WHERE r.org_id = _id;
    DELETE ur FROM user_role ur JOIN user u ON u.user_id = ur.user_Id WHERE u.org_id = _id;
    DELETE rp FROM role_permission rp JOIN role r ON r.role_id = rp.role_id WHERE r.org_id = _id;
    DELETE g FROM role_ad_group g JOIN role r ON r.role_id = g.role_id WHERE r.org_id = _id;
    DELETE v FROM module_property_value v JOIN node n ON n.node_id = v.owner_id WHERE n.org_id = _id AND v.is_device = 0;
    DELETE v FROM module_property_value v JOIN device d ON d.device_id = v.owner_id WHERE d.org_id = _id AND v.is_device = 1;
    DELETE o FROM orgunit o JOIN node n ON n.node_id = o.node_id WHERE n.org_id = _id;
    DELETE vm FROM version_module vm JOIN version v ON v.version_id = vm.version_id WHERE v.org_id = _id;
    DELETE s FROM strings s JOIN module_property p ON p.property_id = s.owner_id JOIN module m ON m.module_id = p.module_id WHERE m.org_id = _id;
    DELETE s FROM strings s JOIN module m ON m.module_id = s.owner_id WHERE m.org_id = _id;
    DELETE p FROM module_property p JOIN module m ON m.module_id = p.module_id WHERE m.org_id = _id;
    DELETE dp FROM device_property dp JOIN device d ON d.device_id = dp.device_id WHERE d.org_id = _id;
    DELETE mv FROM metadata_value mv JOIN metadata m ON m.metadata_id = mv.metadata_id WHERE m.org_id = _id;
    DELETE FROM role WHERE org_id = _id;
    DELETE FROM user WHERE org_id = _id;
    DELETE FROM node WHERE org_id = _id;
    DELETE FROM version WHERE org_id = _id;
    DELETE FROM module WHERE org_id = _id;
    DELETE FROM device_pin WHERE org_id = _id;
    DELETE FROM device WHERE org_id = _id;
    DELETE FROM server_property WHERE org_id = _id;
    DELETE FROM meeting_device WHERE org_id = _id;
    DELETE FROM meeting WHERE org_id = _id;
    DELETE FROM otp_token WHERE org_id = _id;
    DELETE FROM moderator WHERE org_id = _id;
    DELETE FROM metadata WHERE org_id = _id;
    DELETE FROM logging WHERE org_id = _id;
    DELETE FROM device_event WHERE org_id = _id;
    DELETE FROM device_metadata WHERE org_id = _id;
    DELETE FROM org WHERE org_id = _id;
    SET _n = ROW_COUNT();
  END IF;
  SELECT _n;
END //

-- Roles, with the group mapped to each.
CREATE OR REPLACE PROCEDURE usp_role_get_list(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT, IN _language VARCHAR(16))
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'role_name'), '_', ''));
  SELECT r.role_id AS id, r.role_name AS name, r.role_id, r.role_name, r.role_key, r.org_id, g.group_name, COUNT(*) OVER () AS total_records
  FROM role r LEFT JOIN role_ad_group g ON g.role_id = r.role_id
  WHERE r.org_id = _org_id
    AND (_query IS NULL OR _query = '' OR r.role_name LIKE CONCAT('%', _query, '%') OR g.group_name LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'groupname' THEN g.group_name ELSE r.role_name END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'groupname' THEN g.group_name ELSE r.role_name END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_role_get_details(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  SELECT r.role_id AS id, r.role_name AS name, r.role_id, r.role_name, r.role_key, r.org_id, g.group_name
  FROM role r LEFT JOIN role_ad_group g ON g.role_id = r.role_id WHERE r.org_id = _org_id AND r.role_id = _role_id;
END //

-- 1 when added, 0 when the org has a role of that name.
CREATE OR REPLACE PROCEDURE usp_role_insert(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _role_name VARCHAR(256))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM role WHERE org_id = _org_id AND role_name = _role_name) THEN
    INSERT INTO role (role_id, org_id, role_key, role_name) VALUES (_role_id, _org_id, _role_name, _role_name);
    SET _n = 1;
  END IF;
  SELECT _n;
END //

-- Renames the role (NULL keeps the name, another role's name is refused); 1 when the role is there.
CREATE OR REPLACE PROCEDURE usp_role_update(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _role_name VARCHAR(256))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM role WHERE org_id = _org_id AND role_name = _role_name AND role_id <> _role_id) THEN
    UPDATE role SET role_name = IFNULL(_role_name, role_name) WHERE org_id = _org_id AND role_id = _role_id;
    SET _n = (SELECT COUNT(*) FROM role WHERE org_id = _org_id AND role_id = _role_id);
  END IF;
  SELECT _n;
END //

-- Sets the role's level of each listed permission (<Permissions><Permission key=".." level_id=".."/></Permissions>);
-- returns how many were set.
CREATE OR REPLACE PROCEDURE usp_role_update_permissions(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36), IN _permissions_xml TEXT)
BEGIN
  DECLARE _i INT DEFAULT 1;
  DECLARE _count INT DEFAULT IFNULL(ExtractValue(_permissions_xml, 'count(/Permissions/Permission)'), 0);
  DECLARE _n INT DEFAULT 0;
  DECLARE _key VARCHAR(128);
  DECLARE _level INT;
  WHILE _i <= _count AND EXISTS (SELECT 1 FROM role WHERE org_id = _org_id AND role_id = _role_id) DO
    SET _key = ExtractValue(_permissions_xml, '/Permissions/Permission[$_i]/@key');
    SET _level = ExtractValue(_permissions_xml, '/Permissions/Permission[$_i]/@level_id');
    IF EXISTS (SELECT 1 FROM permission WHERE permission_key_name = _key) THEN
      INSERT INTO role_permission (role_id, permission_id, level_id)
      SELECT _role_id, permission_id, _level FROM permission WHERE permission_key_name = _key
      ON DUPLICATE KEY UPDATE level_id = _level;
      SET _n = _n + 1;
    END IF;
    SET _i = _i + 1;
  END WHILE;
  SELECT _n;
END //

-- Deletes the role with its permissions and group; 0 while users have it.
CREATE OR REPLACE PROCEDURE usp_role_delete(IN _org_id VARCHAR(36), IN _role_id VARCHAR(36))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM user_role WHERE role_Id = _role_id) THEN
    DELETE FROM role WHERE org_id = _org_id AND role_id = _role_id;
    SET _n = ROW_COUNT();
    DELETE FROM role_permission WHERE _n > 0 AND role_id = _role_id;
    DELETE FROM role_ad_group WHERE _n > 0 AND role_id = _role_id;
  END IF;
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_permission_get_list(IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1), IN _query VARCHAR(256),
  IN _current_page INT, IN _page_size INT, IN _language VARCHAR(16))
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'key'), '_', ''));
  SELECT permission_id AS id, permission_key_name AS `key`, permission_name AS name, 0 AS level_id, COUNT(*) OVER () AS total_records
  FROM permission
  WHERE _query IS NULL OR _query = '' OR permission_key_name LIKE CONCAT('%', _query, '%') OR permission_name LIKE CONCAT('%', _query, '%')
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN permission_name ELSE permission_key_name END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN permission_name ELSE permission_key_name END END DESC
  LIMIT _offset, _size;
END //

-- Directory groups mapped to roles: one group a role.
CREATE OR REPLACE PROCEDURE usp_role_ad_group_get_list(IN _org_id VARCHAR(36), IN _group_name VARCHAR(256))
BEGIN
  SELECT g.group_name, g.role_id FROM role_ad_group g JOIN role r ON r.role_id = g.role_id
  WHERE r.org_id = _org_id AND g.group_name = _group_name;
END //

CREATE OR REPLACE PROCEDURE usp_role_ad_group_create(IN _role_id VARCHAR(36), IN _group_name VARCHAR(256))
BEGIN
  DELETE FROM role_ad_group WHERE role_id = _role_id;
  INSERT INTO role_ad_group (role_id, group_name) VALUES (_role_id, _group_name);
  SELECT _group_name;
END //

CREATE OR REPLACE PROCEDURE usp_role_ad_group_update(IN _role_id VARCHAR(36), IN _group_name VARCHAR(256))
BEGIN
  UPDATE role_ad_group SET group_name = _group_name WHERE role_id = _role_id;
  SELECT _group_name;
END //

CREATE OR REPLACE PROCEDURE usp_role_ad_group_delete(IN _role_id VARCHAR(36))
BEGIN
  DELETE FROM role_ad_group WHERE role_id = _role_id;
  SELECT _role_id;
END //

-- Subscriptions.
CREATE OR REPLACE PROCEDURE usp_subscription_insert(IN _activation_id VARCHAR(36), IN _is_active TINYINT(1), IN _subscription_id VARCHAR(36),
  IN _is_managed TINYINT(1), IN _management_url VARCHAR(1024), IN _management_blob TEXT, IN _sku_id VARCHAR(128), IN _name VARCHAR(256),
  IN _description VARCHAR(1024), IN _subscription_type INT, IN _quantity INT, IN _expiration_date BIGINT, IN _termination_date BIGINT,
  IN _is_renewal_enabled TINYINT(1))
BEGIN
  DECLARE _n INT DEFAULT 1;
  INSERT INTO subscription (subscription_id, activation_id, is_active, is_managed, management_url, management_blob, sku_id, name,
                            description, subscription_type, quantity, expiration_date, termination_date, is_renewal_enabled)
  VALUES (_subscription_id, _activation_id, IFNULL(_is_active, 0), IFNULL(_is_managed, 0), _management_url, _management_blob, _sku_id, _name,
          _description, IFNULL(_subscription_type, 0), IFNULL(_quantity, 0), IFNULL(_expiration_date, 0), IFNULL(_termination_date, 0),
          IFNULL(_is_renewal_enabled, 0))
  ON DUPLICATE KEY UPDATE is_managed = VALUES(is_managed), management_url = VALUES(management_url),
    management_blob = VALUES(management_blob), sku_id = VALUES(sku_id), name = VALUES(name), description = VALUES(description),
    subscription_type = VALUES(subscription_type), quantity = VALUES(quantity), expiration_date = VALUES(expiration_date),
    termination_date = VALUES(termination_date), is_renewal_enabled = VALUES(is_renewal_enabled);
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_subscription_get_by_org_id(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'expiration_date'), '_', ''));
  SELECT s.*, COUNT(*) OVER () AS total_records FROM subscription s
  WHERE s.org_id = _org_id
    AND (_query IS NULL OR _query = '' OR s.name LIKE CONCAT('%', _query, '%') OR s.sku_id LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN s.name WHEN 'skuid' THEN s.sku_id
      WHEN 'activationdate' THEN LPAD(s.activation_date, 20, '0') ELSE LPAD(s.expiration_date, 20, '0') END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'name' THEN s.name WHEN 'skuid' THEN s.sku_id
      WHEN 'activationdate' THEN LPAD(s.activation_date, 20, '0') ELSE LPAD(s.expiration_date, 20, '0') END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_subscription_get_by_subscription_id(IN _subscription_id VARCHAR(36))
BEGIN
  SELECT * FROM subscription WHERE subscription_id = _subscription_id;
END //

CREATE OR REPLACE PROCEDURE usp_subscription_get_by_activation_id(IN _activation_id VARCHAR(36))
BEGIN
  SELECT * FROM subscription WHERE activation_id = _activation_id;
END //

-- Gives the org the subscription, if no org has it yet and it has not expired; its id, or NULL.
CREATE OR REPLACE PROCEDURE usp_subscription_activate(IN _org_id VARCHAR(36), IN _activation_id VARCHAR(36))
BEGIN
  DECLARE _now BIGINT DEFAULT FLOOR(UNIX_TIMESTAMP(NOW(3)) * 1000);
  DECLARE _n INT;
  UPDATE subscription SET org_id = _org_id, is_active = 1, activation_date = _now
  WHERE activation_id = _activation_id AND is_active = 0 AND org_id IS NULL AND expiration_date > _now;
  SET _n = ROW_COUNT();
  SELECT subscription_id FROM subscription WHERE _n > 0 AND activation_id = _activation_id;
END //

-- What the org's active, unexpired subscriptions allow: their quantities added up, until the first of them expires;
-- activated is the org's paired hubs. Peer-to-peer PINs are counted in the cache, not here.
CREATE OR REPLACE PROCEDURE usp_subscription_quantity(IN _org_id VARCHAR(36), IN _is_p2p_pin_request TINYINT(1))
BEGIN
  DECLARE _now BIGINT DEFAULT FLOOR(UNIX_TIMESTAMP(NOW(3)) * 1000);
  SELECT (SELECT COUNT(*) FROM device WHERE org_id = _org_id AND is_hub = 1 AND is_paired = 1) AS activated,
         IFNULL(SUM(quantity), 0) AS quantity, IFNULL(MIN(expiration_date), 0) AS expiration_timestamp, 0 AS peer_to_peer
  FROM subscription WHERE org_id = _org_id AND is_active = 1 AND expiration_date > _now;
END //

DELIMITER ;
