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

-- orderby is a bracketed column name, [ScenDesc], as the caller builds it, or empty for the default order.
CREATE FUNCTION dbo.spScenarioGetKeyRows(orderby text)
RETURNS TABLE ("ScenID" integer, "ScenDesc" text) LANGUAGE plpgsql AS $$
DECLARE col text := replace(substr(orderby, 2, greatest(length(orderby) - 2, 0)), ']]', ']');
BEGIN
  RETURN QUERY EXECUTE format('SELECT * FROM (SELECT ScenID AS "ScenID", ScenDesc AS "ScenDesc" FROM dbo.UMScenMast) k ORDER BY %I',
    CASE WHEN coalesce(col, '') = '' THEN 'ScenID' ELSE col END);
END $$;

CREATE FUNCTION dbo.spScenarioDelete(scenarioid integer, INOUT message text)
LANGUAGE plpgsql AS $$
BEGIN
  message := '';
  IF EXISTS (SELECT ScenID FROM dbo.UMPSQuotDeta WHERE ScenID = $1 UNION SELECT ScenID FROM dbo.UMFRQuotDeta
             WHERE ScenID = $1 UNION SELECT ScenID FROM dbo.UMMPDQuotDeta WHERE ScenID = $1) THEN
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

-- ULIP quotations (type 2) -----------------------------------------------------------------------
CREATE TABLE dbo.UMRideType (RideType serial PRIMARY KEY, RideDesc text);
CREATE TABLE dbo.UMFRQuotDeta (
  QuotID integer PRIMARY KEY REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE, Dob timestamp, Age integer,
  ModeOfPaym integer, Term integer, InveTerm integer, InstAmou integer, EquiEntrLoad numeric,
  BalaEntrLoad numeric, DebtEntrLoad numeric, InsuComp integer, InsuProd text, SumAssu integer,
  Premium integer, RiskCovePC numeric, RiskCoverGrowPC numeric, IsGrowComp numeric, ApplyRiskGrowAt integer,
  ScenID integer, IsCovePage numeric, IsInveLoadBrea numeric, IsMarkScen numeric, IsInsuBeni numeric,
  IsFundReco numeric, IsGraph numeric);
CREATE TABLE dbo.UMFRRider (
  RideID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE,
  RideType integer, RideSum integer, YearUpto integer);
CREATE TABLE dbo.UMFRCashFlow (
  CashID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE,
  CashYear integer, Amount integer);

-- quottype alone: the list of that type; with a quotation ID and single = 1: that quotation's row.
CREATE FUNCTION dbo.spFRUlipQuotationListGet(quottype integer, quotationid integer DEFAULT NULL, single integer DEFAULT 0)
RETURNS TABLE ("QuotID" integer, "QuotNumb" text, "QuotDate" timestamp, "CustName" text, "ModiBy" integer,
  "Dob" timestamp, "Age" integer, "ModeOfPaym" integer, "Term" integer, "InveTerm" integer, "InstAmou" integer,
  "EquiEntrLoad" numeric, "BalaEntrLoad" numeric, "DebtEntrLoad" numeric, "InsuComp" integer, "InsuProd" text,
  "SumAssu" integer, "Premium" integer, "RiskCovePC" numeric, "RiskCoverGrowPC" numeric, "IsGrowComp" numeric,
  "ApplyRiskGrowAt" integer, "ScenID" integer, "IsCovePage" numeric, "IsInveLoadBrea" numeric,
  "IsMarkScen" numeric, "IsInsuBeni" numeric, "IsFundReco" numeric, "IsGraph" numeric)
LANGUAGE sql AS $$
  SELECT m.QuotID, m.QuotNumb, m.QuotDate, m.CustName, m.ModiBy, d.Dob, d.Age, d.ModeOfPaym, d.Term, d.InveTerm,
    d.InstAmou, d.EquiEntrLoad, d.BalaEntrLoad, d.DebtEntrLoad, d.InsuComp, d.InsuProd, d.SumAssu, d.Premium,
    d.RiskCovePC, d.RiskCoverGrowPC, d.IsGrowComp, d.ApplyRiskGrowAt, d.ScenID, d.IsCovePage, d.IsInveLoadBrea,
    d.IsMarkScen, d.IsInsuBeni, d.IsFundReco, d.IsGraph
  FROM dbo.UMPSQuotMast m LEFT JOIN dbo.UMFRQuotDeta d ON d.QuotID = m.QuotID
  WHERE m.QuotType = $1 AND ($3 <> 1 OR m.QuotID = $2) ORDER BY m.QuotID;
$$;

CREATE FUNCTION dbo.spFRULIPQuotDetaSave(quotationid integer, dob timestamp, age integer, modeofpaym integer,
  term integer, inveterm integer, instamt integer, equientrload numeric, balaentrload numeric,
  debtentrload numeric, insucomp integer, insuprod text, sumassu integer, premium integer, riskcovepc numeric,
  riskcovergrowpc numeric, isgrowcomp numeric, applyriskgrowat integer, scenid integer, iscovepage numeric,
  isinveloadbrea numeric, ismarkscen numeric, isinsubeni numeric, isfundreco numeric, isgraph numeric)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMFRQuotDeta VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16,
    $17, $18, $19, $20, $21, $22, $23, $24, $25)
  ON CONFLICT (QuotID) DO UPDATE SET Dob = $2, Age = $3, ModeOfPaym = $4, Term = $5, InveTerm = $6, InstAmou = $7,
    EquiEntrLoad = $8, BalaEntrLoad = $9, DebtEntrLoad = $10, InsuComp = $11, InsuProd = $12, SumAssu = $13,
    Premium = $14, RiskCovePC = $15, RiskCoverGrowPC = $16, IsGrowComp = $17, ApplyRiskGrowAt = $18, ScenID = $19,
    IsCovePage = $20, IsInveLoadBrea = $21, IsMarkScen = $22, IsInsuBeni = $23, IsFundReco = $24, IsGraph = $25;
$$;

-- A new quotation (isnew = 1) gets one blank row per rider type to fill in.
CREATE FUNCTION dbo.spFRUlipRidersGet(quotationid integer, isnew integer DEFAULT 0)
RETURNS TABLE ("RideID" integer, "RideType" integer, "RideDesc" text, "Sum" integer, "Year Upto" integer)
LANGUAGE sql AS $$
  SELECT NULL::integer, t.RideType, t.RideDesc, NULL::integer, NULL::integer FROM dbo.UMRideType t WHERE $2 = 1
  UNION ALL
  SELECT r.RideID, r.RideType, t.RideDesc, r.RideSum, r.YearUpto
  FROM dbo.UMFRRider r LEFT JOIN dbo.UMRideType t ON t.RideType = r.RideType WHERE $2 <> 1 AND r.QuotID = $1
  ORDER BY 2, 1;
$$;

