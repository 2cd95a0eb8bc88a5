-- VMGold database of the data-access layer, in its plainest working form, written for PostgreSQL 15,
-- the engine of the SQL Server stand-in (stubs/SqlServerStandIn): each stored procedure that the
-- layer calls is a function in schema dbo, named as the procedure, with its parameters named as the
-- layer names them, lower-cased. Procedures that return several result sets return SETOF refcursor.
CREATE SCHEMA dbo;
SET search_path = dbo;

-- Risk appetites -------------------------------------------------------------------------------
CREATE TABLE dbo.UMRiskAppe (
  RiskAppeID serial PRIMARY KEY, RiskAppeDesc text, Equity numeric, Balanced numeric, Debt numeric);

CREATE FUNCTION dbo.spRiskAppetiteSave(equity numeric, balanced numeric, debt numeric, riskappetiteid integer)
RETURNS void LANGUAGE sql AS $$
  UPDATE dbo.UMRiskAppe r SET Equity = $1, Balanced = $2, Debt = $3 WHERE r.RiskAppeID = $4;
$$;

CREATE FUNCTION dbo.spRiskAppetiteGet()
RETURNS TABLE ("RiskAppeID" integer, "RiskAppeDesc" text, "Equity" numeric, "Balanced" numeric, "Debt" numeric)
LANGUAGE sql AS $$
  SELECT RiskAppeID, RiskAppeDesc, Equity, Balanced, Debt FROM dbo.UMRiskAppe ORDER BY RiskAppeID;
$$;

-- Scenarios ------------------------------------------------------------------------------------
CREATE TABLE dbo.UMScenMast (ScenID serial PRIMARY KEY, ScenDesc text NOT NULL, ModiBy integer);
CREATE TABLE dbo.UMScenDeta (
  ScenDetaID serial PRIMARY KEY, ScenID integer NOT NULL REFERENCES dbo.UMScenMast ON DELETE CASCADE,
  ProjYear integer, Equity numeric, Balanced numeric, Debt numeric);

CREATE FUNCTION dbo.spScenarioSave(scenarioname text, userid integer, INOUT scenarioid integer, INOUT message text)
LANGUAGE plpgsql AS $$
BEGIN
  message := '';
  IF EXISTS (SELECT 1 FROM dbo.UMScenMast m WHERE m.ScenDesc = scenarioname AND m.ScenID <> scenarioid) THEN
    message := 'Scenario ' || scenarioname || ' already exists.';
  ELSIF scenarioid = 0 THEN
    INSERT INTO dbo.UMScenMast (ScenDesc, ModiBy) VALUES (scenarioname, userid) RETURNING ScenID INTO scenarioid;
  ELSE
    UPDATE dbo.UMScenMast m SET ScenDesc = scenarioname, ModiBy = userid WHERE m.ScenID = scenarioid;
  END IF;
END $$;

