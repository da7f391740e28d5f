-- Stand-in for the tables of Plesk's psa database that the agent reads.
CREATE TABLE clients (id INT PRIMARY KEY, login VARCHAR(255), type ENUM('admin','reseller','client'), parent_id INT);
CREATE TABLE cl_param (cl_id INT, param VARCHAR(255), val VARCHAR(255));
CREATE TABLE domains (id INT PRIMARY KEY, name VARCHAR(255), cl_id INT, webspace_id INT DEFAULT 0);
CREATE TABLE hosting (dom_id INT, maintenance_mode ENUM('false','true'));
CREATE TABLE subdomains (id INT PRIMARY KEY, dom_id INT, name VARCHAR(255), maintenance_mode ENUM('false','true'));
CREATE TABLE Subscriptions (id INT PRIMARY KEY, object_id INT, object_type ENUM('client','domain'), custom ENUM('false','true'),
    locked ENUM('false','true'), synchronized ENUM('false','true'));
CREATE TABLE SubscriptionProperties (subscription_id INT, name VARCHAR(255), value VARCHAR(255));
CREATE TABLE Templates (id INT PRIMARY KEY, name VARCHAR(255), type ENUM('domain','reseller'));
CREATE TABLE TmplData (tmpl_id INT, element VARCHAR(255), value VARCHAR(255));
CREATE TABLE PlanItems (id INT PRIMARY KEY, name VARCHAR(255), classname VARCHAR(255), uuid VARCHAR(36), isVisible INT,
    applicableToSubscription INT, applicableToEmail INT, applicableToSite INT);
CREATE TABLE PlanItemProperties (plan_item_id INT, name VARCHAR(255), value VARCHAR(255));
CREATE TABLE custom_buttons (id INT PRIMARY KEY, text VARCHAR(255), plan_item_name VARCHAR(255));
CREATE TABLE smb_apsBundleFilters (id INT PRIMARY KEY, type ENUM('white','black'));
CREATE TABLE smb_apsBundleFilterItems (filterId INT, propertyName VARCHAR(255), propertyValue VARCHAR(255));
CREATE TABLE externalWebmails (name VARCHAR(255), url VARCHAR(255), enabled INT);
