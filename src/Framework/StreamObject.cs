/*
 * Wraps PostgreSQL access through Npgsql in a small cursor-style API. StreamContext opens one
 * connection from app settings plus a database name. QueryRows runs CommandText with named
 * parameters on that connection and reads the whole result into a WXFLite of upper-cased column
 * names and string rows. It then walks the rows with EOF, MoveNext and getValue. VContexts is a
 * name-to-value bag that can also be filled from an XML document's top-level elements.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Xml;
using Npgsql;

namespace Dot.StreamObject {

  public class StreamException : Exception {
    public StreamException(String message, Exception inner) : base(message, inner) { }
  }

  public class StreamContext {
    internal NpgsqlConnection Connection;

    /// <summary>
    /// The connection is opened at once, and a failure is rethrown as StreamException with the
    /// original as its inner exception.
    /// </summary>
    public StreamContext(String dbName) {
      Connection = new NpgsqlConnection("Host=" + ConfigurationManager.AppSettings["DbServer"]
        + ";Username=" + ConfigurationManager.AppSettings["DbUser"]
        + ";Password=" + ConfigurationManager.AppSettings["DbPassword"] + ";Database=" + dbName);
      try {
        Connection.Open();
      } catch (Exception ex) {
        throw new StreamException(ex.Message, ex);
      }
    }

    public void Close() {
      Connection.Close();
    }
  }

  /// <summary>
  /// Marked serializable so that a result can travel inside XDataCache.
  /// </summary>
  [Serializable]
  public class WXFLite {
    public List<String> Columns = new List<String>();
    public List<String[]> Rows = new List<String[]>();
    public int RecordCount { get { return Rows.Count; } }
  }

  public class QueryRows {
    private StreamContext oTrans;
    private int iRow;
    public String CommandText = "";
    public Dictionary<String, Object> Parameters = new Dictionary<String, Object>();
    public WXFLite WXFLite = new WXFLite();

    public QueryRows(StreamContext trans) {
      oTrans = trans;
    }

    /// <summary>
    /// Reads every row into memory and disposes the reader before returning, so the connection can
    /// run the next command. Parameter keys are given without "@" and bind to the @-names in
    /// CommandText. Calling Open twice appends the columns and rows a second time.
    /// </summary>
    public void Open() {
      try {
        using (NpgsqlCommand oCommand = new NpgsqlCommand(CommandText, oTrans.Connection)) {
          foreach (KeyValuePair<String, Object> oParameter in Parameters) {
            oCommand.Parameters.AddWithValue(oParameter.Key, oParameter.Value);
          }
          using (NpgsqlDataReader oReader = oCommand.ExecuteReader()) {
            for (int i = 0; i < oReader.FieldCount; i++) {
              // Upper-cased so that getValue finds a column whatever case the caller uses.
              WXFLite.Columns.Add(oReader.GetName(i).ToUpperInvariant());
            }
            while (oReader.Read()) {
              String[] oRow = new String[oReader.FieldCount];
              for (int i = 0; i < oRow.Length; i++) {
                Object oValue = oReader.GetValue(i);
                // A date becomes yyyy-MM-dd with its time dropped, and a boolean becomes "Y" or
                // "N". Other values are converted with invariant culture, so 12.5 stays "12.5",
                // and a database null becomes "".
                oRow[i] = oValue is DateTime ? ((DateTime) oValue).ToString("yyyy-MM-dd")
                  : oValue is Boolean ? ((Boolean) oValue ? "Y" : "N")
                  : Convert.ToString(oValue, CultureInfo.InvariantCulture);
              }
              WXFLite.Rows.Add(oRow);
            }
          }
        }
      } catch (NpgsqlException ex) {
        throw new StreamException(ex.Message, ex);
      }
      // The cursor starts at the first row, so a result with no rows is at EOF at once.
      iRow = 0;
    }

    public Boolean EOF { get { return iRow >= WXFLite.Rows.Count; } }

    public void MoveNext() {
      iRow++;
    }

    /// <summary>
    /// Swaps in an empty result, so EOF becomes true and getValue returns "".
    /// </summary>
    public void Close() {
      WXFLite = new WXFLite();
    }

    public String getValue(String col) {
      int i = WXFLite.Columns.IndexOf(col.ToUpperInvariant());
      // An unknown column, or a read past the last row, gives "".
      return (i < 0 || EOF) ? "" : WXFLite.Rows[iRow][i];
    }

    public int getInteger(String col) {
      int i;
      // Empty or non-numeric text gives 0.
      int.TryParse(getValue(col), out i);
      return i;
    }

    public Boolean getBoolean(String col) {
      // Only "Y" is true, matching how Open writes booleans.
      return getValue(col) == "Y";
    }
  }

  public class VContexts {
    private Dictionary<String, Object> oValues = new Dictionary<String, Object>();

    public VContexts() { }

    /// <summary>
    /// Only element children of the root are read, each trimmed, and a repeated name keeps its last
    /// value. For example, &lt;r&gt;&lt;a&gt; x &lt;/a&gt;&lt;/r&gt; gives a = "x".
    /// </summary>
    public VContexts(String xml) {
      XmlDocument oDocument = new XmlDocument();
      oDocument.LoadXml(xml);
      foreach (XmlNode oNode in oDocument.DocumentElement.ChildNodes) {
        if (oNode is XmlElement) {
          oValues[oNode.Name] = oNode.InnerText.Trim();
        }
      }
    }

    public Object this[String name] {
      // A missing name reads as "", so getValue and getInteger see "" and 0.
      get { Object o; return oValues.TryGetValue(name, out o) ? o : ""; }
      set { oValues[name] = value; }
    }

    public String getValue(String name) {
      return Convert.ToString(this[name], CultureInfo.InvariantCulture);
    }

    public int getInteger(String name) {
      int i;
      int.TryParse(getValue(name), out i);
      return i;
    }
  }

  public static class ZZTrace {
    public static void Debug(String file, Object message) {
      Console.Error.WriteLine("DEBUG [" + file + "] " + message);
    }

    public static void Error(String file, String message) {
      Console.Error.WriteLine("ERROR [" + file + "] " + message);
    }
  }

  public static class Util {
    public static System.Reflection.Assembly ReadAssembly(String path) {
      return System.Reflection.Assembly.LoadFrom(path);
    }
  }
}
