-- The tree of nodes, configurations (versions) and their modules, property overrides, server and global properties,
-- data types and device metadata: the procedures MySqlDataAccess calls for them, with the parameter names it sends.
-- A node's configuration is its own version or, without one, its nearest ancestor's; a device has its node's (or its
-- kind's root's when it is in none). A property value set on a node or device (a custom property) overrides the one
-- above it in the tree. Uses the uf_config_* functions and the device_detail view of 13_devices_pairing.sql.

-- The default org's two roots (hubs and clients), and the server properties that hubs and clients read
-- (server-configuration) with their first values.
SET @org = '439a3faa-6a04-45a3-8207-a73f43ffef0c';
INSERT IGNORE INTO node (node_id, org_id, parent_id, node_name, is_hub) VALUES
  ('5b0f3c1e-8a47-4f6e-9d2a-1c7e0b9a4d01', @org, NULL, 'Hubs', 1),
  ('5b0f3c1e-8a47-4f6e-9d2a-1c7e0b9a4d02', @org, NULL, 'Clients', 0);
INSERT IGNORE INTO server_property (org_id, server_property_key, server_property_value, data_type_id, server_property_name, server_property_description, server_property_regex, server_property_allow_empty) VALUES
  (@org, 'privacyMode', 'PromptUser', 4, 'Privacy mode', 'Whether devices collect usage data: CollectAndForward, Collect, DoNotCollect or PromptUser', '^(CollectAndForward|Collect|DoNotCollect|PromptUser)$', 0),
  (@org, 'pairingMode', 'Enhanced', 4, 'Pairing mode', 'How hubs pair: Enhanced or Legacy', '^(Enhanced|Legacy)$', 0),
  (@org, 'clientPairingMode', 'Enhanced', 4, 'Client pairing mode', 'How clients pair: Enhanced (e-mail) or Legacy (code)', '^(Enhanced|Legacy)$', 0),
  (@org, 'otaUpdatesEnabled', 'true', 2, 'Updates over the air', 'Whether devices update their modules from the server', NULL, 0),
  (@org, 'verifyPluginsBeforeLoading', 'true', 2, 'Verify plug-ins', 'Whether hubs check a module''s signature before loading it', NULL, 0),
  (@org, 'maxCapacityAllowed', '100', 1, 'Room capacity', 'Percentage of a room''s capacity that hubs allow (10 to 100)', NULL, 0),
  (@org, 'supportLink', '', 0, 'Support link', 'Address of the support page that clients show', NULL, 1),
  (@org, 'autoGenerateEmailAddress', 'false', 2, 'Generate e-mail addresses', 'Whether clients pair without asking the user''s e-mail', NULL, 0);

DELIMITER //

-- A text of a module or property in the language, else in English, else the first there is.
CREATE OR REPLACE FUNCTION fn_string(_owner_id VARCHAR(36), _type VARCHAR(64), _language VARCHAR(16)) RETURNS TEXT READS SQL DATA
BEGIN
  RETURN (SELECT value FROM strings WHERE owner_id = _owner_id AND string_type = _type
          ORDER BY language = _language DESC, language = 'en' DESC, string_index LIMIT 1);
END //

-- Tree and nodes.
CREATE OR REPLACE PROCEDURE usp_tree_get_all(IN _org_id VARCHAR(36))
BEGIN
  WITH RECURSIVE t AS (SELECT node_id, 0 AS level FROM node WHERE org_id = _org_id AND parent_id IS NULL
                       UNION ALL SELECT n.node_id, t.level + 1 FROM node n JOIN t ON n.parent_id = t.node_id)
  SELECT n.node_id AS id, n.node_name AS name, n.node_id, n.parent_id, 'node' AS type, n.is_hub, n.node_name, t.level,
         n.version_id, v.version_name, (SELECT COUNT(*) FROM device d WHERE d.node_id = n.node_id) AS number_of_devices, o.orgunit_name
  FROM t JOIN node n ON n.node_id = t.node_id LEFT JOIN version v ON v.version_id = n.version_id LEFT JOIN orgunit o ON o.node_id = n.node_id
  ORDER BY t.level, n.node_name;
END //

