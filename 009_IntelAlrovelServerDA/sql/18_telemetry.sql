-- The telemetry that hubs and clients send (POST {orgId}/telemetry on LogsController, MySqlDataAccess.InsertMetrics):
-- each event is stored under the device of the token with a new Guid, which its metadata then takes.
DELIMITER //

CREATE OR REPLACE PROCEDURE usp_device_event_insert(IN _org_id VARCHAR(36), IN _token VARCHAR(256), IN _session VARCHAR(64),
  IN _source VARCHAR(256), IN _id VARCHAR(64), IN _start BIGINT, IN _end BIGINT, IN _device_type INT)
BEGIN
  DECLARE _device_event_id VARCHAR(36) DEFAULT UUID();
  INSERT INTO device_event (device_event_id, org_id, device_id, session, source, event_id, start_time, end_time, device_type)
  VALUES (_device_event_id, _org_id, (SELECT device_id FROM device WHERE org_id = _org_id AND long_token = _token LIMIT 1),
    _session, _source, _id, _start, _end, _device_type);
  SELECT _device_event_id;
END //

CREATE OR REPLACE PROCEDURE usp_device_metadata_insert(IN _device_event_id VARCHAR(36), IN _key VARCHAR(256), IN _value TEXT)
BEGIN
  INSERT INTO device_metadata (org_id, device_id, device_event_id, `key`, value)
  SELECT org_id, device_id, device_event_id, _key, _value FROM device_event WHERE device_event_id = _device_event_id;
  SELECT ROW_COUNT();
END //

DELIMITER ;
