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

-- Seed rows of reference data that no job of the layer writes ----------------------------------
INSERT INTO dbo.UMRiskAppe (RiskAppeDesc, Equity, Balanced, Debt) VALUES
  ('Conservative', 20, 30, 50), ('Moderate', 50, 30, 20), ('Aggressive', 80, 10, 10);
INSERT INTO dbo.UMFund (FundName, FundCate) VALUES
  ('Growth Equity Fund', 1), ('Bluechip Equity Fund', 1), ('Tax Saver Equity Fund', 1),
  ('Income Debt Fund', 2), ('Gilt Debt Fund', 2), ('Liquid Debt Fund', 2),
  ('Balanced Advantage Fund', 3), ('Hybrid Equity Fund', 3), ('Monthly Income Fund', 3);
INSERT INTO dbo.UMRideType (RideDesc) VALUES ('Accidental death benefit'), ('Critical illness'), ('Waiver of premium');
