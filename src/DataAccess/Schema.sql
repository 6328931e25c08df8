-- Esquema de MIROLIX Core (PostgreSQL). Se puede volver a cargar: borra y crea el esquema mirolix.
DROP SCHEMA IF EXISTS mirolix CASCADE;
CREATE SCHEMA mirolix;
SET search_path TO mirolix;

-- Geografía
CREATE TABLE Country (
    Id        varchar(36) PRIMARY KEY,
    Code      varchar(10) NOT NULL UNIQUE,
    Name      varchar(100) NOT NULL,
    IsEnabled boolean NOT NULL DEFAULT true
);

CREATE TABLE Region (
    Id        varchar(36) PRIMARY KEY,
    IdCountry varchar(36) NOT NULL REFERENCES Country (Id),
    Code      varchar(10) NOT NULL UNIQUE,
    Name      varchar(100) NOT NULL
);

CREATE TABLE Province (
    Id       varchar(36) PRIMARY KEY,
    IdRegion varchar(36) NOT NULL REFERENCES Region (Id),
    Name     varchar(100) NOT NULL
);

CREATE TABLE District (
    Id         varchar(36) PRIMARY KEY,
    IdProvince varchar(36) NOT NULL REFERENCES Province (Id),
    Name       varchar(100) NOT NULL
);

-- Catálogos
CREATE TABLE Contributor (
    Id   serial PRIMARY KEY,
    Code varchar(20) NOT NULL UNIQUE,
    Name varchar(200) NOT NULL
);

CREATE TABLE EntityType (
    Id   varchar(36) PRIMARY KEY,
    Name varchar(100) NOT NULL UNIQUE
);
INSERT INTO EntityType (Id, Name) VALUES
    ('8f1c2a4e-0b1d-4c55-9a31-3d2e6f7a8b01', 'Empresa'),
    ('8f1c2a4e-0b1d-4c55-9a31-3d2e6f7a8b02', 'Proveedor'),
    ('8f1c2a4e-0b1d-4c55-9a31-3d2e6f7a8b03', 'Organismo público');

CREATE TABLE Prefix (
    Id           varchar(36) PRIMARY KEY,
    Name         varchar(20) NOT NULL UNIQUE,
    Description  varchar(200),
    IsDisabled   boolean NOT NULL DEFAULT false,
    IdUserEditor varchar(36)
);

CREATE TABLE UserType (
    Id        varchar(36) PRIMARY KEY,
    Name      varchar(100) NOT NULL UNIQUE,
    IsEnabled boolean NOT NULL DEFAULT true
);

CREATE TABLE WebClass (
    Id   serial PRIMARY KEY,
    Name varchar(100) NOT NULL UNIQUE
);

CREATE TABLE WebIcon (
    Id   serial PRIMARY KEY,
    Name varchar(100) NOT NULL UNIQUE
);

-- Mapa del sitio: nodos del menú y su relación padre-hijo
CREATE TABLE SiteMapNode (
    key         varchar(36) PRIMARY KEY,
    title       varchar(100) NOT NULL,
    description varchar(200),
    site        varchar(100),
    controller  varchar(100),
    action      varchar(100)
);

CREATE TABLE SiteMapRelation (
    ParentKey varchar(36) NOT NULL REFERENCES SiteMapNode (key) ON DELETE CASCADE,
    ChildKey  varchar(36) NOT NULL REFERENCES SiteMapNode (key) ON DELETE CASCADE,
    PRIMARY KEY (ParentKey, ChildKey)
);

-- Permisos y grupos de permisos
CREATE TABLE AspNetRoles (
    Id   varchar(36) PRIMARY KEY,
    Name varchar(256) NOT NULL UNIQUE
);

CREATE TABLE "Group" (
    Id        varchar(36) PRIMARY KEY,
    Name      varchar(256) NOT NULL UNIQUE,
    CreatedAt timestamp NOT NULL,
    UpdatedAt timestamp
);

CREATE TABLE GroupRole (
    IdGroup   varchar(36) NOT NULL REFERENCES "Group" (Id),
    IdRole    varchar(36) NOT NULL REFERENCES AspNetRoles (Id),
    CreatedAt timestamp NOT NULL,
    UpdatedAt timestamp,
    PRIMARY KEY (IdGroup, IdRole)
);

-- Empresas, entidades y usuarios
CREATE TABLE Company (
    Id   varchar(36) PRIMARY KEY,
    Rut  varchar(20) NOT NULL UNIQUE,
    Name varchar(200) NOT NULL
);

CREATE TABLE Entity (
    Id           varchar(36) PRIMARY KEY,
    IdEntityType varchar(36) NOT NULL REFERENCES EntityType (Id),
    Name         varchar(200) NOT NULL
);

CREATE TABLE AspNetUsers (
    Id           varchar(36) PRIMARY KEY,
    UserName     varchar(256) NOT NULL UNIQUE,
    Email        varchar(256),
    PasswordHash varchar(200),
    Name         varchar(200),
    Rut          varchar(20),
    Phone        varchar(50),
    Observation  varchar(500),
    TeamViewerId varchar(50),
    IdUserType   varchar(36) REFERENCES UserType (Id),
    IdEntity     varchar(36) REFERENCES Entity (Id),
    IsActive     boolean NOT NULL DEFAULT true
);

-- Usuarios de cada empresa
CREATE TABLE CompanyUser (
    IdCompany varchar(36) NOT NULL REFERENCES Company (Id),
    IdUser    varchar(36) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    PRIMARY KEY (IdCompany, IdUser)
);

-- Permisos de cada usuario por empresa: los de un grupo (IdGroup) o propios (IdGroup nulo)
CREATE TABLE AspNetUserRoles (
    UserId    varchar(36) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    RoleId    varchar(36) NOT NULL REFERENCES AspNetRoles (Id),
    IdGroup   varchar(36) REFERENCES "Group" (Id),
    IdCompany varchar(36) NOT NULL REFERENCES Company (Id),
    UNIQUE NULLS NOT DISTINCT (UserId, RoleId, IdGroup, IdCompany)
);

-- Grupos de permisos de cada usuario por empresa
CREATE TABLE UserGroup (
    IdUser    varchar(36) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    IdGroup   varchar(36) NOT NULL REFERENCES "Group" (Id),
    IdCompany varchar(36) NOT NULL REFERENCES Company (Id),
    CreatedAt timestamp NOT NULL,
    PRIMARY KEY (IdUser, IdGroup, IdCompany)
);

-- Ambientes: empresas en que trabaja cada usuario
CREATE TABLE UserEnvironment (
    IdUser    varchar(36) NOT NULL REFERENCES AspNetUsers (Id) ON DELETE CASCADE,
    IdCompany varchar(36) NOT NULL REFERENCES Company (Id),
    PRIMARY KEY (IdUser, IdCompany)
);

-- Bitácora de actividad de los usuarios
CREATE TABLE UserLog (
    Id          varchar(36) PRIMARY KEY,
    LogType     varchar(50) NOT NULL,
    KeyWords    text,
    Description text,
    Params      text,
    Url         varchar(2000),
    AccessDate  timestamp NOT NULL,
    Area        varchar(100),
    Controller  varchar(100),
    Action      varchar(100),
    IdUser      varchar(36),
    UserName    varchar(256),
    DevicesIds  text
);
