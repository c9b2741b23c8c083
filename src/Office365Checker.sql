-- Datenbank des Office365Checkers: Tabellen und Grunddaten.
-- MainWindow.AppStart runs this once, when the database file does not exist yet, and then writes
-- DBID and installDate. Columns stand in the order in which the readers read them (SELECT *).

CREATE TABLE Settings (
  Id    INTEGER PRIMARY KEY AUTOINCREMENT,
  Type  TEXT NOT NULL UNIQUE,
  Value TEXT NOT NULL DEFAULT '');

CREATE TABLE Services (
  Id           INTEGER PRIMARY KEY,
  [key]        INTEGER NOT NULL,
  subkey       INTEGER NOT NULL,
  name         TEXT NOT NULL,
  picture      TEXT NOT NULL DEFAULT '',
  name_en      TEXT NOT NULL,
  GraphEnabled INTEGER NOT NULL DEFAULT 0,
  UNIQUE([key], subkey));

CREATE TABLE Templates (
  Id          INTEGER PRIMARY KEY AUTOINCREMENT,
  Name        TEXT NOT NULL,
  Description TEXT NOT NULL DEFAULT '',
  Active      INTEGER NOT NULL DEFAULT 1,
  ImportGUID  TEXT,
  ImportID    INTEGER);

CREATE TABLE Template_config (
  Id         INTEGER PRIMARY KEY AUTOINCREMENT,
  TemplateId INTEGER NOT NULL,
  ServiceId  INTEGER NOT NULL);

CREATE TABLE Reports (
  GUID       TEXT PRIMARY KEY,
  TemplateId INTEGER NOT NULL,
  RunDate    TEXT NOT NULL,
  Result     TEXT,
  Comment    TEXT,
  Export     INTEGER,
  [Print]    INTEGER,
  Baseline   INTEGER DEFAULT 0);

CREATE TABLE Data (
  Id         INTEGER PRIMARY KEY AUTOINCREMENT,
  reportUID  TEXT NOT NULL,
  [key]      INTEGER NOT NULL,
  subkey     INTEGER NOT NULL,
  objectType TEXT NOT NULL DEFAULT '',
  JSON       TEXT NOT NULL DEFAULT '');

CREATE INDEX IX_Data_report ON Data(reportUID, [key], subkey);

INSERT INTO Settings(Type, Value) VALUES
  ('useMFA', '1'), ('useProxy', '0'), ('EXOV2', '1'), ('useGraph', '0'),
  ('ClientId', ''), ('TenantId', ''), ('ClientSecret', ''), ('useAADPreview', '0'),
  ('PSinstalled', '0'), ('PSupdate', '0'), ('AuditUser', ''), ('Printer', ''),
  ('Restricted', '0'), ('RestrictField', ''), ('RestrictValue', ''), ('RestrictAdmin', '0'),
  ('MSCommerce', '1'), ('OrgSettings', '1'), ('Version', '8.0'), ('DBID', ''),
  ('installDate', ''), ('docPath', 'C:\Data\office365checker'), ('lastBackup', '');

