// Stand-in for the List & Label report engine ("ll" in cfg/PrintableDocument.xml), which can't be
// had here: it fills the layout's <!--ROWS--> mark with an HTML table of the result.
using System;
using System.IO;
using System.Text;
using System.Web;
using Ixlelin.Framework.Business;

namespace Ixlelin.Stubs {

  public class LLDocument : PrintableDocument {
    public override void Execute() {
      StringBuilder oTable = new StringBuilder("<table border=1><tr><th>" + String.Join("</th><th>", WXFLite.Columns) + "</th></tr>\n");
      foreach (String[] oRow in WXFLite.Rows) {
        oTable.Append("<tr><td>" + String.Join("</td><td>", Array.ConvertAll(oRow, HttpUtility.HtmlEncode)) + "</td></tr>\n");
      }
      FileUrl = APP_PATH + "Temp\\" + UID_CODE + "_" + Guid.NewGuid().ToString("N") + ".html";
      File.WriteAllText(FileUrl, File.ReadAllText(Template).Replace("<!--ROWS-->", oTable + "</table>"));
    }
  }
}
