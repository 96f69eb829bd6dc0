/*
 * Reads the configuration tables a screen is built from: captions per language, access rights, tab
 * captions, toolbar buttons and option lists, each read through QueryRows into a field or a cache.
 * ZZDocsPermission, dbTab, dbToolbar and XOption run on a Trans that the caller opens and later
 * closes, while ZZCaptions opens and closes its own connection for each load. XDataCache carries a
 * logon's identity and its result from one request to the next by binary-serializing itself into a
 * file under Temp. PrintableDocument is the base a document generator derives from: the caller
 * fills its fields, then Execute writes the file and sets FileUrl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Dot.StreamObject;
using Ixlelin.Framework.UI;

namespace Ixlelin.Framework.Business {

  public class ZZCaptions {
    public String ZZLiveBlock = "";
    public String DbName = "";
    public String LOGON_LANG = "";
    /// <summary>
    /// Keys are uid + "." + labelId, for example "UID22010A.msg_InvalidDate". The cache is filled
    /// in bulk by LoadCaption or lazily one key at a time by Caption.
    /// </summary>
    private Dictionary<String, String> oCaptions = new Dictionary<String, String>();

    public void LoadCaption() {
      Load("", "");
    }

    /// <summary>
    /// A missing key triggers one query for just that pair. If no row exists, the label id itself
    /// is returned, so an untranslated label shows as its id. Nothing is stored for such a pair.
    /// </summary>
    public String Caption(String uid, String labelId) {
      if (!oCaptions.ContainsKey(uid + "." + labelId)) Load(uid, labelId);
      String s;
      return oCaptions.TryGetValue(uid + "." + labelId, out s) ? s : labelId;
    }

    private void Load(String uid, String labelId) {
      StreamContext oTrans = new StreamContext(DbName);
      try {
        QueryRows oRows = new QueryRows(oTrans);
        oRows.CommandText = "SELECT UID_CODE,LABEL_ID,CAPTION FROM ZZCAPTNM WHERE LANG_CODE=@l AND (@u='' OR UID_CODE=@u AND LABEL_ID=@b)";
        oRows.Parameters["l"] = LOGON_LANG;
        oRows.Parameters["u"] = uid;
        oRows.Parameters["b"] = labelId;
        for (oRows.Open(); !oRows.EOF; oRows.MoveNext()) {
          // A repeated key overwrites the earlier entry, so the last row read wins.
          oCaptions[oRows.getValue("UID_CODE") + "." + oRows.getValue("LABEL_ID")] = oRows.getValue("CAPTION");
        }
      } finally {
        oTrans.Close();
      }
    }
  }

  public class ZZDocsPermission {
    public String ZZLiveBlock = "";
    public StreamContext Trans;

    /// <summary>
    /// Returns true when at least one ZZRIGHTM row matches the screen, logon and right together.
    /// Trans must already be open.
    /// </summary>
    public Boolean AccessRight(String uid, String logonId, String right) {
      QueryRows oRows = new QueryRows(Trans);
      oRows.CommandText = "SELECT 1 FROM ZZRIGHTM WHERE UID_CODE=@u AND LOGON_ID=@i AND RIGHT_CODE=@r";
      oRows.Parameters["u"] = uid;
      oRows.Parameters["i"] = logonId;
      oRows.Parameters["r"] = right;
      oRows.Open();
      return !oRows.EOF;
    }
  }

  public class dbTab {
    public String ZZLiveBlock = "";
    public StreamContext Trans;
    public String LOGON_LANG = "";
    public String UID_CODE = "";
    public WebPanels Panels = new WebPanels();

    /// <summary>
    /// Adds one caption per ZZTABSM row in ORDINAL order, falling back to LABEL_ID when no caption
    /// exists in LOGON_LANG. Panels is appended to, so a second call adds the tabs twice.
    /// </summary>
    public void Create() {
      QueryRows oRows = new QueryRows(Trans);
      oRows.CommandText = "SELECT COALESCE(C.CAPTION,T.LABEL_ID) AS CAPTION FROM ZZTABSM T LEFT JOIN ZZCAPTNM C"
        + " ON C.UID_CODE=T.UID_CODE AND C.LABEL_ID=T.LABEL_ID AND C.LANG_CODE=@l WHERE T.UID_CODE=@u ORDER BY T.ORDINAL";
      oRows.Parameters["l"] = LOGON_LANG;
      oRows.Parameters["u"] = UID_CODE;
      for (oRows.Open(); !oRows.EOF; oRows.MoveNext()) {
        Panels.Add(oRows.getValue("CAPTION"));
      }
    }
  }

  public class dbToolbar {
    public String ZZLiveBlock = "";
    public StreamContext Trans;
    public String LOGON_LANG = "";
    public String UID_CODE = "";
    public String BTNS_CODE = "";
    public String ODTP_STATUS_CODE = "";
    public WebBTNS XWebBTNS = new WebBTNS();

    /// <summary>
    /// Builds the buttons for BTNS_CODE in the given status. Their captions are looked up under
    /// this screen's UID_CODE, with BUTTON_ID used when no caption exists.
    /// </summary>
    public void Process() {
      QueryRows oRows = new QueryRows(Trans);
      oRows.CommandText = "SELECT B.*,COALESCE(C.CAPTION,B.BUTTON_ID) AS CAPTION FROM ZZTOOLBM B LEFT JOIN ZZCAPTNM C"
        + " ON C.UID_CODE=@u AND C.LABEL_ID=B.BUTTON_ID AND C.LANG_CODE=@l"
        + " WHERE B.BTNS_CODE=@b AND B.ODTP_STATUS_CODE=@s ORDER BY B.ORDINAL";
      oRows.Parameters["u"] = UID_CODE;
      oRows.Parameters["l"] = LOGON_LANG;
      oRows.Parameters["b"] = BTNS_CODE;
      oRows.Parameters["s"] = ODTP_STATUS_CODE;
      for (oRows.Open(); !oRows.EOF; oRows.MoveNext()) {
        VContexts oButton = new VContexts();
        // getValue upper-cases names, so "Caption" reads the CAPTION column. The five keys are the
        // ones Window.Button reads.
        foreach (String sName in new[] { "BUTTON_ID", "Caption", "BTN_ATVT_CODE", "XEVENT_CODE", "ICON_CODE" }) {
          oButton[sName] = oRows.getValue(sName);
        }
        XWebBTNS.Add(oButton);
      }
    }
  }

  public class XOption {
    public String ZZLiveBlock = "";
    public StreamContext Trans;
    public String UID_CODE = "";
    public String LOGON_LANG = "";
    public Boolean All_Opt;
    public String OPT_CODE = "";
    public List<String[]> Option;

    /// <summary>
    /// Option is replaced on each call with [value, caption] pairs in ORDINAL order.
    /// </summary>
    public void Process() {
      Option = new List<String[]>();
      QueryRows oRows = new QueryRows(Trans);
      oRows.CommandText = "SELECT OPT_VALUE,CAPTION FROM ZZOPTNM WHERE OPT_CODE=@o AND LANG_CODE=@l ORDER BY ORDINAL";
      oRows.Parameters["o"] = OPT_CODE;
      oRows.Parameters["l"] = LOGON_LANG;
      for (oRows.Open(); !oRows.EOF; oRows.MoveNext()) {
        Option.Add(new[] { oRows.getValue("OPT_VALUE"), oRows.getValue("CAPTION") });
      }
    }
  }

  public class ZZUSRDefine {
    public String ZZLiveBlock = "";
  }

  /// <summary>
  /// BinaryFormatter needs the class to be serializable. CONTEXT's WXFLite type is marked
  /// serializable as well.
  /// </summary>
  [Serializable]
  public class XDataCache {
    public String LOGON_CACHE = "";
    public String APP_PATH = "";
    public String ZZLOGON_ID = "";
    public String ZZLiveBlock = "";
    public String UID_CODE = "";
    public String IPAddress = "";
    public String DbName = "";
    public WXFLite CONTEXT;

    /// <summary>
    /// File.Create overwrites an existing file with the same LOGON_CACHE name. That name is the
    /// only link between requests.
    /// </summary>
    public void Write() {
      using (FileStream oStream = File.Create(APP_PATH + "Temp\\" + LOGON_CACHE)) {
        new BinaryFormatter().Serialize(oStream, this);
      }
    }

    /// <summary>
    /// Throws if the file is missing. The cast fails if the file holds some other type.
    /// </summary>
    public static XDataCache Read(String appPath, String logonCache) {
      using (FileStream oStream = File.OpenRead(appPath + "Temp\\" + logonCache)) {
        return (XDataCache) new BinaryFormatter().Deserialize(oStream);
      }
    }
  }

  /// <summary>
  /// Subclasses must set FileUrl to the path they wrote, because PrintableDocumentHandler serves
  /// the file named there from Temp.
  /// </summary>
  public abstract class PrintableDocument {
    public String LOGON_LANG = "";
    public String UID_CODE = "";
    public String APP_PATH = "";
    public StreamContext Trans;
    public String Template = "";
    public WXFLite WXFLite;
    public String FileUrl = "";

    public abstract void Execute();
  }
}
