-- The catalogue database's tables and columns that SqlRequest reads and writes
-- (through the SQL builders in DORRATEC/NetworkService/RequestQueries.Sql.cs).
-- Status columns hold AssetPipelineConfig's DB_Status, DB_Test_Status and DB_PIM_Status values.

CREATE TABLE series (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL,
    status INT NOT NULL DEFAULT 1,
    draft TINYINT NOT NULL DEFAULT 0,
    test_status INT NOT NULL DEFAULT 1,
    pimStatus INT NULL,
    smartAssets TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE product (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    productNumber VARCHAR(255) NOT NULL,
    seriesId BIGINT NULL,
    status INT NOT NULL DEFAULT 1,
    draft TINYINT NOT NULL DEFAULT 0,
    test_status INT NULL,
    pimStatus INT NULL
);

-- An asset bundle of one platform (type: "windows", "webgl").
CREATE TABLE dorratecMedia (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    type VARCHAR(32) NOT NULL,
    assetBundle VARCHAR(255) NOT NULL,
    assetBundleVersion VARCHAR(255) NOT NULL
);

CREATE TABLE seriesDorratecMedia (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    seriesId BIGINT NOT NULL,
    dorratecMediaId BIGINT NOT NULL
);

CREATE TABLE productDorratecMedia (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    productId BIGINT NOT NULL,
    dorratecMediaId BIGINT NOT NULL
);

CREATE TABLE dorratecMountingOffsets (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    mountHeight VARCHAR(64) NULL,
    handicapHeight VARCHAR(64) NULL,
    childHeight VARCHAR(64) NULL,
    mountTop VARCHAR(64) NULL,
    mountUnder VARCHAR(64) NULL,
    mountCountertop VARCHAR(64) NULL,
    OBCHeight VARCHAR(64) NULL,
    ADAHeight VARCHAR(64) NULL,
    NBCHeight VARCHAR(64) NULL
);

CREATE TABLE seriesDorratecMountingOffsets (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    seriesId BIGINT NOT NULL,
    dorratecMountingOffsetsId BIGINT NOT NULL
);

CREATE TABLE productDorratecMountingOffsets (
    id BIGINT AUTO_INCREMENT PRIMARY KEY,
    productId BIGINT NOT NULL,
    dorratecMountingOffsetsId BIGINT NOT NULL
);
