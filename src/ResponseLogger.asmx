<%@ WebService Language="C#" Class="ZALRIMEX.ResponseLogger.WebService.ResponseLogger" %>
