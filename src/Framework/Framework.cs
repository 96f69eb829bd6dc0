/*
 * Runs each screen request and provides the helpers around it. BaseAction handles a request as
 * OnInit, then Process, then Render to the response, and closes Trans afterwards whatever happens.
 * Its Process dispatches on ZZEventStatus to search, preview or cancel hooks that subclasses
 * override. XStatus round-trips request state values through hidden inputs. XLiveManagement looks
 * up a live block's logon, language and IP address, and MessageInfo turns a message id into a
 * formatted text in the logon's language through ZZCaptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework {

  public class BaseAction : IHttpHandler {
    public String UID_CODE = "";
    public String ZZLiveBlock = "";
    public String ZZLOGON_ID = "";
    public String ZZEventStatus = "";
    public String ZZEventArgs = "";
    public String ZZVIEW_STATUS_CODE = "";
    public String LOGON_LANG = "";
    public String DbName = "";
    public String APP_PATH = "";
    public StreamContext Trans;

    /// <summary>
    /// Returning false makes ASP.NET create a new handler for each request, so instance fields such
    /// as Trans are not shared between requests.
    /// </summary>
    public Boolean IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext objHttpContext) {
      APP_PATH = objHttpContext.Request.PhysicalApplicationPath;
      try {
        OnInit(objHttpContext);
        Process();
        Render(new HtmlTextWriter(objHttpContext.Response.Output));
      } finally {
        // Trans may still be null when a subclass's OnInit never opened it or threw first.
        if (Trans != null) Trans.Close();
      }
    }

    public virtual void OnInit(HttpContext objHttpContext) { }

    public virtual void Process() {
      // Any other status, including an empty one on the first GET, runs no hook before Render.
      if (ZZEventStatus == "SEARCH") OnSearch();
      else if (ZZEventStatus == "PREVIEW") OnPreview();
      else if (ZZEventStatus == "CANCEL") OnCancel();
    }

    public virtual void OnSearch() { }

    public virtual void OnPreview() { }

    public virtual void OnCancel() { }

    public virtual void Render(HtmlTextWriter objTextWriter) { }
  }

  public class XStatus {
    private Dictionary<String, String> oValues = new Dictionary<String, String>();

    /// <summary>
    /// A value absent from the request is stored as "", so all five keys are always present and are
    /// written back by CodeBlock.
    /// </summary>
    public void OnInit(HttpContext objHttpContext) {
      foreach (String sName in new[] { "ZZLiveBlock", "ZZEventStatus", "ZZEventArgs", "ZZVIEW_STATUS_CODE", "LOGON_LANG" }) {
        oValues[sName] = ZZGeneral.XRequest(sName);
      }
    }

    public String this[String name] {
      get { String s; return oValues.TryGetValue(name, out s) ? s : ""; }
      set { oValues[name] = value; }
    }

    public void CodeBlock(TextWriter objTextWriter) {
      foreach (KeyValuePair<String, String> oValue in oValues) {
        // Only the value is attribute-encoded. Names come from the keys set in code.
        objTextWriter.WriteLine("<input type=hidden name=\"" + oValue.Key + "\" value=\"" + HttpUtility.HtmlAttributeEncode(oValue.Value) + "\">");
      }
    }
  }

  public class XLiveManagement {
    /// <summary>
    /// The single instance, and its DbName, are shared by every caller. MessageInfo sets DbName
    /// just before it reads a block.
    /// </summary>
    private static XLiveManagement oInstance = new XLiveManagement();
    public String DbName = "";

    public static XLiveManagement getInstance() {
      return oInstance;
    }

    /// <summary>
    /// Opens and closes its own connection on each access and reads only the first row. For an
    /// unknown block, EOF makes all three values "".
    /// </summary>
    public VContexts this[String liveBlock] {
      get {
        VContexts oBlock = new VContexts();
        StreamContext oTrans = new StreamContext(DbName);
        try {
          QueryRows oRows = new QueryRows(oTrans);
          oRows.CommandText = "SELECT LOGON_ID,LOGON_LANG,IP_ADDRESS FROM ZZLIVEBM WHERE LIVE_BLOCK=@b";
          oRows.Parameters["b"] = liveBlock;
          oRows.Open();
          foreach (String sName in new[] { "LOGON_ID", "LOGON_LANG", "IP_ADDRESS" }) {
            oBlock[sName] = oRows.getValue(sName);
          }
        } finally {
          oTrans.Close();
        }
        return oBlock;
      }
    }

    public Boolean CheckValidRequest(String liveBlock) {
      // Compares the IP address stored for the block with the caller's address. For an unknown
      // block, "" is compared with that address.
      return this[liveBlock].getValue("IP_ADDRESS") == ZZGeneral.IPAddress();
    }
  }

  public class LogisticException : Exception {
    public String Name;
    public String Logistic;
    public String Refx;

    /// <summary>
    /// For example, ("msg_InvalidDate", "Txt_STKRTBM_IN_DATE_TO", "abc") gives the message
    /// "msg_InvalidDate: Txt_STKRTBM_IN_DATE_TO abc".
    /// </summary>
    public LogisticException(String name, String logistic, String refx) : base(name + ": " + logistic + " " + refx) {
      Name = name;
      Logistic = logistic;
      Refx = refx;
    }
  }

  public class MessageInfo {
    public String DbName = "";
    public StreamContext Trans;
    public String ZZLiveBlock = "";

    public String XMessageInfo(String uid, String name, String logistic, String refx) {
      XLiveManagement oXLiveManagement = XLiveManagement.getInstance();
      oXLiveManagement.DbName = DbName;
      ZZCaptions oZZCaptions = new ZZCaptions();
      oZZCaptions.DbName = DbName;
      oZZCaptions.LOGON_LANG = oXLiveManagement[ZZLiveBlock].getValue("LOGON_LANG");
      // The caption is used as a format string, with {0} taking logistic and {1} taking refx. A
      // caption "\"{1}\" in {0} is not a date." with those arguments gives "\"abc\" in
      // Txt_STKRTBM_IN_DATE_TO is not a date.". With no caption, the id itself is returned.
      return String.Format(oZZCaptions.Caption(uid, name), logistic, refx);
    }
  }
}