CREATE FUNCTION dbo.spScenarioPerformanceSave(projectionyear integer, equity numeric, balanced numeric,
  debt numeric, scenarioid integer, scenariodetailid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(scenariodetailid, 0) = 0 THEN
    INSERT INTO dbo.UMScenDeta (ScenID, ProjYear, Equity, Balanced, Debt)
    VALUES (scenarioid, projectionyear, equity, balanced, debt);
  ELSE
    UPDATE dbo.UMScenDeta d SET ProjYear = projectionyear, Equity = $2, Balanced = $3, Debt = $4
    WHERE d.ScenDetaID = scenariodetailid AND d.ScenID = scenarioid;
  END IF;
END $$;

CREATE FUNCTION dbo.spScenarioGetRow(scenarioid integer)
RETURNS TABLE ("ScenID" integer, "ScenDesc" text, "ModiBy" integer) LANGUAGE sql AS $$
  SELECT ScenID, ScenDesc, ModiBy FROM dbo.UMScenMast WHERE ScenID = $1;
$$;

CREATE FUNCTION dbo.spScenarioPerformanceDetailsGet(scenarioid integer)
RETURNS TABLE ("ScenDetaID" integer, "ScenID" integer, "ProjYear" integer, "Equity" numeric,
  "Balanced" numeric, "Debt" numeric, "RowStatus" integer) LANGUAGE sql AS $$
  SELECT ScenDetaID, ScenID, ProjYear, Equity, Balanced, Debt, 0 FROM dbo.UMScenDeta
  WHERE ScenID = $1 ORDER BY ProjYear;
$$;

-- orderby is a bracketed column name, [ScenDesc], as the caller builds it.
CREATE FUNCTION dbo.spScenarioGetKeyRows(orderby text)
RETURNS TABLE ("ScenID" integer, "ScenDesc" text) LANGUAGE plpgsql AS $$
DECLARE col text := replace(substr(orderby, 2, length(orderby) - 2), ']]', ']');
BEGIN
  RETURN QUERY EXECUTE format('SELECT * FROM (SELECT ScenID AS "ScenID", ScenDesc AS "ScenDesc" FROM dbo.UMScenMast) k ORDER BY %I',
    CASE WHEN coalesce(col, '') = '' THEN 'ScenID' ELSE col END);
END $$;

CREATE FUNCTION dbo.spScenarioDelete(scenarioid integer, INOUT message text)
LANGUAGE plpgsql AS $$
BEGIN
  message := '';
  IF EXISTS (SELECT 1 FROM dbo.UMPSQuotDeta q WHERE q.ScenID = scenarioid) THEN
    message := 'The scenario is used by a quotation and cannot be deleted.';
  ELSE
    DELETE FROM dbo.UMScenMast m WHERE m.ScenID = scenarioid;
  END IF;
END $$;

-- Quotations: the master of every quotation type, and the type-1 details ------------------------
CREATE TABLE dbo.UMFund (FundID serial PRIMARY KEY, FundName text, FundCate integer);
CREATE TABLE dbo.UMPSQuotMast (
  QuotID serial PRIMARY KEY, QuotNumb text, QuotDate timestamp, CustName text, QuotType integer, ModiBy integer);
CREATE TABLE dbo.UMPSQuotDeta (
  QuotID integer PRIMARY KEY REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE, PresAge integer, RetiAge integer,
  GrosInco integer, TaxRate numeric, TaxAmou integer, NettInco integer, BasicExpe integer, LifeStylExpe integer,
  BasiInflRate numeric, LifeStylInflRate numeric, SurpInco integer, InsuPrem integer, SecuInve integer,
  BalaAvai integer, MFInveBudgPC numeric, ScenID integer, FundReco integer, ScenProj integer, Graphs integer,
  ModiBy integer);
CREATE TABLE dbo.UMPSIncoProj (
  IncoProjID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE,
  AgeFrom integer, AgeTo integer, Growth numeric);
CREATE TABLE dbo.UMPSInvePatt (
  InvePattID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE,
  AgeFrom integer, AgeTo integer, RiskAppeID integer);
CREATE TABLE dbo.UMPSRecoFund (
  RecoID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE, FundID integer);

CREATE FUNCTION dbo.spQuotationListGet(quottype integer)
RETURNS TABLE ("QuotID" integer, "QuotNumb" text, "QuotDate" timestamp, "CustName" text) LANGUAGE sql AS $$
  SELECT QuotID, QuotNumb, QuotDate, CustName FROM dbo.UMPSQuotMast WHERE QuotType = $1 ORDER BY QuotID;
$$;

CREATE FUNCTION dbo.spQuotationGetRow(quotationid integer)
RETURNS TABLE ("QuotID" integer, "QuotNumb" text, "QuotDate" timestamp, "CustName" text, "ModiBy" integer,
  "PresAge" integer, "RetiAge" integer, "GrosInco" integer, "TaxRate" numeric, "TaxAmou" integer,
  "NettInco" integer, "BasicExpe" integer, "LifeStylExpe" integer, "BasiInflRate" numeric,
  "LifeStylInflRate" numeric, "SurpInco" integer, "InsuPrem" integer, "SecuInve" integer, "BalaAvai" integer,
  "MFInveBudgPC" numeric, "ScenID" integer, "FundReco" integer, "ScenProj" integer, "Graphs" integer)
LANGUAGE sql AS $$
  SELECT m.QuotID, m.QuotNumb, m.QuotDate, m.CustName, m.ModiBy, d.PresAge, d.RetiAge, d.GrosInco, d.TaxRate,
    d.TaxAmou, d.NettInco, d.BasicExpe, d.LifeStylExpe, d.BasiInflRate, d.LifeStylInflRate, d.SurpInco,
    d.InsuPrem, d.SecuInve, d.BalaAvai, d.MFInveBudgPC, d.ScenID, d.FundReco, d.ScenProj, d.Graphs
  FROM dbo.UMPSQuotMast m LEFT JOIN dbo.UMPSQuotDeta d ON d.QuotID = m.QuotID WHERE m.QuotID = $1;
$$;

CREATE FUNCTION dbo.spQuotationSave(quotationnumber text, quotationdate timestamp, customername text,
  quottype integer, INOUT quotationid integer, userid integer)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(quotationid, 0) = 0 THEN
    INSERT INTO dbo.UMPSQuotMast (QuotNumb, QuotDate, CustName, QuotType, ModiBy)
    VALUES (quotationnumber, quotationdate, customername, quottype, userid) RETURNING QuotID INTO quotationid;
  ELSE
    UPDATE dbo.UMPSQuotMast m SET QuotNumb = $1, QuotDate = $2, CustName = $3, QuotType = $4, ModiBy = $6
    WHERE m.QuotID = quotationid;
  END IF;
END $$;

CREATE FUNCTION dbo.spQuotationDetaSave(quotationid integer, presentage integer, retirementage integer,
  grossincome integer, taxrate numeric, taxamount integer, netincome integer, basicexpenses integer,
  lifestyleexpenses integer, basicexpinflationrate numeric, lifestyleexpinflationrate numeric,
  surplusincome integer, insurancepremium integer, securedinvestment integer, balance integer,
  balanceformf numeric, scenarioid numeric, fundrecommendations numeric, scenarioprojection numeric,
  graphs numeric, userid numeric)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMPSQuotDeta VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16,
    $17, $18, $19, $20, $21)
  ON CONFLICT (QuotID) DO UPDATE SET PresAge = $2, RetiAge = $3, GrosInco = $4, TaxRate = $5, TaxAmou = $6,
    NettInco = $7, BasicExpe = $8, LifeStylExpe = $9, BasiInflRate = $10, LifeStylInflRate = $11, SurpInco = $12,
    InsuPrem = $13, SecuInve = $14, BalaAvai = $15, MFInveBudgPC = $16, ScenID = $17, FundReco = $18,
    ScenProj = $19, Graphs = $20, ModiBy = $21;
