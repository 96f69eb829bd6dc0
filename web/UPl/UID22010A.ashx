<%@ WebHandler Language="C#" Class="Ixlelin.UserPanel.UID22010AUI" %>
