-- The DRARIRA database: the tables and columns that StandaloneBot's DataAccess reads.
CREATE SCHEMA [Execution];
GO
CREATE SCHEMA [Equipment];
GO
CREATE TABLE [Execution].[DeliveryUnitStatus] (
    DeliveryUnitId nvarchar(50) NOT NULL PRIMARY KEY,
    state nvarchar(50) NOT NULL
);
CREATE TABLE [Execution].[ProductionOrder] (
    ProductionOrderId nvarchar(50) NOT NULL PRIMARY KEY,
    DeliveryUnit nvarchar(50) NOT NULL,
    DispatchReceived datetime NULL
);
CREATE TABLE [Equipment].[Equipment] (
    Id int NOT NULL PRIMARY KEY,
    Name nvarchar(50) NOT NULL,
    EquipmentType nvarchar(50) NOT NULL
);
CREATE TABLE [Equipment].[EquipmentTypeAttribute] (
    Id int NOT NULL PRIMARY KEY,
    EquipmentTypeAttributeId nvarchar(50) NOT NULL
);
CREATE TABLE [Equipment].[EquipmentAttribute] (
    EquipmentKey int NOT NULL,
    EquipmentTypeAttributeKey int NOT NULL,
    AttributeValue nvarchar(50) NULL
);
