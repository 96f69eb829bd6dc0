/*
 * Builds and serves the stock query screen registered as UID22010A. OnInit reads the session state
 * and checks the login and the ACCESS right. On success it builds the toolbar and a filter form
 * from the active ZUPRGDTM rows, using a static per-database cache of column types read from
 * ZUCOLUTM. Process runs base processing only when access was granted. OnSearch and OnPreview run
 * UID22010ABB, store its result in an XDataCache entry under a fresh key, and add an xls export
 * button that opens PrintableDocument.ashx with that key. OnPreview also produces a printable
 * document through a class loaded from an extension assembly, and Render either wraps that
 * document in a viewer page or renders the normal window.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

using System.IO;
using System.Text;
using System.Web;

using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.UI;
using Dot.StreamObject;

using System.Web.UI;

namespace Ixlelin.UserPanel {

  public class UID22010AUI : BaseAction {

    private const string ZFILE_NAME = "UID22010AUI";

    /// <summary>
    /// Created only on the access-granted path of OnInit. Every other path sets cAUTH_CODE to 1, so
    /// Process skips base.Process and the handlers that call AddXFuns on this form are not reached
    /// through it.
    /// </summary>
    private XForm oXForm;
    /// <summary>
    /// Cache of column metadata keyed by database name, then table and column (for example
    /// "DB1_COLUMN_STKRTBM_ITEM_NO"). It is static, so it is shared by every request and every
    /// instance for the life of the application domain. Entries are only added, never refreshed, so
    /// column-type changes in ZUCOLUTM are not seen until a restart. Concurrent requests read and
    /// write it, so it is a ConcurrentDictionary.
    /// </summary>
    private static ConcurrentDictionary<String, VContexts> oData = new ConcurrentDictionary<String, VContexts>();

    /// <summary>
    /// Panels produced by dbTab.Create in OnInit; kept only as the reference handed to the window
    /// through AddPanels.
    /// </summary>
    private WebPanels objWebPanels;
    private ZZCaptions oZZCaptions; 
    /// <summary>
    /// Request status holder. OnInit reads the live block, event status, event args, view status
    /// and language from it, and Render writes the view status back and passes the whole object to
    /// the window.
    /// </summary>
    private XStatus objXStatus = new XStatus(); 
    /// <summary>
    /// Result grid named after the query code QID22010A. OnInit sets it to read-only with 20 rows
    /// per page, OnSearch or OnPreview give it WXFLite and the cache key, and Render processes it.
    /// </summary>
    private WebCells objWebCells = new WebCells(); 
    private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
 
	/// <summary>
	/// Page window that collects the panels, toolbar, grid, form and any message boxes; its OnInit
	/// runs after every path of the access check.
	/// </summary>
	private Window oWindow = new Window();

 private WebBTNS objWebBTNS = new WebBTNS();
 /// <summary>
 /// Used only by Render, when the viewer page is requested and the preview document exists.
 /// </summary>
 private WebDocViewer oWebDocViewer = new WebDocViewer();

    /*********************************************************************************/
 	/* For FILE VIEWER */
   	private Boolean FILE_Viewer = false;

   	/// <summary>
   	/// Location returned by the printable document in OnPreview and empty otherwise. Render tests
   	/// it with File.Exists, so it must be a server path for the viewer branch to be taken; it is
   	/// also URL-encoded into the llViewer script and the viewer's FileUrl.
   	/// </summary>
   	private String ZZFILE_Url = "";

    /*******************/
    private int cAUTH_CODE = 0;

    // Form Factories plus STKRTB
    //
    private WebHideBox objWebHideBox = new WebHideBox();

    /// <summary>
    /// Read-only caption whose text is fixed to the screen code; OnInit registers it through
    /// AuthObject rather than AddObject.
    /// </summary>
    protected WebCaption objSTKRTBM_XUID_CODE = new WebCaption();


    /// <summary>
    /// This and the other fixed filter controls below get their Text from the matching lnk_ request
    /// parameters in _Initialize.
    /// </summary>
    private WebTextBox objSTKRTBM_ITEM_NO = new WebTextBox();
    private WebBrowser objSTKRTBM_ITEM_NOBrw = new WebBrowser();


    private WebTextBox objPARTBLM_CAT_CODE = new WebTextBox();
    private WebBrowser objPARTBLM_CAT_CODEBrw = new WebBrowser();


    private WebTextBox objSTKRTBM_WH_CODE = new WebTextBox();
    private WebBrowser objSTKRTBM_WH_CODEBrw = new WebBrowser();


    private WebTextBox objWHCDTBM_REGN_CODE = new WebTextBox();
    private WebBrowser objWHCDTBM_REGN_CODEBrw = new WebBrowser();


    private WebCheckBox objWHCDTBM_NET_ABLE = new WebCheckBox();


    private WebDateBox objSTKRTBM_IN_DATE = new WebDateBox();

    /// <summary>
    /// Business object whose WXFLite result both handlers store in the data cache and bind to the
    /// grid.
    /// </summary>
    private UID22010ABB objUID22010ABB = new UID22010ABB();

    public UID22010AUI() {
     }

    /// <summary>
    /// Runs the query and caches the result under a new key. If PrintableDocument.xml exists, or
    /// failing that PrintableDocument.config, it then builds a document and records its location in
    /// ZZFILE_Url for Render and for the llViewer script.
    /// </summary>
    public override void OnPreview() {

    	objUID22010ABB.FileName = "UID22010A";
    	objUID22010ABB.ZZLiveBlock = this.ZZLiveBlock;
    	objUID22010ABB.ZZLOGON_ID = this.ZZLOGON_ID;
    	objUID22010ABB.Trans = this.Trans;

    	// FileName, live block, logon id and Trans must be set before Process, because WXFLite,
    	// read right after, is its output.
    	objUID22010ABB.Process();

		objWebCells.WXFLite = objUID22010ABB.WXFLite;

     	objWebCells.LOGON_LANG = this.LOGON_LANG;
     	objWebCells.CHECKBOX = false;

		objWebCells.LOGON_CACHE = ZZGeneral.XUID();

        XDataCache oXDataCache = new XDataCache();

        oXDataCache.LOGON_CACHE = objWebCells.LOGON_CACHE;
		oXDataCache.APP_PATH = this.APP_PATH;
		oXDataCache.ZZLOGON_ID = this.ZZLOGON_ID;
		oXDataCache.ZZLiveBlock = this.ZZLiveBlock;

		oXDataCache.UID_CODE = "UID22010A";
		oXDataCache.IPAddress = ZZGeneral.IPAddress();
     	
		oXDataCache.CONTEXT = objUID22010ABB.WXFLite;
		oXDataCache.DbName = this.DbName;

		// Persists WXFLite under LOGON_CACHE so later requests, such as the export handler, can
		// find the result by that key alone.
		oXDataCache.Write();

		objWebCells.LOGON_CACHE = oXDataCache.LOGON_CACHE;

		String oFile = this.APP_PATH + "cfg\\PrintableDocument.xml";

		// The .xml name wins when both files exist, and the .config name is tried only when the
		// .xml file is missing. If neither exists, the document step is skipped and ZZFILE_Url
		// stays empty.
		if (!File.Exists(oFile)) {
			oFile = this.APP_PATH + "cfg\\PrintableDocument.config";
		}

		if (File.Exists(oFile)) {

			StringBuilder oRead = ZZGeneral.ReadStream(oFile);

			VContexts oVContexts = new VContexts(oRead.ToString());

			String oDefaultPrintableDocument = oVContexts.getValue("DefaultPrintableDocument");

			// An empty or missing DefaultPrintableDocument falls back to the fixed key "ll". The
			// resulting key is then looked up again in the same contexts to get the class name.
			if (String.IsNullOrEmpty(oDefaultPrintableDocument)) {
				oDefaultPrintableDocument = "ll";
			}

			String oClassName
				= oVContexts.getValue(oDefaultPrintableDocument);

			// The class name doubles as the assembly name: a value of ReportDoc loads
			// APP_PATH\System\Extensions\ReportDoc.dll, and CreateInstance is called with that
			// same name. When the dll is missing, no document is made.
			String oAssemblyFile = this.APP_PATH + "System\\Extensions\\" + oClassName + ".dll";

			if (File.Exists(oAssemblyFile)) {

				System.Reflection.Assembly oAssembly 
					= Dot.StreamObject.Util.ReadAssembly(oAssemblyFile);

				PrintableDocument oPrintableDocument 
					= (PrintableDocument) oAssembly.CreateInstance(oClassName);

				// Unlike OnSearch and OnInit, this path does not look in a language folder. The
				// default-folder template is passed to the document even when it does not exist;
				// only Wxf_LLViewer depends on its presence.
				String oLST = this.APP_PATH + "Layouts\\Default\\UID22010A.lst";

				if (File.Exists(oLST)) {
					objWebCells.Wxf_LLViewer = true;
				}

				oPrintableDocument.LOGON_LANG = this.LOGON_LANG;
					oPrintableDocument.UID_CODE = "UID22010A";
				oPrintableDocument.APP_PATH = this.APP_PATH;
				oPrintableDocument.Trans = this.Trans;
				oPrintableDocument.Template = oLST;
				oPrintableDocument.WXFLite  = objUID22010ABB.WXFLite;

				// Execute must follow all the property assignments, and FileUrl is read only after
				// it returns.
				oPrintableDocument.Execute();
				this.ZZFILE_Url = oPrintableDocument.FileUrl;

				ZZTrace.Error(ZFILE_NAME,this.ZZFILE_Url);

			}

		}

        // The export button is added only when the cache key is non-empty. Its script passes that
        // key, the screen code, the language and the database name, so the handler can reload the
        // cached result as xls.
        if (oXDataCache.LOGON_CACHE != "") {

		   	VContexts vBTNSALL = new VContexts();
		   	vBTNSALL["BUTTON_ID"] = "btn_" + this.UID_CODE;
		   	vBTNSALL["Caption"] = this.oZZCaptions.Caption(this.UID_CODE, "lbl_Export_Xls") ;
		   	vBTNSALL["BTN_ATVT_CODE"] = "javascript";
		   	vBTNSALL["STAGEU_STATUS"] = "";
		   	vBTNSALL["STATUS_CODE"] = "";
		   	vBTNSALL["XEVENT_CODE"]
		   		= "window.open('../UPl/PrintableDocument.ashx?Txt_LOGON_CACHE=" + oXDataCache.LOGON_CACHE
				+ "&Txt_UID_CODE=" + this.UID_CODE + "&l=" + this.LOGON_LANG
				+ "&d=" + this.DbName
				+ "&lnk_DefaultPrintableDocument=xls');";
		   	vBTNSALL["MESSAGE_ID"] = "";
		   	vBTNSALL["STAGE_CODE"] = "";
		   	vBTNSALL["BTN_HK_CODE"] = "";
		   	vBTNSALL["TITLE_ID"] = "";
		   	vBTNSALL["ICON_CODE"] = "Xls.gif";
		   	oXForm.AddXFuns(vBTNSALL);
	    }

		// The hidden Txt_LOGON_CACHE field carries the key back with the next post and into the
		// viewer URL built in Render.
		this.objWebHideBox.Text = oXDataCache.LOGON_CACHE; 

		// The assignment is unconditional, so the script also runs with an empty encoded URL when
		// no document was produced.
		oWindow.Java_Script
			= "llViewer('','UID22010A','"
			+ ZZGeneral.XUrlEncode(this.ZZFILE_Url)
			+ "');";

    }

    /// <summary>
    /// Same query-and-cache sequence as OnPreview without document generation; besides the export
    /// button, it only decides whether the layout viewer is available.
    /// </summary>
    public override void OnSearch() {

    	objUID22010ABB.FileName = "UID22010A";
    	objUID22010ABB.ZZLiveBlock = this.ZZLiveBlock;
    	objUID22010ABB.ZZLOGON_ID = this.ZZLOGON_ID;
    	objUID22010ABB.Trans = this.Trans;

    	objUID22010ABB.Process();

		objWebCells.WXFLite = objUID22010ABB.WXFLite;

     	objWebCells.LOGON_LANG = this.LOGON_LANG;
     	objWebCells.CHECKBOX = false;

        XDataCache oXDataCache = new XDataCache();

		oXDataCache.LOGON_CACHE = ZZGeneral.XUID();
		oXDataCache.APP_PATH = this.APP_PATH;
		oXDataCache.ZZLOGON_ID = this.ZZLOGON_ID;
		oXDataCache.ZZLiveBlock = this.ZZLiveBlock;

		oXDataCache.DbName = this.DbName;

		oXDataCache.UID_CODE = "UID22010A";
		oXDataCache.IPAddress = ZZGeneral.IPAddress();
     	
		oXDataCache.CONTEXT = objUID22010ABB.WXFLite;
ZZTrace.Debug(ZFILE_NAME,objUID22010ABB.WXFLite.RecordCount);
		oXDataCache.Write();

		String oFile = this.APP_PATH + "Layouts\\Default\\UID22010A.lst";

		// The layout lookup prefers a language folder. With LOGON_LANG "EN",
		// Layouts\Default\EN\UID22010A.lst is used if it exists, otherwise
		// Layouts\Default\UID22010A.lst. An empty language skips the check.
		if (this.LOGON_LANG != "") {
			if (File.Exists(this.APP_PATH 
							+ "Layouts\\Default\\" + this.LOGON_LANG + "\\UID22010A.lst")) {
				oFile = this.APP_PATH + "Layouts\\Default\\" + this.LOGON_LANG + "\\UID22010A.lst";
			}
		}

		// Wxf_LLViewer is only ever set to true here; when no layout exists, the grid's setting is
		// left as it was.
		if (File.Exists(oFile)) {
			objWebCells.Wxf_LLViewer = true;
		}

        // Same export button as in OnPreview, except that the d parameter is a fixed value instead
        // of the database name.
        if (oXDataCache.LOGON_CACHE != "") {
		   	VContexts vBTNSALL = new VContexts();
		   	vBTNSALL["BUTTON_ID"] = "btn_" + this.UID_CODE;
		   	vBTNSALL["Caption"] = this.oZZCaptions.Caption(this.UID_CODE, "lbl_Export_Xls") ;
		   	vBTNSALL["BTN_ATVT_CODE"] = "javascript";
		   	vBTNSALL["STAGEU_STATUS"] = "";
		   	vBTNSALL["STATUS_CODE"] = "";
		   	vBTNSALL["XEVENT_CODE"]
		   		= "window.open('../UPl/PrintableDocument.ashx?Txt_LOGON_CACHE=" + oXDataCache.LOGON_CACHE
				+ "&Txt_UID_CODE=" + this.UID_CODE + "&l=" + this.LOGON_LANG
				+ "&d=NIX&lnk_DefaultPrintableDocument=xls');";
		   	vBTNSALL["MESSAGE_ID"] = "";
		   	vBTNSALL["STAGE_CODE"] = "";
		   	vBTNSALL["BTN_HK_CODE"] = "";
		   	vBTNSALL["TITLE_ID"] = "";
		   	vBTNSALL["ICON_CODE"] = "Xls.gif";

		   	oXForm.AddXFuns(vBTNSALL);
	    }

	    objWebCells.LOGON_CACHE = oXDataCache.LOGON_CACHE;

		this.objWebHideBox.Text = oXDataCache.LOGON_CACHE; 

    }
 
	
    public override void OnCancel() {

        // Cancelling restores the view status to the current event status.
        this.ZZVIEW_STATUS_CODE = ZZEventStatus;

    }

    public override void Process() {

    	// cAUTH_CODE is set to 1 in OnInit on a session timeout, an invalid request or a denied
    	// access right. In that case base processing, and with it the search, preview and cancel
    	// handlers, is skipped entirely.
    	if (cAUTH_CODE != 1) {

	        // Exceptions from base processing stop here. A LogisticException becomes a localized
	        // message box; StreamException and any other exception are only traced. None
	        // propagates out of Process.
	        try {
			     base.Process();
			} catch(LogisticException fx) {

	    		// MessageInfo needs DbName, Trans and the live block before XMessageInfo builds
	    		// its text from the screen code and the exception's Name, Logistic and Refx
	    		// values.
	    		MessageInfo oMessageInfo = new MessageInfo();
	    		oMessageInfo.DbName = this.DbName;
           		oMessageInfo.Trans = this.Trans;
				oMessageInfo.ZZLiveBlock = this.ZZLiveBlock;

		        oWindow.MessageBox(oMessageInfo.XMessageInfo("UID22010A",fx.Name,fx.Logistic, fx.Refx));


	            ZZTrace.Error(ZFILE_NAME,"<HR>MessageInfo=["+fx.Message+"]"
	                                            +"<HR>Source=["+fx.Source+"]"
	                                            +"<HR>StackTrace=["+fx.StackTrace+"]"
	                                            +"<HR>TargetSite=["+fx.TargetSite+"]");

				} catch(StreamException tx) {

	            // This catch must stay above the general Exception catch, because C# requires the
	            // more specific catch to come first.
	            ZZTrace.Error(ZFILE_NAME, "<HR>MessageInfo=["+tx.Message+"]"
	                                            +"<HR>Source=["+tx.Source+"]"
	                                            +"<HR>StackTrace=["+tx.StackTrace+"]"
	                                            +"<HR>TargetSite=["+tx.TargetSite+"]");

    	    } catch(Exception ux) {

	            ZZTrace.Error(ZFILE_NAME, "<HR>MessageInfo=["+ux.Message+"]"
	                                            +"<HR>Source=["+ux.Source+"]"
	                                            +"<HR>StackTrace=["+ux.StackTrace+"]"
	                                            +"<HR>TargetSite=["+ux.TargetSite+"]");

	        } finally {

	            ZZTrace.Debug(ZFILE_NAME, "Finally");
	        }

	    }

    }

 /*  *end-process*  */
    public override void OnInit(HttpContext objHttpContext) {

        // UID_CODE must be set first. The status keys, captions, toolbar, options and the ZUPRGDTM
        // query below all read it.
        UID_CODE  = "UID22010A";

        objXStatus.OnInit(objHttpContext);
        objXStatus["ZZXUID_CODE"] = UID_CODE ;
        objXStatus["ZZUSQL_CODE"] = "QID22010A";
        
        this.ZZLiveBlock     = objXStatus["ZZLiveBlock"];
        this.ZZEventStatus   = objXStatus["ZZEventStatus"];
        this.ZZEventArgs     = objXStatus["ZZEventArgs"];
        this.ZZVIEW_STATUS_CODE = objXStatus["ZZVIEW_STATUS_CODE"];

		LOGON_LANG = objXStatus["LOGON_LANG"];
		this.DbName = ZZGeneral.DbName();

        this.Trans = new StreamContext(this.DbName);

        XLiveManagement oXLiveManagement = XLiveManagement.getInstance();

        oXLiveManagement.DbName = this.DbName;

		// An empty language in the request status is taken from the live block session and written
		// back into the status, so later requests carry it.
		if (LOGON_LANG == "") {
			LOGON_LANG = oXLiveManagement[ZZLiveBlock].getValue("LOGON_LANG");
       	 	objXStatus["LOGON_LANG"]   = LOGON_LANG;
		}

	 	ZZLOGON_ID = oXLiveManagement[ZZLiveBlock].getValue("LOGON_ID");

        _DocsPermission.ZZLiveBlock = this.ZZLiveBlock;
        _DocsPermission.Trans = this.Trans;

		oZZCaptions = new ZZCaptions();
		oZZCaptions.ZZLiveBlock = this.ZZLiveBlock;
		oZZCaptions.DbName = this.DbName;
		oZZCaptions.LOGON_LANG = this.LOGON_LANG;

		oWindow.ZZLiveBlock = this.ZZLiveBlock;

 		dbTab odbTab = new dbTab();
		odbTab.ZZLiveBlock = this.ZZLiveBlock;
		odbTab.Trans = this.Trans;
		odbTab.LOGON_LANG = LOGON_LANG;
        odbTab.UID_CODE = this.UID_CODE;

		// Panels are created before any access check, so the window gets them even when access is
		// refused.
		odbTab.Create();

		this.objWebPanels = odbTab.Panels;

		oWindow.DbName = this.DbName;
		oWindow.AddPanels(this.objWebPanels);

        // There are three refusal outcomes: no logon id gives the timeout message, an invalid
        // request gives the invalid-login message, and a missing ACCESS right gives the
        // access-right message. Each sets cAUTH_CODE to 1 and leaves oXForm unset.
        if (!ZZLOGON_ID.Equals(""))  {

            if (!oXLiveManagement.CheckValidRequest(this.ZZLiveBlock)) {

            	cAUTH_CODE = 1;
                oWindow.MessageBox(this.oZZCaptions.Caption(this.UID_CODE,"lbl_InValidLogin"));

            } else if (_DocsPermission.AccessRight(this.UID_CODE, 
                                                   this.ZZLOGON_ID, 
                                                   "ACCESS"))  {

                 // Captions are loaded only on the granted path, before the toolbar and form ask
                 // for their labels.
                 oZZCaptions.LoadCaption();

				 dbToolbar odbToolbar = new dbToolbar();

		         odbToolbar.ZZLiveBlock = this.ZZLiveBlock;
         		 odbToolbar.LOGON_LANG = LOGON_LANG;

                 odbToolbar.BTNS_CODE  = "QUERY";
                 odbToolbar.UID_CODE   = this.UID_CODE;

                 odbToolbar.Trans      = this.Trans;

				String olayout = APP_PATH + "Layouts\\Default\\UID22010A.lst";

				if (this.LOGON_LANG != "") {
					if (File.Exists(this.APP_PATH 
						+ "Layouts\\Default\\" + this.LOGON_LANG + "\\UID22010A.lst")) {
							olayout = this.APP_PATH + "Layouts\\Default\\" + this.LOGON_LANG + "\\UID22010A.lst";
						}
				}

                // The toolbar gets PRN mode only when a layout exists (same language lookup as
                // OnSearch) and the client is not mobile; otherwise it gets QRY.
                if (File.Exists(olayout) && (!ZZGeneral.IsMobile())) {
				    odbToolbar.ODTP_STATUS_CODE  = "PRN";
				} else {
				    odbToolbar.ODTP_STATUS_CODE  = "QRY";
				}

                 odbToolbar.Process();
                 objWebBTNS = odbToolbar.XWebBTNS;

                 oWindow.AddToolBar(objWebBTNS);

                 oXForm = new XForm();

                 oXForm.ZZLiveBlock = objXStatus["ZZLiveBlock"];

				 oXForm.Trans = this.Trans;
                 oXForm.UID_CODE = this.UID_CODE;
                 oXForm.LOGON_LANG = LOGON_LANG;

				 ZZUSRDefine _Text = new ZZUSRDefine();
				 _Text.ZZLiveBlock = this.ZZLiveBlock;

				 WebTR orowCaptions = new WebTR();

                 XOption oXOptionAll = new XOption();
                 oXOptionAll.ZZLiveBlock = objXStatus["ZZLiveBlock"];
                 oXOptionAll.UID_CODE = this.UID_CODE;
                 oXOptionAll.Trans = this.Trans;
                 oXOptionAll.LOGON_LANG = LOGON_LANG;
                 oXOptionAll.All_Opt = true;

                 XOption oXOption = new XOption();
                 oXOption.ZZLiveBlock = this.ZZLiveBlock;
                 oXOption.UID_CODE = this.UID_CODE;
                 oXOption.Trans = this.Trans;
                 oXOption.LOGON_LANG = LOGON_LANG;

           		 // Only the exact value "Y" turns the viewer on; any other or missing value turns
           		 // it off.
           		 if (ZZGeneral.XRequest("lnk_FILE_Viewer") == "Y") {
					FILE_Viewer = true;
				 } else {
					FILE_Viewer = false;
				 }

                 QueryRows oZUPRGDTM 
                 	= new QueryRows(this.Trans);

				// Rows arrive in ORDINAL order, and that order, together with iCounter, sets each
				// control's Index.
				oZUPRGDTM.CommandText 
					= "SELECT * FROM ZUPRGDTM WHERE UID_CODE = '" + this.UID_CODE + "' AND ACTIVE_BIT<>0 ORDER BY ORDINAL";

				oZUPRGDTM.Open();

				// Indexes start at 10000 and grow by one per control. A first datetime row gets
				// 10000 and 10001 for its from and to boxes, and a following decimal row gets
				// 10002.
				int iCounter = 10000;
				while(!oZUPRGDTM.EOF) {

	  				String COLUMN_TABLE = oZUPRGDTM.getValue("TABLE_NAME");
					String COLUMN_NAME = oZUPRGDTM.getValue("COLUMN_NAME");
					String STAGEU_STATUS = oZUPRGDTM.getValue("STAGEU_STATUS");
					String BASE_COLUMN_NAME = oZUPRGDTM.getValue("BASE_COLUMN_NAME");
					String BASE_TABLE_NAME = oZUPRGDTM.getValue("BASE_TABLE_NAME");
					String COLUMN_CLASS_CODE = oZUPRGDTM.getValue("COLUMN_CLASS_CODE");
					String COLUMN_TP_CODE = oZUPRGDTM.getValue("COLUMN_TP_CODE");
					String DATA_VIEWER = oZUPRGDTM.getValue("DATA_VIEWER");
					String RELY_DEFAULT = oZUPRGDTM.getValue("RELY_DEFAULT");
					String RELY_VIEW = oZUPRGDTM.getValue("RELY_VIEW");
					String OPT_CODE  = oZUPRGDTM.getValue("OPT_CODE");

					// A column that is not nullable makes its control compulsory.
					Boolean COMPULSORY = !oZUPRGDTM.getBoolean("COLUMN_NULLABLE");

					Boolean LINE_REVEAL = oZUPRGDTM.getBoolean("LINE_REVEAL");
					Boolean NEW_LINE = oZUPRGDTM.getBoolean("NEW_LINE");

					String LABEL_ID = oZUPRGDTM.getValue("LABEL_ID");

					int COLS_SPAN = oZUPRGDTM.getInteger("COLS_SPAN");
					int ROWS_SPAN = oZUPRGDTM.getInteger("ROWS_SPAN");
					int COLUMN_HEIGHT = oZUPRGDTM.getInteger("COLUMN_HEIGHT");

					int decimal_point = 0;

					// sKey joins table and column. STKRTBM and IN_DATE give STKRTBM_IN_DATE, which
					// names the control Txt_STKRTBM_IN_DATE, or Txt_STKRTBM_IN_DATE_FM and _TO for
					// dates. DataKey adds the database name, so databases keep separate entries.
					String sKey = COLUMN_TABLE+"_"+COLUMN_NAME;

					String DataKey = this.DbName + "_COLUMN_" + sKey;

					VContexts oColumn;

					// On a hit, both the type and the decimal places come from the cache,
					// replacing the COLUMN_TP_CODE read from ZUPRGDTM above.
					if (oData.ContainsKey(DataKey)) {
						oColumn = oData[DataKey];
                    	COLUMN_TP_CODE = oColumn.getValue("COLUMN_TP_CODE");
						decimal_point = oColumn.getInteger("DECIMAL_POINT");
					} else {
                    	QueryRows oZUCOLUTM = new QueryRows(this.Trans);
						oColumn = new VContexts();

						oZUCOLUTM.CommandText 
							= "SELECT COLUMN_TP_CODE,DECIMAL_POINT FROM ZUCOLUTM WHERE TABLE_NAME = '" 
							+ COLUMN_TABLE + "' AND COLUMN_NAME='" + COLUMN_NAME + "'";

						oZUCOLUTM.Open();
						// When ZUCOLUTM has no row, the ZUPRGDTM type and 0 decimal places are
						// cached instead, and that fallback stays for the life of the cache.
						if (!oZUCOLUTM.EOF) {
							oColumn["COLUMN_TP_CODE"] = oZUCOLUTM.getValue("COLUMN_TP_CODE");
							oColumn["DECIMAL_POINT"] = oZUCOLUTM.getInteger("DECIMAL_POINT");
				    	} else {
							oColumn["COLUMN_TP_CODE"] = COLUMN_TP_CODE;
							oColumn["DECIMAL_POINT"] = 0;
						}
                   	 	oZUCOLUTM.Close();

						// The indexer overwrites, so when two requests miss the same key at once,
						// both query and the later write is kept.
						oData[DataKey] = oColumn;

                    	COLUMN_TP_CODE = oColumn.getValue("COLUMN_TP_CODE");
						decimal_point = oColumn.getInteger("DECIMAL_POINT");
					}

					// For decimal columns with a class code, ZTCLASSM's DECIMAL_POINT replaces the
					// column's value; if no class row exists, the column value stays. This lookup
					// is not cached and runs on every request.
					if ((COLUMN_TP_CODE == "decimal") 
							&& (COLUMN_CLASS_CODE != "")) {
                    	QueryRows oZTCLASSM = new QueryRows(this.Trans);
						oZTCLASSM.CommandText 
							= "SELECT DECIMAL_POINT FROM ZTCLASSM WHERE COLUMN_CLASS_CODE = '" 
							+ COLUMN_CLASS_CODE +"'";
						oZTCLASSM.Open();
				   		if (!oZTCLASSM.EOF) {
							decimal_point = oZTCLASSM.getInteger("DECIMAL_POINT");
               			}
						oZTCLASSM.Close();
					}

					// Types are checked in this order: datetime, decimal, boolean, then any row
					// with an OPT_CODE, and a text box for everything else. An option code is
					// therefore ignored on datetime, decimal and boolean columns.
					if (COLUMN_TP_CODE == "datetime") {

						WebDateBox odatefr = new WebDateBox();
						odatefr.Name = "Txt_" + sKey + "_FM";
						odatefr.Length = 40;
						odatefr.Height = COLUMN_HEIGHT;
						odatefr.Decimal_Point = decimal_point;
						odatefr.STATUS_CODE = STAGEU_STATUS;
						odatefr.Compulsory = COMPULSORY;
                        odatefr.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);

						odatefr.COLSPAN = COLS_SPAN;

						odatefr.ROWSPAN = ROWS_SPAN;
                        odatefr.NEW_LINE = NEW_LINE;
						odatefr.NEW_CELL = true;

						odatefr.LINE_REVEAL = LINE_REVEAL;
						odatefr.Index = iCounter++;

						oXForm.AddObject(odatefr);

						// Rows from the VARIABLE table get only the _FM box; every other datetime
						// row gets a from/to range pair.
						if (COLUMN_TABLE != "VARIABLE") {

							WebDateBox odateto = new WebDateBox();
							odateto.Name = "Txt_" + sKey + "_TO";
							odateto.Length = 40;
							odateto.Height = COLUMN_HEIGHT;
							odateto.Decimal_Point = decimal_point;
							odateto.STATUS_CODE = STAGEU_STATUS;
							odateto.Compulsory = COMPULSORY;
                        	odateto.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);

							odateto.COLSPAN = COLS_SPAN;
							odateto.ROWSPAN = ROWS_SPAN;
                        	// NEW_LINE false keeps the to box on the same line as the from box,
                        	// whatever the row's NEW_LINE says.
                        	odateto.NEW_LINE = false;
							odateto.NEW_CELL = true;

							odateto.LINE_REVEAL = LINE_REVEAL;
							odateto.Index = iCounter++;
							oXForm.AddObject(odateto);

						}

					} else if (COLUMN_TP_CODE == "decimal") {

						WebDigitBox odigit = new WebDigitBox();
						odigit.Name = "Txt_" + sKey;
						odigit.Length = 8;
						odigit.Height = COLUMN_HEIGHT;
						odigit.Decimal_Point = decimal_point;
						odigit.STATUS_CODE = STAGEU_STATUS;
						odigit.Compulsory = COMPULSORY;
                        odigit.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);

						odigit.COLSPAN = COLS_SPAN;
						odigit.ROWSPAN = ROWS_SPAN;
                        odigit.NEW_LINE = NEW_LINE;
						odigit.NEW_CELL = true;

						odigit.LINE_REVEAL = LINE_REVEAL;
						odigit.Index = iCounter++;
						oXForm.AddObject(odigit);

					} else if (COLUMN_TP_CODE == "boolean") {

						WebCheckBox ockbox = new WebCheckBox();
						ockbox.Name = "Txt_" + sKey;
						ockbox.Length = 8;
						ockbox.Height = COLUMN_HEIGHT;
						ockbox.STATUS_CODE = STAGEU_STATUS;
						ockbox.Compulsory = COMPULSORY;
                        ockbox.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);

						ockbox.COLSPAN = COLS_SPAN;
						ockbox.ROWSPAN = ROWS_SPAN;
                        ockbox.NEW_LINE = NEW_LINE;
						ockbox.NEW_CELL = true;

						ockbox.LINE_REVEAL = LINE_REVEAL;
						ockbox.Index = iCounter++;
						oXForm.AddObject(ockbox);

				  	} else if (OPT_CODE != "") {

						WebOption oselect = new WebOption();
						oselect.Name = "Txt_" + sKey;
						oselect.Length = 40;
						oselect.Height = COLUMN_HEIGHT;
						oselect.Decimal_Point = decimal_point;
						oselect.STATUS_CODE = STAGEU_STATUS;
						oselect.Compulsory = COMPULSORY;
                        oselect.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);
                        // Option lists and text boxes always span 4 columns; the row's COLS_SPAN
                        // applies only to date, digit and check boxes.
                        oselect.COLSPAN = 4;
						oselect.ROWSPAN = ROWS_SPAN;
                        oselect.NEW_LINE = NEW_LINE;
						oselect.NEW_CELL = true;

						oselect.LINE_REVEAL = LINE_REVEAL;
						oselect.Index = iCounter++;

						// One XOption instance is reused: each option row sets OPT_CODE and reruns
						// Process, and the resulting Option is taken before the next row changes
						// it.
						oXOption.OPT_CODE = OPT_CODE;
						oXOption.Process();

						oselect.Option = oXOption.Option;

						oXForm.AddObject(oselect);

					} else {

						WebTextBox otext = new WebTextBox();
						otext.Name = "Txt_" + sKey;
						otext.Length = 40;
						otext.Height = COLUMN_HEIGHT;
						otext.Decimal_Point = decimal_point;
						otext.STATUS_CODE = STAGEU_STATUS;
						otext.Compulsory = COMPULSORY;
                        otext.Caption = this.oZZCaptions.Caption(UID_CODE, LABEL_ID);

						otext.COLSPAN = 4;
						otext.ROWSPAN = ROWS_SPAN;
                        otext.NEW_LINE = NEW_LINE;
						otext.NEW_CELL = true;

						otext.LINE_REVEAL = LINE_REVEAL;
						otext.Index = iCounter++;

						// A RELY_DEFAULT value attaches a lookup browser whose active field is
						// BASE_TABLE_NAME.BASE_COLUMN_NAME, for example STKRTBM.ITEM_NO.
						if (RELY_DEFAULT != "") {
							WebBrowser oBrw = new WebBrowser();
							oBrw.UGET_CODE = RELY_DEFAULT;
							oBrw.Data_Viewer = DATA_VIEWER;
							oBrw.ACTIVE_FIELD = BASE_TABLE_NAME + "." + BASE_COLUMN_NAME;
							otext.Browser = oBrw;
						}

						// On blur, RELY_VIEW takes precedence and refreshes in VIEW mode. Only
						// without it does RELY_DEFAULT refresh in XREF mode and set the box's
						// UGET_CODE; the browser above is attached either way.
						if (RELY_VIEW != "" ) {
							otext.OnBlurEvents
								= "RefreshData('"+RELY_VIEW+"','VIEW','Txt_" + sKey + "');";
						} else if (RELY_DEFAULT != "" ) {
							otext.OnBlurEvents
								= "RefreshData('"+RELY_DEFAULT+"','XREF','Txt_" + sKey + "');";
						   	otext.UGET_CODE = RELY_DEFAULT;
						}

						oXForm.AddObject(otext);
					}

            		oZUPRGDTM.MoveNext();
				}
				oZUPRGDTM.Close();

				/*
				* Fixed Filter
				*/
				objSTKRTBM_XUID_CODE.Name = "Txt_STKRTBM_XUID_CODE";
	        	objSTKRTBM_XUID_CODE.Caption = oZZCaptions.Caption(this.UID_CODE,"lbl_XUID_CODE") ;
				objSTKRTBM_XUID_CODE.Text = "UID22010A";

				oXForm.AuthObject(objSTKRTBM_XUID_CODE);

    			// The hidden box's name matches the Txt_LOGON_CACHE parameter that the export
    			// script and the viewer URL use for the cache key.
    			objWebHideBox.Name = "Txt_LOGON_CACHE";
       			oXForm.AddObject(objWebHideBox);

	            objWebCells.Name = "QID22010A";

                objWebCells.PickUp = false ;

	            objWebCells.Trans = this.Trans;
	            objWebCells.ZZLiveBlock = this.ZZLiveBlock;

	            objWebCells.AsyncWxfPage = false;
	            objWebCells.OperationMode = "ReadOnly";
	            objWebCells.PageSize = 20;
                objWebCells.DbName = DbName;

            	objWebCells.LOGON_LANG = this.LOGON_LANG;
				// The grid and the form are added only on the granted path, the grid first.
				oWindow.AddWxfPanel(objWebCells);

                oWindow.AddWebForm(oXForm);

            } else {
                cAUTH_CODE = 1;
                oWindow.MessageBox(this.oZZCaptions.Caption(this.UID_CODE, "lbl_AccessRight"));
            }

        } else {
			cAUTH_CODE = 1;
            oWindow.MessageBox(this.oZZCaptions.Caption(this.UID_CODE, "lbl_SessionTimeOut"));
        }

		// Window initialisation and _Initialize run on every path, including session timeout and
		// refused access.
		oWindow.OnInit(objHttpContext);
        _Initialize(objHttpContext);
    }


	/// <summary>
	/// Copies each non-empty lnk_ request value into its fixed filter control and traces it; an
	/// empty or missing parameter leaves that control's Text unchanged.
	/// </summary>
	private void _Initialize(HttpContext objHttpContext) {

		if (ZZGeneral.XRequest("lnk_STKRTBM_ITEM_NO") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_STKRTBM_ITEM_NO=["+ZZGeneral.XRequest("lnk_STKRTBM_ITEM_NO")+"]");
			objSTKRTBM_ITEM_NO.Text = ZZGeneral.XRequest("lnk_STKRTBM_ITEM_NO");
		}

		if (ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_PARTBLM_CAT_CODE=["+ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE")+"]");
			objPARTBLM_CAT_CODE.Text = ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE");
		}

		if (ZZGeneral.XRequest("lnk_STKRTBM_WH_CODE") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_STKRTBM_WH_CODE=["+ZZGeneral.XRequest("lnk_STKRTBM_WH_CODE")+"]");
			objSTKRTBM_WH_CODE.Text = ZZGeneral.XRequest("lnk_STKRTBM_WH_CODE");
		}

		if (ZZGeneral.XRequest("lnk_WHCDTBM_REGN_CODE") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_WHCDTBM_REGN_CODE=["+ZZGeneral.XRequest("lnk_WHCDTBM_REGN_CODE")+"]");
			objWHCDTBM_REGN_CODE.Text = ZZGeneral.XRequest("lnk_WHCDTBM_REGN_CODE");
		}

		if (ZZGeneral.XRequest("lnk_WHCDTBM_NET_ABLE") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_WHCDTBM_NET_ABLE=["+ZZGeneral.XRequest("lnk_WHCDTBM_NET_ABLE")+"]");
			// The check box receives the raw request text; no boolean conversion happens here.
			objWHCDTBM_NET_ABLE.Text = ZZGeneral.XRequest("lnk_WHCDTBM_NET_ABLE");
		}

		if (ZZGeneral.XRequest("lnk_STKRTBM_IN_DATE") != "") {
				ZZTrace.Debug(ZFILE_NAME,"lnk_STKRTBM_IN_DATE=["+ZZGeneral.XRequest("lnk_STKRTBM_IN_DATE")+"]");
			objSTKRTBM_IN_DATE.Text = ZZGeneral.XRequest("lnk_STKRTBM_IN_DATE");
		}

    }

    /// <summary>
    /// Chooses between two outputs: a minimal page hosting the document viewer, or the normal
    /// window.
    /// </summary>
    public override void Render(HtmlTextWriter objTextWriter) {

		Boolean oFileExists = false;

		ZZTrace.Debug(ZFILE_NAME,this.ZZFILE_Url);
					// ZZFILE_Url is filled only by OnPreview, so on other requests oFileExists
					// stays false and the normal window is rendered.
					if (ZZFILE_Url != "") {

					ZZTrace.Debug(ZFILE_NAME,this.ZZFILE_Url);

						if (File.Exists(ZZFILE_Url)) {
							oFileExists = true;
						}

					}

		// Both conditions are needed: the request asked for the viewer with lnk_FILE_Viewer=Y, and
		// the preview document exists on disk.
		if (FILE_Viewer && oFileExists) {

			objTextWriter.WriteLine("<html>");
			objTextWriter.WriteLine("<head>");
			objTextWriter.WriteLine("</head>");

			objTextWriter.WriteLine("<body bgcolor=#F3F6FC topmargin=0 leftmargin=2 marginwidth=0 marginheight=0 border=0 onload='javascript:ZZXWindow();'>");
			objTextWriter.WriteLine("<form name=frmGlobal method=post id=frmGlobal>");
			objTextWriter.WriteLine("</form>");

			// This URL is relative to the page, while the export button uses ../UPl/. It carries
			// the cache key from the hidden box, the screen code, the encoded document location
			// and the language.
			this.oWebDocViewer.FileUrl =  "PrintableDocument.ashx?Txt_LOGON_CACHE=" + this.objWebHideBox.Text
					+ "&Txt_UID_CODE=UID22010A&Txt_FileURL="
	 				+ ZZGeneral.XUrlEncode(this.ZZFILE_Url)
					+ "&Txt_LOGON_LANG=" + this.LOGON_LANG;
			this.oWebDocViewer.Render(objTextWriter);

			objTextWriter.WriteLine("</body>");
			objTextWriter.WriteLine("</html>");

		} else {

			objWebCells.ZZLiveBlock = this.ZZLiveBlock;

			oWindow.Trans = this.Trans;
			// The view status, possibly changed by OnCancel, is pushed to the window, the status
			// holder and the grid, so all three render the same state.
			oWindow.VIEW_STATUS_CODE = this.ZZVIEW_STATUS_CODE;

			objXStatus["ZZVIEW_STATUS_CODE"] = this.ZZVIEW_STATUS_CODE;

			objWebCells.STATUS_CODE  = "VIEW";
			objWebCells.VIEW_STATUS_CODE =  this.ZZVIEW_STATUS_CODE;

	       	 	objWebCells.LOGON_LANG     = LOGON_LANG;
			// The grid is processed only after STATUS_CODE and VIEW_STATUS_CODE are set, so it
			// loads in VIEW mode with the current view status.
			objWebCells.Process();

	        objWebCells.AsyncWxfPage = false;

			oWindow.WindowsStatus = objXStatus;
		    oWindow.UID_CODE  = "UID22010A";

		    oWindow.LOGON_LANG = this.LOGON_LANG;
		    oWindow.APP_PATH   = this.APP_PATH;

		    oWindow.Template   = "";
		    oWindow.Render(objTextWriter);

		    StringBuilder update = new StringBuilder();
			StringWriter javascript = new StringWriter(update);

			objXStatus.CodeBlock(javascript);
		    oWindow.CodeBlock(javascript);
		}

	}



  }

}
