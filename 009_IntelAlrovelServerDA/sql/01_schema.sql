-- MariaDB schema of the server's database (MySqlDataAccess). Ids are VARCHAR(36) GUID strings; times are UTC epoch
-- milliseconds (BIGINT), as DatetimeDataAccess computes them. Load in order: 01_schema.sql, 02_seed.sql, 03_procedures.sql.

CREATE TABLE org (
  org_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_name VARCHAR(256) NOT NULL,
  org_description VARCHAR(1024) NULL,
  creation_datetime BIGINT NULL,
  is_free_trial_available TINYINT(1) NOT NULL DEFAULT 0,
  is_default TINYINT(1) NOT NULL DEFAULT 0
);

-- Column names as AuthContext maps the Identity user and ApplicationUser; password_hash holds an ASP.NET Identity
-- (v2) password hash.
CREATE TABLE user (
  user_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NULL,
  user_name VARCHAR(256) NOT NULL,
  email VARCHAR(256) NOT NULL UNIQUE,
  email_confirmed TINYINT(1) NOT NULL DEFAULT 0,
  phone_number VARCHAR(64) NULL,
  phone_number_confirmed TINYINT(1) NOT NULL DEFAULT 0,
  password_hash VARCHAR(256) NULL,
  security_stamp VARCHAR(256) NULL,
  two_factor_enabled TINYINT(1) NOT NULL DEFAULT 0,
  lockout_end_date_utc DATETIME NULL,
  lockout_enabled TINYINT(1) NOT NULL DEFAULT 1,
  access_failed_count INT NOT NULL DEFAULT 0,
  need_reset TINYINT(1) NOT NULL DEFAULT 0,
  password_reset_token VARCHAR(256) NULL,
  password_token_lifespan BIGINT NULL,
  actual_password_hash VARCHAR(256) NULL,
  login_success TINYINT(1) NOT NULL DEFAULT 0,
  Discriminator VARCHAR(128) NOT NULL DEFAULT 'ApplicationUser'
);

