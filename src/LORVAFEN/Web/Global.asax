<%@ Application Codebehind="Global.asax.cs" Inherits="LORVAFEN.Web.MvcApplication" Language="C#" %>
