-- Sample rows of the DRARIRA database, for trying and testing StandaloneBot.
INSERT INTO [Execution].[DeliveryUnitStatus] VALUES ('DU100', 'Planned'), ('DU200', 'Released');
INSERT INTO [Execution].[ProductionOrder] VALUES
    ('PO1001', 'DU100', '2026-12-01 08:30:00'), ('PO1002', 'DU100', NULL), ('PO2001', 'DU200', NULL);
INSERT INTO [Equipment].[Equipment] VALUES
    (1, 'Station A', 'WORKCELL'), (2, 'Station B', 'WORKCELL'), (3, 'Line 1', 'LINE'), (4, 'Station C', 'WORKCELL');
INSERT INTO [Equipment].[EquipmentTypeAttribute] VALUES (10, 'ExternalProducer'), (11, 'Capacity');
INSERT INTO [Equipment].[EquipmentAttribute] VALUES
    (1, 10, 'True'), (2, 10, 'False'), (3, 10, 'True'), (4, 11, 'True');
