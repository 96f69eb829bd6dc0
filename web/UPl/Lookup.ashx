<%@ WebHandler Language="C#" Class="Ixlelin.Framework.LookupHandler" %>
