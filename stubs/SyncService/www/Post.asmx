<%-- Stand-in for the online GarbeBex subscription service: its Post web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.PostWebService, SyncService" %>
