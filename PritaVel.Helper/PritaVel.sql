-- PritaVel database (SQLite). Create it with:  sqlite3 PritaVel.db < PritaVel.sql

-- Printers; counter_setting_id names a customer_counter_setting row, is_monitor is 1 when monitored.
CREATE TABLE printer (
    ip TEXT PRIMARY KEY,
    counter_setting_id TEXT,
    is_monitor INTEGER NOT NULL DEFAULT 0
);

-- Counter settings made for one customer's printers.
CREATE TABLE customer_counter_setting (
    cid TEXT PRIMARY KEY,
    enterprise_number TEXT NOT NULL,
    model TEXT NOT NULL,
    oid_sn TEXT,
    oid_manufacturer TEXT,
    oid_mac TEXT,
    oid_model TEXT,
    oid_output TEXT,
    oid_name TEXT,
    oid_firmware_date TEXT,
    oid_status TEXT,
    oid_status_description_root TEXT,
    oid_consumable_supply_root TEXT,
    oid_consumable_maxcapcity_root TEXT,
    oid_consumable_level_root TEXT,
    oid_total TEXT,
    oid_total_bw TEXT,
    oid_copy_bw TEXT,
    oid_print_bw TEXT,
    oid_fax_bw TEXT,
    oid_large_bw TEXT,
    oid_small_bw TEXT,
    oid_total_color TEXT,
    oid_copy_color TEXT,
    oid_print_color TEXT,
    oid_fax_color TEXT,
    oid_large_color TEXT,
    oid_small_color TEXT,
    oid_total_duplex TEXT,
    oid_total_scan TEXT,
    oid_total_fax TEXT,
    oid_total_print TEXT,
    oid_total_copy TEXT,
    oid_total_a3 TEXT,
    oid_a3_bw TEXT,
    oid_a3_color TEXT,
    created_date TEXT,
    updated_date TEXT
);

-- Counter settings per enterprise number and model, with the same columns; model ALL is the
-- enterprise's default, enterprise 0 with model ALL the system default.
CREATE TABLE sys_counter_setting AS SELECT * FROM customer_counter_setting WHERE 0;

CREATE TABLE license (
    license_code TEXT NOT NULL,
    created_date TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- System default: the standard printer MIB and host resources OIDs.
INSERT INTO sys_counter_setting (cid, enterprise_number, model, oid_sn, oid_manufacturer, oid_mac, oid_model,
    oid_output, oid_name, oid_status, oid_status_description_root, oid_consumable_supply_root,
    oid_consumable_maxcapcity_root, oid_consumable_level_root, oid_total, created_date)
VALUES ('0', '0', 'ALL', '1.3.6.1.2.1.43.5.1.1.17.1', '1.3.6.1.2.1.43.8.2.1.14.1.1', '1.3.6.1.2.1.2.2.1.6.1',
    '1.3.6.1.2.1.25.3.2.1.3.1', '1.3.6.1.2.1.43.10.2.1.6.1.1', '1.3.6.1.2.1.1.5.0', '1.3.6.1.2.1.25.3.2.1.5.1',
    '1.3.6.1.2.1.43.16.5.1.2', '1.3.6.1.2.1.43.11.1.1.6', '1.3.6.1.2.1.43.11.1.1.8', '1.3.6.1.2.1.43.11.1.1.9',
    '1.3.6.1.2.1.43.10.2.1.4.1.1', CURRENT_TIMESTAMP);
