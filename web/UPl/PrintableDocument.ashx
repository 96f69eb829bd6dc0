<%@ WebHandler Language="C#" Class="Ixlelin.Framework.PrintableDocumentHandler" %>
