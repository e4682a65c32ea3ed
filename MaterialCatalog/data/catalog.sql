-- Material catalog shipped with the app: schema and a few rows.
-- Build the database file by running this script on an empty SQLite file.
-- Numbers for sizes and temperatures are stored times 1000; size -1000 means endless.

CREATE TABLE multilanguagestring (
    translation_id INTEGER PRIMARY KEY,
    category TEXT,
    value_key TEXT,
    de_DE TEXT,
    en_US TEXT
);

CREATE TABLE property (
    property_key TEXT PRIMARY KEY,
    property_order INTEGER,
    property_type TEXT,
    property_render_mode TEXT,
    property_visible INTEGER,
    property_name__t9n INTEGER
);

CREATE TABLE resistance (
    resistance_id INTEGER PRIMARY KEY,
    property_key TEXT,
    resistance_name__t9n INTEGER,
    resistance_description__t9n INTEGER,
    resistance_note__t9n INTEGER,
    resistance_level_name__t9n INTEGER,
    resistance_level_description__t9n INTEGER
);

CREATE TABLE filter (
    filter_id INTEGER PRIMARY KEY,
    filter_order INTEGER,
    filter_name__t9n INTEGER,
    property_key TEXT,
    is_free_range INTEGER,
    filter_choice TEXT,
    property_render_mode TEXT
);

CREATE TABLE filter_entry (
    filter_entry_id INTEGER PRIMARY KEY,
    filter_id INTEGER,
    filter_entry_order INTEGER,
    filter_entry_name__t9n INTEGER,
    filter_entry_name TEXT,
    filter_entry_description__t9n INTEGER,
    value_key TEXT,
    expression_type TEXT,
    table_name TEXT,
    column_name TEXT,
    value_reference INTEGER,
    value_number_exact INTEGER,
    value_number_range_min INTEGER,
    value_number_range_max INTEGER,
    value_text TEXT
);

-- A property's columns stand next to each other: "<key>", or "<key>__<id>" plus "<key>__any".
CREATE TABLE material (
    material_id INTEGER PRIMARY KEY,
    material_article TEXT,
    material_name TEXT,
    material_thumbnail TEXT,
    material_prio1 INTEGER,
    material_prio2 INTEGER,
    material_text_search TEXT,
    has_matfiles TEXT,
    material_description__t9n INTEGER,
    material_type INTEGER,
    size INTEGER,
    color__401 INTEGER,
    color__402 INTEGER,
    color__any INTEGER,
    chemical_resistance__1 INTEGER,
    chemical_resistance__2 INTEGER,
    chemical_resistance__any INTEGER,
    temperature_max INTEGER,
    wizard_app_type1 INTEGER,
    wizard_app_type2 INTEGER
);

CREATE TABLE matfile (
    matfile_id INTEGER PRIMARY KEY,
    matfile_article TEXT,
    matfile_filename TEXT,
    matfile_layout_name TEXT,
    matfile_relation_string TEXT
);

CREATE TABLE lnk_material_matfile (
    matfile_id INTEGER,
    material_id INTEGER
);

CREATE TABLE material_resistance (
    resistance_predicate_properties_id INTEGER PRIMARY KEY,
    material_id INTEGER,
    resistance_id INTEGER,
    printer_name__t9n INTEGER,
    ink_name__t9n INTEGER
);

CREATE TABLE material_accessory (
    material_id INTEGER,
    linked_material_id INTEGER
);

CREATE TABLE competitives (
    competitives_id INTEGER PRIMARY KEY,
    competitives_article TEXT,
    competitives_name TEXT,
    competitives_text_search TEXT,
    competitives_manufacturer__t9n INTEGER
);

CREATE TABLE lnk_material_competitives (
    material_id INTEGER,
    competitives_id INTEGER
);

