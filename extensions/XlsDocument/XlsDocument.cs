/*
 * Exports the cached result as tab-separated text, a header line of column names and then one line
 * per row, to a uniquely named .xls file in Temp, written as UTF-16.
 */
using System;
using System.IO;
using System.Text;
using Ixlelin.Framework.Business;

namespace Ixlelin.Extensions {

  public class XlsDocument : PrintableDocument {
    public override void Execute() {
      StringBuilder oSheet = new StringBuilder(String.Join("\t", WXFLite.Columns) + "\r\n");
      foreach (String[] oRow in WXFLite.Rows) {
        oSheet.Append(String.Join("\t", oRow) + "\r\n");
      }
      FileUrl = APP_PATH + "Temp\\" + UID_CODE + "_" + Guid.NewGuid().ToString("N") + ".xls";
      File.WriteAllText(FileUrl, oSheet.ToString(), Encoding.Unicode);
    }
  }
}