$$;

-- Deleting the master removes the quotation's own detail rows of every type (ON DELETE CASCADE).
CREATE FUNCTION dbo.spQuotationDelete(quotationid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMPSQuotMast WHERE QuotID = $1;
$$;

-- RowStatus 4 (Existing) keeps an unchanged row as it is when the table is saved back.
CREATE FUNCTION dbo.spIncomeProjectionGet(quotationid integer)
RETURNS TABLE ("IncoProjID" integer, "QuotID" integer, "AgeFrom" integer, "AgeTo" integer, "Growth" numeric,
  "RowStatus" integer) LANGUAGE sql AS $$
  SELECT IncoProjID, QuotID, AgeFrom, AgeTo, Growth, 4 FROM dbo.UMPSIncoProj WHERE QuotID = $1 ORDER BY AgeFrom, IncoProjID;
$$;

CREATE FUNCTION dbo.spIncomeProjectionSave(agefrom integer, ageto integer, growth numeric, quotationid integer,
  incomeprojectionid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(incomeprojectionid, 0) = 0 THEN
    INSERT INTO dbo.UMPSIncoProj (QuotID, AgeFrom, AgeTo, Growth) VALUES (quotationid, $1, $2, $3);
  ELSE
    UPDATE dbo.UMPSIncoProj p SET AgeFrom = $1, AgeTo = $2, Growth = $3 WHERE p.IncoProjID = incomeprojectionid;
  END IF;
END $$;

CREATE FUNCTION dbo.spIncomeProjectionDelete(incomeprojectionid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMPSIncoProj WHERE IncoProjID = $1;
$$;

CREATE FUNCTION dbo.spInvestmentPatternGet(quotationid integer)
RETURNS TABLE ("InvePattID" integer, "QuotID" integer, "AgeFrom" integer, "AgeTo" integer, "RiskAppeID" integer,
  "RowStatus" integer) LANGUAGE sql AS $$
  SELECT InvePattID, QuotID, AgeFrom, AgeTo, RiskAppeID, 4 FROM dbo.UMPSInvePatt WHERE QuotID = $1 ORDER BY AgeFrom, InvePattID;
$$;

CREATE FUNCTION dbo.spInvestmentPatternSave(agefrom integer, ageto integer, riskappetiteid integer,
  quotationid integer, investmentpatternid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(investmentpatternid, 0) = 0 THEN
    INSERT INTO dbo.UMPSInvePatt (QuotID, AgeFrom, AgeTo, RiskAppeID) VALUES (quotationid, $1, $2, $3);
  ELSE
    UPDATE dbo.UMPSInvePatt p SET AgeFrom = $1, AgeTo = $2, RiskAppeID = $3 WHERE p.InvePattID = investmentpatternid;
  END IF;
END $$;

CREATE FUNCTION dbo.spInvestmentPatternDelete(investmentpatternid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMPSInvePatt WHERE InvePattID = $1;
$$;

-- The quotation's funds of a category; called from a screen (iscalledfrom <> 0), every fund of the
-- category, with Select = 1 on those the quotation holds.
CREATE FUNCTION dbo.spRERecommendedFundGet(quotationid integer, fundcategory integer, iscalledfrom integer DEFAULT 0)
RETURNS TABLE ("FundID" integer, "FundName" text, "RecoID" integer, "QuotID" integer, "Select" integer)
LANGUAGE sql AS $$
  SELECT f.FundID, f.FundName, r.RecoID, r.QuotID, CASE WHEN r.RecoID IS NULL THEN 0 ELSE 1 END
  FROM dbo.UMFund f LEFT JOIN dbo.UMPSRecoFund r ON r.FundID = f.FundID AND r.QuotID = $1
  WHERE f.FundCate = $2 AND ($3 <> 0 OR r.RecoID IS NOT NULL) ORDER BY f.FundID;
$$;

CREATE FUNCTION dbo.spRecommendedFundSave(quotationid integer, fundid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMPSRecoFund (QuotID, FundID) VALUES ($1, $2);
$$;

CREATE FUNCTION dbo.spRecommendedFundDelete(recoid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMPSRecoFund WHERE RecoID = $1;
$$;

-- Seed rows of reference data that no job of the layer writes ----------------------------------
INSERT INTO dbo.UMRiskAppe (RiskAppeDesc, Equity, Balanced, Debt) VALUES
  ('Conservative', 20, 30, 50), ('Moderate', 50, 30, 20), ('Aggressive', 80, 10, 10);
INSERT INTO dbo.UMFund (FundName, FundCate) VALUES
  ('Growth Equity Fund', 1), ('Bluechip Equity Fund', 1), ('Tax Saver Equity Fund', 1),
  ('Income Debt Fund', 2), ('Gilt Debt Fund', 2), ('Liquid Debt Fund', 2),
  ('Balanced Advantage Fund', 3), ('Hybrid Equity Fund', 3), ('Monthly Income Fund', 3);
