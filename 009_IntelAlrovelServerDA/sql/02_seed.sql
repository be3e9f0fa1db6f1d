-- Seed data: the default org, the roles and permissions, an administrator, data types and server properties.
-- The administrator signs in as admin@alrovel.local with the first password Alrovel#Admin1 (need_reset = 1: the
-- password is to be changed at first use). The hash is an ASP.NET Identity (v2) password hash of that password.

SET @org = '439a3faa-6a04-45a3-8207-a73f43ffef0c';
SET @admin_role = 'c292d475-51af-4e13-bbf9-b8925f01cc16';
SET @admin = '72c8e3bb-4f90-48f3-924d-e76f2dcf096c';

INSERT INTO org (org_id, org_name, org_description, creation_datetime, is_free_trial_available, is_default)
VALUES (@org, 'Default', 'Default organization', UNIX_TIMESTAMP() * 1000, 0, 1);

INSERT INTO permission (permission_id, permission_key_name, permission_name) VALUES
  (UUID(), 'DeviceManagement', 'Device management'),
  (UUID(), 'DevicePairingManagement', 'Device pairing management'),
  (UUID(), 'ModeratorManagement', 'Moderator management'),
  (UUID(), 'OrganizationManagement', 'Organization management'),
  (UUID(), 'RoleManagement', 'Role management'),
  (UUID(), 'ServerManagement', 'Server management'),
  (UUID(), 'SubscriptionManagement', 'Subscription management'),
  (UUID(), 'UserManagement', 'User management');

INSERT INTO role (role_id, org_id, role_key, role_name, is_moderator) VALUES
  (@admin_role, @org, 'Administrator', 'Administrator', 0),
  ('181898f2-d4e1-4e32-9e75-f615df671031', @org, 'Moderator', 'Moderator', 1);

-- The administrator role may read and write everything.
INSERT INTO role_permission (role_id, permission_id, level_id)
SELECT @admin_role, permission_id, 2 FROM permission;

INSERT INTO user (user_id, org_id, user_name, email, email_confirmed, password_hash, actual_password_hash, security_stamp, need_reset, Discriminator)
VALUES (@admin, @org, 'admin@alrovel.local', 'admin@alrovel.local', 1,
        'AAlghgrsVKtc+Eqkyuu6jKJhfh9ePi2R5IOO5BfHtB1aNnbGyKMQY9qOwV8TuMeJPA==',
        'AAlghgrsVKtc+Eqkyuu6jKJhfh9ePi2R5IOO5BfHtB1aNnbGyKMQY9qOwV8TuMeJPA==', UUID(), 1, 'ApplicationUser');

INSERT INTO user_role (user_Id, role_Id) VALUES (@admin, @admin_role);

INSERT INTO data_type (data_type_id, data_type_name, data_type_category, data_type_regexp) VALUES
  (0, 'String', 'Text', NULL),
  (1, 'Number', 'Number', '^-?[0-9]+$'),
  (2, 'Bool', 'Boolean', '^(true|false)$'),
  (3, 'Credential', 'Text', NULL),
  (4, 'SingleSelect', 'Selection', NULL),
  (5, 'MultiSelect', 'Selection', NULL);

INSERT INTO server_property (org_id, server_property_key, server_property_value, data_type_id, server_property_name, server_property_description, server_property_unity_type, server_property_allow_empty, is_setup) VALUES
  (@org, 'AdminPortalPath', 'https://localhost', 0, 'Admin portal path', 'Address of the admin portal, used in the links of the e-mails the server sends', NULL, 0, 1),
  (@org, 'PinExpirationTime', '5', 1, 'PIN expiration time', 'Minutes a device PIN stays valid', 'minutes', 0, 0);
