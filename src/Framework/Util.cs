/*
 * Static helpers around the current HTTP request and configuration. XRequest reads a named value
 * from the posted form first, then from the query string, and returns "" when neither holds it, so
 * callers compare with "" rather than null.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;

namespace Ixlelin.Framework.Util {

  public static class ZZGeneral {
    public static String XUID() {
      return Guid.NewGuid().ToString("N");
    }

    public static String IPAddress() {
      return HttpContext.Current.Request.UserHostAddress;
    }

    public static StringBuilder ReadStream(String path) {
      return new StringBuilder(File.ReadAllText(path));
    }

    public static String XUrlEncode(String s) {
      return HttpUtility.UrlEncode(s);
    }

    public static String DbName() {
      return ConfigurationManager.AppSettings["DbName"];
    }

    public static Boolean IsMobile() {
      return HttpContext.Current.Request.Browser.IsMobileDevice;
    }

    public static String XRequest(String name) {
      HttpRequest oRequest = HttpContext.Current.Request;
      return oRequest.Form[name] ?? oRequest.QueryString[name] ?? "";
    }
  }
}
