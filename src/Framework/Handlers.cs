/*
 * Serves two endpoints on BaseAction. PrintableDocumentHandler sends a file from Temp. Given
 * Txt_FileURL, it sends that file. Otherwise it reads the cached result of the logon cache named
 * in the request, builds a document with the generator class configured for
 * lnk_DefaultPrintableDocument, and sends it as an attachment. LookupHandler returns either an
 * HTML pick list of a registered view or the description for one key.
 */
using System;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework {

  public class PrintableDocumentHandler : BaseAction {
    public override void Render(HtmlTextWriter objTextWriter) {
      HttpResponse oResponse = HttpContext.Current.Response;
      String sFile = ZZGeneral.XRequest("Txt_FileURL");
      if (sFile == "") {
        // The cache name is cut to its last path segment before Read joins it to Temp.
        XDataCache oXDataCache = XDataCache.Read(APP_PATH, FileName(ZZGeneral.XRequest("Txt_LOGON_CACHE")));
        // The child elements of the config's root map keys to class names. A key k whose element
        // holds C makes the handler load System\Extensions\C.dll and create an instance of C.
        String sClass = new VContexts(ZZGeneral.ReadStream(APP_PATH + "cfg\\PrintableDocument.xml").ToString())
          .getValue(ZZGeneral.XRequest("lnk_DefaultPrintableDocument"));
        PrintableDocument oDocument = (PrintableDocument) Dot.StreamObject.Util
          .ReadAssembly(APP_PATH + "System\\Extensions\\" + sClass + ".dll").CreateInstance(sClass);
        oDocument.LOGON_LANG = ZZGeneral.XRequest("l");
        oDocument.UID_CODE = FileName(ZZGeneral.XRequest("Txt_UID_CODE"));
        oDocument.APP_PATH = APP_PATH;
        oDocument.Template = APP_PATH + "Layouts\\Default\\" + oDocument.UID_CODE + ".lst";
        oDocument.WXFLite = oXDataCache.CONTEXT;
        oDocument.Execute();
        sFile = oDocument.FileUrl;
        // Only a generated document gets the attachment header. A file named by Txt_FileURL is
        // sent without it.
        oResponse.AddHeader("Content-Disposition", "attachment; filename=" + FileName(sFile));
      }
      // Both branches end here, with FileUrl's full path cut to a name and joined to Temp again.
      sFile = APP_PATH + "Temp\\" + FileName(sFile);
      // The content type follows the file's extension, such as .html or .xls.
      oResponse.ContentType = MimeMapping.GetMimeMapping(sFile);
      oResponse.WriteFile(sFile);
    }

    private static String FileName(String path) {
      // LastIndexOfAny gives -1 when there is no separator, so the whole string is kept. For
      // example, "C:\app\Temp\a.xls" gives "a.xls" and "a.xls" stays "a.xls".
      return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
    }
  }

  public class LookupHandler : BaseAction {
    /// <summary>
    /// BaseAction closes this connection after Render.
    /// </summary>
    public override void OnInit(HttpContext objHttpContext) {
      DbName = ZZGeneral.DbName();
      Trans = new StreamContext(DbName);
    }

    public override void Render(HtmlTextWriter objTextWriter) {
      String sCode = ZZGeneral.XRequest("code");
      String sBox = ZZGeneral.XRequest("box");
      QueryRows oRows = new QueryRows(Trans);
      // A code is only accepted when ZUPRGDTM lists it as RELY_DEFAULT or RELY_VIEW. Any other
      // code, or an empty one, gets 404.
      oRows.CommandText = "SELECT 1 FROM ZUPRGDTM WHERE RELY_DEFAULT=@c OR RELY_VIEW=@c";
      oRows.Parameters["c"] = sCode;
      oRows.Open();
      if (sCode == "" || oRows.EOF) {
        HttpContext.Current.Response.StatusCode = 404;
        return;
      }
      oRows = new QueryRows(Trans);
      // The code is used as a table or view name. Each row's first two columns are read as key and
      // description.
      oRows.CommandText = "SELECT * FROM " + sCode;
      oRows.Open();
      if (sBox != "") objTextWriter.WriteLine("<html><head><title>" + HttpUtility.HtmlEncode(sCode) + "</title></head><body><table border=1>");
      // With box set, each row becomes a clickable row that writes its key into the opener's input
      // named box and closes the window. The script text is JavaScript-encoded, then
      // attribute-encoded. Without box, only the description of the row whose key equals the key
      // parameter is written, and nothing is written when no row matches.
      foreach (String[] oRow in oRows.WXFLite.Rows) {
        if (sBox != "") {
          objTextWriter.WriteLine("<tr onclick=\"" + HttpUtility.HtmlAttributeEncode("opener.document.getElementsByName('" + HttpUtility.JavaScriptStringEncode(sBox)
            + "')[0].value='" + HttpUtility.JavaScriptStringEncode(oRow[0]) + "';close()") + "\"><td>" + HttpUtility.HtmlEncode(oRow[0]) + "</td><td>" + HttpUtility.HtmlEncode(oRow[1]) + "</td></tr>");
        } else if (oRow[0] == ZZGeneral.XRequest("key")) {
          objTextWriter.Write(HttpUtility.HtmlEncode(oRow[1]));
        }
      }
      if (sBox != "") objTextWriter.WriteLine("</table></body></html>");
    }
  }
}