CREATE FUNCTION dbo.spFRUlipRidersSave(quotationid integer, ridertype integer, ridersum integer, yearupto integer,
  rideid integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF rideid IS NULL THEN
    INSERT INTO dbo.UMFRRider (QuotID, RideType, RideSum, YearUpto) VALUES ($1, $2, $3, $4);
  ELSE
    UPDATE dbo.UMFRRider r SET RideType = $2, RideSum = $3, YearUpto = $4 WHERE r.RideID = $5;
  END IF;
END $$;

CREATE FUNCTION dbo.spFRUlipCashFlowGet(quotationid integer)
RETURNS TABLE ("CashID" integer, "QuotID" integer, "CashYear" integer, "Amount" integer, "RowStatus" integer)
LANGUAGE sql AS $$
  SELECT CashID, QuotID, CashYear, Amount, 4 FROM dbo.UMFRCashFlow WHERE QuotID = $1 ORDER BY CashYear, CashID;
$$;

CREATE FUNCTION dbo.spFRUlipCashFlowSave(cashid integer, quotationid integer, cashyear integer, amount integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(cashid, 0) = 0 THEN
    INSERT INTO dbo.UMFRCashFlow (QuotID, CashYear, Amount) VALUES ($2, $3, $4);
  ELSE
    UPDATE dbo.UMFRCashFlow c SET CashYear = $3, Amount = $4 WHERE c.CashID = $1;
  END IF;
END $$;

CREATE FUNCTION dbo.spCashFlowDelete(cashid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMFRCashFlow WHERE CashID = $1;
$$;

-- Dreams plan quotations (type 3) ----------------------------------------------------------------
CREATE TABLE dbo.UMMPDQuotDeta (
  QuotID integer PRIMARY KEY REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE, Dob timestamp, Age integer,
  ModeOfPaym integer, ScenID integer, EquiEntrLoad numeric, BalaEntrLoad numeric, DebtEntrLoad numeric,
  IsCovePage numeric, IsObjePage numeric, IsMarkScen numeric, IsBeniOver numeric, IsWithPlan numeric,
  IsFundReco numeric, MembID integer);
CREATE TABLE dbo.UMMPDObje (
  QuotDetaID serial PRIMARY KEY, QuotID integer REFERENCES dbo.UMPSQuotMast ON DELETE CASCADE, SrNo integer,
  ObjeID integer, YearFrom integer, YearTo integer, PresValu numeric, Inflation numeric, FutuValu numeric,
  AnnuSIP numeric, ChilName text, ChilAge integer, ChilGend text, ObjeYearFrom integer, ObjeYearTo integer);

-- No ID: the list of dreams plan quotations; an ID: that quotation's row.
CREATE FUNCTION dbo.spMagiPlanDreamzGet(quotationid integer DEFAULT NULL)
RETURNS TABLE ("QuotID" integer, "QuotNumb" text, "QuotDate" timestamp, "CustName" text, "ModiBy" integer,
  "Dob" timestamp, "Age" integer, "ModeOfPaym" integer, "ScenID" integer, "EquiEntrLoad" numeric,
  "BalaEntrLoad" numeric, "DebtEntrLoad" numeric, "IsCovePage" numeric, "IsObjePage" numeric,
  "IsMarkScen" numeric, "IsBeniOver" numeric, "IsWithPlan" numeric, "IsFundReco" numeric, "MembID" integer)
LANGUAGE sql AS $$
  SELECT m.QuotID, m.QuotNumb, m.QuotDate, m.CustName, m.ModiBy, d.Dob, d.Age, d.ModeOfPaym, d.ScenID,
    d.EquiEntrLoad, d.BalaEntrLoad, d.DebtEntrLoad, d.IsCovePage, d.IsObjePage, d.IsMarkScen, d.IsBeniOver,
    d.IsWithPlan, d.IsFundReco, d.MembID
  FROM dbo.UMPSQuotMast m LEFT JOIN dbo.UMMPDQuotDeta d ON d.QuotID = m.QuotID
  WHERE m.QuotType = 3 AND ($1 IS NULL OR m.QuotID = $1) ORDER BY m.QuotID;
$$;

CREATE FUNCTION dbo.spMagicPlanDreamzSave(quotationid integer, dob timestamp, age integer, modeofpaym integer,
  scenid integer, equientrload numeric, balaentrload numeric, debtentrload numeric, iscovepage numeric,
  isobjepage numeric, ismarkscen numeric, isbeniover numeric, iswithplan numeric, isfundreco numeric,
  membid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMMPDQuotDeta VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15)
  ON CONFLICT (QuotID) DO UPDATE SET Dob = $2, Age = $3, ModeOfPaym = $4, ScenID = $5, EquiEntrLoad = $6,
    BalaEntrLoad = $7, DebtEntrLoad = $8, IsCovePage = $9, IsObjePage = $10, IsMarkScen = $11, IsBeniOver = $12,
    IsWithPlan = $13, IsFundReco = $14, MembID = $15;
$$;

CREATE FUNCTION dbo.spMagiPlanDreamzGetData(quotationid integer)
RETURNS TABLE ("quotDetaID" integer, "QuotID" integer, "srno" integer, "objeID" integer, "yearFrom" integer,
  "yearTo" integer, "presValu" numeric, "inflation" numeric, "futuValu" numeric, "annuSIP" numeric,
  "chilName" text, "chilAge" integer, "chilGend" text, "RowStatus" integer)
LANGUAGE sql AS $$
  SELECT QuotDetaID, QuotID, SrNo, ObjeID, YearFrom, YearTo, PresValu, Inflation, FutuValu, AnnuSIP, ChilName,
    ChilAge, ChilGend, 4
  FROM dbo.UMMPDObje WHERE QuotID = $1 ORDER BY SrNo, QuotDetaID;
$$;

CREATE FUNCTION dbo.spMagiPlanDreamzSaveDeta(quotdetaid integer, qquotid integer, srno integer, objeid integer,
  yearfrom integer, yearto integer, presvalu numeric, inflation numeric, futuvalu numeric, annusip numeric,
  chilname text, chilage integer, chilgend text, objeyearfrom integer, objeyearto integer)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(quotdetaid, 0) = 0 THEN
    INSERT INTO dbo.UMMPDObje (QuotID, SrNo, ObjeID, YearFrom, YearTo, PresValu, Inflation, FutuValu, AnnuSIP,
      ChilName, ChilAge, ChilGend, ObjeYearFrom, ObjeYearTo)
    VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15);
  ELSE
    UPDATE dbo.UMMPDObje o SET SrNo = $3, ObjeID = $4, YearFrom = $5, YearTo = $6, PresValu = $7, Inflation = $8,
      FutuValu = $9, AnnuSIP = $10, ChilName = $11, ChilAge = $12, ChilGend = $13, ObjeYearFrom = $14,
      ObjeYearTo = $15
    WHERE o.QuotDetaID = $1;
  END IF;
END $$;

-- Deletes one objective row of a dreams plan quotation.
CREATE FUNCTION dbo.spMagicPlanDreamzDelete(quotdetaid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMMPDObje WHERE QuotDetaID = $1;
$$;

-- Insurance counsellor profiles ------------------------------------------------------------------
CREATE TABLE dbo.UXCounMast (
  ProfNumb serial PRIMARY KEY, ProfID text, ProfDate timestamp, Name text, BirtDate timestamp, DateGenu boolean,
  SuppYear integer, AnnuTakeHome numeric, BasiExpe integer, LifeStylExpe integer, RunnCred integer,
  EmerExpe integer, FinaExpe integer, MediProt integer, AcciProt integer, PensProv integer, ExisInsu integer,
  InteRate numeric, InflRate numeric, EducInflRate numeric);
CREATE TABLE dbo.UXCounDeta (
  CounDetaID serial PRIMARY KEY, ProfNumb integer REFERENCES dbo.UXCounMast ON DELETE CASCADE,
  DataType text, Description text, YearRema integer, Amount integer);

CREATE FUNCTION dbo.spLookupCompInsuCouncelor()
RETURNS TABLE ("ProfNumb" integer, "ProfId" text, "Name" text, "ProfDate" timestamp) LANGUAGE sql AS $$
  SELECT ProfNumb, ProfID, Name, ProfDate FROM dbo.UXCounMast ORDER BY ProfNumb;
$$;

CREATE FUNCTION dbo.spCompInsuCounselorGet(profnumb integer)
RETURNS TABLE ("ProfNumb" integer, "ProfId" text, "ProfDate" timestamp, "Name" text, "BirtDate" timestamp,
  "DateGenu" boolean, "SuppYear" integer, "AnnuTakeHome" numeric, "BasiExpe" integer, "LifeStylExpe" integer,
  "RunnCred" integer, "EmerExpe" integer, "FinaExpe" integer, "MediProt" integer, "AcciProt" integer,
  "PensProv" integer, "ExisInsu" integer, "InteRate" numeric, "InflRate" numeric, "EducInflRate" numeric)
LANGUAGE sql AS $$
  SELECT ProfNumb, ProfID, ProfDate, Name, BirtDate, DateGenu, SuppYear, AnnuTakeHome, BasiExpe, LifeStylExpe,
    RunnCred, EmerExpe, FinaExpe, MediProt, AcciProt, PensProv, ExisInsu, InteRate, InflRate, EducInflRate
  FROM dbo.UXCounMast WHERE ProfNumb = $1;
$$;

-- Three result sets: education, loans and dreams rows of the profile.
CREATE FUNCTION dbo.spCompInsuCounselorData(profnumb integer)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
  kind text;
  rows refcursor;
BEGIN
  FOREACH kind IN ARRAY ARRAY['E', 'L', 'D'] LOOP
    rows := NULL;
    OPEN rows FOR SELECT d.DataType AS "DataType", d.Description AS "Description", d.YearRema AS "YearRema",
      d.Amount AS "Amount" FROM dbo.UXCounDeta d WHERE d.ProfNumb = $1 AND d.DataType = kind ORDER BY d.CounDetaID;
    RETURN NEXT rows;
  END LOOP;
END $$;

CREATE FUNCTION dbo.spCompInsuCounselorSave(profdate timestamp, name text, birtdate timestamp, dategenu boolean,
  suppyear integer, annutakehome numeric, basiexpe integer, lifestylexpe integer, runncred integer,
  emerexpe integer, finaexpe integer, mediprot integer, acciprot integer, pensprov integer, exisinsu integer,
  interate numeric, inflrate numeric, educinflrate numeric, profid text, INOUT profnumb integer)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(profnumb, 0) = 0 THEN
    INSERT INTO dbo.UXCounMast (ProfDate, Name, BirtDate, DateGenu, SuppYear, AnnuTakeHome, BasiExpe, LifeStylExpe,
      RunnCred, EmerExpe, FinaExpe, MediProt, AcciProt, PensProv, ExisInsu, InteRate, InflRate, EducInflRate, ProfID)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19)
    RETURNING UXCounMast.ProfNumb INTO profnumb;
  ELSE
    UPDATE dbo.UXCounMast c SET ProfDate = $1, Name = $2, BirtDate = $3, DateGenu = $4, SuppYear = $5,
      AnnuTakeHome = $6, BasiExpe = $7, LifeStylExpe = $8, RunnCred = $9, EmerExpe = $10, FinaExpe = $11,
      MediProt = $12, AcciProt = $13, PensProv = $14, ExisInsu = $15, InteRate = $16, InflRate = $17,
      EducInflRate = $18, ProfID = $19
    WHERE c.ProfNumb = $20;
  END IF;
END $$;

CREATE FUNCTION dbo.spCompInsuCounsDetailSave(datatype text, description text, yearrema integer, amount integer,
  profnumb integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UXCounDeta (ProfNumb, DataType, Description, YearRema, Amount) VALUES ($5, $1, $2, $3, $4);
$$;

CREATE FUNCTION dbo.spCompInsuCounselorDelete(profnumb integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UXCounMast WHERE ProfNumb = $1;
$$;

-- Goal-based planning ----------------------------------------------------------------------------
CREATE TABLE dbo.UMMemb (MembID serial PRIMARY KEY, MembName text, RiskProfID integer);
CREATE TABLE dbo.UMMembMF (FoliID serial PRIMARY KEY, MembID integer, FundID integer, PresAUM float8, FundSIP float8,
  SIPID integer);
CREATE TABLE dbo.UMMembLife (PoliKey serial PRIMARY KEY, MembID integer, ProdID integer, ProdName text, InsuID integer,
  EstiRetuAmou float8, Term integer, StarDate timestamp, MatuDate timestamp);
CREATE TABLE dbo.UMMembFix (FixID serial PRIMARY KEY, MembID integer, InveDesc text, InveAmou float8, InteRate float8,
  Term integer, StarDate timestamp, MatuDate timestamp, Compounding text, EstiRetuAmou float8);
CREATE TABLE dbo.UMMembGold (MembID integer PRIMARY KEY, Gold24Ct float8, Gold22Ct float8, Gold18Ct float8);
CREATE TABLE dbo.UMMembStock (TranID serial PRIMARY KEY, MembID integer, InveDesc text, InveAmou float8,
  NoOfShares float8, EstiGrowRate float8);
CREATE TABLE dbo.UMGoldRate (Carat integer PRIMARY KEY, Rate float8);
CREATE TABLE dbo.UMModelPort (ModeID serial PRIMARY KEY, ModeName text);
CREATE TABLE dbo.UMModelFund (ModeID integer, FundID integer, FundType text, IsSIP boolean, Percentage float8,
  BSECode text);
CREATE TABLE dbo.UMRiskProfQues (QustnID serial PRIMARY KEY, Question text, Option1 text, Option2 text, Option3 text);

CREATE TABLE dbo.UMGoalPlanMast (
  PlanID serial PRIMARY KEY,
  PlanRefeNumb text, CustName text, MembID integer, GoalRealAftrYear integer, PlanDate timestamp,
  GoalID integer, GoalTitl text, GoalType text, GoalStarYear integer, GoalEndYear integer, IncoFreq text,
  PresValu float8, InflRate float8, FutuValu float8, GoalProt boolean, CustRiskProfID integer,
  LumpInveBudg float8, ReguSaviTerm integer, EquiAllo float8, DebAllo float8, ExpeEquiRetu float8,
  ExpeDebtRetu float8, GoldRate float8, GoldGrowRate float8, MappStatus boolean, ExisInvePer integer,
  TotalInveMadeWithExstInv float8, MappDate timestamp, ReviewDate timestamp, InveAge integer,
  IncoStarAge integer, IncoEndAge integer, IncomGrowRate float8, LegCreated float8, LumpsumAtRetiremt float8,
  TargetCorpus float8, EquiAlloAtInco float8, DebtAlloAtInco float8, IncoGrowRate float8, IncoType text,
  ModeLSID integer, ModelSIPID integer, SIPRequired float8, TotalProvision float8, InvePrefType integer,
  IsWhatIftrue boolean);
CREATE TABLE dbo.UMGoalInveMF (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, InveDesc text, FundID integer,
  PresAUM float8, FundSIP float8, MFAUMAdvi text, MFRedeemAUM float8, MFSIPAdvi text, MFReduSIP float8,
  FoliID integer, SIPID integer);
CREATE TABLE dbo.UMGoalInveLife (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, InveDesc text,
  EstiRetuAmou float8, ProdID integer, Term integer, StarDate timestamp, MatuDate timestamp, InsuID integer,
  PoliKey integer);
CREATE TABLE dbo.UMGoalInveFix (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, InveDesc text,
  EstiRetuAmou float8, Term integer, StarDate timestamp, MatuDate timestamp, InteRate float8, Compounding text,
  InveAmou float8, ExistMapInveID integer);
CREATE TABLE dbo.UMGoalInveGold (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, Gold24Ct float8,
  Gold22Ct float8, Gold18Ct float8, EstiGold24Ct float8, EstiGold22Ct float8, EstiGold18Ct float8);
CREATE TABLE dbo.UMGoalInveStock (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, InveDesc text,
  InveAmou float8, EstiGrowRate float8, NoOfShares float8, StockAdvi text, StockSell float8, TranID integer);
CREATE TABLE dbo.UMGoalInveOther (ExisInveID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, InveType text, InveDesc text,
  EstiRetuAmou float8, InveAmou float8, EstiGrowRate float8);
-- Planning rows of goal plans and, with IsUltra, of Ultra Tarang plans.
CREATE TABLE dbo.UMGoalInvePlan (InvePlanID serial PRIMARY KEY, PlanID integer, FundID integer, InveEqui float8,
  InveDebt float8, Type text, Remark text, IsUltra boolean);
CREATE TABLE dbo.UMGoalRecoFutu (GoalFutuID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, "Desc" text, InveEqui float8,
  InveDebt float8, Remark text);
CREATE TABLE dbo.UMGoalCust (CustGoalID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, YrsFromNow integer, CalenYr integer,
  AmouNeed float8, InflRate float8, FutuValu float8, Purpose text, SipReq float8, TotalProvision float8,
  AmtacheivedbyLumpsum float8, AmtacheivedbyAUM float8, LSEquity float8, LSDebt float8, SIPEquity float8,
  SIPDebt float8, IsGoalProtected boolean);

-- No plan ID (a new plan) gives no row: the caller starts from a blank one.
CREATE FUNCTION dbo.spGoalPlanMastGet(planid integer DEFAULT NULL)
RETURNS TABLE ("PlanID" integer,
  "PlanRefeNumb" text, "CustName" text, "MembID" integer, "GoalRealAftrYear" integer, "PlanDate" timestamp,
  "GoalID" integer, "GoalTitl" text, "GoalType" text, "GoalStarYear" integer, "GoalEndYear" integer,
  "IncoFreq" text, "PresValu" float8, "InflRate" float8, "FutuValu" float8, "GoalProt" boolean,
  "CustRiskProfID" integer, "LumpInveBudg" float8, "ReguSaviTerm" integer, "EquiAllo" float8,
  "DebAllo" float8, "ExpeEquiRetu" float8, "ExpeDebtRetu" float8, "GoldRate" float8, "GoldGrowRate" float8,
  "MappStatus" boolean, "ExisInvePer" integer, "TotalInveMadeWithExstInv" float8, "MappDate" timestamp,
  "ReviewDate" timestamp, "InveAge" integer, "IncoStarAge" integer, "IncoEndAge" integer,
  "IncomGrowRate" float8, "LegCreated" float8, "LumpsumAtRetiremt" float8, "TargetCorpus" float8,
  "EquiAlloAtInco" float8, "DebtAlloAtInco" float8, "IncoGrowRate" float8, "IncoType" text,
  "ModeLSID" integer, "ModelSIPID" integer, "SIPRequired" float8, "TotalProvision" float8,
  "InvePrefType" integer, "IsWhatIftrue" boolean)
LANGUAGE sql AS $$
  SELECT PlanID,
    PlanRefeNumb, CustName, MembID, GoalRealAftrYear, PlanDate, GoalID, GoalTitl, GoalType, GoalStarYear,
    GoalEndYear, IncoFreq, PresValu, InflRate, FutuValu, GoalProt, CustRiskProfID, LumpInveBudg,
    ReguSaviTerm, EquiAllo, DebAllo, ExpeEquiRetu, ExpeDebtRetu, GoldRate, GoldGrowRate, MappStatus,
    ExisInvePer, TotalInveMadeWithExstInv, MappDate, ReviewDate, InveAge, IncoStarAge, IncoEndAge,
    IncomGrowRate, LegCreated, LumpsumAtRetiremt, TargetCorpus, EquiAlloAtInco, DebtAlloAtInco, IncoGrowRate,
    IncoType, ModeLSID, ModelSIPID, SIPRequired, TotalProvision, InvePrefType, IsWhatIftrue
  FROM dbo.UMGoalPlanMast WHERE PlanID = $1;
$$;

CREATE FUNCTION dbo.spGoalPlanMastSave(INOUT planid integer,
  planrefenumb text, custname text, membid integer, goalrealaftryear integer, plandate timestamp,
  goalid integer, goaltitl text, goaltype text, goalstaryear integer, goalendyear integer, incofreq text,
  presvalu float8, inflrate float8, futuvalu float8, goalprot boolean, custriskprofid integer,
  lumpinvebudg float8, regusaviterm integer, equiallo float8, deballo float8, expeequiretu float8,
  expedebtretu float8, goldrate float8, goldgrowrate float8, mappstatus boolean, exisinveper integer,
  totalinvemadewithexstinv float8, mappdate timestamp, reviewdate timestamp, inveage integer,
  incostarage integer, incoendage integer, incomgrowrate float8, legcreated float8, lumpsumatretiremt float8,
  targetcorpus float8, equialloatinco float8, debtalloatinco float8, incogrowrate float8, incotype text,
  models integer, modesip integer, siprequired float8, totalprovision float8, invepreftype integer,
  iswhatiftrue boolean)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(planid, 0) = 0 THEN
    INSERT INTO dbo.UMGoalPlanMast (
      PlanRefeNumb, CustName, MembID, GoalRealAftrYear, PlanDate, GoalID, GoalTitl, GoalType, GoalStarYear,
      GoalEndYear, IncoFreq, PresValu, InflRate, FutuValu, GoalProt, CustRiskProfID, LumpInveBudg,
      ReguSaviTerm, EquiAllo, DebAllo, ExpeEquiRetu, ExpeDebtRetu, GoldRate, GoldGrowRate, MappStatus,
      ExisInvePer, TotalInveMadeWithExstInv, MappDate, ReviewDate, InveAge, IncoStarAge, IncoEndAge,
      IncomGrowRate, LegCreated, LumpsumAtRetiremt, TargetCorpus, EquiAlloAtInco, DebtAlloAtInco,
      IncoGrowRate, IncoType, ModeLSID, ModelSIPID, SIPRequired, TotalProvision, InvePrefType, IsWhatIftrue)
    VALUES (
      $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23,
      $24, $25, $26, $27, $28, $29, $30, $31, $32, $33, $34, $35, $36, $37, $38, $39, $40, $41, $42, $43,
      $44, $45, $46, $47)
    RETURNING UMGoalPlanMast.PlanID INTO planid;
  ELSE
    UPDATE dbo.UMGoalPlanMast g SET
      PlanRefeNumb = $2, CustName = $3, MembID = $4, GoalRealAftrYear = $5, PlanDate = $6, GoalID = $7,
      GoalTitl = $8, GoalType = $9, GoalStarYear = $10, GoalEndYear = $11, IncoFreq = $12, PresValu = $13,
      InflRate = $14, FutuValu = $15, GoalProt = $16, CustRiskProfID = $17, LumpInveBudg = $18,
      ReguSaviTerm = $19, EquiAllo = $20, DebAllo = $21, ExpeEquiRetu = $22, ExpeDebtRetu = $23,
      GoldRate = $24, GoldGrowRate = $25, MappStatus = $26, ExisInvePer = $27,
      TotalInveMadeWithExstInv = $28, MappDate = $29, ReviewDate = $30, InveAge = $31, IncoStarAge = $32,
      IncoEndAge = $33, IncomGrowRate = $34, LegCreated = $35, LumpsumAtRetiremt = $36, TargetCorpus = $37,
      EquiAlloAtInco = $38, DebtAlloAtInco = $39, IncoGrowRate = $40, IncoType = $41, ModeLSID = $42,
      ModelSIPID = $43, SIPRequired = $44, TotalProvision = $45, InvePrefType = $46, IsWhatIftrue = $47
    WHERE g.PlanID = $1;
  END IF;
END $$;

-- Clears a goal plan's detail rows before they are written again.
CREATE FUNCTION dbo.spGoalUpdateDelete(planid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMGoalInveMF WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInveLife WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInveFix WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInveGold WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInveStock WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInveOther WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND NOT IsUltra;
  DELETE FROM dbo.UMGoalRecoFutu WHERE PlanID = $1;
  DELETE FROM dbo.UMGoalCust WHERE PlanID = $1;
$$;

CREATE FUNCTION dbo.spGoalPlanningDelete(planid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND NOT IsUltra;
  DELETE FROM dbo.UMGoalPlanMast WHERE PlanID = $1;
$$;

CREATE FUNCTION dbo.spGoalPlanQuotNoDuplCheck(planid integer, planrefenumb text)
RETURNS integer LANGUAGE sql AS $$
  SELECT CASE WHEN EXISTS (SELECT 1 FROM dbo.UMGoalPlanMast WHERE PlanRefeNumb = $2 AND PlanID <> $1) THEN 1 ELSE 0 END;
$$;

CREATE FUNCTION dbo.spGoalInveInMFSave(exisinveid integer, planid integer, invetype text, invedesc text,
  fundid integer, presaum float8, fundsip float8, mfaumadvi text, mfredeemaum float8, mfsipadvi text,
  mfredusip float8, foliid integer, sipid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveMF (PlanID, InveType, InveDesc, FundID, PresAUM, FundSIP, MFAUMAdvi, MFRedeemAUM,
    MFSIPAdvi, MFReduSIP, FoliID, SIPID) VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13);
$$;

CREATE FUNCTION dbo.spGoalInveInLifeSave(exisinveid integer, planid integer, invetype text, invedesc text,
  estiretuamou float8, prodid integer, term integer, stardate timestamp, matudate timestamp, insuid integer,
  polikey integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveLife (PlanID, InveType, InveDesc, EstiRetuAmou, ProdID, Term, StarDate, MatuDate,
    InsuID, PoliKey) VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11);
$$;

CREATE FUNCTION dbo.spGoalInveFixSave(exisinveid integer, planid integer, invetype text, invedesc text,
  estiretuamou float8, term integer, stardate timestamp, matudate timestamp, interate float8, compounding text,
  inveamou float8, existmapinveid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveFix (PlanID, InveType, InveDesc, EstiRetuAmou, Term, StarDate, MatuDate, InteRate,
    Compounding, InveAmou, ExistMapInveID) VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12);
$$;

CREATE FUNCTION dbo.spGoalInveGoldSave(exisinveid integer, planid integer, invetype text, inveingold24ct float8,
  inveingold22ct float8, inveingold18ct float8, estipresvaluingold24ct float8, estipresvaluingold22ct float8,
  estipresvaluingold18ct float8)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveGold (PlanID, InveType, Gold24Ct, Gold22Ct, Gold18Ct, EstiGold24Ct, EstiGold22Ct,
    EstiGold18Ct) VALUES ($2, $3, $4, $5, $6, $7, $8, $9);
$$;

CREATE FUNCTION dbo.spGoalInveStockSave(exisinveid integer, planid integer, invetype text, invedesc text,
  inveamou float8, estigrowrate float8, noofshares float8, stockadvi text, stocksell float8, tranid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveStock (PlanID, InveType, InveDesc, InveAmou, EstiGrowRate, NoOfShares, StockAdvi,
    StockSell, TranID) VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10);
$$;

CREATE FUNCTION dbo.spGoalInveOtherSave(exisinveid integer, planid integer, invetype text, invedesc text,
  estiretuamou float8, inveamou float8, estigrowrate float8)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInveOther (PlanID, InveType, InveDesc, EstiRetuAmou, InveAmou, EstiGrowRate)
  VALUES ($2, $3, $4, $5, $6, $7);
$$;

CREATE FUNCTION dbo.spGoalInvePlanningSave(inveplanid integer, planid integer, fundid integer, inveequi float8,
  invedebt float8, "type" text, remark text, isultrataranplan boolean)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalInvePlan (PlanID, FundID, InveEqui, InveDebt, Type, Remark, IsUltra)
  VALUES ($2, $3, $4, $5, $6, $7, coalesce($8, false));
$$;

CREATE FUNCTION dbo.spGoalInveRecoFutuSave(goalfutuid integer, planid integer, "desc" text, inveequi float8,
  invedebt float8, remark text)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalRecoFutu (PlanID, "Desc", InveEqui, InveDebt, Remark) VALUES ($2, $3, $4, $5, $6);
$$;

CREATE FUNCTION dbo.spCustomizedGoal(planid integer, yrsfromnow integer, calenyr integer, amouneed float8,
  inflrate float8, futuvalu float8, purpose text, sipreq float8, totalprovision float8,
  amtacheivedbylumpsum float8, amtacheivedbyaum float8, lsequity float8, lsdebt float8, sipequity float8,
  sipdebt float8, isgoalprotected boolean)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalCust (PlanID, YrsFromNow, CalenYr, AmouNeed, InflRate, FutuValu, Purpose, SipReq,
    TotalProvision, AmtacheivedbyLumpsum, AmtacheivedbyAUM, LSEquity, LSDebt, SIPEquity, SIPDebt, IsGoalProtected)
  VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16);
$$;

-- A member's existing holdings (membid) or, from spGoalPlanDetails, a plan's saved existing investments
-- (planid), as the five tables the goal save reads: MF, life, fixed, gold, stock. Gold always has two rows:
-- quantities per purity, then their estimated present values.
CREATE FUNCTION dbo.spGetExistingDataforGoal(membid integer, planid integer DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE c_mf refcursor; c_life refcursor; c_fix refcursor; c_gold refcursor; c_stock refcursor;
BEGIN
  OPEN c_mf FOR SELECT g.ExisInveID AS "ExisInveID", g.InveType AS "InveType", g.FundID AS "FundID",
      f.FundName AS "FundName", g.PresAUM AS "PresAUM", g.FundSIP AS "FundSIP", g.MFAUMAdvi AS "MFAUMAdvi",
      g.MFRedeemAUM AS "MFRedeemAUM", g.MFSIPAdvi AS "MFSIPAdvi", g.MFReduSIP AS "MFReduSIP",
      g.FoliID AS "foliid", g.SIPID AS "SIPID"
    FROM (SELECT ExisInveID, InveType, FundID, PresAUM, FundSIP, MFAUMAdvi, MFRedeemAUM, MFSIPAdvi, MFReduSIP,
            FoliID, SIPID FROM dbo.UMGoalInveMF WHERE PlanID = $2
          UNION ALL
          SELECT NULL, 'MF', FundID, PresAUM, FundSIP, NULL, NULL, NULL, NULL, FoliID, SIPID
          FROM dbo.UMMembMF WHERE MembID = $1) g
    LEFT JOIN dbo.UMFund f ON f.FundID = g.FundID ORDER BY g.ExisInveID, g.FoliID;
  RETURN NEXT c_mf;
  OPEN c_life FOR SELECT * FROM (
      SELECT ExisInveID AS "ExisInveID", InveType AS "InveType", InveDesc AS "ProdName",
        EstiRetuAmou AS "EstiRetuAmou", ProdID AS "ProdID", Term AS "Term", StarDate AS "StarDate",
        MatuDate AS "MatuDate", InsuID AS "InsuID", PoliKey AS "PoliKey" FROM dbo.UMGoalInveLife WHERE PlanID = $2
      UNION ALL
      SELECT NULL, 'Life', ProdName, EstiRetuAmou, ProdID, Term, StarDate, MatuDate, InsuID, PoliKey
      FROM dbo.UMMembLife WHERE MembID = $1) l ORDER BY 1, "PoliKey";
  RETURN NEXT c_life;
  OPEN c_fix FOR SELECT * FROM (
      SELECT ExisInveID AS "ExisInveID", InveType AS "InveType", InveDesc AS "InveDesc",
        EstiRetuAmou AS "EstiRetuAmou", Term AS "Term", StarDate AS "StarDate", MatuDate AS "MatuDate",
        InteRate AS "InteRate", Compounding AS "Compounding", InveAmou AS "InveAmou",
        ExistMapInveID AS "ExistMapInveID" FROM dbo.UMGoalInveFix WHERE PlanID = $2
      UNION ALL
      SELECT NULL, 'Fixed', InveDesc, EstiRetuAmou, Term, StarDate, MatuDate, InteRate, Compounding, InveAmou, FixID
      FROM dbo.UMMembFix WHERE MembID = $1) x ORDER BY 1, "ExistMapInveID";
  RETURN NEXT c_fix;
  OPEN c_gold FOR
    WITH held AS (
      SELECT ExisInveID, InveType, Gold24Ct, Gold22Ct, Gold18Ct, EstiGold24Ct, EstiGold22Ct, EstiGold18Ct
      FROM dbo.UMGoalInveGold WHERE PlanID = $2
      UNION ALL
      SELECT NULL, 'Gold', m.Gold24Ct, m.Gold22Ct, m.Gold18Ct, m.Gold24Ct * r24.Rate, m.Gold22Ct * r22.Rate,
        m.Gold18Ct * r18.Rate
      FROM dbo.UMMembGold m LEFT JOIN dbo.UMGoldRate r24 ON r24.Carat = 24
        LEFT JOIN dbo.UMGoldRate r22 ON r22.Carat = 22 LEFT JOIN dbo.UMGoldRate r18 ON r18.Carat = 18
      WHERE m.MembID = $1),
    one AS (SELECT * FROM held UNION ALL
      SELECT NULL, 'Gold', NULL, NULL, NULL, NULL, NULL, NULL WHERE NOT EXISTS (SELECT 1 FROM held) LIMIT 1)
    SELECT "ExisInveID", "InveType", "Gold24Ct", "Gold22Ct", "Gold18Ct" FROM (
      SELECT 1 AS k, ExisInveID AS "ExisInveID", InveType AS "InveType", Gold24Ct AS "Gold24Ct",
        Gold22Ct AS "Gold22Ct", Gold18Ct AS "Gold18Ct" FROM one
      UNION ALL
      SELECT 2, ExisInveID, InveType, EstiGold24Ct, EstiGold22Ct, EstiGold18Ct FROM one) rows ORDER BY k;
  RETURN NEXT c_gold;
  OPEN c_stock FOR SELECT * FROM (
      SELECT ExisInveID AS "ExisInveID", InveType AS "InveType", InveDesc AS "InveDesc", InveAmou AS "InveAmou",
        EstiGrowRate AS "EstiGrowRate", NoOfShares AS "NoOfShares", StockAdvi AS "StockAdvi",
        StockSell AS "stockSell", TranID AS "TRANID" FROM dbo.UMGoalInveStock WHERE PlanID = $2
      UNION ALL
      SELECT NULL, 'Stock', InveDesc, InveAmou, EstiGrowRate, NoOfShares, NULL, NULL, TranID
      FROM dbo.UMMembStock WHERE MembID = $1) s ORDER BY 1, "TRANID";
  RETURN NEXT c_stock;
END $$;

-- 14 result sets, in the order GetDetailData names them; the last read-only ones are derived from the
-- plan and the reference tables.
CREATE FUNCTION dbo.spGoalPlanDetails(planid integer DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE c_other refcursor; c_futu refcursor; c_plan refcursor; c_summary refcursor; c_rate refcursor;
  c_lumpsum refcursor; c_sip refcursor; c_model refcursor; c_cust refcursor;
BEGIN
  RETURN QUERY SELECT * FROM dbo.spGetExistingDataforGoal(NULL, $1);
  OPEN c_other FOR SELECT ExisInveID AS "ExisInveID", InveType AS "InveType", InveDesc AS "InveDesc",
      EstiRetuAmou AS "EstiRetuAmou", InveAmou AS "InveAmou", EstiGrowRate AS "EstiGrowRate"
    FROM dbo.UMGoalInveOther WHERE PlanID = $1 ORDER BY ExisInveID;
  RETURN NEXT c_other;
  OPEN c_futu FOR SELECT GoalFutuID AS "GoalFutuID", "Desc", InveEqui AS "InveEqui", InveDebt AS "InveDebt",
      Remark AS "Remark" FROM dbo.UMGoalRecoFutu WHERE PlanID = $1 ORDER BY GoalFutuID;
  RETURN NEXT c_futu;
  OPEN c_plan FOR SELECT InvePlanID AS "InvePlanID", FundID AS "FundID", InveEqui AS "InveEqui",
      InveDebt AS "InveDebt", Type AS "Type", Remark AS "Remark", IsUltra AS "isUltrataranplan"
    FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND NOT IsUltra ORDER BY InvePlanID;
  RETURN NEXT c_plan;
  OPEN c_summary FOR SELECT * FROM (
      SELECT 'MF' AS "InveType", sum(PresAUM) AS "Amount" FROM dbo.UMGoalInveMF WHERE PlanID = $1
      UNION ALL SELECT 'Life', sum(EstiRetuAmou) FROM dbo.UMGoalInveLife WHERE PlanID = $1
      UNION ALL SELECT 'Fixed', sum(InveAmou) FROM dbo.UMGoalInveFix WHERE PlanID = $1
      UNION ALL SELECT 'Gold', sum(coalesce(EstiGold24Ct, 0) + coalesce(EstiGold22Ct, 0) + coalesce(EstiGold18Ct, 0))
        FROM dbo.UMGoalInveGold WHERE PlanID = $1
      UNION ALL SELECT 'Stock', sum(InveAmou) FROM dbo.UMGoalInveStock WHERE PlanID = $1
      UNION ALL SELECT 'Other', sum(InveAmou) FROM dbo.UMGoalInveOther WHERE PlanID = $1) s
    WHERE "Amount" IS NOT NULL;
  RETURN NEXT c_summary;
  OPEN c_rate FOR SELECT Carat AS "Carat", Rate AS "Rate" FROM dbo.UMGoldRate ORDER BY Carat DESC;
  RETURN NEXT c_rate;
  OPEN c_lumpsum FOR SELECT m.FundID AS "FundID", f.FundName AS "FundName", m.Percentage AS "Percentage"
    FROM dbo.UMGoalPlanMast g JOIN dbo.UMModelFund m ON m.ModeID = g.ModeLSID AND NOT m.IsSIP
    LEFT JOIN dbo.UMFund f ON f.FundID = m.FundID WHERE g.PlanID = $1 ORDER BY m.FundID;
  RETURN NEXT c_lumpsum;
  OPEN c_sip FOR SELECT m.FundID AS "FundID", f.FundName AS "FundName", m.Percentage AS "Percentage"
    FROM dbo.UMGoalPlanMast g JOIN dbo.UMModelFund m ON m.ModeID = g.ModelSIPID AND m.IsSIP
    LEFT JOIN dbo.UMFund f ON f.FundID = m.FundID WHERE g.PlanID = $1 ORDER BY m.FundID;
  RETURN NEXT c_sip;
  OPEN c_model FOR SELECT ModeID AS "ModeID", ModeName AS "ModeName" FROM dbo.UMModelPort ORDER BY ModeID;
  RETURN NEXT c_model;
  OPEN c_cust FOR SELECT YrsFromNow AS "YrsFromNow", CalenYr AS "CalenYr", AmouNeed AS "AmouNeed",
      InflRate AS "InflRate", FutuValu AS "FutuValu", Purpose AS "Purpose", SipReq AS "SipReq",
      TotalProvision AS "TotalProvision", AmtacheivedbyLumpsum AS "AmtacheivedbyLumpsum",
      AmtacheivedbyAUM AS "AmtacheivedbyAUM", LSEquity AS "LSEquity", LSDebt AS "LSDebt",
      SIPEquity AS "SIPEquity", SIPDebt AS "SIPDebt", IsGoalProtected AS "IsGoalProtected"
    FROM dbo.UMGoalCust WHERE PlanID = $1 ORDER BY CustGoalID;
  RETURN NEXT c_cust;
END $$;

-- The customised goal view of a plan, drawn from what the plan saved.
CREATE FUNCTION dbo.spCustomizedGoalPlanDetails(planid integer)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE c_goals refcursor; c_existing refcursor; c_recommended refcursor; c_maturity refcursor;
  c_schemes refcursor;
BEGIN
  OPEN c_goals FOR SELECT CalenYr AS "CalenYr", YrsFromNow AS "YrsFromNow", Purpose AS "Purpose",
      AmouNeed AS "AmouNeed", FutuValu AS "FutuValu", SipReq AS "SipReq", IsGoalProtected AS "IsGoalProtected"
    FROM dbo.UMGoalCust WHERE PlanID = $1 ORDER BY CalenYr, CustGoalID;
  RETURN NEXT c_goals;
  OPEN c_existing FOR SELECT * FROM (
      SELECT 'MF' AS "InveType", f.FundName AS "InveDesc", m.PresAUM AS "Amount"
      FROM dbo.UMGoalInveMF m LEFT JOIN dbo.UMFund f ON f.FundID = m.FundID WHERE m.PlanID = $1
      UNION ALL SELECT 'Life', InveDesc, EstiRetuAmou FROM dbo.UMGoalInveLife WHERE PlanID = $1
      UNION ALL SELECT 'Fixed', InveDesc, InveAmou FROM dbo.UMGoalInveFix WHERE PlanID = $1
      UNION ALL SELECT 'Gold', InveType, coalesce(EstiGold24Ct, 0) + coalesce(EstiGold22Ct, 0) + coalesce(EstiGold18Ct, 0)
        FROM dbo.UMGoalInveGold WHERE PlanID = $1
      UNION ALL SELECT 'Stock', InveDesc, InveAmou FROM dbo.UMGoalInveStock WHERE PlanID = $1
      UNION ALL SELECT 'Other', InveDesc, InveAmou FROM dbo.UMGoalInveOther WHERE PlanID = $1) e;
  RETURN NEXT c_existing;
  OPEN c_recommended FOR SELECT p.FundID AS "FundID", f.FundName AS "FundName", p.InveEqui AS "InveEqui",
      p.InveDebt AS "InveDebt", p.Type AS "Type"
    FROM dbo.UMGoalInvePlan p LEFT JOIN dbo.UMFund f ON f.FundID = p.FundID
    WHERE p.PlanID = $1 AND NOT p.IsUltra ORDER BY p.InvePlanID;
  RETURN NEXT c_recommended;
  OPEN c_maturity FOR SELECT * FROM (
      SELECT 'Life' AS "InveType", InveDesc AS "InveDesc", MatuDate AS "MatuDate", EstiRetuAmou AS "EstiRetuAmou"
      FROM dbo.UMGoalInveLife WHERE PlanID = $1
      UNION ALL SELECT 'Fixed', InveDesc, MatuDate, EstiRetuAmou FROM dbo.UMGoalInveFix WHERE PlanID = $1) m
    ORDER BY "MatuDate";
  RETURN NEXT c_maturity;
  OPEN c_schemes FOR SELECT "Desc", InveEqui AS "InveEqui", InveDebt AS "InveDebt", Remark AS "Remark"
    FROM dbo.UMGoalRecoFutu WHERE PlanID = $1 ORDER BY GoalFutuID;
  RETURN NEXT c_schemes;
END $$;

CREATE FUNCTION dbo.spFundDetailsGet(fundid integer)
RETURNS TABLE ("FundID" integer, "FundName" text, "FundCate" integer) LANGUAGE sql AS $$
  SELECT FundID, FundName, FundCate FROM dbo.UMFund WHERE FundID = $1;
$$;

CREATE FUNCTION dbo.spModelFolioFundDetailsGet(modeid integer)
RETURNS TABLE ("FundID" integer, "FundName" text, "FundType" text, "IsSIP" boolean, "Percentage" float8)
LANGUAGE sql AS $$
  SELECT m.FundID, f.FundName, m.FundType, m.IsSIP, m.Percentage
  FROM dbo.UMModelFund m LEFT JOIN dbo.UMFund f ON f.FundID = m.FundID WHERE m.ModeID = $1 ORDER BY m.FundID, m.IsSIP;
$$;

-- The model's funds of a type, for SIP or lump sum, that carry a BSE scheme code.
CREATE FUNCTION dbo.spModelBSEFolioFundDetailsGet(modeid integer, "type" text, issip boolean)
RETURNS TABLE ("FundID" integer, "FundName" text, "BSECode" text, "Percentage" float8) LANGUAGE sql AS $$
  SELECT m.FundID, f.FundName, m.BSECode, m.Percentage
  FROM dbo.UMModelFund m LEFT JOIN dbo.UMFund f ON f.FundID = m.FundID
  WHERE m.ModeID = $1 AND m.FundType = $2 AND m.IsSIP = $3 AND m.BSECode IS NOT NULL ORDER BY m.FundID;
$$;

CREATE FUNCTION dbo.spRISKPROFILEGet(qustnid integer)
RETURNS TABLE ("QustnID" integer, "Question" text, "Option1" text, "Option2" text, "Option3" text) LANGUAGE sql AS $$
  SELECT QustnID, Question, Option1, Option2, Option3 FROM dbo.UMRiskProfQues WHERE QustnID = $1;
$$;

-- Reports the rows it changed, which the caller reads as the count of ExecuteNonQuery.
CREATE FUNCTION dbo.spUpdateUserRiskProfiler(membid integer, riskid integer)
RETURNS TABLE (rowcount integer) LANGUAGE sql AS $$
  WITH changed AS (UPDATE dbo.UMMemb SET RiskProfID = $2 WHERE MembID = $1 RETURNING 1)
  SELECT count(*)::integer FROM changed;
$$;

-- Ultra Tarang plans; their planning rows stand in UMGoalInvePlan with IsUltra --------------------
CREATE TABLE dbo.UMUltraTarangPlanMast (
  TarangPlanID serial PRIMARY KEY,
  PlanRefeNumb text, CustName text, MembID integer, QuotationDate timestamp, DOB timestamp, Age integer,
  SumAssured bigint, Term integer, InveSaviTerm integer, LumpSumAtEnd bigint, AnnuIncomeofSA bigint,
  EquiAllo float8, DebAllo float8, ExpeEquiRetu float8, ExpeDebtRetu float8, RetEquiAllo float8,
  RetDebAllo float8, RetExpeEquiRetu float8, RetExpeDebtRetu float8, RiskId integer, Sec80LimAva float8,
  ITSlab float8, "1mthSIP" float8, "2mthSIP" float8, "3mthSIP" float8, IsmanCap boolean, ModelSIPID integer,
  anulJApremincST float8, anulJApremincSTSecYr float8, anulJApremforTI float8, addSIPforJA float8,
  TermInsuSA float8, SAinmuloflacs float8, TermInsurer integer, TermInsuProd integer, TermInsuProdName text,
  TotalReqattheend float8, MaturityofJA float8, applprefix integer);

CREATE FUNCTION dbo.spUltraTarangPlanMastSave(INOUT planid integer,
  planrefenumb text, custname text, membid integer, quotationdate timestamp, dob timestamp, age integer,
  sumassured bigint, term integer, invesaviterm integer, lumpsumatend bigint, annuincomeofsa bigint,
  equiallo float8, deballo float8, expeequiretu float8, expedebtretu float8, retequiallo float8,
  retdeballo float8, retexpeequiretu float8, retexpedebtretu float8, riskid integer, sec80limava float8,
  itslab float8, "1mthsip" float8, "2mthsip" float8, "3mthsip" float8, ismancap boolean, modesip integer,
  anuljapremincst float8, anuljapremincstsecyr float8, anuljapremforti float8, addsipforja float8,
  terminsusa float8, sainmuloflacs float8, terminsurer integer, terminsuprod integer, terminsuprodname text,
  totalreqattheend float8, maturityofja float8, applprefix integer)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(planid, 0) = 0 THEN
    INSERT INTO dbo.UMUltraTarangPlanMast (
      PlanRefeNumb, CustName, MembID, QuotationDate, DOB, Age, SumAssured, Term, InveSaviTerm, LumpSumAtEnd,
      AnnuIncomeofSA, EquiAllo, DebAllo, ExpeEquiRetu, ExpeDebtRetu, RetEquiAllo, RetDebAllo,
      RetExpeEquiRetu, RetExpeDebtRetu, RiskId, Sec80LimAva, ITSlab, "1mthSIP", "2mthSIP", "3mthSIP",
      IsmanCap, ModelSIPID, anulJApremincST, anulJApremincSTSecYr, anulJApremforTI, addSIPforJA, TermInsuSA,
      SAinmuloflacs, TermInsurer, TermInsuProd, TermInsuProdName, TotalReqattheend, MaturityofJA, applprefix)
    VALUES (
      $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23,
      $24, $25, $26, $27, $28, $29, $30, $31, $32, $33, $34, $35, $36, $37, $38, $39, $40)
    RETURNING UMUltraTarangPlanMast.TarangPlanID INTO planid;
  ELSE
    UPDATE dbo.UMUltraTarangPlanMast u SET
      PlanRefeNumb = $2, CustName = $3, MembID = $4, QuotationDate = $5, DOB = $6, Age = $7, SumAssured = $8,
      Term = $9, InveSaviTerm = $10, LumpSumAtEnd = $11, AnnuIncomeofSA = $12, EquiAllo = $13, DebAllo = $14,
      ExpeEquiRetu = $15, ExpeDebtRetu = $16, RetEquiAllo = $17, RetDebAllo = $18, RetExpeEquiRetu = $19,
      RetExpeDebtRetu = $20, RiskId = $21, Sec80LimAva = $22, ITSlab = $23, "1mthSIP" = $24, "2mthSIP" = $25,
      "3mthSIP" = $26, IsmanCap = $27, ModelSIPID = $28, anulJApremincST = $29, anulJApremincSTSecYr = $30,
      anulJApremforTI = $31, addSIPforJA = $32, TermInsuSA = $33, SAinmuloflacs = $34, TermInsurer = $35,
      TermInsuProd = $36, TermInsuProdName = $37, TotalReqattheend = $38, MaturityofJA = $39,
      applprefix = $40
    WHERE u.TarangPlanID = $1;
  END IF;
END $$;

-- Three result sets: the plan's master row, its planning rows, and those rows with their funds' names and
-- categories.
CREATE FUNCTION dbo.spUltraTarangPlanDetails(planid integer DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE c_plan refcursor; c_planning refcursor; c_funds refcursor;
BEGIN
  OPEN c_plan FOR SELECT TarangPlanID AS "TarangPlanID",
      PlanRefeNumb AS "PlanRefeNumb", CustName AS "CustName", MembID AS "MembID",
      QuotationDate AS "QuotationDate", DOB AS "DOB", Age AS "Age", SumAssured AS "SumAssured",
      Term AS "Term", InveSaviTerm AS "InveSaviTerm", LumpSumAtEnd AS "LumpSumAtEnd",
      AnnuIncomeofSA AS "AnnuIncomeofSA", EquiAllo AS "EquiAllo", DebAllo AS "DebAllo",
      ExpeEquiRetu AS "ExpeEquiRetu", ExpeDebtRetu AS "ExpeDebtRetu", RetEquiAllo AS "RetEquiAllo",
      RetDebAllo AS "RetDebAllo", RetExpeEquiRetu AS "RetExpeEquiRetu", RetExpeDebtRetu AS "RetExpeDebtRetu",
      RiskId AS "RiskId", Sec80LimAva AS "Sec80LimAva", ITSlab AS "ITSlab", "1mthSIP" AS "1mthSIP",
      "2mthSIP" AS "2mthSIP", "3mthSIP" AS "3mthSIP", IsmanCap AS "IsmanCap", ModelSIPID AS "ModelSIPID",
      anulJApremincST AS "anulJApremincST", anulJApremincSTSecYr AS "anulJApremincSTSecYr",
      anulJApremforTI AS "anulJApremforTI", addSIPforJA AS "addSIPforJA", TermInsuSA AS "TermInsuSA",
      SAinmuloflacs AS "SAinmuloflacs", TermInsurer AS "TermInsurer", TermInsuProd AS "TermInsuProd",
      TermInsuProdName AS "TermInsuProdName", TotalReqattheend AS "TotalReqattheend",
      MaturityofJA AS "MaturityofJA", applprefix AS "applprefix"
    FROM dbo.UMUltraTarangPlanMast WHERE TarangPlanID = $1;
  RETURN NEXT c_plan;
  OPEN c_planning FOR SELECT InvePlanID AS "InvePlanID", FundID AS "FundID", InveEqui AS "InveEqui",
      InveDebt AS "InveDebt", Type AS "Type", Remark AS "Remark", IsUltra AS "isUltrataranplan"
    FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND IsUltra ORDER BY InvePlanID;
  RETURN NEXT c_planning;
  OPEN c_funds FOR SELECT p.FundID AS "FundID", f.FundName AS "FundName", f.FundCate AS "FundCate",
      p.InveEqui AS "InveEqui", p.InveDebt AS "InveDebt"
    FROM dbo.UMGoalInvePlan p LEFT JOIN dbo.UMFund f ON f.FundID = p.FundID
    WHERE p.PlanID = $1 AND p.IsUltra ORDER BY p.InvePlanID;
  RETURN NEXT c_funds;
END $$;

-- Clears an Ultra Tarang plan's planning rows before they are written again.
CREATE FUNCTION dbo.spUltraTarangUpdateDelete(planid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND IsUltra;
$$;

CREATE FUNCTION dbo.spUltraTarangPlanningDelete(planid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMGoalInvePlan WHERE PlanID = $1 AND IsUltra;
  DELETE FROM dbo.UMUltraTarangPlanMast WHERE TarangPlanID = $1;
$$;

CREATE FUNCTION dbo.spUltraGoalPlanQuotNoDuplCheck(planid integer, planrefenumb text)
RETURNS integer LANGUAGE sql AS $$
  SELECT CASE WHEN EXISTS (SELECT 1 FROM dbo.UMUltraTarangPlanMast WHERE PlanRefeNumb = $2 AND TarangPlanID <> $1)
    THEN 1 ELSE 0 END;
$$;

-- Goal folio fund mapping ------------------------------------------------------------------------
CREATE TABLE dbo.UMGoalSchemMapp (MappID serial PRIMARY KEY,
  PlanID integer REFERENCES dbo.UMGoalPlanMast ON DELETE CASCADE, FoliID integer, InvestTypeID integer,
  InvestType text);

-- The plan's MF, life, fixed and stock holdings, each with the member's folios it can map to (same fund,
-- same product, any deposit, any stock) and Mapped = 1 where the plan maps it. scenid is not used.
CREATE FUNCTION dbo.spFolioFundDetailsGet(planid integer, scenid integer DEFAULT 0)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE c_mf refcursor; c_life refcursor; c_fix refcursor; c_stock refcursor;
BEGIN
  OPEN c_mf FOR SELECT g.ExisInveID AS "Investtypeid", 'MF' AS "Investtype", m.FoliID AS "FoliID",
      f.FundName AS "FundName", m.PresAUM AS "PresAUM",
      CASE WHEN s.MappID IS NULL THEN 0 ELSE 1 END AS "Mapped"
    FROM dbo.UMGoalInveMF g JOIN dbo.UMGoalPlanMast p ON p.PlanID = g.PlanID
    JOIN dbo.UMMembMF m ON m.MembID = p.MembID AND m.FundID = g.FundID LEFT JOIN dbo.UMFund f ON f.FundID = g.FundID
    LEFT JOIN dbo.UMGoalSchemMapp s ON s.PlanID = g.PlanID AND s.InvestType = 'MF'
      AND s.InvestTypeID = g.ExisInveID AND s.FoliID = m.FoliID
    WHERE g.PlanID = $1 ORDER BY g.ExisInveID, m.FoliID;
  RETURN NEXT c_mf;
  OPEN c_life FOR SELECT g.ExisInveID AS "Investtypeid", 'Life' AS "Investtype", m.PoliKey AS "FoliID",
      m.ProdName AS "ProdName", m.EstiRetuAmou AS "EstiRetuAmou",
      CASE WHEN s.MappID IS NULL THEN 0 ELSE 1 END AS "Mapped"
    FROM dbo.UMGoalInveLife g JOIN dbo.UMGoalPlanMast p ON p.PlanID = g.PlanID
    JOIN dbo.UMMembLife m ON m.MembID = p.MembID AND m.ProdID = g.ProdID
    LEFT JOIN dbo.UMGoalSchemMapp s ON s.PlanID = g.PlanID AND s.InvestType = 'Life'
      AND s.InvestTypeID = g.ExisInveID AND s.FoliID = m.PoliKey
    WHERE g.PlanID = $1 ORDER BY g.ExisInveID, m.PoliKey;
  RETURN NEXT c_life;
  OPEN c_fix FOR SELECT g.ExisInveID AS "Investtypeid", 'Fixed' AS "Investtype", m.FixID AS "FoliID",
      m.InveDesc AS "InveDesc", m.InveAmou AS "InveAmou",
      CASE WHEN s.MappID IS NULL THEN 0 ELSE 1 END AS "Mapped"
    FROM dbo.UMGoalInveFix g JOIN dbo.UMGoalPlanMast p ON p.PlanID = g.PlanID
    JOIN dbo.UMMembFix m ON m.MembID = p.MembID
    LEFT JOIN dbo.UMGoalSchemMapp s ON s.PlanID = g.PlanID AND s.InvestType = 'Fixed'
      AND s.InvestTypeID = g.ExisInveID AND s.FoliID = m.FixID
    WHERE g.PlanID = $1 ORDER BY g.ExisInveID, m.FixID;
  RETURN NEXT c_fix;
  OPEN c_stock FOR SELECT g.ExisInveID AS "Investtypeid", 'Stock' AS "Investtype", m.TranID AS "FoliID",
      m.InveDesc AS "InveDesc", m.InveAmou AS "InveAmou",
      CASE WHEN s.MappID IS NULL THEN 0 ELSE 1 END AS "Mapped"
    FROM dbo.UMGoalInveStock g JOIN dbo.UMGoalPlanMast p ON p.PlanID = g.PlanID
    JOIN dbo.UMMembStock m ON m.MembID = p.MembID
    LEFT JOIN dbo.UMGoalSchemMapp s ON s.PlanID = g.PlanID AND s.InvestType = 'Stock'
      AND s.InvestTypeID = g.ExisInveID AND s.FoliID = m.TranID
    WHERE g.PlanID = $1 ORDER BY g.ExisInveID, m.TranID;
  RETURN NEXT c_stock;
END $$;

CREATE FUNCTION dbo.spGoalPlanMastUpdate(planid integer, mappdate timestamp, reviewdate timestamp, ismapped boolean)
RETURNS void LANGUAGE sql AS $$
  UPDATE dbo.UMGoalPlanMast SET MappDate = $2, ReviewDate = $3, MappStatus = $4 WHERE PlanID = $1;
$$;

CREATE FUNCTION dbo.spGoalSchemMappDelete(planid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMGoalSchemMapp WHERE PlanID = $1;
$$;

CREATE FUNCTION dbo.spGoalSchemMappSave(planid integer, foliid integer, investtypeid integer, investtype text)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMGoalSchemMapp (PlanID, FoliID, InvestTypeID, InvestType) VALUES ($1, $2, $3, $4);
$$;

-- Customised withdrawal plans --------------------------------------------------------------------
CREATE TABLE dbo.UMCWPMast (
  CWPID serial PRIMARY KEY, CWPProposalNo text, CWPDATE timestamp, CustID integer, CustName text, FundID integer,
  AMCID integer, FoliID integer, FundFoliVal text, FundValue numeric, AsOn text, InvestYears integer,
  GrowthRate numeric, InvestMode text, InvestRequiAmt float8, ModiBy integer, IsAutoReedeme boolean);
CREATE TABLE dbo.UMCWPDeta (
  CWPWithDrawalRuleID serial PRIMARY KEY, CWPID integer REFERENCES dbo.UMCWPMast ON DELETE CASCADE,
  PoliKey integer, WithdrawalDate text, QuotNo text);
-- Withdrawals processed for the plans; the layer does not write them.
CREATE TABLE dbo.UMCWPProcess (
  ProcessRowID serial PRIMARY KEY, CWPProcessID bigint, CWPID integer, ProcessDate timestamp, CustName text,
  Amount numeric, Status text);

-- No ID: the list of plans; with an ID: the list row of that plan alone.
CREATE FUNCTION dbo.spGetCWPData(cwpid integer DEFAULT NULL)
RETURNS TABLE ("CWPID" integer, "CWPProposalNo" text, "CWPDATE" timestamp, "CustName" text, "FundFoliVal" text,
  "FundValue" numeric) LANGUAGE sql AS $$
  SELECT CWPID, CWPProposalNo, CWPDATE, CustName, FundFoliVal, FundValue FROM dbo.UMCWPMast
  WHERE $1 IS NULL OR CWPID = $1 ORDER BY CWPID;
$$;

CREATE FUNCTION dbo.spCWPMastGetRow(cwpid integer)
RETURNS TABLE ("CWPID" integer, "CWPProposalNo" text, "CWPDATE" timestamp, "CustID" integer, "CustName" text,
  "FundID" integer, "AMCID" integer, "FoliID" integer, "FundFoliVal" text, "FundValue" numeric, "AsOn" text,
  "InvestYears" integer, "GrowthRate" numeric, "InvestMode" text, "InvestRequiAmt" float8, "ModiBy" integer,
  "IsAutoReedeme" boolean) LANGUAGE sql AS $$
  SELECT CWPID, CWPProposalNo, CWPDATE, CustID, CustName, FundID, AMCID, FoliID, FundFoliVal, FundValue, AsOn,
    InvestYears, GrowthRate, InvestMode, InvestRequiAmt, ModiBy, IsAutoReedeme FROM dbo.UMCWPMast WHERE CWPID = $1;
$$;

-- RowStatus 4 (Existing): the save deletes every rule and writes back the rows not marked deleted.
CREATE FUNCTION dbo.spCWPDetaGet(cwpid integer)
RETURNS TABLE ("CWPWithDrawalRuleID" integer, "CWPID" integer, "PoliKey" integer, "Withdrawal Date" text,
  "Quotation No" text, "RowStatus" integer) LANGUAGE sql AS $$
  SELECT CWPWithDrawalRuleID, CWPID, PoliKey, WithdrawalDate, QuotNo, 4 FROM dbo.UMCWPDeta WHERE CWPID = $1
  ORDER BY CWPWithDrawalRuleID;
$$;

CREATE FUNCTION dbo.spCWPMastSave(cwpproposalno text, cwpdate timestamp, custid integer, custname text,
  fundid integer, amcid integer, foliid integer, fundfolival text, fundvalue numeric, ason text,
  investyears integer, growthrate numeric, investmode text, investrequiamt float8, userid integer,
  INOUT cwpid integer, isautoreedeme boolean)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(cwpid, 0) = 0 THEN
    INSERT INTO dbo.UMCWPMast (CWPProposalNo, CWPDATE, CustID, CustName, FundID, AMCID, FoliID, FundFoliVal,
      FundValue, AsOn, InvestYears, GrowthRate, InvestMode, InvestRequiAmt, ModiBy, IsAutoReedeme)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $17)
    RETURNING UMCWPMast.CWPID INTO cwpid;
  ELSE
    UPDATE dbo.UMCWPMast c SET CWPProposalNo = $1, CWPDATE = $2, CustID = $3, CustName = $4, FundID = $5,
      AMCID = $6, FoliID = $7, FundFoliVal = $8, FundValue = $9, AsOn = $10, InvestYears = $11, GrowthRate = $12,
      InvestMode = $13, InvestRequiAmt = $14, ModiBy = $15, IsAutoReedeme = $17
    WHERE c.CWPID = $16;
  END IF;
END $$;

CREATE FUNCTION dbo.spCWPDetaDelete(cwpid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMCWPDeta WHERE CWPID = $1;
$$;

CREATE FUNCTION dbo.spCWPDetaSave(polikey integer, withdrawaldate text, quotno text, cwpid integer,
  cwpwithdrawalruleid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMCWPDeta (CWPID, PoliKey, WithdrawalDate, QuotNo) VALUES ($4, $1, $2, $3);
$$;

CREATE FUNCTION dbo.spCWPDelete(primarykey integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMCWPMast WHERE CWPID = $1;
$$;

-- A page (1-based) of a process's withdrawals in the date range; whereclause is a condition on the
-- processed rows that the caller hands in as SQL and is run as given.
CREATE FUNCTION dbo.spGetCWPProcessData(cwpprocessid bigint, fromdate timestamp, todate timestamp,
  pagesize integer, currentpage integer, whereclause text)
RETURNS TABLE ("ProcessRowID" integer, "CWPProcessID" bigint, "CWPID" integer, "ProcessDate" timestamp,
  "CustName" text, "Amount" numeric, "Status" text)
LANGUAGE plpgsql AS $$
BEGIN
  RETURN QUERY EXECUTE format('SELECT ProcessRowID, CWPProcessID, CWPID, ProcessDate, CustName, Amount, Status '
    'FROM dbo.UMCWPProcess WHERE CWPProcessID = $1 AND ProcessDate BETWEEN $2 AND $3 %s '
    'ORDER BY ProcessDate, ProcessRowID LIMIT $4 OFFSET ($5 - 1) * $4',
    CASE WHEN coalesce(whereclause, '') = '' THEN '' ELSE 'AND (' || whereclause || ')' END)
  USING cwpprocessid, fromdate, todate, pagesize, currentpage;
END $$;

-- Lead generator and communication panel --------------------------------------------------------
-- Customers (FamiHeadID: the head of the customer's family, null for a head; RMUserID: the user who
-- serves the customer) and their policies; the layer does not write them.
CREATE TABLE dbo.UMCust (CustID serial PRIMARY KEY, CustName text, City text, Age integer, Income integer,
  FamiHeadID integer, RMUserID integer);
CREATE TABLE dbo.UMPoli (PoliKey serial PRIMARY KEY, CustID integer, ProdID integer, PoliDate timestamp,
  Premium integer);
CREATE TABLE dbo.UMLeadQueryMast (LeadQueryID serial PRIMARY KEY, QueryRefNo text, QueryDate timestamp,
  QueryNotes text, ModiBy integer);
CREATE TABLE dbo.UMLeadQueryDeta (LeadQueryDetaID serial PRIMARY KEY,
  LeadQueryID integer REFERENCES dbo.UMLeadQueryMast ON DELETE CASCADE, SectionID integer, CriteriaID integer,
  IsFamiLeve boolean, CritVal1 text, CritVal2 text);
-- The leads a query found.
CREATE TABLE dbo.UMLeadGeneData (QueryID integer REFERENCES dbo.UMLeadQueryMast ON DELETE CASCADE,
  CustID integer, PRIMARY KEY (QueryID, CustID));

CREATE FUNCTION dbo.spLeadQuerySave(queryrefno text, querydate timestamp, querynotes text, userid integer,
  INOUT leadqueryid integer)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(leadqueryid, 0) = 0 THEN
    INSERT INTO dbo.UMLeadQueryMast (QueryRefNo, QueryDate, QueryNotes, ModiBy) VALUES ($1, $2, $3, $4)
    RETURNING UMLeadQueryMast.LeadQueryID INTO leadqueryid;
  ELSE
    UPDATE dbo.UMLeadQueryMast q SET QueryRefNo = $1, QueryDate = $2, QueryNotes = $3, ModiBy = $4
    WHERE q.LeadQueryID = $5;
  END IF;
END $$;

CREATE FUNCTION dbo.spLeadQueryMastGetRow(leadqueryid integer)
RETURNS TABLE ("LeadQueryID" integer, "QueryRefNo" text, "QueryDate" timestamp, "QueryNotes" text,
  "ModiBy" integer) LANGUAGE sql AS $$
  SELECT LeadQueryID, QueryRefNo, QueryDate, QueryNotes, ModiBy FROM dbo.UMLeadQueryMast WHERE LeadQueryID = $1;
$$;

-- RowStatus 4 (Existing): the save clears the query's criteria and writes back the rows not marked deleted.
CREATE FUNCTION dbo.spLeadQueryDetaGet(leadqueryid integer)
RETURNS TABLE ("LeadQueryDetaID" integer, "SectionID" integer, "CriteriaID" integer, "IsFamiLeve" boolean,
  "CritVal1" text, "CritVal2" text, "RowStatus" integer) LANGUAGE sql AS $$
  SELECT LeadQueryDetaID, SectionID, CriteriaID, IsFamiLeve, CritVal1, CritVal2, 4 FROM dbo.UMLeadQueryDeta
  WHERE LeadQueryID = $1 ORDER BY LeadQueryDetaID;
$$;

CREATE FUNCTION dbo.spLeadQueryDetaSave(leadqueryid integer, sectionid integer, criteriaid integer,
  isfamileve boolean, critval1 text, critval2 text, leadquerydetaid integer)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO dbo.UMLeadQueryDeta (LeadQueryID, SectionID, CriteriaID, IsFamiLeve, CritVal1, CritVal2)
  VALUES ($1, $2, $3, $4, $5, $6);
$$;

-- Clears a query's criteria before they are written again.
CREATE FUNCTION dbo.spLeadQueryDelete(leadqueryid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMLeadQueryDeta WHERE LeadQueryID = $1;
$$;

-- Deletes the whole query: master, criteria and leads.
CREATE FUNCTION dbo.spLeadDetaDelete(leadqueryid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMLeadQueryMast WHERE LeadQueryID = $1;
$$;

CREATE FUNCTION dbo.spDeleteLeadGeneratorData(queryid integer)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM dbo.UMLeadGeneData WHERE QueryID = $1;
$$;

-- The where-conditions are SQL that the caller hands in, run as given over the customers and their
-- policies (CustID, CustName, City, Age, Income, FamiHeadID, RMUserID, PoliKey, ProdID, PoliDate, Premium).
-- The simple level selects the leads: customers (family heads only with isgrouphead = 1) holding a
-- policy of the product (any product for 0) dated on or after polidate (any date when empty).
CREATE FUNCTION dbo.spSetLeadGeneLowLevelQuery(isgrouphead integer, queryid integer, prodid integer,
  polidate text, wherecondi text)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('INSERT INTO dbo.UMLeadGeneData (QueryID, CustID) SELECT DISTINCT $1, CustID FROM '
    '(SELECT c.*, p.PoliKey, p.ProdID, p.PoliDate, p.Premium FROM dbo.UMCust c JOIN dbo.UMPoli p ON p.CustID = c.CustID) l '
    'WHERE ($2 = 0 OR ProdID = $2) AND ($3 IS NULL OR PoliDate >= $3) AND ($4 <> 1 OR FamiHeadID IS NULL) %s',
    CASE WHEN coalesce(wherecondi, '') = '' THEN '' ELSE 'AND (' || wherecondi || ')' END)
  USING queryid, prodid, nullif(polidate, '')::timestamp, isgrouphead;
END $$;

-- The medium level keeps the leads for which a customer meets the condition: the lead itself, or with
-- isfamileve anyone of the lead's family.
CREATE FUNCTION dbo.spSetLeadGeneMediLevelQuery(isgrouphead boolean, queryid integer, isfamileve boolean,
  wherecondi text)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('DELETE FROM dbo.UMLeadGeneData d USING dbo.UMCust lead WHERE d.QueryID = $1 '
    'AND lead.CustID = d.CustID AND NOT EXISTS (SELECT 1 FROM (SELECT c.*, p.PoliKey, p.ProdID, p.PoliDate, '
    'p.Premium FROM dbo.UMCust c LEFT JOIN dbo.UMPoli p ON p.CustID = c.CustID) l WHERE (l.CustID = d.CustID '
    'OR $2 AND coalesce(l.FamiHeadID, l.CustID) = coalesce(lead.FamiHeadID, lead.CustID)) AND (%s))', wherecondi)
  USING queryid, isfamileve;
END $$;

-- The complex level keeps the leads that meet the condition themselves.
CREATE FUNCTION dbo.spSetLeadGeneCompLevelQuery(isgrouphead boolean, queryid integer, wherecondi text)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('DELETE FROM dbo.UMLeadGeneData d WHERE d.QueryID = $1 AND NOT EXISTS (SELECT 1 FROM '
    '(SELECT c.*, p.PoliKey, p.ProdID, p.PoliDate, p.Premium FROM dbo.UMCust c LEFT JOIN dbo.UMPoli p '
    'ON p.CustID = c.CustID) l WHERE l.CustID = d.CustID AND (%s))', wherecondi)
  USING queryid;
END $$;

-- A page (1-based) of the query's leads.
CREATE FUNCTION dbo.spLeadGeneViewQueryData(queryid integer, pagesize integer, currentpage integer)
RETURNS TABLE ("CustID" integer, "CustName" text, "City" text, "Age" integer, "Income" integer)
LANGUAGE sql AS $$
  SELECT c.CustID, c.CustName, c.City, c.Age, c.Income FROM dbo.UMLeadGeneData d
  JOIN dbo.UMCust c ON c.CustID = d.CustID WHERE d.QueryID = $1
  ORDER BY c.CustID LIMIT $2 OFFSET ($3 - 1) * $2;
$$;

-- A page (1-based) of the query's leads that the user serves, narrowed by the filter clause that the
-- caller hands in as SQL over the lead's CustID, CustName, City, Age and Income.
CREATE FUNCTION dbo.spCommunicationPanel_getdata(queryid integer, pagesize integer, currentpage integer,
  filterclause text, userid integer)
RETURNS TABLE ("CustID" integer, "CustName" text, "City" text, "Age" integer, "Income" integer)
LANGUAGE plpgsql AS $$
BEGIN
  RETURN QUERY EXECUTE format('SELECT * FROM (SELECT c.CustID, c.CustName, c.City, c.Age, c.Income '
    'FROM dbo.UMLeadGeneData d JOIN dbo.UMCust c ON c.CustID = d.CustID WHERE d.QueryID = $1 AND c.RMUserID = $2) l '
    'WHERE %s ORDER BY CustID LIMIT $3 OFFSET ($4 - 1) * $3',
    CASE WHEN coalesce(filterclause, '') = '' THEN 'true' ELSE filterclause END)
  USING queryid, userid, pagesize, currentpage;
END $$;

-- Seed rows of reference data that the layer does not write ------------------------------------
INSERT INTO dbo.UMRiskAppe (RiskAppeDesc, Equity, Balanced, Debt) VALUES
  ('Conservative', 20, 30, 50), ('Moderate', 50, 30, 20), ('Aggressive', 80, 10, 10);
INSERT INTO dbo.UMFund (FundName, FundCate) VALUES
  ('Growth Equity Fund', 1), ('Bluechip Equity Fund', 1), ('Tax Saver Equity Fund', 1),
  ('Income Debt Fund', 2), ('Gilt Debt Fund', 2), ('Liquid Debt Fund', 2),
  ('Balanced Advantage Fund', 3), ('Hybrid Equity Fund', 3), ('Monthly Income Fund', 3);
INSERT INTO dbo.UMRideType (RideDesc) VALUES ('Accidental death benefit'), ('Critical illness'), ('Waiver of premium');
INSERT INTO dbo.UMMemb (MembName, RiskProfID) VALUES ('Asha Rao', 1), ('Vikram Sen', 2);
INSERT INTO dbo.UMMembMF (MembID, FundID, PresAUM, FundSIP, SIPID) VALUES
  (1, 1, 250000, 5000, 11), (1, 4, 100000, 0, NULL), (2, 2, 75000, 2000, 12);
INSERT INTO dbo.UMMembLife (MembID, ProdID, ProdName, InsuID, EstiRetuAmou, Term, StarDate, MatuDate) VALUES
  (1, 5, 'Endowment Plus', 2, 800000, 20, '2015-04-01', '2035-04-01'), (2, 6, 'Money Back', 3, 300000, 15, '2018-01-01', '2033-01-01');
INSERT INTO dbo.UMMembFix (MembID, InveDesc, InveAmou, InteRate, Term, StarDate, MatuDate, Compounding, EstiRetuAmou) VALUES
  (1, 'Bank deposit', 200000, 7.1, 5, '2024-06-01', '2029-06-01', 'Quarterly', 282000);
INSERT INTO dbo.UMMembGold (MembID, Gold24Ct, Gold22Ct, Gold18Ct) VALUES (1, 10, 20, 0), (2, 0, 5, 0);
INSERT INTO dbo.UMMembStock (MembID, InveDesc, InveAmou, NoOfShares, EstiGrowRate) VALUES
  (1, 'Infra Ltd', 150000, 100, 12), (2, 'Pharma Ltd', 50000, 40, 10);
INSERT INTO dbo.UMGoldRate (Carat, Rate) VALUES (24, 7200), (22, 6600), (18, 5400);
INSERT INTO dbo.UMModelPort (ModeName) VALUES ('Growth model'), ('Income model');
INSERT INTO dbo.UMModelFund (ModeID, FundID, FundType, IsSIP, Percentage, BSECode) VALUES
  (1, 1, 'Equity', false, 60, 'BSE101'), (1, 4, 'Debt', false, 40, NULL), (1, 2, 'Equity', true, 70, 'BSE102'),
  (1, 5, 'Debt', true, 30, 'BSE105'), (2, 4, 'Debt', false, 80, 'BSE104'), (2, 7, 'Equity', false, 20, NULL);
INSERT INTO dbo.UMRiskProfQues (Question, Option1, Option2, Option3) VALUES
  ('How long can you stay invested?', 'Under 3 years', '3 to 7 years', 'Over 7 years'),
  ('How would you react to a 20% fall?', 'Sell', 'Hold', 'Buy more');
INSERT INTO dbo.UMCWPProcess (CWPProcessID, CWPID, ProcessDate, CustName, Amount, Status) VALUES
  (1, NULL, '2026-01-05', 'Asha Rao', 10000, 'Done'), (1, NULL, '2026-02-05', 'Asha Rao', 10000, 'Done'),
  (1, NULL, '2026-03-05', 'Asha Rao', 10000, 'Failed'), (1, NULL, '2026-04-05', 'Vikram Sen', 5000, 'Done'),
  (1, NULL, '2026-05-05', 'Vikram Sen', 5000, 'Done'), (1, NULL, '2026-06-05', 'Vikram Sen', 5000, 'Done'),
  (2, NULL, '2026-02-10', 'Meera Shah', 8000, 'Done'), (1, NULL, '2025-12-05', 'Asha Rao', 10000, 'Done');
INSERT INTO dbo.UMCust (CustName, City, Age, Income, FamiHeadID, RMUserID) VALUES
  ('Anil Kumar', 'Pune', 45, 1800000, NULL, 7), ('Sunita Kumar', 'Pune', 42, 900000, 1, 7),
  ('Rahul Mehta', 'Mumbai', 38, 2400000, NULL, 7), ('Priya Nair', 'Pune', 29, 700000, NULL, 8),
  ('Deepak Joshi', 'Pune', 52, 3000000, NULL, 7), ('Kavya Joshi', 'Pune', 24, 0, 5, 8);
INSERT INTO dbo.UMPoli (CustID, ProdID, PoliDate, Premium) VALUES
  (1, 1, '2024-03-01', 25000), (2, 1, '2024-05-01', 12000), (3, 1, '2023-01-01', 40000),
  (4, 1, '2025-02-01', 10000), (5, 1, '2024-08-01', 60000), (5, 2, '2022-01-01', 15000), (6, 2, '2025-01-01', 5000);
