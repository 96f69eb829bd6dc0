/*
 * Drives the running UID22010A screen over HTTP with GET and form POST requests. The tests check
 * that the page carries its form, toolbar and lookup hooks, and that refused live blocks show only
 * a message. They check that filters and paging give the expected row counts. They also check that
 * preview, export and lookup return documents and lists built from the same filtered rows. The
 * counts rely on the site's seeded data, such as 30 stock rows shown 20 to a page.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Ixlelin.Tests {

  // Drives the site that ./start.sh serves, as the browser does.
  public class UID22010ATests {
    const String UPl = "http://127.0.0.1:8080/UPl/";
    static readonly HttpClient oClient = new HttpClient();

    static String Get(String url) {
      // Blocks on the request. A non-success status fails the test with an exception.
      return oClient.GetStringAsync(UPl + url).Result;
    }

    static String Post(String form, String query = "") {
      // Every post goes to UID22010A.ashx with ZZLiveBlock=LB-ADMIN in the query, plus any extra
      // query text given.
      return oClient.PostAsync(UPl + "UID22010A.ashx?ZZLiveBlock=LB-ADMIN" + query,
        new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
    }

    static int Rows(String html) {
      // Counts result rows by their "<tr><td>P0" start, which relies on item numbers beginning
      // with P0.
      return Regex.Matches(html, "<tr><td>P0").Count;
    }

    static String Export(String page) {
      // Takes the first quoted path after ../UPl/ up to an encoded quote, HTML-decodes it (for
      // example &amp; becomes &), and fetches it.
      return Get(HttpUtility.HtmlDecode(Regex.Match(page, @"\.\./UPl/([^']*?)&#39;").Groups[1].Value));
    }

    [Fact]
    public void ScreenOpensWithItsFormAndToolbar() {
      String sPage = Get("UID22010A.ashx?ZZLiveBlock=LB-ADMIN");
      foreach (String s in new[] { "Stock query", "id=\"btn_Search\"", "id=\"btn_Preview\"", "id=\"btn_Cancel\"", "<td>Item</td>",
          "ZZLookup('V_PARTBLM','Txt_STKRTBM_ITEM_NO')", "<option value=\"RAW\">Raw material</option>", "RefreshData(&#39;V_WHCDTBM&#39;,&#39;VIEW&#39;",
          "name=\"Txt_WHCDTBM_REGN_CODE\"", "type=checkbox name=\"Txt_WHCDTBM_NET_ABLE\"", "name=\"Txt_STKRTBM_IN_DATE_FM\"",
          "name=\"Txt_STKRTBM_IN_DATE_TO\"", "type=hidden name=\"Txt_LOGON_CACHE\"", "Program UID22010A", "name=\"ZZEventStatus\"" }) {
        Assert.Contains(s, sPage);
      }
      // No "records" text means no grid was rendered on first opening.
      Assert.DoesNotContain("records", sPage);
    }

    [Theory]
    [InlineData("LB-GUEST", "no access right")]
    [InlineData("LB-REMOTE", "Invalid log-in")]
    [InlineData("UNKNOWN", "timed out")]
    public void RefusalShowsItsMessage(String liveBlock, String message) {
      // A plain GET and a SEARCH post must both give the refusal message and no form. "." stops at
      // a line end, so the message must sit on the box's own line.
      foreach (String sPage in new[] { Get("UID22010A.ashx?ZZLiveBlock=" + liveBlock), Post("ZZLiveBlock=" + liveBlock + "&ZZEventStatus=SEARCH") }) {
        Assert.Contains(message, Regex.Match(sPage, "<div id=ZZMessageBox>.*</div>").Value);
        Assert.DoesNotContain("Txt_STKRTBM_ITEM_NO", sPage);
      }
    }

    [Fact]
    public void MobileClientGetsTheToolbarWithoutPreview() {
      HttpRequestMessage oRequest = new HttpRequestMessage(HttpMethod.Get, UPl + "UID22010A.ashx?ZZLiveBlock=LB-ADMIN");
      // A mobile user agent must get a toolbar without the Preview button.
      oRequest.Headers.TryAddWithoutValidation("User-Agent", "BlackBerry9700/5.0.0.862 Profile/MIDP-2.1 Configuration/CLDC-1.1");
      String sPage = oClient.SendAsync(oRequest).Result.Content.ReadAsStringAsync().Result;
      Assert.Contains("btn_Search", sPage);
      Assert.DoesNotContain("btn_Preview", sPage);
    }

    [Fact]
    public void LinkFillsItsBox() {
      // The lnk_ value must prefill the matching Txt_ box.
      Assert.Contains("name=\"Txt_STKRTBM_WH_CODE\" value=\"W02\"", Get("UID22010A.ashx?ZZLiveBlock=LB-ADMIN&lnk_STKRTBM_WH_CODE=W02"));
    }

    [Theory]
    [InlineData("", 30)]
    [InlineData("Txt_STKRTBM_ITEM_NO=P001", 6)]
    [InlineData("Txt_STKRTBM_WH_CODE=W01", 10)]
    [InlineData("Txt_PARTBLM_CAT_CODE=RAW&Txt_WHCDTBM_REGN_CODE=NORTH", 8)]
    [InlineData("Txt_WHCDTBM_NET_ABLE=Y", 20)]
    [InlineData("Txt_STKRTBM_IN_DATE_FM=2026-01-10&Txt_STKRTBM_IN_DATE_TO=2026-01-19", 4)]
    [InlineData("Txt_STKRTBM_IN_DATE_FM=2026-01-19&Txt_STKRTBM_IN_DATE_TO=2026-01-10", 0)]
    public void SearchNarrowsToTheMatchingRows(String filters, int count) {
      // The count is checked in full, while the grid shows at most 20 rows. For example, 30
      // records show 20 rows on page 1, and a reversed date range gives 0. The logon cache must be
      // a 32-digit hex name.
      String sPage = Post("ZZEventStatus=SEARCH&" + filters);
      Assert.Contains("<div class=count>" + count + " records</div>", sPage);
      Assert.Equal(Math.Min(count, 20), Rows(sPage));
      Assert.Matches("name=\"Txt_LOGON_CACHE\" value=\"[0-9a-f]{32}\"", sPage);
    }

    [Fact]
    public void PageLinkShowsTheNextRows() {
      Assert.Contains("javascript:ZZPost('SEARCH','2')", Post("ZZEventStatus=SEARCH"));
      String sPage = Post("ZZEventStatus=SEARCH&ZZEventArgs=2");
      // Page 2 of 30 rows holds the remaining 10.
      Assert.Equal(10, Rows(sPage));
      Assert.Contains("<b>2</b>", sPage);
    }

    [Fact]
    public void TextInADateBoxShowsAMessage() {
      String sPage = Post("ZZEventStatus=SEARCH&Txt_STKRTBM_IN_DATE_TO=abc");
      // A bad date must show the formatted message, keep the form and show no grid.
      Assert.Contains("<div id=ZZMessageBox>&quot;abc&quot; in Txt_STKRTBM_IN_DATE_TO is not a date.</div>", sPage);
      Assert.Contains("Txt_STKRTBM_ITEM_NO", sPage);
      Assert.DoesNotContain("records", sPage);
    }

    [Fact]
    public void CancelClearsTheResult() {
      String sPage = Post("ZZEventStatus=CANCEL&Txt_STKRTBM_WH_CODE=W01");
      // The cancel event is echoed back in ZZVIEW_STATUS_CODE.
      Assert.Contains("name=\"ZZVIEW_STATUS_CODE\" value=\"CANCEL\"", sPage);
      Assert.DoesNotContain("records", sPage);
    }

    [Fact]
    public void PreviewOpensADocumentOfTheFilteredRows() {
      String sPage = Post("ZZEventStatus=PREVIEW&Txt_STKRTBM_WH_CODE=W03");
      Assert.Contains("10 records", sPage);
      // The third llViewer argument is the document's file, which the handler then sends from
      // Temp.
      String sDocument = Get("PrintableDocument.ashx?Txt_UID_CODE=UID22010A&Txt_FileURL=" + Regex.Match(sPage, @"llViewer\('','UID22010A','([^']+)'\)").Groups[1].Value);
      Assert.Contains("<h2>Stock receipts</h2>", sDocument);
      Assert.Equal(10, Rows(sDocument));
      Assert.Equal(10, Regex.Matches(sDocument, "<td>W03</td>").Count);
    }

    [Fact]
    public void ViewerModeShowsTheDocumentInTheBarePage() {
      String sPage = Post("ZZEventStatus=PREVIEW&Txt_STKRTBM_ITEM_NO=P002", "&lnk_FILE_Viewer=Y");
      Assert.Contains("onload='javascript:ZZXWindow();'", sPage);
      Assert.DoesNotContain("btn_Search", sPage);
      // The iframe's document must hold the 6 rows of item P002.
      Assert.Equal(6, Regex.Matches(Get(HttpUtility.HtmlDecode(Regex.Match(sPage, "<iframe src=\"([^\"]+)\"").Groups[1].Value)), "<td>P002</td>").Count);
    }

    [Fact]
    public void ExportGivesTheRowsOfItsOwnSearchOrPreview() {
      String sSearch = Post("ZZEventStatus=SEARCH&Txt_STKRTBM_WH_CODE=W01");
      String sPreview = Post("ZZEventStatus=PREVIEW&Txt_PARTBLM_CAT_CODE=FIN");
      String[] oSearchLines = Export(sSearch).Trim().Split('\n');
      Assert.Equal("ITEM_NO\tCAT_CODE\tWH_CODE\tREGN_CODE\tNET_ABLE\tIN_DATE\tQTY", oSearchLines[0].Trim());
      // A header plus 10 W01 rows. WH_CODE is the third column, so every data line contains
      // "\tW01\t".
      Assert.Equal(11, oSearchLines.Length);
      Assert.All(oSearchLines, s => Assert.Contains(s.StartsWith("ITEM_NO") ? "WH_CODE" : "\tW01\t", s));
      String[] oPreviewLines = Export(sPreview).Trim().Split('\n');
      // A header plus 18 FIN rows. Each export follows the page it came from even though both
      // posts ran first.
      Assert.Equal(19, oPreviewLines.Length);
      Assert.All(oPreviewLines, s => Assert.Contains(s.StartsWith("ITEM_NO") ? "CAT_CODE" : "\tFIN\t", s));
    }

    [Fact]
    public void LookupListsTheViewAndRefreshFindsTheDescription() {
      String sList = Get("Lookup.ashx?code=V_PARTBLM&box=Txt_STKRTBM_ITEM_NO");
      // V_PARTBLM lists 5 rows, each with its onclick script encoded.
      Assert.Equal(5, Regex.Matches(sList, "<tr onclick=").Count);
      Assert.Contains("getElementsByName(&#39;Txt_STKRTBM_ITEM_NO&#39;)[0].value=&#39;P003&#39;;close()\"><td>P003</td><td>Gear box</td>", sList);
      Assert.Equal("North spare", Get("Lookup.ashx?code=V_WHCDTBM&kind=VIEW&key=W02"));
      Assert.Equal("", Get("Lookup.ashx?code=V_WHCDTBM&kind=VIEW&key=W09"));
      // A known key gives its description and an unknown key gives "". A table not listed in
      // ZUPRGDTM gives 404.
      Assert.Equal(HttpStatusCode.NotFound, oClient.GetAsync(UPl + "Lookup.ashx?code=ZZLIVEBM&key=LB-ADMIN").Result.StatusCode);
    }
  }
}