-- Id 17 is the root of the template tree, Ids 8 and 10 are the retired Exchange areas that the tree
-- hides; the names of 50/0 and 30/0 are the texts of str_OrgSettings and str_MSCommerce.
INSERT INTO Services(Id, [key], subkey, name, picture, name_en, GraphEnabled) VALUES
  (1, 100, 0, 'Azure Active Directory', 'azure.png', 'Azure Active Directory', 1),
  (2, 100, 10, 'Administratorrollen', 'man.png', 'Administrator roles', 1),
  (3, 100, 20, 'Unternehmensanwendungen', 'tools.png', 'Enterprise applications', 1),
  (4, 100, 30, 'Lizenzen', 'lizenz1.png', 'Licenses', 1),
  (5, 200, 0, 'Exchange Online', 'exchange.png', 'Exchange Online', 0),
  (6, 200, 10, 'Transportregeln', 'fliegen.png', 'Transport rules', 0),
  (7, 200, 20, 'Beweissicherungsverfahren', 'rz2.png', 'Litigation hold', 0),
  (8, 200, 30, 'DLP (Exchange)', 'db.png', 'DLP (Exchange)', 0),
  (9, 200, 40, 'Journalregeln', 'books.png', 'Journal rules', 0),
  (10, 200, 50, 'eDiscovery (Exchange)', 'search.png', 'eDiscovery (Exchange)', 0),
  (11, 200, 60, 'Aufsicht (Exchange)', 'view.png', 'Supervision (Exchange)', 0),
  (12, 100, 12, 'Privileged Identity Management', 'pim.png', 'Privileged Identity Management', 1),
  (13, 100, 15, 'Verwaltungseinheiten', 'adminUnit.png', 'Administrative units', 1),
  (14, 120, 0, 'Security & Compliance', 'rz20.png', 'Security & Compliance', 0),
  (15, 120, 10, 'Verhinderung von Datenverlust', 'db.png', 'Data loss prevention', 0),
  (16, 120, 20, 'Aufsicht', 'view.png', 'Supervision', 0),
  (17, 10, 0, 'Office 365', 'O365.png', 'Office 365', 0),
  (18, 120, 30, 'Aktivitätswarnungen', 'electricity.png', 'Activity alerts', 0),
  (19, 120, 40, 'Warnungsrichtlinien', 'rz22.png', 'Alert policies', 0),
  (20, 120, 50, 'Protokollierung Administratoraktivitäten', 'rz12.png', 'Admin activity logging', 0),
  (21, 120, 51, 'Aufbewahrung Überwachungsprotokoll', 'clock1.png', 'Audit log retention', 0),
  (22, 120, 55, 'Aufbewahrungsrichtlinien', 'clock1.png', 'Retention policies', 0),
  (23, 120, 56, 'Kommunikationscompliance', 'comcomp.png', 'Communication compliance', 0),
  (24, 120, 57, 'Insider-Risikomanagement', 'thief.png', 'Insider risk management', 0),
  (25, 120, 60, 'Inhaltssuche', 'doctor.png', 'Content search', 0),
  (26, 120, 70, 'eDiscovery (Standard)', 'rz41.png', 'eDiscovery (Standard)', 0),
  (27, 120, 80, 'eDiscovery (Premium)', 'rz42.png', 'eDiscovery (Premium)', 0),
  (28, 120, 90, 'Anfragen betroffener Personen', 'man.png', 'Data subject requests', 0),
  (29, 120, 95, 'Compliance-Grenzen', 'filter.png', 'Compliance boundaries', 0),
  (30, 120, 96, 'Informationsbarrieren – Richtlinien', 'infobarrier.png', 'Information barrier policies', 0),
  (31, 120, 97, 'Informationsbarrieren – Segmente', 'infobarrier1.png', 'Information barrier segments', 0),
  (32, 120, 100, 'Rollengruppen', 'lizenz.png', 'Role groups', 0),
  (33, 400, 0, 'Microsoft Teams', 'teams.png', 'Microsoft Teams', 0),
  (34, 400, 10, 'Messagingrichtlinien', 'invoice.png', 'Messaging policies', 0),
  (35, 400, 20, 'Besprechungsrichtlinien', 'invoice1.png', 'Meeting policies', 0),
  (36, 400, 25, 'Ereignisrichtlinien (Webinare und Townhalls)', 'invoice3.png', 'Events policies', 0),
  (37, 400, 27, 'KI-Richtlinien', 'ai.png', 'AI policies', 0),
  (38, 400, 28, 'Arbeitsortrichtlinien', 'location.png', 'Work location policies', 0),
  (39, 400, 30, 'Liveereignisrichtlinien', 'invoice2.png', 'Live events policies', 0),
  (40, 400, 40, 'App-Berechtigungsrichtlinien', 'heat.png', 'App permission policies', 0),
  (41, 400, 50, 'Compliance-Aufzeichnung', 'record.png', 'Compliance recording', 0),
  (42, 90, 0, 'AuditLogs', 'ice.png', 'Unified Audit Log', 0),
  (43, 500, 0, 'Microsoft Viva', 'Viva1.png', 'Microsoft Viva', 1),
  (44, 500, 10, 'Viva Insights Rollen', 'VivaInsights.png', 'Viva Insights roles', 1),
  (45, 50, 0, 'Organisationseinstellungen', 'org.png', 'Organisationseinstellungen', 0),
  (46, 50, 10, 'Datenspeicherort', 'globe.png', 'Data location', 0),
  (47, 50, 20, 'Kunden-Lockbox', 'lockbox.png', 'Customer Lockbox', 0),
  (48, 50, 30, 'Produktivitätsbewertung', 'productivity.png', 'Productivity score', 0),
  (49, 50, 40, 'Microsoft Graph Data Connect', 'graph.png', 'Microsoft Graph Data Connect', 0),
  (50, 50, 41, 'Berichte', 'books.png', 'Reports', 0),
  (51, 50, 50, 'Bookings', 'bookings.png', 'Bookings', 0),
  (52, 50, 60, 'Microsoft Forms', 'forms.png', 'Microsoft Forms', 0),
  (53, 50, 70, 'Cortana', 'cortana.png', 'Cortana', 0),
  (54, 50, 80, 'MyAnalytics', 'myanalytics.png', 'MyAnalytics', 0),
  (55, 50, 81, 'Element-Insights', 'itemsinsight.png', 'Item insights', 0),
  (56, 50, 82, 'Besprechungs-Insights', 'meetinginsights.png', 'Meeting insights', 0),
  (57, 50, 90, 'Lizenzen (Organisation)', 'lizenz.png', 'Licenses (organization)', 0),
  (58, 30, 0, 'Self-Service-Käufe', 'ssp.png', 'Self-Service-Käufe', 1),
  (59, 300, 0, 'SharePoint', 'sharepoint.png', 'SharePoint', 0);