INSERT INTO multilanguagestring (translation_id, category, value_key, de_DE, en_US) VALUES
    (101, 'filter', 'material_type', 'Materialart', 'Material type'),
    (102, 'filter', 'size', 'Größe', 'Size'),
    (103, 'filter', 'color', 'Farbe', 'Colour'),
    (104, 'property', 'temperature_max', 'Max. Temperatur', 'Max. temperature'),
    (105, 'property', 'chemical_resistance', 'Chemikalienbeständigkeit', 'Chemical resistance'),
    (201, 'material', 'm100', 'Weiße Polyesteretiketten', 'White polyester labels'),
    (301, 'material_type', 'polyester', 'Polyester', 'Polyester'),
    (302, 'material_type', 'paper', 'Papier', 'Paper'),
    (303, 'material_type', 'vinyl', 'Vinyl', 'Vinyl'),
    (401, 'color', 'white', 'Weiß', 'White'),
    (402, 'color', 'yellow', 'Gelb', 'Yellow'),
    (502, 'resistance', 'chemical_resistance_description', 'Beständigkeit gegen Öl und Lösemittel', 'Resistance to oil and solvents'),
    (503, 'resistance', 'chemical_resistance_note', NULL, 'Tested at room temperature'),
    (511, 'resistance_level', 'low', 'Gering', 'Low'),
    (512, 'resistance_level', 'high', 'Hoch', 'High'),
    (521, 'resistance_level', 'low_description', 'Kurzer Kontakt', 'Short contact'),
    (522, 'resistance_level', 'high_description', 'Dauerkontakt', 'Lasting contact'),
    (601, 'printer', 'thermomark_roll', 'THERMOMARK ROLL', 'THERMOMARK ROLL'),
    (602, 'printer', 'thermomark_card', 'THERMOMARK CARD', 'THERMOMARK CARD'),
    (611, 'ink', 'black', 'Schwarz', 'Black'),
    (701, 'manufacturer', 'acme', 'Acme', 'Acme'),
    (702, 'manufacturer', 'brandt', 'Brandt', 'Brandt'),
    (801, 'wizard_app_type', 'cable_marking', 'Kabelkennzeichnung', 'Cable marking'),
    (802, 'wizard_app_type', 'terminal_marking', 'Klemmenkennzeichnung', 'Terminal marking'),
    (901, 'size', 'size_endless', 'Endlos', 'Endless');

INSERT INTO property (property_key, property_order, property_type, property_render_mode, property_visible, property_name__t9n) VALUES
    ('material_type', 1, 'L_STRING', 'SINGLE_VALUE', 1, 101),
    ('size', 2, 'FLOAT', 'SINGLE_VALUE', 1, 102),
    ('color', 3, 'L_STRING', 'MANY_VALUES', 1, 103),
    ('chemical_resistance', 4, 'L_RESISTANCE', 'MANY_VALUES', 1, 105),
    ('temperature_max', 5, 'INTEGER', 'SINGLE_VALUE', 1, 104);

INSERT INTO resistance (resistance_id, property_key, resistance_name__t9n, resistance_description__t9n, resistance_note__t9n, resistance_level_name__t9n, resistance_level_description__t9n) VALUES
    (1, 'chemical_resistance', 105, 502, 503, 511, 521),
    (2, 'chemical_resistance', 105, 502, 503, 512, 522);

INSERT INTO filter (filter_id, filter_order, filter_name__t9n, property_key, is_free_range, filter_choice, property_render_mode) VALUES
    (1, 1, 101, 'material_type', 0, 'SINGLE_CHOICE', 'SINGLE_VALUE'),
    (2, 2, 102, 'size', 1, 'MULTIPLE_CHOICE', 'SINGLE_VALUE'),
    (3, 3, 103, 'color', 0, 'MULTIPLE_CHOICE', 'MANY_VALUES'),
    (4, 4, 105, 'chemical_resistance', 0, 'MULTIPLE_CHOICE', 'MANY_VALUES');

