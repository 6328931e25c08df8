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
