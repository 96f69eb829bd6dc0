/*
 * Builds and runs a filtered query over STKRTBM joined with PARTBLM and WHCDTBM. Each non-empty
 * filter field in the request adds one parameterized condition, and the full result is left in
 * WXFLite.
 */
using System;
using System.Globalization;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;
using Dot.StreamObject;

namespace Ixlelin.UserPanel {

  public class UID22010ABB {
    public String FileName = "";
    public String ZZLiveBlock = "";
    public String ZZLOGON_ID = "";
    public StreamContext Trans;
    public WXFLite WXFLite;

    public void Process() {
      QueryRows oQID22010A = new QueryRows(Trans);
      String sWhere = "";
      // Each pair maps a request field to its SQL fragment. The row index i also names the
      // parameter.
      String[,] oFilters = {
        { "Txt_STKRTBM_ITEM_NO", "S.ITEM_NO=" }, { "Txt_PARTBLM_CAT_CODE", "P.CAT_CODE=" },
        { "Txt_STKRTBM_WH_CODE", "S.WH_CODE=" }, { "Txt_WHCDTBM_REGN_CODE", "W.REGN_CODE=" },
        { "Txt_STKRTBM_IN_DATE_FM", "S.IN_DATE>=" }, { "Txt_STKRTBM_IN_DATE_TO", "S.IN_DATE<=" } };
      for (int i = 0; i < oFilters.GetLength(0); i++) {
        String sValue = ZZGeneral.XRequest(oFilters[i, 0]).Trim();
        if (sValue == "") continue;
        Object oValue = sValue;
        // Date fields must parse under invariant culture. Text such as "abc" raises
        // LogisticException with the field name and the raw text, and the time part of a valid
        // date is dropped.
        if (oFilters[i, 0].Contains("_DATE_")) {
          DateTime dValue;
          if (!DateTime.TryParse(sValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dValue)) {
            throw new LogisticException("msg_InvalidDate", oFilters[i, 0], sValue);
          }
          oValue = dValue.Date;
        }
        // For example, only Txt_STKRTBM_WH_CODE=W01 (i = 2) gives " AND S.WH_CODE=@p2" with p2 =
        // "W01".
        sWhere += " AND " + oFilters[i, 1] + "@p" + i;
        oQID22010A.Parameters["p" + i] = oValue;
      }
      // The checkbox adds a boolean column test that needs no parameter.
      if (ZZGeneral.XRequest("Txt_WHCDTBM_NET_ABLE") == "Y") sWhere += " AND W.NET_ABLE";
      oQID22010A.CommandText = "SELECT S.ITEM_NO,P.CAT_CODE,S.WH_CODE,W.REGN_CODE,W.NET_ABLE,S.IN_DATE,S.QTY"
        + " FROM STKRTBM S JOIN PARTBLM P ON P.ITEM_NO=S.ITEM_NO JOIN WHCDTBM W ON W.WH_CODE=S.WH_CODE WHERE 1=1"
        + sWhere + " ORDER BY S.IN_DATE,S.ITEM_NO,S.WH_CODE";
      // Writes the final SQL to standard error.
      ZZTrace.Debug(FileName, oQID22010A.CommandText);
      oQID22010A.Open();
      WXFLite = oQID22010A.WXFLite;
    }
  }
}