CREATE TABLE role (
  role_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NULL,
  role_key VARCHAR(128) NULL,
  role_name VARCHAR(256) NOT NULL,
  is_moderator TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE user_role (
  user_Id VARCHAR(36) NOT NULL,
  role_Id VARCHAR(36) NOT NULL,
  PRIMARY KEY (user_Id, role_Id)
);

CREATE TABLE user_claim (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  user_id VARCHAR(36) NOT NULL,
  claim_type VARCHAR(256) NULL,
  claim_value VARCHAR(1024) NULL
);

CREATE TABLE user_logins (
  login_provider VARCHAR(128) NOT NULL,
  provider_key VARCHAR(128) NOT NULL,
  user_id VARCHAR(36) NOT NULL,
  PRIMARY KEY (login_provider, provider_key, user_id)
);

-- permission_key_name is the module key that AuthorizationAttribute names (UserManagement, ...).
CREATE TABLE permission (
  permission_id VARCHAR(36) NOT NULL PRIMARY KEY,
  permission_key_name VARCHAR(128) NOT NULL UNIQUE,
  permission_name VARCHAR(256) NOT NULL
);

-- level_id is a PermLevel: 0 none, 1 read, 2 write.
CREATE TABLE role_permission (
  role_id VARCHAR(36) NOT NULL,
  permission_id VARCHAR(36) NOT NULL,
  level_id INT NOT NULL DEFAULT 0,
  PRIMARY KEY (role_id, permission_id)
);

CREATE TABLE role_ad_group (
  role_id VARCHAR(36) NOT NULL,
  group_name VARCHAR(256) NOT NULL,
  PRIMARY KEY (role_id, group_name)
);

CREATE TABLE device (
  device_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  node_id VARCHAR(36) NULL,
  ou_id VARCHAR(36) NULL,
  orgunit_name VARCHAR(1024) NULL,
  ous TEXT NULL,
  fqdn VARCHAR(256) NULL,
  machine_name VARCHAR(256) NULL,
  friendly_name VARCHAR(256) NULL,
  long_token VARCHAR(256) NULL,
  short_code VARCHAR(32) NULL,
  is_paired TINYINT NOT NULL DEFAULT 0,
  is_hub TINYINT NOT NULL DEFAULT 0,
  is_enabled TINYINT(1) NOT NULL DEFAULT 1,
  found_in_ad TINYINT(1) NOT NULL DEFAULT 0,
  owner VARCHAR(256) NULL,
  last_checkin_utc BIGINT NULL,
  expire_datetime_utc BIGINT NULL,
  KEY (org_id), KEY (long_token)
);

CREATE TABLE device_pin (
  device_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  pin INT NULL,
  pin_expire_datetime_utc BIGINT NULL,
  is_reserved TINYINT(1) NOT NULL DEFAULT 0
);

-- A key may repeat: a device's addresses are one "ip" row each.
CREATE TABLE device_property (
  device_property_id VARCHAR(36) NOT NULL PRIMARY KEY,
  device_id VARCHAR(36) NOT NULL,
  device_property_key VARCHAR(256) NOT NULL,
  device_property_value TEXT NULL,
  is_public TINYINT(1) NOT NULL DEFAULT 0,
  KEY (device_id)
);

-- The tree: nodes with a parent; an OU name may be bound to a node.
CREATE TABLE node (
  node_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  parent_id VARCHAR(36) NULL,
  node_name VARCHAR(256) NOT NULL,
  is_hub TINYINT NOT NULL DEFAULT 0,
  is_enabled TINYINT(1) NOT NULL DEFAULT 1,
  version_id VARCHAR(36) NULL
);

CREATE TABLE orgunit (
  node_id VARCHAR(36) NOT NULL PRIMARY KEY,
  orgunit_name VARCHAR(1024) NOT NULL
);

-- A configuration (a "version") groups modules for hubs or clients.
CREATE TABLE version (
  version_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  version_name VARCHAR(256) NOT NULL,
  is_hub TINYINT NOT NULL DEFAULT 0,
  last_update_datetime BIGINT NULL,
  UNIQUE KEY (org_id, version_name)
);

CREATE TABLE version_module (
  version_id VARCHAR(36) NOT NULL,
  module_id VARCHAR(36) NOT NULL,
  PRIMARY KEY (version_id, module_id)
);

-- org_id NULL: a default module, copied into each org.
CREATE TABLE module (
  module_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NULL,
  alrovel_module_id VARCHAR(64) NOT NULL,
  manifest_id VARCHAR(36) NULL,
  version VARCHAR(64) NULL,
  is_core TINYINT(1) NOT NULL DEFAULT 0,
  is_client_module TINYINT(1) NOT NULL DEFAULT 0,
  is_default TINYINT(1) NOT NULL DEFAULT 0,
  approved TINYINT(1) NOT NULL DEFAULT 1,
  type VARCHAR(64) NULL,
  entry_point VARCHAR(512) NULL,
  manifest_url VARCHAR(1024) NULL,
  hash VARCHAR(256) NULL,
  min_version_major INT NOT NULL DEFAULT 0,
  min_version_minor INT NOT NULL DEFAULT 0,
  min_version_build INT NOT NULL DEFAULT 0,
  min_version_revision INT NOT NULL DEFAULT 0,
  module_version_major INT NOT NULL DEFAULT 0,
  module_version_minor INT NOT NULL DEFAULT 0,
  module_version_build INT NOT NULL DEFAULT 0,
  module_version_revision INT NOT NULL DEFAULT 0
);

-- Localized texts of modules and their properties (type: name, description, ...).
CREATE TABLE strings (
  owner_id VARCHAR(36) NOT NULL,
  string_type VARCHAR(64) NOT NULL,
  language VARCHAR(16) NOT NULL,
  string_index INT NOT NULL DEFAULT 0,
  value TEXT NULL,
  PRIMARY KEY (owner_id, string_type, language, string_index)
);

-- data_type_id is a byte, as the configuration lists read it.
CREATE TABLE module_property (
  property_id VARCHAR(36) NOT NULL PRIMARY KEY,
  module_id VARCHAR(36) NOT NULL,
  property_key_name VARCHAR(256) NOT NULL,
  data_type_id TINYINT UNSIGNED NOT NULL DEFAULT 0,
  property_default_value TEXT NULL,
  property_regex VARCHAR(1024) NULL,
  property_allow_empty TINYINT(1) NOT NULL DEFAULT 1,
  property_select_options TEXT NULL,
  property_alrovel_type VARCHAR(64) NULL,
  credentials_module_id VARCHAR(36) NULL
);

-- A value set on a node (is_device 0) or a device (is_device 1) overrides the default below it in the tree.
CREATE TABLE module_property_value (
  property_value_id VARCHAR(36) NOT NULL PRIMARY KEY,
  property_id VARCHAR(36) NOT NULL,
  owner_id VARCHAR(36) NOT NULL,
  is_device TINYINT(1) NOT NULL DEFAULT 0,
  property_value TEXT NULL,
  last_user_update VARCHAR(256) NULL,
  UNIQUE KEY (property_id, owner_id)
);

-- Ids follow the manifest's ConfigurationSettingType.
CREATE TABLE data_type (
  data_type_id INT NOT NULL PRIMARY KEY,
  data_type_name VARCHAR(64) NOT NULL,
  data_type_category VARCHAR(64) NULL,
  data_type_regexp VARCHAR(1024) NULL
);

CREATE TABLE server_property (
  org_id VARCHAR(36) NOT NULL,
  server_property_key VARCHAR(128) NOT NULL,
  server_property_value TEXT NULL,
  data_type_id INT NOT NULL DEFAULT 0,
  server_property_name VARCHAR(256) NULL,
  server_property_description VARCHAR(1024) NULL,
  server_property_select_options TEXT NULL,
  server_property_unity_type VARCHAR(64) NULL,
  server_property_regex VARCHAR(1024) NULL,
  server_property_allow_empty TINYINT(1) NOT NULL DEFAULT 0,
  server_property_read_only TINYINT(1) NOT NULL DEFAULT 0,
  is_setup TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (org_id, server_property_key)
);

CREATE TABLE global_property (
  global_property_key VARCHAR(128) NOT NULL PRIMARY KEY,
  global_property_value TEXT NULL,
  global_property_regex VARCHAR(1024) NULL
);

CREATE TABLE meeting (
  meeting_id VARCHAR(64) NOT NULL,
  org_id VARCHAR(36) NOT NULL,
  timestamp BIGINT NOT NULL,
  meeting_status_id INT NOT NULL DEFAULT 1,
  PRIMARY KEY (org_id, meeting_id)
);

CREATE TABLE meeting_device (
  org_id VARCHAR(36) NOT NULL,
  meeting_id VARCHAR(64) NOT NULL,
  device_id VARCHAR(36) NOT NULL,
  PRIMARY KEY (org_id, meeting_id, device_id)
);

CREATE TABLE otp_token (
  otp_token_id VARCHAR(36) NOT NULL PRIMARY KEY,
  otp VARCHAR(256) NOT NULL,
  org_id VARCHAR(36) NOT NULL,
  expire_datetime_utc BIGINT NOT NULL
);

CREATE TABLE moderator (
  moderator_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  email VARCHAR(256) NOT NULL,
  name VARCHAR(256) NULL,
  moderator_token VARCHAR(256) NULL,
  is_paired TINYINT(1) NOT NULL DEFAULT 0,
  UNIQUE KEY (org_id, email)
);

CREATE TABLE metadata (
  metadata_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  metadata VARCHAR(256) NOT NULL
);

CREATE TABLE metadata_value (
  metadata_id VARCHAR(36) NOT NULL,
  device_id VARCHAR(36) NOT NULL,
  value TEXT NULL,
  PRIMARY KEY (metadata_id, device_id)
);

CREATE TABLE logging (
  logging_id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  org_id VARCHAR(36) NULL,
  device_id VARCHAR(36) NULL,
  fqdn VARCHAR(256) NULL,
  timestamp BIGINT NOT NULL,
  level VARCHAR(32) NULL,
  source VARCHAR(256) NULL,
  message TEXT NULL
);

CREATE TABLE device_event (
  device_event_id VARCHAR(36) NOT NULL PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  device_id VARCHAR(36) NULL,
  session VARCHAR(64) NULL,
  source VARCHAR(256) NULL,
  event_id VARCHAR(64) NULL,
  start_time BIGINT NULL,
  end_time BIGINT NULL,
  device_type VARCHAR(32) NULL,
  uploaded TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE device_metadata (
  device_metadata_id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  org_id VARCHAR(36) NOT NULL,
  device_id VARCHAR(36) NULL,
  device_event_id VARCHAR(36) NOT NULL,
  `key` VARCHAR(256) NULL,
  value TEXT NULL,
  uploaded TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE notification (
  notification_id VARCHAR(36) NOT NULL PRIMARY KEY,
  lang VARCHAR(16) NOT NULL DEFAULT 'en',
  text TEXT NULL,
  type INT NOT NULL DEFAULT 0,
  start_date_time BIGINT NULL,
  end_date_time BIGINT NULL,
  active TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE health_check (
  instance VARCHAR(256) NOT NULL PRIMARY KEY,
  last_write_datetime BIGINT NULL
);
