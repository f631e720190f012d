<%@ Application Inherits="ZALRIMEX.ResponseLogger.WebService.Global" %>
