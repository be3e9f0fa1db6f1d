-- What the routes that the hub's launcher calls need beyond the files before. The hub shows its short
-- code until an administrator enters it (POST hub-pairing-tokens registers the hub under the code with a long token);
-- the hub's poll with the code then pairs it under its FQDN and friendly name and collects the long token.
DELIMITER //

CREATE OR REPLACE PROCEDURE usp_device_set_pairing_info(IN _org_id VARCHAR(36), IN _fqdn VARCHAR(256), IN _friendly_name VARCHAR(256),
  IN _short_code VARCHAR(32))
BEGIN
  DECLARE _id VARCHAR(36);
  SET _id = (SELECT device_id FROM device WHERE org_id = _org_id AND short_code = _short_code AND is_hub = 1 AND is_paired = 0 LIMIT 1);
  UPDATE device SET fqdn = _fqdn, friendly_name = _friendly_name, is_paired = 1 WHERE device_id = _id;
  SELECT * FROM device_detail WHERE device_id = _id;
END //

DELIMITER ;
