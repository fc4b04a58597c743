<%@ Application Codebehind="Global.asax.cs" Inherits="StandaloneBot.WebApiApplication" Language="C#" %>
