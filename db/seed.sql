INSERT INTO ZUPRGDTM (UID_CODE, ORDINAL, TABLE_NAME, COLUMN_NAME, COLUMN_TP_CODE, BASE_TABLE_NAME, BASE_COLUMN_NAME,
  RELY_DEFAULT, RELY_VIEW, OPT_CODE, NEW_LINE, LABEL_ID) VALUES
 ('UID22010A', 1, 'STKRTBM', 'ITEM_NO', 'varchar', 'PARTBLM', 'ITEM_NO', 'V_PARTBLM', '', '', true, 'lbl_ITEM_NO'),
 ('UID22010A', 2, 'PARTBLM', 'CAT_CODE', 'varchar', '', '', '', '', 'CAT_CODE', false, 'lbl_CAT_CODE'),
 ('UID22010A', 3, 'STKRTBM', 'WH_CODE', 'varchar', '', '', '', 'V_WHCDTBM', '', true, 'lbl_WH_CODE'),
 ('UID22010A', 4, 'WHCDTBM', 'REGN_CODE', 'varchar', '', '', '', '', '', false, 'lbl_REGN_CODE'),
 ('UID22010A', 5, 'WHCDTBM', 'NET_ABLE', 'boolean', '', '', '', '', '', true, 'lbl_NET_ABLE'),
 ('UID22010A', 6, 'STKRTBM', 'IN_DATE', 'datetime', '', '', '', '', '', true, 'lbl_IN_DATE');
INSERT INTO ZZLIVEBM VALUES ('LB-ADMIN', 'ADMIN', 'EN', '127.0.0.1'), ('LB-GUEST', 'GUEST', 'EN', '127.0.0.1'),
 ('LB-REMOTE', 'ADMIN', 'EN', '192.0.2.10');
INSERT INTO ZZRIGHTM VALUES ('UID22010A', 'ADMIN', 'ACCESS');
INSERT INTO ZZCAPTNM VALUES ('UID22010A', 'lbl_ITEM_NO', 'EN', 'Item'), ('UID22010A', 'lbl_CAT_CODE', 'EN', 'Category'),
 ('UID22010A', 'lbl_WH_CODE', 'EN', 'Warehouse'), ('UID22010A', 'lbl_REGN_CODE', 'EN', 'Region'),
 ('UID22010A', 'lbl_NET_ABLE', 'EN', 'Netting only'), ('UID22010A', 'lbl_IN_DATE', 'EN', 'Receipt date'),
 ('UID22010A', 'lbl_XUID_CODE', 'EN', 'Program'), ('UID22010A', 'lbl_Export_Xls', 'EN', 'Export Xls'),
 ('UID22010A', 'lbl_InValidLogin', 'EN', 'Invalid log-in: this session was opened from another address.'),
 ('UID22010A', 'lbl_AccessRight', 'EN', 'You have no access right to this program.'),
 ('UID22010A', 'lbl_SessionTimeOut', '', 'Your session has timed out. Please log on again.'),
 ('UID22010A', 'msg_InvalidDate', 'EN', '"{1}" in {0} is not a date.'),
 ('UID22010A', 'btn_Search', 'EN', 'Search'), ('UID22010A', 'btn_Preview', 'EN', 'Preview'),
 ('UID22010A', 'btn_Cancel', 'EN', 'Cancel'), ('UID22010A', 'tab_Query', 'EN', 'Stock query');
INSERT INTO ZZTOOLBM VALUES ('QUERY', 'QRY', 1, 'btn_Search', 'post', 'SEARCH', 'Search.gif'),
 ('QUERY', 'QRY', 3, 'btn_Cancel', 'post', 'CANCEL', 'Cancel.gif'), ('QUERY', 'PRN', 1, 'btn_Search', 'post', 'SEARCH', 'Search.gif'),
 ('QUERY', 'PRN', 2, 'btn_Preview', 'post', 'PREVIEW', 'Preview.gif'), ('QUERY', 'PRN', 3, 'btn_Cancel', 'post', 'CANCEL', 'Cancel.gif');
INSERT INTO ZZTABSM VALUES ('UID22010A', 1, 'tab_Query');
INSERT INTO ZZOPTNM VALUES ('CAT_CODE', 'EN', 1, 'RAW', 'Raw material'), ('CAT_CODE', 'EN', 2, 'FIN', 'Finished goods');
INSERT INTO PARTBLM VALUES ('P001', 'Steel sheet', 'RAW'), ('P002', 'Copper wire', 'RAW'), ('P003', 'Gear box', 'FIN'),
 ('P004', 'Pump', 'FIN'), ('P005', 'Valve', 'FIN');
INSERT INTO WHCDTBM VALUES ('W01', 'North main', 'NORTH', true), ('W02', 'North spare', 'NORTH', false),
 ('W03', 'South main', 'SOUTH', true);
-- 30 receipts: item P00(i mod 5 + 1), warehouse W0(i mod 3 + 1), one every 3 days from 2026-01-04.
INSERT INTO STKRTBM SELECT 'P00' || (i % 5 + 1), 'W0' || (i % 3 + 1), DATE '2026-01-01' + 3 * i, 10 * i
 FROM generate_series(1, 30) i;
