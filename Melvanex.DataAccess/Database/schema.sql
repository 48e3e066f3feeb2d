-- Melvanex schema for PostgreSQL. Idempotent: run it as often as you like.
-- Convention: one table per entity, named after the entity in the plural ("MasterContracts" ->
-- mastercontracts); one column per stored entity property, named after the property
-- (BrokerId -> brokerid, unquoted so PostgreSQL folds it to lower case; reserved words such as
-- "order" are quoted). Integer keys are "id"; enums are stored as integers; value objects
-- (Location) as jsonb. Localized lookups (*Locale entities) are keyed by (id, localeid).

-- Lookups ---------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS locales (
    id           integer PRIMARY KEY,
    languagecode text    NOT NULL,
    name         text    NOT NULL
);

-- LocalizedLocale: the name of locale id as written in locale inlocaleid.
CREATE TABLE IF NOT EXISTS localizedlocales (
    id           integer NOT NULL,
    inlocaleid   integer NOT NULL,
    languagecode text    NOT NULL,
    localename   text    NOT NULL,
    PRIMARY KEY (id, inlocaleid)
);

CREATE TABLE IF NOT EXISTS roles (
    id   serial PRIMARY KEY,
    name text   NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS rolelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS dealstagelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS dealtypelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS spacetypelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    text     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS industrylocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    display  text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS dealdeadstagereasonlocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS dealdeadstageoutcomelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS renewalstrategylocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    name     text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

CREATE TABLE IF NOT EXISTS attachmenttypelocales (
    id       integer NOT NULL,
    localeid integer NOT NULL,
    value    text    NOT NULL,
    PRIMARY KEY (id, localeid)
);

-- Brokers and users -----------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS brokers (
    id                   serial PRIMARY KEY,
    name                 text    NOT NULL,
    state                integer NOT NULL DEFAULT 1,
    location             jsonb,
    logoimageurl         text,
    logoimagecontenttype text,
    paymentperiodtype    integer NOT NULL DEFAULT 1
);

-- SpecialSymbol: per broker, SymbolTypeId 1 = currency.
CREATE TABLE IF NOT EXISTS specialsymbols (
    id           serial PRIMARY KEY,
    brokerid     integer NOT NULL,
    symboltypeid integer NOT NULL,
    value        text
);

-- UserName is the email (User.UserName reads and writes Email); both are stored.
CREATE TABLE IF NOT EXISTS users (
    id                       serial PRIMARY KEY,
    email                    text        NOT NULL,
    username                 text        NOT NULL,
    emailconfirmed           boolean     NOT NULL DEFAULT false,
    displayname              text,
    mobilephone              text,
    roleid                   integer     NOT NULL,
    brokerid                 integer,
    localeid                 integer     NOT NULL DEFAULT 1,
    passwordhash             text,
    securitystamp            text,
    accessfailedcount        integer     NOT NULL DEFAULT 0,
    lockoutenabled           boolean     NOT NULL DEFAULT false,
    lockoutenddateutc        timestamptz NOT NULL DEFAULT '0001-01-01 00:00:00+00',
    invalidatetokentimestamp timestamp
);
CREATE UNIQUE INDEX IF NOT EXISTS ix_users_email ON users (lower(email));

CREATE TABLE IF NOT EXISTS userinvitations (
    id         serial PRIMARY KEY,
    userid     integer   NOT NULL,
    token      text      NOT NULL,
    sentat     timestamp NOT NULL,
    acceptedat timestamp
);
CREATE INDEX IF NOT EXISTS ix_userinvitations_token ON userinvitations (token);

CREATE TABLE IF NOT EXISTS userinvitationhistoryitems (
    id           serial PRIMARY KEY,
    invitationid integer   NOT NULL,
    timestamp    timestamp NOT NULL
);

-- Journal ---------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS changes (
    id            serial PRIMARY KEY,
    correlationid uuid    NOT NULL,
    entitytype    integer NOT NULL,
    entityid      integer NOT NULL,
    userid        integer NOT NULL,
    timestamp     timestamp,
    changetype    integer NOT NULL,
    propertyname  text,
    oldvalue      text,
    newvalue      text
);
CREATE INDEX IF NOT EXISTS ix_changes_entity ON changes (entitytype, entityid);

-- Clients, assets, spaces and contracts ---------------------------------------------------------

CREATE TABLE IF NOT EXISTS clients (
    id         serial PRIMARY KEY,
    brokerid   integer NOT NULL,
    state      integer NOT NULL DEFAULT 1,
    name       text    NOT NULL,
    shortname  text,
    industryid integer,
    notes      text,
    location   jsonb
);

CREATE TABLE IF NOT EXISTS representatives (
    id          serial PRIMARY KEY,
    clientid    integer NOT NULL,
    brokerid    integer NOT NULL,
    name        text    NOT NULL,
    mobilephone text,
    officephone text,
    position    text,
    email       text,
    companyname text,
    ismain      boolean NOT NULL DEFAULT false,
    isbroker    boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS markets (
    id   serial PRIMARY KEY,
    name text   NOT NULL
);

CREATE TABLE IF NOT EXISTS landlords (
    id         serial PRIMARY KEY,
    brokerid   integer NOT NULL,
    name       text    NOT NULL,
    shortname  text,
    notes      text,
    industryid integer NOT NULL DEFAULT 0,
    location   jsonb
);

CREATE TABLE IF NOT EXISTS assets (
    id                     serial PRIMARY KEY,
    brokerid               integer NOT NULL,
    state                  integer NOT NULL DEFAULT 0,
    name                   text    NOT NULL,
    brokerdatabaserecordid text,
    description            text,
    notes                  text,
    mainimageurl           text,
    mainimagecontenttype   text,
    marketid               integer NOT NULL,
    location               jsonb
);

-- AssetObject: a building (tower) of an asset.
CREATE TABLE IF NOT EXISTS assetobjects (
    id                      serial PRIMARY KEY,
    assetid                 integer NOT NULL,
    brokerid                integer NOT NULL,
    name                    text,
    isdisplayonstackingplan boolean NOT NULL DEFAULT false,
    location                jsonb
);
CREATE INDEX IF NOT EXISTS ix_assetobjects_assetid ON assetobjects (assetid);

CREATE TABLE IF NOT EXISTS floors (
    id            serial PRIMARY KEY,
    assetid       integer NOT NULL,
    assetobjectid integer NOT NULL,
    brokerid      integer NOT NULL,
    number        text,
    "order"       integer NOT NULL DEFAULT 0,
    description   text
);
CREATE INDEX IF NOT EXISTS ix_floors_assetobjectid ON floors (assetobjectid);

CREATE TABLE IF NOT EXISTS assetlandlords (
    id         serial PRIMARY KEY,
    assetid    integer NOT NULL,
    landlordid integer NOT NULL
);

CREATE TABLE IF NOT EXISTS spaces (
    id                   serial PRIMARY KEY,
    assetid              integer NOT NULL,
    assetobjectid        integer NOT NULL,
    floorid              integer NOT NULL,
    brokerid             integer NOT NULL,
    textnumber           text,
    numericnumber        integer,
    type                 integer NOT NULL,
    rentablearea         numeric NOT NULL DEFAULT 0,
    marketingdescription text,
    notes                text,
    minaskingprice       numeric,
    maxaskingprice       numeric,
    isavailable          boolean NOT NULL DEFAULT false,
    availabilitydate     timestamp,
    initialvacantsince   timestamp,
    isarchived           boolean NOT NULL DEFAULT false
);
CREATE INDEX IF NOT EXISTS ix_spaces_assetid ON spaces (assetid);

CREATE TABLE IF NOT EXISTS mastercontracts (
    id                serial PRIMARY KEY,
    brokerid          integer   NOT NULL,
    clientid          integer   NOT NULL,
    dealid            integer,
    renewalstrategyid integer   NOT NULL,
    contractnumber    text,
    startsat          timestamp NOT NULL,
    endsat            timestamp,
    isarchived        boolean   NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS contracts (
    id                             serial PRIMARY KEY,
    mastercontractid               integer   NOT NULL,
    brokerid                       integer,
    clientid                       integer   NOT NULL,
    spaceid                        integer   NOT NULL,
    spacetypeid                    integer   NOT NULL,
    contractnumber                 text,
    startsat                       timestamp NOT NULL,
    endsat                         timestamp NOT NULL,
    rentablearea                   numeric   NOT NULL DEFAULT 0,
    spacemonthlyrentcost           numeric   NOT NULL DEFAULT 0,
    spacemonthlyrentcostpermeter   numeric   NOT NULL DEFAULT 0,
    garagemonthlyrentcost          numeric   NOT NULL DEFAULT 0,
    garagemonthlyrentcostpergarage numeric   NOT NULL DEFAULT 0,
    additionalcosts                numeric   NOT NULL DEFAULT 0,
    othercosts                     numeric   NOT NULL DEFAULT 0,
    vatcosts                       numeric   NOT NULL DEFAULT 0,
    renewalenddate                 timestamp,
    renewaltill                    timestamp,
    renewalvalue                   text
);
CREATE INDEX IF NOT EXISTS ix_contracts_mastercontractid ON contracts (mastercontractid);

-- Daily availability per asset (SpaceAvailabilityStatsRepository).
CREATE TABLE IF NOT EXISTS spaceavailabilitystats (
    date               date    NOT NULL,
    assetid            integer NOT NULL,
    brokerid           integer NOT NULL,
    totalspacesarea    numeric NOT NULL DEFAULT 0,
    totalavailablearea numeric NOT NULL DEFAULT 0,
    PRIMARY KEY (date, assetid)
);

-- Contract comments, attachments and executed deals --------------------------------------------

CREATE TABLE IF NOT EXISTS contractcomments (
    id               serial PRIMARY KEY,
    brokerid         integer   NOT NULL,
    mastercontractid integer   NOT NULL,
    userid           integer   NOT NULL,
    body             text,
    createdat        timestamp NOT NULL
);
CREATE INDEX IF NOT EXISTS ix_contractcomments_mastercontractid ON contractcomments (mastercontractid);

CREATE TABLE IF NOT EXISTS mastercontractattachments (
    id               serial PRIMARY KEY,
    mastercontractid integer   NOT NULL,
    attachmenttypeid integer   NOT NULL,
    filename         text,
    filetype         text,
    url              text,
    uploaddate       timestamp NOT NULL
);

-- Copies of a master contract and its contracts as they stood when a deal was executed.
CREATE TABLE IF NOT EXISTS executedmastercontracts (
    id               serial PRIMARY KEY,
    dealid           integer   NOT NULL,
    mastercontractid integer   NOT NULL,
    clientid         integer   NOT NULL,
    contractnumber   text,
    startsat         timestamp NOT NULL,
    endsat           timestamp,
    dateexecuted     timestamp NOT NULL
);
CREATE INDEX IF NOT EXISTS ix_executedmastercontracts_dealid ON executedmastercontracts (dealid);

CREATE TABLE IF NOT EXISTS executedcontracts (
    id                       serial PRIMARY KEY,
    executedmastercontractid integer NOT NULL,
    contractid               integer NOT NULL,
    spaceid                  integer NOT NULL,
    spacetypeid              integer NOT NULL,
    rentablearea             numeric NOT NULL DEFAULT 0,
    inplacerent              numeric NOT NULL DEFAULT 0
);

-- Deals -----------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS deals (
    id                        serial PRIMARY KEY,
    brokerid                  integer   NOT NULL,
    clientid                  integer   NOT NULL,
    dealtypeid                integer   NOT NULL,
    dealstageid               integer   NOT NULL,
    leaduserid                integer,
    mastercontractid          integer,
    startdate                 timestamp NOT NULL,
    datecreated               timestamp NOT NULL,
    dateexecuted              timestamp,
    datedead                  timestamp,
    isdeleted                 boolean   NOT NULL DEFAULT false,
    rentableareadiscrete      numeric,
    rentableareamin           numeric,
    rentableareamax           numeric,
    lastsetinquirystageat     timestamp,
    lastsetviewingstageat     timestamp,
    lastsetnegotiatingstageat timestamp,
    lastsetunderofferstageat  timestamp,
    lastsetexecutedstageat    timestamp
);
CREATE INDEX IF NOT EXISTS ix_deals_clientid ON deals (clientid);

CREATE TABLE IF NOT EXISTS dealmarkets (
    dealid   integer NOT NULL,
    marketid integer NOT NULL,
    PRIMARY KEY (dealid, marketid)
);

CREATE TABLE IF NOT EXISTS dealspacetypes (
    dealid      integer NOT NULL,
    spacetypeid integer NOT NULL,
    PRIMARY KEY (dealid, spacetypeid)
);

CREATE TABLE IF NOT EXISTS dealoptions (
    id     serial PRIMARY KEY,
    dealid integer NOT NULL
);

-- Removing an option or option object removes what hangs off it, whatever order the callers delete in.
CREATE TABLE IF NOT EXISTS dealoptionobjects (
    id              serial PRIMARY KEY,
    dealoptionid    integer NOT NULL REFERENCES dealoptions (id) ON DELETE CASCADE,
    assetobjectid   integer NOT NULL,
    isfullyassigned boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS dealoptionspaces (
    id                 serial PRIMARY KEY,
    dealoptionobjectid integer NOT NULL REFERENCES dealoptionobjects (id) ON DELETE CASCADE,
    spaceid            integer NOT NULL
);

CREATE TABLE IF NOT EXISTS dealattachments (
    id               serial PRIMARY KEY,
    dealid           integer   NOT NULL,
    attachmenttypeid integer   NOT NULL,
    filename         text,
    filetype         text,
    url              text,
    uploaddate       timestamp NOT NULL
);

CREATE TABLE IF NOT EXISTS dealrepresentatives (
    id                     serial PRIMARY KEY,
    dealid                 integer NOT NULL,
    representativeid       integer NOT NULL,
    representativetypeid   integer NOT NULL DEFAULT 0,
    dealclientid           integer NOT NULL DEFAULT 0,
    representativeclientid integer NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS dealcomments (
    id        serial PRIMARY KEY,
    dealid    integer   NOT NULL,
    userid    integer   NOT NULL,
    body      text,
    createdat timestamp NOT NULL
);
CREATE INDEX IF NOT EXISTS ix_dealcomments_dealid ON dealcomments (dealid);

-- DealDeadStageInformation: Outcome, Reason and UserName are read from the lookups and users.
CREATE TABLE IF NOT EXISTS dealdeadstageinformations (
    id        serial PRIMARY KEY,
    dealid    integer   NOT NULL,
    outcomeid integer   NOT NULL,
    reasonid  integer   NOT NULL,
    notes     text,
    userid    integer   NOT NULL DEFAULT 0,
    timestamp timestamp NOT NULL
);
