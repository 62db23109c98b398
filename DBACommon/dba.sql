-- Schema of dba.db, shared by the service, the manager and the command line.
CREATE TABLE IF NOT EXISTS SESSION (
    IP TEXT PRIMARY KEY NOT NULL,
    LOGIN TEXT NOT NULL DEFAULT '',
    PASSWORD TEXT NOT NULL DEFAULT '',
    FTP_LOGIN TEXT NOT NULL DEFAULT '',
    FTP_PASSWORD TEXT NOT NULL DEFAULT '',
    USE_SFTP INT NOT NULL DEFAULT 0,
    DATA_TYPE INT NOT NULL DEFAULT 0,
    RECONNECT_ON_STARTUP INT NOT NULL DEFAULT 0,
    SITE_NAME TEXT NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS SETTINGS (
    KEY TEXT PRIMARY KEY NOT NULL,
    VALUE TEXT
);

CREATE TABLE IF NOT EXISTS RUNTIME (
    IP TEXT PRIMARY KEY NOT NULL,
    UNCOLLECTED_FILE TEXT,
    LAST_SESSION_END_DATE TEXT,
    LAST_RECEIVED_CDR_TIME TEXT,
    LAST_RECEIVED_TRF_TIME TEXT
);

INSERT OR IGNORE INTO SETTINGS (KEY, VALUE) VALUES
    ('ServiceUrl', 'net.pipe://localhost/DBAService/DbaService'),
    ('UseNotification', '1'),
    ('NotificationServiceUrl', 'net.pipe://localhost/DBAGUI/NotificationService'),
    ('ConfigPortRange', '2000-2100'),
    ('DataPortRange', '2101-2201'),
    ('FileManagementJobRunningPeriodSec', '300'),
    ('UseSessionGuard', '1'),
    ('SessionGuardJobRunningPeriodSec', '600'),
    ('SchedulerThreadPoolSize', '5'),
    ('LocalIpAddress', '0.0.0.0');