-- Entries 91 and 92 name the competitor manufacturers; they belong to no listed filter.
INSERT INTO filter_entry (filter_entry_id, filter_id, filter_entry_order, filter_entry_name__t9n, filter_entry_name, filter_entry_description__t9n, value_key, expression_type, table_name, column_name, value_reference, value_number_exact, value_number_range_min, value_number_range_max, value_text) VALUES
    (11, 1, 1, 301, NULL, NULL, 'polyester', 'REFERENCE', 'material', 'material_type', 301, NULL, NULL, NULL, NULL),
    (12, 1, 2, 302, NULL, NULL, 'paper', 'REFERENCE', 'material', 'material_type', 302, NULL, NULL, NULL, NULL),
    (13, 1, 3, 303, NULL, NULL, 'vinyl', 'REFERENCE', 'material', 'material_type', 303, NULL, NULL, NULL, NULL),
    (21, 2, 1, NULL, '10 mm', NULL, 'size_10', 'EXACT', 'material', 'size', NULL, 10000, NULL, NULL, NULL),
    (22, 2, 2, NULL, '25 mm', NULL, 'size_25', 'EXACT', 'material', 'size', NULL, 25000, NULL, NULL, NULL),
    (23, 2, 3, NULL, '50 mm', NULL, 'size_50', 'EXACT', 'material', 'size', NULL, 50000, NULL, NULL, NULL),
    (24, 2, 4, 901, NULL, NULL, 'size_endless', 'EXACT', 'material', 'size', NULL, -1000, NULL, NULL, NULL),
    (31, 3, 1, 401, NULL, NULL, 'white', 'REFERENCE', 'material', 'color__401', 401, NULL, NULL, NULL, NULL),
    (32, 3, 2, 402, NULL, NULL, 'yellow', 'REFERENCE', 'material', 'color__402', 402, NULL, NULL, NULL, NULL),
    (41, 4, 1, 511, NULL, 521, 'low', 'REFERENCE', 'material', 'chemical_resistance__1', 1, NULL, NULL, NULL, NULL),
    (42, 4, 2, 512, NULL, 522, 'high', 'REFERENCE', 'material', 'chemical_resistance__2', 2, NULL, NULL, NULL, NULL),
    (91, 90, 1, 701, NULL, NULL, 'acme', 'REFERENCE', NULL, NULL, 701, NULL, NULL, NULL, NULL),
    (92, 90, 2, 702, NULL, NULL, 'brandt', 'REFERENCE', NULL, NULL, 702, NULL, NULL, NULL, NULL);

INSERT INTO material (material_id, material_article, material_name, material_thumbnail, material_prio1, material_prio2, material_text_search, has_matfiles, material_description__t9n, material_type, size, color__401, color__402, color__any, chemical_resistance__1, chemical_resistance__2, chemical_resistance__any, temperature_max, wizard_app_type1, wizard_app_type2) VALUES
    (1, 'M-100', 'Polyester label white 25 mm', 'm100.png', 1, 1, 'm100polyesterlabelwhite25mm', '1', 201, 301, 25000, 401, NULL, 1, NULL, 2, 1, 120000, 801, NULL),
    (2, 'M-200', 'Paper label yellow 10 mm', NULL, 1, 2, 'm200paperlabelyellow10mm', '0', NULL, 302, 10000, NULL, 402, 1, NULL, NULL, NULL, 80000, 801, 802),
    (3, 'M-300', 'Vinyl tape white/yellow endless', NULL, 2, 1, 'm300vinyltapewhiteyellowendless', '1', NULL, 303, -1000, 401, 402, 1, NULL, NULL, NULL, NULL, 802, NULL),
    (4, 'M-400', 'Polyester label yellow 50 mm', NULL, 1, 3, 'm400polyesterlabelyellow50mm', '0', NULL, 301, 50000, NULL, 402, 1, NULL, NULL, NULL, 150000, NULL, NULL),
    (5, 'A-900', 'Ribbon cartridge black', NULL, 9, 9, 'a900ribboncartridgeblack', '0', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);

INSERT INTO matfile (matfile_id, matfile_article, matfile_filename, matfile_layout_name, matfile_relation_string) VALUES
    (1, 'M-100', 'M-100_roll.mat', 'Roll layout', 'A1,D16'),
    (2, 'M-100', 'M-100_card.mat', 'Card layout', 'A1,D17'),
    (3, 'M-300', 'M-300_roll.mat', 'Tape layout', 'A2,D16');

INSERT INTO lnk_material_matfile (matfile_id, material_id) VALUES
    (1, 1),
    (2, 1),
    (3, 3);

INSERT INTO material_resistance (resistance_predicate_properties_id, material_id, resistance_id, printer_name__t9n, ink_name__t9n) VALUES
    (1, 1, 2, 601, 611),
    (2, 1, 2, 602, 611);

INSERT INTO material_accessory (material_id, linked_material_id) VALUES
    (1, 5);

INSERT INTO competitives (competitives_id, competitives_article, competitives_name, competitives_text_search, competitives_manufacturer__t9n) VALUES
    (1, 'AC-25W', 'Acme label 25 white', 'ac25wacmelabel25white', 701),
    (2, 'AC-10Y', 'Acme label 10 yellow', 'ac10yacmelabel10yellow', 701),
    (3, 'BR-50Y', 'Brandt label 50 yellow', 'br50ybrandtlabel50yellow', 702);

INSERT INTO lnk_material_competitives (material_id, competitives_id) VALUES
    (1, 1),
    (2, 2),
    (4, 3);