-- The child nodes and the devices of a node.
CREATE OR REPLACE PROCEDURE usp_tree_get_branch(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  SELECT n.node_id AS id, n.node_name AS name, n.node_id, n.parent_id, 'node' AS type, n.is_hub, n.node_name, n.version_id, v.version_name,
         (SELECT COUNT(*) FROM device d WHERE d.node_id = n.node_id) AS number_of_devices, o.orgunit_name
  FROM node n LEFT JOIN version v ON v.version_id = n.version_id LEFT JOIN orgunit o ON o.node_id = n.node_id
  WHERE n.org_id = _org_id AND n.parent_id = _node_id
  UNION ALL
  SELECT d.device_id, IFNULL(d.friendly_name, d.fqdn), d.node_id, d.node_id, 'device', d.is_hub, NULL, NULL, NULL, 0, d.orgunit_name
  FROM device d WHERE d.org_id = _org_id AND d.node_id = _node_id
  ORDER BY type DESC, name;
END //

CREATE OR REPLACE PROCEDURE usp_node_get_details(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  SELECT n.parent_id, n.node_id, n.node_name, n.is_enabled, o.orgunit_name, n.is_hub
  FROM node n LEFT JOIN orgunit o ON o.node_id = n.node_id WHERE n.org_id = _org_id AND n.node_id = _node_id;
END //

CREATE OR REPLACE PROCEDURE usp_node_get_by_name(IN _org_id VARCHAR(36), IN _node_name VARCHAR(256), IN _is_hub TINYINT)
BEGIN
  SELECT parent_id, node_id, node_name, is_enabled, is_hub FROM node
  WHERE org_id = _org_id AND node_name = _node_name AND is_hub = _is_hub;
END //

-- A new node takes the type (hub or client) of its parent.
CREATE OR REPLACE PROCEDURE usp_node_insert(IN _org_id VARCHAR(36), IN _parent_id VARCHAR(36), IN _node_name VARCHAR(256))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO node (node_id, org_id, parent_id, node_name, is_hub)
  SELECT _id, _org_id, node_id, _node_name, is_hub FROM node WHERE org_id = _org_id AND node_id = _parent_id;
  CALL usp_node_get_details(_org_id, _id);
END //

CREATE OR REPLACE PROCEDURE usp_node_update(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _node_name VARCHAR(256), IN _is_enabled TINYINT(1))
BEGIN
  UPDATE node SET node_name = IFNULL(_node_name, node_name), is_enabled = IFNULL(_is_enabled, is_enabled)
  WHERE org_id = _org_id AND node_id = _node_id;
  CALL usp_node_get_details(_org_id, _node_id);
END //

-- Moves a node under a parent of the same type; 1 when the node is there afterwards.
CREATE OR REPLACE PROCEDURE usp_node_move(IN _org_id VARCHAR(36), IN _parent_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  DECLARE _n INT;
  UPDATE node n JOIN node p ON p.node_id = _parent_id AND p.org_id = _org_id AND p.is_hub = n.is_hub
  SET n.parent_id = _parent_id WHERE n.org_id = _org_id AND n.node_id = _node_id AND n.parent_id IS NOT NULL;
  SET _n = (SELECT COUNT(*) FROM node WHERE node_id = _node_id AND parent_id = _parent_id);
  SELECT _n;
END //

-- Deletes a node that is not a root: its child nodes and devices move up to its parent. Returns the deleted node.
CREATE OR REPLACE PROCEDURE usp_node_delete(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  DECLARE _parent VARCHAR(36) DEFAULT (SELECT parent_id FROM node WHERE org_id = _org_id AND node_id = _node_id);
  IF _parent IS NOT NULL THEN
    UPDATE node SET parent_id = _parent WHERE parent_id = _node_id;
    UPDATE device SET node_id = _parent WHERE node_id = _node_id;
    DELETE FROM module_property_value WHERE owner_id = _node_id AND is_device = 0;
    DELETE FROM orgunit WHERE node_id = _node_id;
    DELETE FROM node WHERE node_id = _node_id;
    SELECT _node_id AS node_id, _parent AS parent_id;
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_node_get_devices(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _is_hub TINYINT,
  IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'friendly_name'), '_', ''));
  SELECT d.*, COUNT(*) OVER () AS total_records FROM device_detail d
  WHERE d.org_id = _org_id AND d.node_id = _node_id AND d.is_hub = _is_hub
    AND (_query IS NULL OR _query = '' OR d.friendly_name LIKE CONCAT('%', _query, '%') OR d.fqdn LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'fqdn' THEN d.fqdn WHEN 'lastcheckinutc' THEN LPAD(d.last_checkin_utc, 20, '0') ELSE d.friendly_name END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'fqdn' THEN d.fqdn WHEN 'lastcheckinutc' THEN LPAD(d.last_checkin_utc, 20, '0') ELSE d.friendly_name END END DESC
  LIMIT _offset, _size;
END //

-- Puts a device under a node of its type; returns the device when it is there afterwards.
CREATE OR REPLACE PROCEDURE usp_device_reassign_to_node(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  UPDATE device d JOIN node n ON n.node_id = _node_id AND n.org_id = _org_id AND n.is_hub = d.is_hub
  SET d.node_id = _node_id WHERE d.org_id = _org_id AND d.device_id = _device_id;
  SELECT device_id, node_id FROM device WHERE device_id = _device_id AND node_id = _node_id;
END //

-- Versions (configurations) of nodes.
CREATE OR REPLACE PROCEDURE usp_version_get_details(IN _org_id VARCHAR(36), IN _version_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  SELECT v.version_id, v.version_name, v.is_hub, EXISTS (SELECT 1 FROM node WHERE version_id = v.version_id) AS in_use,
         (SELECT GROUP_CONCAT(IFNULL(fn_string(m.module_id, 'name', _language), m.alrovel_module_id) ORDER BY m.alrovel_module_id SEPARATOR ', ')
          FROM version_module vm JOIN module m ON m.module_id = vm.module_id WHERE vm.version_id = v.version_id) AS modules
  FROM version v WHERE v.org_id = _org_id AND v.version_id = _version_id;
END //

-- The node's configuration, and whether it comes from an ancestor.
CREATE OR REPLACE PROCEDURE usp_node_get_version(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  SELECT uf_config_version_id(node_id) AS version_id, version_id IS NULL AS is_inherit FROM node WHERE org_id = _org_id AND node_id = _node_id;
END //

CREATE OR REPLACE PROCEDURE usp_version_assign(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _version_id VARCHAR(36))
BEGIN
  UPDATE node n JOIN version v ON v.version_id = _version_id AND v.org_id = _org_id AND v.is_hub = n.is_hub
  SET n.version_id = _version_id WHERE n.org_id = _org_id AND n.node_id = _node_id;
  IF EXISTS (SELECT 1 FROM node WHERE node_id = _node_id AND version_id = _version_id) THEN
    CALL usp_version_get_details(_org_id, _version_id, NULL);
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_version_unassign(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  UPDATE node SET version_id = NULL WHERE org_id = _org_id AND node_id = _node_id;
  SELECT node_id FROM node WHERE org_id = _org_id AND node_id = _node_id;
END //

-- The properties of a node's or device's configuration, each with the value that applies: the owner's own (is_mine),
-- else the nearest node's above, else the default.
CREATE OR REPLACE PROCEDURE usp_module_properties_of(IN _node_id VARCHAR(36), IN _device_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  SELECT m.module_id, IFNULL(fn_string(m.module_id, 'name', _language), m.alrovel_module_id) AS module_name, m.is_core, m.version,
         p.property_id, p.property_key_name, IFNULL(fn_string(p.property_id, 'name', _language), p.property_key_name) AS property_name,
         fn_string(p.property_id, 'description', _language) AS property_description, p.property_default_value, p.data_type_id,
         t.data_type_regexp, p.property_select_options, p.property_alrovel_type, p.property_regex, p.property_allow_empty,
         p.credentials_module_id, v.property_value_id, IFNULL(v.property_value, p.property_default_value) AS property_value,
         IFNULL(v.owner_id = IFNULL(_device_id, _node_id), 0) AS is_mine
  FROM version_module vm JOIN module m ON m.module_id = vm.module_id JOIN module_property p ON p.module_id = m.module_id
  LEFT JOIN data_type t ON t.data_type_id = p.data_type_id
  LEFT JOIN module_property_value v ON v.property_value_id = uf_config_value_id(p.property_id, _device_id, _node_id)
  WHERE vm.version_id = uf_config_version_id(_node_id)
  ORDER BY module_name, m.module_id, property_name;
END //

CREATE OR REPLACE PROCEDURE usp_module_properties_get_by_node_id(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  IF EXISTS (SELECT 1 FROM node WHERE org_id = _org_id AND node_id = _node_id) THEN
    CALL usp_module_properties_of(_node_id, NULL, _language);
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_module_properties_get_by_device_id(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  DECLARE _node_id VARCHAR(36) DEFAULT (SELECT uf_config_start_node(org_id, node_id, is_hub) FROM device WHERE org_id = _org_id AND device_id = _device_id);
  IF _node_id IS NOT NULL THEN
    CALL usp_module_properties_of(_node_id, _device_id, _language);
  END IF;
END //

CREATE OR REPLACE PROCEDURE usp_module_property_update(IN _owner_id VARCHAR(36), IN _is_device TINYINT(1), IN _property_id VARCHAR(36),
  IN _property_value TEXT, IN _last_user_update VARCHAR(256))
BEGIN
  INSERT INTO module_property_value (property_value_id, property_id, owner_id, is_device, property_value, last_user_update)
  VALUES (UUID(), _property_id, _owner_id, _is_device, _property_value, _last_user_update)
  ON DUPLICATE KEY UPDATE property_value = _property_value, last_user_update = _last_user_update;
  SELECT property_id, property_value_id, property_value FROM module_property_value WHERE property_id = _property_id AND owner_id = _owner_id;
END //

-- Removes the owner's own value of the property; returns the property when there was one.
CREATE OR REPLACE PROCEDURE usp_module_property_return_to_default(IN _owner_id VARCHAR(36), IN _is_device TINYINT(1), IN _property_id VARCHAR(36))
BEGIN
  DELETE FROM module_property_value WHERE owner_id = _owner_id AND is_device = _is_device AND property_id = _property_id;
  IF ROW_COUNT() > 0 THEN
    SELECT _property_id AS property_id;
  END IF;
END //

-- Custom properties affected by a change of the tree or of a version's modules. usp_custom_properties_collect fills
-- _cp with the values (of nodes and devices) whose property's module is in the owner's configuration now but not after
-- the change, each with the property of the same module (Alrovel id) and key in the new configuration, if any. The
-- change is one of: a node's version set (_version_set, _new_version_id, NULL to remove it), a node moved to
-- _new_parent_id, a node removed (its children and devices go to its parent), devices (_devices_xml) moved to node
-- _node_id, a version's modules replaced (_version_id, _modules_xml).
CREATE OR REPLACE PROCEDURE usp_custom_properties_collect(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _version_set TINYINT,
  IN _new_version_id VARCHAR(36), IN _new_parent_id VARCHAR(36), IN _removed TINYINT, IN _devices_xml TEXT, IN _version_id VARCHAR(36),
  IN _modules_xml TEXT)
BEGIN
  DECLARE _up VARCHAR(36) DEFAULT IF(_removed, (SELECT parent_id FROM node WHERE node_id = _node_id), NULL);
  DECLARE _devices TEXT DEFAULT REPLACE(ExtractValue(IFNULL(_devices_xml, ''), '//@device_id'), ' ', ',');
  DECLARE _modules TEXT DEFAULT REPLACE(ExtractValue(IFNULL(_modules_xml, ''), '//@module_id'), ' ', ',');
  CREATE OR REPLACE TEMPORARY TABLE _old AS
    WITH RECURSIVE t AS (SELECT node_id, version_id FROM node WHERE org_id = _org_id AND parent_id IS NULL
                         UNION ALL SELECT n.node_id, IFNULL(n.version_id, t.version_id) FROM node n JOIN t ON n.parent_id = t.node_id)
    SELECT * FROM t;
  CREATE OR REPLACE TEMPORARY TABLE _new AS
    WITH RECURSIVE t AS (
      SELECT node_id, IF(_version_set AND node_id = _node_id, _new_version_id, version_id) AS version_id FROM node
      WHERE org_id = _org_id AND parent_id IS NULL AND NOT (_removed AND node_id = _node_id)
      UNION ALL
      SELECT n.node_id, IFNULL(IF(_version_set AND n.node_id = _node_id, _new_version_id, n.version_id), t.version_id) FROM node n
      JOIN t ON t.node_id = CASE WHEN n.node_id = _node_id AND _new_parent_id IS NOT NULL THEN _new_parent_id
                                 WHEN _removed AND n.parent_id = _node_id THEN _up ELSE n.parent_id END
      WHERE NOT (_removed AND n.node_id = _node_id))
    SELECT * FROM t;
  CREATE OR REPLACE TEMPORARY TABLE _owner AS
    SELECT o.node_id AS owner_id, 0 AS is_device, o.version_id AS old_version, n.version_id AS new_version
    FROM _old o LEFT JOIN _new n ON n.node_id = o.node_id
    UNION ALL
    SELECT d.device_id, 1, o.version_id, n.version_id FROM device d JOIN _old o ON o.node_id = uf_config_start_node(d.org_id, d.node_id, d.is_hub)
    LEFT JOIN _new n ON n.node_id = CASE WHEN FIND_IN_SET(d.device_id, _devices) THEN _node_id
                                         WHEN _removed AND d.node_id = _node_id THEN _up ELSE uf_config_start_node(d.org_id, d.node_id, d.is_hub) END
    WHERE d.org_id = _org_id;
  CREATE OR REPLACE TEMPORARY TABLE _newmods AS
    SELECT vm.version_id, vm.module_id FROM version_module vm JOIN version v ON v.version_id = vm.version_id
    WHERE v.org_id = _org_id AND NOT vm.version_id <=> _version_id
    UNION ALL SELECT _version_id, module_id FROM module WHERE org_id = _org_id AND FIND_IN_SET(module_id, _modules);
  CREATE OR REPLACE TEMPORARY TABLE _cp AS
    SELECT * FROM (
      SELECT v.property_value_id, v.property_id,
             (SELECT p2.property_id FROM _newmods nm JOIN module m2 ON m2.module_id = nm.module_id JOIN module_property p2 ON p2.module_id = m2.module_id
              WHERE nm.version_id = w.new_version AND m2.alrovel_module_id = m.alrovel_module_id AND p2.property_key_name = p.property_key_name
              ORDER BY p2.property_id = p.property_id DESC LIMIT 1) AS new_property_id
      FROM module_property_value v JOIN _owner w ON w.owner_id = v.owner_id AND w.is_device = v.is_device
      JOIN module_property p ON p.property_id = v.property_id JOIN module m ON m.module_id = p.module_id
      JOIN version_module vm ON vm.version_id = w.old_version AND vm.module_id = m.module_id) c
    WHERE NOT new_property_id <=> property_id;
  DROP TEMPORARY TABLE _old, _new, _owner, _newmods;
END //

-- The affected properties by name, and whether the new configuration has them.
CREATE OR REPLACE PROCEDURE usp_custom_properties_status(IN _language VARCHAR(16))
BEGIN
  SELECT DISTINCT IFNULL(fn_string(c.property_id, 'name', _language), p.property_key_name) AS name, c.new_property_id IS NOT NULL AS found
  FROM _cp c JOIN module_property p ON p.property_id = c.property_id ORDER BY name;
  DROP TEMPORARY TABLE _cp;
END //

-- Moves each affected value to its property in the new configuration; the values without one are deleted.
CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate()
BEGIN
  UPDATE IGNORE module_property_value v JOIN _cp c ON c.property_value_id = v.property_value_id SET v.property_id = c.new_property_id
  WHERE c.new_property_id IS NOT NULL;
  DELETE v FROM module_property_value v JOIN _cp c ON c.property_value_id = v.property_value_id AND c.property_id = v.property_id;
  DROP TEMPORARY TABLE _cp;
  SELECT 1;
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_new_version(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _new_version_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 1, _new_version_id, NULL, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_new_version(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _new_version_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 1, _new_version_id, NULL, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_migrate();
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_version_removed(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 1, NULL, NULL, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_version_removed(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 1, NULL, NULL, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_migrate();
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_new_parent(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _new_parent_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 0, NULL, _new_parent_id, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_new_parent(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _new_parent_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 0, NULL, _new_parent_id, 0, NULL, NULL, NULL);
  CALL usp_custom_properties_migrate();
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_node_removed(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 0, NULL, NULL, 1, NULL, NULL, NULL);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_node_removed(IN _org_id VARCHAR(36), IN _node_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _node_id, 0, NULL, NULL, 1, NULL, NULL, NULL);
  CALL usp_custom_properties_migrate();
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_devices_moved(IN _org_id VARCHAR(36), IN _new_node_id VARCHAR(36), IN _devices_xml TEXT, IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _new_node_id, 0, NULL, NULL, 0, _devices_xml, NULL, NULL);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_device_moved(IN _org_id VARCHAR(36), IN _new_node_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, _new_node_id, 0, NULL, NULL, 0, CONCAT('<Devices><Device device_id="', _device_id, '"/></Devices>'), NULL, NULL);
  CALL usp_custom_properties_migrate();
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_status_by_version_updated(IN _org_id VARCHAR(36), IN _modules_xml TEXT, IN _version_id VARCHAR(36), IN _language VARCHAR(16))
BEGIN
  CALL usp_custom_properties_collect(_org_id, NULL, 0, NULL, NULL, 0, NULL, _version_id, _modules_xml);
  CALL usp_custom_properties_status(_language);
END //

CREATE OR REPLACE PROCEDURE usp_custom_properties_migrate_by_version_updated(IN _org_id VARCHAR(36), IN _modules_xml TEXT, IN _version_id VARCHAR(36))
BEGIN
  CALL usp_custom_properties_collect(_org_id, NULL, 0, NULL, NULL, 0, NULL, _version_id, _modules_xml);
  CALL usp_custom_properties_migrate();
END //

-- Configuration lists: one row per version, module and property, ordered by version then module.
CREATE OR REPLACE PROCEDURE usp_version_get_full_rows(IN _org_id VARCHAR(36), IN _language VARCHAR(16), IN _version_id VARCHAR(36),
  IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1), IN _query VARCHAR(256))
BEGIN
  SELECT v.version_id, v.version_name, v.is_hub, EXISTS (SELECT 1 FROM node WHERE version_id = v.version_id) AS in_use, m.module_id,
         IFNULL(fn_string(m.module_id, 'name', _language), m.alrovel_module_id) AS module_name,
         fn_string(m.module_id, 'description', _language) AS module_description, m.version, m.is_core, p.property_id, p.property_key_name,
         IFNULL(fn_string(p.property_id, 'name', _language), p.property_key_name) AS property_name, p.property_default_value, p.property_regex,
         p.property_allow_empty, p.data_type_id
  FROM version v LEFT JOIN version_module vm ON vm.version_id = v.version_id LEFT JOIN module m ON m.module_id = vm.module_id
  LEFT JOIN module_property p ON p.module_id = m.module_id
  WHERE v.org_id = _org_id AND (_version_id IS NULL OR v.version_id = _version_id)
    AND (_query IS NULL OR _query = '' OR v.version_name LIKE CONCAT('%', _query, '%'))
  ORDER BY CASE WHEN IFNULL(_ascend, 1) THEN IF(LOWER(_order_by_column) IN ('ishub', 'is_hub'), v.is_hub, v.version_name) END ASC,
           CASE WHEN NOT IFNULL(_ascend, 1) THEN IF(LOWER(_order_by_column) IN ('ishub', 'is_hub'), v.is_hub, v.version_name) END DESC,
           v.version_id, module_name, m.module_id, property_name;
END //

CREATE OR REPLACE PROCEDURE usp_version_get_full_list(IN _org_id VARCHAR(36), IN _language VARCHAR(16), IN _order_by_column VARCHAR(64),
  IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  CALL usp_version_get_full_rows(_org_id, _language, NULL, _order_by_column, _ascend, _query);
END //

CREATE OR REPLACE PROCEDURE usp_version_get_full_list_by_id(IN _org_id VARCHAR(36), IN _language VARCHAR(16), IN _version_id VARCHAR(36))
BEGIN
  IF _version_id IS NOT NULL THEN
    CALL usp_version_get_full_rows(_org_id, _language, _version_id, NULL, NULL, NULL);
  END IF;
END //

-- The new version comes back with its id first.
CREATE OR REPLACE PROCEDURE usp_version_insert(IN _org_id VARCHAR(36), IN _version_name VARCHAR(256), IN _is_hub TINYINT)
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO version (version_id, org_id, version_name, is_hub, last_update_datetime)
  VALUES (_id, _org_id, _version_name, _is_hub, uf_now_millis());
  SELECT version_id, version_name, is_hub FROM version WHERE version_id = _id;
END //

CREATE OR REPLACE PROCEDURE usp_version_update(IN _org_id VARCHAR(36), IN _version_id VARCHAR(36), IN _version_name VARCHAR(256))
BEGIN
  DECLARE _n INT;
  UPDATE version SET version_name = IFNULL(_version_name, version_name) WHERE org_id = _org_id AND version_id = _version_id;
  SET _n = (SELECT COUNT(*) FROM version WHERE org_id = _org_id AND version_id = _version_id);
  SELECT _n;
END //

-- Deletes a version that no node uses.
CREATE OR REPLACE PROCEDURE usp_version_delete(IN _org_id VARCHAR(36), IN _version_id VARCHAR(36))
BEGIN
  DECLARE _n INT DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM node WHERE version_id = _version_id) THEN
    DELETE FROM version WHERE org_id = _org_id AND version_id = _version_id;
    SET _n = ROW_COUNT();
    DELETE FROM version_module WHERE _n > 0 AND version_id = _version_id;
  END IF;
  SELECT _n;
END //

-- Replaces the version's modules with those listed (modules of the org); returns the ones linked.
CREATE OR REPLACE PROCEDURE usp_module_bulk_assign_version(IN _org_id VARCHAR(36), IN _version_id VARCHAR(36), IN _modules_xml TEXT)
BEGIN
  DECLARE _modules TEXT DEFAULT REPLACE(ExtractValue(_modules_xml, '//@module_id'), ' ', ',');
  IF EXISTS (SELECT 1 FROM version WHERE org_id = _org_id AND version_id = _version_id) THEN
    DELETE FROM version_module WHERE version_id = _version_id;
    INSERT INTO version_module (version_id, module_id) SELECT _version_id, module_id FROM module WHERE org_id = _org_id AND FIND_IN_SET(module_id, _modules);
  END IF;
  SELECT vm.module_id FROM version_module vm JOIN version v ON v.version_id = vm.version_id WHERE v.org_id = _org_id AND vm.version_id = _version_id;
END //

-- Marks every configuration of the org as changed, so that devices load theirs again.
CREATE OR REPLACE PROCEDURE usp_configuration_cache_update(IN _org_id VARCHAR(36))
BEGIN
  UPDATE version SET last_update_datetime = uf_now_millis() WHERE org_id = _org_id;
  SELECT 1;
END //

-- Server properties, global properties and data types.
CREATE OR REPLACE PROCEDURE usp_server_property_get_list(IN _org_id VARCHAR(36), IN _language VARCHAR(16), IN _order_by_column VARCHAR(64),
  IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(REPLACE(IFNULL(_order_by_column, 'server_property_key'), '_', ''));
  SELECT sp.server_property_key, sp.server_property_value, sp.org_id, sp.data_type_id, d.data_type_name, d.data_type_regexp,
         sp.server_property_name, sp.server_property_description, sp.server_property_select_options, sp.server_property_unity_type,
         sp.server_property_regex, sp.server_property_allow_empty, sp.server_property_read_only, COUNT(*) OVER () AS total_records
  FROM server_property sp LEFT JOIN data_type d ON d.data_type_id = sp.data_type_id
  WHERE sp.org_id = _org_id
    AND (_query IS NULL OR _query = '' OR sp.server_property_key LIKE CONCAT('%', _query, '%') OR sp.server_property_name LIKE CONCAT('%', _query, '%'))
  ORDER BY
    CASE WHEN IFNULL(_ascend, 1) THEN CASE _sort WHEN 'serverpropertyname' THEN sp.server_property_name ELSE sp.server_property_key END END ASC,
    CASE WHEN NOT IFNULL(_ascend, 1) THEN CASE _sort WHEN 'serverpropertyname' THEN sp.server_property_name ELSE sp.server_property_key END END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_server_property_get_setup_list(IN org_id VARCHAR(36))
BEGIN
  SELECT sp.server_property_key, sp.server_property_value, sp.org_id, sp.data_type_id, d.data_type_name, d.data_type_regexp,
         sp.server_property_name, sp.server_property_description, sp.server_property_select_options, sp.server_property_unity_type,
         sp.server_property_regex, sp.server_property_allow_empty, sp.server_property_read_only
  FROM server_property sp LEFT JOIN data_type d ON d.data_type_id = sp.data_type_id
  WHERE sp.org_id = org_id AND sp.is_setup = 1 ORDER BY sp.server_property_key;
END //

CREATE OR REPLACE PROCEDURE usp_server_property_update_value(IN _org_id VARCHAR(36), IN _server_property_key VARCHAR(128), IN _server_property_value TEXT)
BEGIN
  DECLARE _n INT;
  UPDATE server_property SET server_property_value = _server_property_value WHERE org_id = _org_id AND server_property_key = _server_property_key;
  SET _n = (SELECT COUNT(*) FROM server_property WHERE org_id = _org_id AND server_property_key = _server_property_key);
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_global_property_get_list()
BEGIN
  SELECT global_property_key, global_property_value, global_property_regex FROM global_property ORDER BY global_property_key;
END //

CREATE OR REPLACE PROCEDURE usp_global_property_get_by_key(IN _property_key VARCHAR(128))
BEGIN
  SELECT global_property_key, global_property_value, global_property_regex FROM global_property WHERE global_property_key = _property_key;
END //

CREATE OR REPLACE PROCEDURE usp_global_property_update_value(IN _property_key VARCHAR(128), IN _property_value TEXT)
BEGIN
  DECLARE _n INT;
  UPDATE global_property SET global_property_value = _property_value WHERE global_property_key = _property_key;
  SET _n = (SELECT COUNT(*) FROM global_property WHERE global_property_key = _property_key);
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_data_type_get_list(IN _language VARCHAR(16))
BEGIN
  SELECT data_type_id, data_type_name, data_type_regexp FROM data_type ORDER BY data_type_id;
END //

-- Device metadata: names defined per org, and each device's values.
CREATE OR REPLACE PROCEDURE usp_metadata_get_list(IN _org_id VARCHAR(36), IN _order_by_column VARCHAR(64), IN _ascend TINYINT(1),
  IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  SELECT metadata_id, metadata, COUNT(*) OVER () AS total_records FROM metadata
  WHERE org_id = _org_id AND (_query IS NULL OR _query = '' OR metadata LIKE CONCAT('%', _query, '%'))
  ORDER BY CASE WHEN IFNULL(_ascend, 1) THEN metadata END ASC, CASE WHEN NOT IFNULL(_ascend, 1) THEN metadata END DESC
  LIMIT _offset, _size;
END //

-- Every metadata name of the org, with the device's value (NULL when it has none).
CREATE OR REPLACE PROCEDURE usp_metadata_get_list_value(IN _org_id VARCHAR(36), IN _device_id VARCHAR(36), IN _order_by_column VARCHAR(64),
  IN _ascend TINYINT(1), IN _query VARCHAR(256), IN _current_page INT, IN _page_size INT)
BEGIN
  DECLARE _size BIGINT UNSIGNED DEFAULT IFNULL(_page_size, 18446744073709551615);
  DECLARE _offset BIGINT DEFAULT IF(_page_size IS NULL, 0, (GREATEST(IFNULL(_current_page, 1), 1) - 1) * _page_size);
  DECLARE _sort VARCHAR(64) DEFAULT LOWER(IFNULL(_order_by_column, 'metadata'));
  SELECT m.metadata_id, _device_id AS device_id, m.metadata, v.value, COUNT(*) OVER () AS total_records
  FROM metadata m LEFT JOIN metadata_value v ON v.metadata_id = m.metadata_id AND v.device_id = _device_id
  WHERE m.org_id = _org_id AND (_query IS NULL OR _query = '' OR m.metadata LIKE CONCAT('%', _query, '%') OR v.value LIKE CONCAT('%', _query, '%'))
  ORDER BY CASE WHEN IFNULL(_ascend, 1) THEN IF(_sort = 'value', v.value, m.metadata) END ASC,
           CASE WHEN NOT IFNULL(_ascend, 1) THEN IF(_sort = 'value', v.value, m.metadata) END DESC
  LIMIT _offset, _size;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_get_details(IN _org_id VARCHAR(36), IN _metadata_id VARCHAR(36))
BEGIN
  SELECT metadata_id, metadata FROM metadata WHERE org_id = _org_id AND metadata_id = _metadata_id;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_get_by_name(IN _org_id VARCHAR(36), IN _metadata VARCHAR(256))
BEGIN
  SELECT metadata_id, metadata FROM metadata WHERE org_id = _org_id AND metadata = _metadata;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_insert(IN _org_id VARCHAR(36), IN _metadata VARCHAR(256))
BEGIN
  DECLARE _id VARCHAR(36) DEFAULT UUID();
  INSERT INTO metadata (metadata_id, org_id, metadata) VALUES (_id, _org_id, _metadata);
  SELECT _id;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_update(IN _org_id VARCHAR(36), IN _metadata_id VARCHAR(36), IN _metadata VARCHAR(256))
BEGIN
  DECLARE _n INT;
  UPDATE metadata SET metadata = _metadata WHERE org_id = _org_id AND metadata_id = _metadata_id;
  SET _n = (SELECT COUNT(*) FROM metadata WHERE org_id = _org_id AND metadata_id = _metadata_id);
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_delete(IN _org_id VARCHAR(36), IN _metadata_id VARCHAR(36))
BEGIN
  DECLARE _n INT;
  DELETE FROM metadata WHERE org_id = _org_id AND metadata_id = _metadata_id;
  SET _n = ROW_COUNT();
  DELETE FROM metadata_value WHERE _n > 0 AND metadata_id = _metadata_id;
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_change_value(IN _metadata_id VARCHAR(36), IN _device_id VARCHAR(36), IN _value TEXT)
BEGIN
  DECLARE _n INT;
  INSERT INTO metadata_value (metadata_id, device_id, value) VALUES (_metadata_id, _device_id, _value)
  ON DUPLICATE KEY UPDATE value = _value;
  SET _n = (SELECT COUNT(*) FROM metadata_value WHERE metadata_id = _metadata_id AND device_id = _device_id);
  SELECT _n;
END //

CREATE OR REPLACE PROCEDURE usp_metadata_remove_value(IN _metadata_id VARCHAR(36), IN _device_id VARCHAR(36))
BEGIN
  DECLARE _n INT;
  DELETE FROM metadata_value WHERE metadata_id = _metadata_id AND device_id = _device_id;
  SET _n = NOT EXISTS (SELECT 1 FROM metadata_value WHERE metadata_id = _metadata_id AND device_id = _device_id);
  SELECT _n;
END //

DELIMITER ;
