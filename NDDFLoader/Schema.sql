-- The NDC tables that Import.xml fills, one per data file, and the table that its
-- "update version" definition stamps. Run once against the database.
create table dosage_lookup (DOSEFORM varchar(3), TRANSLATION varchar(100));
create table unit_lookup (UNIT varchar(15), TRANSLATION varchar(99));
create table route_lookup (ROUTE_CODE varchar(3), TRANSLATION varchar(100));
create table firms (LBLCODE varchar(6), FIRM_NAME varchar(65), ADDR_HEADER varchar(40), STREET varchar(40), PO_BOX varchar(9), FOREIGN_ADDR varchar(40), CITY varchar(30), STATE varchar(2), ZIP varchar(9), PROVINCE varchar(30), COUNTRY_NAME varchar(40));
create table listings (LISTING_SEQ_NO varchar(7), LBLCODE varchar(6), PRODCODE varchar(4), STRENGTH varchar(10), UNIT varchar(10), RX_OTC varchar(1), TRADENAME varchar(100));
create table dosage (LISTING_SEQ_NO varchar(7), DOSEFORM varchar(3), DOSAGE_NAME varchar(240));
create table routes (LISTING_SEQ_NO varchar(7), ROUTE_CODE varchar(3), ROUTE_NAME varchar(240));
create table application_data (LISTING_SEQ_NO varchar(7), APPL_NO varchar(6), PROD_NO varchar(3));
create table schedule (LISTING_SEQ_NO varchar(7), SCHEDULE varchar(1));
create table packages (LISTING_SEQ_NO varchar(7), PKGCODE varchar(2), PACKSIZE varchar(25), PACKTYPE varchar(25));
create table formulations (LISTING_SEQ_NO varchar(7), STRENGTH varchar(10), UNIT varchar(5), INGREDIENT_NAME varchar(100));
create table ndc_version (last_loaded datetime);
insert into ndc_version (last_loaded) values (null);
