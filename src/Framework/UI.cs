/*
 * Builds a screen's HTML from controls that each write their own input. Each WebControl subclass
 * returns the markup of one input from Name, Text and its settings. XForm collects controls,
 * prefills them from the request, and lays them out in a table followed by hidden inputs, an
 * optional authorisation line and function buttons. WebCells shows one page of a result as a grid
 * with page links. Window assembles the page: a form that posts back to the request URL, status
 * hidden fields, tabs, toolbar, message, form, grid and an onload script. WebCells.Process must
 * run before Window.Render.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI {

  public abstract class WebControl {
    public String Name = "";
    public String Text = "";
    public String Caption = "";
    public int Length;
    public int Height;
    public int Decimal_Point;
    public String STATUS_CODE = "";
    public Boolean Compulsory;
    public int COLSPAN;
    public int ROWSPAN;
    public Boolean NEW_LINE;
    public Boolean NEW_CELL;
    public Boolean LINE_REVEAL;
    public int Index;

    public abstract String Input();

    /// <summary>
    /// Text is attribute-encoded and extra is placed just before "&gt;". For example, Name "Txt_A",
    /// Text "W01" and Length 10 give &lt;input type=text name="Txt_A" value="W01" size=10 plus
    /// extra&gt;.
    /// </summary>
    protected String Tag(String type, String extra) {
      return "<input type=" + type + " name=\"" + Name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\" size=" + Length + extra + ">";
    }
  }

  public class WebBrowser {
    public String UGET_CODE = "";
    public String Data_Viewer = "";
    public String ACTIVE_FIELD = "";
  }

  public class WebTextBox : WebControl {
    public WebBrowser Browser;
    public String OnBlurEvents = "";
    public String UGET_CODE = "";

    public override String Input() {
      // With a Browser set, a button calls ZZLookup with the lookup code and this box's name, for
      // example ZZLookup('V_PARTBLM','Txt_STKRTBM_ITEM_NO'). The span dsc_Name is left empty to
      // take a description.
      return Tag("text", OnBlurEvents == "" ? "" : " onblur=\"" + HttpUtility.HtmlAttributeEncode(OnBlurEvents) + "\"")
        + (Browser == null ? "" : "<input type=button value=... title=\"" + Browser.ACTIVE_FIELD + "\" onclick=\"ZZLookup('" + Browser.UGET_CODE + "','" + Name + "')\">")
        + "<span id=\"dsc_" + Name + "\"></span>";
    }
  }

  public class WebDateBox : WebControl {
    public override String Input() {
      // The placeholder only hints at the format. The posted text is checked where it is used.
      return Tag("text", " placeholder=yyyy-mm-dd");
    }
  }

  public class WebDigitBox : WebControl {
    public override String Input() {
      // The step comes from the decimal places: 2 gives 10^-2 = "0.01" and 0 gives "1". Invariant
      // culture keeps the decimal point as a dot.
      return Tag("number", " step=" + Math.Pow(10, -Decimal_Point).ToString(CultureInfo.InvariantCulture));
    }
  }

  public class WebCheckBox : WebControl {
    public override String Input() {
      // The box is checked only when Text is exactly "Y". Its posted value "Y" is what the search
      // tests for.
      return "<input type=checkbox name=\"" + Name + "\" value=Y" + (Text == "Y" ? " checked" : "") + ">";
    }
  }

  public class WebOption : WebControl {
    public List<String[]> Option = new List<String[]>();

    public override String Input() {
      // A blank first option is offered unless the field is compulsory. The option whose value
      // equals Text is marked selected.
      String s = "<select name=\"" + Name + "\">" + (Compulsory ? "" : "<option value=\"\"></option>");
      foreach (String[] oOption in Option) {
        s += "<option value=\"" + HttpUtility.HtmlAttributeEncode(oOption[0]) + "\"" + (oOption[0] == Text ? " selected" : "") + ">" + HttpUtility.HtmlEncode(oOption[1]) + "</option>";
      }
      return s + "</select>";
    }
  }

  public class WebHideBox : WebControl {
    public override String Input() {
      return Tag("hidden", "");
    }
  }

  public class WebCaption : WebControl {
    public override String Input() {
      return HttpUtility.HtmlEncode(Text);
    }
  }

  public class WebPanels : List<String> { }

  public class WebBTNS : List<VContexts> { }

  public class WebTR { }

  public class XForm {
    public String ZZLiveBlock = "";
    public StreamContext Trans;
    public String UID_CODE = "";
    public String LOGON_LANG = "";
    private List<WebControl> oControls = new List<WebControl>();
    private WebCaption oAuthObject;
    private WebBTNS oXFuns = new WebBTNS();

    /// <summary>
    /// A non-empty posted value replaces Text. For a "Txt_" name with nothing posted, the matching
    /// "lnk_" value is tried, so lnk_STKRTBM_WH_CODE=W02 fills Txt_STKRTBM_WH_CODE with "W02". An
    /// empty value keeps the existing Text.
    /// </summary>
    public void AddObject(WebControl control) {
      String sPosted = ZZGeneral.XRequest(control.Name);
      if (sPosted == "" && control.Name.StartsWith("Txt_")) sPosted = ZZGeneral.XRequest("lnk_" + control.Name.Substring(4));
      if (sPosted != "") control.Text = sPosted;
      oControls.Add(control);
    }

    public void AuthObject(WebCaption caption) {
      oAuthObject = caption;
    }

    public void AddXFuns(VContexts button) {
      oXFuns.Add(button);
    }

    public void Render(TextWriter objTextWriter) {
      objTextWriter.Write("<table class=form><tr>");
      int iCells = 0;
      foreach (WebControl oControl in oControls) {
        if (oControl is WebHideBox) continue;
        // iCells only counts NEW_LINE controls because of the short-circuit, so the first NEW_LINE
        // control stays on the current row. For example, A(NEW_LINE), B, C(NEW_LINE) gives rows "A
        // B" and "C".
        if (oControl.NEW_LINE && iCells++ > 0) objTextWriter.Write("</tr><tr>");
        // A COLSPAN or ROWSPAN of 0 is written as 1.
        objTextWriter.Write("<td>" + HttpUtility.HtmlEncode(oControl.Caption) + "</td><td colspan=" + Math.Max(1, oControl.COLSPAN)
          + " rowspan=" + Math.Max(1, oControl.ROWSPAN) + ">" + oControl.Input() + "</td>");
      }
      objTextWriter.WriteLine("</tr></table>");
      foreach (WebControl oControl in oControls) {
        // Hidden inputs go after the table, so they take no table cell.
        if (oControl is WebHideBox) objTextWriter.WriteLine(oControl.Input());
      }
      if (oAuthObject != null) objTextWriter.WriteLine("<div>" + HttpUtility.HtmlEncode(oAuthObject.Caption) + " " + oAuthObject.Input() + "</div>");
      foreach (VContexts oButton in oXFuns) objTextWriter.WriteLine(Window.Button(oButton));
    }
  }

  public class WebCells {
    public String Name = "";
    public WXFLite WXFLite;
    public String LOGON_LANG = "";
    public Boolean CHECKBOX;
    public String LOGON_CACHE = "";
    public Boolean Wxf_LLViewer;
    public Boolean PickUp;
    public StreamContext Trans;
    public String ZZLiveBlock = "";
    public Boolean AsyncWxfPage;
    public String OperationMode = "";
    public int PageSize;
    public String DbName = "";
    public String STATUS_CODE = "";
    public String VIEW_STATUS_CODE = "";
    private int iPage;
    private int iPages;

    public void Process() {
      if (WXFLite == null) return;
      // The page count is rounded up and is at least 1. For example, 30 records at 20 per page
      // give (30 + 19) / 20 = 2 pages, and 0 records give 1. The page comes from ZZEventArgs,
      // where text that is not a number counts as 0, and is clamped to 1..iPages, so "2" shows
      // rows 21 to 30.
      iPages = Math.Max(1, (WXFLite.RecordCount + PageSize - 1) / PageSize);
      int.TryParse(ZZGeneral.XRequest("ZZEventArgs"), out iPage);
      iPage = Math.Min(Math.Max(iPage, 1), iPages);
    }

    public void Render(TextWriter objTextWriter) {
      if (WXFLite == null) return;
      objTextWriter.Write("<table id=\"" + Name + "\" class=grid border=1><tr>");
      foreach (String sColumn in WXFLite.Columns) objTextWriter.Write("<th>" + sColumn + "</th>");
      objTextWriter.WriteLine("</tr>");
      // The start is (iPage - 1) * PageSize and the count is whatever remains, up to PageSize.
      // Process must run first: with iPage still 0, the start would be negative.
      foreach (String[] oRow in WXFLite.Rows.GetRange((iPage - 1) * PageSize, Math.Min(PageSize, WXFLite.RecordCount - (iPage - 1) * PageSize))) {
        objTextWriter.WriteLine("<tr><td>" + String.Join("</td><td>", Array.ConvertAll(oRow, HttpUtility.HtmlEncode)) + "</td></tr>");
      }
      objTextWriter.Write("</table><div class=count>" + WXFLite.RecordCount + " records</div><div class=pages>");
      for (int i = 1; i <= iPages; i++) {
        // The current page is shown bold. Other pages link to ZZPost with SEARCH and the page
        // number, which comes back as ZZEventArgs.
        objTextWriter.Write(i == iPage ? "<b>" + i + "</b> " : "<a href=\"javascript:ZZPost('SEARCH','" + i + "')\">" + i + "</a> ");
      }
      objTextWriter.WriteLine("</div>");
    }
  }

  public class WebDocViewer {
    public String FileUrl = "";

    public void Render(TextWriter objTextWriter) {
      // Shows FileUrl in a frame that fills the page.
      objTextWriter.WriteLine("<script src=\"../js/ixlelin.js\"></script><iframe src=\"" + HttpUtility.HtmlAttributeEncode(FileUrl) + "\" style=\"width:100%;height:95%\"></iframe>");
    }
  }

  public class Window {
    public String ZZLiveBlock = "";
    public String DbName = "";
    public String Java_Script = "";
    public StreamContext Trans;
    public String VIEW_STATUS_CODE = "";
    public XStatus WindowsStatus;
    public String UID_CODE = "";
    public String LOGON_LANG = "";
    public String APP_PATH = "";
    public String Template = "";
    private String sMessage = "";
    private String sAction = "";
    private WebPanels oPanels = new WebPanels();
    private WebBTNS oToolBar = new WebBTNS();
    private WebCells oWebCells;
    private XForm oXForm;

    public void MessageBox(String text) {
      sMessage = text;
    }

    /// <summary>
    /// Each Add method replaces the part it was given rather than adding to it.
    /// </summary>
    public void AddPanels(WebPanels panels) {
      oPanels = panels;
    }

    public void AddToolBar(WebBTNS buttons) {
      oToolBar = buttons;
    }

    public void AddWxfPanel(WebCells cells) {
      oWebCells = cells;
    }

    public void AddWebForm(XForm form) {
      oXForm = form;
    }

    public void OnInit(HttpContext objHttpContext) {
      // RawUrl keeps the query string, so values passed there, such as ZZLiveBlock, are posted
      // again.
      sAction = objHttpContext.Request.RawUrl;
    }

    public static String Button(VContexts button) {
      // When BTN_ATVT_CODE is "javascript", XEVENT_CODE is used as the script itself. Otherwise
      // XEVENT_CODE SEARCH becomes ZZPost('SEARCH'). The attribute encoding turns each quote into
      // &#39;.
      String sEvent = button.getValue("BTN_ATVT_CODE") == "javascript" ? button.getValue("XEVENT_CODE") : "ZZPost('" + button.getValue("XEVENT_CODE") + "')";
      return "<input type=button id=\"" + button.getValue("BUTTON_ID") + "\" value=\"" + HttpUtility.HtmlAttributeEncode(button.getValue("Caption"))
        + "\" onclick=\"" + HttpUtility.HtmlAttributeEncode(sEvent) + "\">";
    }

    public void CodeBlock(TextWriter objTextWriter) {
      // Java_Script is placed into the onload function as written.
      objTextWriter.WriteLine("<script>window.onload=function(){" + Java_Script + "};</script>");
    }

    /// <summary>
    /// WindowsStatus must be set, because its hidden fields are written unconditionally. The form
    /// and the grid sit inside frmGlobal, before the onload script.
    /// </summary>
    public void Render(HtmlTextWriter objTextWriter) {
      objTextWriter.WriteLine("<html><head><title>" + UID_CODE + "</title><script src=\"../js/ixlelin.js\"></script></head><body>");
      objTextWriter.WriteLine("<form name=frmGlobal id=frmGlobal method=post action=\"" + HttpUtility.HtmlAttributeEncode(sAction) + "\">");
      WindowsStatus.CodeBlock(objTextWriter);
      objTextWriter.Write("<div class=tabs>");
      foreach (String sPanel in oPanels) objTextWriter.Write("<span>" + HttpUtility.HtmlEncode(sPanel) + "</span> ");
      objTextWriter.Write("</div><div class=toolbar>");
      foreach (VContexts oButton in oToolBar) objTextWriter.Write(Button(oButton));
      objTextWriter.WriteLine("</div>");
      if (sMessage != "") objTextWriter.WriteLine("<div id=ZZMessageBox>" + HttpUtility.HtmlEncode(sMessage) + "</div>");
      if (oXForm != null) oXForm.Render(objTextWriter);
      if (oWebCells != null) oWebCells.Render(objTextWriter);
      objTextWriter.WriteLine("</form>");
      CodeBlock(objTextWriter);
      objTextWriter.WriteLine("</body></html>");
    }
  }
}
