-- Melvanex lookup rows. Idempotent (ON CONFLICT DO NOTHING); run after schema.sql.
-- Locales: 1 = English, 2 = German.

INSERT INTO locales (id, languagecode, name) VALUES
    (1, 'en', 'English'),
    (2, 'de', 'German')
ON CONFLICT DO NOTHING;

INSERT INTO localizedlocales (id, inlocaleid, languagecode, localename) VALUES
    (1, 1, 'en', 'English'),
    (2, 1, 'de', 'German'),
    (1, 2, 'en', 'Englisch'),
    (2, 2, 'de', 'Deutsch')
ON CONFLICT DO NOTHING;

-- Roles (Domain RoleAgg.Roles): names are the enum names, which the identity stores look up.
INSERT INTO roles (id, name) VALUES
    (1, 'Admin'),
    (2, 'User'),
    (3, 'AssetManager'),
    (4, 'Guest')
ON CONFLICT DO NOTHING;
DO $$ BEGIN PERFORM setval(pg_get_serial_sequence('roles', 'id'), GREATEST((SELECT MAX(id) FROM roles), 1)); END $$;

INSERT INTO rolelocales (id, localeid, name) VALUES
    (1, 1, 'Administrator'),
    (2, 1, 'Broker user'),
    (3, 1, 'Asset manager'),
    (4, 1, 'Guest'),
    (1, 2, 'Administrator'),
    (2, 2, 'Makler-Benutzer'),
    (3, 2, 'Asset-Manager'),
    (4, 2, 'Gast')
ON CONFLICT DO NOTHING;

-- Deal stages (Domain DealAgg.DealStages / DealStageType): 1 Inquiry, 2 Viewing,
-- 3 Negotiation, 4 Executed (master contract), 5 Dead, 6 Under offer.
INSERT INTO dealstagelocales (id, localeid, name) VALUES
    (1, 1, 'Inquiry'),
    (2, 1, 'Viewing'),
    (3, 1, 'Negotiation'),
    (4, 1, 'Executed'),
    (5, 1, 'Dead'),
    (6, 1, 'Under offer'),
    (1, 2, 'Anfrage'),
    (2, 2, 'Besichtigung'),
    (3, 2, 'Verhandlung'),
    (4, 2, 'Abgeschlossen'),
    (5, 2, 'Verloren'),
    (6, 2, 'Angebot')
ON CONFLICT DO NOTHING;

INSERT INTO dealtypelocales (id, localeid, name) VALUES
    (1, 1, 'New letting'),
    (2, 1, 'Renewal'),
    (1, 2, 'Neuvermietung'),
    (2, 2, 'Verlängerung')
ON CONFLICT DO NOTHING;

INSERT INTO spacetypelocales (id, localeid, text) VALUES
    (1, 1, 'Office'),
    (2, 1, 'Retail'),
    (3, 1, 'Storage'),
    (4, 1, 'Parking'),
    (1, 2, 'Büro'),
    (2, 2, 'Einzelhandel'),
    (3, 2, 'Lager'),
    (4, 2, 'Stellplatz')
ON CONFLICT DO NOTHING;

INSERT INTO industrylocales (id, localeid, display) VALUES
    (1, 1, 'Finance and insurance'),
    (2, 1, 'Information technology'),
    (3, 1, 'Legal and consulting'),
    (4, 1, 'Retail and trade'),
    (5, 1, 'Health care'),
    (6, 1, 'Public sector'),
    (7, 1, 'Other'),
    (1, 2, 'Finanzen und Versicherungen'),
    (2, 2, 'Informationstechnologie'),
    (3, 2, 'Recht und Beratung'),
    (4, 2, 'Handel'),
    (5, 2, 'Gesundheitswesen'),
    (6, 2, 'Öffentlicher Sektor'),
    (7, 2, 'Sonstige')
ON CONFLICT DO NOTHING;

-- Dead reasons and outcomes, in the order of DeadDealsGlobalStats (Location, Price,
-- SpaceQuality, Other; CompletingSpace, Requirement, Tenant, Other).
INSERT INTO dealdeadstagereasonlocales (id, localeid, name) VALUES
    (1, 1, 'Location'),
    (2, 1, 'Price'),
    (3, 1, 'Space quality'),
    (4, 1, 'Other'),
    (1, 2, 'Lage'),
    (2, 2, 'Preis'),
    (3, 2, 'Flächenqualität'),
    (4, 2, 'Sonstiges')
ON CONFLICT DO NOTHING;

INSERT INTO dealdeadstageoutcomelocales (id, localeid, name) VALUES
    (1, 1, 'Took competing space'),
    (2, 1, 'Requirement withdrawn'),
    (3, 1, 'Tenant stayed'),
    (4, 1, 'Other'),
    (1, 2, 'Konkurrenzfläche angemietet'),
    (2, 2, 'Bedarf entfallen'),
    (3, 2, 'Mieter bleibt'),
    (4, 2, 'Sonstiges')
ON CONFLICT DO NOTHING;

INSERT INTO renewalstrategylocales (id, localeid, name) VALUES
    (1, 1, 'None'),
    (2, 1, 'Option to renew'),
    (3, 1, 'Automatic renewal'),
    (1, 2, 'Keine'),
    (2, 2, 'Verlängerungsoption'),
    (3, 2, 'Automatische Verlängerung')
ON CONFLICT DO NOTHING;

INSERT INTO attachmenttypelocales (id, localeid, value) VALUES
    (1, 1, 'Contract'),
    (2, 1, 'Floor plan'),
    (3, 1, 'Offer'),
    (4, 1, 'Other'),
    (1, 2, 'Vertrag'),
    (2, 2, 'Grundriss'),
    (3, 2, 'Angebot'),
    (4, 2, 'Sonstiges')
ON CONFLICT DO NOTHING;

-- The first broker (Active, rents quoted monthly) and its currency symbol (SymbolType 1).
INSERT INTO brokers (id, name, state, location, paymentperiodtype) VALUES
    (1, 'Melvanex Brokers', 1, '{"City": "Frankfurt am Main"}', 1)
ON CONFLICT DO NOTHING;
DO $$ BEGIN PERFORM setval(pg_get_serial_sequence('brokers', 'id'), GREATEST((SELECT MAX(id) FROM brokers), 1)); END $$;

INSERT INTO specialsymbols (id, brokerid, symboltypeid, value) VALUES
    (1, 1, 1, '€')
ON CONFLICT DO NOTHING;
DO $$ BEGIN PERFORM setval(pg_get_serial_sequence('specialsymbols', 'id'), GREATEST((SELECT MAX(id) FROM specialsymbols), 1)); END $$;

-- The administrator (role 1, no broker): signs in as admin@melvanex.local with password
-- Admin#2026 (hash made by the PasswordHasher in stubs/Microsoft.AspNet.Identity).
INSERT INTO users (id, email, username, emailconfirmed, displayname, roleid, brokerid, localeid,
                   passwordhash, securitystamp, accessfailedcount, lockoutenabled, lockoutenddateutc) VALUES
    (1, 'admin@melvanex.local', 'admin@melvanex.local', true, 'Administrator', 1, NULL, 1,
     'APChH1ojULrVe2yOjzRfrkBw13YUQKyE3OJftnWV/3MVYg/FcgMLLIf0BDi07BMsRA==',
     '5f0561f5-d542-42e4-b48a-cd7ae74f0239', 0, true, '1753-01-01 00:00:00+00')
ON CONFLICT DO NOTHING;
DO $$ BEGIN PERFORM setval(pg_get_serial_sequence('users', 'id'), GREATEST((SELECT MAX(id) FROM users), 1)); END $$;
