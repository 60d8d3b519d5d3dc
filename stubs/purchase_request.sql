-- Schema of the stand-in database behind stubs/IntexReptServBLClient.cs. The text columns are
-- latin1, so GB2312 bytes stored there come back as the ISO-8859-1 characters that
-- YARNREQUESTData decodes. ABPNEUDAT is a yyyymmdd date, 0 where undated.
CREATE TABLE purchase_request
(
    GAAUFKRS VARCHAR(2),
    GAAUFLFD VARCHAR(4),
    GAAUFPOS VARCHAR(3),
    ABPNEUDAT INT NOT NULL DEFAULT 0,
    FACTORY VARCHAR(40),
    TYPE VARCHAR(10),
    FABRIC VARCHAR(20),
    GAART VARCHAR(20),
    GSGARNBEZ VARCHAR(40),
    GAFARBE VARCHAR(10),
    GSCBEZ VARCHAR(40),
    REQWEI DECIMAL(12, 2)
) CHARACTER SET latin1;
