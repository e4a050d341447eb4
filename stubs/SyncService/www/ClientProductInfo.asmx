<%-- Stand-in for the online GarbeBex subscription service: its ClientProductInfo web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.ClientProductInfo, SyncService" %>
