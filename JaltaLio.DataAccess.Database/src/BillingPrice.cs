/*
 * Reads and writes the billingprice table and computes the charge for a procedure code. Each write
 * runs one parameterized statement through Client.Execute. It then refreshes the "billingprice"
 * data set cache and clears the shared cache entry of the same name. Two columns together decide
 * which formula GetProcedureCodePrice applies when it prices a code for a provider, facility and
 * place of service. The isDefaultPrice value chosen on write (0 fixed price, 1 multiplier, 2 RVU
 * multiplier) picks the base formula, and the billingpricemode value set by UpdateBillingPriceMode
 * picks the override scope.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Data;
    using System.Collections.Generic;

    /// <summary>
    /// BillingPrice columns:
    /// [CPT_HCPCS_Code] [varchar](10) NOT NULL,
    /// [Description] [varchar](800) NOT NULL DEFAULT (''),
    /// [DM1] [varchar](64) DEFAULT NULL,
    /// [DM2] [varchar](64) DEFAULT NULL,
    /// [DM3] [char](1) DEFAULT NULL,
    /// [DM4] [varchar](64) DEFAULT NULL,
    /// [ProcName] [varchar](64) DEFAULT NULL,
    /// [LaymanTerms] [varchar](64) DEFAULT NULL,
    /// [ConsentFormsID] [varchar](500) NOT NULL DEFAULT '',
    /// [DefaultPrice] [double] NOT NULL,
    /// [Multiplier] [double] DEFAULT '0',
    /// [ExpectedHours] [double] DEFAULT '1',
    /// [GLCode] [varchar](100) DEFAULT NULL
    /// </summary>
    public class BillingPrice : DataAccessObject, IBillingPrice
    {
        #region Public Members

        /// <summary>
        /// Returns the whole table as Client supplies it under the name "BillingPrice", with no SQL
        /// built here.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("BillingPrice");
        }

        /// <summary>
        /// Adds one procedure row and returns the value of Client.Execute. Price, multiplier,
        /// expected hours and RVU multiplier arrive as text and are parsed here. nDefaulPrice is
        /// stored in isDefaultPrice and selects the base pricing formula that GetProcedureCodePrice
        /// uses.
        /// </summary>
        public int Insert(string cpthcpcs_code,
                          string strCPTHCPCSDescription,
                          string DM1,
                          string DM2,
                          string DM3,
                          string DM4,
                          string procname,
                          string laymanterms,
                          string consentformsID,
                          string DPrice,
                          string multiplier,
                          string expecthours,
                          string GLCode,
                          int nDefaulPrice,
                          bool disabled,
                          bool bIsCopay,
                          bool bInternalUse,
                          bool bAllowManualPricing,
                          string strMultiplierRVU,
                          string strNDCCode,
                          int nUnitOfMeasureId)
        {
            // Placeholder names need not match column names: ?DPrice feeds DefaultPrice and
            // ?BPrice feeds isDefaultPrice. Every placeholder must have a matching key in the
            // parameters dictionary below.
            string strSql = "INSERT INTO billingprice (cpthcpcs_code, description, DM1, DM2, DM3, DM4, procname, laymanterms, consentformsID, DefaultPrice, multiplier, expecthours, GLCode, isDefaultPrice, Disabled, isCopay, InternalUse, AllowManualPricing, MultiplierRVU, NDCCode, UnitOfMeasureId)\r\n" +
                                "                                VALUES (?cpthcpcs_code, ?description, ?DM1, ?DM2, ?DM3, ?DM4, ?procname, ?laymanterms, ?consentformsID, ?DPrice, ?multiplier, ?expecthours, ?GLCode, ?BPrice, ?Disabled, ?isCopay, ?InternalUse, ?AllowManualPricing, ?MultiplierRVU, ?NDCCode, ?UnitOfMeasureId)";

            // Numeric fields start at 0, so an empty string stores 0 instead of failing to parse.
            double DPrice1 = 0;
            double multi = 0;
            double ExpectedHours = 0;
            double dMultiplierRVU = 0;

            // Only empty text is skipped. A null string throws on Length, and text that
            // Double.Parse cannot read under the current culture throws FormatException before
            // anything is written. Example: DPrice "" stores 0, while "125.50" stores 125.5 where
            // the culture uses a dot for decimals.
            if (DPrice.Length > 0)
                DPrice1 = System.Double.Parse(DPrice);
            if (multiplier.Length > 0)
                multi = System.Double.Parse(multiplier);
            if (expecthours.Length > 0)
                ExpectedHours = System.Double.Parse(expecthours);
            if(strMultiplierRVU.Length > 0)
                dMultiplierRVU = System.Double.Parse(strMultiplierRVU);

            // Values are matched to placeholders by key, so the order of entries does not matter;
            // ?Disabled listed before ?BPrice is harmless.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?cpthcpcs_code", cpthcpcs_code },
                { "?description", strCPTHCPCSDescription },
                { "?DM1", DM1 },
                { "?DM2", DM2 },
                { "?DM3", DM3 },
                { "?DM4", DM4 },
                { "?procname", procname },
                { "?laymanterms", laymanterms },
                { "?consentformsID", consentformsID },
                { "?DPrice", DPrice1 },
                { "?multiplier", multi },
                { "?expecthours", ExpectedHours },
                { "?GLCode", GLCode },
                { "?Disabled", disabled },
                { "?BPrice", nDefaulPrice },
                { "?isCopay", bIsCopay },
                { "?InternalUse", bInternalUse },
                { "?AllowManualPricing", bAllowManualPricing },
                { "?MultiplierRVU", dMultiplierRVU },
                { "?NDCCode", strNDCCode },
                { "?UnitOfMeasureId", nUnitOfMeasureId }
            };

            // The statement runs first and the caches are refreshed only afterward, so the refresh
            // follows the new row. If Execute throws, neither cache step runs.
            int result = Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingprice");
            // The null-conditional call skips clearing the shared cache when no CacheClient is
            // set.
            Client.CacheClient?.ClearCache("billingprice");
            return result;
        }

        /// <summary>
        /// Rewrites every editable column of the row whose BillingPriceId equals nCptHcpcsID, using
        /// the same text parsing and cache refresh as Insert. The Execute result is discarded, so
        /// an id with no row changes nothing and gives no signal.
        /// </summary>
        public void Update(string cpthcpcs_code,
                           string strCPTHCPCSDescription,
                           string DM1,
                           string DM2,
                           string DM3,
                           string DM4, string
                           procname,
                           string laymanterms,
                           string consentformsID,
                           string DPrice,
                           string multiplier,
                           string expecthours,
                           string GLCode,
                           int nDefaulPrice,
                           bool disabled,
                           bool bIsCopay,
                           bool bInternalUse,
                           bool bAllowManualPricing,
                           int nCptHcpcsID,
                           string strMultiplierRVU,
                           string strNDCCode,
                           int nUnitOfMeasureId)
        {
            // The WHERE clause keys on BillingPriceId rather than the code, so this call can also
            // change cpthcpcs_code itself.
            string strSql = "UPDATE billingprice SET cpthcpcs_code=?cpthcpcs_code, description=?description, DM1=?DM1, DM2=?DM2, DM3=?DM3, DM4=?DM4, procname=?procname, laymanterms=?laymanterms, consentformsID=?consentformsID, DefaultPrice=?DPrice, multiplier=?multiplier,\r\n" +
                                "                                expecthours=?expecthours, GLCode=?GLCode, isDefaultPrice=?BPrice, Disabled=?Disabled, isCopay=?isCopay, InternalUse=?InternalUse, AllowManualPricing=?AllowManualPricing, multiplierrvu = ?multiplierrvu, ndccode = ?ndccode, UnitOfMeasureId = ?UnitOfMeasureId\r\n" +
                                "                                WHERE BillingPriceId = ?billingpriceid";
            // Uses the same empty-to-zero parsing as Insert, with the same null and format
            // failures.
            double DPrice1 = 0;
            double multi = 0;
            double ExpectedHours = 0;
            double MultiplierRVU = 0;

            if (DPrice.Length > 0)
                DPrice1 = System.Double.Parse(DPrice);
            if (multiplier.Length > 0)
                multi = System.Double.Parse(multiplier);
            if (expecthours.Length > 0)
                ExpectedHours = System.Double.Parse(expecthours);
            if (strMultiplierRVU.Length > 0)
                MultiplierRVU = System.Double.Parse(strMultiplierRVU);

            // ?billingpriceid carries nCptHcpcsID, the numeric row key, not the code string.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?billingpriceid", nCptHcpcsID },
                { "?cpthcpcs_code", cpthcpcs_code },
                { "?description", strCPTHCPCSDescription },
                { "?DM1", DM1 },
                { "?DM2", DM2 },
                { "?DM3", DM3 },
                { "?DM4", DM4 },
                { "?procname", procname },
                { "?laymanterms", laymanterms },
                { "?consentformsID", consentformsID },
                { "?DPrice", DPrice1 },
                { "?multiplier", multi },
                { "?expecthours", ExpectedHours },
                { "?GLCode", GLCode },
                { "?Disabled", disabled },
                { "?BPrice", nDefaulPrice },
                { "?isCopay", bIsCopay },
                { "?InternalUse", bInternalUse },
                { "?AllowManualPricing", bAllowManualPricing },
                { "?multiplierrvu", MultiplierRVU },
                { "?ndccode", strNDCCode },
                { "?UnitOfMeasureId", nUnitOfMeasureId }
            };

            Client.Execute(strSql, parameters);
            // Caches are refreshed as in Insert, even when no row matched.
            Client.DataSetCaching.Update("billingprice");
            Client.CacheClient?.ClearCache("billingprice");
        }

        /// <summary>
        /// Sets the RVU multiplier on every row, because the statement has no WHERE clause. It also
        /// switches each row to isDefaultPrice 2, so base pricing becomes MultiplierRVU times the
        /// fee. Override rows in billingpricemode are not touched by this call.
        /// </summary>
        public void UpdateAllProceduresMultiplierRVU(double dMultiplier)
        {
            string strSql = "UPDATE billingprice SET MultiplierRVU = ?dMultiplier, isDefaultPrice = 2;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?dMultiplier", dMultiplier }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingprice");
            Client.CacheClient?.ClearCache("billingprice");
        }

        /// <summary>
        /// Works like the RVU variant but writes multiplier and sets isDefaultPrice 1. Example:
        /// dMultiplier 1.2 with a fee of 80 makes every mode 0 row price at 96.
        /// </summary>
        public void UpdateAllProceduresMultiplier(double dMultiplier)
        {
            string strSql = "UPDATE billingprice SET multiplier = ?dMultiplier, isDefaultPrice = 1;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?dMultiplier", dMultiplier }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingprice");
            Client.CacheClient?.ClearCache("billingprice");
        }

        /// <summary>
        /// Gives every row the same fixed DefaultPrice and sets isDefaultPrice 0, so mode 0 rows
        /// then ignore the fee passed to GetProcedureCodePrice.
        /// </summary>
        public void UpdateAllProceduresDefaultPrice(double dDefaultPrice)
        {
            string strSql = "UPDATE billingprice SET defaultprice = ?dDefaultPrice, isDefaultPrice = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?dDefaultPrice", dDefaultPrice }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingprice");
            Client.CacheClient?.ClearCache("billingprice");
        }

        /// <summary>
        /// Updates the BillingPriceMode of a BillingPrice
        /// </summary>
        /// <param name="nBillingPriceId"></param>
        /// <param name="nBillingPriceMode"></param>
        public void UpdateBillingPriceMode(int nBillingPriceId, int nBillingPriceMode)
        {
            // The billingpricemode value picks which override GetProcedureCodePrice consults: 0
            // none, 1 provider, 2 service facility, 3 place of service. Any other value makes that
            // CASE yield NULL, and the outer IFNULL turns the price into 0.
            string strSql = "UPDATE billingprice SET billingpricemode=?billingpricemode WHERE billingpriceId = ?billingpriceId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?billingpricemode", nBillingPriceMode },
                { "?billingpriceId", nBillingPriceId }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingprice");
            Client.CacheClient?.ClearCache("billingprice");
        }

        /// <summary>
        /// Unpacks the row returned by the other GetProcedureCodePrice overload. All outputs are
        /// preset first, so an unknown code yields price 0, multiplier 0 and both flags false.
        /// </summary>
        public void GetProcedureCodePrice(string strCode, int nProviderID, int nLocationID, int nPlaceOfServiceId, double dMedicareFee, out double dPrice, out bool bIsCopay, out bool bAllowManualPricing, out double dMultiplier)
        {
            dPrice = 0;
            bIsCopay = false;
            bAllowManualPricing = false;
            dMultiplier = 0;

            DataRow dataRow = GetProcedureCodePrice(strCode, nProviderID, nLocationID, nPlaceOfServiceId, dMedicareFee);
            if (dataRow != null)
            {
                dPrice = Convert.ToDouble(dataRow["price"]);
                bIsCopay = Convert.ToBoolean(dataRow["iscopay"]);
                bAllowManualPricing = Convert.ToBoolean(dataRow["allowmanualpricing"]);
                dMultiplier = Convert.ToDouble(dataRow["multiplier"]);
            }
        }

        /// <summary>
        /// Returns one row holding price, iscopay, allowmanualpricing and multiplier for the given
        /// code. When no code matches, it returns whatever Client.GetDataRow gives, and the other
        /// overload treats null as no match. dFee is the amount that multiplier-based prices are
        /// scaled by.
        /// </summary>
        public DataRow GetProcedureCodePrice(string strCode, int nProviderID, int nLocationID, int nPlaceOfServiceId, double dFee)
        {
            // The outer CASE on BillingPriceMode picks one of three LEFT JOINs of
            // BillingPriceMode, by provider, service facility or place of service. In an override
            // row, IsPriceToPatient 1 means Multiplier times fee, 2 means MultiplierRVU times fee,
            // and any other value means the fixed PriceToPatient. With no joined row, the nested
            // IF ends at a NULL PriceToPatient and IFNULL falls back to the base row. There,
            // isDefaultPrice 0 gives DefaultPrice, 1 gives Multiplier times fee and 2 gives
            // MultiplierRVU times fee. Example: mode 1, no provider row, isDefaultPrice 1,
            // Multiplier 1.5 and fee 100 give price 150.
            string strSql = "\r\n                SELECT\r\n                  IFNULL(\r\n                    CASE BillingPrice.BillingPriceMode\r\n                          WHEN '0' THEN\r\n" +
                            "\t\t                    CASE BillingPrice.isDefaultPrice\r\n" +
                            "\t\t\t                    WHEN 0 THEN BillingPrice.DefaultPrice\r\n" +
                            "\t\t\t                    WHEN 1 THEN BillingPrice.Multiplier * ?medicarefee\r\n" +
                            "\t\t\t                    WHEN 2 THEN BillingPrice.MultiplierRVU * ?medicarefee\r\n" +
                            "\t\t                    END\r\n" +
                            "                          WHEN 1 THEN\r\n" +
                            "\t                    IFNULL(\r\n" +
                            "\t                      IF(BillingPriceModeProvider.IsPriceToPatient = 1, BillingPriceModeProvider.Multiplier * ?medicarefee, IF(BillingPriceModeProvider.IsPriceToPatient = 2, BillingPriceModeProvider.MultiplierRVU * ?medicarefee, BillingPriceModeProvider.PriceToPatient)),\r\n" +
                            "\t\t                    CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t\t                    WHEN 0 THEN BillingPrice.DefaultPrice\r\n" +
                            "\t\t\t                    WHEN 1 THEN BillingPrice.Multiplier * ?medicarefee\r\n" +
                            "\t\t\t                    WHEN 2 THEN BillingPrice.MultiplierRVU * ?medicarefee\r\n" +
                            "\t\t                    END\r\n" +
                            "\t                    )\r\n" +
                            "                          WHEN 2 THEN\r\n" +
                            "\t                    IFNULL(\r\n" +
                            "                          IF(BillingPriceModeFacility.IsPriceToPatient = 1, BillingPriceModeFacility.Multiplier * ?medicarefee, IF(BillingPriceModeFacility.IsPriceToPatient = 2, BillingPriceModeFacility.MultiplierRVU * ?medicarefee, BillingPriceModeFacility.PriceToPatient)),\r\n" +
                            "\t\t                    CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t\t                    WHEN 0 THEN BillingPrice.DefaultPrice\r\n" +
                            "\t\t\t                    WHEN 1 THEN BillingPrice.Multiplier * ?medicarefee\r\n" +
                            "\t\t\t                    WHEN 2 THEN BillingPrice.MultiplierRVU * ?medicarefee\r\n" +
                            "\t\t                    END\r\n" +
                            "\t                    )\r\n" +
                            "                          WHEN 3 THEN\r\n" +
                            "\t                    IFNULL(\r\n" +
                            "                          IF(BillingPriceModePlaceOfService.IsPriceToPatient = 1, BillingPriceModePlaceOfService.Multiplier * ?medicarefee, IF(BillingPriceModePlaceOfService.IsPriceToPatient = 2, BillingPriceModePlaceOfService.MultiplierRVU * ?medicarefee, BillingPriceModePlaceOfService.PriceToPatient)),\r\n" +
                            "\t\t                    CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t\t                    WHEN 0 THEN BillingPrice.DefaultPrice\r\n" +
                            "\t\t\t                    WHEN 1 THEN BillingPrice.Multiplier * ?medicarefee\r\n" +
                            "\t\t\t                    WHEN 2 THEN BillingPrice.MultiplierRVU * ?medicarefee\r\n" +
                            "\t\t                    END\r\n" +
                            "\t                    )\r\n" +
                            "                        END, 0)\r\n" +
                            "                  AS price,\r\n" +
                            "                  iscopay,\r\n" +
                            "                  allowmanualpricing,\r\n" +
                            "                  IFNULL(\r\n" +
                            "                    CASE BillingPrice.BillingPriceMode\r\n" +
                            "                      WHEN 0 THEN\r\n" +
                            "\t\t                CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t\t                WHEN 0 THEN 0\r\n" +
                            "\t\t\t                WHEN 1 THEN BillingPrice.Multiplier\r\n" +
                            "\t\t\t                WHEN 2 THEN BillingPrice.MultiplierRVU\r\n" +
                            "\t\t                END\r\n" +
                            "                      WHEN 1 THEN\r\n" +
                            "\t                IFNULL(\r\n" +
                            "                      IF(BillingPriceModeProvider.IsPriceToPatient = 1, BillingPriceModeProvider.Multiplier, IF(BillingPriceModeProvider.IsPriceToPatient = 2, BillingPriceModeProvider.MultiplierRVU, 0)),\r\n" +
                            "\t                  CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t                WHEN 0 THEN 0\r\n" +
                            "\t\t                WHEN 1 THEN BillingPrice.Multiplier\r\n" +
                            "\t\t                WHEN 2 THEN BillingPrice.MultiplierRVU\r\n" +
                            "\t                  END\r\n" +
                            "\t                )\r\n" +
                            "                      WHEN 2 THEN\r\n" +
                            "\t                IFNULL(\r\n" +
                            "                      IF(BillingPriceModeFacility.IsPriceToPatient = 1, BillingPriceModeFacility.Multiplier, IF(BillingPriceModeFacility.IsPriceToPatient = 2, BillingPriceModeFacility.MultiplierRVU, 0)),\r\n" +
                            "\t                  CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t                WHEN 0 THEN 0\r\n" +
                            "\t\t                WHEN 1 THEN BillingPrice.Multiplier\r\n" +
                            "\t\t                WHEN 2 THEN BillingPrice.MultiplierRVU\r\n" +
                            "\t                  END\r\n" +
                            "\t                )\r\n" +
                            "                      WHEN 3 THEN\r\n" +
                            "\t                IFNULL(\r\n" +
                            "                      IF(BillingPriceModePlaceOfService.IsPriceToPatient = 1, BillingPriceModePlaceOfService.Multiplier, IF(BillingPriceModePlaceOfService.IsPriceToPatient = 2, BillingPriceModePlaceOfService.MultiplierRVU, 0)),\r\n" +
                            "\t                  CASE BillingPrice.IsDefaultPrice\r\n" +
                            "\t\t                WHEN 0 THEN 0\r\n" +
                            "\t\t                WHEN 1 THEN BillingPrice.Multiplier\r\n" +
                            "\t\t                WHEN 2 THEN BillingPrice.MultiplierRVU\r\n" +
                            "\t                  END\r\n" +
                            "\t                )\r\n" +
                            "                    END, 0)\r\n" +
                            "                AS multiplier\r\n" +
                            "                FROM BillingPrice\r\n" +
                            "                  LEFT JOIN BillingPriceMode AS BillingPriceModeProvider ON BillingPriceModeProvider.BillingPriceId = BillingPrice.BillingPriceId AND BillingPriceModeProvider.ProviderId = ?providerid\r\n" +
                            "                  LEFT JOIN BillingPriceMode AS BillingPriceModeFacility ON BillingPriceModeFacility.BillingPriceId = BillingPrice.BillingPriceId AND BillingPriceModeFacility.ServiceFacilityId = ?locationid\r\n" +
                            "                  LEFT JOIN BillingPriceMode AS BillingPriceModePlaceOfService ON BillingPriceModePlaceOfService.BillingPriceId = BillingPrice.BillingPriceId AND BillingPriceModePlaceOfService.PlaceOfServiceId = ?PlaceOfServiceId\r\n" +
                            "                  LEFT JOIN {SharedTablesPrefix}Cpt ON BillingPrice.CptHcpcs_Code = Cpt.cpt_code\r\n" +
                            "                WHERE BillingPrice.CptHcpcs_Code = ?code;\r\n" +
                            "                ";
            // The multiplier column repeats the price branches without the fee and reports 0 for
            // fixed prices. Example: in mode 0 with isDefaultPrice 2 and MultiplierRVU 0.8, price
            // is 0.8 times the fee and multiplier is 0.8. ?medicarefee is bound once but used by
            // every fee-scaled branch.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?code", strCode },
                { "?providerid", nProviderID },
                { "?locationid", nLocationID },
                { "?PlaceOfServiceId", nPlaceOfServiceId },
                { "?medicarefee", dFee }
            };

            // The WHERE clause filters only on the code. The provider, facility and
            // place-of-service ids therefore decide which override rows join in, not whether the
            // code is found.
            return Client.GetDataRow(strSql, parameters);
        }

        #endregion //Public Members
    }
}
