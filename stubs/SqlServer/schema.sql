-- Schéma du remplaçant SQL Server : les tables et colonnes que les requêtes du programme nomment.
CREATE TABLE SaleDocument (
    Id INTEGER PRIMARY KEY,
    DocumentNumber NVARCHAR(20),
    NumberPrefix NVARCHAR(10),
    CustomerName NVARCHAR(100),
    DocumentDate DATETIME,
    AmountVatExcluded DECIMAL(18,2),
    VatAmount DECIMAL(18,2),
    AmountVatIncluded DECIMAL(18,2)
);

CREATE TABLE SaleDocumentLine (
    Id INTEGER PRIMARY KEY,
    DocumentId INTEGER REFERENCES SaleDocument (Id),
    LineOrder INTEGER,
    ItemId NVARCHAR(40),
    DescriptionClear NVARCHAR(400),
    Quantity DECIMAL(18,2),
    SalePriceVatExcluded DECIMAL(18,2),
    UnitDiscountRate DECIMAL(18,2),
    NetAmountVatExcluded DECIMAL(18,2)
);

CREATE TABLE VehicleModel (
    Id INTEGER PRIMARY KEY,
    VehicleBrandId NVARCHAR(40),
    Caption NVARCHAR(100)
);

CREATE TABLE VehicleAssociatedSaleDocument (
    Id INTEGER PRIMARY KEY,
    SaleDocumentId INTEGER REFERENCES SaleDocument (Id),
    VehicleModelId INTEGER REFERENCES VehicleModel (Id),
    VehicleRegistrationNumber NVARCHAR(20),
    VehicleMileage INTEGER
);
